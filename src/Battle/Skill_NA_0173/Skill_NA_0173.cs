/*
 * Five skill classes for one card, each driven through IsExecute, Start, Update and Stop. Arrival
 * moves the card from the hand into battle in the battle or defense phase after an energy payment,
 * using confirm and payment states locally or the play log otherwise, and AIPlayLog fills that log
 * for the AI. EnergyRest finishes at once in the charge phase while the card sits in energy.
 * Eternity toggles the PRESSURE state on other "172" and "173" hand cards as its card enters or
 * leaves the main-phase field. Activated draws one life and may attach Skill_NA_0169's
 * DoubleStrike and a DoubleAttack skill until stopped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	namespace Skill_NA_0173
	{
		/// <summary>
		/// Offered in the BATTLE or DEFENSE phase; once Start runs, it blocks itself until
		/// IsExecute sees a MAIN phase, and each run goes confirm, pay, hand to battle, interrupt
		/// check, end.
		/// </summary>
		public class Arrival : SkillBase
		{
			//---------------------------------------------------------------------
			/// <summary>
			/// スキルフロー状態遷移
			/// </summary>
			//---------------------------------------------------------------------
			private enum STATE
			{
				NONE           = 0, // 無効値
				CONFIRM        = 1, // 確認ウィンドウ表示
				CONFIRM_WAIT   = 2, // 確認ウィンドウ入力待ち
				PAY_COST       = 3, // 支払い開始
				PAY_COST_WAIT  = 4, // 支払い待ち
				HAND_TO_BATTLE = 5, // 手札からバトルへ
				SKILL_CHECK    = 6, // スキルチェック
				SKILL_UPDATE   = 7, // スキル進行中
				CONNECT_WAITING= 8, // 接続待機
				END            = 9, // 終了
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル固有定義
			/// </summary>
			//---------------------------------------------------------------------
			public enum SKILL_PARAM_SUB
			{
				/// <summary>
				/// Param slot holding the first chosen energy index; AIPlayLog puts a second pick
				/// in the next slot, and -1 here tells the waiting side the skill was declined.
				/// </summary>
				SELECT_ENERGY_INDEX = 3, // 青と赤のエナジーインデックス
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// 状態を保持する変数たち
			/// </summary>
			//---------------------------------------------------------------------
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Blocks IsExecute once Start has run; IsExecute itself clears it on a MAIN-phase
			/// check.
			/// </summary>
			private bool m_IsExecute = false;
			/// <summary>
			/// Set to Info in Start and passed as the paying card to both EnergyPayFlow.Init calls.
			/// </summary>
			private CardInfo m_SelectCard; // プレイヤーが選んだカード情報
			/// <summary>
			/// Filled by Create; IsExecute, both payment paths and AIPlayLog read this one cost.
			/// </summary>
			private CardInfo.CostInfo m_Cost = new CardInfo.CostInfo(); // コスト情報
			private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow(); // エナジー支払いフロー
			private HandToBattle m_HandToBattle = new HandToBattle(); // 手札からバトルへ

            /**
             * @brief スキルフロー
             **/
            private SkillFlow m_SkillFlow = new SkillFlow();

			//---------------------------------------------------------------------
			/// <summary>
			///  インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public Arrival()
			{
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
            public static SkillBase Create()
            {
                Arrival instance = new Arrival();

                // コスト情報
                instance.m_Cost.Set("1", 1);
                // Only Create fills m_Cost with one of "1" and one of "3"; the bare constructor
                // leaves it as a new CostInfo.
                instance.m_Cost.Set("3", 1);

                return instance;
            }

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルタイプ取得
			/// </summary>
			//---------------------------------------------------------------------
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsPlayEffect()
			{
				return true;
			}

            //---------------------------------------------------------------------
            /// <summary>
            /// カットイン再生判断
            /// </summary>
            //---------------------------------------------------------------------
            public override bool IsTelopCutIn()
            {
                return true;
            }

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキルを発動するか判定する
			/// (汎用型用メソッド)
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
                // 1度発動したらメインフェイズになるまでは発動してはいけない
                if (m_IsExecute)
                {
                    // The reset happens on a MAIN-phase check, and that call still returns false;
                    // the next check is the first that can pass.
                    if (state_info.Phase == StateInfo.PHASE.MAIN)
                    {
                        m_IsExecute = false;
                    }

                    return false;
                }

				// フェイズ 
				if ((state_info.Phase == StateInfo.PHASE.BATTLE ||
					 state_info.Phase == StateInfo.PHASE.DEFENSE) == false)
				{
					return false;
				}
                // 手札にいるか
				if (Info.Position != CardInfo.POSITION.HAND)
				{
					return false;
				}
                // キャラクターエリアに空きスペースないかな
                if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                {
                    // Count at Defines.CHARA_PLACE_MAX leaves no room for the card.
                    return false;
                }
                // キャラクターエリアに「172」「173」があったらアウト
                foreach (CardInfo card in current_player.CharacterCard)
                {
                    if (card.SysID == "172")
                    {
                        return false;
                    }
                    if (card.SysID == "173")
                    {
                        return false;
                    }
                }
                // コスト支払えるか
                if (BattleUtility.IsExistPayCost(current_player.EnergyCard, m_Cost, true) == false)
                {
                    return false;
                }

				// The flags track colours "1" and "3" among bullet cards; a colour "5" card ends
				// the scan with true at once.
				bool b_flag = false; // 青
				bool r_flag = false; // 赤

                // The bullet cards, not the energy cards, are scanned for colours here; the energy
                // was checked against the cost above.
                foreach (CardInfo card in current_player.BulletCard)
                {
                    // どっちかがレインボーだったらOK
                    if (card.Color == "5")
                    {
                        return true;
                    }
                    else
                    {
                        if (card.Color == "1")
                        {
                            b_flag = true; // 青があった
                        }
                        else if (card.Color == "3")
                        {
                            r_flag = true; // 赤があった
                        }
                    }
                }
                // 青と赤それぞれのカードが存在するか
                if (r_flag && b_flag)
                {
                    // Without a "5", both colours are needed: bullets "1" and "3" pass, two "1"
                    // cards fail.
                    return true;
                }

                return false;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
                // Set before the flow starts, so every path, including a cancel in the confirm
                // window or a declined log, uses up the skill until the next MAIN phase.
                m_IsExecute = true;
                m_SelectCard = Info;

                // When IsOperationPlayer is true the confirm window is shown; otherwise the skill
                // waits in CONNECT_WAITING for a log.
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.CONFIRM;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }

				return true;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中, 終了時はtrueを返す
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				// True only from END; each call handles one state.
				bool ret = false;

				switch (m_State)
				{
				case STATE.CONFIRM: // 確認ウィンドウ表示

                    // Fades in only when no fade is active, so a running fade is not restarted.
                    if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                    }
                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_0173_AddSkillText"));
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                    // The Next button is made INVALID while the window waits and set to DECIDE in
                    // PAY_COST for the payment step.
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

                    // Callbacks only set m_State; CONFIRM_WAIT has no case, so Update idles until
                    // a button is pressed. Cancel goes to END without a fade of its own, and END
                    // does the fade-out.
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                    {
                        // キャンセル
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        m_State = STATE.END;
                    });
                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                    {
                        // スキルを使いたい
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        Field.Instance.m_FieldUI.FadeOut(null,0.2f);
                        m_State = STATE.PAY_COST;
                    });

                    m_State = STATE.CONFIRM_WAIT;               
					break;

                case STATE.PAY_COST: // エナジー支払い開始
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

                    // Starts energy selection for m_Cost with this card as the payer and the
                    // hero's player type; PAY_COST_WAIT then drives it.
                    m_EnergyPayFlow.Init(phase, 
                                         current_player, 
                                         current_player.HeroCard.PlayerType,
                                         m_SelectCard,
                                         m_SelectCard.Card,
                                         true,
                                         m_Cost,
                                         true);
                    m_State = STATE.PAY_COST_WAIT;
                    break;

                case STATE.PAY_COST_WAIT: // エナジー支払い
                    {
                        // The Next click flag is passed to the payment flow on every Update; any
                        // result but COMPLETE keeps waiting in this state.
                        bool is_click = Field.Instance.m_IsNextClick;
                        PhaseBase.EnergyPayFlow.ENERGY_PAY ret_pay = m_EnergyPayFlow.Update(is_click);

                        if (ret_pay == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE)
                        {
                            m_HandToBattle.StartFlow();
                            m_HandToBattle.m_SelectHandIndex = Info.PosIndex; // 煙の関係で選んだカードを最初に

                            m_State = STATE.HAND_TO_BATTLE;
                        }
                    }
                    break;

                case STATE.HAND_TO_BATTLE: // 手札からバトルへ
                    if (m_HandToBattle.UpdateFlow(Info, current_player) == true)
                    {
                        m_State = STATE.SKILL_CHECK;
                    }
                    break;

                case STATE.SKILL_CHECK:
                    // 割込みスキルチェック
                    if (m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player) == true)
                    {
                        // The counter runs only when SkillFlow finds an interrupting skill;
                        // otherwise the skill ends after the card is placed.
                        m_SkillFlow.StartAppearCounter(phase, StateInfo, current_player, target_player);
                        m_State = STATE.SKILL_UPDATE;
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                    break;

				case STATE.SKILL_UPDATE:
					if (m_SkillFlow.UpdateCounter() == true)
					{
						m_State = STATE.END;
					}
					break;

                case STATE.CONNECT_WAITING: // 接続待機
                    // Outside PvP the AI decides here and adds its log, which GetLog below may
                    // return in this same Update.
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo ai_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                        if (ai_log != null)
                        {
                            PlayLog.Instance.AddLog(ai_log);
                        }
                    }
                    // Starts the clock for the current player whenever it is stopped.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop() == true)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
                    }

                    // ログが渡されたら
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    // With no log, the state stays the same for the next Update.
                    if (log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        // A SKILL log is kept and read; any other log type goes to
                        // phase.CommonPlayLogSetting, and the state stays in CONNECT_WAITING.
                        if (log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            PlayLogInfo = log; // 保持しておく
                            // The first energy slot decides: -1, which AIPlayLog leaves when it
                            // picks no energy, ends the skill; any index rebuilds the payment flow
                            // with the stored log.
                            if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX] != -1)
                            {
                                // Gets the player type from IsType() and passes the stored log as
                                // a final argument, where the call in PAY_COST uses
                                // HeroCard.PlayerType and no log.
                                m_EnergyPayFlow.Init(phase,
                                         current_player,
                                         current_player.IsType(),
                                         m_SelectCard,
                                         m_SelectCard.Card,
                                         true,
                                         m_Cost,
                                         true,
                                         PlayLogInfo);

                                // Joins the local path at PAY_COST_WAIT, so placing the card and
                                // the interrupt check run the same way for both sides.
                                m_State = STATE.PAY_COST_WAIT; // 応答があったらとりあえずPAY_COST_WAITへ
                            }
                            else
                            {
                                // A declined log ends the skill with no payment or placement,
                                // though Start has already marked it used.
                                m_State = STATE.END;
                            }
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(log);
                        }
                    }
                    break;

				case STATE.END: // 終了
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    // On the cancel path this is the only fade-out, since the red callback does
                    // not fade.
                    Field.Instance.m_FieldUI.FadeOut(null,0.2f);
                    ret = true;
					break;

				default:
					break;
				}

				return ret;
			}

            // --------------------------------------------------------------------
            /// <summary>
            /// スキルAIの行動を記録
            /// </summary>
            // --------------------------------------------------------------------
            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // The first slot starts at -1, so a log with no fitting energy reads as declined
                // in CONNECT_WAITING.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX] = -1;

                // Candidates are indices into EnergyCard that GetPayCostCardList returns for
                // m_Cost.
                List<int> indexList = current_player.GetPayCostCardList(current_player.EnergyCard, m_Cost, true);

                // 青と赤の順で選択
                int b_flag = 0;
                // These are counters that each reach at most 1; their sum picks the slot, so the
                // first pick goes to slot 3 and the second to slot 4.
                int r_flag = 0;
                foreach(int index in indexList)
                {
                    // Picks the first "1" and the first "3" in list order; e.g. indices 2, 5, 7
                    // with colours "3", "1", "1" give slot 3 = 2 and slot 4 = 5, and 7 is left
                    // unused.
                    if (b_flag == 0 && 
                        current_player.EnergyCard[index].Color == "1")
                    {
                        // SetFlag marks the same index in the log that the Param slot records.
                        ai_log.SetFlag(index, true);
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX + b_flag + r_flag] = index;
                        b_flag++;
                    }
                    else if (r_flag == 0 && 
                             current_player.EnergyCard[index].Color == "3")
                    {
                        ai_log.SetFlag(index, true);
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX + b_flag + r_flag] = index;
                        r_flag++;
                    }
                }
            }
		}

        //---------------------------------------------------------------------
		/// <summary>
		/// エナジーレスト
		/// </summary>
		//---------------------------------------------------------------------
        public class EnergyRest : SkillBase
        {
			//---------------------------------------------------------------------
			/// <summary>
			/// 状態を保持する変数たち
			/// </summary>
			//---------------------------------------------------------------------
			private bool m_IsExecute = false;

			//---------------------------------------------------------------------
			/// <summary>
			///  インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public EnergyRest()
			{
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
            public static SkillBase Create()
            {
                // EnergyRest fires once in the CHARGE phase for a card in the energy area and
                // stays spent until Stop.
                return new EnergyRest();
            }

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルタイプ取得
			/// </summary>
			//---------------------------------------------------------------------
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ENERGYREST;
			}

            //---------------------------------------------------------------------
            /// <summary>
            /// スキルエフェクト再生
            /// </summary>
			//---------------------------------------------------------------------
			public override bool IsPlayEffect()
			{
				return true;
			}

            //---------------------------------------------------------------------
            /// <summary>
            /// カットイン再生判断
            /// </summary>
			//---------------------------------------------------------------------
			public override bool IsTelopCutIn()
			{
				return true;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキルを発動するか判定する
			/// (汎用型用メソッド)
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if (m_IsExecute)
				{
					return false;
				}
                // エナジーにいるか
                if (Info.Position != CardInfo.POSITION.ENERGY)
				{
					return false;
				}
				// フェイズ 
                if (state_info.Phase != StateInfo.PHASE.CHARGE)
				{
					return false;
				}

				// True only for a card in the energy area during CHARGE, and only while unspent.
				return true;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
                // Start only checks the flag and changes no state.
                if (m_IsExecute == false)
                {
                    return true;
                }

                return false;
			}

            //---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中, 終了時はtrueを返す
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				// Finishes on the first Update; its only work is marking the skill spent, so
				// IsExecute refuses until Stop.
				bool ret = true;

                m_IsExecute = true;

				return ret;
			}


            //---------------------------------------------------------------------
		    /// <summary>
		    /// 効果停止
		    /// </summary>
		    //---------------------------------------------------------------------
		    public override void Stop()
		    {
                // Stop is the only place that re-arms the skill.
                m_IsExecute = false;
            }
        }

		//---------------------------------------------------------------------
		/// <summary>
		/// 常時
		/// </summary>
		//---------------------------------------------------------------------
		public class Eternity : SkillBase
		{
			//---------------------------------------------------------------------
			/// <summary>
			/// スキルフロー状態遷移
			/// </summary>
			//---------------------------------------------------------------------
			private enum STATE
			{
				NONE = 0, // 無効値
				PRESSURE = 1, // 圧倒する
				RELEASE = 2, 
				END = 3, // 終了
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// 状態を保持する変数たち
			/// </summary>
			//---------------------------------------------------------------------
			private STATE m_State = STATE.NONE;
			/// <summary>
			/// Set after the first PRESSURE and never cleared in this class, so IsTelopCutIn asks
			/// for a cut-in only until pressure has been applied once.
			/// </summary>
			private bool m_IsExecuteTelop = false;
			/// <summary>
			/// Stored by Start for ExecPressure; while it is null, Stop skips the release.
			/// </summary>
			protected Player m_CurrentPlayer;
			/// <summary>
			/// Whether this skill has pressure applied; IsExecute compares it with the card's
			/// position and phase to decide if a change is due.
			/// </summary>
			bool m_IsPressure = false;

			//---------------------------------------------------------------------
			/// <summary>
			///  インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public Eternity()
			{
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public static SkillBase Create()
			{
				return new Eternity();
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルタイプ取得
			/// </summary>
			//---------------------------------------------------------------------
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ETERNITY;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsPlayEffect()
			{
				return true;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// カットイン再生判断
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsTelopCutIn()
			{
				return !m_IsExecuteTelop;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルを発動するか判定する
			/// (汎用型用メソッド)
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
                // 場にいるか
				if (Info.Position != CardInfo.POSITION.CHARACTER)
				{
                    // IsExecute asks for a toggle: true when the field state and m_IsPressure
                    // disagree, e.g. on the field in MAIN with no pressure, or off the field or
                    // outside MAIN with pressure still on.
                    if (m_IsPressure == true) return true;// 圧倒していたら解除する
					return false;
				}
                // フェーズをチェック
				if (state_info.Phase != StateInfo.PHASE.MAIN)
				{
					// Mainフェーズでない
                    if (m_IsPressure == true) return true;// 圧倒していたら解除する

					return false;
				}
                // 圧倒されてたらはじく
				if (m_IsPressure == false)
                    return true; //まだされてないなら圧倒する
                else
                    return false; //されてるなら圧倒をやめる
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
                // Stored because Stop and ExecPressure take no player; the direction then comes
                // from m_IsPressure alone, so off applies pressure and on releases it.
                m_CurrentPlayer = current_player;

                if(m_IsPressure == false)
				    m_State = STATE.PRESSURE;
                else
                    m_State = STATE.RELEASE;

				return true;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中, 終了時はtrueを返す
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
                {
				case STATE.PRESSURE:
					// Only cards in the hand at this moment are changed; a card reaching the hand
					// later is not covered until the next call.
					ExecPressure(true);
					m_IsExecuteTelop = true;

                    // Recorded after the hand update, so the next IsExecute in MAIN on the field
                    // returns false, and only a move off the field or out of MAIN asks for
                    // RELEASE.
                    m_IsPressure = true;
                    
					m_State = STATE.END;
					break;
	
		        case STATE.RELEASE:
					// RELEASE clears the same hand cards and marks pressure off, so the next check
					// on the field in MAIN asks for PRESSURE again.
					ExecPressure(false);

					m_IsPressure = false;

					m_State = STATE.END;
					break;

				case STATE.END: // 終了
					ret = true;
					break;

				default:
					break;
				}

				return ret;
			}

			//---------------------------------------------------------------------
		    /// <summary>
		    /// 効果停止
		    /// </summary>
		    //---------------------------------------------------------------------
		    public override void Stop()
            {
                // その場で解除(キャラが死んだらNoneで終了するため)
                m_State = STATE.END;

				// Releases every matching hand card once Start has stored a player, but
				// m_IsPressure keeps its value, so a later IsExecute off the field with it still
				// true asks for RELEASE again.
				if (m_CurrentPlayer != null)
				{
					ExecPressure(false);
				}
            }

			/// <summary>
			/// Sets or clears PRESSURE on each hand card with SysID "172" or "173", skipping the
			/// card whose UID is this skill's own; it reads m_CurrentPlayer, so Start must have run
			/// first.
			/// </summary>
			void ExecPressure(bool is_pressure)
			{
				foreach (CardInfo info in m_CurrentPlayer.HandCard)
				{
					if (info.UID == Info.UID) continue;

					if (info.SysID == "172")
					{
						info.SetState(CardInfo.STATE.PRESSURE, is_pressure);
					}
					else if (info.SysID == "173")
					{
						info.SetState(CardInfo.STATE.PRESSURE, is_pressure);
					}
				}
			}

			//---------------------------------------------------------------------
            /// <summary>
            /// リセット
            /// </summary>
            //---------------------------------------------------------------------
            public override void Reset()
            {
                // Reset only returns the state to NONE; m_IsPressure and any PRESSURE set on hand
                // cards stay as they are.
                m_State = STATE.NONE;
			}
        }


		//---------------------------------------------------------------------
		/// <summary>
		/// DefaultActivated
		/// </summary>
		//---------------------------------------------------------------------
		public class Activated : SkillBase
		{
			//---------------------------------------------------------------------
			/// <summary>
			/// 状態遷移ステップ
			/// </summary>
			//---------------------------------------------------------------------
			private enum STATE
			{
				NONE						= 0,                    // 無効値
				LIFE_TO_HAND				= 1,					// ライフを手札へ
				POWER_UP					= 2,					// パワーアップ
				CONNECT_WAITING				= 3,					// 接続待機
				FADE_OUT					= 4,					// フェードアウト
				END							= 5,					// 終了
			}

			LifeDrawToHand						m_LifeDrawToHand = new LifeDrawToHand();	// ライフ1ドロー

			private const int LIFE_NUM = 1;							// 手札に加える数
			/// <summary>
			/// After the draw, 3 or fewer life cards allow the power-up: e.g. 4 before the draw
			/// leaves 3 and qualifies, while 5 leaves 4 and ends without it.
			/// </summary>
			private const int LIFE_BORDER = 3;						// パワーアップするライフ枚数の境界値
	        private STATE m_State;									// 状態
	        Player m_CurrentPlayer;									// 自分のプレイヤー
		    /// <summary>
		    /// Set in POWER_UP; Stop removes the added skills only when this is true and the state
		    /// is END.
		    /// </summary>
		    private bool m_IsUpParam;								// 発動成功してるかフラグ
		    private StateInfo m_StateInfo;							// エンドフェイズまでスキルが発動しない時の対策用フラグ
		    /// <summary>
		    /// Position in Info.SkillList where DoubleStrike lands, captured before its Add.
		    /// </summary>
		    private int m_AddDoubleStrikeIndex;						// 重複発動防止用
			/// <summary>
			/// Position where DoubleAttack lands, one past the DoubleStrike slot.
			/// </summary>
			private int m_AddDoubleAttackSkillIndex;				// 重複発動防止用

            //---------------------------------------------------------------------
            /// <summary>
            /// Activated インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public Activated()
            {
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// Activated インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public static SkillBase Create()
            {
                return new Activated();
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// スキルタイプ取得
            /// </summary>
            //---------------------------------------------------------------------
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsPlayEffect()
			{
				return false;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中か判定
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsRunning(Player current_player, Player target_player)
			{
				// Every state but NONE, including END, counts as running until Stop.
				if (m_State != STATE.NONE)
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// 効果を発動できるか
			/// </summary>
			//---------------------------------------------------------------------
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
			    // Stored on every check, even when the check is refused.
			    m_StateInfo = state_info;

				// While idle the checks run in order: owner's turn, common activated limits, MAIN
				// phase, the card on the character area, then at least two life cards.
				if (m_State == STATE.NONE)
				{
                    // 所有者のターンか
			        if (IsCurrentTurn(state_info, current_player) == false)
			        {
			            return SetReady(false);
			        }
					// 起動型共通制限
					if (IsEnableSkill(current_player, target_player) == false)
					{
						return SetReady(false);
					}
					// フェイズ
					if (state_info.Phase != StateInfo.PHASE.MAIN)
					{
						return SetReady(false);
					}
                    // 場に出ているかどうか
					if (Info.Position != CardInfo.POSITION.CHARACTER)
					{
						return SetReady(false);
					}
                    // わたしのライフが2枚以上あるかな
                    if (current_player.LifeCard.Count <= 1)
                    {
                        return SetReady(false);
                    }

					return SetReady(true);
				}
			    else
			    {
                    // Once started, the skill answers true only at turn end; Start then finds a
                    // state other than NONE, calls Stop and returns false.
                    if (IsEndTurn(state_info) == false)
                    {
                        return SetReady(false);
                    }
			    }

				return true;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == STATE.NONE)
				{
					PlayLogInfo = log;
                    m_CurrentPlayer = current_player;
                    // Mathf.Min keeps the draw within the life count, e.g. Min(2, 1) = 1.
                    m_LifeDrawToHand.StartFlow(Mathf.Min(current_player.LifeCard.Count, LIFE_NUM));
                    m_State = STATE.LIFE_TO_HAND;
                    SetReady(false);

                    return true;
				}
				else
				{
					Stop();
				}

				return false;
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// スキル進行中, 終了時はtrueを返す
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
				{
				case STATE.LIFE_TO_HAND:
                    if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player) == true)
                    {
                        // The power-up needs the hero's FeatureID to pass
                        // CardTable.IsFeatureSaiyajin and LIFE_BORDER or fewer lives after the
                        // draw; otherwise END comes with m_IsUpParam false, and Stop only resets
                        // the state.
                        if (CardTable.IsFeatureSaiyajin(current_player.HeroCard.FeatureID) == true &&
                            current_player.LifeCard.Count <= LIFE_BORDER)
                        {
                            m_State = STATE.POWER_UP;
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                    }
					break;

                case STATE.POWER_UP: // 相棒力アップ
                    {
                        // No stat is changed in this state; the effect comes from the two skills
                        // attached below.
                        m_IsUpParam = true;
                        EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_UPPDER_FIELD, Info.Card.gameObject, Info.Card.GetCardEffectRot());
                        DSM.Play("SE", "20_skill_powerup");

                        // // 重複発動防止
                        {
    						SkillBase.ExecutedInfo executedInfo = new SkillBase.ExecutedInfo();
                            executedInfo.CardInfo = Info;

                            // Captured before the Add; e.g. with 4 skills DoubleStrike lands at
                            // position 4 with Index 5, and DoubleAttack then lands at 5 with Index
                            // 6.
                            m_AddDoubleStrikeIndex = Info.SkillList.Count;


                            // Built with new rather than Create, so Skill_NA_0169's SetParam call
                            // is not made on it.
                            Battle.Skill_NA_0169.DoubleStrike passiveSkill = new Battle.Skill_NA_0169.DoubleStrike();
                            passiveSkill.ID = ID;
                            passiveSkill.Card = Info.Card;
                            passiveSkill.Index = Info.SkillList.Count + 1;
                            passiveSkill.TextLabel = "Battle_Skill_0062_AddSkillText";
                            passiveSkill.Info = Info;

                            Info.SkillList.Add(passiveSkill);
                            // Each attached skill gets one ExecutedList entry, two in all, which
                            // Stop's loops count down.
                            ExecutedList.Add(executedInfo);
                        }

						// // 重複発動防止
						{
							SkillBase.ExecutedInfo executedInfo = new SkillBase.ExecutedInfo();
							executedInfo.CardInfo = Info;

							m_AddDoubleAttackSkillIndex = Info.SkillList.Count;


							Battle.Skill_NA_0130.DoubleAttack passiveSkill = new Battle.Skill_NA_0130.DoubleAttack();
							passiveSkill.ID = ID;
							passiveSkill.Card = this.Card;
							passiveSkill.Index = Info.SkillList.Count + 1;
							passiveSkill.TextLabel = "Battle_Skill_0130_AddSkillText";
							passiveSkill.Info = Info;

							Info.SkillList.Add(passiveSkill);
							ExecutedList.Add(executedInfo);
						}

                        // FADE_OUT waits for the field fade before END.
                        m_State = STATE.FADE_OUT;
                    }
                    break;

                case STATE.FADE_OUT: // カットイン終了待ち
                    if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                    {
                        m_State = STATE.END;
                    }
                    break;

				case STATE.END: // 終了
					ret = true;
					break;

				default:
					break;
				}

				return ret;
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// 効果停止
            /// </summary>
            //---------------------------------------------------------------------
            public override void Stop()
            {
                // Only a flow that passed POWER_UP and reached END removes skills; from any other
                // state Stop just returns to NONE.
                if (m_State == STATE.END && m_IsUpParam == true) // 発動成功したかな
                {
                    // エンドターンで消えるようにする
                    if (ExecutedList.Count > 0)
                    {
                        // Each loop goes through every entry, not just the one it added. The first
                        // loop can empty ExecutedList so the second loop does nothing, and removal
                        // by saved position depends on the list not having shifted.
                        // The added skills go whether Stop runs at turn end or earlier, since the
                        // flag cleared below ends the effect.
                        for (int i = ExecutedList.Count - 1; i >= 0; i--)
                        {
                            // With the two entries from POWER_UP this loop runs twice at
                            // m_AddDoubleStrikeIndex: the first RemoveAt takes DoubleStrike, and
                            // the second takes DoubleAttack, which has shifted into that position.
                            Info.SkillList.RemoveAt(m_AddDoubleStrikeIndex);
                            ExecutedList.RemoveAt(i);
                        }
                        for (int i = ExecutedList.Count - 1; i >= 0; i--)
                        {
                            Info.SkillList.RemoveAt(m_AddDoubleAttackSkillIndex);
                            ExecutedList.RemoveAt(i);
                        }
                    }

                    m_IsUpParam = false;
                }

                m_State = STATE.NONE;
            }

            //---------------------------------------------------------------------
            /// <summary>
            /// リセット
            /// </summary>
            //---------------------------------------------------------------------
            public override void Reset()
            {
                // Reset is Stop, so resetting a finished power-up also removes its skills.
                Stop();
            }
        }


		//---------------------------------------------------------------------
		/// <summary>
		/// 二撃の連撃（以下略
		/// </summary>
		//---------------------------------------------------------------------
		public class DoubleStrike : DefaultAttack
		{
			/// <summary>
			/// One strike, added in PlaySkillEffect, taken back in Stop and reported by
			/// ExpectationStrike.
			/// </summary>
			const int STRIKE_UP_PARAM = 1;

			//---------------------------------------------------------------------
			/// <summary>
			/// DoubleStrike インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public DoubleStrike()
			{
			}


			//---------------------------------------------------------------------
			/// <summary>
			/// DoubleStrike インスタンス作成
			/// </summary>
			//---------------------------------------------------------------------
			public static SkillBase Create()
			{
				DoubleStrike instance = new DoubleStrike();
				// Only this factory calls SetParam; Activated above attaches Skill_NA_0169's
				// DoubleStrike instead of this class.
				instance.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);

				return instance;
			}


			//---------------------------------------------------------------------
			/// <summary>
			/// スキルエフェクト再生
			/// </summary>
			//---------------------------------------------------------------------
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
				CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
				// For example, Strike 1 becomes 2 here and returns to 1 in Stop, as long as each
				// play is matched by one Stop.
				Info.Strike += STRIKE_UP_PARAM;
				Info.IsUpdateParam = true;
			}


			//---------------------------------------------------------------------
			/// <summary>
			/// 効果停止
			/// </summary>
			//---------------------------------------------------------------------
			public override void Stop()
			{
				CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
				Info.Strike -= STRIKE_UP_PARAM;
				Info.IsUpdateParam = true;

				base.Stop();
			}

			//---------------------------------------------------------------------
			/// <summary>
			/// 効果予想ストライク数取得
			/// </summary>
			//---------------------------------------------------------------------
			override public int ExpectationStrike()
			{
				// Reports the same one-strike gain that PlaySkillEffect applies.
				return STRIKE_UP_PARAM;
			}
		}

	}
}
