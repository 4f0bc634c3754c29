/*
 * Runs a one-shot card skill as a per-frame state machine. IsExecute accepts the moment, Start
 * picks the acting or receiving branch, and each Update call advances m_State until it returns
 * true. The acting player confirms, sends this card and one hand card away, and may then pick up
 * to SELECT_NUM deck cards for the character area. If the picks would push the field past
 * Defines.CHARA_PLACE_MAX, battle cards are dropped first. Every choice goes into
 * PlayLogInfo.Param, and the other side replays it through CONNECT_WAITING and CONNECT_MOVE. The
 * deck is then shuffled and renumbered.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;



namespace Battle.Skill_0311
{

	public class Break : SkillBase
	{

		/// <summary>
		/// Steps of Update. CONFIRM_WAIT and DECK_SELECT_OUT have no case, so Update idles there
		/// until a UI callback moves m_State on.
		/// </summary>
		enum STATE
		{
			NONE,
			FADE,
			CONFIRM,
			CONFIRM_WAIT,
			IN,
			THIS_DROP,
			HAND_DROP,
			DECK_SELECT_IN,
			DECK_SELECT,
			DECK_SELECT_OUT,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			DECK_MOVE,
			CONNECT_MOVE,
			CONNECT_WAITING,
			CLOSE,
			EXEC,
		}

		private const int SELECT_NUM = 1;	// 選択数
		/// <summary>
		/// ID handed to AddTargetID for the deck selection list.
		/// </summary>
		private const string TARGET_SYS_ID = "312";

		private STATE m_State;
		private StateInfo m_StateInfo;
		private int m_ExecTurn;     // スキルを実行したターン
		private int m_SelectNum;    // 選択した数
		private int m_DropNum;      // バトル場にドロップさせるカードの数
		/// <summary>
		/// Index of the next battle-field drop. It addresses both m_DropIndex and the log slot
		/// SELECT_DROP_INDEX + n, and is reset to 0 before each BATTLE_DROP_CHECK run.
		/// </summary>
		private int m_DropCnt;

		/// <summary>
		/// Drives the drop of this skill's own card from the character area during IN and
		/// THIS_DROP.
		/// </summary>
		private BattleToDrop m_ThisToDrop = new BattleToDrop();
		private HandToDrop m_HandToDrop = new HandToDrop();

		private Card[] m_SelectCard = new Card[SELECT_NUM];     // カード実体
		/// <summary>
		/// Per selected card, set once its arrival effect and sound have played in EXEC, so they
		/// fire a single time.
		/// </summary>
		private bool[] m_MoveEnd = new bool[SELECT_NUM];
		/// <summary>
		/// Drop indices read from a received log. With SELECT_NUM of 1, only one is kept.
		/// </summary>
		private int[] m_DropIndex = new int[SELECT_NUM];

		/// <summary>
		/// Separate flow for dropping battle-field cards when the placed deck card would exceed the
		/// character limit.
		/// </summary>
		private BattleToDrop m_BattleToDrop = new BattleToDrop();


		/// <summary>
		/// Slots in PlayLogInfo.Param that carry this skill's choices to the other side. Deck and
		/// drop indices extend from their base slot by pick or drop count, so slot 6 holds the
		/// first deck pick and slot 8 the first dropped card.
		/// </summary>
		public enum SKILL_PARAM_0311
		{
			SELECT_CONFIRM = 3,
			SELECT_HAND_INDEX = 4,
			SELECT_DECK_NUM = 5,
			SELECT_DECK_INDEX = 6,
			SELECT_DROP_NUM = 7,    // バトル場にドロップさせる数
			SELECT_DROP_INDEX = 8,  // ドロップしたインデックス
		}

		/// <summary>
		/// Value stored in the SELECT_CONFIRM slot: NO (0) for the red button, YES (1) for the blue
		/// one.
		/// </summary>
		private enum SELECT_TYPE : int
		{
			NO,
			YES,
		}

		public Break()
		{
		}

		public static new SkillBase Create()
		{
			return new Break();
		}

		// スキル種別を返す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BREAK;
		}

		// 演出処理が必要なスキル状態
		public override bool IsPlayEffect()
		{
			return m_State == STATE.FADE ||
			       m_State == STATE.CONNECT_WAITING;
		}

		// エフェクトを再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0), 0.0f);
		}

		// スキルを実行できるかどうかのチェック
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Accepted only from NONE, so a running skill is not started again. It also requires
			// an attack-break moment, at least one hand card, and a hero whose Color equals "4".
			if(m_State == STATE.NONE)
			{
				if(!IsAttackBreakSkill(state_info, current_player, target_player, null)) return false;
				if(current_player.HandCard.Count <= 0) return false;
				if(current_player.HeroCard.Color != "4") return false;

				// Kept for Start and Update, which decide from it whether this side acts or
				// replays.
				m_StateInfo   = state_info;
				m_ExecTurn = state_info.Turn;

				return true;
			}

			return false;
		}

		// スキル実行開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Clears per-run state. The acting player then goes to the confirm dialog, and the
			// other side waits for the log.
			if(m_State == STATE.NONE)
			{
				for(int i=0;i<SELECT_NUM;i++)
				{
					m_MoveEnd[i] = false;
				}
				m_SelectNum = 0;

				m_State = m_StateInfo.IsPlayPlayer() ? STATE.FADE : STATE.CONNECT_WAITING;

				return true;
			}

			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool bell_ret = false;

			switch(m_State)
			{
				case STATE.FADE:
				{
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					// A fresh log is built here. The red callback sends it at once, while the YES
					// path fills more slots and sends it in DECK_MOVE.
					PlayLogInfo = new PlayLogInfo(m_StateInfo);
					PlayLogInfo.LogType = global::Battle.PlayLogInfo.TYPE.SKILL;
					m_State = STATE.CONFIRM;
				}
				break;

				case STATE.CONFIRM:
				{
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
					// Runs the chess clock while the player decides; both buttons stop it.
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					// Declining logs NO and ends through CLOSE without moving any cards.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => 
					{
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.CLOSE;
					});

					// Accepting records YES but does not send the log yet, since the picks are
					// still unknown.
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => 
					{
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
						m_State = STATE.IN;
					});
					
					m_State = STATE.CONFIRM_WAIT;
				}
				break;
				
				case STATE.IN:
				{
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					// Starts dropping this card itself, located by its position in the character
					// list.
					m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, true);
					m_State = STATE.THIS_DROP;
				}
				break;

				case STATE.THIS_DROP:
				{
					// Once this card is gone, the hand drop starts. The acting side chooses
					// interactively (true), and the receiving side replays the logged hand index
					// (false).
					if(m_ThisToDrop.UpdateFlow(Info, current_player) == true)
					{
						if(m_StateInfo.IsPlayPlayer())
						{
							m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
							m_HandToDrop.StartFlow(true);
						}
						else
						{
							m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_HAND_INDEX];
							m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
							m_HandToDrop.StartFlow(false);
						}
						m_State = STATE.HAND_DROP;
					}
				}
				break;

				case STATE.HAND_DROP:
				{
					// The acting side records the chosen hand index and moves on to deck
					// selection. The receiving side skips straight to rebuilding the picks from
					// the log.
					if(m_HandToDrop.UpdateFlow(Info, current_player) == true)
					{
						Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
						if(m_StateInfo.IsPlayPlayer())
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
							m_State = STATE.DECK_SELECT_IN;
						}
						else
						{
							m_State = STATE.CONNECT_MOVE;
						}
					}
				}
				break;

				case STATE.DECK_SELECT_IN:
				{
					// Waits for the FadeOut started in HAND_DROP to finish before opening the
					// selection list.
					if(Field.Instance.m_FieldUI.IsFadeActive() == true) break;

					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					
					Field.Instance.m_SelectCardListFlow.TypeClear();
					// Allows 0 to SELECT_NUM deck cards matching TARGET_SYS_ID, so the player may
					// pick none.
					Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.NUM_MIN_MAX);
					Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_ID);
					Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
					Field.Instance.m_SelectCardListFlow.MinNum = 0;
					Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
					Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK);

					m_State = STATE.DECK_SELECT;
				}
				break;

				case STATE.DECK_SELECT:
				{
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Update returns true once the player decides. The rest runs in the Out
					// callback after the list closes, and DECK_SELECT_OUT is the idle state until
					// then.
					if(Field.Instance.m_SelectCardListFlow.Update() == true)
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_SelectCardListFlow.Out(() => 
						{
							// Defaults are written first, so a pick of zero still leaves a
							// complete log with no deck index and no drop.
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_INDEX] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_INDEX] = -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_NUM] = m_SelectNum;
							for(int index = 0; index < m_SelectNum; ++index)
							{
								m_SelectCard[index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
								PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_INDEX + index] = m_SelectCard[index].Info.PosIndex;
							}

							// Number of battle cards to drop so the field stays within the limit.
							// For example, with a limit of 5 and 5 cards already placed, 1 + 5 − 5
							// = 1.
							if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
							}

							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						});
						m_State = STATE.DECK_SELECT_OUT;
					}
				}
				break;

				case STATE.CONNECT_MOVE:
				{
					// Rebuilds the acting side's picks from the log. A count outside 0..SELECT_NUM
					// becomes 0.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_NUM];
					if(m_SelectNum < 0 || m_SelectNum > SELECT_NUM)
					{
						m_SelectNum = 0;
					}
					List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for(int i=0; i<m_SelectNum; i++)
					{
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DECK_INDEX + i];
						// An out-of-range deck index cuts the selection short at i, so only the
						// cards read so far are moved.
						if(num < 0 || num >= deck.Count)
						{
							m_SelectNum = i;
							break;
						}
						m_SelectCard[i] = deck[num].Card;
					}
					int dropNum = PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_NUM];
					// Copies at most m_DropIndex.Length logged drop indices; a dropNum of 0 copies
					// none.
					for(int i=0; i<dropNum && i<m_DropIndex.Length; i++)
					{
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_INDEX + i];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

				case STATE.BATTLE_DROP_CHECK:
				{
					// Re-evaluated after every BATTLE_DROP. While the picks plus the current
					// characters exceed the limit, one more battle card is dropped.
					if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
					{
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						// The acting side chooses the card to drop, and the receiving side uses
						// the logged index for this drop count.
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange);
						}
						else
						{
							m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange);
						}
						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
				}
				break;

				case STATE.BATTLE_DROP:
				{
					if(m_BattleToDrop.UpdateFlow(Info, current_player) == true)
					{
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// Records which battle card was dropped in the slot after
							// SELECT_DROP_INDEX that matches this drop.
							PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
						}
						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
				}
				break;

				case STATE.DECK_MOVE:
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// The acting side's log is sent only now, after every choice has been written
					// into it.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					for(int i=0;i<m_SelectNum;i++)
					{
						m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						// New cards are appended after the existing characters, and PosNum is the
						// total once all picks land. For example, 3 characters and 1 pick give
						// PosIndex 3 and PosNum 4.
						m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
						// Staggers the moves by half a second per card.
						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);
						current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
					}

					// CheckDeckOut runs only when a card actually left the deck.
					if(m_SelectNum > 0)
					{
						phase.CheckDeckOut(current_player, target_player);
					}

					// After shuffling, every remaining deck card gets a fresh PosIndex from 0 to
					// Count-1, the new PosNum and the MOVE flag.
					current_player.Deck.Shuffle();
					List<CardInfo> list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for(int i=0; i<list.Count; i++)
					{
						list[i].PosIndex = i;
						list[i].PosNum   = list.Count;
						list[i].SetState(CardInfo.STATE.MOVE, true);
						list[i].SetState(CardInfo.STATE.CONTROL, false);
					}
					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

					m_State = STATE.EXEC;
				}
				break;

				case STATE.CONNECT_WAITING:
				{
					if (Setting.Instance.m_IsPvp == false)
					{
						//puppet側はpuppet側開始時にログ追加しているので、先行ログ追加する必要がない
						PlayLogInfo playlog = new PlayLogInfo(m_StateInfo.Clone());
						playlog.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						playlog.LogType  = global::Battle.PlayLogInfo.TYPE.SKILL;
						playlog.Param[(int)SKILL_PARAM_0311.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(playlog);
					}

					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Polls for the acting side's log. A SKILL entry decides between replaying
					// (YES goes to IN) and finishing (EXEC). Any other log type goes to
					// phase.CommonPlayLogSetting while waiting continues.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(log != null)
					{
						ChessClock.Instance.StopTime();
						if(log.LogType == global::Battle.PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;

							if(PlayLogInfo.Param[(int)SKILL_PARAM_0311.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
							{
								m_State = STATE.IN;
							}
							else
							{
								m_State = STATE.EXEC;
							}
						}
						else
						{
							phase.CommonPlayLogSetting(log);
						}
					}
				}
				break;

				case STATE.CLOSE:
				{
					// Tidies the UI after a NO answer; no cards are moved.
					Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.EXEC;
				}
				break;

				case STATE.EXEC:
				{
					// Waits until every selected card has stopped moving, giving each its aura
					// effect and sound once on arrival. With no picks, the skill ends at once.
					bool move = false;
					for(int i=0; i<m_SelectNum; i++)
					{
						if(m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) == true)
						{
							move = true;
						}
						else
						{
							if(m_MoveEnd[i] == false)
							{
								EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot(), 0.0f);
								DSM.Play("SE", "18_cardset");
								m_MoveEnd[i] = true;
							}
						}
					}

					if(move == false)
					{
						// Returning to NONE lets IsExecute accept the skill again, and returning
						// true tells the caller the skill is finished.
						m_State = STATE.NONE;
						bell_ret = true;
					}
				}
				break;
			}

			return bell_ret;
		}

		public override void Reset()
		{
			// Abandons a run at any step by returning to NONE.
			m_State = STATE.NONE;
		}
	}
}
