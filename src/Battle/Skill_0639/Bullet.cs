/*
 * Gives the hero a power boost when a bullet skill fires. If the player has at least
 * BORDER_BATTLE_NUM characters, one opposing character of low enough cost can also be broken.
 * Start stores the two players, and Update then runs a state machine: UP_PARAM boosts, CHARA_BREAK
 * runs the break flow, and END restores the opposing cards' layers. The client named by
 * PlayPlayerID picks the target and sends the index in a SKILL log. The other client waits in
 * CONNECT_WAITING and replays that index. m_UpCnt counts boosts not yet undone, and IsExecute
 * clears them through PowerReset at the next battle-phase check.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0639
    {
        /// <summary>
        /// Bullet skill for 0639: gives the hero +POWER_UP_PARAM, and with BORDER_BATTLE_NUM or
        /// more own characters lets the player break one opposing character of cost
        /// TARGET_COST_BORDER or less.
        /// </summary>
        public class Bullet : DefaultBullet
        {
            /// <summary>
            /// The playing side writes slot 3 in CHARA_BREAK, and the waiting side reads it back in
            /// CONNECT_WAITING.
            /// </summary>
            public enum SKILL_PARAM_0639
            {
                /// <summary>
                /// The only Param slot used; -1 means no character was chosen.
                /// </summary>
                SELECT_CHARACTER_INDEX = 3,
            };

            /// <summary>
            /// Once in END, the skill stays there until Reset sets NONE. Stop also moves to END.
            /// </summary>
            enum STATE
            {
                NONE,
                BULLET_PLACE,
                BULLET_EXEC,
                UP_PARAM,
                CHARA_BREAK,
                CONNECT_WAITING,
                END,
            };

            /// <summary>
            /// The same amount is added by BattleFieldPowerUp and subtracted by
            /// BattleFieldPowerDown, so each boost is undone exactly.
            /// </summary>
            const int POWER_UP_PARAM = 5000;

            const int BORDER_BATTLE_NUM = 2;

            const int TARGET_COST_BORDER = 2;

            const int BREAK_NUM = 1;

            /// <summary>
            /// Update returns true on every call while in END.
            /// </summary>
            STATE m_State;

            /// <summary>
            /// Start sets this field. IsSkillExecute, IsPowerUpTarget and PowerReset take no player
            /// argument and rely on it, so they must run after Start.
            /// </summary>
            Player m_CurrentPlayer;

            Player m_TargetPlayer;

            /// <summary>
            /// Counts boosts applied since the last PowerReset.
            /// </summary>
            int m_UpCnt = 0;

            readonly string TARGET_CARD_SYSID = "624";

            TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();


            public static SkillBase Create()
            {
                return new Bullet();
            }

            /// <summary>
            /// Both checks must pass. The bullet check reads StateInfo, and the hero check reads
            /// the player stored by Start.
            /// </summary>
            protected override bool IsSkillExecute()
            {
                if (IsBulletSkill(StateInfo) == false) return false;

                // Runs only when the hero's SysID is TARGET_CARD_SYSID.
                if (m_CurrentPlayer.HeroCard.SysID != TARGET_CARD_SYSID) return false;

                return true;
            }

            //スキル効果演出中
            protected override bool IsPlayEffectState()
            {
                return m_State == STATE.UP_PARAM;
            }

            /// <summary>
            /// Moves NONE to BULLET_EXEC when a bullet skill is detected, and keeps returning true
            /// while in BULLET_EXEC until Start moves on.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                //バトルフェーズだったらリセットする
                if (m_UpCnt > 0 && IsCurrentBattlePhase(state_info, current_player, null))
                {
                    // This runs before the state check, whatever m_State is. A boost therefore
                    // lasts from UP_PARAM until the next battle-phase check.
                    PowerReset();
                }

                if (m_State == STATE.NONE)
                {
                    if (IsBulletSkill(state_info) == false) return false;
                    m_State = STATE.BULLET_EXEC;
                }
                else if (m_State == STATE.BULLET_EXEC)
                {
                    return true;
                }
                else
                {
                    // Returns false in UP_PARAM, CHARA_BREAK, CONNECT_WAITING and END, so the
                    // skill can't trigger again until Reset.
                    return false;
                }

                return true;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;

                // Only BULLET_EXEC leads into the effect. Any other state ends the skill.
                if (m_State == STATE.BULLET_EXEC)
                {
                    m_State = STATE.UP_PARAM;
                    return true;
                }
                else
                {
                    // Stop sets END rather than NONE, so the skill needs Reset before it can
                    // trigger again.
                    Stop();
                    return false;
                }
            }


            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                switch (m_State)
                {
                    case STATE.UP_PARAM:

                        // The boost is applied once per pass through UP_PARAM, and then the state
                        // changes in the same call.
                        BattleFieldPowerUp(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card);
                        // Each boost is counted here so that IsPowerUpTarget and PowerReset stay
                        // in step with the number of calls.
                        m_UpCnt++;

                        // For example, with 2 own characters the break step is offered; with 1 it
                        // is not.
                        if (current_player.CharacterCard.Count >= BORDER_BATTLE_NUM)
                        {
                            // Counts the opposing characters that can be broken. For example,
                            // costs 1, 3 and 2 give dim_on 2, and the cost-3 card is dimmed.
                            int dim_on = 0;
                            for (int O = 0; O < target_player.CharacterCard.Count; ++O)
                            {
                                // Characters that can be broken are raised to BattleTop and all
                                // others are dimmed. END puts both back.
                                if (target_player.CharacterCard[O].Cost <= TARGET_COST_BORDER)
                                {
                                    target_player.CharacterCard[O].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    dim_on++;
                                }
                                else
                                {
                                    target_player.CharacterCard[O].SetState(CardInfo.STATE.DIM, true);
                                }
                            }

                            // If no opposing character costs 2 or less, the skill ends with only
                            // the power boost.
                            if (dim_on > 0)
                            {
                                // Only the client whose ID matches PlayPlayerID chooses a target.
                                // The other client waits for the log.
                                if (StateInfo.PlayPlayerID == current_player.Info.ID)
                                {
                                    Field.Instance.m_FieldUI.FadeIn();
                                    PlayLogInfo = new PlayLogInfo(StateInfo);
                                    PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                                    // The -1 and ENERGY arguments are passed as they stand; true
                                    // means this client chooses the target.
                                    m_TargetCharaToBreak.StartFlow(true, BREAK_NUM,false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                    m_State = STATE.CHARA_BREAK;
                                }
                                else
                                {
                                    m_State = STATE.CONNECT_WAITING;
                                }
                            }
                            else
                            {
                                m_State = STATE.END;
                            }
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        {
                            // Outside PvP, a log with index -1 is queued so the waiting side can
                            // go on without a remote client.
                            if (Setting.Instance.m_IsPvp == false)
                            {
                                //非対戦の場合プレイログ格納処理
                                PlayLogInfo log = new PlayLogInfo();
                                log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                                log.LogType = PlayLogInfo.TYPE.SKILL;
                                log.Param[(int)SKILL_PARAM_0639.SELECT_CHARACTER_INDEX] = -1;
                                PlayLog.Instance.AddLog(log);
                            }

                            // The clock runs while waiting and stops once a log arrives.
                            if (ChessClock.Instance.IsStop())
                            {// 時計作動
                                ChessClock.Instance.CountStart(Info.PlayerType);
                            }

                            PlayLogInfo log_wait = PlayLog.Instance.GetLog();
                            if (log_wait != null) 
                            {
                                ChessClock.Instance.StopTime();
                                // Only a SKILL log is consumed here.
                                if (log_wait.LogType == PlayLogInfo.TYPE.SKILL)
                                {
                                    PlayLogInfo = log_wait;

                                    // The logged index is copied in before StartFlow(false) so the
                                    // same character is broken on this side.
                                    m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0639.SELECT_CHARACTER_INDEX];

                                    m_TargetCharaToBreak.StartFlow(false, BREAK_NUM, false ,StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
                                    m_State = STATE.CHARA_BREAK;
                                }
                                else
                                {
                                    // Any other log goes to the phase's common handling, and
                                    // waiting continues.
                                    phase.CommonPlayLogSetting(log_wait);
                                }
                            }

                        }
                        break;

                    case STATE.CHARA_BREAK:
                        // UpdateFlow returns true once the break is done, whether chosen here or
                        // replayed.
                        if (m_TargetCharaToBreak.UpdateFlow(Info, current_player,target_player))
                        {
                            //プレイログ格納
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                            {
                                // The playing side stores the chosen index before sending the log.
                                // The waiting client reads this slot back in CONNECT_WAITING.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0639.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];

                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            // This fade out matches the FadeIn in UP_PARAM for the choosing
                            // client.
                            Field.Instance.m_FieldUI.FadeOut(null, 0);
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.END:
                        {
                            // This restores the layer and dim state of every opposing character,
                            // including ones that were never changed.
                            for (int O = 0; O < target_player.CharacterCard.Count; ++O)
                            {
                                // Every opposing card goes back to the Default layer and loses
                                // DIM, which undoes the highlighting from UP_PARAM.
                                target_player.CharacterCard[O].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                target_player.CharacterCard[O].SetState(CardInfo.STATE.DIM, false);
                            }
                        }
                        result = true;
                        break;
                }

                return result;
            }

            public override void Stop()
            {
                // Ending through END still runs the layer and dim reset on the next Update.
                m_State = STATE.END;
            }

            public override void Reset()
            {
                // Reset is the only method that sets NONE here.
                m_State = STATE.NONE;
            }

            //対象かチェック
            public override bool IsPowerUpTarget(CardInfo info)
            {
                // Only the hero counts as boosted, and only while at least one boost is active.
                if (m_UpCnt > 0)
                {
                    // The match is by UID against the current hero.
                    return m_CurrentPlayer.HeroCard.UID == info.UID;
                }
                return false;
            }

            //元のパワーにリセット
            void PowerReset()
            {
                // Power is lowered once for each boost applied, so repeated triggers are all
                // undone.
                for (int i = 0; i < m_UpCnt; ++i)
                {
                    // The false argument is passed as it stands. Each pass undoes one
                    // POWER_UP_PARAM boost, so two triggers give two reductions.
                    BattleFieldPowerDown(StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, m_CurrentPlayer.HeroCard.Card, false);
                }
                // Clearing the count makes IsPowerUpTarget return false and stops IsExecute from
                // resetting again.
                m_UpCnt = 0;
            }

        }
    }
}
