/*
 * Runs one thick beam attack as a state machine advanced in Update. Fire pulls the source and
 * target toward the main camera, aims each present effect along the shot line, and then enters
 * CHARGE or goes straight to FIRED. FIRED moves the bullet, by LeanTween or by speed plus
 * acceleration, and stretches the beam behind it. HIT schedules the hit callback and branches on
 * guard and piercing, PIERCING thins the beam, and BOMB waits for the hit or guard effect before
 * flagging completion. Effect instances are created once in Awake and reused by every Fire.
 */
using UnityEngine;

/// <summary>
/// 一本の極太ビーム
/// </summary>
public class KidanSingle : KidanLauncher
{
	/// <summary>
	/// 手のパーティクル
	/// </summary>
	public GameObject handPrefab;
	/// <summary>
	/// 弾のパーティクル
	/// </summary>
	public GameObject bulletPrefab;
	/// <summary>
	/// ビームのパーティクル
	/// </summary>
	public GameObject beamPrefab;
	/// <summary>
	/// 着弾時のパーティクル
	/// </summary>
	public GameObject hitPrefab;
	/// <summary>
	/// ガード時のパーティクル
	/// </summary>
	public GameObject gardPrefab;
	/// <summary>
	/// 吸い込みエフェクトのパーティクル
	/// </summary>
	public GameObject chargePrefab;
	/// <summary>
	/// 吸い込みエフェクトのパーティクルの予備
	/// </summary>
	public GameObject chargePrefabSub;
	/// <summary>
	/// 手のパーティクル制御用
	/// </summary>
	ParticleSystem hand;
	/// <summary>
	/// 弾パーティクル制御用
	/// </summary>
	ParticleSystem bullet;
	/// <summary>
	/// ビームパーティクル制御用
	/// </summary>
	KameBeam beam;
	/// <summary>
	/// 着弾パーティクル制御用
	/// </summary>
	ParticleSystem hit;
	/// <summary>
	/// ガードパーティクル制御用
	/// </summary>
	ParticleSystem gard;
	/// <summary>
	/// 吸い込みパーティクル制御用
	/// </summary>
	ParticleSystem charge;
	/// <summary>
	/// 吸い込みパーティクルの予備制御用
	/// </summary>
	ParticleSystem chargeSub;
	/// <summary>
	/// 弾のスピード
	/// </summary>
	public float speed;
	/// <summary>
	/// 直線移動時のみ、
	/// 発射直後に進む距離
	/// </summary>
	public float firstDistance;
	/// <summary>
	/// 吸い込みが終わるまでの時間
	/// </summary>
	public float chargeTime;
	/// <summary>
	/// 撃ったいるものをこのベクトル分カメラの方向に動かす
	/// </summary>
	public float offsetToCam;
	/// <summary>
	/// ビームが突き抜けるか
	/// </summary>
	public bool piercing;
	/// <summary>
	/// 突き抜ける時間
	/// </summary>
	public float piercingTime;
	/// <summary>
	/// 吸い込みの予備が始まるまでの時間
	/// </summary>
	public float subChargeDelay;
	/// <summary>
	/// 吸い込みが終わった後、発射を始めるまでの時間
	/// </summary>
	public float shotDelay;
	/// <summary>
	/// ビームが出てから、弾が動き始めるまでの時間
	/// </summary>
	public float BulletMoveDelay;
	/// <summary>
	/// 着弾パーティクルを表示してからCompruteExecuteに移るまでの時間
	/// </summary>
	public float hitWaitMaxTime;
	/// <summary>
	/// いきなり着弾時にプレハブを再生成するかどうか
	/// </summary>
	public bool ClearHitBullet;
	/// <summary>
	/// 加速度
	/// Tweenをオフにしているときのみ
	/// </summary>
	public float acc;
	/// <summary>
	/// true : LeanTweenを使って移動
	/// </summary>
	public bool doTween;
	/// <summary>
	/// 発射前、ズレるまで少しだけ上にあがっておく
	/// </summary>
	public float UpBeforeFire;
	/// <summary>
	/// 着弾からヒット通知を呼ぶまでの時間
	/// </summary>
	public float hitCallBackDelay;
	/// <summary>
	/// ワールドの上方向を示すベクトル
	/// </summary>
	Vector3 WorldUpVec;
	/// <summary>
	/// 発射地点
	/// </summary>
	Vector3 startPos;
	/// <summary>
	/// 着弾地点
	/// </summary>
	Vector3 targetPos;
	/// <summary>
	/// 現在の弾の位置
	/// </summary>
	Vector3 currentPos;
	/// <summary>
	/// 特定の状態で費やした時間
	/// </summary>
	float stateTime;
	/// <summary>
	/// ガードの効力が発揮されているか
	/// </summary>
	bool isGard;
	/// <summary>
	/// 終わっているかフラグ
	/// </summary>
	bool isComplete;
	/// <summary>
	/// 現在のスピード
	/// Tweenをオフにしているときのみ
	/// </summary>
	float currentSpeed;
	/// <summary>
	/// tweenのコントロール
	/// </summary>
	LTDescr ltDescr;

	/// <summary>
	/// 最終ヒットである
	/// OnHitDelegateにも同じ値を返す
	/// </summary>
	public bool isLast = true;

	/// <summary>
	/// LeanTweenの移動タイプ
	/// あらかじめシリアライズされておる
	/// </summary>
	public LeanTweenType tweenType = LeanTweenType.easeOutSine;

	/// <summary>
	/// チャージ時の移動にかける時間
	/// </summary>
	public float tweenTime = 1f;

	/// <summary>
	/// チャージするか
	/// </summary>
	public bool doCharge = true;

    public override float GetStateTime()
    {
        return stateTime;
    }

    /// <summary>
    /// stateTime is the time spent in the current state. It reports done after BOMB finishes, or
    /// once the state is HIT or any STATE value ordered after it and hitWaitMaxTime has passed. For
    /// example, with hitWaitMaxTime 1.5, a piercing shot reports done 1.5 s into PIERCING.
    /// </summary>
    public override bool IsCompleted()
    {
        if (isComplete || (state >= STATE.HIT && stateTime > hitWaitMaxTime)) { return true; }
        return false;
    }

	// Use this for initialization
	void Awake ()
	{
		// A prefab without the requested component leaves its field null, and the null checks
		// around its uses then skip that effect.
		if (handPrefab) { hand = Instantiate (handPrefab).GetComponent<ParticleSystem> (); }
		if (bulletPrefab) { bullet = Instantiate (bulletPrefab).GetComponent<ParticleSystem> (); }
		if (beamPrefab) { beam = Instantiate (beamPrefab).GetComponent<KameBeam> (); }
		if (hitPrefab) { hit = Instantiate (hitPrefab).GetComponent<ParticleSystem> (); }
		if (gardPrefab) { gard = Instantiate (gardPrefab).GetComponent<ParticleSystem> (); }
		if (chargePrefab) { charge = Instantiate (chargePrefab).GetComponent<ParticleSystem> (); }
		if (chargePrefabSub) { chargeSub = Instantiate (chargePrefabSub).GetComponent<ParticleSystem> (); }

		if (hand) { hand.transform.SetParent (transform, true); }
		if (bullet) { bullet.transform.SetParent (transform, true); }
		if (beam) { beam.transform.SetParent (transform, true); }
		if (hit) { hit.transform.SetParent (transform, true); }
		if (gard) { gard.transform.SetParent (transform, true); }
		if (charge) { charge.transform.SetParent (transform, true); }
		if (chargeSub) { chargeSub.transform.SetParent (transform, true); }

		var sl = GetComponent<SortingLayer> ();
		if (sl == null) { sl = gameObject.AddComponent<SortingLayer> (); }
		sl.SetAllChildren = true;
		sl.LayerName = "Top";
	}

	/// <summary>
	/// Zeroes stateTime only on a real change, so re-entering the same state keeps its running
	/// timer.
	/// </summary>
	void SetState (STATE _state)
	{
		if (state == _state) { return; }
		state = _state;
		stateTime = 0f;
	}

	protected override void Update ()
	{
		base.Update ();

		switch (state) {
		case STATE.IDLE:
			break;
		case STATE.CHARGE:
			{
				// charge is non-null here, because Fire enters CHARGE only when charge exists and
				// doCharge is set.
				if (stateTime >= chargeTime) {
					charge.Stop (true);
					if (chargeSub) { chargeSub.Stop (true); }
					PlayShot ();
					SetState (STATE.FIRED);
				}
			}
			break;
		case STATE.FIRED: //弾の移動
			{
				if (bullet) {
					// BulletMoveDelay counts from entering FIRED, not from PlayBullet, which
					// starts shotDelay later. Until then the bullet only drifts along WorldUpVec
					// at UpBeforeFire units per second.
					if (stateTime > BulletMoveDelay) {
						if (doTween) {
							// The tween is created only while ltDescr is null. currentPos is left
							// unchanged during the tween, so the overshoot test below cannot fire
							// until the completion callback snaps it to the target.
							if (ltDescr == null) {
								ltDescr = LeanTween.move (bullet.gameObject, targetPos, tweenTime);
								ltDescr.setEase (tweenType);
								ltDescr.setOnComplete (() => {
									currentPos = targetPos;
									if (beam) { beam.UpdatePos (startPos, targetPos); }
									SetState (STATE.HIT);
									ltDescr = null;
								});
							}
						} else {
							// Motion follows the facing set toward the target in Fire. For
							// example, speed 10, acc 20 and a 0.1 s frame move the bullet 1 unit
							// and leave currentSpeed at 12.
							currentPos += bullet.transform.forward * currentSpeed * Time.deltaTime;
							currentSpeed += acc * Time.deltaTime;
						}
					} else {
						currentPos += UpBeforeFire * Time.deltaTime * WorldUpVec;
					}
				}
				
				//着弾地点を越えたら次の状態に移行
				if ((currentPos - startPos).sqrMagnitude > (targetPos - startPos).sqrMagnitude) {
					// This compares distances from startPos, not direction. With start (0,0,0),
					// target (0,0,10) and currentPos (0,0,10.3), 106.09 > 100, so the bullet snaps
					// to the target. An exactly equal distance does not trigger it.
					currentPos = targetPos;
					SetState (STATE.HIT);
				}
				
				//弾移動 
				if (ltDescr == null) {
					
					// While a tween is running, the position is left to LeanTween and not
					// overwritten here; the beam follows the tweened bullet.
					if (bullet) { bullet.transform.position = currentPos; }
					
					//ビーム更新
					if (beam) { beam.UpdatePos (startPos, currentPos); }
				} else if (beam && bullet) {
					beam.UpdatePos (startPos, bullet.transform.position);
				}
			}
			break;
		case STATE.HIT: //弾がHITした
			{
				//ヒット通知 とビームスタック
				Invoke ("CallHitCallBack", hitCallBackDelay);

				//貫通するならそのまま貫通
				if (piercing && !isGard) {
					// HIT lasts one frame because both branches leave it, so CallHitCallBack is
					// scheduled once per hit. A guarded shot never pierces.
					SetState (STATE.PIERCING);
					stateTime = 0f;
				} else { //違うなら消す
					// StopAll(false) also stops hit, and the hit.Play below then restarts it for
					// BOMB to wait on.
					StopAll (false);
					SetState (STATE.BOMB);
				}
				
				//ガードかで処理が変わる
				if (!isGard) { //クリーンヒット
					if (hit) { hit.Play (); }
				} else { //ガード
					if (gard) { gard.Play (); }
					if (bullet) { 
						// The guard deflection reverses the bullet's forward and rotates it by an
						// angle from MyRandom.Range(-60f, 60f) degrees. The rotation is about a
						// fixed world axis of about (0, 0.34, -0.94), the back vector tilted up 20
						// degrees. It then adds a random fraction of that axis and normalizes.
						Vector3 vec = -bullet.transform.forward;
						//x方向に -60 ~ 60 回転させる
						Vector3 rotAxis = Quaternion.Euler (20f, 0f, 0f) * new Vector3 (0f, 0f, 1f) * (-1f);
						vec = Quaternion.AngleAxis (MyRandom.Range (-60f, 60f), rotAxis) * vec;
						//y方向にワールド等倍に戻す
						vec = (vec + (MyRandom.Range (0f,1f) * rotAxis)).normalized;
						bullet.transform.position = targetPos; 
						bullet.transform.rotation = Quaternion.LookRotation (vec);
						bullet.Play (true);
					}
				}
			}
			break;
		case STATE.PIERCING: //ビームが貫通
			// The beam width rate falls linearly to zero: piercingTime 0.5 and stateTime 0.25 give
			// 0.5. On exit, StopAll(true) leaves the hit effect playing for BOMB.
			if (stateTime > piercingTime) {
				StopAll (true);
				SetState (STATE.BOMB);
			} else { //発射終了まで
				//弾の移動
				currentPos += (targetPos - startPos).normalized * speed * Time.deltaTime;
				//ビームの太さを減らす
				if (beam) { beam.SetWidthRate (Mathf.Clamp01 (1f - stateTime / piercingTime)); }
				//弾の位置
				if (bullet) { bullet.transform.position = currentPos; }
				//ビームの位置
				if (beam) { beam.UpdatePos (startPos, currentPos); }
			}
			break;
		case STATE.BOMB: //弾とビームが消えて終わり
			// When neither the hit nor the guard effect is present and alive, the bullet stops,
			// isComplete is set and the launcher idles until the next Fire.
			if (hit && hit.IsAlive (true)) {
				currentPos += (targetPos - startPos).normalized * speed * Time.deltaTime;
				
				//弾を進めておく
				if (bullet) { bullet.transform.position = currentPos; }
				
			} else if (gard && gard.IsAlive (true)) {
				currentPos += bullet.transform.forward * speed * Time.deltaTime;
				
				bullet.transform.position = currentPos;
			} else { //エフェクトが終わった
				bullet.Stop (true);
				isComplete = true;
				SetState (STATE.IDLE);
			}
			break;
		}
		
		stateTime += Time.deltaTime;
	}

	/// <summary>
	/// 攻撃発射
	/// </summary>
	/// <param name="_isGard">true : ガードしている状態での攻撃なら</param>
	public override void Fire (Transform src, Transform tgt, bool _isGard = false)
	{
		StopAll (false);
		isComplete = false;
		
		startPos = src.position;
		targetPos = tgt.position;	
		
		isGard = _isGard;
		
		// Each endpoint moves up to offsetToCam units toward the main camera without passing it. A
		// point 30 units away with offsetToCam 5 ends 25 away.
		startPos = Vector3.MoveTowards (startPos, Camera.main.transform.position, offsetToCam);
		targetPos = Vector3.MoveTowards (targetPos, Camera.main.transform.position, offsetToCam);	
		
		Vector3 s2c = (Camera.main.transform.position - startPos).normalized;
		
		GameObject area = GameObject.FindGameObjectWithTag ("BATTLE_AREA");
		//地面上から攻撃
		if (area) {
			WorldUpVec = -area.transform.forward;
		} else {//空から攻撃
			WorldUpVec = Vector3.up;
		}
		
		// The bullet starts firstDistance along the shot line, clamped at the target.
		currentPos = Vector3.MoveTowards (startPos, targetPos, firstDistance);
		
		if (hand) {
			hand.transform.position = startPos;
			hand.transform.rotation = Quaternion.LookRotation (targetPos - startPos);
		}
		if (bullet) {
			bullet.transform.position = currentPos;
			bullet.transform.rotation = Quaternion.LookRotation (targetPos - startPos);
		}
		if (charge) {
			charge.transform.position = startPos;
			charge.transform.rotation = Quaternion.LookRotation (targetPos - startPos, s2c);
		}
		if (chargeSub) {
			chargeSub.transform.position = startPos;
			chargeSub.transform.rotation = Quaternion.LookRotation (targetPos - startPos);
		}
		if (beam) { beam.UpdatePos (startPos, currentPos); }
		if (hit) {
			hit.transform.position = targetPos; 
			hit.transform.rotation = Quaternion.LookRotation (targetPos - startPos);
		}
		if (gard) {
			gard.transform.position = targetPos; 
			gard.transform.rotation = Quaternion.LookRotation (targetPos - startPos);
		}
		
		// state is assigned directly and stateTime is zeroed below. This restarts the timer even
		// when Fire repeats within CHARGE or FIRED, where SetState would return early.
		if (charge && doCharge) {
			charge.Play (true);
			state = STATE.CHARGE;

			if (chargeSub) { Invoke ("PlaySubCharge", subChargeDelay); }

		} else {
			PlayShot ();
			state = STATE.FIRED;
		}
		
		stateTime = 0f;
		

	}

	/// <summary>
	/// 手パーティクル再生と
	/// 弾発射処理
	/// </summary>
	protected void PlayShot ()
	{
		if (hand) { hand.Play (true); }
		Invoke ("PlayBullet", shotDelay);
	}

	/// <summary>
	/// Called by name after shotDelay. It restores full beam width, which PIERCING may have reduced
	/// to zero, and restarts acceleration from speed.
	/// </summary>
	protected void PlayBullet ()
	{
		//弾パーティクル再生
		if (bullet) { bullet.Play (true); }
		//ビームの太さを戻す
		if (beam) { beam.SetWidthRate (1f); }
		//ビーム再生
		if (beam) { beam.Play (); }
		currentSpeed = speed;
	}

	/// <summary>
	/// Passing true, as PIERCING does on exit, keeps the hit effect running. With ClearHitBullet,
	/// bullet particles still alive after Stop are removed at once by Clear.
	/// </summary>
	protected void StopAll (bool noStopHitEffect = false)
	{
		if (hand) { hand.Stop (true); }
		if (charge) { charge.Stop (true); }
		if (chargeSub) { chargeSub.Stop (true); }
		if (bullet) { bullet.Stop (true); }
		if (hit && !noStopHitEffect) { hit.Stop (true); }
		if (gard) { gard.Stop (true); }
		if (beam) { beam.Stop (); }
		//遅延のためにStopで終了させているので
		//Noneレスポンスでプレハブを破棄する
		if (ClearHitBullet && bullet) { bullet.Clear (); }
	}

	public void ResetCompleteFlag ()
	{
		isComplete = false;
	}

	/// <summary>
	/// 吸込のオート生成が始まるまで
	/// 無音で吸込を続ける
	/// </summary>
	void PlaySubCharge ()
	{
		if (chargeSub) { chargeSub.Play (true); }
	}

	void CallHitCallBack ()
	{
		CallOnHit (null, isLast);
	}
}
