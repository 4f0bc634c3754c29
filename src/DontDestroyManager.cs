/*
 * Keeps one manager object alive across scene loads and makes sure a sound player component, a
 * screen-fade canvas and two prefab references exist. CreateInstance is the entry point: the first
 * call makes the object persistent and builds everything, and later calls rebuild only what is
 * still null. The results are held in static fields, so other code reads them without holding the
 * manager.
 */
using UnityEngine;

public class DontDestroyManager : SingletonMonoBehaviour<DontDestroyManager>
{

	private static DSM m_TanzaniaSoundPlayer = null;
	public 	static CanvasFadeGUI	m_CanvasFade;
	public	static GameObject		m_CanvasDialogPrefab;
	public	static GameObject		m_ConnectingPrefab;

    public static void CreateInstance()
	{
		if( !SingletonMonoBehaviour<DontDestroyManager>.IsAlive() )
		{
			Instance.Init();
		}
		else
		{
			Instance.CheckChildren();
		}
    }

	protected override void Init()
	{
		DontDestroyOnLoad( gameObject );
		CreateChildren();
	}

	protected void CheckChildren()
	{
		CreateChildren();
	}

	private void CreateChildren()
	{
		if( m_TanzaniaSoundPlayer == null )
		{
			m_TanzaniaSoundPlayer = gameObject.AddComponent<DSM>();
		}
		
		// Unity's == reports a destroyed component as null, so a fade canvas lost along with its
		// object is rebuilt on the next CreateInstance.
		if( m_CanvasFade == null )
		{
			string path = StringTable.Instance.GetBuiltInFilePath( "prefab/common/CanvasFadeGUIPrefab" );
            GameObject obj = Instantiate( Resources.Load(path) ) as GameObject;
			
			// Instantiate with no parent makes the canvas a separate root, so it needs its own
			// DontDestroyOnLoad.
			DontDestroyOnLoad( obj );
			
			m_CanvasFade = obj.GetComponent<CanvasFadeGUI>();
			m_CanvasFade.SetFadeColor( new Color( 0.0f, 0.0f, 0.0f, 1.0f ), true );
			
			Canvas canvas = m_CanvasFade.GetCanvas();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = Camera.main;
			canvas.planeDistance = 1000;
			canvas.sortingLayerName = "Top";
			canvas.sortingOrder = GameDefine.SORT_ORDER_FADE;
		}
		
		if( m_CanvasDialogPrefab == null )
		{
			string path = StringTable.Instance.GetBuiltInFilePath( "prefab/common/CanvasDialogPrefab" );
            m_CanvasDialogPrefab = Resources.Load(path) as GameObject;
		}
		
		// 簡易通信エフェクトがひな形のＰｒｅｆａｂエフェクトを参照したかったので
		// DDMに保持させておく。
		if( m_ConnectingPrefab == null )
		{
			string path = StringTable.Instance.GetBuiltInFilePath( "prefab/common/ConnectingPrefab" );
            m_ConnectingPrefab = Resources.Load(path) as GameObject;
		}
	}
}
