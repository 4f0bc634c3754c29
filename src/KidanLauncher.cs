/*
 * Base for shot launchers. It holds the shared state and the Hit event, and declares Fire,
 * GetStateTime and IsCompleted for subclasses. Its Update lets inspector flags fire a test shot,
 * or fill the transforms, while IDLE.
 */
using UnityEngine;


public abstract class KidanLauncher : MonoBehaviour
{
	public delegate void HitHandler(KidanLauncher kidan, bool isLast);

	public enum STATE
	{
		IDLE,
		CHARGE,		//!< チャージステート
		CHARGE2,	//!< チャージ２ステート
		FIRED,		//!< 発射ステート
		HIT,		//!< ヒット時ステート
		PIERCING,	//!< 貫通中ステート
		BOMB,		//!< 爆発ステート
	};

	public Transform startTrans;
	public Transform endTrans;
	
	// テスト用の設定
	public bool testfire;
	public bool testGard;
	public bool testAutoSet;
	public bool testAutoSetExchange;

	protected STATE	state	= STATE.IDLE;

	abstract public void Fire(Transform src, Transform tgt, bool _isGard = false);
	abstract public float GetStateTime();
	abstract public bool IsCompleted();

	// HIT 時に呼ばれるコールバック
	public event HitHandler Hit;

	// HIT 時に遅延を設けて呼ばれるコールバック
	protected void CallOnHit(KidanLauncher kidan, bool isLsst)
	{
		// Nothing is raised when no handler is subscribed.
		if (Hit != null) {
			Debug.Log("<color=red> Hit!! </color>" + isLsst );   // テスト
			// A null kidan is replaced by this launcher, so a forwarding parent can pass its child
			// as the sender.
			Hit(kidan == null ? this : kidan, isLsst);
        }
    }

	public virtual STATE GetState()
	{
		return state;
	}

	/// <summary>
	/// Only IDLE is handled. testfire and testAutoSet clear themselves, so each triggers once per
	/// set.
	/// </summary>
	protected virtual void Update()
	{
		switch (state)
		{
		case STATE.IDLE:
			if (testfire)
			{
				testfire =false;
				if (startTrans== null || endTrans== null) {
					AutoSetLeaderCard();
				}
				Fire(testGard);
			}
			
			if (testAutoSet)
			{
				AutoSetLeaderCard();
				testAutoSet = false;
			}
			
			break;
		}
	}
	
	public void Fire(bool _isGard = false)
	{
		Fire(startTrans, endTrans, _isGard);
	}
	
	/// <summary>
	/// Objects that are not found leave the field unchanged. The exchange swaps whatever values
	/// result.
	/// </summary>
	private void AutoSetLeaderCard()
	{
		GameObject debugHeroCard = GameObject.Find("Player_0/DebugHeroCard(Clone)");
		if (debugHeroCard)
		{
		    startTrans = debugHeroCard.transform;
		}

		debugHeroCard = GameObject.Find("Player_1/DebugHeroCard(Clone)");
		if (debugHeroCard)
		{
		    endTrans = debugHeroCard.transform;
		}
		
		if (testAutoSetExchange)
		{
			var temp = startTrans;
			startTrans = endTrans;
			endTrans = temp;
		}
	}
}
