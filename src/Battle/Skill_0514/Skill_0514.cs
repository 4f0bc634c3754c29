/*
 * Two skills for one card. Place is a state machine: IsExecute moves it from NONE to PLACE_EXEC,
 * Start records the acting player and moves it to FADE, and Update then advances one state per
 * call until END, where it returns true. In Update, the acting side chooses an opposing character
 * through TargetCharaToBreak and sends the chosen index in Param slot 3 of the skill log. The
 * other side waits for that log and replays the same index. Attack sets up a fixed power-up with
 * SetParam and fires when a drop-zone card matches TARGET_CHARA_ID; it then clears its two flags
 * on Stop or once the battle phase ends.
 */
using UnityEngine;
using System.Linq;

namespace Battle.Skill_0514
{
    // 場
    public class Place : DefaultPlace
    {
        /// <summary>
        /// IsSkillExecute compares the current player's character count against this value, so
        /// counts 0 to 2 fail and 3 or more pass.
        /// </summary>
        private const int CHARA_BORDER = 3;          // 孫悟空 = 3枚条件
        /// <summary>
        /// Passed as the count to both StartFlow calls, but only m_SelectCharaIndex[0] is written
        /// to or read from the log, so the logging covers a single pick.
        /// </summary>
        private const int DROP_NUM = 1;     // ドロップに送る枚数

        // スキル状態
        public enum STATE : int
        {
            /// <summary>
            /// Order used by the code: NONE to PLACE_EXEC in IsExecute, to FADE in Start, then
            /// CHARA_BREAK or CHARA_BREAK_WAITING in Update, and finally END.
            /// </summary>
            NONE = 0,           // なし
            PLACE,              // スキル作成
            PLACE_EXEC,         // スキル発動
            FADE,               // 画面暗化
            CHARA_BREAK,        // バトルフィールドのキャラの選択と移動
			CHARA_BREAK_WAITING,                // バトルフィールドのキャラの選択と移動 通信待ち
            END,                // 終了検査
        }
        /// <summary>
        /// Starts at NONE by default; Stop and Reset both put it back there, and AlreadyDone jumps
        /// it to END.
        /// </summary>
        private STATE m_State;

        /// <summary>
        /// Set in Start. IsSkillExecute reads it, so it must not run before Start.
        /// </summary>
        private Player m_CurrentPlayer;     // コンボ検査用

        // スキルのパラメータ
        public enum SKILL_PARAM_0514 : int
        {
            /// <summary>
            /// Slot 3 of PlayLogInfo.Param carries the chosen opposing character index between the
            /// two sides; -1 means no character was chosen.
            /// </summary>
            SELECT_CHARACTER_INDEX = 3,         // 移動するキャラクタ選択
        }

        private int m_ExecTurn;                 // スキルを実行したターン

        // バトル中の　バトルフィールドのキャラの選択と移動
        private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

        public Place() { }
        public static SkillBase Create() { return new Place(); }

        // スキルの特性による実行可能検査
        protected override bool IsSkillExecute()
        {
            // フェーズ検査
            if (!IsPlaceSkill(StateInfo))
            {
                // Checks run in order and the first failure returns false; the phase test uses the
                // skill's own StateInfo, not a passed-in state.
                return false;
            }

            // カラー検査
            if (m_CurrentPlayer.HeroCard.Color != "4") { return false; }

            // カードの特性検査
            if (!CardTable.IsFeatureSaiyajin(m_CurrentPlayer.HeroCard.FeatureID))
            {
                return false;
            }

            // フィールドバレットにいるキャラの検査
            if (m_CurrentPlayer.CharacterCard.Count < CHARA_BORDER)
            {
                // With a CHARA_BORDER of 3, a player with 2 field characters stops here.
                return false;
            }

            return true;
        }
        
        // スキルエフェクト状態
        protected override bool IsPlayEffectState() { return true; }

        // エフェクト発動
        public override void PlaySkillEffect()
        {
            // Plays SKILL_EXEC on this card's object with its effect rotation and a final argument
            // of 0.
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject, Card.GetCardEffectRot(), 0f);
        }
        
        // スキル発動検査
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Only NONE and PLACE_EXEC answer here; from FADE onward this returns false, so the
            // skill cannot restart until Stop returns it to NONE.
            if (m_State == STATE.NONE)
            {
                // スキル検査
                if(!IsPlaceSkill(state_info))
                {
                    return false;
                }

                // Stored but not read anywhere else in this class.
                m_ExecTurn = state_info.Turn;

                m_State = STATE.PLACE_EXEC;

                return true;
            }
            else if(m_State == STATE.PLACE_EXEC)
            {
                // Keeps answering true until Start moves the skill out of PLACE_EXEC.
                return true;
            }

            return false;
        }
        
        // ロジック開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // スキル実行者の取得
            m_CurrentPlayer = current_player;

            // m_CurrentPlayer is assigned before the state test, so it is updated even when Start
            // returns false.
            if (m_State == STATE.PLACE_EXEC)
            {
                m_State = STATE.FADE;

                return true;
            }

            return false;
        }

        // ロジック更新
        public override bool Update(
            PhaseBase phase, Player current_player, Player target_player)
        {
            // Stays false in every state except END once the fade is inactive; the caller keeps
            // calling Update while it is false.
            bool isStop = false;

            switch (m_State)
            {
                case STATE.FADE:
                    // After the loop this equals target_player.CharacterCard.Count; for example, 2
                    // opposing characters give 2, while 0 sends the flow straight to END.
                    int targetCharaCnt = 0;
                    for (int i = 0; i < target_player.CharacterCard.Count; i++)
                    {
                        // Opposing characters are raised to the BattleTop layer so they show above
                        // the fade. The END state restores them to Default.
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        targetCharaCnt++;
                    }


                    // Only the acting player creates the log. The other side receives it over the
                    // network.
                    if (StateInfo.PlayPlayerID == current_player.Info.ID)
                    {
                        // ログの作成
                        PlayLogInfo = new PlayLogInfo(
                            StateInfo);
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
                    }

                    // With no opposing characters there is nothing to break, so the flow goes
                    // straight to END.
                    if (targetCharaCnt > 0)
                    {
                        // The acting side starts the fade and an interactive flow; the replay side
                        // in CHARA_BREAK_WAITING calls StartFlow with the first and third
                        // arguments false, while DROP_NUM, -1 and the ENERGY position are the same
                        // on both sides.
                        if (StateInfo.PlayPlayerID == current_player.Info.ID)
                        {
                            // 画面暗化開始
                            Field.Instance.m_FieldUI.FadeIn(0.4f);

                            m_TargetCharaToBreak.StartFlow(
                                true, DROP_NUM, true, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            m_State = STATE.CHARA_BREAK;
                        }
                        else
                        {
                            // The non-acting side does no fade here and waits for the acting
                            // side's log.
                            m_State = STATE.CHARA_BREAK_WAITING;
                        }
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                    break;
    			
    			// 選択が終わるまで
                case STATE.CHARA_BREAK_WAITING:
    				// Outside PvP the non-acting side writes its own skill log with index -1,
    				// meaning no selection. The receive below then picks this entry up.
    				if(!Setting.Instance.m_IsPvp){
    					PlayLogInfo log_clone = new PlayLogInfo(
    						StateInfo.Clone()
    					);

    					// このスキルをロジックログに記録する
    					log_clone.LogStateInfo.PlayPlayerID = current_player.Info.ID;
    					log_clone.LogType = PlayLogInfo.TYPE.SKILL;

    					// Writing -1 to slot 3 makes the replay below set m_SelectCharaIndex[0] to
    					// -1, which the fade-out callback treats as nothing selected.
    					log_clone.Param[(int)SKILL_PARAM_0514.SELECT_CHARACTER_INDEX] = -1;

    					PlayLog.Instance.AddLog(log_clone);
    				}
    				
    				// チェスクロック
    				if(ChessClock.Instance.IsStop())
    				{
    					// This side's clock runs only while it waits, and it stops as soon as any
    					// log is received.
    					ChessClock.Instance.CountStart(Info.PlayerType);
    				}
    				
					// スキル記録を受け取る
					PlayLogInfo get_log = PlayLog.Instance.GetLog();
    				// Non-skill logs received while waiting are passed to the phase handler, so
    				// other game actions keep flowing.
    				if(get_log != null){
    					// チェスクロック
    					ChessClock.Instance.StopTime();
						if (get_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							// The received log replaces PlayLogInfo, so CHARA_BREAK later checks
							// IsPlayPlayerLog against it and does not send it again.
							PlayLogInfo = get_log;

                            // スキル発動準備
                            m_TargetCharaToBreak.m_SelectCharaIndex[0] =
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0514.SELECT_CHARACTER_INDEX];
                            m_TargetCharaToBreak.StartFlow(
                                false, DROP_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                            m_State = STATE.CHARA_BREAK;
						}
						else
						{
							// 他のゲームログ処理を行う
							phase.CommonPlayLogSetting(get_log);
						}
    				}
                    break;
    			
    			// バトルフィールドのキャラの選択
                case STATE.CHARA_BREAK:

                    // キャラ選択処理
                    if (m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
                    {
                        // UpdateFlow returns true once the choice is finished. Only the side that
                        // owns the log writes the chosen index and sends it, so a replayed log is
                        // never added a second time.
                        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                        {
                            // 選択されたキャラを記録する
                            PlayLogInfo.Param[(int)SKILL_PARAM_0514.SELECT_CHARACTER_INDEX] =
                                m_TargetCharaToBreak.m_SelectCharaIndex[0];
                            PlayLog.Instance.AddLog(PlayLogInfo);
                        }

                        // 画面暗化終了
                        Field.Instance.m_FieldUI.FadeOut(() =>
                        {
                            // キャラが選択された場合
                            if (m_TargetCharaToBreak.m_SelectCharaIndex[0] != -1)
                            {
                                // エナジーのレイヤーを戻す
                                for (int i = 0; i < target_player.EnergyCard.Count; i++)
                                {
                                    // Runs in the fade-out callback, and only when a character was
                                    // selected; otherwise the energy layers are left as they are.
                                    target_player.EnergyCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }
                            }
                        }, 0f);

                        // END is set right away rather than inside the callback; END then polls
                        // IsFadeActive before it finishes.
                        m_State = STATE.END;
                    }
                    break;

                // スキル終了処理
                case STATE.END:
                    // 画面フェード終了
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        // Every opposing character is reset to the Default layer and loses DIM,
                        // whether or not it was changed during the flow.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                        }
                        isStop = true;
                    }
                    break;
            }
            return isStop;
        }
        // ロジック停止
        public override void Stop()
        {
            // Only the state is reset; m_TargetCharaToBreak and PlayLogInfo keep their contents
            // until the next run overwrites them.
            m_State = STATE.NONE;
        }

        // リセット処理
        public override void Reset()
        {
            Stop();
        }

        // 利用後
        public override void AlreadyDone()
        {
            // Jumping to END restores layers and DIM next update without showing the selection.
            m_State = STATE.END;
        }
    }

    // 攻撃時
    public class Attack : DefaultAttack
    {
        /// <summary>
        /// Create passes these to SetParam as draw count 0 and power increase 8000, with
        /// TARGET_TYPE NONE, target 0 and DRAW_TYPE HAND.
        /// </summary>
        private const int DRAW_PARAM = 0;           // 引く枚数
        private const int POWER_UP_PARAM = 8000;    // パワー上昇値
        /// <summary>
        /// Each drop card's CharaID is tested against this value with CardTable.IsContainChar.
        /// </summary>
        private const string TARGET_CHARA_ID = "孫悟空";    // 対象キャラ名

        // ターン比較用
        private bool m_IsAttackDone;      // 比較用で実行判知を使わないターンがある
        /// <summary>
        /// Set only when a drop-zone match is found; it keeps the second branch of IsExecute
        /// returning true while the effect runs.
        /// </summary>
        private bool m_IsExecute;

        public Attack() { }
        public static SkillBase Create()
        {
            Attack attack = new Attack();
            attack.SetParam(
                DRAW_PARAM, POWER_UP_PARAM,
                DefaultAttack.TARGET_TYPE.NONE, 0,
                DefaultAttack.DRAW_TYPE.HAND);

            return attack;
        }

        // スキル実行検査
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // The first branch runs once per cycle: m_IsAttackDone is set even when no drop card
            // matches, so the drop zone is not scanned again until the flags are reset.
            if (m_DefState == DEF_STATE.NONE && !m_IsAttackDone)
            {
                // スキルの自然条件
                if (!IsExecuteAttackSkill(state_info, current_player))
                {
                    return false;
                }
                // 条件を満たしたら比較判知ができる
                m_IsAttackDone = true;


                // ドロップ検査
                for (int i = 0; i < current_player.DropCard.Count; ++i)
                {
                    // The scan stops at the first match; for example, with five drop cards and a
                    // match at index 1, indices 2 to 4 are not checked.
                    if (CardTable.IsContainChar(current_player.DropCard[i].CharaID, TARGET_CHARA_ID, null))
                    {
                        // 条件を満たしたら実行状態になる
                        m_IsExecute = true;
                        return true;
                    }
                }

                // Here m_IsAttackDone is true but m_IsExecute is false, so later calls reach the
                // last branch, which returns false until the battle phase ends or the effect
                // leaves its position.
                return false;
            }
            else if (m_DefState == DEF_STATE.NONE && m_IsExecute)
            {
                // エフェクト終了検査
                if (IsEffectExitPos(Info))
                {
                    // Stop clears both flags and then calls base.Stop.
                    Stop();
                    // Once the effect leaves its position the flags reset and the skill stops. The
                    // power is not lowered here.
                    return false;   // 一度上げたら下げることはない判知
                }
                return true;
            }
            else
            {
                // バトルフェーズ終了エフェクト
                if (IsCurrentBattlePhase(state_info, current_player, null) ||
                    IsEffectExitPos(Info))
                {
                    // The flags are cleared only when m_DefState is NONE; in any other DEF_STATE
                    // this returns true and leaves the flags unchanged.
                    if (m_DefState == DEF_STATE.NONE)
                    {
                        // 初期化
                        m_IsAttackDone = false;
                        m_IsExecute = false;
                        return false;
                    }
                    return true;
                }

                return false;
            }
        }

        // ロジック停止
        public override void Stop()
        {
            // 初期化
            m_IsAttackDone = false;
            m_IsExecute = false;

            // The flags are cleared before base.Stop runs, so any base logic that checks IsExecute
            // afterwards starts from a fresh cycle.
            base.Stop();
        }
    }

}
