/*
 * Defines three skills for one card. Attack and Activated_Main only configure base classes: Attack
 * gives one hand draw and one energy draw with a zero boost, and Activated_Main hands
 * EnergyDropActivate the MAIN phase, DROP_NUM, POWER_UP_PARAM and END_TYPE.TURN. Activated_Battle
 * runs its own state machine: when ready, it turns one hand card into energy through HandToEnergy
 * and raises battle power by POWER_UP_PARAM. It then holds in UP_WAITING until IsExecute or Reset
 * lowers the power again, and Stop later returns it from END to idle.
 */
namespace Battle {
    namespace Skill_0227 {
        using System.Collections.Generic;
        using LitJson;

        // 攻撃時：＋０＜ドロー１、エネルギー１＞
        public class Attack : DefaultAttack
        {
            /// <summary>
            /// Copied into a new list in each Create, giving one hand draw and one energy draw.
            /// </summary>
            private static readonly DrawParam[] DRAW_PARAM = {
                new DrawParam(1, DRAW_TYPE.HAND),
                new DrawParam(1, DRAW_TYPE.ENERGY),
            };

            /// <summary>
            /// Passed as the power amount, so this attack adds 0 and only draws.
            /// </summary>
            private const int POWER_UP_PARAM = 0;

            public static SkillBase Create () {
                Attack attack = new Attack ();

                attack.SetParam(
                    new List<DrawParam>(DRAW_PARAM),
                    POWER_UP_PARAM,
                    TARGET_TYPE.LEADER,
                    0);

                return attack;
            }
        }

//-------------------------------------------------------------------

        public class Activated_Main : EnergyDropActivate
        {
            
            private const int DROP_NUM = 2;
            private const int POWER_UP_PARAM = 15000;

            //-------------------------------------------------------------------
            //!< 各種メソッド.
            //-------------------------------------------------------------------
            /// <summary>
            /// 生成.
            /// </summary>
            public static Battle.SkillBase Create () {
                Activated_Main obj = new Activated_Main ();
                obj.SetParam( Battle.StateInfo.PHASE.MAIN, DROP_NUM, POWER_UP_PARAM, END_TYPE.TURN, false );

                return obj;
            }
        }


//-------------------------------------------------------------------

        /// <summary>
        /// バトル時：手札１枚をエネルギーに変える。このターン攻撃力＋１００００
        /// </summary>
        public class Activated_Battle : Battle.SkillBase
        {
            //-------------------------------------------------------------------
            //!< スキルパラメータ
            //-------------------------------------------------------------------
            public enum SKILL_PARAM_0227
            {
                /// <summary>
                /// Param slot 3 carries the chosen hand index from the playing side's log to the
                /// other side.
                /// </summary>
                SELECT_HAND_INDEX = 3,
            }

            //-------------------------------------------------------------------
            //!< 引数定義
            //-------------------------------------------------------------------
            private const int POWER_UP_PARAM = 10000;

            //-------------------------------------------------------------------
            //!< 制御用変数
            //-------------------------------------------------------------------
            private enum STATE
            {
                NONE,       //!< 無し
                FADE,       //!< フェードのウェイト
                HAND_ENERGY,//!< 手札をエネルギーにする
                UP_PARAM,   //!< パラメータアップ
                /// <summary>
                /// Boost is raised and held; PowerReset, called from IsExecute or Reset, lowers it
                /// and moves to END.
                /// </summary>
                UP_WAITING, //!< パラメータアップ(パラメータダウンは外部から実行する)
                /// <summary>
                /// Still counts as running until Stop or Reset returns the state to NONE.
                /// </summary>
                END,        //!< パラメータダウン完了
            }
            /// <summary>
            /// IsRunning reports true for every value but NONE, including UP_WAITING and END.
            /// </summary>
            private STATE m_State;                  //!< ステート変数

            //-------------------------------------------------------------------
            //!< ローカル変数
            //-------------------------------------------------------------------
            private StateInfo m_StateInfo;
            /// <summary>
            /// Turn recorded when the skill became ready.
            /// </summary>
            private int m_ExecTurn;
            /// <summary>
            /// Drives the select-and-convert flow; one instance is reused across runs.
            /// </summary>
            private HandToEnergy m_HandToEnergy = new HandToEnergy();
            /// <summary>
            /// Saved in Start so that PowerReset lowers power with the same players used to raise
            /// it.
            /// </summary>
            private Player m_CurrentPlayer;
            private Player m_TargetPlayer;

            //-------------------------------------------------------------------
            //!< 各種メソッド.
            //-------------------------------------------------------------------
            /// <summary>
            /// 生成.
            /// </summary>
            public static Battle.SkillBase Create()
            {
                Activated_Battle obj = new Activated_Battle();

                return obj;
            }

            /// <summary>
            /// 種類を取得.
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_BATTLE;
            }

            /// <summary>
            /// スキルが効果を演出するか.
            /// </summary>
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(
                    EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject,
                    Card.GetCardEffectRot());
            }

            /// <summary>効果演出するか</summary>
            public override bool IsPlayEffect()
            {
                return false;
            }


            /// <summary>
            /// スキル処理が実行中か.
            /// </summary>
            /// <returns>true : 実行中, false : 終了</returns>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                if (m_State != STATE.NONE)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// スキルを実行するか.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // Cached on every call, also during a run, so UP_PARAM and PowerReset use the
                // StateInfo seen most recently.
                m_StateInfo = state_info;
                // Readiness is tested only while idle; during a run, this method handles ending
                // the boost instead.
                if (m_State == STATE.NONE)
                {
                    if (IsEnableSkill(current_player, target_player) == false)
                    {
                        return SetReady(false);
                    }

                    // Allowed only in BATTLE or DEFENSE: in BATTLE the turn must be
                    // current_player's, and in DEFENSE it must be target_player's.
                    if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                        state_info.Phase != StateInfo.PHASE.DEFENSE)
                    {
                        return SetReady(false);
                    }

                    // 自分のバトル中限定
                    if ( state_info.Phase != StateInfo.PHASE.DEFENSE )
                    {
                        if (IsCurrentTurn(state_info, current_player) == false)
                        {
                            return SetReady(false);
                        }
                    }
                    else
                    {
                        if (IsCurrentTurn(state_info, target_player) == false)
                        {
                            return SetReady(false);
                        }
                    }
                
                    if (Info.Position != CardInfo.POSITION.HERO)
                    {
                        return SetReady(false);
                    }

                    // 手札が１枚以上ならＯＫ
                    if (current_player.HandCard.Count > 0)
                    {
                        m_ExecTurn = state_info.Turn;
                        return SetReady(true);
                    }

                    return SetReady(false);
                }

                // When IsCurrentBattlePhase holds, PowerReset lowers a held boost and moves to
                // END; in other states it does nothing.
                if (IsCurrentBattlePhase(state_info, current_player))
                {
                    PowerReset();
                }


                // Returns true without calling SetReady once END is reached and IsEndTurn holds,
                // and otherwise clears readiness.
                if (m_State == STATE.END && IsEndTurn(state_info) == true)
                {
                    return true;
                }

                return SetReady(false);
            }

            /// <summary>
            /// スキル処理の実行.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // The players are stored even when Start is refused.
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;
                if (m_State == STATE.NONE)
                {
                    PlayLogInfo = log;

                    bool is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    // On the non-playing side the hand index comes from the log slot, so
                    // HandToEnergy converts the same card the other side chose.
                    if (is_play_player == false)
                    {
                        m_HandToEnergy.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0227.SELECT_HAND_INDEX];
                    }
                    m_HandToEnergy.StartFlow(null, is_play_player);
                    m_State = STATE.FADE;

                    // Readiness is cleared now that the run has begun.
                    SetReady(false);
                    return true;
                }

                // A Start while not idle calls Stop, which resets only END to NONE, and reports
                // failure.
                Stop();
                return false;
            }

            /// <summary>
            /// スキル処理の更新.
            /// </summary>
            /// <returns>true : 更新完了</returns>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Returns true while in UP_WAITING or END, marking the active part done even
                // though the state is still not NONE.
                bool ret = false;

                switch (m_State)
                {
                    // フェードイン
                    case STATE.FADE:
                        {
                            // The fade-in happens once, and HAND_ENERGY then polls the flow on
                            // each call.
                            Field.Instance.m_FieldUI.FadeIn();
                            m_State = STATE.HAND_ENERGY;
                        }
                        break;

                    // 手札をエネルギーにさせる
                    case STATE.HAND_ENERGY:
                        {
                            // Only when UpdateFlow returns true is the fade removed and the choice
                            // logged.
                            if (m_HandToEnergy.UpdateFlow(Info, current_player))
                            {

                                Field.Instance.m_FieldUI.FadeOut(null);

                                // 自分なら事前に選択したHandIndexを登録しておく
                                if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                                {
                                    // Logged after the conversion, so the stored index is the one
                                    // HandToEnergy ended with.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0227.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
                                    PlayLog.Instance.AddLog(PlayLogInfo);
                                }

                                m_State = STATE.UP_PARAM;
                            }
                        }
                        break;

                        // パラメータアップ
                    case STATE.UP_PARAM:
                        {
                            // PowerReset later passes these same StateInfo, players and amount,
                            // keeping the raise and the lowering symmetric.
                            BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null);
                            m_State = STATE.UP_WAITING;
                        }
                        break;

                    case STATE.UP_WAITING:
                    case STATE.END:
                        {
                            ret = true;
                        }
                        break;
                }

                return ret;
            }

            /// <summary>
            /// スキル処理が停止.
            /// </summary>
            public override void Stop()
            {
                // Only END is cleared; a Stop during FADE, HAND_ENERGY, UP_PARAM or UP_WAITING
                // leaves the state unchanged.
                switch (m_State)
                {
                    case STATE.END:
                     {
                         m_State = STATE.NONE;
                     }
                     break;
                }
            }

            /// <summary>
            /// スキル処理が停止.
            /// </summary>
            public override void Reset()
            {
                // Lowers a held boost before idling, so a reset during UP_WAITING does not leave
                // the power raised.
                PowerReset();
                m_State = STATE.NONE;

            }

            //-------------------------------------------------------------------
            //!< 外部付加
            //-------------------------------------------------------------------
            /// <summary>
            /// パワー解除
            /// </summary>
            private void PowerReset()
            {
                // The UP_WAITING guard means the power goes down once per raise; for example, a
                // second call after END does nothing.
                if (m_State == STATE.UP_WAITING)
                {
                    BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null);
                    m_State = STATE.END;
                }
            }

            
        }
    }
}
