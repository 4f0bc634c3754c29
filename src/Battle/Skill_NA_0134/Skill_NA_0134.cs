/*
 * Defines two skills for one card. Activated is a main-phase skill used on the owner's turn. It
 * lets the player move up to one deck card matching a feature, a level-1 filter and a color filter
 * into the hand, or replays that pick from the play log on the waiting side, then shuffles the
 * deck and drops an ACTIVATED_MAIN entry from the card. Evolution is allowed while life is at or
 * below a border: it draws a card, may make one rested energy active, then runs the evolution
 * flow. In both, IsExecute gates, Start picks the local or waiting path, and Update advances a
 * state machine, passing choices through PlayLogInfo.Param slots.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	namespace Skill_NA_0134
	{
		/// <summary>アクティブスキル(自分のターン)： 自分のデッキの上から7枚に、「フリーザ軍」LV1・青カードが置いてあったら、それを相手に見せ、手札に加える。</summary>
		public class Activated : SkillBase
		{
			public enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// Log slots: slot 3 holds the pick count and slot 4 onward hold the picked cards'
				/// PosIndex values; the replay in DECK_TO_HAND_IN reads both.
				/// </summary>
				SELECT_DECK_NUM = 3,
				SELECT_DECK_INDEX_1 = 4,
			};
			/// <summary>選ぶカードの数</summary>
			private const int	SELECT_NUM = 1;
			/// <summary>対象の特徴</summary>
			private const string TARGET_FEATURE_ID = "フリーザ軍";
			/// <summary>対象のエネルギーの数</summary>
			private const int TARGET_ENERGY_COST = 1;
			/// <summary>状態</summary>
			private STATE m_State;
			/// <summary>山札から手札にカードを加える</summary>
			private DeckToHand m_DeckToHand = new DeckToHand();

			/// <summary>状態</summary>
			private enum STATE : int
			{
				NONE = 0,
				DECK_TO_HAND_IN,
				DECK_TO_HAND,
				CONNECT_WAITING,
				FADE_OUT,	// フェードアウト
				END,		// 終了
			};

			public static SkillBase Create()
			{
				return new Activated();
			}

			/// <summary>スキルタイプ</summary>
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			/// <summary>スキル演出の再生</summary>
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0f);
			}
			/// <summary>スキル演出を再生するか</summary>
			public override bool IsPlayEffect()
			{
				return false;
			}
			/// <summary>実行済みチェック</summary>
			public override bool IsRunning(Player current_player, Player target_player)
			{
				// Any state other than NONE counts as running. Stop and Reset leave m_State as it
				// is.
				if(STATE.NONE != m_State)
				{
					return true;
				}
				return false;
			}
			/// <summary>実行状態に遷移できるかどうか</summary>
			/// <returns>TRUE = 遷移</returns>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if(STATE.NONE == m_State)
				{
					// From NONE the skill is ready only when it is enabled, the phase is MAIN and
					// it is this player's turn; each failed check clears readiness through
					// SetReady(false).
					if(false == IsEnableSkill(current_player, target_player))
					{
						return SetReady(false);
					}
                    if (Battle.StateInfo.PHASE.MAIN != state_info.Phase)
                    {
                        return SetReady(false);
                    }
    				if(false == IsCurrentTurn(state_info, current_player))
					{
						return SetReady(false);
					}
					return SetReady(true);
				}
				// Once started, the check returns true unless IsEndTurn fails, in which case
				// readiness is cleared.
				if(false == IsEndTurn(state_info))
				{
					return SetReady(false);
				}
				return true;
			}
			/// <summary>開始時に必要な処理</summary>
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if(STATE.NONE == m_State)
				{
					PlayLogInfo = log;
					// Only a NONE state starts the skill; the operation player sets up the pick
					// locally, and the other side waits for a skill log. From any other state,
					// Stop is called and false is returned.
					if( IsOperationPlayer(StateInfo, current_player) )
					{
						m_State = STATE.DECK_TO_HAND_IN;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
					SetReady(false);
					return true;
				}
				Stop();
				return false;
			}
			/// <summary>更新</summary>
			/// <returns>TRUE = 終了</returns>
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool flow_end = false;
				switch(m_State)
				{
				case STATE.DECK_TO_HAND_IN:
					m_DeckToHand.TypeClear();
					bool is_player = IsActiveTurnPlayer(StateInfo, current_player);
					if(is_player)
					{
						// The filters combine: a min-max count, feature TARGET_FEATURE_ID, level
						// exactly 1 and the color value "3". MinNum 0 lets the player confirm with
						// no card.
						m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
						m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL_EQUAL);
						m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_COLOR);
						m_DeckToHand.SelectCardListFlow.AddTargetLevel(1);
						m_DeckToHand.SelectCardListFlow.AddTargetFeatureID(TARGET_FEATURE_ID);
						m_DeckToHand.SelectCardListFlow.AddTargetColor("3");
						m_DeckToHand.SelectCardListFlow.MinNum = 0;
						m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_NUM;
					}
					else
					{
						// Replays the other side's pick. The count is capped at SELECT_NUM, and
						// the indices start at slot SELECT_DECK_INDEX_1. Example: a count of -1
						// gives Min(-1, 1) = -1, so no index is added; a count of 3 is capped to
						// 1, and only slot 4 is read.
						m_DeckToHand.m_SelectNum = Mathf.Min(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM], SELECT_NUM);
						for(int select = 0;select < m_DeckToHand.m_SelectNum; ++select)
						{
							m_DeckToHand.AddSelectIndex(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1 + select]);
						}
					}
					// The same is_player value that chose between filter setup and log replay is
					// passed to StartFlow.
					m_DeckToHand.StartFlow(is_player, current_player, target_player);
					m_State = STATE.DECK_TO_HAND;
					break;
				case STATE.DECK_TO_HAND:
					if(m_DeckToHand.UpdateFlow(phase, StateInfo, Info))
					{
						// When the move is done, the deck is shuffled and the first skill entry of
						// type ACTIVATED_MAIN is removed from the card. The break matters because
						// Remove shifts the list under the loop index. The card's ExecutedList
						// entry, matched by UID, is removed too.
						current_player.Deck.Shuffle();
						for(int i = 0;i < Info.SkillList.Count;++i)
						{
							if(Info.SkillList[i].GetSkillType() == GetSkillType())
							{
								Info.SkillList.Remove(Info.SkillList[i]);
								break;
							}
						}
						var index = ExecutedList.Find((ExecutedInfo exe) => {return(exe.CardInfo.UID == Info.UID);});
						if(null != index)
						{
							ExecutedList.Remove(index);
						}
						m_State = STATE.END;
					}
					break;
				case STATE.CONNECT_WAITING:
					if(false == Setting.Instance.m_IsPvp)
					{
						// Outside PvP, the thinking routine may produce the other side's log for
						// this skill; a null result adds nothing.
						PlayLogInfo ail = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
						if(null != ail)
						{
							PlayLog.Instance.AddLog(ail);
						}
					}
					// タイマー
					if (ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
					// The clock runs for the target player's hero while this side waits. A skill
					// log becomes PlayLogInfo and sends the flow to DECK_TO_HAND_IN, where its
					// slots are replayed when this side is not the active turn player. Other log
					// types go to the phase's common handler, and the wait goes on.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(null != log)
					{
						// タイマーストップ
						ChessClock.Instance.StopTime();
						if(PlayLogInfo.TYPE.SKILL == log.LogType)
						{
							PlayLogInfo = log;
							m_State = STATE.DECK_TO_HAND_IN;
						}
						else
						{
							phase.CommonPlayLogSetting(log);
						}
					}
					break;
				// END reports completion on every call.
				case STATE.END:
					flow_end = true;
					break;
				}
				return flow_end;
			}
			/// <summary>スキル処理終了</summary>
			public override void Stop()
			{
			}
			/// <summary>リセット</summary>
			public override void Reset()
			{
				Stop();
			}
			/// <summary>AI用のログ</summary>
			public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
			{
				// Both slots start at -1, meaning no pick. Only the first seven deck cards are
				// searched, and Mathf.Min keeps GetRange from throwing when fewer remain. Three
				// SysID searches run in priority order, and the first hit wins. Example: with four
				// deck cards and a match at range index 2, slot 3 becomes 1 and slot 4 becomes
				// that card's PosIndex, not the range index.
				base.AIPlayLog(ai_log, current_player, target_player);
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = -1;
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;
				// 対象枚数 
				List<CardInfo> deck = new List<CardInfo>(current_player.Deck.GetCard(CardInfo.POSITION.DECK));
				// 上から7枚のみ対象
				deck = deck.GetRange(0, Mathf.Min(7, deck.Count));
				int index = deck.FindIndex((CardInfo x) => {return(x.SysID == "147");});	// フリーザ
				index = (-1) != index ? index : deck.FindIndex((CardInfo x) => {return(x.SysID == "140");});	// クウラ親子
				index = (-1) != index ? index : deck.FindIndex((CardInfo x) => {return(x.SysID == "148");});	// ザーボン・ドドリア
				if(-1 != index)
				{
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_NUM] = 1;
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = deck[index].PosIndex;
				}
			}
		}

		/// <summary>進化スキル</summary>
		public class Evolution : SkillBase
		{
			public new enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// Hides the base enum; slot 3 holds the PosIndex of the rested energy to make
				/// active, or -1 when there is none.
				/// </summary>
				SELECT_ENERGY_INDEX_1 = 3,
			};

			/// <summary>
			/// Holds how many cards to draw and where they go; Update handles only TYPE.HAND.
			/// </summary>
			protected struct DrawParam
			{
				public DrawParam(int card, TYPE type)
				{
					m_Card = card;
					m_Type = type;
				}
				public int m_Card;
				public TYPE m_Type;
			}

			/// <summary>状態</summary>
			protected enum STATE : int
			{
				NONE = 0,
				DRAW,
				MOVE_WAIT,
				ENERGY_SELECT,		// カードの選択
				ENERGY_SELECT_WAIT,	// カードを選択中
				ENERGY_SELECT_OUT,	// カードを選択終了
				ENERGY_MOVE,		// カードが移動中
				EVOLUTION,
				EVOLUTION_WAIT,
				CONNECT_WAITING,
			};

			protected enum TYPE
			{
				HAND = 0,
				ENERGY,
			};

			private STATE m_State;
			/// <summary>進化ユーティリティ</summary>
			private PhaseBase.EvolutionFlow m_EvolutionFlow;
			/// <summary>操作ロック</summary>
			private bool is_control;
			/// <summary>ドロー条件</summary>
			private DrawParam m_DrawParam;
			/// <summary>ライフの条件</summary>
			private int	m_LifeBorder;
			/// <summary>選んだカードの数</summary>
			private int	m_SelectNum;
			/// <summary>選んだカード</summary>
			private Card m_SelectCard;

			private const int DRAW_NUM = 1;
            private const int SELECT_NUM = 1;
			/// <summary>
			/// Evolution is allowed only while the life count is at most this value: four life
			/// cards pass, and five fail because 5 &gt; 4.
			/// </summary>
			private const int LIFE_BORDER = 4;

			new public static SkillBase Create()
			{
				Evolution skill = new Evolution();
				// Sets up a one-card draw to the hand before the energy step.
				skill.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
				return skill;
			}
			/// <summary>パラメータセット</summary>
			protected void SetParam(int life_border, int draw_card, TYPE type = TYPE.HAND)
			{
				m_LifeBorder = life_border;
				m_DrawParam.m_Card = draw_card;
				m_DrawParam.m_Type = type;
			}
			/// <summary>スキルタイプ</summary>
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.EVOLUTION;
			}

			/// <summary>スキル演出を再生するか</summary>
			public override bool IsPlayEffect()
			{
				return (STATE.DRAW == m_State);
			}
			/// <summary>実行済みチェック</summary>
			public override bool IsRunning(Player current_player, Player target_player)
			{
				if(STATE.NONE != m_State)
				{
					return true;
				}
				return false;
			}
			/// <summary>実行状態に遷移できるかどうか</summary>
			/// <returns>TRUE = 遷移</returns>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if(STATE.NONE == m_State)
				{
					if(false == IsEnableSkill(current_player, target_player))
					{
						return SetReady(false);
					}
					// Example with border 4: five life cards clear readiness, and four or fewer
					// pass. The card is flagged as able to evolve only on the change from not
					// ready to ready, and the EVOLUTION state clears that flag.
					if(current_player.LifeCard.Count > m_LifeBorder)
					{
						return SetReady(false);
					}
					if(false == IsReady)
					{
						Card.SetEvolutionPossible(true);
					}
					return SetReady(true);
				}
				// A running evolution never reports itself executable again.
				return false;
			}
			/// <summary>開始時に必要な処理</summary>
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if(STATE.NONE == m_State)
				{
					// 進化処理
					m_EvolutionFlow = new PhaseBase.EvolutionFlow();
					// A fresh EvolutionFlow is built for each run. The operation player draws and
					// chooses, while the other side first waits for the log in CONNECT_WAITING and
					// then also goes through DRAW.
					PlayLogInfo = log;
					IsReady = false;
					if( IsOperationPlayer(StateInfo, current_player) )
					{
						m_State = STATE.DRAW;						
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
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
					phase.SetActiveChoice(false);
					if(0 < m_DrawParam.m_Card)
					{
						TYPE type = m_DrawParam.m_Type;
						switch(type)
						{
						case TYPE.HAND:
							{
								int deck_num = current_player.Deck.GetRestNum();
								current_player.Deck.Draw(current_player.HandCard, m_DrawParam.m_Card);
								// Each hand card is renumbered and set MOVE. is_control is
								// overwritten on each pass, so it ends holding the last hand
								// card's CONTROL flag, and CONTROL is cleared on all of them until
								// EVOLUTION_WAIT restores it.
								for(int i = 0;i < current_player.HandCard.Count;++i)
								{
									current_player.HandCard[i].PosIndex = i;
									current_player.HandCard[i].PosNum = current_player.HandCard.Count;
									current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
									is_control = current_player.HandCard[i].IsState(CardInfo.STATE.CONTROL);
									current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
								}
								// The deck counter is tweened from the rest count before the draw
								// to the count after it, lasting 0.1 s per drawn card (0.1 s for
								// one card), and is updated through Field.DeckParamUpdate with
								// this card's player type.
								LTDescr tween = LeanTween.value(this.Card.gameObject, deck_num, current_player.Deck.GetRestNum(), 0.1f * m_DrawParam.m_Card);
								tween.setOnUpdate(Field.Instance.DeckParamUpdate);
								tween.setOnUpdateParam(this.Info.PlayerType);
								m_State = STATE.MOVE_WAIT;
							}
							break;
						}
						// When CheckDeckOut reports true and this is the playing side's log, the
						// log is added here.
						if(phase.CheckDeckOut(current_player, target_player) && PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
					}
					else
					{
						// With nothing to draw, MOVE_WAIT passes at once because no hand card is
						// checked.
						m_State = STATE.MOVE_WAIT;
					}
					break;
				case STATE.MOVE_WAIT:
					bool is_move = false;
					if(0 < m_DrawParam.m_Card)
					{
						for(int i = 0;i < current_player.HandCard.Count;++i)
						{
							if(true == current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
							{
								is_move = true;
								break;
							}
						}
					}

					if(false == is_move)
					{
						// Waits until no hand card is still in MOVE. The playing side then picks
						// an energy card, and the waiting side goes straight to ENERGY_MOVE with
						// the card taken from the log.
						m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.ENERGY_SELECT : STATE.ENERGY_MOVE;
					}
					break;
				case STATE.ENERGY_SELECT:
					int energy_num = 0;
					for(int i = 0;i < current_player.EnergyCard.Count; ++i)
					{
						current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM, false);
						current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
						if(true == current_player.EnergyCard[i].IsState(CardInfo.STATE.REST))
						{
							energy_num++;
						}
						current_player.EnergyCard[i].IsUpdateParam = true;
					}
					// MinNum 0 with NUM_MIN_MAX lets the player confirm without a card; with no
					// rested energy the choice is skipped and evolution follows.
					if(0 < energy_num)
					{
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true, null);
						// 対象選択
						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.MinNum = 0;
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null);
						Field.Instance.m_HandScrollList.End();	// 一応終了
						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else
					{
						m_State = STATE.EVOLUTION;
					}
					break;
				case STATE.ENERGY_SELECT_WAIT:
					// タイマー
					if (ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(Info.PlayerType);
					if(Field.Instance.m_SelectCardListFlow.Update())
					{
						// タイマーストップ
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
						// The callback stores the chosen card's PosIndex in slot 3, or -1 when
						// none was chosen, then moves to ENERGY_MOVE; ENERGY_SELECT_OUT idles
						// until then.
						Field.Instance.m_SelectCardListFlow.Out(() => 
						{
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							if(0 < m_SelectNum)
							{
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);	// 1枚前提
								PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = m_SelectCard.Info.PosIndex;
							}
							else
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
							}
							m_State = STATE.ENERGY_MOVE;
						});
						m_State = STATE.ENERGY_SELECT_OUT;
					}
					break;
				case STATE.ENERGY_MOVE:
					// センタリング解除
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
					// The chosen energy loses REST, is set MOVE and has its skills reset; the
					// energy count display is refreshed in every case.
					if(0 < m_SelectNum)
					{
						// 選んだカードをリセットする
						m_SelectCard.Info.SetState(CardInfo.STATE.REST, false);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
						m_SelectCard.Info.SkillReset();
					}
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, Info.PlayerType);
					m_State = STATE.EVOLUTION;
					break;
				case STATE.CONNECT_WAITING:
					if(false == Setting.Instance.m_IsPvp)
					{
						PlayLogInfo ail = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
						if(null != ail)
						{
							PlayLog.Instance.AddLog(ail);
						}
					}
					// タイマー
					if (ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(Info.PlayerType);
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(null != log)
					{
						// タイマーストップ
						ChessClock.Instance.StopTime();
						if(PlayLogInfo.TYPE.SKILL == log.LogType)
						{
							PlayLogInfo = log;
							// The index is checked against the local energy cards. Example: -1, or
							// a value equal to the count, leaves m_SelectCard null, while 0 picks
							// EnergyCard[0]. The flow then goes to DRAW, so this side also draws
							// before evolving.
							int select = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1];
							if(0 <= select && select < current_player.EnergyCard.Count)
							{
								m_SelectNum = 1;	// 仮決定
								m_SelectCard = current_player.EnergyCard[select].Card;
							}
							else
							{
								m_SelectCard = null;
							}
							m_State = STATE.DRAW;
						}
						else
						{
							phase.CommonPlayLogSetting(log);
						}
					}
					break;
				case STATE.EVOLUTION:
					if(ChessClock.Instance.IsStop()) ChessClock.Instance.CountStart(Info.PlayerType);
					// Clears the evolution flag set in IsExecute, starts the evolution flow for
					// this card and disables the next button until the flow ends.
					Card.SetEvolutionPossible(false);
					m_EvolutionFlow.Init(current_player, Info.PlayerType, Info);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					m_State = STATE.EVOLUTION_WAIT;
					break;
				case STATE.EVOLUTION_WAIT:
					if(m_EvolutionFlow.Update())
					{
						// 制限の戻し
						if(0 < m_DrawParam.m_Card)
						{
							for(int i = 0;i < current_player.HandCard.Count;++i)
							{
								// Restores the CONTROL flag saved during the draw to every hand
								// card.
								current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, is_control);
							}
						}
						// 参照先修正
						if(null != current_player.AttackCard && current_player.AttackCard.UID == Info.UID)
						{
							current_player.AttackCard = Card.Info;
						}
						if(null != current_player.TargetCard && current_player.TargetCard.UID == Info.UID)
						{
							current_player.TargetCard = Card.Info;
						}

						if(null != target_player.AttackCard && target_player.AttackCard.UID == Info.UID)
						{
							target_player.AttackCard = Card.Info;
						}
						if(null != target_player.TargetCard && target_player.TargetCard.UID == Info.UID)
						{
							target_player.TargetCard = Card.Info;
						}

						// ログ記録
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
						// Opponent cards with certain SysIDs get SetEvertInfo called on a fixed
						// skill slot (index 1 or 2), so those lists must hold at least that many
						// skills.
						for(int i = 0;i < target_player.CharacterCard.Count;i++)
						{
							if(target_player.CharacterCard[i].SysID == "144" || target_player.CharacterCard[i].SysID == "182")
							{
								//孫悟飯（青年期）・ファイナルフォーム:効果２
								target_player.CharacterCard[i].SkillList[1].SetEvertInfo();
							}
							else if(target_player.CharacterCard[i].SysID == "165")
							{
								//魔人ベビィ（通常体）:効果３
								target_player.CharacterCard[i].SkillList[2].SetEvertInfo();
							}
						}
						flow_end = true;
					}
					break;
				}
				return flow_end;
			}
			/// <summary>スキル処理終了</summary>
			public override void Stop()
			{
			}
			/// <summary>AI用のログ</summary>
			public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
			{
				base.AIPlayLog(ai_log, current_player, target_player);
				// Defaults slot 3 to -1, then stores the PosIndex of the first energy card for
				// which IsSelectableEnergy returns false.
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
				for(int i = 0;i < current_player.EnergyCard.Count;i++)
				{
					if(false == current_player.EnergyCard[i].IsSelectableEnergy())
					{
						ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = current_player.EnergyCard[i].PosIndex;
						break;
					}
				}
			}
		}
	}
}
