using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
 
#if UNITY_EDITOR
using UnityEditor;
#endif

public class KidanBJK : KidanLauncher
{
	/// <summary>攻撃パターン</summary>
	public enum ATK_PTN
	{
		/// <summary>左腕</summary>
		LEFT,
		/// <summary>右腕</summary>
		RIGHT,
		/// <summary>両腕</summary>
		BOTH,
	}

	/// <summary>攻撃パラメータ</summary>
	[System.Serializable]
	public struct ATK_DEF
	{
		/// <summary>攻撃部位</summary>
		public ATK_PTN ptn;
		/// <summary>攻撃前の待ち時間</summary>
		public float wait;
		/// <summary>コンストラクタ</summary>
		/// <param name="_ptn">攻撃部位</param>
		/// <param name="_time">攻撃前の待ち時間</param>
		public ATK_DEF(ATK_PTN _ptn, float _time){ ptn = _ptn; wait = _time; }
	}

	// ステート取得
	public override float GetStateTime()
	{
		return stateTime;
	}


	/// <summary>溜め</summary>
	public GameObject charge1Prefab;
	/// <summary>溜め２</summary>
	public GameObject charge2Prefab;
	/// <summary>核</summary>
	public GameObject corePrefab;
	private ESSRoot charge1;
	private ESSRoot chargeL;
	private ESSRoot chargeR;

	// 核のキャッシュ個数
	private const int coreCacheNum = 2;
	/// <summary>核の配列</summary>
	private Queue<ESSRoot> core = new Queue<ESSRoot>();

	// ヒットのキャッシュ個数
	private const int hitCacheNum = 3;
	/// <summary>ヒットエフェクト1配列</summary>
	private Queue<ESSRoot> hit1 = new Queue<ESSRoot>();
	/// <summary>ヒットエフェクト2配列</summary>
	private Queue<ESSRoot> hit2 = new Queue<ESSRoot>();

	/// <summary>ヒットエフェクト1</summary>
	public GameObject hitPrefab1;
	/// <summary>ヒットエフェクト2</summary>
	public GameObject hitPrefab2;

	/// <summary>スクリプトでビームを動かさない</summary>
	public bool testStop = false;

	private Vector3 TargetDefaultPosition = Vector3.zero;
	private Quaternion TargetDefaultRotation = Quaternion.identity;
	[Header("両腕溜め距離")]
	public float chargeWidth;
	[Header("広げるまでの時間")]
	public float chargeTime1;
	[Header("広げる時間")]
	public float widenTime;
	[Header("広げ始めてから発射するまでの時間")]
	public float chargeTime2;
	[Header("弾の飛行時間")]
	public float flyingTime;
	[Header("弾の飛行タイプ")]
	public LeanTweenType bulletTween;
	[Header("弾カーブの頂点高さ")]
	public float peekHeightMin;
	public float peekHeightMax;
	[Header("弾カーブの位置"), Range(0, 1)]
	public float peekHeightNear;
	[Range(0, 1)]
	public float peekHeightFar;
	[Header("弾カーブの角度"), Range(0, 90)]
	public float peekAngleMin;
	[Range(0, 90)]
	public float peekAngleMax;
	[Header("重力加速度")]
	public float ga;
	[Header("回転抵抗")]
	public float RotDamper;
	[Header("ヒット初速度")]
	public float hitPow;
	[Header("ヒット回転角度")]
	public float hitRot;
	[Header("ヒット時ふっとび方向のブレ")]
	public float hitAngleChaos;
	[Header("気弾サイズ")]
	public float bulletSizeNormal;
	public float bulletSizeLast;
	[Header("爆発サイズ")]
	public float hitSizeNormal;
	public float hitSizeLast;
	[Space(15)]
	public float hitWaitTime;
	public float hitCallBackDelay;

	private float stateTime = 0.0f;

	// フェード完了フラグ
	private bool isFadeComp = false;
	// 攻撃完了フラグ
	private bool isComplete = false;
	// 攻撃方向に対する上
	private Vector3 WorldUpVec = Vector3.zero;
	// 反動攻撃タイミング
	public List<ATK_DEF> AttackTable = new List<ATK_DEF>();

	private int atkIndex = 0;
	private float atkTimer = 0.0f;

	private bool hitLastBullet = false;

	private SpriteRenderer[] TargetSpriteRedrers;
	private TextMesh[] TargetTextMeshes;
	private Material TargetMaterial;
	private Renderer TargetRendrer;

	private Vector3 tgtVel = Vector3.zero;
	private Vector3 rotAxis = Vector3.forward;
	private float rotVel = 0;
	private bool isHit = false;

	// 初期化
	void Awake()
	{
		// 溜め
		charge1 = Instantiate(charge1Prefab).GetComponent<ESSRoot>();

		chargeL = Instantiate(charge2Prefab).GetComponent<ESSRoot>();
		chargeR = Instantiate(charge2Prefab).GetComponent<ESSRoot>();

		// 核
		for (int i = 0; i < coreCacheNum; ++i)
		{
			core.Enqueue(Instantiate(corePrefab).GetComponent<ESSRoot>());
		}

		// ヒットエフェクト
		for (int i = 0; i < hitCacheNum; ++i)
		{
			hit1.Enqueue(Instantiate(hitPrefab1).GetComponent<ESSRoot>());
			hit2.Enqueue(Instantiate(hitPrefab2).GetComponent<ESSRoot>());
		}
		charge1.transform.SetParent(this.transform, true);

		chargeL.transform.SetParent(this.transform, true);
		chargeR.transform.SetParent(this.transform, true);
		foreach (var c in core)
		{
			c.transform.SetParent(this.transform, true);
		}
		foreach (var hit in hit1)
		{
			hit.transform.SetParent(this.transform, true);
		}
		foreach (var hit in hit2)
		{
			hit.transform.SetParent(this.transform, true);
		}

		var new_sl = this.GetComponent<SortingLayer>();
		if (new_sl == null)
		{
			new_sl = this.gameObject.AddComponent<SortingLayer>();
		}
		new_sl.SetAllChildren = true;
		new_sl.LayerName = "Top";
	}

	// ステート更新
	private void SetState(STATE _state)
	{
		if (this.state == _state)
		{
			return;
		}
		this.state = _state;
		this.stateTime = 0;
	}


	protected override void Update()
	{
		base.Update();

		// デバッグ用のストップ(エディタ中)
		if (testStop)
		{
			testStop = false;
			StopAll();
			this.state = STATE.IDLE;
		}

		// 処理主体
		switch (this.state)
		{
			case STATE.IDLE:
				break;
			case STATE.CHARGE:
				if (stateTime >= chargeTime1)
				{
					// 左右に展開する
					charge1.Stop();

					chargeL.Play();
					chargeR.Play();

					LeanTween.move(chargeL.gameObject, chargeL.transform.TransformPoint(-chargeWidth / 2, 0, 0), widenTime).setEase(LeanTweenType.easeOutQuad);
					LeanTween.move(chargeR.gameObject, chargeR.transform.TransformPoint(chargeWidth / 2, 0, 0), widenTime).setEase(LeanTweenType.easeOutQuad);

					SetState(STATE.CHARGE2);
				}
				break;
			case STATE.CHARGE2:
				if (stateTime >= chargeTime2)
				{
					// 発射
					atkTimer = 0;
					atkIndex = 0;
					this.hitLastBullet = false;
					SetState(STATE.FIRED);
				}
				break;
			case STATE.FIRED:
				UpdateTargetReaction();
				if (AttackUpdate())
				{
					// 発射終了
					chargeL.Stop();
					chargeR.Stop();
					if (hitLastBullet)
					{
						SetState(STATE.HIT);
						CallOnHit(null, true);
						this.endTrans.position = this.TargetDefaultPosition;
						this.endTrans.rotation = this.TargetDefaultRotation;
						SetTargetAlphaZeroToOne(() =>
						{
							isFadeComp = true;
						});
					}

				}
				break;

			case STATE.HIT:
				if (stateTime >= hitWaitTime && isFadeComp)
				{
					isComplete = true;
					SetState(STATE.IDLE);
				}
				break;
		}

		this.stateTime += Time.deltaTime;

	}

	private void UpdateTargetReaction()
	{
		if (!isHit)
		{
			return;
		}
		tgtVel += ga * -this.WorldUpVec * Time.deltaTime;
		rotVel -= rotVel * RotDamper * Time.deltaTime;
		rotVel = Mathf.Max(rotVel, 0);
		this.endTrans.position += tgtVel * Time.deltaTime;
		this.endTrans.rotation *= Quaternion.AngleAxis(rotVel * Time.deltaTime, rotAxis);
	}

	private void ApplyInitVelToTarget(Vector3 velocity)
	{
		var diff = Quaternion.AngleAxis(hitAngleChaos, MyRandom.onUnitSphere);
		tgtVel = diff * velocity;

		rotAxis = MyRandom.onUnitSphere;
		rotVel = hitRot;
	}

	// 攻撃更新
	private bool AttackUpdate()
	{
		// 攻撃終了
		if (atkIndex >= AttackTable.Count)
		{
			return true;
		}

		stateTime += Time.deltaTime;
		if (AttackTable[atkIndex].wait > stateTime)
		{
			// 現在アタック時間に到達してなければ処理を抜ける
			return false;
		}
		// 引いておくことで時間誤差がなくなる
		stateTime -= AttackTable[atkIndex].wait;


		var last = (atkIndex == (AttackTable.Count - 1));
		var first = (atkIndex == (0));

		// カーブの位置ランダム値
		var rndPos = MyRandom.Range(peekHeightNear, peekHeightFar);
		// 角度ランダム値
		var rndAngle = MyRandom.Range(peekAngleMin, peekAngleMax);
		// 高さランダム値
		var rndHeight = MyRandom.Range(peekHeightMin, peekHeightMax);
 
		var hitVel = Vector3.zero;
		if (first)
		{
			// 不自然じゃない程度に上向き
			hitVel = ((startTrans.position - endTrans.position).normalized + WorldUpVec).normalized;
		}
		else
		{
			// 上方向ベクトルに攻撃方向ベクトルを足して和を正規化
			switch (AttackTable[atkIndex].ptn)
			{
				case ATK_PTN.LEFT:  hitVel = (chargeL.transform.right + WorldUpVec).normalized; break;
				case ATK_PTN.RIGHT: hitVel = (-chargeR.transform.right + WorldUpVec).normalized; break;
				case ATK_PTN.BOTH:  hitVel = WorldUpVec.normalized; break;
			}
		}
		hitVel *= hitPow;

		switch (AttackTable[atkIndex].ptn)
		{
			case ATK_PTN.LEFT:
			case ATK_PTN.RIGHT:
				// 左右どちらか
				var start_t = AttackTable[atkIndex].ptn == ATK_PTN.LEFT ? chargeL.transform : chargeR.transform;
				var peekPos = Vector3.Lerp(start_t.position, endTrans.position, rndPos);
				var startRot = start_t.rotation;

				// 右側のローカル回転にする
				if (AttackTable[atkIndex].ptn == ATK_PTN.RIGHT)
				{
					rndAngle *= -1;
					rndHeight *= -1;
				}

				startRot *= Quaternion.Euler(0, 0, -rndAngle);
				peekPos += startRot * -Vector3.right * rndHeight;
				FireOneBullet(start_t, this.endTrans, peekPos, flyingTime, hitVel, last);
				break;
			case ATK_PTN.BOTH:
				// 左
				var startL_t = chargeL.transform;
				var peekPosL = Vector3.Lerp(startL_t.position, endTrans.position, rndPos);
				var startRotL = startL_t.rotation;
				startRotL *= Quaternion.Euler(0, 0, -rndAngle);
				peekPosL += startRotL * -Vector3.right * rndHeight;
				FireOneBullet(startL_t, this.endTrans, peekPosL, flyingTime, hitVel, last);

				// 右
				var startR_t = chargeR.transform;
				var peekPosR = Vector3.Lerp(startR_t.position, endTrans.position, rndPos);
				var startRotR = startR_t.rotation;
				startRotR *= Quaternion.Euler(0, 0, rndAngle);
				peekPosR += startRotR * Vector3.right * rndHeight;
				FireOneBullet(startR_t, this.endTrans, peekPosR, flyingTime, hitVel, last);
				break;
		}

		// カウント
		++atkIndex;

		// 終了
		if (last)
		{
			return true;
		}
		return false;
	}

	private void SetTargetAlphaZeroToOne(Action comp_func)
	{
		// 開始時0へ
		SetTargetAlpha(0);
		// ほぼ同時にフェードインを開始
		LeanTween.value(endTrans.gameObject, (float value) =>
		{
			SetTargetAlpha(value, false);
		}, 0, 1, 1.0f).setDelay(2.0f).setOnComplete(() =>
		{
			comp_func(); // 完了コールバック
		});
	}
	// アルファ変化
	private void SetTargetAlpha(float alpha, bool isFirstZero = true)
	{
		for (int i = 0; i < TargetTextMeshes.Length; i++)
		{
			TargetTextMeshes[i].color = new Color(TargetTextMeshes[i].color.r, TargetTextMeshes[i].color.g, TargetTextMeshes[i].color.b, alpha);
		}
		for (int i = 0; i < TargetSpriteRedrers.Length; i++)
		{
			TargetSpriteRedrers[i].color = new Color(TargetSpriteRedrers[i].color.r, TargetSpriteRedrers[i].color.g, TargetSpriteRedrers[i].color.b, alpha);
		}
		if (TargetMaterial != null)
		{
			// CardColorにアルファブレンドの設定を追加したシェーダ
			// ※ シェーダは裏表をひっくり返しているので、逆シェーダを使う
			// CardColorを使っている場合は切り替える
			if (alpha == 1)
			{
				TargetMaterial.shader = Shader.Find("ICE/CardColor");
			}
			else
			{
				if (alpha == 0 && isFirstZero)
				{
					// ★ここではCardColorを使っているものはすべてAlphaBlend対応しているので
					// ダンボールのシェーダに依存したままにしている
					// 削除理由は、他のカードが演出中に消えるのを防ぐため。
					TargetMaterial.shader = Shader.Find("ICE/CardColorAlpha");
					TargetRendrer.sortingLayerName = "Default";
					TargetRendrer.sortingOrder = -10;
				}
				TargetMaterial.SetFloat("_Alpha", alpha);
			}
		}
	}

	// 1発飛ばす
	private void FireOneBullet(Transform start, Transform end, Vector3 peek, float time, Vector3 hitVel, bool isLast)
	{
		// キャッシュ循環しながらエフェクト取ってくる
		var bullet = core.Dequeue();
		core.Enqueue(bullet);

		bullet.Play();
		bullet.transform.position = start.position;
		bullet.size_rate = isLast ? bulletSizeLast : bulletSizeNormal;
		LeanTween.moveSpline(bullet.gameObject,
			new Vector3[]{start.position,
						  start.position,
						  peek,
						  end.position,
						  end.position},
						  time).setOnCompleteParam (bullet).setOnComplete((object obj) =>
		{
			// ヒット時
			var me = obj as ESSRoot;
			me.Stop();
			isHit = true;

			var hit = hit1.Dequeue();
			hit.Stop();
			hit.size_rate = isLast ? hitSizeLast : hitSizeNormal;
			hit.transform.position = me.transform.position;
			hit.Play();
			hit1.Enqueue(hit);

			var hit2 = this.hit2.Dequeue();
			hit2.Stop();
			hit2.size_rate = isLast ? hitSizeLast : hitSizeNormal;
			hit2.transform.position = me.transform.position;
			hit2.transform.rotation = me.transform.rotation;
			hit2.Play();
			this.hit2.Enqueue(hit2);

			ApplyInitVelToTarget(hitVel);

			// デコンプ設定
			// 最後のみタイミングをずらして戻らせる
			if (isLast)
			{
				hitLastBullet = true; // 戻し処理を任せる
			}
			else
			{
				// 必殺技デコンプ処理
				CallOnHit(null, false); // ここでコールバックするのでアニメ指定
			}
		}).setOrientToPath(true).setEase(this.bulletTween);
	}

	// 放つ
	public override void Fire(Transform src, Transform tgt, bool _isGard = false)
	{
		StopAll();
		isFadeComp = false;
		isComplete = false;

		// 標的を方向上向きにする
		GameObject battle = GameObject.FindGameObjectWithTag("BATTLE_AREA");
		if (battle)
		{
			WorldUpVec = -battle.transform.forward;
		}
		else
		{
			WorldUpVec = Vector3.up;
		}

		startTrans = src;
		endTrans = tgt;
		Vector3 end_p = tgt.position;
		Vector3 start_p = src.position;

		// ★ 常にカメラ側に飛ばすため、焦点（カメラがフェードする場所）の奥にある座標に、見た目上同義になるようにずらす
		end_p = Vector3.MoveTowards(end_p, Camera.main.transform.position, 50.0f);
		start_p = Vector3.MoveTowards(start_p, Camera.main.transform.position, 50.0f);

		// ターゲット位置保存（戻るときアニメでは画面下部から戻るのでここで）
		TargetDefaultPosition = tgt.position;
		TargetDefaultRotation = tgt.rotation;

		// ターゲットが動く場合の為に、初速度は0
		tgtVel = Vector3.zero;
		rotVel = 0;
		isHit = false;

		// ターゲットのアルファ値を変える為に、モノを取る
		TargetTextMeshes = endTrans.GetComponentsInChildren<TextMesh>();
		TargetSpriteRedrers = endTrans.GetComponentsInChildren<SpriteRenderer>();
		Transform front_trans = endTrans.Find("Front");
		if (front_trans)
		{
			TargetRendrer = front_trans.GetComponent<Renderer>();
			TargetMaterial = TargetRendrer.sharedMaterial;
		}

		charge1.transform.position = start_p;
		chargeL.transform.position = start_p;
		chargeR.transform.position = start_p;

		chargeL.transform.rotation = Quaternion.LookRotation(end_p - start_p, WorldUpVec);
		chargeR.transform.rotation = Quaternion.LookRotation(end_p - start_p, WorldUpVec);

		charge1.Play();

		this.state = STATE.CHARGE;
		this.stateTime = 0;
	}
	// 停止
	protected void StopAll(bool noStopHitEffect = false)
	{
		// 溜め
		charge1.Stop();

		// 発射
		chargeL.Stop();
		chargeR.Stop();
	}

	// 外部から完了フラグリセット
	public void ResetCompleteFlag()
	{
		isComplete = false;
	}

	// ヒットコールバック
	private void CallHitCallBack()
	{
		CallOnHit(null, true);
	}

	// 完了した
	public override bool IsCompleted()
	{
		if (isComplete)
		{
			return true;
		}

		return false;
	}
}
