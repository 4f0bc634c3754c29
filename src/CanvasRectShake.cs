/*
 * Makes one or more RectTransforms shuttle between their resting position and a position offset by
 * m_MoveVector. ReplaceTargetsBasePos records each target's current anchoredPosition, and
 * ReplaceTargetShakedPos derives the far position. StartTween runs one leg toward whichever end is
 * next. Update watches each target's completion flag and starts the next leg, flipping direction
 * each time, so the motion repeats once Play runs; nothing in this class sets m_Play back to
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 指定したRectTransformのSetAnchoredPositionで指定した座標上をシェイクさせる.
/// </summary>
internal class CanvasRectShake : MonoBehaviour
{
    /// <summary>
    /// RectTransを動かすシェイクをさせるターゲット.
    /// </summary>
    [System.Serializable]
    public class ShakeTarget
    {
        /// <summary>
        /// 動かす対象のRectTransform.
        /// </summary>
        public RectTransform m_RectTransform;

        /// <summary>
        /// 移動ベクトルをH方向反転させるかどうか.
        /// </summary>
        public bool m_HorizontalReverse;

        /// <summary>
        /// 移動ベクトルをV方向反転させるかどうか.
        /// </summary>
        public bool m_VerticalReverse;
    }

    /// <summary>
    /// Runtime state for each target: the two end points, plus flags that let Update alternate
    /// legs.
    /// </summary>
    private class ShakeTargetParam
    {
        public ShakeTarget m_ShakeTarget;
        public Vector2 m_BasePos;
        public Vector2 m_ShakedPos;
        public bool m_TweenComplete;		// 片道トゥイーン終了フラグ(往復で使う).
        public bool m_Turn;				// 復路かどうか.
    }

    [SerializeField] private bool m_PlayOnAwake = false;
    [SerializeField] private bool m_Horizontal = false;
    [SerializeField] private bool m_Vertical = false;

    // シェイク用移動パラメータ.

    [SerializeField] private List<ShakeTarget> m_Targets;

    [SerializeField] private Vector2 m_MoveVector;

    [SerializeField] private float m_MoveTime = DEFAULT_MOVE_TIME;
    [SerializeField] private LeanTweenType m_MoveFirstTween = DEFAULT_FIRST_TWEEN;
    [SerializeField] private LeanTweenType m_MoveTurnTween = DEFAULT_TURN_TWEEN;
    private const float DEFAULT_MOVE_TIME = 0.4f;
    private const LeanTweenType DEFAULT_FIRST_TWEEN = LeanTweenType.easeInExpo;
    private const LeanTweenType DEFAULT_TURN_TWEEN = LeanTweenType.easeOutExpo;

    private bool m_Play;

    private List<ShakeTargetParam> m_TargetParams;

    public void Play()
    {
        if (m_Targets == null || m_Targets.Count <= 0)
        {
            Debug.LogWarning("Failed CanvasRectShake.Play !!!!! targets is null");
            return;
        }
        m_Play = true;
        // Parameters are built only on the first Play, so base positions stay as captured then,
        // and m_Turn is not reset on later calls.
        if (m_TargetParams == null)
        {
            ReplaceTargetsBasePos();
        }

        // Far positions are recomputed on every Play, so a change from SetMoveVector applies on
        // the next call.
        ReplaceTargetShakedPos();

        for (int i = 0, max = m_TargetParams.Count; i < max; ++i)
        {
            StartTween(m_TargetParams[i]);
        }
    }

    public void SetMoveTargets(List<ShakeTarget> targets)
    {
        m_Targets = targets;
        // Base positions come from the targets' current anchoredPosition, so call this while they
        // are at rest; a target caught mid-leg would keep that displaced spot as its base.
        ReplaceTargetsBasePos();
    }

    public void SetMoveVector(Vector2 move)
    {
        m_MoveVector = move;
    }

    public void SetMoveTime(float time)
    {
        m_MoveTime = time;
    }

    public void SetMoveTween(LeanTweenType first, LeanTweenType turn)
    {
        m_MoveFirstTween = first;
        m_MoveTurnTween = turn;
    }

    private void Awake()
    {
        if (m_PlayOnAwake == true)
        {
            if (m_Targets == null || m_Targets.Count <= 0)
            {
                Debug.LogWarning("Failed PlayOnAwake !!!!! targets is null");
                return;
            }
            // Base positions are built here, so Play finds them ready and does not rebuild.
            ReplaceTargetsBasePos();
            Play();
        }
    }

    private void Update()
    {
        // A completed leg is restarted on the next frame, so one out-and-back cycle takes about 2
        // × m_MoveTime, 0.8 seconds by default, plus up to two frames.
        if (m_Play == true && m_TargetParams != null && m_TargetParams.Count > 0)
        {
            for (int i = 0, max = m_TargetParams.Count; i < max; ++i)
            {
                // トゥイーン完了フラグチェック.
                if (m_TargetParams[i].m_TweenComplete == true)
                {
                    StartTween(m_TargetParams[i]);
                }
            }
        }
    }

    /// <summary>
    /// 基準位置のリプレイス.
    /// </summary>
    private void ReplaceTargetsBasePos()
    {
        if (m_TargetParams == null)
        {
            m_TargetParams = new List<ShakeTargetParam>();
        }
        m_TargetParams.Clear();

        for (int i = 0, max = m_Targets.Count; i < max; ++i)
        {
            ShakeTargetParam targetParam = new ShakeTargetParam();
            targetParam.m_ShakeTarget = m_Targets[i];
            targetParam.m_BasePos = targetParam.m_ShakeTarget.m_RectTransform.anchoredPosition;

            m_TargetParams.Add(targetParam);
        }
    }

    /// <summary>
    /// 移動後の座標をリプレイス.
    /// </summary>
    private void ReplaceTargetShakedPos()
    {
        // Axes not enabled by m_Horizontal or m_Vertical are zeroed, then flipped per target.
        // m_MoveVector (10,5) with only horizontal on gives (10,0); a target with
        // m_HorizontalReverse and base (100,50) gets a far position of (90,50).
        Vector2 hvvector = m_MoveVector;
        if (m_Horizontal == false)
        {
            hvvector.x = 0f;
        }
        if (m_Vertical == false)
        {
            hvvector.y = 0f;
        }

        for (int i = 0, max = m_TargetParams.Count; i < max; ++i)
        {
            ShakeTargetParam targetParam = m_TargetParams[i];
            Vector2 move = hvvector;
            if (targetParam.m_ShakeTarget.m_HorizontalReverse == true)
            {
                move.x = -move.x;
            }
            if (targetParam.m_ShakeTarget.m_VerticalReverse == true)
            {
                move.y = -move.y;
            }
            targetParam.m_ShakedPos = targetParam.m_BasePos + move;
        }
    }
    private void StartTween(ShakeTargetParam param)
    {
        if (param == null)
        {
            Debug.LogWarning("Failed StartTween !!!!! param is null");
            return;
        }

        // Cleared first so Update does not start another leg while this one runs.
        param.m_TweenComplete = false;

        Vector2 targetPos = Vector2.zero;
        LeanTweenType tweenType = LeanTweenType.linear;
        // Outward legs use the first ease toward the far position; return legs use the turn ease
        // back to the base.
        if (param.m_Turn == true)
        {
            targetPos = param.m_BasePos;
            tweenType = m_MoveTurnTween;
        }
        else
        {
            targetPos = param.m_ShakedPos;
            tweenType = m_MoveFirstTween;
        }

        LeanTween.move(param.m_ShakeTarget.m_RectTransform, targetPos, m_MoveTime).setEase(tweenType).setOnComplete(() =>
        {
            param.m_TweenComplete = true;
            // Flipping m_Turn here sends the next leg the other way.
            param.m_Turn = !param.m_Turn;
        });
    }
}
