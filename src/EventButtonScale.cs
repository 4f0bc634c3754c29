/*
 * Adds a press animation to EventButton. A press, or moving back onto the button while held,
 * scales the object up in x and y with LeanTween, and a release or click scales it back to 1. Each
 * hook first cancels any tween still running on the GameObject so that growing and shrinking do
 * not overlap.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> ボタンの押下、クリック時動作変更クラス </summary>
public class EventButtonScale : EventButton
{
	#region 定数
	//--------------------------------------------------------------------------
	//! @brief 定数
	//--------------------------------------------------------------------------
	/// <summary> タッチ時の拡大率 </summary>
	public const		float			TOUCH_SCALE_SIZE			= 1.1f;
	/// <summary> タッチ時の拡大時間 </summary>
	public const		float			TOUCH_SCALE_TIME			= 0.07f;
	/// <summary> タッチ時の縮小時間 </summary>
	public const		float			TOUCH_SCALE_TIME_CANCEL		= 0.02f;
	/// <summary> タッチ時のイージング（入り） </summary>
	public const		LeanTweenType	TOUCH_SCALE_EASE_IN			= LeanTweenType.easeOutQuad;
	/// <summary> タッチ時のイージング（出） </summary>
	public const		LeanTweenType	TOUCH_SCALE_EASE_OUT		= LeanTweenType.easeInQuad;
	#endregion

#region メンバ変数
	//--------------------------------------------------------------------------
	//! @brief メンバ変数
	//--------------------------------------------------------------------------
	/// <summary> タッチ時の拡大率 </summary>
	private float					m_TouchScaleSize				= TOUCH_SCALE_SIZE;
#endregion

	#region 共通メソッド
	//--------------------------------------------------------------------------
	//! @brief 共通メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// タッチ時の拡大率設定.
	/// </summary>
	public void SetScaleSize(float size)
	{
		// Read at each press. A value of 1 gives no visible growth, and 1.1 grows the button by
		// 10%.
		m_TouchScaleSize = size;
	}
	#endregion


	#region 独自メソッド
	//--------------------------------------------------------------------------
	//! @brief 独自メソッド
	//--------------------------------------------------------------------------
	/// <summary>
	/// プレス入力時のコールバック.
	/// </summary>
	protected override void OnPressProc(PointerEventData event_data)
	{
		if ( !IsEnable() )
		{
			return;
		}
		base.OnPressProc(event_data);
		//縮小中なら縮小を中止
		if (LeanTween.isTweening(gameObject))
		{
			// LeanTween.cancel on the GameObject stops every tween on it, not only the scale
			// tween.
			LeanTween.cancel(gameObject);
		}
		//拡大演出開始
		LeanTween.scale(gameObject, new Vector3(m_TouchScaleSize, m_TouchScaleSize, 1), TOUCH_SCALE_TIME).setEase(TOUCH_SCALE_EASE_IN);
	}

	/// <summary>
	/// リリース時のコールバック.
	/// </summary>
	protected override void OnReleaseProc()
	{
		if ( !IsEnable() )
		{
			return;
		}
		base.OnReleaseProc();
		//拡大中なら拡大を中止
		if (LeanTween.isTweening(gameObject))
		{
			// Release shrinks in 0.02 s, faster than the 0.07 s grow.
			LeanTween.cancel(gameObject);
		}
		//縮小演出開始
		LeanTween.scale(gameObject, new Vector3(1, 1, 1), TOUCH_SCALE_TIME_CANCEL).setEase(TOUCH_SCALE_EASE_OUT);
	}

	/// <summary>
	/// クリック入力時のコールバック.
	/// </summary>
	public override void OnPointerClick(PointerEventData event_data)
	{
		if( !IsEnable() )
		{
			return;
		}
		// The click callbacks and sound run in the base call before the shrink starts. The shrink
		// here uses the slower 0.07 s time, unlike release.
		base.OnPointerClick(event_data);
		//拡大中なら拡大を中止
		if (LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		//縮小演出開始
		LeanTween.scale(gameObject, new Vector3(1, 1, 1), TOUCH_SCALE_TIME).setEase(TOUCH_SCALE_EASE_OUT);
	}
	#endregion
}
