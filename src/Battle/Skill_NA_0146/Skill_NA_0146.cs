/*
 * Defines two skills for one card. Activated is a once-per-turn battle skill: IsExecute decides
 * availability from the phase, whose turn it is, the card's position, the owner's hand and the
 * opponent's characters. Start sends the operating player to FADE_IN and the other side to
 * CONNECT_WAITING. Update then drives the state machine through discarding one hand card, moving
 * one opponent character of cost 3 or less to the drop zone, and restoring the field display.
 * AIPlayLog fills the same log slots that the waiting side reads back, and Automatic only
 * configures a shared base class and overwrites three of its AI log slots.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_NA_0146
{
    // バトル中起動【カードを1枚手札から捨てて】：「相手のコスト3以下のキャラ1体」をドロップゾーンの一番上に置く。
    public class Activated : SkillBase
    {
        // スキルパラメータ0レベル記述種別
        public enum SKILL_PARAM_SUB
        {
            /// <summary>
            /// Log Param slot holding the discarded hand card's index; AIPlayLog writes it and
            /// CONNECT_WAITING reads it back to replay the discard.
            /// </summary>
            SELECT_HAND_INDEX_1 = 3,    // 選択した手札インデックス1
            /// <summary>
            /// Log Param slot holding the chosen opponent character's index; HAND_DROP preloads it
            /// when the log is not this player's own, and AIPlayLog fills it.
            /// </summary>
            SELECT_TARGET_INDEX_1 = 4,    // 選択した対象インデックス1
        }

        // スキルロジックのステートマシーン
        private enum STATE
        {
            /// <summary>
            /// Start moves NONE to FADE_IN or CONNECT_WAITING; both paths meet at HAND_DROP, then
            /// CHARA_KO, FADE_OUT and END. Stop, which Reset and a repeated Start call, returns it
            /// to NONE.
            /// </summary>
            NONE = 0,           // スキル実行前
            FADE_IN,            // フェイドイン
            HAND_DROP,          // 手札からドロップ
            CHARA_KO,           // キャラをKOにする
            CONNECT_WAITING,    // 通信待ち
            FADE_OUT,           // フェイドアウト
            END,
        }

        private STATE m_State = STATE.NONE;
        private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
        private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();
        private Player m_CurrentPlayer, m_TargetPlayer;

        private const int HAND_DROP = 1;    // 手札ドロップ枚数
        private const int BATTLE_DROP = 1;  // 対象キャラドロップ数
        /// <summary>
        /// Cost ceiling for targets: a character qualifies when its cost is at most 3, checked in
        /// IsExecute, Update and TargetCharaIsSelectableProc.
        /// </summary>
        private const int ENERGY_COST = 3;    // 対象キャラのドロップ許可コスト

        public Activated()
        {

        }

        public static SkillBase Create()
        {
            return new Activated();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ACTIVATED_BATTLE;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsPlayEffect()
        {
            return false;
        }

        /// <summary>
        /// Any state other than NONE counts as running, including END until Stop clears it.
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turn number stored when IsExecute last found the skill usable; compared against the
        /// current turn once the skill has left NONE.
        /// </summary>
        private int m_ExecTurn;	// 実行したターン
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Availability checks apply only before the skill starts; each failing check returns
            // SetReady(false).
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                if (state_info.Phase != StateInfo.PHASE.BATTLE &&
                    state_info.Phase != StateInfo.PHASE.DEFENSE)
                {
                    return SetReady(false);
                }
                // In the battle phase current_player must hold the turn, in the defence phase
                // target_player must; every other phase was rejected just above.
                if (state_info.Phase == StateInfo.PHASE.BATTLE && !IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }
                if (state_info.Phase == StateInfo.PHASE.DEFENSE && !IsCurrentTurn(state_info, target_player))
                {
                    return SetReady(false);
                }
                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }
                // A card must be in hand to pay the one-card discard cost.
                if (current_player.HandCard.Count == 0)
                {
                    return SetReady(false);
                }
                
                // 対象がいないなら使用不可
                bool target_ok = false;
                // コストでチェック
                for (int i = 0; i < target_player.CharacterCard.Count; i++)
                {
                    // Opponent characters in FIELD state are skipped; the first remaining one with
                    // cost 3 or less allows use, e.g. costs 5 then 2 pass on the second card.
                    if (target_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD)) continue;

                    if (target_player.CharacterCard[i].Cost <= ENERGY_COST)
                    {
                        target_ok = true;
                        break;
                    }
                }
                if (target_ok == false)
                {
                    return SetReady(false);
                }
                
                // ターン制限を行う
                m_ExecTurn = state_info.Turn;
                // Reaching here means every check passed; the turn has just been stored in
                // m_ExecTurn.
                return SetReady(true);
            }

            // ターン1回
            if (m_ExecTurn == state_info.Turn)
            {
                // Once the skill has left NONE it is refused in the turn it was enabled in, and on
                // any later turn returns true without calling SetReady.
                return SetReady(false);
            }
            return true;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            if (m_State == STATE.NONE)
            {
                PlayLogInfo = log;

                // The operating player chooses locally via FADE_IN; the other side waits for the
                // choice to arrive as a log in CONNECT_WAITING.
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.FADE_IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
                // Readiness is cleared as soon as the skill begins.
                SetReady(false);

                return true;
            }
            else
            {
                // Start while already running stops the skill and reports failure, leaving the
                // state at NONE.
                Stop();
                return false;
            }
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
                case STATE.FADE_IN:
                    {
                        OpponentSelectIn(current_player, target_player);

                        // Clearing first drops any hand index left from an earlier use, since
                        // CONNECT_WAITING adds indices to this same object.
                        m_MultiHandToDrop.Clear();

                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        // true makes this side choose the discard itself; HAND_DROP sets the count
                        // to one card.
                        m_MultiHandToDrop.StartFlow(true, HAND_DROP);

                        m_State = STATE.HAND_DROP;
                    }
                    break;

                case STATE.HAND_DROP:
                    if (m_MultiHandToDrop.UpdateFlow(Info, current_player) == true)
                    {
                        OpponentSelectEnd(current_player, target_player);

                        // is_play_log tells whether the log is this player's own; when it is not,
                        // the opponent's target is preloaded from SELECT_TARGET_INDEX_1 so the
                        // drop flow replays it.
                        bool is_play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if (is_play_log == false)
                        {
                            m_TargetCharaToDrop.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1];
                        }

                        // 対象指定
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            // Eligible targets (cost clamped at 0, then at most 3, and not in
                            // FIELD state) are raised to the BattleTop layer and all others
                            // dimmed; FADE_OUT undoes both.
                            if (Mathf.Max(0, target_player.CharacterCard[i].Cost) <= ENERGY_COST &&
                                target_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD) == false)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            }
                            else
                            {
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
                            }
                        }

                        // Starts selection of BATTLE_DROP (one) character, interactive only when
                        // the log belongs to this player.
                        m_TargetCharaToDrop.StartFlow(is_play_log, BATTLE_DROP, false, StateInfo.IsBattleChange);

                        m_State = STATE.CHARA_KO;
                    }
                    break;

                case STATE.CHARA_KO:
                    if (m_TargetCharaToDrop.UpdateFlow(Card.Info, current_player, target_player))
                    {
                        // After a character leaves, positions are renumbered 0 to Count-1 and
                        // flagged MOVE so the rest relayout; with two left, each PosNum becomes 2.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].PosIndex = i;
                            target_player.CharacterCard[i].PosNum = target_player.CharacterCard.Count;
                            target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }

                        // シルエット解除
                        Field.Instance.m_FieldUI.FadeOut();
                        m_State = STATE.FADE_OUT;
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        // Outside PvP the computer side's choice is produced here through the
                        // thinking routine and queued, so GetLog below can pick it up.
                        if (Setting.Instance.m_IsPvp == false)
                        {
                            PlayLogInfo ret = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (ret != null)
                            {
                                PlayLog.Instance.AddLog(ret);
                            }
                        }

                        if (ChessClock.Instance.IsStop())
                        {
                            // The clock runs for the target player while waiting for their
                            // decision.
                            ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                        }
                        // 通信待ち
                        PlayLogInfo plog = PlayLog.Instance.GetLog();
                        // A non-skill log goes to the phase's common handling and waiting
                        // continues; a skill log supplies the discard index and resumes the shared
                        // HAND_DROP path with local input off.
                        if (plog != null)
                        {
                            ChessClock.Instance.StopTime();
                            if (plog.LogType == PlayLogInfo.TYPE.SKILL)
                            {
                                PlayLogInfo = plog;
                                m_MultiHandToDrop.Clear();
                                m_MultiHandToDrop.m_SelectHandIndex.Add(PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1]);
                                m_MultiHandToDrop.StartFlow(false, HAND_DROP);

                                m_State = STATE.HAND_DROP;
                            }
                            else
                            {
                                phase.CommonPlayLogSetting(plog);
                            }
                        }
                    }
                    break;

                case STATE.FADE_OUT:
                    {
                        // Cleanup waits until the fade started in CHARA_KO has finished.
                        if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                        {
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
                            }
                            // Drop-zone cards are reset as well, since a raised or dimmed
                            // character may have moved there.
                            for (int i = 0; i < target_player.DropCard.Count; i++)
                            {
                                target_player.DropCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                target_player.DropCard[i].SetState(CardInfo.STATE.DIM, false);
                            }

                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.END:
                    is_end = true;
                    break;
            }

            return is_end;
        }

        public override void Stop()
        {
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            // Both slots start at -1, which stays when the hand or the candidate list is empty.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;

            // (1)EXカードがあるならそれ (2)そうでないならコンボ効果値が最大のもの
            List<CardInfo> hand_list = new List<CardInfo>(current_player.HandCard);
            // First choice is the first extra card in hand order.
            for (int i = 0; i < hand_list.Count; i++)
            {
                if (hand_list[i].IsExtraCard() == true)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_list[i].PosIndex;
                    break;
                }
            }

            if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] == -1)
            {
                // Otherwise the copied hand is ordered by ComboPower, highest first, and the first
                // entry taken; powers 5000 and 10000 give the 10000 card. The loop stops after one
                // pass.
                hand_list.Sort(delegate(CardInfo x, CardInfo y)
                {
                    return -(x.ComboPower.CompareTo(y.ComboPower));
                });

                for (int i = 0; i < hand_list.Count; i++)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = hand_list[i].PosIndex;
                    break;
                }
            }

            // 選択可能なキャラからパワー最大のものを選択する
            List<CardInfo> chara_list = new List<CardInfo>(target_player.CharacterCard);
            // Candidates follow TargetCharaIsSelectableProc (cost at most 3, not in FIELD state)
            // and are then ordered by Power, highest first.
            chara_list.RemoveAll(delegate(CardInfo info)
            {
                return TargetCharaIsSelectableProc(info) == false;
            });
            chara_list.Sort(delegate(CardInfo x, CardInfo y)
            {
                return -(x.Power.CompareTo(y.Power));
            });

            // Mathf.Min keeps the writes within the candidate list; with BATTLE_DROP of one, only
            // slot 4 is written.
            for (int i = 0; i < Mathf.Min(chara_list.Count, BATTLE_DROP); i++)
            {
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i] = chara_list[i].PosIndex;
            }
        }

        /// <summary>
        /// Uses the raw Cost while Update clamps negative costs to 0; both accept any cost up to 3.
        /// </summary>
        protected bool TargetCharaIsSelectableProc(CardInfo targetCard)
        {
            if (targetCard.Cost > ENERGY_COST)
            {
                return false;
            }
            if (targetCard.IsState(CardInfo.STATE.FIELD))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Behaviour comes from DefaultKOHandDropPlace; Create supplies its settings: hand drop 2,
    /// target cost 6, a target character ID and colour string "3".
    /// </summary>
    public class Automatic : DefaultKOHandDropPlace
    {
        public Automatic()
        {

        }

        public static SkillBase Create()
        {
            Automatic pSkill = new Automatic();
            pSkill.SetHandDropNum(2);
            pSkill.SetTargetCost(6);
            pSkill.SetTargetCharaId("ブロリー：Br");
            pSkill.SetTargetColor("3");

            return pSkill;
        }

        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            // After the base fills the AI log, slot 3 is forced to 0 and slots 4 and 5 to -1,
            // replacing whatever the base put there.
            ai_log.Param[3] = 0;
            ai_log.Param[4] = -1;
            ai_log.Param[5] = -1;
        }
    }
}
