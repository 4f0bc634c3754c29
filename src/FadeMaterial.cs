/*
 * Loops a material's colour through four timed steps: hold the first colour, blend to the second,
 * hold the second, then blend back. Awake builds the material and the default step times and
 * colours, so Init, SetColor and SetStep must come after it. m_Timer counts down the current
 * step's duration. Update blends only during the two fade steps, and StepUpdate moves on once the
 * timer drops below zero.
 */
using System.Collections.Generic;
using UnityEngine;

// フェードイン、フェードアウトでマテリアルの色を変化させる
internal class FadeMaterial : MonoBehaviour
{
	// 遷移ステップ
	public enum FadeStep
	{
		COLOR_FIRST_WAIT,      //!< １色目のキープ
		FADE_OUT,              //!< １色目からの色変化
		COLOR_SECOND_WAIT,     //!< ２色目のキープ
		FADE_IN,               //!< ２色目からの色変化
		END,                   //!< 末尾
	}

	// 各ステップの時間
	private const float TIME_VISIBLE = 1.4f;
	private const float TIME_OUT = 0.3f;
	private const float TIME_INVISIBLE = 1.4f;
	private const float TIME_IN = 0.3f;

	private FadeStep m_Step = FadeStep.COLOR_FIRST_WAIT;  //!< 遷移ステップ
	private Material m_Mat;                               //!< フェード対象のマテリアル
	private Dictionary<FadeStep, float> m_Time;           //!< ステップ毎の時間管理
	private float m_Timer;                                //!< ステップの経過時間管理
	private Color[] m_Color;	                          //!< 色情報

	public void Init( Color col1, Color col2 )
	{
		m_Color[0] = col1;
		m_Color[1] = col2;

		// Shows the first colour at once; the step and timer are left as they are.
		m_Mat.color = m_Color[0];
	}

	public Material GetMaterial()
	{
		return m_Mat;
	}

	// ステップの時間を設定
	public void SetTime( FadeStep step, float time )
	{
		m_Time[ step ] = time;
	}

	// ステップを設定
	public void SetStep( FadeStep step )
	{
		m_Step = step;
		// The new step restarts at its full duration.
		m_Timer = m_Time[ m_Step ];

		int from_idx = 0;
		int to_idx = 1;

		// 逆方向
		if ( m_Step == FadeStep.COLOR_SECOND_WAIT || m_Step == FadeStep.FADE_IN )
		{
			// COLOR_SECOND_WAIT and FADE_IN begin from the second colour, so their blend runs from
			// index 1 back to 0.
			from_idx = 1;
			to_idx = 0;
		}

		MaterialUpdate( from_idx, to_idx, 0f );
	}

	// ステップを取得
	public FadeStep GetStep()
	{
		return m_Step;
	}

	// 色セット
	public void SetColor( Color set_col, bool second_color )
	{
		int set_idx = second_color ? 1 : 0;
		m_Color[ set_idx ] = set_col;
	}

	private void Awake()
	{
		// マテリアルの用意
		GameObject mat_go = MenuCommon.InstantiateMenuText();
		// new Material copies the text renderer's material, so the copy outlives the Destroy below
		// and colour changes touch only this copy.
		m_Mat = new Material( mat_go.transform.Find( "Text" ).GetComponent<MeshRenderer>().material );
		Destroy( mat_go );

		m_Step = FadeStep.COLOR_FIRST_WAIT;

		m_Time = new Dictionary<FadeStep, float>();
		m_Time[ FadeStep.COLOR_FIRST_WAIT ] = TIME_VISIBLE;
		m_Time[ FadeStep.FADE_OUT ] = TIME_OUT;
		m_Time[ FadeStep.COLOR_SECOND_WAIT ] = TIME_INVISIBLE;
		m_Time[ FadeStep.FADE_IN ] = TIME_IN;

		m_Timer = m_Time[ m_Step ];

		m_Color = new Color[2];
		m_Color[0] = new Color( 1f, 1f, 1f, 1f );
		m_Color[1] = new Color( 1f, 1f, 1f, 0f );
	}

	private void Update()
	{
		if ( m_Step == FadeStep.FADE_OUT || m_Step == FadeStep.FADE_IN )
		{
			int from_idx = 0;
			if ( m_Step == FadeStep.FADE_IN )
			{
				from_idx = 1;
			}

			int to_idx = 1 - from_idx;
			MaterialUpdate( from_idx, to_idx, -1f );
		}
		bool change_step = StepUpdate();

		if ( change_step )
		{
			// Any overshoot past zero is dropped, so each step runs its full time.
			m_Timer = m_Time[ m_Step ];
		}
	}

	// 色の変更
	private void MaterialUpdate( int from, int to, float ratio = -1f )
	{
		float track = 0f;

		// 計算した割合に
		if ( ratio < 0f || ratio > 1f )
		{
			// Example: FADE_OUT lasts 0.3 s; with 0.1 s left, track is (0.3 - 0.1) / 0.3 ≈ 0.67 of
			// the way to the target colour.
			track = ( m_Time[ m_Step ] - m_Timer ) / m_Time[ m_Step ];
		}
		else
		{
			track = ratio;
		}

		// Keeps track within 0..1 even if SetTime shortens a step below the time still on the
		// timer.
		track = Mathf.Min( 1f, Mathf.Max( 0f, track ) );
		m_Mat.color = new Color(
			m_Color[ from ].r * ( 1f - track ) + m_Color[ to ].r * track,
			m_Color[ from ].g * ( 1f - track ) + m_Color[ to ].g * track,
			m_Color[ from ].b * ( 1f - track ) + m_Color[ to ].b * track,
			m_Color[ from ].a * ( 1f - track ) + m_Color[ to ].a * track
		);
	}

	// ステップの遷移
	private bool StepUpdate()
	{
		m_Timer -= Time.deltaTime;
		if ( m_Timer < 0 )
		{
			// Example: from FADE_IN, (3 + 1) % 4 wraps to COLOR_FIRST_WAIT, so END is never
			// reached.
			m_Step = ( FadeStep )(( ( int )m_Step + 1 ) % ( int )FadeStep.END );
			return true;
		}
		return false;
	}
}
