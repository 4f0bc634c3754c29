/*
 * Runs a main-phase activated skill as two picks: first one of the user's own characters, handled
 * by BattleToDrop, then one opposing character that is neither FIELD nor BARRIER, handled by
 * TargetCharaToDrop. IsExecute decides readiness and Start chooses the path. Update is then polled
 * every frame through the STATE machine. The operating side goes straight to BATTLE_TO_DROP, while
 * the other side waits in CONNECT_WAITING for a skill log and replays the logged picks. Both picks
 * travel in PlayLogInfo.Param at the SKILL_PARAM_SUB slots, which AIPlayLog fills for the computer
 * player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Battle
{
    namespace Skill_NA_0135
    {
        public class Activated : SkillBase
        {
            //-------------------------------------------------------------------------
            // 定数定義
            //-------------------------------------------------------------------------
            const int SELECT_NUM = 1;	// 選択数

            /// <summary>
            /// Extra PlayLogInfo.Param slots numbered from SKILL_PARAM.END so they don't overlap
            /// the base parameters. The first holds the own-side PosIndex and the second the
            /// opposing PosIndex; AIPlayLog uses -1 for a slot with no pick.
            /// </summary>
            public enum SKILL_PARAM_SUB
            {
                SELECT_BATTLE_INDEX_1 = SKILL_PARAM.END,
                SELECT_DROP_INDEX_1,
            };

            private enum STATE
            {
                NONE = 0,			// 無し
                BATTLE_TO_DROP,		// バトルエリアをドロップゾーンへ送る選択
                TARGET_TO_DROP,		// 相手のバトルエリアをドロップゾーンへ送る
                CONNECT_WAITING,	// 通信待ち
                END,				// 終了
            }

            //-------------------------------------------------------------------------
            // メンバー変数
            //-------------------------------------------------------------------------
            private STATE m_State = STATE.NONE;
            /// <summary>
            /// Both flow helpers are created once and reused, so StartFlow must be called on each
            /// activation before UpdateFlow is polled.
            /// </summary>
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();
            Player m_CurrentPlayer;
            Player m_TargetPlayer;
            CardInfo m_SelectCard;
            //-------------------------------------------------------------------------
            // static関数
            //-------------------------------------------------------------------------
            public static SkillBase Create()
            {
                return new Activated();
            }
            //-------------------------------------------------------------------------
            // プロパティ
            //-------------------------------------------------------------------------
            public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
            // 演出
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }

            public override bool IsPlayEffect() { return false; }
            //-------------------------------------------------------------------------
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // Any state other than NONE counts as running, including CONNECT_WAITING and END,
                // so the skill stays active until Stop or Reset.
                if (m_State != STATE.NONE) { return true; }
                return false;
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // While idle, readiness needs all of these: the skill is enabled, the phase is
                // MAIN, it is the current player's turn, the user has at least one character, and
                // the opponent has at least one character that is neither FIELD nor BARRIER. Each
                // failed check records not-ready through SetReady before returning.
                if (m_State == STATE.NONE)
                {
                    if (IsEnableSkill(current_player, target_player) == false) { return SetReady(false); }
                    if (state_info.Phase != StateInfo.PHASE.MAIN) { return SetReady(false); }
                    if (IsCurrentTurn(state_info, current_player) == false) { return SetReady(false); }

                    int battle_num = current_player.GetCharacterCardCount();
                    if (battle_num == 0)
                    {
                        return SetReady(false);
                    }

                    // Example: if the opposing characters are one in FIELD, one in BARRIER and one
                    // in neither state, the count is 1, so the skill can still be readied.
                    int state_num = target_player.CharacterCard.Count(x => !x.IsState(CardInfo.STATE.FIELD) && !x.IsState(CardInfo.STATE.BARRIER));
                    if (state_num == 0)
                    {
                        return SetReady(false);
                    }

                    return SetReady(true);
                }
                else
                {
                    // While running, the result is not-ready until the turn is ending; at that
                    // point it returns true without calling SetReady.
                    if (IsEndTurn(state_info) == false) { return SetReady(false); }
                    return true;
                }
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Only starts from NONE. Calling Start during a run calls Stop and returns false
                // instead.
                if (m_State == STATE.NONE)
                {
                    this.PlayLogInfo = log;
                    m_SelectCard = this.Info;

                    // 操作プレイヤー
                    if (IsOperationPlayer(this.StateInfo, current_player) == true)
                    {
                        // The operating side passes true and -1 here. The receiving side later
                        // passes false and the logged SELECT_BATTLE_INDEX_1 from CONNECT_WAITING.
                        m_BattleToDrop.StartFlow(true, -1, StateInfo.IsBattleChange, true);
                        m_State = STATE.BATTLE_TO_DROP;
                    }
                    // 通信プレイヤー
                    else
                    {
                        m_State = STATE.CONNECT_WAITING;
                    }
                    // 即時発動フラグオフ
                    SetReady(false);

                    return true;
                }
                Stop();
                return false;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool result = false;

                // Only END returns true, and only once the fade has finished; every other state
                // returns false so the caller keeps polling.
                switch (m_State)
                {
                    // バトルエリアをドロップゾーンへ送る選択
                    case STATE.BATTLE_TO_DROP:
                        if (m_BattleToDrop.UpdateFlow(this.Card.Info, current_player) == true)
                        {
                            // Whether the log belongs to the playing player decides who makes the
                            // opposing pick. When it does not, the logged SELECT_DROP_INDEX_1 is
                            // preloaded into the pick so the flow replays it.
                            bool is_ope = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                            if (!is_ope)
                            {
                                m_TargetCharaToDrop.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_DROP_INDEX_1];
                            }

                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                //前面障壁はスキルによって動かないので選択対象にできなくする
                                if (!target_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD)&& !target_player.CharacterCard[i].IsState(CardInfo.STATE.BARRIER))
                                {
                                    // Only selectable opposing characters are raised to the
                                    // BattleTop layer; END later sets the layer back to Default.
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                }
                            }
                            // This FadeIn pairs with the FadeOut in TARGET_TO_DROP. END waits on
                            // IsFadeActive, so layers are restored only after the fade ends.
                            Field.Instance.m_FieldUI.FadeIn();

                            m_TargetCharaToDrop.StartFlow(is_ope, SELECT_NUM, false, StateInfo.IsBattleChange, false);
                            m_State = STATE.TARGET_TO_DROP;
                        }
                        break;
                    // 相手のバトルエリアをドロップゾーンへ送る
                    case STATE.TARGET_TO_DROP:
                        if (m_TargetCharaToDrop.UpdateFlow(Info, current_player, target_player)==true)
                        {
                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.END;
                        }
                        break;
                    // 通信待ち
                    case STATE.CONNECT_WAITING:
						// ＣＰＵの考える時間
						if(!Setting.Instance.m_IsPvp)
						{
							// With no PvP opponent, the thinking routine is asked on every waiting
							// frame for the computer's log. A non-null result is queued so the
							// GetLog below can read it.
							PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
							if (log != null) PlayLog.Instance.AddLog(log);
						}

                        // 相手がまだ考えている場合俺の持ち時間を進める
                        if (ChessClock.Instance.IsStop())
                        {
                            // The clock for the target player's hero is started only while it is
                            // stopped, so repeated waiting frames don't restart it.
                            ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                        }

                        // Polled once per Update. With no log this frame, the state stays
                        // CONNECT_WAITING.
                        PlayLogInfo info = PlayLog.Instance.GetLog();

                        if (info != null)
                        {
                            //自分の持ち時間を止める
                            ChessClock.Instance.StopTime();

                            if (info.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                // The received skill log replaces PlayLogInfo, so BATTLE_TO_DROP
                                // later reads both picks from it.
                                this.PlayLogInfo = info;
                                m_BattleToDrop.StartFlow(false, this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1], StateInfo.IsBattleChange, true);
                                m_State = STATE.BATTLE_TO_DROP;
                            }
                            else
                            {
                                // A non-skill log goes to the phase's common handler and waiting
                                // continues.
                                phase.CommonPlayLogSetting(info);
                            }
                        }
                        break;
                    case STATE.END:
                        {
                            if(!Field.Instance.m_FieldUI.IsFadeActive())
                            {
                                // The layer goes back to Default on every opposing character and
                                // every opposing drop card, not only on the cards raised to
                                // BattleTop.
                                for (int i = 0; i < target_player.CharacterCard.Count; i++)
                                {
                                    //スキルの演出が終わったら変更したレイヤーを戻す
                                    target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }
                                for (int i = 0; i < target_player.DropCard.Count; i++)
                                {
                                    //スキルの演出が終わったら変更したレイヤーを戻す
                                    target_player.DropCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }
                                result = true;
                            }
                        }
                        break;
                }

                return result;
            }
            // チェックポイントに戻る
            public override void Stop()
            {
                // Returning to NONE makes IsRunning false and lets IsExecute and Start begin a
                // fresh run.
                m_State = STATE.NONE;
            }
            // 初期化
            public override void Reset()
            {
                Stop();
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);
                // Both picks start at -1 so the later checks can tell whether an earlier rule has
                // already chosen a card.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] = -1;
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DROP_INDEX_1] = -1;

                // If the hand holds a card with SysID 136 or 137, the own-side pick prefers a
                // character with SysID 138.
                bool zenshin_hand = (current_player.HandCard.FindIndex(x => x.SysID == "136" || x.SysID == "137") != -1);
                List<CardInfo> target_list = new List<CardInfo>(current_player.CharacterCard);
                //前面障壁は必ず移動できないので選べないように
                target_list.RemoveAll(info => info.IsState(CardInfo.STATE.FIELD));

                // With no own character outside FIELD, the log keeps both picks at -1.
                if (target_list.Count <= 0) { return; }
                if (zenshin_hand)
                {
                    //今狙われるのがこれしか抵抗がないのでできる範囲でこいつを前線に送る
                    int guest = target_list.FindIndex(x => x.SysID == "138");
                    if (guest != -1)
                    {
                        // PosIndex is stored rather than the list position, because target_list is
                        // a filtered copy whose positions differ from the board.
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] = target_list[guest].PosIndex;
                    }
                }
                // The scan follows target_list order and stops at the first character whose SysID
                // matches any case. A match earlier in the list therefore wins, whatever the order
                // of the cases.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] == -1)
                {
                    //手札に前線強制移動持ってない場合は移動したいキャラを探す
                    //スキル持ちで後方にいたら欲しいキャラ
                    for (int i = 0; i < target_list.Count; i++)
                    {
                        switch (target_list[i].SysID)
                        {
                            case "147":
                            case "148":
                            case "140":
                            case "144":
                            case "145":
                                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] = target_list[i].PosIndex;
                                break;
                        }
                        if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] != -1)
                        {
                            break;
                        }
                    }
                }
                //行きたいキャラいない場合は手札に前線移動がない場合はパワーが一番低いキャラを出す
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] == -1)
                {
                    // Fallback: sorting by ascending Power picks the weakest character. For powers
                    // 5000, 3000 and 8000, the 3000 one is chosen. The list is non-empty here
                    // because of the early return above.
                    target_list.Sort((x, y) => x.Power.CompareTo(y.Power));

                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_BATTLE_INDEX_1] = target_list[0].PosIndex;
                }

                List<CardInfo> opponent = new List<CardInfo>(target_player.CharacterCard);
                opponent.RemoveAll(info => info.IsState(CardInfo.STATE.FIELD) || info.IsState(CardInfo.STATE.BARRIER));
                // Sorts by descending power. The FIELD and BARRIER filter used in IsExecute is
                // applied above.
                opponent.Sort((x, y) => -x.Power.CompareTo(y.Power));
                // If no opposing character is outside FIELD and BARRIER, SELECT_DROP_INDEX_1 stays
                // -1.
                if (opponent.Count > 0)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_DROP_INDEX_1] = opponent[0].PosIndex;
                }
            }
        }
    }
}
