/*
 * Defines three skills for one card. Attack and Evolution only set parameters on their base
 * classes. EternityBase is a standing skill: each of the current player's character or bullet
 * cards with strike of at least 2 that passes IsNonSkill gets +5000 while it stays there.
 * ExecutedList records each such card by UID with a progress state. IsExecute adds new cards as
 * UP_PARAM. Start promotes them to EXEC and removes the raise from cards that have left the field.
 * Update raises the EXEC cards one at a time. IsPowerUpTarget reports only the cards whose raise
 * is applied.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	namespace Skill_0108
	{
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;		//ドローする数
			private const int POWER_UP_PARAM = 5000;		//パワーアップする量

			//---------------------------------------------------------------
			public Attack()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create()
			{
				Attack skill = new Attack();
				// Sets DefaultAttack to draw 1, add 5000 power and target the leader; the last
				// argument is 0.
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0);
				return skill;
			}
		}
		public class Eternity : EternityBase
		{
			//---------------------------------------------------------------
			public Eternity()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create() { return new Eternity(); }
		}
		/// <summary>
		/// Also reused by Skill_0109.Eternity, so that card behaves the same way.
		/// </summary>
		public class EternityBase : SkillBase
		{
			/// <summary>
			/// Only cards with Strike &gt;= 2 qualify. For example, strike 1 is skipped and strikes
			/// 2 and 3 are tracked.
			/// </summary>
			private const int TARGET_STRIKE = 2;//スキル効果対象となるストライク値
			private const int UP_PARAM = 5000;//パワー加算値

			//パワーアップ状況
			private enum EXE_STATE
			{
				NONE = 0,			//実行していない
				UP_PARAM,			//パワーアップする予定で待機
				EXEC,				//スキル効果を実行した 
				RUN,				//対象カードがスキルエリアに残っている
				END,				//対象カードがスキルエリアから外れた
				DELETE				//カードが破棄、消滅したのでリスト削除
			};

			private enum STATE
			{
				NONE = 0,
				CHECK,
				UP_PARAM,
			}

			private STATE m_State;
			private Player m_CurrentPlayer;
			private CardInfo m_TargetCard;
			/// <summary>
			/// Set when the skill is disabled but still has tracked cards. Start then removes every
			/// raise and empties the list.
			/// </summary>
			private bool m_IsClear;
			private StateInfo m_StateInfo;
			/// <summary>
			/// Reset on every IsExecute call and set in Start only when at least one card moves to
			/// EXEC.
			/// </summary>
			private bool m_IsPlayEffect;

			//---------------------------------------------------------------
			public EternityBase()
			{
			}

			//---------------------------------------------------------------
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }
			public override bool IsPlayEffect() { return m_IsPlayEffect; }
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0));
			}

			//---------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				m_StateInfo = state_info;
				m_IsPlayEffect = false;
				m_IsClear = false;

				if (!IsEnableSkill(current_player, target_player))
				{
					// Returns true only if there are cards to undo, so Start runs to remove their
					// raises. With an empty list there is nothing to do.
					m_IsClear = ExecutedList.Count > 0;
					return m_IsClear;
				}

				bool find = false;

				// The loop does not break, so every new qualifying card in the area is added in
				// one pass. find is true if any was added.
				for (int ii = 0; ii < current_player.CharacterCard.Count; ++ii)
				{
					if (CheckExecutedList(current_player.CharacterCard[ii], (int)EXE_STATE.UP_PARAM))
					{
						find = true;
					}
				}

				for (int ii = 0; ii < current_player.BulletCard.Count; ++ii)
				{
					if (CheckExecutedList(current_player.BulletCard[ii], (int)EXE_STATE.UP_PARAM))
					{
						find = true;
					}
				}

				if(find)
				{
					return true;
				}

				// Even with no new cards, Start is still needed if entries are pending, or if a
				// raised card has moved to the deck, hand, energy, life or drop.
				for (int ii = 0; ii < ExecutedList.Count; ++ii) 
				{
					switch (ExecutedList[ii].State) 
					{
						case (int)EXE_STATE.EXEC:
						case (int)EXE_STATE.UP_PARAM:
						{
							return true;
						}
						case (int)EXE_STATE.RUN:
						{
							switch (ExecutedList [ii].CardInfo.Position) 
							{
								case CardInfo.POSITION.DECK:
								case CardInfo.POSITION.HAND:
								case CardInfo.POSITION.ENERGY:
								case CardInfo.POSITION.LIFE:
								case CardInfo.POSITION.DROP:
								{
									return true;
								}
							}

							break;
						}
					}
				}

				return false;
			}
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;

				// A raised card that has left the field is marked DELETE. When the skill is being
				// cleared, a card still on the field is marked END instead. Both cases remove its
				// 5000.
				for (int ii = 0; ii < ExecutedList.Count; ++ii)
				{
					if(ExecutedList [ii].State == (int)EXE_STATE.RUN) 
					{
						//バトルカードになるならスキルをクリア
						bool des = false;
						switch (ExecutedList [ii].CardInfo.Position) 
						{
							case CardInfo.POSITION.DECK:
							case CardInfo.POSITION.HAND:
							case CardInfo.POSITION.ENERGY:
							case CardInfo.POSITION.LIFE:
							case CardInfo.POSITION.DROP:
							{
								des = true;
								break;
							}
						}
	
						if(des || m_IsClear)
						{
							BattleFieldPowerDown(m_StateInfo, current_player, target_player, UP_PARAM, ExecutedList[ii].CardInfo.Card, false);
							ExecutedList[ii].State = des ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
						}
					}
				}

				//スキルが無効になった
				if(m_IsClear) 
				{
					// Empties the list so tracking starts fresh. Returning false keeps Update from
					// running.
					ExecutedList.Clear ();
					return false;
				}

				//更新チェック後に効果対象カードを格納しているので
				//この時点でExecutedListには状態更新予定のカードがいる
				//効果を発動することが確定したので、効果を発動したカードとしてステートを変更する

				bool execute = false;

				// Every pending card is promoted to EXEC here, and Update then raises them one at
				// a time.
				for (int ii = 0; ii < ExecutedList.Count; ++ii) 
				{
					if(ExecutedList [ii].State == (int)EXE_STATE.UP_PARAM) 
					{
						ExecutedList [ii].State = (int)EXE_STATE.EXEC;
						execute = true;
					}
				}

				if (execute) 
				{
					m_IsPlayEffect = true;
					m_State = STATE.CHECK;	
				}

				//ステート保留中(DELETE)なら消す
				for (int ii = ExecutedList.Count - 1; ii >= 0; --ii) 
				{
					if(ExecutedList [ii].State == (int)EXE_STATE.DELETE) 
					{
						ExecutedList.Remove (ExecutedList [ii]);
					}
				}

				// True only when this call found pending cards and set CHECK.
				return (m_State == STATE.CHECK);
			}
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
				{
					// CHECK and UP_PARAM alternate. For two EXEC cards, the calls go CHECK, UP,
					// CHECK, UP, then CHECK finds none and sets NONE, and the sixth call returns
					// true.
					case STATE.CHECK:
					{
						//最初に見つけた対象カードに対して対象効果を発動する
						m_TargetCard = null;

						for (int ii = 0; ii < ExecutedList.Count; ++ii)
						{
							if(ExecutedList [ii].State == (int)EXE_STATE.EXEC) 
							{
								// The entry is marked RUN before it is raised, so the next CHECK
								// cannot pick the same card twice.
								ExecutedList [ii].State = (int)EXE_STATE.RUN;

								m_TargetCard = ExecutedList [ii].CardInfo;
								break;
							}
						}

						m_State = (m_TargetCard == null) ? STATE.NONE : STATE.UP_PARAM;
						break;
					}
					case STATE.UP_PARAM:
					{
						BattleFieldPowerUp(m_StateInfo, current_player, target_player, UP_PARAM, m_TargetCard.Card);
						m_State = STATE.CHECK;
						break;
					}
					case STATE.NONE:
					{
						ret = true;
						break;
					}
				}

				return ret;
			}
			/// <summary>
			/// A card is added only if it qualifies, is in the character or bullet area, and its
			/// UID is not listed yet, so each card has at most one entry. Returns true only when it
			/// adds one.
			/// </summary>
			private bool CheckExecutedList(CardInfo info, int exe_state)
			{
				if (info.Strike >= TARGET_STRIKE && IsNonSkill(info))
				{
					if(info.Position == CardInfo.POSITION.CHARACTER || info.Position == CardInfo.POSITION.BULLET)
					{			
						bool hit = false;
						for (int jj = 0; jj < ExecutedList.Count; ++jj)
						{
							if (info.UID == ExecutedList[jj].CardInfo.UID)
							{
								hit = true;
								break;
							}
						}

						if (!hit)
						{
							SkillBase.ExecutedInfo exe_info = new SkillBase.ExecutedInfo();
							exe_info.State = exe_state;
							exe_info.CardInfo = info;
							ExecutedList.Add(exe_info);

							return true;
						}
					}
				}

				return false;
			}

			//---------------------------------------------------------------
			//パワーアップ対象かチェック
			public override bool IsPowerUpTarget(CardInfo info)
			{
				// Only RUN entries count. Cards in UP_PARAM or EXEC have not been raised yet.
				return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
			}
		}

		public class Evolution : DefaultEvolution
		{
			private const int DRAW_NUM = 1;							//ドローする数
			private const int LIFE_BORDER = 3;						//発動に必要なライフ数

			//---------------------------------------------------------------
			public Evolution()
			{
			}
			public static new SkillBase Create()
			{
				Evolution skill = new Evolution ();
				// Sets DefaultEvolution to a life requirement of 3, a draw of 1 and the hand type.
				skill.SetParam (LIFE_BORDER, DRAW_NUM, TYPE.HAND);
				return skill;
			}
		}
	}
}
