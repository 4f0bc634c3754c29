/*
 * Plays a card attack effect between a source and a target transform as a timed phase machine
 * driven from Update. Fire stops any running effect, saves the target's parent and pose, gathers
 * both cards' text meshes, sprite renderers and Front material, and enters TORNADO_CHARGE. Each
 * phase runs its one-shot setup through IsPhaseInit and moves on when m_PhaseTime passes
 * thresholds set in the inspector fields. The source spins inside a tornado, the target is
 * reparented under a temporary rollup center that swirls and lifts it, then thrown toward its
 * saved position raised along world up, shaken, hit by a thunder shot and explosion, and restored.
 * Effect instances are created once in Awake and reused, and tweens run on gameObject or on the
 * rollup center object so StopAll can cancel them.
 */
using System.Collections.Generic;
using UnityEngine;

public class KidanPKH : KidanLauncher
{
	public override float GetStateTime()
	{
		return stateTime;
	}

	/// <summary>
	/// Pairs an attack pattern with a wait time; as a serializable struct, entries of AttackTable
	/// can be edited in the inspector.
	/// </summary>
	[System.Serializable] public struct ATK_DEF
	{
		public ATK_PTN ptn;
		public float wait;
		public ATK_DEF(ATK_PTN _ptn, float _time)
		{
			ptn  = _ptn;
			wait = _time;
		}
	};

	public enum ATK_PTN
	{
		LEFT,
		RIGHT,
		BOTH,
	}

	/// <summary>
	/// Creates each effect instance once, parented under this object with world position kept, and
	/// caches the transforms so phases only move and replay them. Each prefab needs an ESSRoot on
	/// its root, because the returned component's transform is read right away.
	/// </summary>
	void Awake()
	{
		System.Func<GameObject, ESSRoot> instantiate = (GameObject prefab) =>
		{
			var go = GameObject.Instantiate(prefab);
			go.transform.SetParent(transform, true);
			return go.GetComponent<ESSRoot>();
		};

		m_ESSTornadoCore     = instantiate(tornadoCorePrefab);
		m_ESSTornadoCoreTrans = m_ESSTornadoCore.transform;

		m_ESSTornadoOutside     = instantiate(tornadoOutsidePrefab);
		m_ESSTornadoOutsideTrans = m_ESSTornadoOutside.transform;

		m_ESSThunderFlashShot     = instantiate(thunderFlashShotPrefab);
		m_ESSThunderFlashExplosion = instantiate(thunderFlashExplosionPrefab);

		// A pool of damageCacheNum (3) damage effects lets a new hit play while earlier ones are
		// still running; UpdateTornadoDamage steps through it by index.
		m_ESSTornadoDamages       = new ESSRoot[damageCacheNum];
		m_ESSTornadoDamageTranses = new Transform[damageCacheNum];
		for (var i = 0; i < damageCacheNum; ++i)
		{
			m_ESSTornadoDamages[i]       = instantiate(tornadoDamagePrefab);
			m_ESSTornadoDamageTranses[i] = m_ESSTornadoDamages[i].transform;
		}

		{
			// Reuses an existing SortingLayer component or adds one, so the settings below always
			// have a target.
			var sorting = GetComponent<SortingLayer>();
			if (sorting == null)
			{
				sorting = gameObject.AddComponent<SortingLayer>();
			}
			sorting.SetAllChildren = true;
			sorting.LayerName = "Top";
		}
	}

	public List<ATK_DEF> AttackTable = new List<ATK_DEF>();

	private float stateTime;
	private int atkIndex;
	private float atkTimer;
	bool    hitLastBullet;

	public bool[] target_rot = { true, true, true };

	public float hitWaitTime;
	public float hitCallBackDelay;

	protected override void Update()
	{
		base.Update();

		// 以下テスト用中断
		if (testStop)
		{
			testStop = false;
			StopAll();
			state = STATE.IDLE;
		}

		// Each case runs its setup block only on the first frame after SetPhase, because
		// IsPhaseInit clears the flag as it reports it; later frames run only the per-frame
		// updates and the time check that leads to the next phase.
		switch (m_Phase)
		{
			default:
			case PHASE.IDLE:
				break;
			case PHASE.TORNADO_CHARGE:
				if (IsPhaseInit())
				{
					// Resets the spin speed, places both tornado effects on the source and faces
					// them along Cross(Vector3.right, m_EffectUpVec); with m_EffectUpVec = (0,1,0)
					// that cross is (0,0,1), so they look toward +Z from the source.
					m_MyTornadoSpeed = myTornadoStartSpeed;
					m_ESSTornadoCore.transform.position = startTrans.position;
					m_ESSTornadoOutside.transform.position = startTrans.position;
					var forwardPosition = Vector3.Cross(Vector3.right, m_EffectUpVec) + startTrans.position;
					m_ESSTornadoCore.transform.LookAt(forwardPosition, m_WorldUpVec);
					m_ESSTornadoOutside.transform.LookAt(forwardPosition, m_WorldUpVec);
				}

				// The isRunning checks keep each tornado effect from being restarted every frame
				// once its delay has passed.
				if (m_PhaseTime >= tornadoDelay1 && !m_ESSTornadoOutside.isRunning)
				{
					m_ESSTornadoOutside.Play();
				}
				if (m_PhaseTime >= tornadoDelay2 && !m_ESSTornadoCore.isRunning)
				{
					m_ESSTornadoCore.Play();
					// Fades the source card from 1 to 0 over 1 second after a 0.2 second delay.
					SetMyAlphaOneToZero(1f, 0.2f);
				}
				UpdateMyTornado();

				if (m_PhaseTime >= tornadoTime1)
				{
					SetPhase(PHASE.TORNADO_FIRED);

					CreateRollupCenter();
					// Reparenting with world position kept means the target's local position under
					// the center holds its offset from the source; that offset's y becomes the
					// base height in UpdateRollup.
					endTrans.SetParent(m_RollupCenterTrans, true);
					m_RollupDefaultLocalPosition = endTrans.localPosition;
					// Both proportions run from 0 to 1 on the rollup center object; the rotation
					// tween starts after targetRollupRotationStartDelay and is shortened by the
					// same amount, so both end at targetRollupTime.
					LeanTween.value(m_RollupCenterObj, n => { m_RollupDistanceProportionValue = n; }, 0f, 1f, targetRollupTime).setEase(targetRollupDistanceTween);
					LeanTween.value(m_RollupCenterObj, n => { m_RollupRotationProportionValue = n; }, 0f, 1f, targetRollupTime - targetRollupRotationStartDelay).setDelay(targetRollupRotationStartDelay).setEase(targetRollupRotationTween);

					InitTargetRotation();
				}
				break;
			case PHASE.TORNADO_FIRED:
				if (IsPhaseInit())
				{
					// Damage timing is measured from the start of this phase, so its counters are
					// reset here.
					InitTornadoDamage();
				}
				UpdateMyTornado();
				UpdateTornadoDamage();
				UpdateRollup();
				UpdateTargetRotate();

				if (m_PhaseTime >= tornadoTime2)
				{
					SetPhase(PHASE.THUNDER_FLASH_CHARGE);
					// Turning acceleration off makes UpdateTargetRotate damp the target's spin
					// from now on, and InitTargetEject takes the target's current world position
					// as the eject start.
					m_IsTargetRotationAccel = false;
					InitTargetEject();
				}
				break;
			case PHASE.THUNDER_FLASH_CHARGE:
				if(IsPhaseInit())
				{
					// The tornado effects grow from scale 1 to 2.6 over 0.2 seconds; StopAll sets
					// them back to scale one.
					LeanTween.value(gameObject, val =>
					{
						m_ESSTornadoCoreTrans.localScale = Vector3.one * val;
						m_ESSTornadoOutsideTrans.localScale = Vector3.one * val;
					}, 1f, 2.6f, 0.2f).setEase(LeanTweenType.easeOutCirc);

					// The source returns to the rotation saved in Fire and fades back in over 0.2
					// seconds.
					startTrans.rotation = m_MyDefaultRotation;
					SetMyAlphaZeroToOne(0.2f, 0.0f);
					m_ESSThunderFlashShot.transform.position = startTrans.position;
				}
				UpdateTargetEject();
				UpdateTargetRotate();

				if (m_PhaseTime >= thunderFlashTime2)
				{
					// 発射
					m_ESSThunderFlashShot.transform.rotation = Quaternion.LookRotation(endTrans.position - startTrans.position, m_WorldUpVec);
					m_ESSThunderFlashShot.Play();
					SetPhase(PHASE.THUNDER_FLASH_FIRED);
				}
				break;
			case PHASE.THUNDER_FLASH_FIRED:
				if(IsPhaseInit())
				{
					// Both flags guard one-shot actions below, so the fade and the explosion each
					// happen once per shot, whether started by time or by the shot ending.
					m_IsTargetFadeStarted = false;
					m_IsExplosionStarted = false;
					InitTargetQuake();
				}

				// Before thunderFlashTime1 the target keeps spinning with damping; after it, the
				// target is shaken on X around where it stood when this phase began.
				if (m_PhaseTime < thunderFlashTime1)
				{
					UpdateTargetRotate();
				}
				else
				{
					UpdateTargetQuake();
				}

				System.Action targetFade = () =>
				{
					m_IsTargetFadeStarted = true;
					SetTargetAlphaOneToZero(0.3f, 0.0f);
				};
				if (!m_IsTargetFadeStarted && m_PhaseTime > thunderFlashTime3)
				{
					targetFade();
				}

				System.Action explosion = () =>
				{
					m_IsExplosionStarted = true;
					m_ESSThunderFlashExplosion.transform.position = endTrans.position;
					m_ESSThunderFlashExplosion.Play();
					CallHitCallBack();
				};
				if(!m_IsExplosionStarted && m_PhaseTime > thunderFlashTime4)
				{
					explosion();
				}

				// ミサイルが直撃した際に消えるようにしてある
				if (!m_ESSThunderFlashShot.isRunning)
				{
					// If the shot ends before thunderFlashTime3 or thunderFlashTime4, the missing
					// fade and explosion are forced now, so the hit callback still fires before
					// the phase ends.
					if(!m_IsTargetFadeStarted)
					{
						targetFade();
					}
					if(!m_IsExplosionStarted)
					{
						explosion();
					}

					// The target fades back in over 0.5 seconds and returns to its saved parent
					// and world pose; the rollup center object stays alive until the next
					// CreateRollupCenter or StopAll destroys it.
					SetTargetAlphaZeroToOne(0.5f, 0.0f);
					endTrans.SetParent(m_TargetDefaultParent, false);
					endTrans.position = m_TargetDefaultPosition;
					endTrans.rotation = m_TargetDefaultRotation;
					m_IsComplete = true;
					SetPhase(PHASE.IDLE);
				}
				break;
		}

		// エディタで見易いように変数をセットしているだけなのでここで。
		m_PhaseTime += Time.deltaTime;
	}

	/// <summary>
	/// Resets the phase clock and arms the one-shot setup. Update adds deltaTime after its switch,
	/// so the new phase's first frame already sees one frame's time, e.g. about 0.016 at 60 fps.
	/// </summary>
	private void SetPhase(PHASE phase)
	{
		m_Phase = phase;
		m_PhaseTime = 0f;
		m_IsPhaseInit = true;
	}
	/// <summary>
	/// Answers true once per SetPhase, because the flag is cleared as it is read.
	/// </summary>
	private bool IsPhaseInit()
	{
		var isInit = m_IsPhaseInit;
		m_IsPhaseInit = false;
		return isInit;
	}

	private void UpdateMyTornado()
	{
		// The ratio is applied once per update: start 10 with ratio 1.5 gives 15, 22.5, 33.75 and
		// so on until capped at myTornadoMaxSpeed. The turn is speed × deltaTime degrees about the
		// source's own back axis.
		m_MyTornadoSpeed = Mathf.Min(m_MyTornadoSpeed * myTornadoAccelRatio, myTornadoMaxSpeed);
		startTrans.rotation *= Quaternion.AngleAxis(m_MyTornadoSpeed * Time.deltaTime, Vector3.back);
	}
	private void ResetMyTornado()
	{
		startTrans.rotation = m_MyQuaternionDefault;
	}

	/// <summary>
	/// Snaps the source to opaque, then tweens its alpha 1 to 0 on this gameObject, so StopAll's
	/// cancel ends the fade.
	/// </summary>
	private void SetMyAlphaOneToZero(float time, float delay)
	{
		SetMyAlpha(1f);
		LeanTween.value(gameObject, val =>
		{
			SetMyAlpha(val);
		}, 1f, 0f, time).setDelay(delay);
	}
	private void SetMyAlphaZeroToOne(float time, float delay)
	{
		SetMyAlpha(0f);
		LeanTween.value(gameObject, val =>
		{
			SetMyAlpha(val);
		}, 0f, 1f, time).setDelay(delay);
	}
	/// <summary>
	/// Shaders are looked up on first use and shared with SetTargetAlpha. Text and sprite colors
	/// keep their RGB and take the new alpha. The material gets the opaque shader only at exactly
	/// 1; any other value, 0 included, uses the alpha shader with _Alpha set. As it is the
	/// renderer's sharedMaterial, the change reaches every renderer using that material.
	/// </summary>
	private void SetMyAlpha(float alpha)
	{
		if (m_CardShaderColor == null)
		{
			m_CardShaderColor = Shader.Find("ICE/CardColor");
		}
		if(m_CardShaderColorAlpha == null)
		{
			m_CardShaderColorAlpha = Shader.Find("ICE/CardColorAlpha");
		}

		for (int i = 0; i < m_MyTextMeshes.Length; ++i)
			m_MyTextMeshes[i].color = new Color(m_MyTextMeshes[i].color.r, m_MyTextMeshes[i].color.g, m_MyTextMeshes[i].color.b, alpha);

		for (int i = 0; i < m_MySpriteRenderers.Length; ++i)
			m_MySpriteRenderers[i].color = new Color(m_MySpriteRenderers[i].color.r, m_MySpriteRenderers[i].color.g, m_MySpriteRenderers[i].color.b, alpha);

		if (m_MyMaterial != null)
		{
			if (alpha == 1f)
			{
				m_MyMaterial.shader = m_CardShaderColor;
			}
			else
			{
				if (m_MyMaterial.shader != m_CardShaderColorAlpha)
					m_MyMaterial.shader = m_CardShaderColorAlpha;
				m_MyMaterial.SetFloat("_Alpha", alpha);
			}
		}
	}

	/// <summary>
	/// Replaces any earlier center with a new object under the source's parent at the source's
	/// position. With m_WorldUpVec = (0,0,-1), Cross(Vector3.right, up) is (0,1,0), so the center
	/// faces world up; with (0,1,0) it faces +Z.
	/// </summary>
	private void CreateRollupCenter()
	{
		if(m_RollupCenterObj != null)
		{
			m_RollupCenterTrans = null;
			GameObject.Destroy(m_RollupCenterObj);
		}

		m_RollupCenterObj = new GameObject("RollupCneter");
		m_RollupCenterTrans = m_RollupCenterObj.transform;
		m_RollupCenterTrans.SetParent(startTrans.parent, false);
		m_RollupCenterTrans.position = startTrans.position;
		// 自分→ターゲットの方向を角度の方向にしている
		var forwardPosition = Vector3.Cross(Vector3.right, m_WorldUpVec) + startTrans.position;
		m_RollupCenterTrans.LookAt(forwardPosition, Vector3.up);
	}
	private void UpdateRollup()
	{
		// Source and center share startTrans's parent, so copying localPosition keeps the center
		// on the source each frame.
		m_RollupCenterTrans.localPosition = startTrans.localPosition;

		// ターゲットを巻き込んで回転する
		var rotateAbsRatio = targetRollupRotationMaxSpeed - targetRollupRotationStartSpeed;
		// Angle per second blends linearly from targetRollupRotationStartSpeed at proportion 0 to
		// targetRollupRotationMaxSpeed at 1, since rotateAbsRatio is max minus start. The result
		// is negated, so positive speeds turn the center clockwise around its local up axis.
		m_RollupCenterTrans.rotation *= Quaternion.AngleAxis(-(targetRollupRotationStartSpeed + rotateAbsRatio * m_RollupRotationProportionValue) * Time.deltaTime, Vector3.up);

		// 上で求めた最近接点の初期地点より、巻き込まれるまでの距離
		var distanceAbsRatio = ((m_TargetDefaultPosition - startTrans.position).magnitude - targetRollupDistanceMostClosed);
		// The radius shrinks linearly with the distance tween from the target's starting distance
		// to targetRollupDistanceMostClosed. Example: start distance 300, closest 100, proportion
		// 0.5 gives 200 × 0.5 + 100 = 200.
		var distanceRatio = distanceAbsRatio * (1f - m_RollupDistanceProportionValue);

		// ターゲットを中心から一定距離に吸い寄せる
		var targetPos = endTrans.localPosition;
		// Only the direction in the center's local XZ plane is kept; a target exactly on the
		// center's axis normalizes to zero and stays on the axis.
		targetPos.y = 0;
		targetPos = targetPos.normalized * (distanceRatio + targetRollupDistanceMostClosed);

		// ターゲットを最終的に浮かせる
		var heightRatio = m_RollupDistanceProportionValue;
		// The height ratio climbs from 0 to 1 over the first half of the tween, then falls to 0.5
		// by its end: 0.25 gives 0.5, 0.5 gives 1, 0.75 gives 0.75 and 1 gives 0.5.
		if(heightRatio <= 0.5f)
		{
			heightRatio *= 2f; 
		}
		else
		{
			heightRatio = 1f - (heightRatio - 0.5f);
		}
		targetPos.y = heightRatio * targetRollupHeight + m_RollupDefaultLocalPosition.y;

		// 位置を更新する
		endTrans.localPosition = targetPos;
	}

	private void InitTargetRotation()
	{
		m_IsTargetRotationAccel = true;
		// The axis is mostly left, with some forward and a random offset scaled by 0.2, so each
		// Fire spins the target about a slightly different axis.
		m_TargetRotationAxis = Vector3.left + Vector3.forward * 0.3f + MyRandom.onUnitSphere.normalized * 0.2f;
		m_TargetRotationSpeed = targetRotationStartSpeed;
	}
	/// <summary>
	/// While accelerating, speed is multiplied by targetRotationAccelRatio each update, up to the
	/// max. Otherwise it decays by speed × targetRotationDamper × deltaTime, e.g. 100 with damper 2
	/// at deltaTime 0.1 drops to 80, and is clamped to 0..max. The turn is applied in the target's
	/// local space.
	/// </summary>
	private void UpdateTargetRotate()
	{
		if(m_IsTargetRotationAccel)
		{
			m_TargetRotationSpeed = Mathf.Min(m_TargetRotationSpeed * targetRotationAccelRatio, targetRotationMaxSpeed);
		}
		else
		{
			m_TargetRotationSpeed -= m_TargetRotationSpeed * targetRotationDamper * Time.deltaTime;
			m_TargetRotationSpeed = Mathf.Max(m_TargetRotationSpeed, 0f);
			m_TargetRotationSpeed = Mathf.Min(m_TargetRotationSpeed, targetRotationMaxSpeed);
		}
		endTrans.rotation *= Quaternion.AngleAxis(m_TargetRotationSpeed * Time.deltaTime, m_TargetRotationAxis);
	}

	private void InitTornadoDamage()
	{
		m_DamageEffCnt  = 0;
		m_DamageEffIdx  = 0;
		// A last-fired time of 0 marks that no damage effect has played yet in this phase.
		m_DamageEffLastFired = 0f;
	}
	/// <summary>
	/// After tornadoDamageDelay the first effect plays at once; later ones wait an interval that
	/// shrinks linearly from tornadoDamageIntervalLong to tornadoDamageIntervalShort as the count
	/// reaches tornadoDamageIntervalCntMax. Example: long 0.5, short 0.1, max 4: after one hit the
	/// interval is 0.1 + 0.75 × 0.4 = 0.4, and from four hits on it stays 0.1.
	/// </summary>
	private void UpdateTornadoDamage()
	{
		// ある程度の時間渦の中にたたずむ
		if(m_PhaseTime < tornadoDamageDelay)
		{
			return;
		}

		var isDamageStart = m_DamageEffLastFired <= 0;
		if(!isDamageStart)
		{
			var t_ratio  = (tornadoDamageIntervalLong - tornadoDamageIntervalShort);
			var c_ratio  = 1f - (float)m_DamageEffCnt / tornadoDamageIntervalCntMax;
			var interval = tornadoDamageIntervalShort + (c_ratio * t_ratio);
			isDamageStart = (m_PhaseTime - interval > m_DamageEffLastFired);
		}

		// ダメージ発生
		if(isDamageStart)
		{
			m_DamageEffCnt = Mathf.Min(m_DamageEffCnt + 1, tornadoDamageIntervalCntMax);
			m_DamageEffLastFired = m_PhaseTime;
			m_ESSTornadoDamages[m_DamageEffIdx].Play();
			m_ESSTornadoDamageTranses[m_DamageEffIdx].position = endTrans.position;
			// Each effect is placed on the target, then pushed 30 units in a random direction in
			// its parent's local XY plane; a zero random vector normalizes to zero and leaves the
			// effect on the target.
			m_ESSTornadoDamageTranses[m_DamageEffIdx].localPosition += (new Vector3(MyRandom.Range(-0.5f, 0.5f), MyRandom.Range(-0.5f, 0.5f), 0f)).normalized * 30f;
			// The next pool slot comes from UtilityMath.RepeatValue bounded by damageCacheNum.
			m_DamageEffIdx = UtilityMath.RepeatValue(m_DamageEffIdx + 1, 0, damageCacheNum);
		}
	}

	/// <summary>
	/// m_TargetEjectFinishPos holds a displacement to the saved target position raised by
	/// targetEjectHeight along world up. Example: start (0,0,0), saved (100,0,0), up (0,1,0) and
	/// height 50 give (100,50,0), so proportion 0.5 places the target at (50,25,0). The tween lives
	/// on the rollup center object, so StopAll cancels it along with the rollup tweens.
	/// </summary>
	private void InitTargetEject()
	{
		m_TargetEjectStartPos = endTrans.position;
		m_TargetEjectFinishPos = m_TargetDefaultPosition + m_WorldUpVec * targetEjectHeight - m_TargetEjectStartPos;
		LeanTween.value(m_RollupCenterObj, n => { m_EjectProportionValue = n; }, 0f, 1f, targetEjectTime).setEase(targetEjectTween);
	}
	private void UpdateTargetEject()
	{
		endTrans.position = m_TargetEjectStartPos + m_TargetEjectFinishPos * m_EjectProportionValue;
	}

	/// <summary>
	/// Creates the quake state once and reuses it; the shake is centered on the target's position
	/// at the start of the fired phase.
	/// </summary>
	private void InitTargetQuake()
	{
		if(m_TargetQuakeParam == null)
		{
			m_TargetQuakeParam = new QuakeParam();
		}
		m_TargetQuakeParam.SetParam(2f, 1f, 20f, 0f);
		m_TargetQuakeStartPos = endTrans.position;
	}
	private void UpdateTargetQuake()
	{
		var targetPos = m_TargetQuakeStartPos;
		targetPos.x += m_TargetQuakeParam.Update();
		endTrans.position = targetPos;
	}

	/// <summary>
	/// Same fade and shader handling as the source-card methods, applied to the target's renderers
	/// gathered in Fire.
	/// </summary>
	private void SetTargetAlphaOneToZero(float time, float delay)
	{
		SetTargetAlpha(1f);
		LeanTween.value(gameObject, val =>
		{
			SetTargetAlpha(val);
		}, 1f, 0f, time).setDelay(delay);
	}
	private void SetTargetAlphaZeroToOne(float time, float delay)
	{
		SetTargetAlpha(0f);
		LeanTween.value(gameObject, val =>
		{
			SetTargetAlpha(val);
		}, 0f, 1f, time).setDelay(delay);
	}
	private void SetTargetAlpha(float alpha)
	{
		if (m_CardShaderColor == null)
		{
			m_CardShaderColor = Shader.Find("ICE/CardColor");
		}
		if(m_CardShaderColorAlpha == null)
		{
			m_CardShaderColorAlpha = Shader.Find("ICE/CardColorAlpha");
		}

		for (int i = 0; i < m_TargetTextMeshes.Length; ++i)
			m_TargetTextMeshes[i].color = new Color(m_TargetTextMeshes[i].color.r, m_TargetTextMeshes[i].color.g, m_TargetTextMeshes[i].color.b, alpha);

		for (int i = 0; i < m_TargetSpriteRenderers.Length; ++i)
			m_TargetSpriteRenderers[i].color = new Color(m_TargetSpriteRenderers[i].color.r, m_TargetSpriteRenderers[i].color.g, m_TargetSpriteRenderers[i].color.b, alpha);

		if (m_TargetMaterial != null)
		{
			if (alpha == 1f)
			{
				m_TargetMaterial.shader = m_CardShaderColor;
			}
			else
			{
				if (m_TargetMaterial.shader != m_CardShaderColorAlpha)
					m_TargetMaterial.shader = m_CardShaderColorAlpha;
				m_TargetMaterial.SetFloat("_Alpha", alpha);
			}
		}
	}

	/// <summary>
	/// World up is the negated forward of the object tagged BATTLE_AREA, or Vector3.up without one.
	/// m_EffectUpVec tilts it toward Vector3.up: for (0,0,-1) it is (0,0.5,-1) normalized, about
	/// (0,0.447,-0.894); for Vector3.up it stays (0,1,0).
	/// </summary>
	public override void Fire(Transform src, Transform tgt, bool _isGard = false)
	{
		// 途中のエフェクトを止める
		StopAll();
		// StopAll works on the previous Fire's transforms, because the new ones are stored only
		// below; on the first Fire its initialized flag is still false, so it touches no renderer
		// arrays.
		m_IsComplete = false;

		var battleArea = GameObject.FindGameObjectWithTag("BATTLE_AREA");
		if (battleArea)
		{
			m_WorldUpVec = -battleArea.transform.forward;
		}
		else
		{
			m_WorldUpVec = Vector3.up;
		}
		m_EffectUpVec = (m_WorldUpVec.normalized + Vector3.up * 0.5f).normalized;

		this.startTrans = src;
		this.endTrans   = tgt;

		var tgtPos = tgt.position;
		var srcPos = src.position;
		{
			// 少しだけ3D表示を補正する
			tgtPos = Vector3.MoveTowards(tgtPos, Camera.main.transform.position, 50f);
			srcPos = Vector3.MoveTowards(srcPos, Camera.main.transform.position, 50f);
		}

		// 色々初期値を登録しておく
		m_MyDefaultRotationInitialized = true;
		// These saved values are what StopAll and the end of THUNDER_FLASH_FIRED restore; the
		// target's position is its world position at the time of Fire.
		m_MyDefaultRotation = src.rotation;
		m_TargetDefaultParent = tgt.parent;
		m_TargetDefaultPosition = tgt.position;
		m_TargetDefaultRotation = tgt.rotation;

		// エフェクト呼び出しの準備
		m_MyTextMeshes = startTrans.GetComponentsInChildren<TextMesh>();
		m_MySpriteRenderers = startTrans.GetComponentsInChildren<SpriteRenderer>();
		// Only a child named Front supplies the material whose shader is swapped; without it, only
		// text and sprite alpha change.
		var myRendererTrans = startTrans.Find("Front");
		if (myRendererTrans)
		{
			m_MyRenderer = myRendererTrans.GetComponent<Renderer>();
			m_MyMaterial = m_MyRenderer.sharedMaterial;
		}
		SetMyAlpha(1f);

		m_TargetTextMeshes = endTrans.GetComponentsInChildren<TextMesh>();
		m_TargetSpriteRenderers = endTrans.GetComponentsInChildren<SpriteRenderer>();
		myRendererTrans = endTrans.Find("Front");
		if (myRendererTrans)
		{
			m_TargetRenderer = myRendererTrans.GetComponent<Renderer>();
			m_TargetMaterial = m_TargetRenderer.sharedMaterial;
		}
		// エフェクト呼び出し
		SetPhase(PHASE.TORNADO_CHARGE);
	}

	/// <summary>
	/// Stops the running effects, cancels the tweens and returns the target to its saved parent and
	/// pose if it is still attached to the rollup center. The card fades are owned by this gameObject
	/// and end with its tweens; both cards return to full opacity.
	/// </summary>
	protected void StopAll()
	{
		m_ESSTornadoCore.Stop();
		m_ESSTornadoCoreTrans.localScale = Vector3.one;
		m_ESSTornadoOutside.Stop();
		m_ESSTornadoOutsideTrans.localScale = Vector3.one;
		m_ESSThunderFlashShot.Stop();
		// Cancelling this object's tweens ends any card fades and the tornado scale tween.
		if(LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		// Runs only after a Fire has stored transforms and renderers.
		if (m_MyDefaultRotationInitialized)
		{
			SetMyAlpha(1f);
			SetTargetAlpha(1f);
			startTrans.rotation = m_MyDefaultRotation;
			m_MyDefaultRotationInitialized = false;
		}
		// 移動中だった場合は戻す
		if(m_RollupCenterObj != null && LeanTween.isTweening(m_RollupCenterObj))
		{
			LeanTween.cancel(m_RollupCenterObj);
		}
		// Only a target still under the rollup center is moved back; after normal completion it
		// has already been restored.
		if(m_RollupCenterTrans != null && endTrans.parent == m_RollupCenterTrans)
		{
			endTrans.SetParent(m_TargetDefaultParent, false);
			endTrans.position = m_TargetDefaultPosition;
			endTrans.rotation = m_TargetDefaultRotation;
		}
		if(m_RollupCenterObj != null)
		{
			GameObject.Destroy(m_RollupCenterObj);
			m_RollupCenterObj = null;
			m_RollupCenterTrans = null;
			// Zeroed proportions make the next rollup start from the target's full starting
			// distance.
			m_RollupDistanceProportionValue = 0f;
			m_RollupRotationProportionValue = 0f;
		}
	}

	public void ResetCompleteFlag()
	{
		m_IsComplete = false;
	}

	private void CallHitCallBack()
	{
		// The explosion reports the hit through the base CallOnHit with a null argument; the
		// explosion guard keeps this to one call per shot.
		CallOnHit(null, true);
	}

	/// <summary>
	/// Stays true after completion until Fire or ResetCompleteFlag clears it.
	/// </summary>
	public override bool IsCompleted()
	{
		if (m_IsComplete)
		{
			return true;
		}

		return false;
	}

	// 見易いように
	private enum PHASE
	{
		IDLE,
		TORNADO_CHARGE,
		TORNADO_FIRED,
		THUNDER_FLASH_CHARGE,
		THUNDER_FLASH_FIRED,
	}

	public bool testStop;

	[Space(15.0f)]
	[Header("相手を巻き込むまでの時間")]
	public float tornadoTime1;
	[Header("竜巻外側発生までの時間")]
	public float tornadoDelay1;
	[Header("相手を回す時間")]
	public float tornadoTime2;
	[Header("相手回し始めからダメージ開始ディレイ")]
	public float tornadoDamageDelay;
	[Header("ダメージ間隔最短になる回数")]
	public int tornadoDamageIntervalCntMax;
	[Header("ダメージ間隔(最長)")]
	public float tornadoDamageIntervalLong;
	[Header("ダメージ間隔(最短)")]
	public float tornadoDamageIntervalShort;
	[Header("竜巻コア発生までの時間")]
	public float tornadoDelay2;
	[Header("自分の回転開始速度")]
	[Range (1f, 30f)]
	public float myTornadoStartSpeed;
	[Header("自分の回転加速率")]
	[Range (1f, 3f)]
	public float myTornadoAccelRatio;
	[Header("自分の回転速度限度")]
	[Range (1f, 3000f)]
	public float myTornadoMaxSpeed;

	[Header("巻き込み最終状態までの時間")]
	public float targetRollupTime;
	[Header("巻き込み距離tween")]
	public LeanTweenType targetRollupDistanceTween;
	[Header("巻き込み最終状態の中心からの距離")]
	public float targetRollupDistanceMostClosed;
	[Header("巻き込み高さ")]
	public float targetRollupHeight;
	[Header("巻き込み回転開始ディレイ")]
	public float targetRollupRotationStartDelay;
	[Header("巻き込み回転tween")]
	public LeanTweenType targetRollupRotationTween;
	[Header("巻き込み開始回転速度")]
	public float targetRollupRotationStartSpeed;
	[Header("巻き込み最大回転速度")]
	public float targetRollupRotationMaxSpeed;
	[Header("ターゲットの開始回転速度")]
	public float targetRotationStartSpeed;
	[Header("ターゲットの最大回転速度")]
	public float targetRotationMaxSpeed;
	[Header("ターゲットの回転加速率")]
	[Range (1f, 10f)]
	public float targetRotationAccelRatio;
	[Header("ターゲット回転減速率")]
	public float targetRotationDamper;
	[Header("投げ飛ばし時間")]
	public float targetEjectTime;
	[Header("投げ飛ばしtween")]
	public LeanTweenType targetEjectTween;
	[Header("ターゲット投げ飛ばし高さ")]
	public float targetEjectHeight;
	[Header("サンダーフラッシュ撃って震えだすまで")]
	public float thunderFlashTime1;
	[Header("サンダーフラッシュ貯め時間")]
	public float thunderFlashTime2;
	[Header("サンダーフラッシュ撃ってターゲット消え始めまで")]
	public float thunderFlashTime3;
	[Header("サンダーフラッシュ撃って爆発開始まで")]
	public float thunderFlashTime4;

	// 竜巻コア
	public GameObject tornadoCorePrefab;
	// 竜巻外装
	public GameObject tornadoOutsidePrefab;
	// 竜巻ダメージエフェクト
	public GameObject tornadoDamagePrefab;
	// サンダーフラッシュ発射
	public GameObject thunderFlashShotPrefab;
	// サンダーフラッシュ爆発
	public GameObject thunderFlashExplosionPrefab;

	// エフェクトキャッシュ
	private ESSRoot m_ESSTornadoCore;
	private Transform m_ESSTornadoCoreTrans;
	private ESSRoot m_ESSTornadoOutside;
	private Transform m_ESSTornadoOutsideTrans;
	private ESSRoot[] m_ESSTornadoDamages;
	private Transform[] m_ESSTornadoDamageTranses;
	private ESSRoot m_ESSThunderFlashShot;
	private ESSRoot m_ESSThunderFlashExplosion;

	private const int coreCacheNum   = 2;
	private const int hitCacheNum    = 3;
	private const int damageCacheNum = 3;

	// エフェクトフェイズ
	private PHASE m_Phase = PHASE.IDLE;

	// フェイズ経過時間
	private float m_PhaseTime;

	// 完了したか
	private bool m_IsComplete = false;

	// 竜巻ダメージ
	private int m_DamageEffCnt;
	private int m_DamageEffIdx;
	private float m_DamageEffLastFired;

	private bool m_IsTargetFadeStarted = false;
	private bool m_IsExplosionStarted = false;

	// その他
	private bool m_MyDefaultRotationInitialized;
	private Quaternion m_MyDefaultRotation;
	private Transform m_TargetDefaultParent;
	private Vector3 m_TargetDefaultPosition;
	private Quaternion m_TargetDefaultRotation;
	private Vector3 m_WorldUpVec;
	private Vector3 m_EffectUpVec;

	// カード描画
	private SpriteRenderer[] m_MySpriteRenderers;
	private TextMesh[] m_MyTextMeshes;
	private Material m_MyMaterial;
	private Renderer m_MyRenderer;
	private SpriteRenderer[] m_TargetSpriteRenderers;
	private TextMesh[] m_TargetTextMeshes;
	private Material m_TargetMaterial;
	private Renderer m_TargetRenderer;

	// 自分の回転
	private float m_MyTornadoSpeed;
	private Quaternion m_MyQuaternionDefault;

	// カードシェーダー
	private Shader m_CardShaderColor;
	private Shader m_CardShaderColorAlpha;

	// 巻き込み
	private GameObject m_RollupCenterObj;
	private Transform m_RollupCenterTrans;
	/// <summary>
	/// The target's local position under the rollup center when captured; its y is the base height
	/// for the lift.
	/// </summary>
	private Vector3 m_RollupDefaultLocalPosition;
	private float m_RollupDistanceProportionValue;
	private float m_RollupRotationProportionValue;

	// ターゲット回転
	private bool m_IsTargetRotationAccel;
	private float m_TargetRotationSpeed;
	private Vector3 m_TargetRotationAxis;

	// 投げ飛ばし
	private Vector3 m_TargetEjectStartPos;
	/// <summary>
	/// A displacement, not a position: UpdateTargetEject adds it, scaled by the eject proportion,
	/// to the start position.
	/// </summary>
	private Vector3 m_TargetEjectFinishPos;
	private float m_EjectProportionValue;

	// ターゲット振動
	private QuakeParam m_TargetQuakeParam;
	private Vector3 m_TargetQuakeStartPos;

	// プロパティ初期化認識用
	private bool m_IsPhaseInit = true;
}
