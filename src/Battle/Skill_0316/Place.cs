/*
 * Places a card from the drop pile into the character area as a per-frame state machine. IsExecute
 * arms the skill, Start chooses the acting or receiving branch, and each Update advances m_State
 * until it returns true. The acting player confirms, drops one hand card, then picks up to
 * SELECT_NUM qualifying drop-pile cards, dropping battle cards first if the field would exceed
 * Defines.CHARA_PLACE_MAX. Choices go into PlayLogInfo.Param so the other side replays them
 * through CONNECT_WAITING and CONNECT_MOVE. Placed cards get SkillReset on arrival.
 */
using LitJson;



namespace Battle.Skill_0316
{
	public class Place : DefaultPlace
	{

		/// <summary>
		/// Steps of Update. NONE, PLACE_EXEC, CONFIRM_WAIT and DECK_SELECT_OUT have no case, so
		/// Update does nothing there until Start, a callback or AlreadyDone changes m_State.
		/// </summary>
		enum STATE
		{
			NONE,
			PLACE,
			PLACE_EXEC,
			FADE,
			CONFIRM,
			CONFIRM_WAIT,
			HAND_DROP_IN,
			HAND_DROP,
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

		/// <summary>
		/// Slots in PlayLogInfo.Param shared with the receiving side. The deck slots here hold
		/// drop-pile positions of the chosen cards, and drop slots extend from base 8 by drop
		/// count.
		/// </summary>
		public enum SKILL_PARAM_0316
		{
			SELECT_CONFIRM = 3,
			SELECT_HAND_INDEX = 4,
			SELECT_DECK_NUM = 5,
			SELECT_DECK_INDEX = 6,
			SELECT_DROP_NUM = 7,    // バトル場にドロップさせる数
			SELECT_DROP_INDEX = 8,  // ドロップしたインデックス
		}

		private const int SELECT_NUM = 1;	// 選択数

		private STATE m_State;
		/// <summary>
		/// Set in Start and read by IsSkillExecute.
		/// </summary>
		private Player m_CurrentPlayer;
		private StateInfo m_StateInfo;
		private int m_SelectNum;    // 選択した数
		private int m_DropNum;      // バトル場にドロップさせるカードの数
		/// <summary>
		/// Index of the next battle-field drop, used for both m_DropIndex and the SELECT_DROP_INDEX
		/// + n log slot.
		/// </summary>
		private int m_DropCnt;

		private Card[] m_SelectCard = new Card[SELECT_NUM];     // カード実体
		/// <summary>
		/// Per selected card, set once its arrival effect and sound have played, so they fire a
		/// single time.
		/// </summary>
		private bool[] m_MoveEnd = new bool[SELECT_NUM];
		/// <summary>
		/// Drop indices read from a received log, limited to SELECT_NUM entries.
		/// </summary>
		private int[] m_DropIndex = new int[SELECT_NUM];

		private HandToDrop m_HandToDrop = new HandToDrop();
		private BattleToDrop m_BattleToDrop = new BattleToDrop();

		private enum SELECT_TYPE : int
		{
			NO,
			YES,
		}

		public Place()
		{
		}

		public static new SkillBase Create()
		{
			return new Place();
		}
		
		/// <summary>
		/// Needs a place moment, a non-empty hand, and a hero whose CharaID passes
		/// CardTable.IsContainChar with the fixed name string. m_CurrentPlayer comes from the last
		/// Start call.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			return IsPlaceSkill(StateInfo) &&
					(m_CurrentPlayer.HandCard.Count > 0) &&
				CardTable.IsContainChar( m_CurrentPlayer.HeroCard.CharaID, "ギニュー" );
		}
		// 演出処理が必要なスキル状態
		protected override bool IsPlayEffectState()
		{
			// Every state of this skill counts as needing the effect.
			return true;
		}

		// スキルを実行できるかどうかのチェック
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// The first call from NONE arms the skill by moving to PLACE_EXEC. Further calls while
			// armed keep returning true until Start runs.
			if(m_State == STATE.NONE)
			{
				if(!IsPlaceSkill(state_info)) return false;

				m_State = STATE.PLACE_EXEC;
				m_StateInfo   = state_info;
				return true;
			}
			else if(m_State == STATE.PLACE_EXEC)
			{
				return true;
			}

			return false;
		}

		// スキル実行開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Stored before the state test, so IsSkillExecute sees this player even when Start
			// declines.
			m_CurrentPlayer = current_player;

			if(m_State == STATE.PLACE_EXEC)
			{
				for(int i=0;i<SELECT_NUM;i++)
				{
					m_MoveEnd[i] = false;
				}
				m_SelectNum = 0;
				// The acting player goes to the confirm dialog, and the other side waits for the
				// log.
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
					// A fresh log is built here. The red callback sends it at once, and the YES
					// path completes it and sends it in DECK_MOVE.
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
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					// Declining logs NO and ends through CLOSE without moving any cards.
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => 
					{
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.CLOSE;
					});

					// Accepting starts the interactive hand drop immediately; HAND_DROP_IN then
					// hides the buttons.
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => 
					{
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow(true);
						m_State = STATE.HAND_DROP_IN;
					});
					
					m_State = STATE.CONFIRM_WAIT;
				}
				break;
				
				case STATE.HAND_DROP_IN:
				{
					// Shared by both sides. The receiving side enters here from CONNECT_WAITING
					// with the hand drop already started from the log.
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					m_State = STATE.HAND_DROP;
				}
				break;

				case STATE.HAND_DROP:
				{
					if(m_HandToDrop.UpdateFlow(Info, current_player) == true)
					{
						// Only the acting side writes the hand index, since the receiving side
						// read it from the log.
						if(m_StateInfo.IsPlayPlayer())
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						}
						Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
						if(m_StateInfo.IsPlayPlayer())
						{
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
							// Counts drop-pile cards of cost 3 or less that have no skill and a
							// matching feature, capped at SELECT_NUM. Two such cards give
							// min(1,1)=1 and then min(2,1)=1; none give 0, so nothing is required.
							int levelBorder = 3;
							int needNum = 0;
							foreach(CardInfo card in current_player.DropCard)
							{
								if(card.Cost <= levelBorder && IsNonSkill(card) && CardTable.IsFeatureGinyu(card.FeatureID))
								{
									needNum = System.Math.Min(needNum + 1, SELECT_NUM);
								}
							}
							Field.Instance.m_SelectCardListFlow.TypeClear();
							// The list asks for NeedNum picks from the drop pile, filtered by
							// feature, no skill and a level up to levelBorder.
							Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.NUM_NEED);
							Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_FEATURE);
							Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_IS_NOSKILL);
							Field.Instance.m_SelectCardListFlow.SetSelectType(global::Battle.SelectCardList.TYPE.TARGET_LEVEL);
							Field.Instance.m_SelectCardListFlow.NeedNum = needNum;
							Field.Instance.m_SelectCardListFlow.TargetLevelBorder = levelBorder;
							Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("ギニュー特戦隊");
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
							Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP);

							m_State = STATE.DECK_SELECT;
						}
						else
						{
							m_State = STATE.CONNECT_MOVE;
						}
					}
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
						playlog.Param[(int)SKILL_PARAM_0316.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(playlog);
					}

					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Polls for the acting side's log, and non-SKILL entries go to
					// phase.CommonPlayLogSetting while waiting continues.
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(log != null)
					{
						ChessClock.Instance.StopTime();
						if(log.LogType == global::Battle.PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = log;

							if(PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
							{
								// A YES replays the hand drop with the logged hand index before
								// rejoining the shared HAND_DROP path.
								m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_HAND_INDEX];
								m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
								m_HandToDrop.StartFlow(false);
								m_State = STATE.HAND_DROP_IN;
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
					Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_State = STATE.EXEC;
				}
				break;

				case STATE.DECK_SELECT:
				{
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}
					// Update returns true once the player decides. The log is filled in the Out
					// callback after the list closes.
					if(Field.Instance.m_SelectCardListFlow.Update() == true)
					{
						ChessClock.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_SelectCardListFlow.Out(() => 
						{
							// Defaults are written first, so a pick of zero still leaves a
							// complete log with no index and no drop.
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_INDEX] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_INDEX] = -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_NUM] = m_SelectNum;
							for(int index = 0; index < m_SelectNum; ++index)
							{
								m_SelectCard[ index ] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
								PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_INDEX + index] = m_SelectCard[index].Info.PosIndex;
							}

							// Drop count needed to stay within the limit. For example, a limit of
							// 5 with 5 cards placed gives 1 + 5 − 5 = 1.
							if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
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
					// Rebuilds the picks from the log against the drop pile. A count outside
					// 0..SELECT_NUM becomes 0.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_NUM];
					if(m_SelectNum < 0 || m_SelectNum > SELECT_NUM)
					{
						m_SelectNum = 0;
					}
					
					for(int i=0; i<m_SelectNum; i++)
					{
						int num = PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DECK_INDEX + i];
						// An out-of-range index cuts the selection short at i, so only the cards
						// read so far are placed.
						if(num < 0 || num >= current_player.DropCard.Count)
						{
							m_SelectNum = i;
							break;
						}
						m_SelectCard[i] = current_player.DropCard[num].Card;
					}
					int dropNum = PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_NUM];
					for(int i=0; i<dropNum && i<m_DropIndex.Length; i++)
					{
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_INDEX + i];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

				case STATE.BATTLE_DROP_CHECK:
				{
					// Re-evaluated after every BATTLE_DROP, dropping one more battle card while
					// the picks plus the characters exceed the limit.
					if(m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
					{
						m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						// The acting side picks the card to drop, and the other side replays the
						// logged index for this drop count.
						if(m_StateInfo.IsPlayPlayer())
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
						if(m_StateInfo.IsPlayPlayer())
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0316.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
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
					if(m_StateInfo.IsPlayPlayer())
					{
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					for(int i=0;i<m_SelectNum;i++)
					{
						m_SelectCard[i].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
						m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
						// Appended after the existing characters, with PosNum as the final total.
						// For example, 3 characters and 1 pick give PosIndex 3 and PosNum 4.
						m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
						m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
						// Clears the placed card's skill state as it enters the field.
						m_SelectCard[i].Info.SkillReset();
						float delay = i * 0.5f;
						m_SelectCard[i].SetDelay(delay);
						current_player.AppendList(current_player.CharacterCard, m_SelectCard[i].Info);
					}

					// TrimList runs on the drop pile after the picks were moved out, and the
					// field's drop count is refreshed from the result.
					current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);

					m_State = STATE.EXEC;
				}
				break;

				case STATE.EXEC:
				{
					// Waits until every selected card has stopped moving, playing its aura effect
					// and sound once on arrival. With no picks, it finishes at once.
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
						// Signals completion but leaves m_State at EXEC, so later Update calls
						// return true again until Stop or Reset.
						bell_ret = true;
					}
				}
				break;
			}

			return bell_ret;
		}

		public override void Stop()
		{
			// Returns to NONE so IsExecute can arm the skill again.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			// Skips straight to the final wait, using whatever m_SelectNum and m_SelectCard
			// currently hold.
			m_State = STATE.EXEC;
		}
	}
}
