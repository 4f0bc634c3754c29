/*
 * Holds the state that menu quads share: a render flag, an alpha fade and a touch collision
 * registered by name with TouchCollisionManager. SetAlphaFadeIn and SetAlphaFadeOut start a fade.
 * UpdateFade advances it, and ProcFadeColor turns it into an alpha that it hands to
 * SetVertexAlpha. Subclasses supply SetVertexAlpha, SetVertexColor and the sorting methods, which
 * here only log a warning. UpdateCollision polls the manager and turns state changes into the
 * began, moved and ended delegates. Neither update method runs by itself; a subclass's Update must
 * call them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューで使用する板ポリ描画クラスのベース.
/// </summary>
public class MenuPlaneBase : MonoBehaviour
{
	// コリジョンボックス.
	protected string	m_CollisionName = null;
	/// <summary>
	/// Position that InitCollisionPos restores and that SetCollisionPosOffset adds its offset to.
	/// </summary>
	protected Vector2	m_CollisionInitPos;

	public enum FadeType
	{
		FadeNone = 0,
		FadeOut,
		FadeIn,
	}

	/// <summary>
	/// Set by the fade start methods so that the next UpdateFade only clears it and adds no time
	/// for that frame.
	/// </summary>
	protected bool		m_IsInitFade = false;

	protected bool		m_IsRenderEnable = true;

	public	class FadeFinishEvent : UnityEngine.Events.UnityEvent<MenuPlaneBase>{
	}
	/// <summary>
	/// Created on first use and reused; it holds at most the one callback given to the latest fade
	/// start.
	/// </summary>
	FadeFinishEvent m_FadeFinishEvent = null;
	protected FadeType	m_FadeType = FadeType.FadeNone;		// フェードステータス.
	protected float		m_AlphaFadeSec = 0f;				// フェード1の所要時間.
	protected float		m_AlphaFadeCnt = 0f;				// フェードカウント.
	protected float		m_AlphaFadeDelay = 0f;				// フェード開始までのディレイ.
	protected float		m_FadeAlpha = 1f;					// 現在のアルファ値.

	// タッチ架動用デリゲート.
	public delegate void TouchBeganProc(MenuPlaneBase sprite);
	public delegate void TouchEndedProc(MenuPlaneBase sprite, TouchScreen.TouchState state);
	public delegate void TouchMovedProc(MenuPlaneBase sprite);
	public TouchBeganProc	m_TouchBeganProc = null;
	public TouchMovedProc	m_TouchMovedProc = null;
	public TouchEndedProc	m_TouchEndedProc = null;

	protected TouchScreen.TouchState m_TouchState = TouchScreen.TouchState.None;
	protected bool m_TouchStart = false;

	protected virtual void SetVertexColor(Color color)
	{
		Debug.LogWarning("Failed SetVertexColor 継承先で実装されていません");
	}
	protected virtual void SetVertexAlpha(float alpha)
	{
		Debug.LogWarning("Failed SetVertexAlpha 継承先で実装されていません");
	}

	public virtual void SetRenderEnable(bool flag, bool recursive=false)
	{
		m_IsRenderEnable = flag;
		if( recursive ) {
			// Reaches only direct children that carry a MenuPlaneBase, and each of those recurses
			// further. The base only records the flag; subclasses turn their renderers on or off.
			foreach( Transform child_tr in transform ) {
				MenuPlaneBase plane = child_tr.GetComponent<MenuPlaneBase>();
				if( plane!=null ) {
					plane.SetRenderEnable(flag, true);
				}
			}
		}
	}
	public bool IsRenderEnable()
	{
		return m_IsRenderEnable;
	}
	public bool IsCollisionEnable()
	{
		return IsRenderEnable() && IsCreatedCollision();
	}
	public virtual bool IsCreatedCollision()
	{
		// An empty name counts as not created, the same as null.
		return m_CollisionName!=null && m_CollisionName!=string.Empty;
	}
	public string GetCollisionName()
	{
		return m_CollisionName;
	}
	public virtual void SetLayer(int layer)
	{
		this.transform.gameObject.layer = layer;
		// Only direct children are changed; grandchildren keep their layer.
		foreach( Transform child_tr in transform ) {
			child_tr.gameObject.layer = layer;
		}
	}

	public void SetColor(Color color)
	{
		SetVertexColor(color);
	}

	public virtual void SetSortingLayer(string name)
	{
		Debug.LogWarning("SortingLayerが設定されませんでした。 継承先で実装されていません");
	}
	
	public virtual void SetSortingOrder(int order_in_layer)
	{
		Debug.LogWarning("SortingOrderが設定されませんでした。 継承先で実装されていません");
	}

	// アルファ値設定.
	public virtual void SetAlpha(float alpha)
	{
		// Cancels any running fade without firing its finish event.
		m_FadeType = FadeType.FadeNone;
		m_FadeAlpha = alpha;

		SetVertexAlpha(m_FadeAlpha);
	}

	// フェードアウト設定.
	public void SetAlphaFadeOut(float sec, float delay, UnityEngine.Events.UnityAction<MenuPlaneBase> proc=null)
	{
		m_FadeType = FadeType.FadeOut;
		m_AlphaFadeSec = sec;
		m_AlphaFadeCnt = 0;
		m_AlphaFadeDelay = delay;

		m_IsInitFade = true;

		SetFadeFinishEvent(proc);

		ProcFadeColor();
	}

	// フェードイン設定.
	public void SetAlphaFadeIn(float sec, float delay, UnityEngine.Events.UnityAction<MenuPlaneBase> proc=null)
	{
		m_FadeType = FadeType.FadeIn;
		m_AlphaFadeSec = sec;
		m_AlphaFadeCnt = 0;
		m_AlphaFadeDelay = delay;

		m_IsInitFade = true;
		
		SetFadeFinishEvent(proc);
		
		ProcFadeColor();
	}

	private void SetFadeFinishEvent(UnityEngine.Events.UnityAction<MenuPlaneBase> proc)
	{
		if( m_FadeFinishEvent==null ) {
			m_FadeFinishEvent = new FadeFinishEvent();
		}
		
		// Clears callbacks from an earlier fade, so a replaced fade's callback never fires.
		m_FadeFinishEvent.RemoveAllListeners();
		
		if( proc!=null ) {
			m_FadeFinishEvent.AddListener(proc);
		}
	}

	public bool IsFadeScreen()
	{
		if( m_FadeType==FadeType.FadeNone ) {
			// True while any fade runs, or when idle at an alpha of exactly 1.
			if( m_FadeAlpha==1f ) {
				return true;
			} else {
				return false;
			}
		}

		return true;
	}

	// フェード中か
	public bool IsFade()
	{
		if( m_FadeType==FadeType.FadeNone ) {
			return false;
		}

		return true;
	}

	//フェードアウト中か.
	public bool IsFadeOutNow()
	{
		if( m_FadeType==FadeType.FadeOut ) {
			return true;
		}
		return false;
	}
	
	// フェードアウトしている.
	public bool IsFadeOut()
	{
		if( m_FadeAlpha==0f && m_FadeType==FadeType.FadeNone ) {
			return true;
		}

		return false;
	}

	// フェードインしている.
	public bool IsFadeIn()
	{
		if( m_FadeAlpha>=1f && m_FadeType==FadeType.FadeNone ) {
			return true;
		}

		return false;
	}
	
	// フェードの更新処理.
	protected void UpdateFade()
	{
		if( m_FadeType!=FadeType.FadeNone ) {
			if( m_IsInitFade ) {
				m_IsInitFade = false;
			} else if( m_AlphaFadeDelay>0f ) {
				m_AlphaFadeDelay -= Time.deltaTime;
			} else {
				m_AlphaFadeCnt += Time.deltaTime;
				// The counter is clamped, so the last frame gives exactly alpha 1 or 0. Example:
				// sec 0.5, counter 0.45, frame 0.1 gives 0.5.
				if( m_AlphaFadeCnt>m_AlphaFadeSec ) {
					m_AlphaFadeCnt = m_AlphaFadeSec;
				}

				ProcFadeColor();

				if( m_AlphaFadeCnt>=m_AlphaFadeSec ) {
					{	// 最終値で止めておく.
						if( m_FadeType==FadeType.FadeIn ) {
							m_FadeAlpha = 1f;
						} else if( m_FadeType==FadeType.FadeOut ) {
							m_FadeAlpha = 0f;
						}
						SetVertexAlpha(m_FadeAlpha);

						// Set to FadeNone before the event fires, so a callback that starts a new
						// fade keeps it.
						m_FadeType = FadeType.FadeNone;

						// フェード終了イベント.
						if( m_FadeFinishEvent!=null ) {
							m_FadeFinishEvent.Invoke(this);
						}
					}
				}
			}
		}
	}

	// フェードの更新処理.
	protected void ProcFadeColor()
	{
		{
			if( m_FadeType==FadeType.FadeIn ) {
				// A zero-length fade-in shows 0 until UpdateFade's end step sets 1; a zero-length
				// fade-out stays at 1 until it sets 0.
				if( m_AlphaFadeSec==0f ) {
					m_FadeAlpha = 0f;
				} else {
					m_FadeAlpha = 1f * (m_AlphaFadeCnt/m_AlphaFadeSec);
				}
			} else if( m_FadeType==FadeType.FadeOut ) {
				if( m_AlphaFadeSec==0f ) {
					m_FadeAlpha = 1f;
				} else {
					// Example: a fade-out over 2 seconds at a counter of 0.5 gives alpha 1 - 0.25
					// = 0.75.
					m_FadeAlpha = 1f - 1f * (m_AlphaFadeCnt/m_AlphaFadeSec);
				}
			}
		}
		
		SetVertexAlpha(m_FadeAlpha);
	}

	// コリジョンの更新処理.
	protected void UpdateCollision()
	{
		if( IsCollisionEnable() ) {
			TouchScreen.TouchState state = TouchCollisionManager.Instance.GetCollisionState(m_CollisionName);
			// Fires on every frame the state is Moved, not only on change.
			if( state==TouchScreen.TouchState.Moved ) {
				if( m_TouchMovedProc!=null ) {
					m_TouchMovedProc(this);
				}
			}

			if( state!=m_TouchState ) {
				m_TouchState = state;
				if( state==TouchScreen.TouchState.Began ) {
					m_TouchStart = true;
					if( m_TouchBeganProc!=null ) {
						m_TouchBeganProc(this);
					}
				} else if( state==TouchScreen.TouchState.Ended || state==TouchScreen.TouchState.None ) {
					// The ended callback fires only for a touch whose Began was seen; otherwise
					// the stored state is set back to None.
					if( m_TouchStart ) {
						m_TouchStart = false;
						if( m_TouchEndedProc!=null ) {
							m_TouchEndedProc(this, state);
						}						
					} else {
						m_TouchState = TouchScreen.TouchState.None;
					}
				}
			}
		} else {
			// A hidden plane or one without a collision drops a touch in progress without calling
			// the ended callback.
			m_TouchStart = false;
			m_TouchState = TouchScreen.TouchState.None;
		}
	}

	public void ResetTouchState()
	{
		// Clears the manager's record for this collision; the local m_TouchState is left as it is.
		TouchCollisionManager.CollisionInfo cinfo = TouchCollisionManager.Instance.GetCollisionInfo(m_CollisionName);
		if( cinfo!=null ) {
			cinfo.state = TouchScreen.TouchState.None;
		}
	}


	// 終了.
	public void RemoveCollision()
	{
		if( m_CollisionName!=null ) {
			// With no manager instance, the name is still cleared.
			if( TouchCollisionManager.Instance!=null ) {
				TouchCollisionManager.Instance.Remove(m_CollisionName);
			}
			m_CollisionName = null;
		}
	}

	// 座標のリセット.
	public void InitCollisionPos()
	{
		if( m_CollisionName!=null ) {
			TouchCollisionManager.Instance.SetPosition(m_CollisionName, m_CollisionInitPos);
		}
	}

	// 座標の上書き.
	public void UpdateCollisionTranslate(Vector2 translate)
	{
		if( m_CollisionName!=null ) {
			TouchCollisionManager.Instance.UpdateTranslate(m_CollisionName, translate);
		}
	}

	// コリジョン座標のオフセット設定.
	public void SetCollisionPosOffset(Vector2 offset)
	{
		if( m_CollisionName!=null ) {
			// Example: init (0,0) with offset (10,-5) sets the collision to (10,-5).
			TouchCollisionManager.Instance.SetPosition(m_CollisionName, new Vector2(m_CollisionInitPos.x+offset.x, m_CollisionInitPos.y+offset.y));
		}
	}

	// コリジョンの座標のオフセットを取得.
	public Vector2 GetCollisionPosOffset()
	{
		if( m_CollisionName!=null ) {
			return TouchCollisionManager.Instance.GetPosition(m_CollisionName);
		}

		return new Vector2(0f, 0f);
	}

	public TouchScreen.TouchState GetCollisionState()
	{
		if( m_CollisionName!=null ) {
			return TouchCollisionManager.Instance.GetCollisionState(m_CollisionName);
		}

		return TouchScreen.TouchState.None;
	}

	// 終了
	void OnDestroy()
	{
		RemoveCollision();
	}

	// コリジョンの終了.
	private void OnRemoveCollision()
	{
		// An empty name makes IsCreatedCollision false, while null checks elsewhere still pass.
		m_CollisionName = string.Empty;
	}
}
