/*
 * Drives a full-screen colored plane that fades in (opaque to clear) or out (clear to opaque) over
 * a set time. FadeIn or FadeOut shows the plane, sets the state and restarts the timer. Update
 * then advances the timer and recomputes the alpha through ProcFadeColor. When the time is up it
 * snaps the alpha, hides the plane after a fade-in and returns to None, which the Is methods poll.
 */
using UnityEngine;

public class FadeControl : MonoBehaviour
{
	public enum FadeState
	{
		None = 0,
		In,
		Out,
	}
	public enum FadeType
	{
		Alpha = 0,
	}
	private FadeState	m_State;
	private FadeType	m_Type;
	private ColorPlate	m_FadePlane;

	protected float		m_Timer;
	protected float		m_FadeTime;
	protected Color		m_FadeColor;
	private float		m_FadeAlpha;
	private float		m_FadePriority;
	private float		m_FadeAlphaMax = 1.0f;	// フェードアルファの最大値

	protected static FadeControl instance;

	public static FadeControl Instance
	{
		get
		{
			// Looks the component up once and caches it. The error goes through the project's
			// Debug wrapper, so it may print nothing, and callers then get null.
			if (instance == null)
			{
				instance = (FadeControl)FindObjectOfType(typeof(FadeControl));

				if (instance == null)
				{
					Debug.LogError("Instance Error");
				}
			}
			
			return instance;
		}
	}

	private void	Awake()
	{
		m_State = FadeState.None;
		m_Type = FadeType.Alpha;
		m_FadePriority = -950.0f;

		m_FadePlane = ColorPlate.Create( gameObject, "_FadePlane" );
		m_FadePlane.SetPosition( new Vector3( 0.0f, 0.0f, 0.0f ) );
		m_FadePlane.SetSize( 2272.0f, 1278.0f );
		m_FadePlane.SetVisible( false );
		UtilityFunc.SetLayerRecursively( m_FadePlane.gameObject, LayerMask.NameToLayer("Top") );
	}
	
	private void Update()
	{
		if( m_State == FadeState.None )
		{
			return;
		}

		m_Timer += Time.deltaTime;
		// Clamping keeps the ratio in ProcFadeColor at no more than 1, so the last frame lands
		// exactly on the end alpha.
		if( m_Timer > m_FadeTime )
		{
			m_Timer = m_FadeTime;
		}
		
		if( m_Type == FadeType.Alpha )
		{
			ProcFadeColor();
		}
		
		if( m_Timer >= m_FadeTime)
		{
			if( m_State == FadeState.In)
			{
				m_FadeAlpha = 0.0f;
				m_FadePlane.SetVisible(false);
			}
			else if( m_State == FadeState.Out)
			{
				m_FadeAlpha = 1.0f;
			}
			m_State = FadeState.None;
			m_Timer = 0.0f;
		}
	}

	public void SetFadeColor(Color c, bool alpha = false)
	{
		m_FadeColor = c;
		
		// Only the RGB of the material color is replaced unless alpha is true, so changing the
		// color alone keeps the current fade level.
		Color col= m_FadePlane.GetComponent<MeshRenderer>().material.GetColor("_Color");
		col.r = m_FadeColor.r;
		col.g = m_FadeColor.g;
		col.b = m_FadeColor.b;
		if(alpha)
			col.a = m_FadeColor.a;
		m_FadePlane.GetComponent<MeshRenderer>().material.SetColor("_Color", col);
	}

	public void SetPriority(float prio)
	{
		m_FadePriority = prio;
		gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, m_FadePriority );
	}
	protected virtual void ProcFadeColor()
	{
		if( m_State == FadeState.In)
		{
			if( m_FadeTime == 0.0f )
			{
				m_FadeAlpha = 0.0f;
			}
			else
			{
				// Example: FadeIn(0.5) after 0.2 s gives 1 - 0.2/0.5 = 0.6. A zero duration skips
				// the division and jumps straight to the end value.
				m_FadeAlpha = 1.0f - 1.0f * ( m_Timer / m_FadeTime );
			}
		}
		else if( m_State == FadeState.Out)
		{
			if( m_FadeTime == 0.0f )
			{
				m_FadeAlpha = 1.0f;
			}
			else
			{
				m_FadeAlpha = 1.0f * ( m_Timer / m_FadeTime );
			}
		}
		// m_FadeAlphaMax scales what is drawn: with a max of 0.5, a finished fade-out shows at
		// half opacity while m_FadeAlpha still reads 1.
		m_FadeColor.a = m_FadeAlpha * m_FadeAlphaMax;
		
		SetFadeColor( m_FadeColor,true );
	}


	public void Fade(float time, Color start, Color target)
	{
		m_FadeTime = time;
		m_Timer = 0;
	}
	
	public void FadeIn(float sec)
	{
		m_FadePlane.SetVisible(true);
		m_State = FadeState.In;
		m_Type = FadeType.Alpha;
		m_Timer = 0.0f;
		m_FadeTime = sec;
		
		ProcFadeColor();
	}
	public void FadeOut(float sec)
	{
		m_FadePlane.SetVisible(true);
		m_State = FadeState.Out;
		m_Type = FadeType.Alpha;
		m_Timer = 0.0f;
		m_FadeTime = sec;
		ProcFadeColor();
	}

	public bool IsFade()
	{
		if(m_State == FadeState.None)
			return false;
		return true;
	}

	public bool IsFadeOutNow()
	{
		if( m_State == FadeState.Out)
			return true;
		
		return false;
	}

	/// フェードアウトが完了しているかチェック
	public bool IsFadeOut()
	{
		// True only once a fade-out has finished: while it runs the state is Out, so this stays
		// false until Update resets the state to None.
		if( m_FadeAlpha >= 1.0f && m_State == FadeState.None )
		{
			return true;
		}
		return false;
	}

	/// <summary>フェードアルファの最大値を指定する</summary>
	public void SetFadeAlphaMax( float max )
	{
		m_FadeAlphaMax = max;
	}

	/// <summary>戦闘画面用のプレートに切り替える</summary>
	public void ChagenToBattleFade( bool changeLayer )
	{
		m_FadePlane.SetSize( 3408.0f, 1917.0f );
		if ( changeLayer )
		{
			gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, -980.0f );
			var cam = GameObject.Find( "Frame Camera" ).GetComponent<Camera>();
			cam.cullingMask |= 1 << LayerMask.NameToLayer( "Top" ); // ↑でレイヤーが変わるので一応
		}
	}
}
