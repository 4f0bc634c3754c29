using UnityEngine;

/// <summary>
/// 点滅色の共有. Every CustomImageBlink reads its colour from this one ColorFade, so all blinking
/// images blink together. The fade is set up as MenuDeckSelectBlink sets up its own: ping-pong
/// every 0.45 seconds between white and white at alpha 0.3.
/// </summary>
public class SingletonColorBlink : SingletonMonoBehaviour<SingletonColorBlink>
{
	public ColorFade m_ColorFade;

	protected override void Init()
	{
		if (m_ColorFade == null)
		{
			m_ColorFade = gameObject.AddComponent<ColorFade>();
		}

		m_ColorFade.SetInterval(0.45f);
		m_ColorFade.SetPlayType(ColorFade.PLAY.PingPong);
		m_ColorFade.SetFadeEnable(true);
		m_ColorFade.SetFadeColor(1, new Color(1.0f, 1.0f, 1.0f, 0.3f));
	}
}
