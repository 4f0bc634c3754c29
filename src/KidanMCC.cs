/*
 * Timer-driven launcher built on ESSRoot effects. Fire places the charge effects at the source
 * facing the target, with WorldUpVec as up. It places the hit effects at the target facing against
 * WorldUpVec and pulls the bomb effect up to 100 units toward the camera. Update then steps
 * through CHARGE to FIRED after chargeTime and FIRED to BOMB after fireTime, when the Hit event is
 * scheduled. It returns to IDLE once the bomb effect stops running. _isGard is not used.
 */
using UnityEngine;

public class KidanMCC : KidanLauncher
{
	public GameObject chargePrefab;
	public GameObject chargeTPrefab;
	public GameObject hitPrefab;
	public GameObject hitTPrefab;
	public GameObject bomPrefab;
	
	private ESSRoot charge;
	private ESSRoot chargeT;
	private ESSRoot hit;
	private ESSRoot hitT;
	private ESSRoot bom;
	
	public bool testStop;

	public float	chargeTime;
	public float	fireTime; 		
	public float	hitWaitTime;	
	public float	hitCallBackDelay; 

    public  bool doTween = false;
	public LeanTweenType tweenType = LeanTweenType.easeOutSine;
	public float tweenTime = 1.0f;

	private float	stateTime;		//!< ステートの時間
	
	private bool	isComplete;		//!< 処理が終了しているかどうか

    private Vector3 WorldUpVec;

	public override float GetStateTime()
	{
		return stateTime;
	}

	void Awake()
	{
		if (chargePrefab) charge = GameObject.Instantiate(chargePrefab).GetComponent<ESSRoot>();
		if (chargeTPrefab) chargeT = GameObject.Instantiate(chargeTPrefab).GetComponent<ESSRoot>();
		if (hitPrefab) hit = GameObject.Instantiate(hitPrefab).GetComponent<ESSRoot>();
		if (hitTPrefab) hitT = GameObject.Instantiate(hitTPrefab).GetComponent<ESSRoot>();
		if (bomPrefab) bom = GameObject.Instantiate(bomPrefab).GetComponent<ESSRoot>();
		
		if (charge) charge.transform.SetParent(this.transform, true);
		if (chargeT) chargeT.transform.SetParent(this.transform, true);
		if (hit) hit.transform.SetParent(this.transform, true);
		if (hitT) hitT.transform.SetParent(this.transform, true);
		if (bom) bom.transform.SetParent(this.transform, true);
		
		var ssl = GetComponent<SortingLayer>();
		if (ssl == null)
		{
			ssl = gameObject.AddComponent<SortingLayer>();
		}
		ssl.SetAllChildren = true;
		ssl.LayerName = "Top";
	}
	
	void SetState(STATE _state)
	{
		if (state == _state) return;
		state		= _state;
		stateTime	= 0.0f;
	}
	protected override void Update()
	{
		base.Update();
		
		// The inspector stop flag stops the hit and charge effects and forces IDLE without setting
		// completion.
		if (testStop)
		{
			testStop = false;
			hit.Stop();
			charge.Stop();
			state = STATE.IDLE;
		}
		
		switch (state)
		{
		case STATE.IDLE:
			break;
		
		case STATE.CHARGE:
			if (stateTime >= chargeTime)
			{
				// The hit effects start together with the FIRED state and are stopped when
				// fireTime has passed.
				hit.Play();
				hitT.Play();
				SetState(STATE.FIRED);
			}
			break;

		case STATE.FIRED:
			if (stateTime >= fireTime)
			{
				charge.Stop();
				hit.Stop();
				bom.Play();
				SetState(STATE.BOMB);
				// The Hit event fires hitCallBackDelay seconds after the bomb effect starts.
				Invoke("CallHitCallBack", hitCallBackDelay);			
				
			}
			break;
			
		case STATE.BOMB:

			// After hitWaitTime seconds in BOMB the shot reports complete. The state stays BOMB
			// until the bomb effect stops.
			if (stateTime >= hitWaitTime) 
            isComplete = true;

            if (!bom.isRunning)
            {
                isComplete = true;
                StopAll();
                SetState(STATE.IDLE);
            }
			break;
		}

		stateTime += Time.deltaTime;

	}

	public override void Fire(Transform src, Transform tgt, bool _isGard = false)
	{
		StopAll();
		isComplete = false;
        GameObject targetObj = GameObject.FindGameObjectWithTag("BATTLE_AREA");
        if (targetObj)
        {
            WorldUpVec = - targetObj.transform.forward;
        }
        else
        {
            WorldUpVec = Vector3.up;
        }




		Vector3 targetPos   = tgt.position;
		Vector3 startPos    = src.position;

		// Stored so the base-class parameterless Fire repeats this shot.
		startTrans = src;
		endTrans   = tgt;

		charge.transform.position = src.position;
		chargeT.transform.position = src.position;

		charge.transform.rotation = Quaternion.LookRotation((targetPos - startPos), WorldUpVec);
		chargeT.transform.rotation = Quaternion.LookRotation((targetPos - startPos), WorldUpVec);

        if (hit)
        {
            hit.transform.position = endTrans.position;
            hitT.transform.position = endTrans.position;

			hit.transform.rotation = Quaternion.LookRotation(-WorldUpVec, endTrans.transform.up);
			hitT.transform.rotation = Quaternion.LookRotation(-WorldUpVec, endTrans.transform.up);
        }

		
		// MoveTowards stops at the camera, so a camera closer than 100 units puts the bomb effect
		// at its position.
		bom.transform.position = Vector3.MoveTowards(targetPos, Camera.main.transform.position, 100.0f);

		charge.Play ();
		chargeT.Play ();
		// State is set directly, and stateTime is reset at the end of Fire.
		state = STATE.CHARGE;

		stateTime = 0.0f;
	}

	protected void StopAll(bool noStopHitEffect = false)
	{
		if (charge) charge.Stop();
		if (chargeT) chargeT.Stop();
		if (hit) hit.Stop();
		if (hitT) hitT.Stop();
		
		// noStopHitEffect spares the bomb effect here; the hit effects are always stopped.
		if (bom && !noStopHitEffect) bom.Stop();
	}
	
	public void ResetCompleteFlag()
	{
		isComplete = false;
	}

	private void CallHitCallBack()
	{
		// This launcher always reports itself as the last shot.
		CallOnHit(null, true); 
	}

	public override bool IsCompleted()
	{
		if (isComplete) return true;
		return false;
	}
}
