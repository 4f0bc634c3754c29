/*
 * A counter-attack skill that raises one of the user's battle cards by 40000 power and lowers one
 * opposing character by 10000, optionally after paying a cost. Start picks a path in the m_State
 * machine, which Update advances once per call. The operating side may confirm and pay energy or
 * move a life card to hand, then picks both targets by touch and records them in PlayLogInfo Param
 * slots 3 and 4, while the other side waits for that log and replays the same choices. IsExecute
 * later undoes the power up on a battle phase check and the power down at turn end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0164
{
	public class CounterAttack : DefaultCounterAttack
	{
		private enum STATE
		{
			NONE,                   // 無し
			CONFIRM,                // コスト支払い確認中
			CONFIRM_WAIT,           // コスト支払い確認中
			PAY_COST,               // コスト支払い中
			PAY_COST_WAIT,          // コスト支払い待ち
			LIFE_HAND_START,        // ライフを戦士カードを交換開始
			LIFE_HAND,              // ライフを戦士カードを交換
			EXEC,                   // 実行
			CONNECT_WAITING,        // 相手の行動待ち
			SELECT_POWERUP,			// パワーアップ対象選択
			POWERUP_EFFECT,         // パワーアップ効果
			SELECT_POWERDOWN,		// パワーダウン対象選択
			POWERDOWN_EFFECT,       // パワーダウン効果
			CHECK_POWER,            // パワー比較チェック
			END                     // 終了
		}

		/// <summary>
		/// These Param slots are shared by the operating side, the replaying side and AIPlayLog. A
		/// -1 in the battle slot means the hero card, and a -1 in the target slot means no opposing
		/// card.
		/// </summary>
		protected enum SKILL_PARAM_SUB
		{
			SELECT_BATTLE_INDEX = 3,
			SELECT_TARGET_INDEX = 4,
		}

		/// <summary>
		/// Helper flows, each driven across several Update calls: life-to-hand, energy payment and
		/// the final power comparison.
		/// </summary>
		private LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();
		private CardInfo.CostInfo m_Cost = new CardInfo.CostInfo();
		private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
		private CheckPower m_CheckPower = new CheckPower();

		private STATE m_State;

		private Player m_CurrentPlayer;

		private Player m_TargetPlayer;

		private Card m_TargetCard;

		private Card m_TargetEnemyCard;

		private int m_PowerDownParam;

		private const int POWER_UP_PARAM		= +40000;		// 自分の戦士カードのパワーアップ値
		private const int POWER_DOWN_PARAM		= 10000;		// 相手の戦士カードのパワーダウン値
		private const int LIFE_NUM				= 1;			// ライフダメージ

		private const int SPARKING_NUM			= 5;			// ドロップの枚数

		public static SkillBase Create()
		{
			var counterAttack = new CounterAttack();
			counterAttack.m_Cost.Set("1", 1);
			return counterAttack;
		}

		public override bool IsPlayEffect()
		{
			return true;
		}

		#region 特殊宣言実行判定

		/// <summary>
		/// 特殊宣言が実行可能か
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns>特殊宣言が実行可能ならtrue</returns>
		public override bool IsExecute(
			StateInfo state_info,
			Player current_player,
			Player target_player
		)
		{
			// The +40000 applied to m_TargetCard is withdrawn once a battle phase check passes
			// while a target is still held.
			if(m_TargetCard != null && IsCurrentBattlePhase(state_info, current_player, null))
			{
				PowerResetBattle();
				m_TargetCard = null;
			}

			// The power down lasts until the turn end. After undoing it, Stop returns the machine
			// to NONE so the skill can be checked again.
			if (m_TargetEnemyCard != null && IsEndTurn(state_info))
			{
				PowerResetTurn();
				m_TargetEnemyCard = null;
				Stop();
			}


			if (m_State == STATE.NONE)
			{
				if( !IsEnableSkill(current_player, target_player) )
				{
					return false;
				}

				// Activation is allowed only when the hero card's Color is "1", even if
				// IsEnableSkill passes.
				if(current_player.HeroCard.Color != "1" )
				{
					return false;
				}

				return true;
			}

			return false;
		}

		#endregion

		#region 特殊宣言開始

		/// <summary>
		/// 特殊宣言を開始するときに呼ばれる
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>開始できたら true</returns>
		public override bool Start(
			Player current_player,
			Player target_player,
			PlayLogInfo log
		)
		{
			if (m_State != STATE.NONE) return false;

			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;
			PlayLogInfo = log;
			Info.IsUpdateParam = true;

			// Only the operating side chooses a path. The other side waits in CONNECT_WAITING for
			// the operating side's log.
			if (IsOperationPlayer(StateInfo, current_player))
			{
				// The cost choice is offered only with at least 5 dropped cards and more than 1
				// life card. For example, 5 dropped and 2 life enters it, while 1 life skips
				// straight to EXEC with no cost.
				if(current_player.DropCard.Count >= SPARKING_NUM && current_player.LifeCard.Count > LIFE_NUM )
				{
					// If the energy cost cannot be paid, no confirm window is shown and one life
					// card goes to hand directly.
					if(!BattleUtility.IsExistPayCost(current_player.EnergyCard, m_Cost, true))
					{
						m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
						m_State = STATE.LIFE_HAND;
					}
					else
					{
						m_State = STATE.CONFIRM;
					}

				}
				else
				{
					m_State = STATE.EXEC;
				}
			}
			else
			{
				m_State = STATE.CONNECT_WAITING;
			}
		
			return true;
			
		}

		#endregion

		#region 特殊宣言更新処理

		/// <summary>
		/// 特殊宣言を更新したときに呼ばれる
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns>完了したら true</returns>
		public override bool Update(
			PhaseBase phase,
			Player current_player,
			Player target_player
		)
		{
			var ret = false;

			switch (m_State)
			{

				// The callbacks run later on a button press. The state moves to CONFIRM_WAIT now,
				// which has no case below, so Update idles until red picks energy payment or blue
				// picks the life card.
				case STATE.CONFIRM:
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_147"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.PAY_COST;
					});

					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.LIFE_HAND_START;
					});

					m_State = STATE.CONFIRM_WAIT;
					break;

				case STATE.PAY_COST:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, Info, Info.Card, true, m_Cost, true);
					m_State = STATE.PAY_COST_WAIT;
					break;

				// The energy flow is fed the next-click flag on each call, and the state changes
				// only on COMPLETE. The skill's card info then moves to EXTRA with MOVE set.
				case STATE.PAY_COST_WAIT:
					var isNext = Field.Instance.m_IsNextClick;
					var eRet = m_EnergyPayFlow.Update(isNext);
					if (eRet == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE)
					{
						//必要コストを支払った
						Info.Position = CardInfo.POSITION.EXTRA;
						Info.SetState(CardInfo.STATE.CONTROL, false);
						Info.SetState(CardInfo.STATE.MOVE, true);
						m_State = STATE.EXEC;
					}
					break;

				case STATE.LIFE_HAND_START:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
					m_State = STATE.LIFE_HAND;
					break;

				case STATE.LIFE_HAND:
					if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player))
					{
						m_State = STATE.EXEC;
					}
					break;

				//実行前処理
				case STATE.EXEC:

					// On the operating side this prepares target selection. The next button stays
					// invalid until a card is picked, own cards are raised to the BattleTop layer,
					// and this card's collider stays off until END. A fresh SKILL log is built to
					// carry the choices.
					if ( IsOperationPlayer( StateInfo, current_player) )
					{
						if( !Field.Instance.m_FieldUI.IsFadeActive() )
						{
							Field.Instance.m_FieldUI.FadeIn();
						}
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						PlayerCardSetLayer(current_player, "BattleTop");
						Info.Card.transform.GetComponent<BoxCollider>().enabled = false;
						PlayLogInfo = new PlayLogInfo(StateInfo);
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
						m_State = STATE.SELECT_POWERUP;
					}
					else
					{
						//自動選択
						if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] == -1)
						{
							// The replaying side rebuilds the operating side's choices from the
							// received log. A -1 selects the hero card, and any other value is
							// matched against CharacterCard PosIndex.
							m_TargetCard = current_player.HeroCard.Card;
						}
						else
						{
							for (int i = 0; i < current_player.CharacterCard.Count; i++)
							{
								if (current_player.CharacterCard[i].PosIndex == PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX])
								{
									m_TargetCard = current_player.CharacterCard[i].Card;
									break;
								}
							}
						}

						// Both effects are applied here in one step without the selection UI,
						// ending in the same CHECK_POWER flow.
						CommonFieldPowerUp(current_player, POWER_UP_PARAM, m_TargetCard);

						// カウンターアタック効果で対象とする相手のカードを探して
						if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX] != -1)
						{
							for (int i = 0; i < target_player.CharacterCard.Count; i++)
							{
								if (target_player.CharacterCard[i].PosIndex == PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX])
								{
									m_TargetEnemyCard = target_player.CharacterCard[i].Card;
									break;
								}
							}
							// The value actually subtracted is kept so PowerResetTurn restores
							// exactly that amount, even if it differs from POWER_DOWN_PARAM.
							m_PowerDownParam = CommonFieldPowerDownTarget(StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetEnemyCard);
						}

						m_CheckPower.StartFlow(m_TargetEnemyCard, current_player, target_player);
						m_State = STATE.CHECK_POWER;
					}

					break;

				//相互接続中
				case STATE.CONNECT_WAITING:

					// Against the computer, the AI produces the skill log itself. In PvP nothing
					// is added here, and the loop waits for a log from PlayLog.
					if (!Setting.Instance.m_IsPvp)
					{
						var aiLog = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
						if (aiLog != null)
						{
							PlayLog.Instance.AddLog(aiLog);
						}
					}

					// The chess clock runs for this card's player while waiting, and stops as soon
					// as any log arrives.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}

					var log = PlayLog.Instance.GetLog();
					if (log != null)
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if (log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							//カウンターアタック用のログデータ
							PlayLogInfo = log;
							// When m_IsLifeCost is set (Eternity's trigger writes it on the card's
							// first skill), the waiting side repeats the life-to-hand step before
							// replaying.
							if (m_IsLifeCost)
							{
								m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
								m_State = STATE.LIFE_HAND;
							}
							else
							{
								m_State = STATE.EXEC;
							}
						}
						else
						{
							// Logs of other types are not consumed by this skill and are handed to
							// the phase.
							phase.CommonPlayLogSetting(log);
						}
					}

					break;

				//バトル自パワーアップ対象選択
				case STATE.SELECT_POWERUP:

					var touchInfo = TouchScreen.Instance.GetTouchInfo(0);
					switch (touchInfo.state)
					{
						case TouchScreen.TouchState.Ended:
							var touchCard = GetTouchCard(touchInfo.pos);
							if(touchCard != null )
							{
								// 変身ができなくても白枠で囲んであげる
								if (touchCard.Info.UID == current_player.HeroCard.UID
								&&	!current_player.HeroCard.IsState(CardInfo.STATE.DIM)
								&&	!current_player.HeroCard.IsState(CardInfo.STATE.FIELD)
								)
								{
									if (m_TargetCard != null) SetSelectFrame(false, m_TargetCard, 0);
									// Tapping the already selected card clears the selection, and
									// tapping another valid card replaces it, with the old frame
									// removed first. For example, A then A leaves none, while A
									// then B leaves B.
									m_TargetCard = (m_TargetCard == null || m_TargetCard.Info.UID != touchCard.Info.UID) ? touchCard : null;
								}

								foreach (var charaInfo in current_player.CharacterCard)
								{
									if(touchCard.Info.UID == charaInfo.UID
									&&	!charaInfo.IsState(CardInfo.STATE.DIM)
									&& !charaInfo.IsState(CardInfo.STATE.FIELD)
									)
									{
										if (m_TargetCard != null) SetSelectFrame(false, m_TargetCard, 0);
										m_TargetCard = (m_TargetCard == null || m_TargetCard.Info.UID != touchCard.Info.UID) ? touchCard : null;
										break;
									}
								}

								if (m_TargetCard != null)
								{
									SetSelectFrame(true, m_TargetCard, 0);
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
								}
								else
								{
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
								}
							}
							break;
					}

					if (Field.Instance.m_IsNextClick)
					{
						// The hero card, or no choice, is logged as -1. The target slot is reset
						// to -1 until the power-down choice is made.
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = (m_TargetCard == null || m_TargetCard.Info.UID == current_player.HeroCard.UID) ? -1 : m_TargetCard.Info.PosIndex;
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX] = -1;
						SetSelectFrame(false, m_TargetCard, 0);
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_FieldUI.FadeOut(null, 0);
						PlayerCardSetLayer(current_player, "Default");
						m_State = STATE.POWERUP_EFFECT;
					}

					break;
				//自パワーアップ効果時
				case STATE.POWERUP_EFFECT:
					
					// Waits for the fade out started on confirmation before applying the boost.
					if (Field.Instance.m_FieldUI.IsFadeActive()) break;

					CommonFieldPowerUp(current_player, POWER_UP_PARAM, m_TargetCard);

					//相手のキャラカードが無し
					if (target_player.CharacterCard.Count <= 0)
					{
						// With no opposing characters, the log is sent now with slot 4 still -1,
						// so the replaying side skips the power down.
						PlayLog.Instance.AddLog(PlayLogInfo);
						m_State = STATE.END;
					}
					//相手のキャラカードがある
					else
					{
						Field.Instance.m_FieldUI.FadeIn();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						// selectBattleCardOnly leaves the opposing hero on its layer, so only
						// characters are offered as choices.
						PlayerCardSetLayer(target_player, "BattleTop", true);
						m_State = STATE.SELECT_POWERDOWN;
					}

					break;

				//パワーダウン対象選択
				case STATE.SELECT_POWERDOWN:
					var touchInfo2 = TouchScreen.Instance.GetTouchInfo(0);
					switch (touchInfo2.state)
					{
						case TouchScreen.TouchState.Ended:
							var touchCard = GetTouchCard(touchInfo2.pos);
							if(touchCard != null)
							{
								// 相手の戦士カード置き場をタッチしていて前衛戦士なら対象になる
								foreach (var charaInfo in target_player.CharacterCard)
								{
									if (touchCard.Info.UID == charaInfo.UID
									&&	!charaInfo.IsState(CardInfo.STATE.DIM)
									&& !charaInfo.IsState(CardInfo.STATE.FIELD)
									)
									{
										// Follows the same toggle rule as the power-up choice,
										// limited to opposing characters that are neither DIM nor
										// FIELD.
										if (m_TargetEnemyCard != null) SetSelectFrame(false, m_TargetEnemyCard, 0);
										m_TargetEnemyCard = (m_TargetEnemyCard == null || m_TargetEnemyCard.Info.UID != touchCard.Info.UID) ? touchCard : null;
										break;
									}
								}

								if (m_TargetEnemyCard != null)
								{
									SetSelectFrame(true, m_TargetEnemyCard, 0);
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
								}
								else
								{
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
								}
							}
							break;
					}

					if (Field.Instance.m_IsNextClick)
					{
						SetSelectFrame(false, m_TargetEnemyCard, 0);
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        Field.Instance.m_FieldUI.FadeOut(null, 0);
						PlayerCardSetLayer(target_player, "Default", true);
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX] = (m_TargetEnemyCard != null) ? m_TargetEnemyCard.Info.PosIndex : -1;
						// The log is sent only once both choices are recorded, so the replaying
						// side applies both effects in one EXEC step.
						PlayLog.Instance.AddLog(PlayLogInfo);

						m_PowerDownParam = CommonFieldPowerDownTarget(StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetEnemyCard);
						m_CheckPower.StartFlow(m_TargetEnemyCard, current_player, target_player);
						m_State = STATE.CHECK_POWER;
					}

					break;

				case STATE.CHECK_POWER:

					// Stays in CHECK_POWER until the comparison flow reports done.
					if( m_CheckPower.UpdateFlow() )
					{
						m_State = STATE.END;
					}

					break;


				// 終了
				case STATE.END:
					// END re-enables the collider disabled in EXEC and keeps returning true until
					// Stop sets NONE.
					Info.Card.transform.GetComponent<BoxCollider>().enabled = true;
					ret = true;
					break;

			}

			return ret;
		}

		#endregion

		#region 特殊宣言終了

		/// <summary>
		/// 特殊宣言を終了するときに呼ばれる
		/// </summary>
		public override void Stop()
		{
			// Returning to NONE rather than END lets IsExecute accept a new activation.
			m_State = STATE.NONE;
		}

		#endregion

		private void PowerResetBattle()
		{
			if (m_TargetCard != null)
			{
				// Both the attack parameter and the card's added power are reduced by the same
				// 40000 that CommonFieldPowerUp applied.
				TargetDownAttackParam(Field.Instance.GetStateInfo(), m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_TargetCard.Info);
				m_TargetCard.Info.AddUpPower(-POWER_UP_PARAM);
				m_TargetCard.Info.IsUpdateParam = true;
				m_TargetCard = null;
			}
		}

		private void PowerResetTurn()
		{
			if (m_TargetEnemyCard != null)
			{
				TargetUpAttackParam(m_CurrentPlayer, m_PowerDownParam, m_TargetEnemyCard.Info);
				m_TargetEnemyCard.Info.AddUpPower(m_PowerDownParam);
				m_TargetEnemyCard.Info.IsUpdateParam = true;
				m_TargetEnemyCard = null;
			}
		}


		/// <summary>
		/// Moves the player's hero (unless selectBattleCardOnly is set) and each non-extra
		/// character that is neither DIM nor FIELD to the named layer. Selection calls it with
		/// "BattleTop" and later with "Default" to undo it.
		/// </summary>
		private void PlayerCardSetLayer(Player player, string layerName, bool selectBattleCardOnly = false)
		{

			if(!selectBattleCardOnly
				&& !player.HeroCard.IsState(CardInfo.STATE.DIM)
				&& !player.HeroCard.IsState(CardInfo.STATE.FIELD))
			{
				player.HeroCard.Card.SetLayer(LayerMask.NameToLayer(layerName));
			}


			foreach (var card in player.CharacterCard)
			{
				if (card.IsExtraCard()) continue;

				if (!card.IsState(CardInfo.STATE.DIM) && !card.IsState(CardInfo.STATE.FIELD))
				{
					card.Card.SetLayer(LayerMask.NameToLayer(layerName));
				}
			}
		}

		/// <summary>
		/// AIのログにデータをセットする
		/// </summary>
		/// <param name="ai_log"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			base.AIPlayLog(ai_log, current_player, target_player);

			// With these defaults, the hero card gets the boost and no opposing card is lowered.
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = -1;
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX] = -1;

			// A character is chosen only when the hero already has more than 40000 power. The list
			// copy is sorted by descending power, leaving CharacterCard untouched. For example,
			// powers 10000 and 30000 select the PosIndex of the 30000 card.
			if (current_player.HeroCard.Power > POWER_UP_PARAM && current_player.CharacterCard.Count > 0)
			{
				//自分のパワーが大きい戦士カードを探す
				var list = new List<CardInfo>(current_player.CharacterCard);
				list.Sort((x, y) => -x.Power.CompareTo(y.Power));
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX] = list[0].PosIndex;
			}

			// The strongest opposing character by power becomes the power-down target.
			if (target_player.GetCharacterCardCount() > 0)
			{
				//最も強い戦士カードを探す
				var list = new List<CardInfo>(target_player.CharacterCard);
				list.Sort((x, y) => -x.Power.CompareTo(y.Power));
				ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX] = list[0].PosIndex;
			}
		}
	}
}
