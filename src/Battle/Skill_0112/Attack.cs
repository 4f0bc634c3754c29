/*
 * An attack skill built on DefaultAttack, set to draw 1 with no power gain, that replaces Update.
 * After the draw, opponent characters with cost of at most 1 are highlighted and the others
 * dimmed. If any qualify, one of them is chosen and broken with TargetCharaToBreak. The side whose
 * ID matches PlayPlayerID makes the choice itself. The other side waits in CHARA_BREAK_WAIT for a
 * SKILL log entry and hands any other log entry to the phase. Stop sets the state back to DRAW and
 * m_DefState to NONE for the next run.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0112
	{
		public class Attack : DefaultAttack
		{
			public enum SKILL_PARAM_0112
			{
				/// <summary>
				/// Slot in PlayLogInfo.Param for the chosen opponent character. -1 is written when
				/// none is chosen.
				/// </summary>
				SELECT_CHARACTER_INDEX = 3,
			}

			private const int DRAW_PARAM = 1;										//ドローする数
			private const int POWER_UP_PARAM = 0;										//パワーアップする量
			/// <summary>
			/// Costs 0 and 1 can be targeted, and cost 2 or more is dimmed instead.
			/// </summary>
			private const int LEVEL_BORDER = 1;										//破壊対象と判定されるコストの上限

			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

			//---------------------------------------------------------------
			public Attack()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create()
			{
				Attack skill = new Attack();
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0);
				return skill;
			}
			protected enum STATE
			{
				DRAW = 0,
				CHARA_BREAK_WAIT,
				CHARA_BREAK,
				END,
			}
			
			/// <summary>
			/// Starts as DRAW, the zero value, and Stop puts it back there.
			/// </summary>
			private STATE m_State;
			
			//---------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;
				switch (m_State)
				{
				//---------------------------------------------------------------
				case STATE.DRAW:
				{
					// Acts only while the base's m_DefState is DRAW. Otherwise the call changes
					// nothing and returns false.
					if (m_DefState == DEF_STATE.DRAW)
					{
						current_player.Deck.Draw(current_player.HandCard, m_DrawCard);
						
						// Re-indexes the whole hand to the new count and sets every card to move.
						for (int ii = 0; ii < current_player.HandCard.Count; ++ii)
						{
							current_player.HandCard[ii].PosIndex = ii;
							current_player.HandCard[ii].PosNum = current_player.HandCard.Count;
							current_player.HandCard[ii].SetState(CardInfo.STATE.CONTROL, false);
							current_player.HandCard[ii].SetState(CardInfo.STATE.MOVE, true);
						}
						
						Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
						
						phase.CheckDeckOut(current_player, target_player);

						int hit = 0;
						for(int ii = 0; ii < target_player.CharacterCard.Count; ++ii) {
							if(target_player.CharacterCard[ii].Cost <= LEVEL_BORDER) {
								target_player.CharacterCard[ii].Card.SetLayer (LayerMask.NameToLayer ("BattleTop"));
								hit++;
							}
							else
							{
								target_player.CharacterCard[ii].SetState (CardInfo.STATE.DIM, true);
							}
						}

						if(hit > 0) {
							// The acting side makes a new SKILL log entry from m_StateInfo, so
							// CHARA_BREAK can add its choice to it.
							if(m_StateInfo.PlayPlayerID == current_player.Info.ID) {
								Field.Instance.m_FieldUI.FadeIn();

								PlayLogInfo = new PlayLogInfo (m_StateInfo);
								PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
								
								m_TargetCharaToBreak.StartFlow(true, 1, false, this.StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
								
								m_State = STATE.CHARA_BREAK;
							}
							else
							{
								// The other side does not choose and waits for the acting side's
								// log entry.
								m_State = STATE.CHARA_BREAK_WAIT;
							}
						}
						else
						{
							m_State = STATE.END;
						}
						
						// Moves the base's state on in every branch, so the draw happens once per
						// run.
						m_DefState = DEF_STATE.UP_WAITING;
						
					}
					
					break;
				}
				case STATE.CHARA_BREAK_WAIT:
					// Outside PvP, a SKILL log entry for the current player with index -1 is added
					// on each call in this state, before the log is polled.
					if(!Setting.Instance.m_IsPvp) {
						PlayLogInfo play_log = new PlayLogInfo ();
						play_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;				
						play_log.LogType = PlayLogInfo.TYPE.SKILL;
						play_log.Param[(int)SKILL_PARAM_0112.SELECT_CHARACTER_INDEX] = -1;	//InvalidIndex
						PlayLog.Instance.AddLog (play_log);
					}

					// Starts the clock for this card's player while it waits. It is stopped again
					// once an entry arrives.
					if(ChessClock.Instance.IsStop()) {
						ChessClock.Instance.CountStart (Info.PlayerType);
					}

					// A null entry means nothing has arrived yet, so the state stays the same and
					// the next call polls again.
					PlayLogInfo log = PlayLog.Instance.GetLog ();
					if (log != null)
					{
						ChessClock.Instance.StopTime ();
						
						if (log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;
							m_TargetCharaToBreak.m_SelectCharaIndex [0] = PlayLogInfo.Param[(int)SKILL_PARAM_0112.SELECT_CHARACTER_INDEX];

							// false starts the flow in replay mode, using the logged index set
							// just above.
							m_TargetCharaToBreak.StartFlow (false, 1, false, m_StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);

							m_State = STATE.CHARA_BREAK;		
						}
						else
						{
							// Any other log type is handed to the phase, and the skill keeps
							// waiting for its own entry.
							phase.CommonPlayLogSetting (log);
						}					
					}
					break;
				//---------------------------------------------------------------
				case STATE.CHARA_BREAK:
					if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
					{
						// The log is written only by the side that made the choice.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							//ログに追加するスキルごとの追加情報
							PlayLogInfo.Param[(int)SKILL_PARAM_0112.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex [0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						Field.Instance.m_FieldUI.FadeOut();

						m_State = STATE.END;
					}
					break;
				//---------------------------------------------------------------
				case STATE.END:
				{
					// Undoes the highlight and dimming from DRAW for every opponent character.
					for (int ii = 0; ii < target_player.CharacterCard.Count; ++ii) 
					{
						target_player.CharacterCard [ii].Card.SetLayer (LayerMask.NameToLayer ("Default"));
						target_player.CharacterCard [ii].SetState (CardInfo.STATE.DIM, false);
					} 
					
					ret = true;
					break;
				}
				}
				
				return ret;
			}
			public override void Stop()
			{
				// Both states go back to their start values so the next attack draws again.
				m_State = STATE.DRAW;
				m_DefState = DEF_STATE.NONE;
			}
		}
	}
}
