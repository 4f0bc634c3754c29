/*
 * A main-phase activated skill for a card in the character position. It can be used once another
 * of its owner's characters passes IsPlayerSkillBreak. It then runs a break selection, draws one
 * card only when the hero card's Color is "2", and restores the field visuals. Start lets the
 * local player choose, or otherwise takes the saved index from the log. Update goes from FADE to
 * BATTLE_BREAK, optionally to DRAW, then to END, and returns true at END. While the skill runs,
 * IsExecute reports true only in the end phase, so Start is called again and its Stop call puts
 * the state back to NONE.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0110
	{
		public class Activated : SkillBase
		{
			//ログ用
			public enum SKILL_PARAM_0110
			{
				/// <summary>
				/// Slot in PlayLogInfo.Param for the chosen character index.
				/// </summary>
				SELECT_INDEX = 3,
			}

			private const int DRAW_PARAM = 1;		//ドローする数
			
			private enum STATE
			{
				NONE = 0,
				FADE,
				BATTLE_BREAK,
				DRAW,
				END,
			}

			private STATE m_State;
			private int m_ExecTurn = 0;

			/// <summary>
			/// Handles the break selection. m_SelectCharaIndex[0] holds the chosen character for
			/// both logging and replay.
			/// </summary>
			private BattleToBreak m_BattleToBreak = new BattleToBreak();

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

					//使用可能
					//1枚以上破壊可能なキャラクターがいる
					for (int ii = 0; ii < current_player.CharacterCard.Count; ++ii)
					{
						// The skill's own card can never be its break target.
						if (current_player.CharacterCard[ii].UID == Info.UID)
							continue;

						if (!IsPlayerSkillBreak(current_player, current_player.CharacterCard[ii]))
							continue;

						// The first other character that can be broken is enough to make the skill
						// ready. If there is none, it is not ready.
						return SetReady(true);
					}

					return SetReady(false);
				}
				else
				{
					// While running, the skill is not ready outside the end phase, and in the end
					// phase it falls through to true.
					if (state_info.Phase != StateInfo.PHASE.END)
						return SetReady(false);
				}

				return true;
			}
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == STATE.NONE)
				{
					m_State = STATE.FADE;
					PlayLogInfo = log;
					IsReady = false;

					Info.IsUpdateParam = true;

					bool is_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if (!is_player)
					{
						//オートの時は保存されてるログからデータを読み取る
						m_BattleToBreak.m_SelectCharaIndex [0] = PlayLogInfo.Param[(int)SKILL_PARAM_0110.SELECT_INDEX];
					}

					// The index used on replay has to be set before this call.
					m_BattleToBreak.StartFlow(is_player, 1, false, this.StateInfo.IsBattleChange);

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
					case STATE.FADE:
						Field.Instance.m_FieldUI.FadeIn();

						// Uses the same test as IsExecute. Characters that can be broken go to the
						// "BattleTop" layer, and the rest, including this card, are dimmed. END
						// undoes both.
						for (int ii = 0; ii < current_player.CharacterCard.Count; ++ii) 
						{
							if(current_player.CharacterCard[ii].UID != Info.UID && IsPlayerSkillBreak(current_player, current_player.CharacterCard[ii])) 
							{
								current_player.CharacterCard[ii].Card.SetLayer (LayerMask.NameToLayer ("BattleTop"));
							}
							else
							{
								current_player.CharacterCard[ii].SetState (CardInfo.STATE.DIM, true);
							}
						}

						Field.Instance.m_HandScrollList.End ();
						
						m_State = STATE.BATTLE_BREAK;
						break;
					//---------------------------------------------------------------
					case STATE.BATTLE_BREAK:
						// Polled until the selection and break are finished. The log is written
						// only for locally played turns, after the index is known.
						if (m_BattleToBreak.UpdateFlow(Info, current_player, target_player))
						{
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
							{
								//ログに追加するスキルごとの追加情報
								PlayLogInfo.Param[(int)SKILL_PARAM_0110.SELECT_INDEX] = m_BattleToBreak.m_SelectCharaIndex [0];
								PlayLog.Instance.AddLog(PlayLogInfo);
							}

							Field.Instance.m_FieldUI.FadeOut();
							// Draws only when the hero card's Color is exactly "2". Otherwise the
							// flow goes straight to END.
							if(current_player.HeroCard.Color == "2") {
								m_State = STATE.DRAW;
							}
							else
							{
								m_State = STATE.END;
							}
						}
						break;
					//---------------------------------------------------------------
					case STATE.DRAW:
					{
						// Draws one card and re-indexes the whole hand. For example, 3 cards
						// become 4 with PosIndex 0 to 3 and PosNum 4, and each card is set to
						// move.
						current_player.Deck.Draw(current_player.HandCard, 1);

						for (int ii = 0; ii < current_player.HandCard.Count; ++ii)
						{
							current_player.HandCard[ii].PosIndex = ii;
							current_player.HandCard[ii].PosNum = current_player.HandCard.Count;
							current_player.HandCard[ii].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[ii].SetState(CardInfo.STATE.MOVE, true);
						}

						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);

						// Checks for deck-out right after the draw.
						phase.CheckDeckOut(current_player, target_player);

						m_State = STATE.END;
						break;
					}
					//---------------------------------------------------------------
					case STATE.END:
						// Resets every own character, not only those changed in FADE, to the
						// "Default" layer and undimmed.
						for (int ii = 0; ii < current_player.CharacterCard.Count; ++ii) 
						{
							current_player.CharacterCard [ii].Card.SetLayer (LayerMask.NameToLayer ("Default"));
							current_player.CharacterCard [ii].SetState (CardInfo.STATE.DIM, false);
						}

						ret = true;
						break;
					//---------------------------------------------------------------
				}

				return ret;
			}
			public override void Stop()
			{
				// Resets no matter which state the skill is in.
				m_State = STATE.NONE;
			}
			public override void Reset()
			{
				Stop();
			}
		}
	}
}
