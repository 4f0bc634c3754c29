/*
 * Produces a color that blends over time through integer-keyed key colors, which other code reads
 * with GetColor. Keys 0 and 1 start as white, and m_Max tracks the highest key. Update blends
 * linearly from m_Key to m_KeyNext and, at the end of each interval, picks the next pair according
 * to the play type. Nothing blends until the fade is enabled, through Play or SetFadeEnable, and
 * SetPlayType has set a type other than None; Play itself never changes the type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Colors the fade.
/// </summary>
public class ColorFade : MonoBehaviour
{
	public enum PLAY
	{
		None,	// 再生しない
		Once,	// １度初めの状態に戻ります
		Loop,	// ループ
		PingPong,	// 初めの状態に戻り、再び逆方向に
	}

	// Fade中かどうか
	private bool m_IsFadeEnable;
	// 間隔
	private float m_Interval;
	// カウントタイマー
	private float m_Timer;

	// 現在のキー
	private int m_Key;
	// ひとつ先のキー
	private int m_KeyNext;
	// 最大数
	private int m_Max;

	// フェードさせる色
	[SerializeField]
	private Color m_Color;

	// 色リスト
	private Dictionary<int, Color> m_ColorList;

	// 再生の設定
	private PLAY m_Play;

	/// <summary>
	/// Direction flag used only by PingPong: false walks the keys upward, true walks them downward.
	/// </summary>
	private bool m_Reverse;
	public void SetPlayType(ColorFade.PLAY play) {
		m_Play = play;
	}


	//---------------------------------------------
	// 初期化
	//---------------------------------------------
	void Awake() {
		// デフォルトは1.5秒
		m_Interval = 1.5f;
		m_Timer = 0.0f;

		m_Key = 0;
		m_KeyNext = 1;

		// The serialized color is replaced by a zeroed one, so GetColor returns (0,0,0,0) until
		// Play with reset or the first blending Update.
		m_Color = new Color();

		// 色をリストで管理してみる
		m_ColorList = new Dictionary<int, Color>();
		// m_Max keeps its default of 0 here, so the first AddFadeColor call writes key 1 and
		// replaces this white entry.
		m_ColorList[0] = new Color(1, 1, 1);
		m_ColorList[1] = new Color(1, 1, 1);

		m_Play = PLAY.None;
		m_Reverse = false;
	}

	//---------------------------------------------
	// 現在の色の取得
	//---------------------------------------------
	public Color GetColor() {
		return m_Color;
	}

	//---------------------------------------------
	// フェード動作のON/OFF
	//---------------------------------------------
	public void SetFadeEnable(bool enable)
	{
		m_IsFadeEnable = enable;
	}

	//---------------------------------------------
	// ひとつのカラーにかかる時間を設定
	//---------------------------------------------
	public void SetInterval(float interval)
	{
		// The 0.01 floor keeps the division by m_Interval in Update away from zero.
		m_Interval = Mathf.Max(interval, 0.01f);
	}

	//---------------------------------------------
	// 色の設定
	//---------------------------------------------
	public void SetFadeColor(int idx, Color col)
	{
		if (idx > m_Max) {
			m_Max = idx;
		}

		m_ColorList[idx] = col;
	}

	//---------------------------------------------
	// 色を追加
	//---------------------------------------------
	public void AddFadeColor(Color col)
	{
		m_Max++;
		m_ColorList[m_Max] = col;
	}


	//---------------------------------------------
	// フェードの再生
	//---------------------------------------------
	public void Play(bool reset = true)
	{
		m_IsFadeEnable = true;

		if (reset) {
			m_Timer = 0.0f;
			m_Key = 0;
			m_KeyNext = 1;

			m_Color = m_ColorList[0];
		}
	}

	//---------------------------------------------
	// 更新
	//---------------------------------------------
	void Update () 
	{
		if(!m_IsFadeEnable || m_Play==PLAY.None) {
			return;
		}

		// Clamping the timer to the interval keeps p between 0 and 1 after a long frame; once the
		// timer reaches the interval, p is 1 and the output equals the next key.
		m_Timer = Math.Min(m_Interval, m_Timer + Time.deltaTime);

		float p = m_Timer / m_Interval;

		m_Color = new Color( m_ColorList[m_Key].r*(1-p) + m_ColorList[m_KeyNext].r*p,
						   m_ColorList[m_Key].g*(1-p) + m_ColorList[m_KeyNext].g*p,
						   m_ColorList[m_Key].b*(1-p) + m_ColorList[m_KeyNext].b*p,
						   m_ColorList[m_Key].a*(1-p) + m_ColorList[m_KeyNext].a*p);

		if( m_Timer>=m_Interval ){
			m_Timer = 0.0f;

			switch(m_Play){
			case PLAY.Once:
				{
					// Example with keys 0 to 2: when m_KeyNext is 2, no wraps to 0 and playback is
					// set to None. The loop below still moves the pair to 2 and 0, then Update
					// stops and the output stays at key 2.
					int no = (m_KeyNext + 1)%(m_Max + 1);
					if (no == 0)
					{
						// 一周したので終わる
						SetPlayType(PLAY.None);
					}

					for (int i = no; i <= m_Max; i++)
					{
						if (m_ColorList.ContainsKey(i))
						{
							m_Key = m_KeyNext;
							m_KeyNext = i;
							break;
						}
					}
				}
				break;

			case PLAY.Loop:
				{
					// The modulo lets the last key blend back into key 0; with m_Max 2 and
					// m_KeyNext 2, the pair becomes 2 and 0.
					int i = (m_KeyNext + 1) % (m_Max + 1);
					for (int n = i; n <= m_Max; n++) {
						if (m_ColorList.ContainsKey(n))
						{
							m_Key = m_KeyNext;
							m_KeyNext = n;
							break;
						}
					}
				}
				break;

			case PLAY.PingPong:
				{
					// PingPong
					bool change = false;

					// change is true when the walk has reached the end it is heading toward; that
					// step goes the other way and the flag flips. With keys 0 to 2 the pairs run
					// 0-1, 1-2, 2-1, 1-0, 0-1 and repeat.
					if ((!m_Reverse && m_KeyNext >= m_Max)
						|| (m_Reverse && m_KeyNext <= 0))
					{
						change = true;
					}

					if (m_Reverse == change)
					{
						// 順方向
						for (int i = m_KeyNext + 1; i <= m_Max; i++)
						{
							if (m_ColorList.ContainsKey(i))
							{
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}
					}
					else
					{
						for (int i = m_KeyNext - 1; i >= 0; i--)
						{
							if (m_ColorList.ContainsKey(i))
							{
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}
					}

					if (change)
					{
						m_Reverse = !m_Reverse;
					}
				}

				break;
			}
		}
	}
}
