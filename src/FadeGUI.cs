/*
 * Fades a CustomImage between clear and a stored fade colour over a set time, stepped each frame
 * in Update. StartFade shows the image, resets the timer and applies the first frame at once.
 * Update advances the timer through AlphaFade and returns the state to None when time is up. A
 * fade-in ends by hiding the image, while a fade-out leaves it covering and raises the flag
 * IsFadeOutEnded reports, which Awake sets true before any fade.
 */
using UnityEngine;

public class FadeGUI : MonoBehaviour
{
	public enum FADE_STATE
	{
		None = 0,
		In,
		Out,
	}

	public const float FADE_TIME_DEFAULT = 0.2f;

	[SerializeField] private CustomImage m_FadeImage = null;
	[SerializeField] private CanvasRenderer m_FadeImageRenderer = null;

	private FADE_STATE m_FadeState = FADE_STATE.None;
	private bool m_FadeOutEnded = false;

	private Color m_Color = Color.clear;
	private float m_Timer = 0f;
	private float m_EndTime = 0f;

	public void SetFadeColor( Color color, bool set_color = false )
	{
		m_Color = color;
		if ( set_color )
		{
			m_FadeImage.color = color;
		}
	}

	public void StartFade( bool fade_in, float time = FADE_TIME_DEFAULT )
	{
		Debug.Log( "<color=#b0b0b0>StartFade" + ( fade_in ? "In" : "Out" ) + "</color>" );

		// Renderer alpha goes back to 1 because SetVisible(false) zeroes it; the fade itself rides
		// on the image colour's alpha.
		m_FadeImageRenderer.SetAlpha( 1.0f );
		m_FadeImage.SetRenderEnable( true );

		if ( fade_in )
		{
			m_FadeState = FADE_STATE.In;
			m_FadeOutEnded = false;
		}
		else
		{
			m_FadeState = FADE_STATE.Out;
			m_FadeOutEnded = false;
		}

		m_Timer = 0f;

		m_EndTime = time;
		// Only negative times fall back to the default; zero is kept, and AlphaFade then shows the
		// end value at once.
		if ( time < 0f )
		{
			m_EndTime = FADE_TIME_DEFAULT;
		}

		AlphaFade();
	}

	public bool IsFade()
	{
		return m_FadeState != FADE_STATE.None;
	}

	public bool IsFadeOut()
	{
		return m_FadeState == FADE_STATE.Out;
	}

	public bool IsFadeOutEnded()
	{
		return m_FadeOutEnded;
	}

	public void SetVisible( bool visible )
	{
		m_FadeImageRenderer.SetAlpha( visible ? 1f : 0f );
		m_FadeImage.SetRenderEnable( visible );
	}

	public void SetParent( Transform parent )
	{
		m_FadeImage.transform.SetParent( parent, false );
	}

	private void Awake()
	{
		m_Color = new Color( 0f, 0f, 0f, 1f );

		m_FadeOutEnded = true;
	}

	private void Start()
	{
		m_FadeImage.SetRaycastEnable( false );
	}

	private void Update()
	{
		switch ( m_FadeState )
		{
			case FADE_STATE.None:
				{

				}
				break;

			case FADE_STATE.In:
			case FADE_STATE.Out:
				{
					m_Timer += Time.deltaTime;

					if ( m_Timer > m_EndTime )
					{
						m_Timer = m_EndTime;
					}

					AlphaFade();

					if ( m_Timer >= m_EndTime )
					{
						if ( m_FadeState == FADE_STATE.In )
						{
							m_FadeImageRenderer.SetAlpha( 0f );
							m_FadeImage.SetRenderEnable( false );
						}

						if ( m_FadeState == FADE_STATE.Out )
						{
							m_FadeOutEnded = true;
						}

						m_FadeState = FADE_STATE.None;

						m_Timer = 0f;
					}
				}
				break;
		}
	}

	private void AlphaFade()
	{
		float alpha = 0f;
		if ( m_EndTime <= 0f )
		{
			alpha = m_FadeState == FADE_STATE.In ? 0f : 1f;
		}
		else
		{
			// Example: 0.05 s into a 0.2 s fade gives 0.25; a fade-in flips it to 0.75, which then
			// scales the fade colour's own alpha.
			alpha = m_Timer / m_EndTime;
			if ( m_FadeState == FADE_STATE.In )
			{
				alpha = 1f - alpha;
			}
		}

		m_FadeImage.color = new Color( m_Color.r, m_Color.g, m_Color.b, m_Color.a * alpha );
	}
}
