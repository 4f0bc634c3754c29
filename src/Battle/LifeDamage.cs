/*
 * Plays an attack effect on the target's hero card, shakes it, and then moves up to the damage
 * count of cards from the target's life list into its energy list. StartFlow resets the state and
 * must run first. UpdateFlow is then called once per frame and returns true once END is reached.
 * Chained LeanTween callbacks move the flow out of LIFE_DRAW_MOVE, since no switch case handles
 * that state.
 */
using UnityEngine;
using System;

namespace Battle
{
	public class LifeDamage : SkillFlowBase
	{
		private enum STATE
		{
			NONE = 0,
			EFFECT_PLAY,
			EFFECT_WAIT,
			LIFE_DRAW,			// ライフデッキからドロー
			LIFE_DRAW_MOVE,		// ライフデッキから引き終わり
			END,
		};
		/// <summary>
		/// This is the wait before life cards are taken when damage applies. WAIT_COMP_SEC is both
		/// the wait when there is no damage and the length of the shake.
		/// </summary>
		private const float WAIT_FOR_SEC = 1.5f;
		private const float WAIT_COMP_SEC = 2.5f;

		private STATE m_State;
		private int m_DecTargetLife;
		private int m_DamageParam;
		private float m_EffectStartTime;

		/// <summary>
		/// Starts unset from StartFlow. The first EFFECT_WAIT call configures it and records the
		/// hero's position in m_TargetPos, which the shake then offsets on x.
		/// </summary>
		private QuakeParam m_QuakeParam;
		private Vector3 m_TargetPos;

		/// <summary>
		/// 初期化
		/// </summary>
		public void StartFlow(int damage_param = 1)
		{
			m_QuakeParam = new QuakeParam();

			m_DamageParam = damage_param;
			m_State = STATE.EFFECT_PLAY;
		}

		/// <summary>
		/// システム
		/// </summary>
		public bool UpdateFlow(PhaseBase phase, CardInfo info, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State) {
			case STATE.EFFECT_PLAY:
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_ATTACK, target_player.HeroCard.Card.gameObject, new Vector3(0f, 0f, 0f));

				DSM.Play("SE", "62_ExpKamehame");
				DSM.Play("SE", "99_BojackExp");

				m_EffectStartTime = Time.realtimeSinceStartup;
				m_State = STATE.EFFECT_WAIT;
				break;

			case STATE.EFFECT_WAIT:
				if (m_QuakeParam.IsParamSet() == false) {
					m_TargetPos = target_player.HeroCard.Card.transform.localPosition;
					m_QuakeParam = new QuakeParam(0.0f, 0.0f, 0.0f, 0.0f);
					m_QuakeParam.SetParam(WAIT_COMP_SEC, 2f, 30f, 0.2f);
				}
				// A target flagged IsLifeNoDamage never draws and ends after 2.5 s. Otherwise the
				// life draw starts after 1.5 s.
				if (target_player.IsLifeNoDamage) {
					if (Time.realtimeSinceStartup - m_EffectStartTime > WAIT_COMP_SEC) {
						m_State = STATE.END;
					}
				} else {
					if (Time.realtimeSinceStartup - m_EffectStartTime > WAIT_FOR_SEC) {
						m_State = STATE.LIFE_DRAW;
					}
				}
				break;

			case STATE.LIFE_DRAW:
				// Example: damage 3 with 2 life cards gives 2, so only cards 0 and 1 are marked
				// ENERGY, with PosNum 2.
				m_DecTargetLife = Math.Min(m_DamageParam, target_player.LifeCard.Count);

				for (int i = 0; i < target_player.LifeCard.Count; i ++) {
					if (i >= m_DamageParam) {
						break;
					}
					target_player.LifeCard[i].Position = CardInfo.POSITION.ENERGY;
					target_player.LifeCard[i].PosIndex = i;
					target_player.LifeCard[i].PosNum = m_DecTargetLife;
					target_player.LifeCard[i].SetState(CardInfo.STATE.HIDE, false);

				}
				// The life number counts down by 0.1 s per card. The second tween starts after 0.5
				// s, and on completion it moves the ENERGY-marked life cards to EnergyCard. It
				// walks the list backwards so that RemoveAt leaves unvisited indices in place,
				// then checks for running out of life and sets END.
				LTDescr lt_life = LeanTween.value(info.Card.gameObject, target_player.LifeCard.Count, target_player.LifeCard.Count - m_DecTargetLife, 0.1f * m_DecTargetLife);
				lt_life.setOnUpdate(Field.Instance.m_FieldUI.SetLifeNumber);
				lt_life.setOnUpdateParam(target_player.HeroCard.PlayerType);
				lt_life.setOnComplete(delegate() {
					LTDescr lt = LeanTween.value(info.Card.gameObject, target_player.EnergyCard.Count, target_player.EnergyCard.Count + m_DecTargetLife, 0.1f * m_DecTargetLife);
					lt.setOnUpdate(delegate(float value) { 
						Field.Instance.m_FieldUI.SetEnergyNumber(target_player.EnergyCard, target_player.HeroCard.PlayerType);
					});
					lt.setDelay(0.5f);
					lt.setOnComplete(delegate() {
						for (int i = target_player.LifeCard.Count - 1; i >= 0; i --) {
							if (target_player.LifeCard[i].Position == CardInfo.POSITION.ENERGY) {
								target_player.EnergyCard.Add(target_player.LifeCard[i]);
								target_player.LifeCard.RemoveAt(i);
							}
						}
						Field.Instance.m_FieldUI.SetEnergyNumber(target_player.EnergyCard, target_player.HeroCard.PlayerType);
						phase.CheckLifeLess(target_player, current_player);

						m_State = STATE.END;
					});
				});
				m_State = STATE.LIFE_DRAW_MOVE;
				break;

			// Returns true on every call while in END.
			case STATE.END:
				for (int i = 0; i < target_player.EnergyCard.Count; i ++) {
					target_player.EnergyCard[i].PosIndex = i;
					target_player.EnergyCard[i].PosNum = target_player.EnergyCard.Count;
                    target_player.EnergyCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
				}
				result = true;
				break;
			}

			// The shake runs after the switch on each call once it is set, so it keeps going
			// during the draw tweens.
			if (m_QuakeParam.IsParamSet() == true) {
				float move_x = m_QuakeParam.Update();
				if (target_player.HeroCard != null) {
					target_player.HeroCard.Card.transform.localPosition = new Vector3(m_TargetPos.x + move_x,
					                                                                  m_TargetPos.y,
					                                                                  m_TargetPos.z);
				}
			}

			return result;
		}


	}
}
