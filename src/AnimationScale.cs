/*
 * Drives a repeating pulse on a RectTransform. Update runs a small phase machine: it waits out a
 * delay, tweens the scale up to m_TargetScale, then tweens it back to m_DefaultScale, and then
 * loops or stops. LeanTween completion callbacks move the phase forward. IsPhaseInit makes each
 * tween start only on the first Update after a phase change. The optional callback runs just
 * before each grow tween starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// スケールアニメーションのする
/// </summary>
public class AnimationScale : MonoBehaviour
{
	[SerializeField] public RectTransform m_TargetRect = null;
	[SerializeField] private bool m_IsLoop = true;
	[SerializeField] private float m_BetweenDelay = 0.5f;
	[SerializeField] private float m_DefaultScale = 1f;
	[SerializeField] private float m_TargetScale = 1.5f;
	[SerializeField] private float m_AnimationTimeFirstHalf = 0.1f;
	[SerializeField] private float m_AnimationTimeSecondHalf = 0.1f;
	[SerializeField]
	LeanTweenType m_TweenTypeFirstHalf;
	[SerializeField]
	LeanTweenType m_TweenTypeSecondHalf;

	/// <summary>
	/// Starts in WAIT_DELAY with m_Timer at 0, and m_PhaseOld defaults to NONE. The first Update
	/// therefore switches phase at once, and the grow tween starts on the second Update.
	/// </summary>
	private PHASE m_Phase = PHASE.WAIT_DELAY;
	private PHASE m_PhaseOld;
	private float m_Timer;

	enum PHASE
	{
		NONE,

		WAIT_DELAY,
		TO_TARGET_SCALE,
		TO_DEFAULT_SCALE,
	}

	System.Action<RectTransform> m_FirstHalfScaleStartProc;
	public void SetFirstHalfScaleStartProc(System.Action<RectTransform> proc)
	{
		m_FirstHalfScaleStartProc = proc;
	}

	void Start()
	{
		if (m_TargetRect == null)
		{
			m_TargetRect = GetComponent<RectTransform>();
		}
	}

	void Update()
	{
		// NONE has no case, so once a non-looping run ends, Update does nothing.
		switch (m_Phase)
		{
			case PHASE.WAIT_DELAY:
				m_Timer -= Time.deltaTime;
				if (m_Timer <= 0.0f)
				{
					SetPhase(PHASE.TO_TARGET_SCALE);
				}
				break;

			case PHASE.TO_TARGET_SCALE:
				if (IsPhaseInit())
				{
					if (m_FirstHalfScaleStartProc != null)
					{
						m_FirstHalfScaleStartProc(m_TargetRect);
					}

					var tween = LeanTween.scale(m_TargetRect, Vector3.one * m_TargetScale, m_AnimationTimeFirstHalf);
					tween.setEase(m_TweenTypeFirstHalf);
					tween.setOnComplete(() =>
					{
						SetPhase(PHASE.TO_DEFAULT_SCALE);
					});
				}
				break;

			case PHASE.TO_DEFAULT_SCALE:
				if (IsPhaseInit())
				{
					var tween = LeanTween.scale(m_TargetRect, Vector3.one * m_DefaultScale, m_AnimationTimeSecondHalf);
					tween.setEase(m_TweenTypeSecondHalf);
					tween.setOnComplete(() =>
					{
						if (m_IsLoop)
						{
							if (m_BetweenDelay > 0f)
							{
								SetPhase(PHASE.WAIT_DELAY);
								// The timer is reset here so that WAIT_DELAY counts down the full
								// between-delay before the next grow.
								m_Timer = m_BetweenDelay;
							}
							else
							{
								SetPhase(PHASE.TO_TARGET_SCALE);
							}
						}
						else
						{
							SetPhase(PHASE.NONE);
						}
					});
				}
				break;
		}
	}

	private void SetPhase(PHASE set)
	{
		m_PhaseOld = m_Phase;
		m_Phase = set;
	}
	/// <summary>
	/// True only on the first call after SetPhase changed the phase. Copying m_Phase into
	/// m_PhaseOld makes later calls return false, so each tween is launched once per phase.
	/// </summary>
	private bool IsPhaseInit()
	{
		var ret = (m_Phase != m_PhaseOld);
		m_PhaseOld = m_Phase;
		return ret;
	}
}
