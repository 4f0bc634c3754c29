/*
 * Makes a sparkle image pulse by copying a ping-pong ColorFade's current color onto itself every
 * frame.
 */
using UnityEngine;

/// <summary>
/// キラキラエフェクトの点滅処理クラス
/// </summary>
public class MenuDeckSelectBlink : CustomImage
{
	#region Serialize
	/// <summary>
	/// フェード処理
	/// </summary>
	[SerializeField]
	private ColorFade m_ColorFade;
	#endregion

	#region Publicメソッド
	/// <summary>
	/// コンポーネント情報を取っておく
	/// </summary>
	protected override void Start()
	{
		if (m_ColorFade == null)
		{
			m_ColorFade = GetComponent<ColorFade>();
		}

		// Sets a 0.45 interval and ping-pong playback, and sets color slot 1 to white at 0.3
		// alpha.
		m_ColorFade.SetInterval(0.45f);
		m_ColorFade.SetPlayType(ColorFade.PLAY.PingPong);
		m_ColorFade.SetFadeEnable(true);
		m_ColorFade.SetFadeColor(1, new Color(1.0f, 1.0f, 1.0f, 0.3f));
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected void Update()
	{
		// The color is applied only while a sprite is assigned.
		if (m_ColorFade != null && sprite != null)
		{
			color = m_ColorFade.GetColor();
		}
	}
	#endregion
}
