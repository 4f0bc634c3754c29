/*
 * Runs an activated main-phase skill as a state machine that advances one step per Update call.
 * IsExecute qualifies it when the owner sits in a character slot and has an unrested hero or
 * character card whose character ID contains TARGET_CHARA_ID (checked with
 * CardTable.IsContainChar). Start then moves it from NONE to FADE. The chosen card comes from a
 * tap by the player or, on replay, from PlayLogInfo.Param; it is rested, and once its MOVE flag
 * clears CommonFieldPowerUp applies POWER_UP_PARAM. Stop undoes that with CommonFieldPowerDown,
 * while m_State and m_SelectCard carry the progress between calls.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using Battle;

// スキル	13000点パワーアップ＆キャラをレストするスキル
namespace Battle.Skill_0093
{
	//////////////////////////////////////////////////////////////////////////
	//
	//
	//
	//////////////////////////////////////////////////////////////////////////
	public class Activated : SkillBase
	{
		//////////////////////////////////////////////////////////////////////////
		// Enum..
		//////////////////////////////////////////////////////////////////////////
		// 状態
		private enum STATE
		{
			/// <summary>
			/// Only NONE counts as idle for IsRunning and IsExecute; Update steps FADE, then SELECT
			/// for a tap choice or SELECT_WAITING for a logged choice, then DECIDE, UP and finally
			/// EXEC.
			/// </summary>
			NONE = 0,
			FADE,
			SELECT,
			SELECT_WAITING,
			DECIDE,
			DETAIL,
			UP,
			EXEC
		}
		/// <summary>
		/// Indices into PlayLogInfo.Param where DECIDE writes and SELECT_WAITING reads back the
		/// chosen card's position (3) and position index (4); the writer and reader must use the
		/// same values or a replay picks the wrong card.
		/// </summary>
		public enum SKILL_PARAM_0093
		{
			SELECT_POSITION = 3,
			SELECT_INDEX,
		}
		//////////////////////////////////////////////////////////////////////////
		//
		//
		//////////////////////////////////////////////////////////////////////////
		private const int POWER_UP_PARAM = 13000;
		/// <summary>
		/// Character ID that a hero or character card must contain, per CardTable.IsContainChar, to
		/// be offered as the card to rest.
		/// </summary>
		private const string TARGET_CHARA_ID = "孫悟飯";  
		//////////////////////////////////////////////////////////////////////////
		//
		//
		//////////////////////////////////////////////////////////////////////////
		private STATE m_State;
		/// <summary>
		/// Turn number recorded each time IsExecute finds a valid target.
		/// </summary>
		private int m_ExecTurn;
		/// <summary>
		/// Card chosen to rest; set by a tap or from the log, read by DECIDE and UP, and cleared by
		/// Stop.
		/// </summary>
		private Card m_SelectCard;

		// コンストラクタ
		public Activated()
		{
		}

		//////////////////////////////////////////////////////////////////////////
		//
		//
		//
		//////////////////////////////////////////////////////////////////////////
		// 生成
		public static SkillBase Create()
		{
			return new Activated();
		}
		// スキルの種類
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		// エフェクト
		public override void PlaySkillEffect()
		{
			// Plays the SKILL_EXEC effect on the owning card's game object with that card's effect
			// rotation.
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		// エフェクト再生中
		public override bool IsPlayEffect()
		{
			return false;
		}
		// 効果動作中
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Any state other than NONE, including EXEC, counts as running.
			if (m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}
		// 判定
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Idle case: qualifies only in the MAIN phase, on the skill's own turn, while this
			// card is in a character slot, and with at least one unrested card matching
			// TARGET_CHARA_ID.
			if (m_State == STATE.NONE)
			{
				// スキル用フェイズか
				if (state_info.Phase != StateInfo.PHASE.MAIN)
				{
					return SetReady(false);
				}
				// スキルを発動したターンか
				if (!IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}
				// 配置タイミングに干渉しない
				if (Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return SetReady(false);
				}
				// 自身にレストカードがある
				if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
				{
					m_ExecTurn = state_info.Turn;
					return SetReady(true);
				}
				// The hero is checked first, then the character cards in order; the first unrested
				// match is enough, and the turn is stored before reporting ready.
				for (int i = 0; i < current_player.CharacterCard.Count; i++)
				{
					if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
					{
						m_ExecTurn = state_info.Turn;
						return SetReady(true);
					}
				}
				return SetReady(false);
			}
			else
			{
				// While running, outside the END phase a false IsEffectExitPos(Info) reports not
				// ready; otherwise, and in END without any check, the method returns true.
				if (state_info.Phase != StateInfo.PHASE.END)
				{
					// 効果解決場所を離れたか？
					if (!IsEffectExitPos(Info))
					{
						return SetReady(false);
					}
				}
			}

			return true;
		}
		// 開始
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Only an idle skill starts: it enters FADE, keeps the log for the IsPlayPlayerLog
			// checks, clears IsReady and flags Info to refresh its power. Starting while active
			// calls Stop instead, which clears the selection, calls the power-down and returns to
			// NONE.
			if (m_State == STATE.NONE)
			{
				m_State = STATE.FADE;
				PlayLogInfo = log;
				IsReady = false;

				// パワー更新
				Info.IsUpdateParam = true;

				return true;
			}
			Stop();
			return false;
		}
		// 更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			// Returns true only once EXEC is reached; every earlier step returns false.
			bool ret = false;

			switch (m_State)
			{
				case STATE.FADE:
					{
						// Dims the field and lifts each unrested matching card to the BattleTop
						// layer, so the valid targets show above the fade.
						Field.Instance.m_FieldUI.FadeIn(0.4f);

						if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
						{
							current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						}

						for (int i = 0; i < current_player.CharacterCard.Count; i++)
						{
							if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
							{
								current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
							}
						}

						// IsPlayPlayerLog picks the path: true shows the rest prompt and goes to
						// interactive SELECT, false goes to SELECT_WAITING, which takes the choice
						// from the log instead.
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Rest"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
						}

						// 手札を閉じる
						Field.Instance.m_HandScrollList.End();

						m_State = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ? STATE.SELECT : STATE.SELECT_WAITING;
					}
					break;

				case STATE.SELECT_WAITING:
					{
						// Rebuilds the choice from the log. Example: Param[3] holding CHARACTER
						// and Param[4] holding 1 selects CharacterCard[1]; HERO ignores the index.
						// An index outside the list or another position leaves m_SelectCard
						// unchanged, and a null result is only reported through Debug.LogError.
						switch ((CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0093.SELECT_POSITION])
						{
							case CardInfo.POSITION.HERO:
								m_SelectCard = current_player.HeroCard.Card;
								break;
							case CardInfo.POSITION.CHARACTER:
								Int32 index = PlayLogInfo.Param[(int)SKILL_PARAM_0093.SELECT_INDEX];
								if (index >= 0 && index < current_player.CharacterCard.Count)
								{
									m_SelectCard = current_player.CharacterCard[index].Card;
								}
								break;
						}

						if(m_SelectCard == null)
						{
							Debug.LogError("NotFound Skill0093 SelectCard");
						}

						SetSelectFrame(true, m_SelectCard);

						m_State = STATE.DECIDE;
					}
					break;

				case STATE.SELECT:
					{
						// The clock is started for this player only when stopped, so repeated
						// frames in SELECT do not restart it.
						if (ChessClock.Instance.IsStop())
						{
							ChessClock.Instance.CountStart(Info.PlayerType);
						}
						TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
						switch (touch_info.state)
						{
							case TouchScreen.TouchState.Ended:
								{
									// A tap on an unrested matching card toggles it: tapping the
									// current selection clears it, tapping another moves the frame
									// to the new card. Rested or non-matching cards are ignored.
									Card card = GetTouchCard(touch_info.pos);
									if (card != null)
									{
										// HERO
										if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID) && card.Info.UID == current_player.HeroCard.UID)
										{
											if (m_SelectCard == null || m_SelectCard.Info.UID != card.Info.UID)
											{
												if (m_SelectCard != null)
												{
													SetSelectFrame(false, m_SelectCard);
												}
												m_SelectCard = card;
											}
											else
											{
												SetSelectFrame(false, m_SelectCard);
												m_SelectCard = null;
											}
										}

										// キャラクター
										for (int i = 0; i < current_player.CharacterCard.Count; i++)
										{
											if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID) && card.Info.UID == current_player.CharacterCard[i].UID)
											{
												if (m_SelectCard == null || m_SelectCard.Info.UID != card.Info.UID)
												{
													if (m_SelectCard != null)
													{
														SetSelectFrame(false, m_SelectCard);
													}
													m_SelectCard = card;
												}
												else
												{
													SetSelectFrame(false, m_SelectCard);
													m_SelectCard = null;
												}
												break;
											}
										}

										// After the hero and character checks the frame is redrawn
										// on the current selection, and the next button becomes
										// DECIDE only while a card is selected.
										if (m_SelectCard != null)
										{
											SetSelectFrame(true, m_SelectCard);
										}
									}
									if (m_SelectCard != null)
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
									}
									else
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
									}
								}
								break;
						}
						// 次へボタン
						if (Field.Instance.m_IsNextClick && null != m_SelectCard && m_State == STATE.SELECT)
						{
							// Confirming needs both a click and a selection; the clock stops and
							// the prompt closes before DECIDE.
							ChessClock.Instance.StopTime();
							Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
							m_State = STATE.DECIDE;
						}
					}
					break;

				case STATE.DECIDE:
					{
						// Rests the chosen card and sets MOVE; UP waits for MOVE to clear before
						// applying the power.
						m_SelectCard.Info.SetState(CardInfo.STATE.REST, true);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE, true);
						// The fade callback resets layers by character ID alone, without the
						// unrested check used in FADE, because the chosen card is now rested and
						// would otherwise stay on BattleTop.
						Field.Instance.m_FieldUI.FadeOut(() => 
						{
							if(CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
							{
								current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("Default"));
							}

							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								if(CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
								{
									current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
								}
							}
							SetSelectFrame(false, m_SelectCard);
						}, 0.5f);

						// ログ登録
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// When IsPlayPlayerLog is true the choice is stored at the
							// SKILL_PARAM_0093 indices that SELECT_WAITING reads on replay, then
							// the log is added.
							PlayLogInfo.Param[(int)SKILL_PARAM_0093.SELECT_POSITION] = (int)m_SelectCard.Info.Position;
							PlayLogInfo.Param[(int)SKILL_PARAM_0093.SELECT_INDEX] = m_SelectCard.Info.PosIndex;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						m_State = STATE.UP;
					}
					break;

				case STATE.UP:
					{
						// Holds here on every call until the rested card's MOVE flag clears.
						if (m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
						{
							break;
						}
						// 効果上昇（フィールド）
						CommonFieldPowerUp(null, POWER_UP_PARAM);
						m_State = STATE.EXEC;
					}
					break;

				case STATE.EXEC:
					ret = true;
					break;
			}

			return ret;
		}
		// 終了
		public override void Stop()
		{
			// Undo path: clears the selection, calls CommonFieldPowerDown with POWER_UP_PARAM and
			// returns to NONE; both Start's failure branch and Reset from EXEC come through here.
			m_SelectCard = null;
			CommonFieldPowerDown(null, POWER_UP_PARAM);
			m_State = STATE.NONE;
		}
		// リセット
		public override void Reset()
		{
			// 直前で打ち切れるのは効果の解決準備中まで
			if (m_State == STATE.EXEC)
			{
				// Only EXEC goes through Stop, after UP has applied the power-up; earlier states
				// just return to NONE and leave m_SelectCard as it was.
				Stop();
			}
			m_State = STATE.NONE;
		}
		//////////////////////////////////////////////////////////////////////////
		//
		//
		//	
		//////////////////////////////////////////////////////////////////////////
	}
}
