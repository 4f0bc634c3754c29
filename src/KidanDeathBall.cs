/*
 * Plays a charged energy-ball shot from a source to a target as a state machine. Fire places the
 * reused effect instances along the line (pulled toward the main camera) and either runs a lifting
 * charge tween or shoots at once. PlayShot and PlayBullet start the hand and bullet effects.
 * Update then moves the bullet by tween or by speed and acceleration, keeps the beam stretched
 * from the start point to the bullet, and on HIT schedules the delayed Hit event. It then pierces
 * or explodes, and ends in IDLE with isComplete set.
 */
using UnityEngine;


public class KidanDeathBall : KidanLauncher
{
	public GameObject handPrefab;		//!< 溜め開始地点
	public GameObject bulletPrefab;		//!< 溜め地点から発射された直後の着弾する前のプレハブ
	public GameObject beamPrefab;		//!< 追加・光線（玉の軌跡に光線を敷く）
	public GameObject hitPrefab;		//!< 着弾時の命中プレハブ
	public GameObject gardPrefab;		//!< かすり・ガードプレハブ
	public GameObject chargePrefab;		//!< 溜めプレハブ
	public GameObject chargePrefabSub;	//!< 溜め２プレハブ

	private ParticleSystem	hand;		//!< 手から発射されるまでのプレハブ
	private ParticleSystem	bullet;		//!< 発射された玉プレハブ
	private KameBeam		beam;		//!< 追加・光線
	private ParticleSystem	hit;		//!< 爆発
	private ParticleSystem	gard;		//!< 爆発ガード
	private ParticleSystem	charge;		//!< チャージエフェクト
	private ParticleSystem	chargeSub;	//!< チャージエフェクト２
	
	public float speed;					//!< 速度
	public float firstDistance;			//!< 構えを始めて玉が見える距離
	public float chargeTime;			//!< 溜め時間
	public float offsetToCam;			//!< 開始点をカメラに寄せる距離
	public bool piercing;				//!< 貫通するか
	public float piercingTime;			//!< 貫通時間
	public float subChargeDelay;		//!< 溜め２を再生するまでの時間
	public float shotDelay;				//!< 手から発射されるまでの時間
    public float BulletMoveDelay;       //!< 弾丸動き始める時間
    public float hitWaitMaxTime;		//!< 当たったと仮定して終了する時間(エラー防止)
	public bool ClearHitBullet;			//!< ヒット時に弾をクリアするかどうか
	/// <summary>
	/// Acceleration in units per second squared, added to currentSpeed each frame only in the
	/// non-tween movement.
	/// </summary>
	public float acc;

	public  bool    doTween         = false;        //!< Tween可能か
	public LeanTweenType tweenType  = LeanTweenType.easeOutSine; //!< 補間タイプ
	public LeanTweenType chargeTweenType = LeanTweenType.easeOutSine; //!< チャージ時の補間タイプ
	public float tweenTime          = 1.0f;         //!< 補間時間
    public bool  doCharge           = true;         //!< チャージを行うか
    public float chargeUp;                          //!< チャージ時にどれぐらい浮かすか
	public float hitCallBackDelay;		//!< ヒットコールバックの遅延

    /// <summary>
    /// Lift direction for the charge tween, taken in Fire from the BATTLE_AREA object or world up.
    /// </summary>
    private Vector3 WorldUpVec;

	private Vector3 startPos;		//!< 開始地点
	private Vector3 targetPos;		//!< 終了地点
	private Vector3 currentPos;		//!< 現在の玉の位置
	private float	stateTime;		//!< ステートの時間

	private bool	isGard;			//!< かすったかどうか
	private bool	isComplete;		//!< 処理が終了しているかどうか

	private float	currentSpeed;		//!< 角度を計算する現在のスピード

	private LTDescr ltDescrFire;		//!< 弾丸移動のLT
	private LTDescr ltDescrCharge;		//!< チャージエフェクトのLT

	public bool isLast = true;    // これを親の中でも最後に撃つものに設定しておいてください

	public override float GetStateTime()
	{
		return stateTime;
	}

	public override bool IsCompleted()
	{
		if (isComplete) return true;
		// BOMB is the last enum value, so this only holds in BOMB. After hitWaitMaxTime seconds
		// there, the shot counts as complete even while the explosion effects still play.
		if (state >= STATE.BOMB && stateTime > hitWaitMaxTime) return true;
		return false;
	}

	void Awake()
	{
		// Each optional prefab is instantiated once per launcher and reused by every Fire. A
		// missing prefab leaves its field null, and every later use checks for that.
		if (handPrefab) hand	= GameObject.Instantiate(handPrefab).GetComponent<ParticleSystem>();
		if (bulletPrefab) bullet = GameObject.Instantiate(bulletPrefab).GetComponent<ParticleSystem>();
		if (beamPrefab) beam	= GameObject.Instantiate(beamPrefab).GetComponent<KameBeam>();
		if (hitPrefab) hit		= GameObject.Instantiate(hitPrefab).GetComponent<ParticleSystem>();
		if (gardPrefab) gard	= GameObject.Instantiate(gardPrefab).GetComponent<ParticleSystem>();
		if (chargePrefab) charge = GameObject.Instantiate(chargePrefab).GetComponent<ParticleSystem>();
		if (chargePrefabSub) chargeSub = GameObject.Instantiate(chargePrefabSub).GetComponent<ParticleSystem>();

		if (hand) hand.transform.SetParent(this.transform, true);
		if (bullet) bullet.transform.SetParent(this.transform, true);
		if (beam) beam.transform.SetParent(this.transform, true);
		if (hit) hit.transform.SetParent(this.transform, true);
		if (gard) gard.transform.SetParent(this.transform, true);
		if (charge) charge.transform.SetParent(this.transform, true);
		if (chargeSub) chargeSub.transform.SetParent(this.transform, true);

		// Reuses an existing SortingLayer component or adds one, then sets it to apply to all
		// children with layer name "Top".
		var ssl = GetComponent<SortingLayer>();
		if (ssl == null)
		{
			ssl = gameObject.AddComponent<SortingLayer>();
		}
		ssl.SetAllChildren = true;
		ssl.LayerName = "Top";
	}

	/// <summary>
	/// stateTime is reset only on a real change, so setting the current state again keeps its timer
	/// running.
	/// </summary>
	void SetState(STATE _state)
	{
		if (state == _state) return;
		state		= _state;
		stateTime	= 0.0f;
	}

	protected override void Update()
	{
		// The base class handles inspector test firing while IDLE before this state machine runs.
		base.Update();

		switch (state)
		{
		case STATE.IDLE:
			break;

		case STATE.CHARGE:
			break;

		case STATE.FIRED:
			// BulletMoveDelay counts from entering FIRED. Until then the bullet stays at the point
			// set by Fire or by the charge tween.
			if (bullet && stateTime > BulletMoveDelay)
			{
				if (doTween == true)
				{  
					// The tween is started once; while it runs it drives the bullet, so the manual
					// position update below is skipped and the beam follows the bullet.
					if (ltDescrFire == null)
					{
						ltDescrFire = LeanTween.move(bullet.gameObject, targetPos, tweenTime);
	                	ltDescrFire.setEase(tweenType);
	                	ltDescrFire.setOnComplete(() => {
							currentPos = targetPos;
							if (beam) beam.UpdatePos(startPos, targetPos);
	                    	SetState(STATE.HIT);
	                    	ltDescrFire = null;
						});
					}
				}
				else
				{
					// Moves along the bullet's forward axis, which Fire aimed at the target.
					// Example: speed 10 and acc 5 give about 15 units per second after one second.
					currentPos += bullet.transform.forward * currentSpeed * Time.deltaTime;
					currentSpeed += acc * Time.deltaTime;
				}
			}

			// While a tween runs, LeanTween owns the bullet's position, so only the beam is
			// updated from it.
			if (ltDescrFire == null)
			{
				if (bullet)
				{
					bullet.transform.position = currentPos;
				}

				if (beam)
				{
					beam.UpdatePos(startPos, currentPos);
				}
			}
			else if (beam && bullet)
			{
				beam.UpdatePos(startPos, bullet.transform.position);
			}
			break;

		case STATE.HIT:
			// HIT lasts a single frame, because the state changes below in the same pass. The hit
			// event itself is raised hitCallBackDelay seconds later.
			Invoke("CallHitCallBack", hitCallBackDelay);
			if (piercing && !isGard)
			{
				SetState(STATE.PIERCING);
				stateTime = 0.0f;
			}
			else
			{
				// StopAll also stops the hit effect, so it has to come before hit.Play below, or
				// the explosion would be cut off.
				StopAll();
				SetState(STATE.BOMB);
			}

			if (!isGard)
			{
				if (hit) hit.Play();
			}
			else
			{
				if (gard) gard.Play();

				if (bullet)
				{
					// かすり時は斜め下方向にボールを飛ばす
					Vector3	up			= -bullet.transform.forward;
					// A fixed world-space axis: +Z tilted 20 degrees about X and negated. It does
					// not depend on the shot direction.
					Vector3	right		= Quaternion.Euler(20.0f, 0, 0) * new Vector3(0, 0, 1) * -1.0f;
					// The deflection reverses the bullet's forward, rotates it a random amount up
					// to 60 degrees either way about that axis, then mixes in up to one unit of
					// the axis and normalizes.
					Vector3 dirE		= Quaternion.AngleAxis(MyRandom.Range(-60.0f, 60.0f), right) * up;
					dirE = (dirE + MyRandom.Range(0.0f, 1.0f) * right).normalized;

					// The replayed bullet starts at the target. BOMB keeps moving it along this
					// new forward while the guard effect lives.
					bullet.transform.position	= targetPos;
					bullet.transform.rotation	= Quaternion.LookRotation(dirE);
					bullet.Play(true);
				}
			}

			break;

		case STATE.PIERCING:		// 貫通
			if (stateTime > piercingTime)
			{
				// The hit effect is kept so that BOMB waits for it to finish.
				StopAll(true);	// ヒットエフェクトは残す
				SetState(STATE.BOMB);
			}
			else
			{
				// Piercing continues along the start-to-target line at the base speed; acc and
				// currentSpeed are not used here.
				currentPos += ((targetPos - startPos).normalized * speed) * Time.deltaTime;

				if (beam)
				{
					// The beam narrows linearly. Example: piercingTime 0.5 and stateTime 0.25 give
					// a width rate of 0.5.
					beam.SetWidthRate(Mathf.Clamp01(1.0f - stateTime / piercingTime));
				}

				if (bullet)
				{
					bullet.transform.position = currentPos;
				}

				if (beam)
				{
					beam.UpdatePos(startPos, currentPos);
				}
			}
			break;

		case STATE.BOMB:
			// BOMB ends only after both the hit and guard effects, including their children, are
			// no longer alive.
			if (hit && hit.IsAlive(true))
			{
				// 爆発中は何もしない
			}
			else if (gard && gard.IsAlive(true))
			{
				// ガード時の自然消滅
				currentPos += bullet.transform.forward * speed * Time.deltaTime;
				bullet.transform.position = currentPos;
			}
			else
			{
				bullet.Stop(true);
				// This is the normal completion signal read by IsCompleted and by callers polling
				// the launcher.
				isComplete = true;
				SetState(STATE.IDLE);
			}
			break;
		}

		stateTime += Time.deltaTime;
	}

	public override void Fire(Transform src, Transform tgt, bool _isGard = false)
	{
		// Clears any effects from a previous shot before everything is repositioned.
		StopAll();
		isComplete = false;

		startPos	= src.position;
		targetPos	= tgt.position;
		isGard		= _isGard;

		// 手前側へ微妙にオフセットする
		startPos	= Vector3.MoveTowards(startPos, Camera.main.transform.position, offsetToCam);
		targetPos	= Vector3.MoveTowards(targetPos, Camera.main.transform.position, offsetToCam);

		// Used as the up vector when orienting the charge effect, so it faces the camera.
		var vecCamToStart = (Camera.main.transform.position - startPos).normalized;


		GameObject targetObj = GameObject.FindGameObjectWithTag("BATTLE_AREA");
		if (targetObj)
		{
			WorldUpVec = -targetObj.transform.forward;
		}
		else
		{
			WorldUpVec = Vector3.up;
		}

		// The bullet first appears firstDistance along the line, capped at the target position.
		currentPos = Vector3.MoveTowards(startPos, targetPos, firstDistance);

		if (hand)
		{
			hand.transform.position = startPos;
			hand.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
		}

		if (bullet)
		{
			bullet.transform.position = currentPos;
			bullet.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
		}

		if (charge)
		{
			charge.transform.position = startPos;
			charge.transform.rotation = Quaternion.LookRotation((targetPos - startPos), vecCamToStart);
		}

		if (chargeSub)
		{
			chargeSub.transform.position = startPos;
			chargeSub.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
		}

		if (beam)
		{
			beam.UpdatePos(startPos, currentPos);
		}

		if (hit)
		{
			hit.transform.position = targetPos;
			hit.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
		}

		if (gard)
		{
			gard.transform.position = targetPos;
			gard.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
		}

        // In the charged path, the charge effect is lifted by chargeUp along WorldUpVec over
        // chargeTime, after a 0.75 second delay. On completion the bullet is moved to where the
        // charge ended, then the shot begins in FIRED.
        if (charge && doCharge)
		{
			charge.Play(true);
			// State is set directly, and stateTime is reset at the end of Fire.
			state = STATE.CHARGE;

			if (chargeSub)
			{
				// The second charge effect starts subChargeDelay seconds into the charge and is
				// stopped in the tween completion.
				Invoke("PlaySubCharge", subChargeDelay);
			}

            ltDescrCharge = LeanTween.move(charge.gameObject, startPos + WorldUpVec * chargeUp, chargeTime);
            ltDescrCharge.setEase(chargeTweenType);
            ltDescrCharge.setDelay(0.75f);
            ltDescrCharge.setOnComplete(() => {
				currentPos = charge.transform.position;

                ltDescrCharge = null;
                charge.Stop(true);
                charge.Clear(true);

                bullet.transform.position = currentPos;
				bullet.transform.rotation = Quaternion.LookRotation(targetPos - startPos);
				if (chargeSub)
				{
					chargeSub.Stop(true);
				}
				PlayShot();
                SetState(STATE.FIRED);

	         });
		}
		else
		{
			// Without a charge effect, or with doCharge off, the shot starts immediately from the
			// firstDistance point.
			PlayShot();
			state = STATE.FIRED;
		}

		stateTime = 0.0f;
	}

	protected void PlayShot()
	{
		if (hand)
		{
			hand.Play(true);
		}

		// The bullet starts shotDelay seconds after the hand effect, via a name-based Invoke.
		Invoke("PlayBullet", shotDelay);
	}

	protected void PlayBullet()
	{
		if (bullet)
		{
			bullet.Play(true);
		}

		if (beam)
		{
			beam.SetWidthRate(1.0f);
		}

		if (beam)
		{
			beam.Play();
		}

		// Non-tween movement starts from this speed and accelerates by acc from here.
		currentSpeed = speed;
	}

	/// <summary>
	/// noStopHitEffect spares only the hit effect; the guard effect is always stopped.
	/// </summary>
	protected void StopAll(bool noStopHitEffect = false)
	{
		if (hand)
		{
			hand.Stop(true);
		}

		if (charge)
		{
			charge.Stop(true);
		}

		if (chargeSub)
		{
			chargeSub.Stop(true);
		}

		if (bullet)
		{
			bullet.Stop(true);
		}

		if (hit && !noStopHitEffect)
		{
			hit.Stop(true);
		}

		if (gard)
		{
			gard.Stop(true);
		}

		if (beam)
		{
			beam.Stop();
		}

		// Clear also removes particles already emitted, not just emission.
		if (ClearHitBullet && bullet)
		{
			bullet.Clear();
		}
	}

	/// <summary>
	/// Lets a caller reset completion before the next shot, so IsCompleted does not report the
	/// previous one.
	/// </summary>
	public void ResetCompleteFlag()
	{
		isComplete = false;
	}

	void PlaySubCharge()
	{
		if (chargeSub) chargeSub.Play(true);
	}

	private void CallHitCallBack()
	{
		// Passing null makes the base class report this launcher as the sender. isLast may be
		// overwritten by KidanMulti.Start.
		CallOnHit(null, isLast);
	}
}
