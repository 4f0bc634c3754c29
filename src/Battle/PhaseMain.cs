/*
 * Runs the main phase of a turn as a state machine that advances one step per Update call, from
 * Init through to END, after which End returns m_NextPhase. The phase returns END by default and
 * BATTLE once an attack is chosen. In SELECT, touch input drives hand-card placement, upgrades,
 * drop-pile viewing and attack targeting. In WAITING, PlayLog entries are replayed into the same
 * flows; in solo play the thinking routine queues them. Long actions are delegated to the shared
 * SkillFlow, EnergyPayFlow and the extra, upgrade, union and counter flows, which are polled until
 * they report an end. m_NextState holds where to resume after a wait or skill state, so every
 * branch entering MAIN_SKILL or HAND_MOVE_WAIT sets it first.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
	/// <summary>
	/// Player, card list, UI and StateInfo fields such as m_CurrentPlayer, m_TargetPlayer,
	/// m_CardList, m_FieldUI and m_StateInfo come from PhaseBase, as do the shared helpers called
	/// here.
	/// </summary>
	public class PhaseMain : PhaseBase
	{
		/// <summary>
		/// GetPhaseState exposes these values as ints. CHARA_PLACE_ERROR_WAIT has no case in
		/// Update, so the machine idles there until the error dialog callback sets SELECT.
		/// </summary>
		public enum STATE
		{
			MAIN_SKILL,
			MAIN_SKILL_END,
			WAITING,
			SELECT,
			SELECT_WAIT,
			EXTRA_MOVE,
			EXTRA_ENERGY_DROP,
			EXTRA_SKILL_FLOW,
			EXTRA_SKILL_END,
			UPGRADE_SKILL_FLOW,
			UPGRADE_SKILL_FLOW_WAIT,
			UNION_SKILL_FLOW,
			SKILL_PLACE_CHECK,
			SKILL_COUNTER_PLACE_SKILL_START,
			SKILL_COUNTER_PLACE_SKILL,
			COUNTER_PLACE_SKILL_START,
			COUNTER_PLACE_SKILL,
			CHARA_SET,
			CHARA_PLACE_ERROR,
			CHARA_PLACE_ERROR_WAIT,
			ENERGY_DROP,
			PLACE_SKILL,
			HAND_MOVE_WAIT,
			ENERGY_MOVE_WAIT,
			MOVE_WAIT,
			PHASE_END_LOG,
			TUTORIAL_SET,
			END,
		}

		enum DROP_PARAM
		{
			//PARAM1
			CHARA_INDEX = 0,
		}

		/// <summary>
		/// m_NextState is the resume target read by MAIN_SKILL_END, TUTORIAL_SET, HAND_MOVE_WAIT
		/// and ENERGY_MOVE_WAIT. The upgrade and union cases also read it to tell a replayed action
		/// (WAITING) from a touched one (SELECT).
		/// </summary>
		private STATE m_State;
		private STATE m_NextState;

		/// <summary>
		/// This is the card being played or chosen as attacker. It is set on a touch of an own hero
		/// or character and on a hand drop, read by CHARA_SET, the extra states and EnergyDrop, and
		/// cleared after ENERGY_DROP and in End.
		/// </summary>
		private CardInfo m_SelectCardInfo = null;
		/// <summary>
		/// This is non-null only from a touch Began on an own hero or character until the touch
		/// ends; Moved uses it to drag the target arrow.
		/// </summary>
		private CardInfo m_MoveCardInfo = null;
		/// <summary>
		/// Holds the value returned by the last EnergyPayFlow.Init call.
		/// </summary>
		private int m_NeedEnergyNum;

		private Card m_DropCard = null;

		/// <summary>
		/// m_SelectCard is the attacking card's view. Its Info is checked for TU_NON_ATTACK and
		/// copied into CandidateAttackCard when a target is accepted.
		/// </summary>
		private Card m_SelectCard = null;
		/// <summary>
		/// m_TouchStartPos is the world position of the touched card and anchors the arrow.
		/// m_TouchLastPos is a screen position with a fixed depth, used for ScreenToWorldPoint and
		/// the battle-area drop checks.
		/// </summary>
		private Vector3 m_TouchStartPos = new Vector3();
		private Vector3 m_TouchLastPos = new Vector3();

		private SkillFlow m_SkillFlow = null;
		private EnergyPayFlow m_EnergyPayFlow = null;
		private ExtraSkillUseFlow m_ExtraSkillFlow = null;
		private UpgradeCheckFlow m_UpgradeSkillFlow = null;
		private UnionCheckFlow m_UnionSkillFlow = null;
		/// <summary>
		/// A step max of 0 means no scripted tutorial steps are set up yet. With both counters at
		/// 0, the check step &gt;= max passes, so the Next button works normally.
		/// </summary>
		private int m_TutorialStep;
		private int m_TutorialStepMax;

		private CounterSkillFlow m_CounterSkillFlow = null;

		/// <summary>
		/// Each flow object is created once per instance and reused by every Init/Update cycle.
		/// Their Init or Start calls reset them per action.
		/// </summary>
		public PhaseMain()
		{
			m_EnergyPayFlow = new EnergyPayFlow();
			m_SkillFlow = new SkillFlow();
			m_ExtraSkillFlow = new ExtraSkillUseFlow();
			m_UpgradeSkillFlow = new UpgradeCheckFlow();
			m_CounterSkillFlow = new CounterSkillFlow();
			m_UnionSkillFlow = new UnionCheckFlow();
		}

		public override int GetPhaseState()
		{
			return (int)m_State;
		}

		//-------------------------------------------------------------------------------

		public override bool Init(bool is_play_player)
		{
			// The base is initialised from m_StateInfo.IsPlayPlayer(); the is_play_player argument
			// is used only for the Next button below.
			base.Init(m_StateInfo.IsPlayPlayer());

			// The clock switches to the current player but stays paused. SELECT and WAITING
			// restart it when they find it stopped.
			SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
			SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

			m_SelectCard = null;
			m_SelectCardInfo = null;

			// The operating player picks actions by touch; any other player's actions arrive as
			// log entries in WAITING.
			m_State = m_CurrentPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.WAITING;

			// Pending automatic skills run before any input. m_NextState keeps the chosen SELECT
			// or WAITING so MAIN_SKILL_END can resume it.
			if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
			{
				m_SkillFlow.AutoStart();
				m_NextState = m_State;
				m_State = STATE.MAIN_SKILL;
			}

			// Next is enabled only when going straight to SELECT for the playing player. If a
			// skill runs first, MAIN_SKILL_END enables it on return.
			if (is_play_player == true && m_State == STATE.SELECT)
			{
				m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
			}
			else
			{
				m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
			}

            // END is the default; a committed attack, touched or replayed, switches this to
            // BATTLE.
            m_NextPhase = StateInfo.PHASE.END;

			return true;
		}

		//-------------------------------------------------------------------------------

		private PlayLogInfo CharacterSetEnd()
		{
			// The WAITING case treats a MAIN_END entry as the end of the phase, so this entry ends
			// the phase on the receiving side.
			return new PlayLogInfo(m_StateInfo)
			{
				LogType = PlayLogInfo.TYPE.MAIN_END,
			};
		}

		//-------------------------------------------------------------------------------

		public override bool Update(bool next = false)
		{
			bool ret = false;

			switch (m_State)
			{
				//-------------------------------------------------------------------------------
				case STATE.TUTORIAL_SET:
					// Applies the current scripted tutorial step, then resumes the state saved by
					// MAIN_SKILL_END.
					Field.Instance.m_ThinkingRoutineManager.SetUpMainStep(m_CurrentPlayer, m_TutorialStep);
					m_State = m_NextState;
					break;

				//-------------------------------------------------------------------------------
				case STATE.MAIN_SKILL:
					// SkillFlow is polled every frame; once it reports done it is ended and
					// MAIN_SKILL_END picks the resume state.
					if (m_SkillFlow.Update(this) == true)
					{
						m_IsOutsideFlow = false;
						m_SkillFlow.End();
						m_State = STATE.MAIN_SKILL_END;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.MAIN_SKILL_END:
					// On return to SELECT, hint frames and the Next button are restored because
					// starting a skill had hidden them.
					m_State = m_NextState;
					if (m_State == STATE.SELECT)
					{
						UpdateHintFrame(m_CurrentPlayer, true);
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
					}
					if (Setting.Instance.m_IsTutorial && Setting.Instance.m_IsTutorialFreeBattle == false)
					{
						// SetUpMain runs once per phase, while the max is still 0. Afterwards the
						// step can advance by at most one each time a skill finishes.
						if (m_TutorialStepMax == 0)
						{
							m_TutorialStep = 0;
							m_TutorialStepMax = Field.Instance.m_ThinkingRoutineManager.SetUpMain(m_CurrentPlayer);
						}

						if (Field.Instance.m_ThinkingRoutineManager.IsCompleteMainStep(m_CurrentPlayer, m_TutorialStep) == true)
						{
							m_TutorialStep++;
						}

						// For example, with max 3 and step 1 the button is INVALID; once step
						// reaches 3 it becomes NEXT.
						if (m_TutorialStepMax > 0)
						{
							if (m_TutorialStep >= m_TutorialStepMax)
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
							}
							else
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
							}
						}
						// This detours through TUTORIAL_SET so the new step is applied before
						// input resumes in the saved state.
						if (m_TutorialStepMax > 0)
						{
							m_NextState = m_State;
							m_State = STATE.TUTORIAL_SET;
						}
					}
					// Clearing the flag makes SELECT show its prompt text again.
					m_TelopText = false;
					break;

				//-------------------------------------------------------------------------------
				case STATE.WAITING:

					// While a tutorial dialog is open, no logs are consumed.
					if (IsTutorialDialog(m_TutorialStep) == true)
					{
						break;
					}

					//思考ルーチン(ソロのみ)
					if (Setting.Instance.m_IsPvp == false)
					{
						// The thinking routine's decision is queued as a log, so its moves and
						// received moves go through the same replay path below.
						PlayLogInfo tlog = Field.Instance.m_ThinkingRoutineManager.ThinkingMain(m_CurrentPlayer, m_SkillFlow);
						if (tlog != null)
						{
							//ログ追加
							PlayLog.Instance.AddLog(tlog);
						}
					}

					{
						if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
						{
							SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
						}

						//プレイログ処理
						PlayLogInfo log = PlayLog.Instance.GetLog();
						// One log entry is consumed per call. The clock is paused while the
						// replayed action plays out.
						if (log != null)
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							//カードのアニメーションが止まっている場合があるので、 ログで操作したカードは強制的に表示
							for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++)
							{
								// Only the current player's character and hand cards are unhidden
								// here.
								if (m_CurrentPlayer.CharacterCard[i].IsState(CardInfo.STATE.HIDE) == true)
								{
									Debug.Log("Chara EnemyHide:" + i);
									m_CurrentPlayer.CharacterCard[i].SetState(CardInfo.STATE.HIDE, false);
								}
							}

							for (int i = 0; i < m_CurrentPlayer.HandCard.Count; i++)
							{
								if (m_CurrentPlayer.HandCard[i].IsState(CardInfo.STATE.HIDE) == true)
								{
									Debug.Log("Hand EnemyHide:" + i);
									m_CurrentPlayer.HandCard[i].SetState(CardInfo.STATE.HIDE, false);
								}
							}

							switch (log.LogType)
							{
								//手札カード操作
								case PlayLogInfo.TYPE.MAIN_SELECT:
									{
										// Param[1] is the hand index. The view Card is found by
										// UID in m_CardList and stays null if none matches. The
										// log is passed so the payment follows the recorded
										// choice.
										int hand_index = log.Param[1];

										m_SelectCardInfo = m_CurrentPlayer.HandCard[hand_index];

										Card card = null;
										for (int i = 0; i < m_CardList.Count; i++)
										{
											CardInfo cardinfo = m_CardList[i].GetCardInfo();
											if (cardinfo.UID == m_CurrentPlayer.HandCard[hand_index].UID)
											{
												card = m_CardList[i];
												break;
											}
										}

										m_NeedEnergyNum = m_EnergyPayFlow.Init(this, m_CurrentPlayer, m_CurrentPlayerType, m_CurrentPlayer.HandCard[hand_index], card, false, log);

										// Type "3" cards go through EXTRA_ENERGY_DROP. Others wait
										// for the hand animation, and then CHARA_SET completes the
										// payment and places the card.
										if (m_SelectCardInfo.Type == "3")
										{
											m_State = STATE.EXTRA_ENERGY_DROP;
										}
										else
										{
											m_State = STATE.HAND_MOVE_WAIT;
											m_NextState = STATE.CHARA_SET;
										}
									}
									break;

								//対象ｶｰﾄﾞを操作
								case PlayLogInfo.TYPE.ACTIVATED_SKILL:
									{
										// Param[0] is the source position, Param[1] the character
										// index and Param[2] the second argument of
										// SkillFlow.Start. Any other position starts nothing, but
										// the state still moves to MAIN_SKILL.
										if ((CardInfo.POSITION)log.Param[0] == CardInfo.POSITION.HERO)
										{
											m_SkillFlow.Start(m_CurrentPlayer.HeroCard.Card, log.Param[2], m_CurrentPlayer, log);
										}
										else if ((CardInfo.POSITION)log.Param[0] == CardInfo.POSITION.CHARACTER)
										{
											int chara_index = log.Param[1];
											m_SkillFlow.Start(m_CurrentPlayer.CharacterCard[chara_index].Card, log.Param[2], m_CurrentPlayer, log);
										}

										m_State = STATE.MAIN_SKILL;
										m_NextState = STATE.WAITING;
									}
									break;

								//進化
								case PlayLogInfo.TYPE.EVOLUTION:
									// The clock paused above is restarted before the hero's skill
									// runs; WAITING resumes afterwards.
									SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
									m_SkillFlow.EvolutionStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, log);
									m_State = STATE.MAIN_SKILL;
									m_NextState = STATE.WAITING;
									break;

								//連携
								case PlayLogInfo.TYPE.COOPERATION:
									SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
									m_SkillFlow.CooperationStart(m_CurrentPlayer.HeroCard.Card, m_CurrentPlayer, log);
									m_State = STATE.MAIN_SKILL;
									m_NextState = STATE.WAITING;
									break;

								//ランクアップ
								case PlayLogInfo.TYPE.UPGRADE:
									// Setting m_NextState to WAITING marks this upgrade as
									// replayed, so on EXEC the counter flow runs next instead of
									// SKILL_PLACE_CHECK.
									m_UpgradeSkillFlow.Init(this, m_StateInfo, m_SkillFlow, m_CurrentPlayer, log);
									m_State = STATE.UPGRADE_SKILL_FLOW;
									m_NextState = STATE.WAITING;
									break;

								//連画
								case PlayLogInfo.TYPE.UNION:
									m_UnionSkillFlow.Init(this, m_StateInfo, m_SkillFlow, m_CurrentPlayer, log);
									m_State = STATE.UNION_SKILL_FLOW;
									m_NextState = STATE.WAITING;
									break;

								//バトル
								case PlayLogInfo.TYPE.BATTLE_SELECT:
									{//バトルﾌｪｲｽﾞスキルでも使うから要注意
										// Param[0] and Param[1] give the attacker's position and
										// index for the current player. Param[2] and Param[3] give
										// the target's for m_TargetPlayer. Other positions leave
										// the card null.
										CardInfo attack_card = null;
										CardInfo target_card = null;
										switch ((CardInfo.POSITION)log.Param[0])
										{
											case CardInfo.POSITION.HERO:
												attack_card = m_CurrentPlayer.HeroCard;
												break;
											case CardInfo.POSITION.CHARACTER:
												attack_card = m_CurrentPlayer.CharacterCard[log.Param[1]];
												break;
										}

										switch ((CardInfo.POSITION)log.Param[2])
										{
											case CardInfo.POSITION.HERO:
												target_card = m_TargetPlayer.HeroCard;
												break;
											case CardInfo.POSITION.CHARACTER:
												target_card = m_TargetPlayer.CharacterCard[log.Param[3]];
												break;
										}

										if (log.Param[0] == 2)
										{
										}
										else
										{
											Card card1 = null;
											Card card2 = null;

											// One pass finds both views by UID. Because of the
											// else-if, a card matching the target UID is never
											// also taken as the attacker.
											for (int i = 0; i < m_CardList.Count; i++)
											{
												CardInfo cardinfo = m_CardList[i].GetCardInfo();
												if (cardinfo.UID == target_card.UID)
												{
													card2 = m_CardList[i];
													m_CurrentPlayer.CandidateTargetCard = target_card;
												}
												else if (cardinfo.UID == attack_card.UID)
												{
													card1 = m_CardList[i];
													m_CurrentPlayer.CandidateAttackCard = attack_card;
												}
											}

											// This mirrors the touch path: the arrow is drawn, the
											// target animation is placed just in front of the
											// target, and the attacker is marked REST and MOVE
											// before the phase ends toward BATTLE.
											Field.Instance.m_TargetArrow.SetPos(card1.transform.position, card2.transform.position);
											Field.Instance.m_TargetArrow.ArrowEnable(false);

											Field.Instance.m_TargetAnim.SetRenderEnable(true);
											Field.Instance.m_TargetAnim.transform.position = new Vector3(card2.transform.position.x, card2.transform.position.y, card2.transform.position.z - 1);
											Field.Instance.m_TargetAnim.transform.rotation = card2.transform.rotation;
											Field.Instance.m_TargetAnim.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
											Field.Instance.m_TargetAnim.Play(80, 125);

											m_CurrentPlayer.CandidateAttackCard.SetState(CardInfo.STATE.REST, true);
											m_CurrentPlayer.CandidateAttackCard.SetState(CardInfo.STATE.MOVE, true);

											m_State = STATE.END;
											m_NextPhase = StateInfo.PHASE.BATTLE;
										}
									}
									break;

								case PlayLogInfo.TYPE.MAIN_END:
									// The phase ends directly without PHASE_END_LOG, since this
									// entry is itself the end-of-phase log.
									m_State = STATE.END;
									break;

								default:
									{
										// Every other log type is handled by the shared base
										// handler.
										CommonPlayLogSetting(log);
									}
									break;
							}
						}
					}

					break;

				//-------------------------------------------------------------------------------
				case STATE.SELECT:

					if (IsTutorialDialog(m_TutorialStep) == true)
					{
						break;
					}

					// Tutorial gating of the Next button is reapplied on every frame spent in
					// SELECT.
					if (m_TutorialStepMax > 0)
					{
						if (m_TutorialStep >= m_TutorialStepMax)
						{
							m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
						}
						else
						{
							m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						}
					}

					// The prompt is shown once per stay in SELECT; the flag resets when the state
					// leaves SELECT.
					if (m_TelopText == false && m_StateInfo.IsPlayPlayer() == true)
					{
						SetTelopText(StringTable.Instance.GetText("Phase_Main_00"));
						m_FieldUI.SetTelopWindowEnable(true);
						m_TelopText = true;

						UpdateHintFrame(m_CurrentPlayer, true);
					}

					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(m_CurrentPlayerType);
					}

					if (!Field.Instance.m_HandScrollList.IsHandWait())
					{
						Field.Instance.m_HandScrollList.Start(m_CardList, m_CurrentPlayerType, true);
					}

					// Only the first touch is read.
					TouchScreen.TouchInfo ti = TouchScreen.Instance.GetTouchInfo(0);

					switch (ti.state)
					{
						case TouchScreen.TouchState.Began:
							{
								// クリックしたﾎﾞｰﾄﾞ位置のカードに紐づくCardInfoを取得
								Card card = GetTouchCard(ti.pos);
								if (card != null)
								{
									// Any touched card clears the previous selection, even an
									// opponent's. Only an own hero or character that is not
									// TU_NON_ATTACK, REST or FIELD becomes the new attack source.
									CardInfo info = card.GetCardInfo();
									m_SelectCard = null;
									m_SelectCardInfo = null;

									if (info.Position == CardInfo.POSITION.UPGRADE)
									{
										// This break leaves the touch-state switch, so
										// upgrade-stack cards also skip the IsOpenCard check
										// below.
										break;
									}
									else if (info.PlayerID == m_StateInfo.GetCurrentPlayerID())
									{

										if (info.IsState(CardInfo.STATE.TU_NON_ATTACK) == true || info.IsState(CardInfo.STATE.REST) == true || info.IsState(CardInfo.STATE.FIELD) == true)
										{
											//なにもしない
										}
										else
										{
											m_TouchStartPos = new Vector3(card.transform.position.x, card.transform.position.y, card.transform.position.z);
											m_TouchLastPos = m_TouchStartPos;

											switch (info.Position)
											{
												case CardInfo.POSITION.HERO:
												case CardInfo.POSITION.CHARACTER:
													{
														// 先攻1ターン目はSELECTできない
														if ((Setting.Instance.m_IsTutorial == false || Setting.Instance.m_IsTutorialFreeBattle) && m_StateInfo.Turn == 1 && m_StateInfo.OrderIndex == 0)
														{
															// Here the break leaves only the position switch, so
															// the IsOpenCard check still runs.
															break;
														}

														m_MoveCardInfo = info;

														m_SelectCard = card;
														m_SelectCardInfo = info;

														Field.Instance.m_TargetArrow.SetPos(m_TouchStartPos, m_TouchStartPos);
														Field.Instance.m_TargetArrow.ArrowEnable(false);

														Field.Instance.m_TargetAnim.SetRenderEnable(true);
														// Placing the animation 10 units closer in z draws
														// it over the card; frames 0 to 39 loop while the
														// source is held.
														Field.Instance.m_TargetAnim.transform.position = new Vector3(card.transform.position.x, card.transform.position.y, card.transform.position.z - 10);
														Field.Instance.m_TargetAnim.transform.rotation = card.transform.rotation;
														Field.Instance.m_TargetAnim.LoopPlay(0, 39, 0);
													}
													break;
											}
										}
									}

									if (IsOpenCard(info) == true)
									{
										SetChoice(card, false);
									}
								}
							}
							break;

						case TouchScreen.TouchState.Moved:
							// The fixed depth of 620 is the camera distance that
							// ScreenToWorldPoint uses to turn the finger position into a board
							// point.
							m_TouchLastPos = new Vector3(ti.pos.x, ti.pos.y, 620.0f);

							if (m_MoveCardInfo != null)
							{
								Vector3 dest = m_MainCamera.ScreenToWorldPoint(m_TouchLastPos);

								Field.Instance.m_TargetArrow.SetPos(m_TouchStartPos, dest, false);
								Field.Instance.m_TargetAnim.transform.position = dest;
								Field.Instance.m_TargetAnim.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);

								CardInfo info = m_MoveCardInfo;
								if (info.PlayerID != m_StateInfo.GetCurrentPlayerID())
								{
									switch (info.Position)
									{
										case CardInfo.POSITION.HERO:
										case CardInfo.POSITION.CHARACTER:
											if (Field.Instance.m_TargetAnim.GetFrame() < 39.0f)
											{
												Field.Instance.m_TargetAnim.LoopPlay(40, 79, 40);
											}
											break;
										default:
											if (Field.Instance.m_TargetAnim.GetFrame() > 40.0f)
											{
												Field.Instance.m_TargetAnim.LoopPlay(0, 39, 0);
											}
											break;
									}
								}
							}
							break;

						case TouchScreen.TouchState.None:
						case TouchScreen.TouchState.Ended:

							// This stays true unless an attack is committed; if it is still true,
							// the arrow and target animation are cleared.
							bool is_first_pass = true;

							m_MoveCardInfo = null;
							// On None the card being dragged from the hand list is used; on Ended
							// the card under the finger is used.
							Card card2 = (ti.state == TouchScreen.TouchState.None) ? Field.Instance.m_HandScrollList.GetDragCard() : GetTouchCard(ti.pos);
							if (card2 != null)
							{
								CardInfo info2 = card2.GetCardInfo();

								if (info2.PlayerID == m_StateInfo.GetCurrentPlayerID())
								{
									switch (info2.Position)
									{
										case CardInfo.POSITION.HAND:
											{
												//アップグレードチェック
												Card over_card = IsOverBattleAreaCard(m_CurrentPlayerType, m_TouchLastPos, card2);
												// A hand card with IsUpgrade dropped over an own
												// battle-area card starts the upgrade flow.
												// m_NextState SELECT makes an EXEC continue with
												// SKILL_PLACE_CHECK.
												if (over_card != null && card2.GetCardInfo().IsUpgrade == true)
												{
													m_UpgradeSkillFlow.Init(this, m_StateInfo, m_SkillFlow, m_CurrentPlayer, info2, over_card.GetCardInfo(), null);
													m_State = STATE.UPGRADE_SKILL_FLOW;
													m_NextState = STATE.SELECT;
												}
												else
												{
													// Placement needs the drop inside the own battle
													// area, a selectable card, and no TU_NON_PLACE
													// state.
													if (IsOverBattleArea(m_CurrentPlayerType, m_TouchLastPos) == true
														 && info2.IsSelectable() == true && info2.IsState(CardInfo.STATE.TU_NON_PLACE) == false)
													{
														bool is_ng = false;

														// 5枚まで配置できる【カルサ】はバトルｴﾘｱの制限を無くす
														if (m_CurrentPlayer.HeroCard.SysID == "135")
														{
															if (info2.IsBattleCard() == true)
															{
																if (m_CurrentPlayer.GetCharacterCardCount() >= 2)
																{
																	is_ng = true;
																}
															}
															else if (info2.IsState(CardInfo.STATE.FIELD) == true)
															{
																if (m_CurrentPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
																{
																	is_ng = true;
																}
															}
														}
														else
														{
															if (m_CurrentPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
															{
																if (info2.IsBattleCard() == true || info2.IsState(CardInfo.STATE.FIELD) == true)
																{
																	is_ng = true;
																}
															}
														}

														if (is_ng == true)
														{
															// The card is sent back to the hand, and on the next
															// Update CHARA_PLACE_ERROR opens the dialog.
															Field.Instance.m_HandScrollList.ReqDragReturn();
															m_State = STATE.CHARA_PLACE_ERROR;
														}
														else
														{
															// On acceptance, the hand list is closed, hints fade
															// out and payment is initialised. HAND_MOVE_WAIT
															// lets card animations finish before SELECT_WAIT
															// polls the payment.
															SetChoice(card2, false);
															Field.Instance.m_HandScrollList.End();

															m_SelectCardInfo = info2;
															{
																UpdateHintFrame(m_CurrentPlayer, false);
																m_NeedEnergyNum = m_EnergyPayFlow.Init(this, m_CurrentPlayer, m_CurrentPlayerType, info2, card2);

																DSM.Play("SE", "15_cardmove");
																m_State = STATE.HAND_MOVE_WAIT;
																m_NextState = STATE.SELECT_WAIT;
															}
														}

													}
													else
													{
														Field.Instance.m_HandScrollList.ReqDragReturn();
													}
												}
											}

											break;

										case CardInfo.POSITION.DROP:

											// The drop list opens only when no other common view
											// is active, and LIST_VIEW is recorded only if the
											// view accepted the request.
											if (m_CommonState == COMMON_STATE.NONE)
											{
												SetActiveChoice(false);
												if (Field.Instance.m_CardListView.In(this, m_CurrentPlayer, Defines.PLAYER.PLAY, CardInfo.POSITION.DROP) == true)
												{
													m_CommonState = COMMON_STATE.LIST_VIEW;
												}
											}
											break;
									}
								}
								else
								{
									switch (info2.Position)
									{
										case CardInfo.POSITION.CHARACTER:
										case CardInfo.POSITION.HERO:

											// An attack needs a source chosen at Began; releasing
											// over an opponent's hero or character tests it as a
											// target.
											if (m_SelectCardInfo != null && info2 != null)
											{
												// This is the first-turn rule again, also applied in
												// the Beginner3 tutorial stage.
												if ((Setting.Instance.m_IsTutorial == false || Setting.Instance.m_TutorialStage == TutorialApplication.TutorialStage.Beginner3 || Setting.Instance.m_IsTutorialFreeBattle) &&
													m_StateInfo.Turn == 1 && m_StateInfo.OrderIndex == 0)
												{
													break;
												}

												if (info2.IsState(CardInfo.STATE.TU_NON_TARGET) == true)
												{
													break;
												}

												if (m_SelectCard.Info.IsState(CardInfo.STATE.TU_NON_ATTACK) == true)
												{
													break;
												}

												// On a valid target the candidates are stored for
												// the battle phase, the arrow is snapped to the
												// target and the phase ends toward BATTLE.
												if (info2.IsAbleAttackTarget(m_CurrentPlayer, m_TargetPlayer, m_SelectCardInfo) == true)
												{
													is_first_pass = false;
													Field.Instance.m_TargetArrow.SetPos(m_TouchStartPos, card2.transform.position, false);
													m_CurrentPlayer.CandidateAttackCard = m_SelectCard.Info;
													m_CurrentPlayer.CandidateTargetCard = card2.Info;
													m_State = STATE.END;
													m_NextPhase = StateInfo.PHASE.BATTLE;
												}
											}
											break;

										case CardInfo.POSITION.DROP:

											if (m_CommonState == COMMON_STATE.NONE)
											{
												SetActiveChoice(false);
												if (Field.Instance.m_CardListView.In(this, m_TargetPlayer, Defines.PLAYER.ENEMY_1, CardInfo.POSITION.DROP) == true)
												{
													m_CommonState = COMMON_STATE.LIST_VIEW;
												}
											}
											break;
									}
								}
							}

							if (is_first_pass == true)
							{
								Field.Instance.m_TargetArrow.Cancel();
								Field.Instance.m_TargetAnim.SetRenderEnable(false);
							}

							// Hand selection is reset on every release, whatever the outcome.
							Field.Instance.m_HandScrollList.SelectReset();
							break;
					}

					// Next ends the phase only if nothing else changed state this frame and all
					// tutorial steps are done. Zeroing the counters makes the next main phase set
					// up the tutorial again.
					if (next == true && m_State == STATE.SELECT && m_TutorialStep >= m_TutorialStepMax)
					{
						m_TutorialStep = 0;
						m_TutorialStepMax = 0;
						m_State = STATE.PHASE_END_LOG;
					}

					// Any move away from SELECT hides the prompt and resets the flag, so it is
					// shown again on return.
					if (m_State != STATE.SELECT)
					{
						m_FieldUI.SetTelopWindowEnable(false);
						m_TelopText = false;
					}

					break;

				//-------------------------------------------------------------------------------
				case STATE.SELECT_WAIT:

					if (m_TelopText == false && m_StateInfo.IsPlayPlayer() == true)
					{
						SetTelopText(StringTable.Instance.GetText("Phase_Main_01"));
						m_TelopText = true;
					}

					// A cancel waits for the card to return to the hand and then goes back to
					// SELECT. On completion the clock pauses, and CHARA_SET polls the same flow
					// again to place the card.
					EnergyPayFlow.ENERGY_PAY ep_state = m_EnergyPayFlow.Update(next);
					if (ep_state == EnergyPayFlow.ENERGY_PAY.CANCEL)
					{
						m_State = STATE.HAND_MOVE_WAIT;
						m_NextState = STATE.SELECT;

						m_TelopText = false;
					}
					else if (ep_state == EnergyPayFlow.ENERGY_PAY.COMPLETE)
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						m_State = STATE.CHARA_SET;

						m_TelopText = false;

						// Type "3" cards are diverted to the extra path instead of being placed as
						// characters.
						if (m_SelectCardInfo.Type == "3")
						{
							m_State = STATE.EXTRA_ENERGY_DROP;
						}
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.EXTRA_ENERGY_DROP:
					ep_state = m_EnergyPayFlow.Update(next);
					if (ep_state == EnergyPayFlow.ENERGY_PAY.COMPLETE)
					{
						// The card is moved to EXTRA before EnergyDrop builds the log. Only the
						// operating player records the log, because on the other side the action
						// came from a log.
						m_SelectCardInfo.Position = CardInfo.POSITION.EXTRA;

						PlayLogInfo log = EnergyDrop(true);

						if (m_CurrentPlayer.IsOperationPlayer())
						{
							PlayLog.Instance.AddLog(log);
						}

						m_State = STATE.EXTRA_MOVE;
						m_NextState = STATE.EXTRA_MOVE;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.EXTRA_MOVE:
					// CONTROL and SELECT are cleared and MOVE is set so the card animates to its
					// new place before ExtraSkillUseFlow starts.
					m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, false);
					m_SelectCardInfo.SetState(CardInfo.STATE.SELECT, false);
					m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true);

					m_ExtraSkillFlow.Init(this, m_StateInfo, m_SkillFlow, m_CurrentPlayer, m_TargetPlayer, m_CurrentPlayerType, m_SelectCardInfo);
					m_State = STATE.EXTRA_SKILL_FLOW;
					break;

				//-------------------------------------------------------------------------------
				case STATE.EXTRA_SKILL_FLOW:

					if (m_ExtraSkillFlow.Update(next))
					{
						m_State = STATE.EXTRA_SKILL_END;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.EXTRA_SKILL_END:
					m_TelopText = false;

					// Resumes input, or replay for a non-operating player, with the same
					// Next-button gating as PLACE_SKILL.
					m_State = m_CurrentPlayer.IsOperationPlayer() ? STATE.SELECT : STATE.WAITING;

					if (m_State == STATE.SELECT)
					{
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
						if (m_TutorialStepMax > 0)
						{
							if (m_TutorialStep >= m_TutorialStepMax)
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
							}
							else
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
							}
						}
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.UPGRADE_SKILL_FLOW:
					// EXEC applies the upgrade through SkillFlow, so MAIN_SKILL runs next. A
					// replayed upgrade (WAITING) continues to the counter check; a touched one
					// (SELECT) goes to SKILL_PLACE_CHECK. NON_EXEC returns the dragged card and
					// goes to SELECT.
					UpgradeCheckFlow.FINISH_STATE us_state = m_UpgradeSkillFlow.Update(next);
					if (us_state == UpgradeCheckFlow.FINISH_STATE.EXEC)
					{
						UpgradeExecute(m_SkillFlow, m_UpgradeSkillFlow.SkillCard, m_UpgradeSkillFlow.TargetCard, m_CurrentPlayer);
						m_State = STATE.MAIN_SKILL;
						m_NextState = (m_NextState == STATE.WAITING) ? STATE.SKILL_COUNTER_PLACE_SKILL_START : STATE.SKILL_PLACE_CHECK;
					}
					else if (us_state == UpgradeCheckFlow.FINISH_STATE.NON_EXEC)
					{
						Field.Instance.m_HandScrollList.ReqDragReturn();
						m_State = STATE.SELECT;
					}

					break;

				//-------------------------------------------------------------------------------
				case STATE.UNION_SKILL_FLOW:
					// Same routing as the upgrade case, with UnionExecute applying the result.
					UnionCheckFlow.FINISH_STATE un_state = m_UnionSkillFlow.Update(next);
					if (un_state == UnionCheckFlow.FINISH_STATE.EXEC)
					{
						UnionExecute(m_SkillFlow, m_UnionSkillFlow.SkillCard, m_CurrentPlayer);
						m_State = STATE.MAIN_SKILL;
						m_NextState = (m_NextState == STATE.WAITING) ? STATE.SKILL_COUNTER_PLACE_SKILL_START : STATE.SKILL_PLACE_CHECK;
					}
					else if (un_state == UnionCheckFlow.FINISH_STATE.NON_EXEC)
					{
						Field.Instance.m_HandScrollList.ReqDragReturn();
						m_State = STATE.SELECT;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.SKILL_COUNTER_PLACE_SKILL_START:
					// Starts CounterSkillFlow with COUNTER_TYPE.APPEAR after a replayed upgrade or
					// union.
					m_CounterSkillFlow.Start(this, m_SkillFlow, m_StateInfo, DefaultCounterBase.COUNTER_TYPE.APPEAR, m_CurrentPlayer, m_TargetPlayer);
					m_State = STATE.SKILL_COUNTER_PLACE_SKILL;
					break;

				//-------------------------------------------------------------------------------
				case STATE.SKILL_COUNTER_PLACE_SKILL:
					// NONE means the counter flow is still running. Once it ends, any automatic
					// skills run before WAITING resumes.
					if (m_CounterSkillFlow.Update(next) == CounterSkillFlow.FINISH_STATE.NONE)
					{
						break;
					}

					//設置スキル
					if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
					{
						m_SkillFlow.AutoStart();
						m_NextState = STATE.WAITING;
						m_State = STATE.MAIN_SKILL;
						break;
					}
					m_State = STATE.WAITING;
					break;

				//-------------------------------------------------------------------------------
				case STATE.SKILL_PLACE_CHECK:
					//設置スキル
					if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
					{
						m_SkillFlow.AutoStart();
						m_NextState = STATE.SELECT;
						m_State = STATE.MAIN_SKILL;
					}
					else
					{
						m_State = STATE.SELECT;
					}

					break;

				//-------------------------------------------------------------------------------
				case STATE.COUNTER_PLACE_SKILL_START:
					// This is the placement-path counterpart: once the counter flow ends,
					// PLACE_SKILL decides the resume state.
					m_CounterSkillFlow.Start(this, m_SkillFlow, m_StateInfo, DefaultCounterBase.COUNTER_TYPE.APPEAR, m_CurrentPlayer, m_TargetPlayer);
					m_State = STATE.COUNTER_PLACE_SKILL;
					break;

				case STATE.COUNTER_PLACE_SKILL:
					if (m_CounterSkillFlow.Update(next) != CounterSkillFlow.FINISH_STATE.NONE)
					{
						m_State = STATE.PLACE_SKILL;
						break;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.CHARA_SET:
					{
						// The new card takes the last character slot. If CharacterCard.Count is 2
						// here, it gets PosIndex 2 and PosNum 3, and each listed character also
						// gets PosNum 3 and MOVE so the whole row re-lays out.
						EnergyPayFlow.ENERGY_PAY state = m_EnergyPayFlow.Update(next);
						if (state == EnergyPayFlow.ENERGY_PAY.COMPLETE)
						{
							m_SelectCardInfo.SetState(CardInfo.STATE.CONTROL, false);
							m_SelectCardInfo.Position = CardInfo.POSITION.CHARACTER;
							m_SelectCardInfo.PosIndex = m_CurrentPlayer.CharacterCard.Count;
							m_SelectCardInfo.PosNum = m_CurrentPlayer.CharacterCard.Count + 1;
							m_SelectCardInfo.SetState(CardInfo.STATE.SELECT, false);
							m_SelectCardInfo.SetState(CardInfo.STATE.MOVE, true);

							for (int i = 0; i < m_CurrentPlayer.CharacterCard.Count; i++)
							{
								m_CurrentPlayer.CharacterCard[i].PosNum = m_CurrentPlayer.CharacterCard.Count + 1;
								m_CurrentPlayer.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
							}

							// The 0.3 s sound delay matches the 0.3 passed to the effect.
							EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE
								, m_SelectCardInfo.Card.gameObject
								, m_SelectCardInfo.Card.GetCardEffectRot()
								, 0.3f
							);

							DSM.PlayDelayed("SE", "18_cardset", 0.3f, false);
							// Card moves finish before ENERGY_DROP logs the placement.
							m_State = STATE.HAND_MOVE_WAIT;
							m_NextState = STATE.ENERGY_DROP;
						}
					}
					break;

				case STATE.CHARA_PLACE_ERROR:
					// The message key depends on the hero. The dialog callback fades out and
					// returns to SELECT, while CHARA_PLACE_ERROR_WAIT idles in the meantime.
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					
					string text_str = "Battle_Place_Error";
					if(m_CurrentPlayer.HeroCard.SysID == "135")
					{
						text_str = "Battle_Info_135";
					}
					Field.Instance.m_Parent.OpenErrorDialog(StringTable.Instance.GetText(text_str), () =>
					{
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.SELECT;
					});
					m_State = STATE.CHARA_PLACE_ERROR_WAIT;
					break;

				//-------------------------------------------------------------------------------
				case STATE.ENERGY_DROP:

					// Only the operating player records the placement log. Clearing the selection
					// here is required because CHARA_SET and the extra states read it.
					PlayLogInfo log2 = EnergyDrop(false);

					if (m_CurrentPlayer.IsOperationPlayer())
					{
						PlayLog.Instance.AddLog(log2);
					}

					m_SelectCardInfo = null;
					m_State = STATE.COUNTER_PLACE_SKILL_START;

					break;
				//-------------------------------------------------------------------------------
				case STATE.PLACE_SKILL:

					// Resumes SELECT or WAITING with the matching Next button. Pending automatic
					// skills then detour through MAIN_SKILL and come back to that state.
					if (m_CurrentPlayer.IsOperationPlayer())
					{
						m_State = STATE.SELECT;
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
						if (m_TutorialStepMax > 0)
						{
							if (m_TutorialStep >= m_TutorialStepMax)
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.NEXT);
							}
							else
							{
								m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
							}
						}
					}
					else
					{
						m_State = STATE.WAITING;
						m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					}
					if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
					{
						m_SkillFlow.AutoStart();
						m_NextState = m_State;
						m_State = STATE.MAIN_SKILL;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.HAND_MOVE_WAIT:
					// Waits until no hand or character card is still moving.
					if (IsCardMove(m_CurrentPlayer.HandCard) == false && IsCardMove(m_CurrentPlayer.CharacterCard) == false)
					{
						m_State = m_NextState;
					}
					break;

				//-------------------------------------------------------------------------------
				case STATE.ENERGY_MOVE_WAIT:
					if (IsCardMove(m_CurrentPlayer.EnergyCard) == false)
					{
						m_State = m_NextState;
					}
					break;
				
				//-------------------------------------------------------------------------------
				case STATE.PHASE_END_LOG:
					// Tears down hints, choices and the hand list. The playing player logs
					// MAIN_END so the other side's WAITING ends too.
					UpdateHintFrame(m_CurrentPlayer, false);
					SetActiveChoice(false);
					Field.Instance.m_HandScrollList.End();

					if (m_StateInfo.IsPlayPlayer())
					{
						PlayLogInfo log = CharacterSetEnd();
						PlayLog.Instance.AddLog(log);
					}

					m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					m_State = STATE.END;
					break;

				//-------------------------------------------------------------------------------
				case STATE.END:
					// END keeps returning true on every call while the phase stays here.
					ret = true;
					break;

				//-------------------------------------------------------------------------------
				default:
					break;
			}
			return ret;
		}

		//-------------------------------------------------------------------------------

		public override StateInfo.PHASE End()
		{
			m_SelectCardInfo = null;

			for (int i = 0; i < m_CurrentPlayer.EnergyCard.Count; i++)
			{
				m_CurrentPlayer.EnergyCard[i].SetState(CardInfo.STATE.CONTROL, false);
				m_CurrentPlayer.EnergyCard[i].SetState(CardInfo.STATE.HIDE, true);
			}

			return m_NextPhase;
		}

		//-------------------------------------------------------------------------------

		public override void Clear()
		{
			base.Clear();
		}

		//-------------------------------------------------------------------------------

		private PlayLogInfo EnergyDrop(bool is_extra)
		{
			PlayLogInfo playlog = new PlayLogInfo(m_StateInfo);

			CommonEnergyDrop(ref playlog, PlayLogInfo.TYPE.MAIN_SELECT, m_CurrentPlayer, m_SelectCardInfo, m_EnergyPayFlow, is_extra);

			return playlog;
		}

		//=============================

		public override void EnergyClick(GameObject btn_obj, PointerEventData event_data)
		{
			//本人のみ
			if (m_State == STATE.SELECT && IsPlayPlayer() && m_CommonState == COMMON_STATE.NONE)
			{
				EnergyListView(btn_obj);
			}
		}

		public override void LifeClick(GameObject btn_obj, PointerEventData event_data)
		{
			//本人のみ
			if (m_State == STATE.SELECT && IsPlayPlayer())
			{
				PlayerInfoView(btn_obj);
			}
		}

		public override void SkillClick(GameObject btn_obj, PointerEventData event_data)
		{
			//本人のみ
			if (m_State == STATE.SELECT && IsPlayPlayer())
			{
				// Hints are hidden, the skill is started through the base helper, and
				// MAIN_SKILL_END later returns to SELECT and restores the hints.
				UpdateHintFrame(m_CurrentPlayer, false);
				SkillExecute(m_SkillFlow, m_CurrentPlayer);

				m_State = STATE.MAIN_SKILL;
				m_NextState = STATE.SELECT;
			}
		}

		public override void EvolutionClick(GameObject btn_obj, PointerEventData event_data)
		{
			//本人のみ
			if (m_State == STATE.SELECT && IsPlayPlayer())
			{
				// Same pattern as SkillClick, for evolution.
				UpdateHintFrame(m_CurrentPlayer, false);
				EvolutionExecute(m_SkillFlow, m_CurrentPlayer);

				m_State = STATE.MAIN_SKILL;
				m_NextState = STATE.SELECT;
			}
		}

		public override void CooperationClick(GameObject btn_obj, PointerEventData event_data)
		{
			//本人のみ
			if (m_State == STATE.SELECT && IsPlayPlayer())
			{
				// Same pattern as SkillClick, for cooperation.
				UpdateHintFrame(m_CurrentPlayer, false);
				CooperationExecute(m_SkillFlow, m_CurrentPlayer);

				m_State = STATE.MAIN_SKILL;
				m_NextState = STATE.SELECT;
			}
		}

		//-------------------------------------------------------------------------------

		//選択状態の表示
		void SetSelectFrame(Card card, int index = 0)
		{
			// The local position is set before SetParent with worldPositionStays false, so it
			// becomes the offset under the card. A null card hides the frame with the cancel
			// sound.
			if (card != null)
			{
				DSM.Play("SE", "13_decide");
				Field.Instance.m_SelectFrame[index].gameObject.SetActive(true);
				Field.Instance.m_SelectFrame[index].transform.localPosition = new Vector3(0, -0.5f, 0);
				Field.Instance.m_SelectFrame[index].SetLayer(LayerMask.NameToLayer("BattleTop"));
				Field.Instance.m_SelectFrame[index].transform.SetParent(card.transform, false);
			}
			else
			{
				DSM.Play("SE", "14_cancel");
				Field.Instance.m_SelectFrame[index].gameObject.SetActive(false);
			}
		}

		//-------------------------------------------------------------------------------

		//選択状態の表示
		void UpdateHintFrame(Player player, bool enable)
		{
			// Every hand card is undimmed first, with IsUpdateParam set so its display refreshes,
			// whether frames are being shown or hidden.
			for (int i = 0; i < player.HandCard.Count; i++)
			{
				player.HandCard[i].SetState(CardInfo.STATE.DIM, false);
				player.HandCard[i].IsUpdateParam = true;
			}

			if (enable)
			{
				ClearHintFrame();

				//本人じゃないなら状態のみ更新して枠なし
				if (m_CurrentPlayerType != Defines.PLAYER.PLAY)
				{
					// For a non-playing player, cards stay undimmed and no frames are shown.
					return;
				}

				int count = 0;
				for (int i = 0; i < player.HandCard.Count; i++)
				{
					bool is_ok = true;

					// A Type "3" card needs a payable cost and, unless FIELD, every skill IsReady.
					// An upgrade card passes on cost alone, or else the last UPGRADE skill
					// castable to DefaultUpgrade decides through IsExecute.
					if (player.HandCard[i].Type == "3")
					{
						is_ok = player.IsOKPayCost(player.HandCard[i]);
						if (player.HandCard[i].IsState(CardInfo.STATE.FIELD) == false)
						{
							for (int j = 0; j < player.HandCard[i].SkillList.Count; ++j)
							{
								is_ok &= player.HandCard[i].SkillList[j].IsReady;
							}
						}
					}
					else if (player.HandCard[i].IsOwnSkill(SKILL_TYPE.UPGRADE) == true)
					{
						is_ok = player.IsOKPayCost(player.HandCard[i]);
						if (is_ok == false)
						{
							for(int j = 0; j < player.HandCard[i].SkillList.Count; ++j)
							{
								if(player.HandCard[i].SkillList[j].GetSkillType() == SKILL_TYPE.UPGRADE)
								{
									DefaultUpgrade upgrade = player.HandCard[i].SkillList[j] as DefaultUpgrade;
									if(upgrade != null)
									{
										is_ok = upgrade.IsExecute(m_StateInfo, player, m_TargetPlayer);
									}
								}
							}
						}
					}
					else
					{
						is_ok = player.IsOKPayCost(player.HandCard[i]);
					}

					//【測定用ドレス】などフィールドに置けないがアップグレードできないカードの特別処理
					if(player.HandCard[i].IsState(CardInfo.STATE.TU_NON_SELECT) == true)
                    {
						// TU_NON_SELECT overrides every rule above.
						is_ok = false;
                    }


					if (is_ok == true)
					{
						// Frames are handed out in order to playable cards, so count is the next
						// unused frame. Each fades in over 0.2 s, and unplayable cards are dimmed
						// instead.
						Field.Instance.m_HintFrame[count].gameObject.SetActive(true);

						LeanTween.cancel(Field.Instance.m_HintFrame[count].gameObject);
						LeanTween.value(Field.Instance.m_HintFrame[count].gameObject, 0.0f, 1.0f, 0.2f).setOnUpdate(new System.Action<float>(Field.Instance.m_HintFrame[count].SetAlpha));

						Field.Instance.m_HintFrame[count].transform.SetParent(player.HandCard[i].Card.transform, false);
						count++;
					}
					else
					{
						player.HandCard[i].SetState(CardInfo.STATE.DIM, true);
						player.HandCard[i].IsUpdateParam = true;
					}
				}
			}
			else
			{
				// Every frame fades from its current alpha to 0 over 0.2 s. The completion gets i
				// as a parameter, so each callback resets its own frame rather than a shared loop
				// variable.
				for (int i = 0; i < Field.Instance.m_HintFrame.Length; i++)
				{
					LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);
					LeanTween.value(Field.Instance.m_HintFrame[i].gameObject, Field.Instance.m_HintFrame[i].GetAlpha(), 0.0f, 0.2f).setOnUpdate(new System.Action<float>(Field.Instance.m_HintFrame[i].SetAlpha)).setOnCompleteParam(i).setOnComplete(index =>
{
    Field.Instance.m_HintFrame[(int)index].gameObject.SetActive(false);
    Field.Instance.m_HintFrame[(int)index].SetLayer(LayerMask.NameToLayer("Default"));
    Field.Instance.m_HintFrame[(int)index].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
});

				}
			}
		}

		/// <summary>
		/// Resets all frames at once. Cancelling tweens first keeps an earlier fade-out from later
		/// hiding a frame that is being reused.
		/// </summary>
		void ClearHintFrame()
		{
			for (int i = 0; i < Field.Instance.m_HintFrame.Length; i++)
			{
				LeanTween.cancel(Field.Instance.m_HintFrame[i].gameObject);

				Field.Instance.m_HintFrame[i].SetAlpha(0.0f);
				Field.Instance.m_HintFrame[i].gameObject.SetActive(false);
				Field.Instance.m_HintFrame[i].SetLayer(LayerMask.NameToLayer("Default"));
				Field.Instance.m_HintFrame[i].transform.SetParent(Field.Instance.m_HintFrameRoot.transform, false);
			}
		}

		//-------------------------------------------------------------------------------

		protected override bool CheckTutorialDialog(int step)
		{
			// Asks the thinking routine whether a main-phase tutorial dialog applies at this step.
			return Field.Instance.m_ThinkingRoutineManager.SetUpMainTutorialDialog(m_CurrentPlayer, step);
		}

		//-------------------------------------------------------------------------------

		public override void CheckSkil()
		{
			// Applies the same automatic-skill check as Init from outside Update, then resumes
			// whatever state was current.
			if (m_SkillFlow.CheckSkill(m_StateInfo, m_CurrentPlayer, m_TargetPlayer))
			{
				m_SkillFlow.AutoStart();
				m_NextState = m_State;
				m_State = STATE.MAIN_SKILL;
			}
		}

	}
}
