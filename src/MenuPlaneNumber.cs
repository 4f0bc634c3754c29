/*
 * Shows an integer as a row of MenuPlane digit quads that Init creates as children. Slot 0 holds
 * the ones digit at the right, and later slots extend to the left. When a comma cell is given,
 * every fourth slot holds a comma. SetNumber takes each slot's digit by division and either hides
 * unused high slots or shows them as zeros.
 */
using UnityEngine;

/// <summary>
/// メニューで使用する板ポリを利用して数値を表示する.
/// </summary>
public class MenuPlaneNumber : MenuPlaneBase
{
	const int COMMA_INTERVAL = 4;

	MenuPlane[] m_PlaneArray = null;	//NumberPlaneのインスタンス配列.
	int m_Digit = 0;		//表示桁数.
	bool m_IsFillZero = false;		//数値が足りない時に0で埋める.
	bool m_IsCommaUse = false;		//コンマ使用フラグ.

	public void Init(Texture tex, string ssce, string cell,  int digit, int width, string comma_cell=null, int comma_width=0, int comma_offset=0)
	{
		m_PlaneArray = new MenuPlane[digit];
		m_Digit = digit;

		int pos_x = 0;
		for( int i=0; i<digit; ++i ) {
			// Slots 3, 7, 11 and so on become commas. Example: width 20, comma_width 10,
			// comma_offset 8 puts slots 0 to 2 at -20, -40 and -60, the comma at -70, and slot 4
			// at -88.
			if( comma_cell!=null && (i+1)%COMMA_INTERVAL==0 ) {
				SetMenuPlane(ref m_PlaneArray[i], tex, ssce, comma_cell, pos_x-comma_width);
				pos_x -= comma_offset;

				m_IsCommaUse = true;

			} else {
				pos_x -= width;
				SetMenuPlane(ref m_PlaneArray[i], tex, ssce, cell, pos_x);
			}
		}
	}

	public void SetIsStatic(bool flag)
	{
		for( int i=0; i<m_Digit; ++i ) {
			m_PlaneArray[i].gameObject.isStatic = flag;
			m_PlaneArray[i].GetObjPlane().isStatic = flag;
		}
	}

	public override void SetRenderEnable(bool flag, bool recursive=false)
	{
		base.SetRenderEnable(flag, recursive);

		if( m_PlaneArray!=null ) {
			for( int i=0; i<m_Digit; ++i ) {
				m_PlaneArray[i].GetObjPlane().transform.GetComponent<Renderer>().enabled = flag;
			}
		}
	}

	public void SetFillZero(bool flag)
	{
		m_IsFillZero = flag;
	}

	public void SetNumber(int n)
	{
		int str_length = n.ToString().Length;	//表示対象の文字数取得.

		int comma_cnt = 0;
		for( int i=0; i<m_Digit; ++i ) {
			bool do_loop = true;

			// With commas in use, every slot stays visible and leading zeros show even without
			// fill.
			if( !m_IsFillZero && !m_IsCommaUse ) {	//0埋めせず、コンマも使わない場合.
				if( i>=str_length ) {
					m_PlaneArray[i].gameObject.SetActive(false);
					do_loop = false;
				}
			}

			if( do_loop ) {
				if( !m_IsCommaUse || (i+1)%COMMA_INTERVAL!=0 ) {
					int num = n % 10;
					if( i!=0 ) {
						// comma_cnt counts only digit slots. Example: n=123456 with six slots and
						// commas gives slot 4 (123456/1000)%10 = 3.
						num = (n / (int)Mathf.Pow(10, comma_cnt)) % 10;
					}

					m_PlaneArray[i].SetNumber(num);

					++comma_cnt;
				}
				m_PlaneArray[i].gameObject.SetActive(true);
			}
		}
	}
	
	// MenuPlane生成、設定.
	private void SetMenuPlane(ref MenuPlane plane, Texture tex, string ssce, string cell, int pos_x)
	{
		GameObject plane_obj = MenuCommon.InstantiateMenuPlane();
		plane_obj.transform.parent = this.transform;
		plane_obj.transform.localPosition = new Vector3(pos_x, 0, 0);
		plane_obj.transform.localScale = new Vector3(1f, 1f, 1f);
		plane = plane_obj.GetComponent<MenuPlane>();
		plane.SetTexture(tex);
		plane.SetSsce(ssce, cell);
	}
}
