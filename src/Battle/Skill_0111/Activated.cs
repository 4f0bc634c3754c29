/*
 * A main-phase activated skill for a card in the character position. It needs at least two energy
 * cards and sends two of them to the drop. If the hero card's Color is "3" and the opponent has
 * characters, it then runs a break selection on them. When played locally, IN opens the energy
 * selection, SELECT waits for it, and the state moves to CHARA_BREAKE. When replayed,
 * CONNECT_WAITING marks the logged energy indices for the drop and CONNECT_MOVE waits until they
 * stop moving. CHARA_BREAKE updates the lists and counters and then either breaks a character or
 * ends. The log is written once, and END restores the opponent's layers.
 */
using System;
using UnityEngine;

namespace Battle
{
	namespace Skill_0111
	{
		public class Activated : SkillBase
		{
			//ログ用
			public enum SKILL_PARAM_0111
			{
				/// <summary>
				/// Slots 3 and 4 hold the two energy indices, and slot 5 holds the chosen opponent
				/// character.
				/// </summary>
				SELECT_ENERGY_INDEX = 3,
				SELECT_ENERGY_INDEX_2,
				SELECT_CHARA_INDEX,
			}

			/// <summary>
			/// Used for the usability check, the selection count and the replay loop.
			/// </summary>
			private const int ENERGY_NUM = 2;//ドロップするエネルギーの数

			private enum STATE
			{
				NONE = 0,
				CONNECT_WAITING,
				CONNECT_MOVE,
				IN,
				SELECT,
				CHARA_BREAKE,
				CHARA_BREAKE_SELECT,
				END,
			}

			private STATE m_State;
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			//---------------------------------------------------------------
			public Activated()
			{
			}

			//---------------------------------------------------------------

			public static new SkillBase Create()
			{
				return new Activated();
			}

			//---------------------------------------------------------------
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}
			public override bool IsPlayEffect() { return false; }

			//---------------------------------------------------------------
			public override bool IsRunning(Player current_player, Player target_player)
			{
				if (m_State != STATE.NONE)
					return true;
				return false;
			}
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if (m_State == STATE.NONE)
				{
					//メインステップから
					if (state_info.Phase != StateInfo.PHASE.MAIN)
						return SetReady(false);

					//自分のターン中
					if (!IsCurrentTurn(state_info, current_player))
						return SetReady(false);

					if (Info.Position != CardInfo.POSITION.CHARACTER)
						return SetReady(false);

					// With fewer energy cards, for example one, the skill cannot be used.
					if (current_player.EnergyCard.Count < ENERGY_NUM)
						return SetReady(false);

					return SetReady(true);
				}
				else
				{
					// While running, the skill is not ready outside the end phase. In the end
					// phase IsExecute returns true, and Start then calls Stop.
					if (state_info.Phase != StateInfo.PHASE.END)
						return SetReady(false);
				}

				return true;
			}
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == STATE.NONE)
				{
					PlayLogInfo = log;

					SetReady(false);

					// A local player selects through the UI. Otherwise the logged indices are
					// replayed.
					m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.IN : STATE.CONNECT_WAITING;

					return true;
				}

				Stop();

				return false;
			}
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
				{
					//---------------------------------------------------------------
					case STATE.CONNECT_WAITING:
						// Reads slots 3 and 4. The cards are only marked as DROP and stay in
						// EnergyCard, so the second index still points into the unchanged list.
						// PosIndex takes the next drop slots, for example 5 and 6 when the drop
						// holds 5.
						for(int ii = 0; ii < ENERGY_NUM; ++ii) {
							int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0111.SELECT_ENERGY_INDEX + ii];
							Card energy = current_player.EnergyCard [select_index].Card;

							energy.Info.Position = CardInfo.POSITION.DROP;
							energy.Info.PosIndex = current_player.DropCard.Count + ii;
							energy.Info.SetState (CardInfo.STATE.CONTROL, false);
							energy.Info.SetState (CardInfo.STATE.HIDE, false);
							energy.Info.SetState (CardInfo.STATE.MOVE, true);
						}

						m_State = STATE.CONNECT_MOVE;
						break;
					//---------------------------------------------------------------
					case STATE.CONNECT_MOVE:
					{
						bool now_connect = false;

						// Stays in this state over further calls while any energy card marked DROP
						// is still moving.
						for(int ii = 0; ii < current_player.EnergyCard.Count; ++ii)
						{
							if(current_player.EnergyCard[ii].Position == CardInfo.POSITION.DROP && current_player.EnergyCard[ii].IsState(CardInfo.STATE.MOVE))
							{
								now_connect = true;
								break;
							}
						}

						if(!now_connect)
						{
							m_State = STATE.CHARA_BREAKE;
						}
					}
						break;
					//---------------------------------------------------------------
					case STATE.IN:
				    {
						Field.Instance.m_FieldUI.SetConfirmText (StringTable.Instance.GetText ("Battle_Confirm_Select_Drop"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive (true);

						Field.Instance.m_SelectCardListFlow.TypeClear ();
						// The selection needs ENERGY_NUM cards, taken from this player's energy
						// area.
						Field.Instance.m_SelectCardListFlow.SetSelectType (SelectCardList.TYPE.NUM_NEED);
						Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
						Field.Instance.m_SelectCardListFlow.In (phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY);

						Field.Instance.m_HandScrollList.End ();
						
						m_State = STATE.SELECT;
						break;
				    }
					//---------------------------------------------------------------
					case STATE.SELECT:
						if (Field.Instance.m_SelectCardListFlow.Update())
						{
							Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
							// The state changes only inside OutDrop's callback, so until that runs
							// Update stays in SELECT and returns false.
							Field.Instance.m_SelectCardListFlow.OutDrop(() =>
																{
								if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
								{
									//エネルギー置き場は並び順が書き換わるため、IDではなく、実行時にインデックスを取得する
									for(int ii = 0; ii < ENERGY_NUM; ++ii) {
										PlayLogInfo.Param[(int)SKILL_PARAM_0111.SELECT_ENERGY_INDEX + ii] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(ii);
									}
								}

								m_State = STATE.CHARA_BREAKE;
							});
						}
						break;
					//---------------------------------------------------------------
					case STATE.CHARA_BREAKE:
					{
						// Both lists are rebuilt by position, so the cards marked DROP end up
						// counted in DropCard and not in EnergyCard. The counters below read these
						// new counts.
						int add_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
						int del_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

						Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);
						Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

						// Only when the hero card's Color is exactly "3" is there a break step.
						// Otherwise the log is added and the skill ends.
						if(current_player.HeroCard.Color == "3") {
							int hit = 0;
							// Every opponent character is lifted and counted, so hit > 0 just
							// means the opponent has at least one.
							for (int ii = 0; ii < target_player.CharacterCard.Count; ++ii) 
							{
								target_player.CharacterCard[ii].Card.SetLayer (LayerMask.NameToLayer ("BattleTop"));
								hit++;
							}

							if(hit > 0) {
								Field.Instance.m_FieldUI.FadeIn();

								bool is_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
								if (!is_player)
								{
									//オートの時は保存されてるログからデータを読み取る
									m_TargetCharaToBreak.m_SelectCharaIndex [0] = PlayLogInfo.Param[(int)SKILL_PARAM_0111.SELECT_CHARA_INDEX];
								}

								// For replay, the saved character index is set before StartFlow.
								m_TargetCharaToBreak.StartFlow(is_player, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);

								m_State = STATE.CHARA_BREAKE_SELECT;
							}
							else
							{
								// In these branches the log is written here, and in the break
								// branch it is written after the selection, so each run writes one
								// entry.
								if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
								{
									//ログに追加するスキルごとの追加情報
									PlayLog.Instance.AddLog(PlayLogInfo);
								}

								m_State = STATE.END;
							}
						}
						else
						{
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
							{
								//ログに追加するスキルごとの追加情報
								PlayLog.Instance.AddLog(PlayLogInfo);
							}

							m_State = STATE.END;
						}
						break;
					}
					//---------------------------------------------------------------
					case STATE.CHARA_BREAKE_SELECT:
						// Polled until the target is chosen and broken. Then the index is logged
						// for locally played turns.
						if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
						{
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
							{
								//ログに追加するスキルごとの追加情報
								PlayLogInfo.Param[(int)SKILL_PARAM_0111.SELECT_CHARA_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex [0];
								PlayLog.Instance.AddLog(PlayLogInfo);
							}

							Field.Instance.m_FieldUI.FadeOut();

							m_State = STATE.END;
						}
						break;
					//---------------------------------------------------------------
					case STATE.END:
						// Puts every opponent character back on the "Default" layer, undoing the
						// lift from CHARA_BREAKE.
						for (int ii = 0; ii < target_player.CharacterCard.Count; ++ii) 
						{
							target_player.CharacterCard [ii].Card.SetLayer (LayerMask.NameToLayer ("Default"));
						}

						ret = true;
						break;
					//---------------------------------------------------------------
				}

				return ret;
			}
			public override void Stop()
			{
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				// The ready flag is cleared only if the skill was running.
				if (m_State != STATE.NONE)
				{
					Stop();
					SetReady (false);
				}
			}
		}
	}
}
