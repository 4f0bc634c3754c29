/*
 * Defines three skills for one card. The upgrade has its costs and target character fixed in
 * Create. The attack skill raises this unit's strike by 1 while it runs. The placed skill draws
 * two cards when its owner has at least five energy cards: IsExecute checks the energy count,
 * Start launches a DeckDrawToHand flow, and Update polls that flow until it finishes.
 */
using UnityEngine;
using System;

namespace Battle
{
	namespace Skill_NA_0132
	{
		/// <summary>変身スキル</summary>
		public class Upgrade : DefaultUpgrade
		{
			private const string TARGET_CHARA_ID = "ベジータ";

			new public static SkillBase Create()
			{
				Upgrade upgrade = new Upgrade();
				// Two cost entries are registered, each with a count of 2, and the target is
				// matched by character ID against TARGET_CHARA_ID.
				upgrade.SetCost("2", 2);
				upgrade.SetCost("0", 2);
				upgrade.SetTargetType(TARGET_TYPE.CHARA_ID);
				upgrade.SetTargetName(TARGET_CHARA_ID);
				return upgrade;
			}
		}
		/// <summary>アタックスキル： このユニットの打撃＋１</summary>
		public class Attack : DefaultAttack
		{
			private const int STRIKE_UP_PARAM = 1;

			new public static SkillBase Create()
			{
				Attack attack = new Attack();
				attack.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
				return attack;
			}
			/// <summary>スキル演出の再生</summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0f);
				// PlaySkillEffect and Stop work as a pair: the +1 added here is taken back in
				// Stop, so Stop must follow each played effect or the strike stays raised;
				// IsUpdateParam asks for the card's values to be refreshed.
				CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
				Info.Strike += STRIKE_UP_PARAM;
				Info.IsUpdateParam = true;
			}
			/// <summary>中止</summary>
			public override void Stop()
			{
				CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
				Info.Strike -= STRIKE_UP_PARAM;
				Info.IsUpdateParam = true;
				base.Stop();
			}
			public override int ExpectationStrike()
			{
				// Reports the same +1 that PlaySkillEffect applies, without changing Info.
				return STRIKE_UP_PARAM;
			}
		}

		/// <summary>スキル(場に存在): 自分のエネルギーが5枚以上あれば、自分の山札の上から2枚を、自分の手札に加える。</summary>
		public class Place : DefaultPlace
		{
			private const int DRAW_NUM = 2;
			private const int ENERGY_NUM = 5;

			private STATE m_State;
			/// <summary>プレイしているプレイヤー</summary>
			private Player m_CurrentPlayer;
			/// <summary>山札から手札にカードを引く</summary>
			private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

			/// <summary>状態</summary>
			private enum STATE : int
			{
				NONE = 0,
				PLACE,		// STATEのリセット
				PLACE_EXEC,
				DRAW,		// カードを引く
				END,		// 終了
			};

			new public static SkillBase Create()
			{
				return new Place();
			}

			/// <summary>スキルの条件判定</summary>
			/// <returns>TRUE = 実行可能</returns>
			protected override bool IsSkillExecute()
			{
				if(false == IsPlaceSkill(StateInfo))
				{
					return false;
				}
				// m_CurrentPlayer is assigned only in Start, so this check reads the player passed
				// to the latest Start. Example: four energy cards fail because 5 > 4, and five
				// pass.
				if(ENERGY_NUM > m_CurrentPlayer.EnergyCard.Count)
				{
					return false;
				}
				return true;
			}
			/// <summary>演出実装</summary>
			protected override bool IsPlayEffectState()
			{
				return (m_State == STATE.DRAW);
			}
			/// <summary>実行状態に遷移できるかどうか</summary>
			/// <returns>TRUE = 遷移</returns>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				switch(m_State)
				{
				case STATE.NONE:
					{
						if(false == IsPlaceSkill(state_info))
						{
							return false;
						}
						// When the energy check fails the state stays PLACE, which has no case
						// here, so later calls return false until Stop or Reset sets NONE.
						m_State = STATE.PLACE;
						if(ENERGY_NUM > current_player.EnergyCard.Count)
						{
							return false;
						}
						m_State = STATE.PLACE_EXEC;
						return true;
					}
				case STATE.PLACE_EXEC:
					{
						return true;
					}
				}
				return false;
			}
			/// <summary>開始時に必要な処理</summary>
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				if(m_State == STATE.PLACE_EXEC)
				{
					// Starts drawing DRAW_NUM cards; Update then polls UpdateFlow until it reports
					// completion.
					m_DeckDrawToHand.StartFlow(DRAW_NUM);
					m_State = STATE.DRAW;
					return true;
				}
				return false;
			}
			/// <summary>更新</summary>
			/// <returns>TRUE = 終了</returns>
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool flow_end = false;
				switch(m_State)
				{
				case STATE.DRAW:
					if(m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
					{
						m_State = STATE.END;
					}
					break;
				case STATE.END:
					flow_end = true;
					break;
				}
				return flow_end;
			}
			/// <summary>スキル処理終了</summary>
			public override void Stop()
			{
				m_State = STATE.NONE;
			}
			/// <summary>リセット</summary>
			public override void Reset()
			{
				Stop();
			}
			/// <summary>既に処理している</summary>
			public override void AlreadyDone()
			{
				// Skips the draw: the next Update sees END and ends the flow.
				m_State = STATE.END;
			}
		}
	}
}
