/*
 * Scrolls a UI text leftward across a container rect as a ticker, using a phase machine that
 * Update runs each frame. Play(true) places the text just past the container's right edge and
 * enters SCROLL. Each frame then subtracts a fixed speed from the text's world x. When the text's
 * right edge passes the container's left edge, it restarts (optionally after a wait) or finishes.
 * With center wait on, a check and position pair chosen by SetCenterWaitTiming detects the target
 * crossing, snaps the text there, holds it for m_CenterTimeMax seconds, then resumes at the
 * second-half speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScrollText : MonoBehaviour
{
	[SerializeField]Text m_Text;
	[SerializeField]RectTransform m_TextRect;
	[SerializeField]RectTransform m_MyRect;

	private const float RESTART_WAIT_DEFAULT = 1.0f;
	public const float CENTER_WAIT_DEFAULT = 1.0f;

	private const float SCROLL_SPEED_DEFAULT = 3.0f;

	private enum PHASE
	{
		NONE,
        PAUSE,
        RESTART_WAIT,
        SCROLL,
        VIEW_WAIT,
        FINISH
    }

	private PHASE m_Phase;
    private PHASE m_PausePrev;

	private float m_SpeedFirstHalf = SCROLL_SPEED_DEFAULT;
	private float m_SpeedSecondHalf = SCROLL_SPEED_DEFAULT;

	private float m_RestartWaitTimeMax = RESTART_WAIT_DEFAULT;
	private float m_CenterTimeMax = CENTER_WAIT_DEFAULT;

	private bool m_IsLoopEnable;
	private bool m_IsCenterStop;
	public Vector2 m_TextOfs;
	private Mask m_MaskComponent;

	private bool m_IsRetratWaitEnable;
	private float m_RestartWaitTimer;

	System.Func<bool>		m_CheckCenterProc;
	System.Func<Vector2>	m_GetCenterPosProc;

	private bool m_IsCenterWaitEnable;
	private bool m_IsFirstHalf;
	public float m_CenterOfs;
	private float m_CenterTimer;

	public void ResetTextPosCenter()
	{
		float pos_x = m_MyRect.rect.x + m_MyRect.rect.width * 0.5f + m_TextOfs.x;
		float pos_y = m_MyRect.rect.y + m_MyRect.rect.height * 0.5f + m_TextOfs.y;
		m_TextRect.localPosition = new Vector3(pos_x, pos_y, m_TextRect.localPosition.z);
	}

	public void SetText(string text)
	{
		m_Text.text = text;
	}

	public void SetTextSize( int size )
	{
		m_Text.fontSize = size;
	}

	public void SetFont(Font font, Material material)
	{
		m_Text.font = font;
				m_Text.material = material;
	}

	public void SetLineSpacing( float line_spacing )
	{
		m_Text.lineSpacing = line_spacing;
	}

	public string GetText()
	{
		return m_Text.text;
	}

	public float GetTextWidth()
	{
		return m_TextRect.rect.width;
	}

	public void SetScrollSpeed( float first_half, float second_half)
	{
		// Speeds are clamped to at least 0.1 so the text keeps moving left. They are subtracted
		// once per frame, not scaled by deltaTime, so the on-screen speed follows the frame rate.
		m_SpeedFirstHalf = Mathf.Max(first_half, 0.1f);
		m_SpeedSecondHalf = Mathf.Max(second_half, 0.1f);
	}

	public void SetLoopEnable(bool enable)
	{
		m_IsLoopEnable = enable;
	}

	public void SetCenterStopEnable(bool enable)
	{
		m_IsCenterStop = enable;
	}

	public void SetTextOffsetX( float ofs_x )
	{
		SetTextOffset( new Vector2( ofs_x, m_TextOfs.y ) );
	}

	public void SetTextOffset( Vector2 ofs )
	{
		m_TextOfs = ofs;
	}

	public void SetRestartWaitEnable( bool enable )
	{
		m_IsRetratWaitEnable = enable;
	}

	public void SetCenterWaitEnable( bool enable )
	{
		m_IsCenterWaitEnable = enable;
	}

	public void SetCenterWaitTiming( bool pivot_left, float ofs_x = 0.0f )
	{
		m_CenterOfs = ofs_x;

		if(pivot_left)
		{
			// The check and the position are switched as a pair, so the snap lands on the same
			// target the check tested against.
			m_CheckCenterProc = IsLeftOverText;
			m_GetCenterPosProc = GetLeftOverPos;
		}
		else
		{
			m_CheckCenterProc = IsCenterOverText;
			m_GetCenterPosProc = GetCenterOverPos;
		}
	}

	public void SetCenterWaitTime( float time )
	{
		m_CenterTimeMax = time;
	}

	public void SetMask( bool enable = true )
	{
		if( enable )
		{
			if(m_MaskComponent == null)
			{
				m_MaskComponent = gameObject.AddComponent<Mask>();
			}
			m_MaskComponent.enabled = enable;
		}
		else if(m_MaskComponent != null)
		{
			m_MaskComponent.enabled = enable;
		}
	}

	public bool IsScrollFinish()
	{
		if(m_IsLoopEnable)
		{
			// Looping never sets FINISH, so this returns true after the warning.
			Debug.LogWarning("Failed IsScrollFinish !!!!! loop is enable");
			return true;
		}
		return m_Phase == PHASE.FINISH;
	}

	public void Play( bool reset = true )
	{
		// With reset the text restarts from the right edge. Without it, the phase saved by Pause
		// is resumed, or SCROLL if none was saved; with center stop on it becomes NONE instead,
		// which Update leaves idle. m_PausePrev is cleared in every case, so the next Pause
		// records afresh.
		if(reset)
		{
			ResetTextPos();
		    m_Phase = PHASE.SCROLL;
		}
		else
		{
			if(m_Phase == PHASE.PAUSE && m_PausePrev != PHASE.NONE)
			{
				m_Phase = m_PausePrev;
			}
			else
			{
				m_Phase = PHASE.SCROLL;
			}

			if(m_IsCenterStop)
			{
				m_Phase = PHASE.NONE;
			}
		}
		m_PausePrev = PHASE.NONE;
	}

	public void Pause()
	{
		// Without this guard, a second Pause would save PAUSE as the previous phase and resuming
		// would stay paused.
		if(m_Phase != PHASE.PAUSE)
		{
			m_PausePrev = m_Phase;
			m_Phase = PHASE.PAUSE;
		}
	}

	void Awake()
	{
		// The default check and its matching position are set here, until SetCenterWaitTiming
		// is called.
		m_CheckCenterProc = IsCenterOverText;
		m_GetCenterPosProc = GetCenterOverPos;
		// Looping starts on, so unless SetLoopEnable(false) is called the text restarts endlessly
		// and FINISH comes only through center stop.
		m_IsLoopEnable = true;
	}

	void Update()
	{
		switch(m_Phase)
		{
		case PHASE.NONE:
			break;

		case PHASE.PAUSE:
			break;

		case PHASE.RESTART_WAIT:
			m_RestartWaitTimer += Time.deltaTime;
			if(m_RestartWaitTimer > m_RestartWaitTimeMax)
			{
				m_RestartWaitTimer = 0.0f;
				m_Phase = PHASE.SCROLL;
			}
			break;

		case PHASE.SCROLL:
			// The first-half speed applies until VIEW_WAIT clears m_IsFirstHalf, or always when
			// center wait is off.
			if(!m_IsCenterWaitEnable || m_IsFirstHalf)
			{
				m_TextRect.position -= new Vector3( m_SpeedFirstHalf, 0.0f );
			}
			else
			{
				m_TextRect.position -= new Vector3( m_SpeedSecondHalf, 0.0f );
			}

			if( m_IsCenterWaitEnable || m_IsCenterStop )
			{
				// m_IsFirstHalf limits the hold or stop to once per pass; ResetTextPos sets it
				// again for the next pass.
				if(m_IsFirstHalf && m_CheckCenterProc())
				{
					if(m_IsCenterStop)
					{
						m_Phase = PHASE.FINISH;
					}
					else
					{
						var pos = m_GetCenterPosProc();
						// Snapping removes the overshoot of up to one frame's step past the
						// target.
						m_TextRect.anchoredPosition = pos;
						m_Phase = PHASE.VIEW_WAIT;
					}
				}
			}

			if(IsScrollOut())
			{
				if(m_IsLoopEnable)
				{
					ResetTextPos();
					if(m_IsRetratWaitEnable)
					{
						m_Phase = PHASE.RESTART_WAIT;
					}
					else
					{
						m_Phase = PHASE.SCROLL;
					}
				}
				else
				{
					m_Phase = PHASE.FINISH;
				}
			}
			break;

		case PHASE.VIEW_WAIT:
			m_CenterTimer += Time.deltaTime;
			if(m_CenterTimer > m_CenterTimeMax)
			{
				m_CenterTimer = 0.0f;
				m_Phase = PHASE.SCROLL;
				m_IsFirstHalf = false;
			}
			break;

		} // switch
	}

	void ResetTextPos()
	{
		// Example with a centered text pivot: container rect x -200 and width 400, text width 100,
		// offset 0 give pos_x = -200 + 400 + 50 = 250, so the text's left edge starts at the
		// container's right edge.
		float pos_x = m_MyRect.rect.x + m_MyRect.rect.width;
		pos_x += (m_TextRect.rect.width * 0.5f) - m_TextOfs.x;
		float pos_y = m_MyRect.rect.y + m_MyRect.rect.height * 0.5f;
		pos_y += m_TextOfs.y;
		m_TextRect.localPosition = new Vector3(pos_x, pos_y, m_TextRect.localPosition.z);

		m_IsFirstHalf = true;
	}

	bool IsCenterOverText()
	{
		float target = m_MyRect.position.x + m_CenterOfs;
		float text_pos = m_TextRect.position.x - m_TextOfs.x;

		// True only on the frame of crossing. Example with target 0 and speed 3: text_pos 2 gives
		// 2 >= 0 and -1 < 0, so true; text_pos 5 gives 2, not below 0, so false.
		return text_pos >= target && text_pos - m_SpeedFirstHalf < target;
	}

	bool IsLeftOverText()
	{
		float target = -m_MyRect.rect.xMax + m_CenterOfs;
		float text_pos = m_TextRect.anchoredPosition.x - m_TextRect.rect.xMax - m_TextOfs.x;

		return text_pos <= target && text_pos - m_SpeedFirstHalf < target;
	}

	Vector2 GetCenterOverPos()
	{
		Vector2 pos = Vector2.zero;
		pos.x += m_CenterOfs;

		pos += m_TextOfs;

		return pos;
	}

	Vector2 GetLeftOverPos()
	{
		// The returned x makes IsLeftOverText's text_pos exactly equal its target (center offset
		// minus container xMax), and the two container y terms cancel, leaving only m_TextOfs.y.
		Vector2 pos = Vector2.zero;
		pos.x += m_CenterOfs;

		//left over
		pos -= new Vector2(m_MyRect.rect.xMax, m_MyRect.rect.y);
		pos += new Vector2(m_TextRect.rect.xMax, m_MyRect.rect.y) + m_TextOfs;

		return pos;
	}

	bool IsScrollOut()
	{
		// Example: container width 400 gives me_out -200. With text width 100 and offset 0, this
		// is true once anchoredPosition.x < -250, that is, when the text's right edge is past the
		// left edge.
		float text_out = m_TextRect.anchoredPosition.x + m_TextRect.rect.width * 0.5f - m_TextOfs.x;
		float me_out = -(m_MyRect.rect.width * 0.5f);
		return text_out < me_out;
	}
}
