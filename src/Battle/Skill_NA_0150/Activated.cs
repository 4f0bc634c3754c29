/*
 * Runs an activated main-phase skill that discards this card from the character zone, then
 * discards one fighter whose CharaID matches the target ID, then draws one card. IsExecute checks
 * whether the skill can fire and clears a finished flow. Start chooses the first state, and Update
 * moves the state machine one step per call, returning true only from END. The operating player
 * goes straight to discarding, while the other side waits in CONNECT_WAITING for a skill log,
 * which the AI supplies outside PvP. The chosen fighter's position travels in Param slot 3 of that
 * log, which AIPlayLog fills in.
 */
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0150
    {
        // 起動メイン スキル
        public class Activated : SkillBase
        {
            // ドロー枚数
            private const int DRAW_NUM = 1;

            // スキルカード選択数
            private const int SELECT_NUM = 1;

            // 対象のキャラ
            private const string TARGET_CHARA_ID = "ブロリー：Br";

            // スキルパラメータ
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// Slot 3 of PlayLogInfo.Param holds the character-zone PosIndex of the fighter to
                /// discard, and -1 means none was chosen. AIPlayLog writes it; BATTLE_DROP and
                /// CONNECT_WAITING read it.
                /// </summary>
                SELECT_TARGET_INDEX_1 = 3,      // バトルゾーンからドロップへ
            }

            // スキルの進捗ステート
            enum STATE
            {
                /// <summary>
                /// The normal order is THIS_DROP, BATTLE_DROP, DROP_BATTLE, DRAW, DRAW_WAIT, END.
                /// Only the non-operating side enters CONNECT_WAITING, and it leaves for THIS_DROP
                /// or END.
                /// </summary>
                NONE = 0,
                THIS_DROP,              // 自身をドロップ
                BATTLE_DROP,            // バトルゾーンからドロップ
                DROP_BATTLE,            // 選択したキャラをドロップ
                DRAW,                   // デッキから引く
                DRAW_WAIT,              // デッキから引く
                CONNECT_WAITING,        // 接続待ち
                FADE_OUT,               // フェードアウト
                END,                    // 終了
            };

            /// <summary>
            /// Any value other than NONE counts as running in IsRunning. END is not cleared by
            /// Update; it stays until Stop, Reset or IsExecute sets NONE.
            /// </summary>
            STATE m_State = STATE.NONE;

            // 進行中の自プレイヤー
            private Player m_CurrentPlayer = null;
            // 進行中の他プレイヤー
            private Player m_TargetPlayer = null;

            // バトルゾーンからドロップへのクラス
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            // デッキ確認中
            private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

            // レジスタでインスタンス作成する為に利用
            public static SkillBase Create()
            {
                return new Activated();
            }

            // メインのみ
            public override SKILL_TYPE GetSkillType()
            {
                return (SKILL_TYPE.ACTIVATED_MAIN);
            }

            // スキルの効果再生
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0f);
            }

            // スキルの効果再生するかどうか
            public override bool IsPlayEffect()
            {
                return true;
            }

            /// <summary>
            /// The players are ignored; only the state decides the result.
            /// </summary>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                if (this.m_State != STATE.NONE)
                {
                    return (true);
                }

                return (false);
            }

            // スキル発動できるかどうか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // While idle, every failed check calls SetReady(false) and returns its result, so
                // the ready flag always matches the last check.
                if (this.m_State == STATE.NONE)
                {
                    // 起動スキルの発動条件
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return (SetReady(false));
                    }

                    // メインフェイズのみ
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return (SetReady(false));
                    }

                    // 自分のターンである
                    // 相手のターンでは発動できない
                    if (IsCurrentTurn(state_info, current_player) == false)
                    {
                        return (SetReady(false));
                    }

                    // キャラクター置き場のスキルカードのみ発動できる
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return (SetReady(false));
                    }

                    // ブロリーのIDが存在するか
                    bool is_find = false;

                    // Activation needs a fielded card that IsSelectableCard accepts, i.e. whose
                    // CharaID contains TARGET_CHARA_ID.
                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        if (IsSelectableCard(current_player.CharacterCard[i]))
                        {
                            is_find = true;
                            break;  // 一つでも見つかればOK
                        }
                    }

                    if (!is_find)
                    {
                        return (SetReady(false));
                    }

                    // 発動できるので、取れその状態を常時チェック
                    return (SetReady(true));
                }

                // Any non-idle state, including the END that Update leaves behind, is reset to
                // NONE here and true is returned without running the checks.
                Reset();

                return (true);
            }

            // 起動スキルの開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // A flow starts only from NONE.
                if (this.m_State == STATE.NONE)
                {
                    // The log is kept so BATTLE_DROP can read the opponent's chosen index from it.
                    this.PlayLogInfo = log;

                    // スキルを発動した
                    if (IsOperationPlayer(this.StateInfo, current_player))
                    {
                        this.m_State = STATE.THIS_DROP;
                    }
                    else
                    {
                        // 相手のスキルが、即発動するまでビット
                        this.m_State = STATE.CONNECT_WAITING;
                    }

                    // Once the flow has started, the skill is no longer marked ready.
                    SetReady(false);

                    return (true);
                }

                // Calling Start while a flow is running stops it and reports failure.
                Stop();

                return (false);
            }

            // 起動スキルの更新
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool is_end = false;

                switch (this.m_State)
                {
                    // 自身をドロップに移動
                    case STATE.THIS_DROP:
                        {
                            // The first discard removes this skill card from its own character
                            // slot (Info.PosIndex). The second discard in BATTLE_DROP cannot start
                            // until this one finishes.
                            this.m_BattleToDrop.StartFlow(false, this.Info.PosIndex, true, false, false);
                            this.m_State = STATE.BATTLE_DROP;
                        }
                        break;

                    // 自身をドロップへ移動 => キャラクター置き場をバックする
                    case STATE.BATTLE_DROP:
                        {
                            // UpdateFlow is polled every frame; the selection is set up only after
                            // it reports that the first discard is done.
                            if (this.m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                            {

                                // スキルの対象になれるかどうか
                                OpponentSelectIn(current_player, target_player);

                                bool is_player_log = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                                // -1 is passed to StartFlow for the local player, who then picks
                                // the card; the opponent's index comes from the log.
                                int index = -1;

                                // プレイログがプレイヤーのログでなければ
                                if (is_player_log == false)
                                {
                                    // This index is already adjusted by AIPlayLog for the shift
                                    // caused by discarding this card first.
                                    index = this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1];
                                }
                                else
                                {
                                    // For the local player, cards that cannot be chosen are dimmed
                                    // and choosable ones undimmed, so only valid targets stand out
                                    // during selection.
                                    Field.Instance.m_FieldUI.FadeIn(0.4f);

                                    foreach (var item in current_player.CharacterCard)
                                    {
                                        if (IsSelectableCard(item))
                                        {
                                            item.SetState(CardInfo.STATE.DIM, false);
                                            item.IsUpdateParam = true;
                                        }
                                        else
                                        {
                                            item.SetState(CardInfo.STATE.DIM, true);
                                            item.IsUpdateParam = true;
                                        }
                                    }
                                }

                                // A second discard through the same BattleToDrop instance; the
                                // first finished in the previous state.
                                this.m_BattleToDrop.StartFlow(is_player_log, index, true, false, false);
                                // DROP_BATTLE polls the same BattleToDrop object until the chosen
                                // fighter has gone.
                                this.m_State = STATE.DROP_BATTLE;
                            }
                        }
                        break;

                    // 選択したキャラをドロップへ => デッキから引く
                    case STATE.DROP_BATTLE:
                        {
                            if (this.m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                            {
                                // キャラクター置き場のアニメーションを戻す
                                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                                {
                                    // The remaining character cards are renumbered from 0, and
                                    // each is given the new total so they lay out again. For
                                    // example, 4 cards minus 2 discards leaves PosIndex 0 and 1
                                    // with PosNum 2.
                                    current_player.CharacterCard[i].PosIndex = i;
                                    current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;

                                    current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                                    current_player.CharacterCard[i].SetState(CardInfo.STATE.CONTROL, false);
                                }

                                // This closes the fade opened in BATTLE_DROP, and
                                // OpponentSelectEnd pairs with the OpponentSelectIn call made
                                // there.
                                Field.Instance.m_FieldUI.FadeOut();

                                // フェードアウト終わり
                                OpponentSelectEnd(current_player, target_player);

                                this.m_State = STATE.DRAW;
                            }
                        }
                        break;

                    // デッキから引く
                    case STATE.DRAW:
                        {
                            // Starts drawing DRAW_NUM (1) card; DRAW_WAIT polls the draw until it
                            // completes.
                            this.m_DeckDrawToHand.StartFlow(DRAW_NUM);
                            this.m_State = STATE.DRAW_WAIT;
                        }
                        break;

                    // デッキから引く
                    case STATE.DRAW_WAIT:
                        {
                            if(this.m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                            {
                                // The next Update call reaches END and returns true.
                                this.m_State = STATE.END;
                            }
                        }
                        break;

                    // This state is polled until a skill log arrives; the player's own flow is
                    // driven entirely by that log.
                    case STATE.CONNECT_WAITING:
                        {
                            // PVPでないとき（AIの思考処理）
                            if (Setting.Instance.m_IsPvp == false)
                            {
                                // スキル実行
                                PlayLogInfo log02 = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                                // Outside PvP, the AI's decision is queued as a log so that the
                                // GetLog call below can consume it in the same step.
                                if (log02 != null)
                                {
                                    PlayLog.Instance.AddLog(log02);
                                }
                            }

                            // 対面が操作しているので、自分の時間を進める
                            if (ChessClock.Instance.IsStop() == true)
                            {
                                // The clock is started only when stopped, so repeated polls while
                                // waiting do not restart it.
                                ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                            }

                            // At most one log is taken from the queue per Update call.
                            PlayLogInfo log = PlayLog.Instance.GetLog();
                            if (log != null)
                            {
                                // 時間を止める
                                ChessClock.Instance.StopTime();
                                // The clock is stopped as soon as any log arrives, whatever its
                                // type.
                                if (log.LogType == PlayLogInfo.TYPE.SKILL)
                                {
                                    this.PlayLogInfo = log;

                                    // A target index of -1 means the other side declined. The flow
                                    // then ends without discarding this card, discarding a fighter
                                    // or drawing.
                                    if (log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] != -1)
                                    {
                                        this.m_State = STATE.THIS_DROP;
                                    }
                                    else
                                    {
                                        this.m_State = STATE.END;
                                    }
                                }
                                else
                                {
                                    // Logs that are not skill logs go to the phase, and this state
                                    // keeps waiting for the skill log.
                                    phase.CommonPlayLogSetting(log);
                                }
                            }
                        }
                        break;

                    // 終了
                    case STATE.END:
                        {
                            // The state is left at END, so IsRunning stays true until the skill is
                            // stopped or reset.
                            is_end = true;
                        }
                        break;
                }

                return is_end;
            }

            // 起動スキルの停止
            public override void Stop()
            {
                // Only the state is reset; the player fields and the two flow helpers are left as
                // they are.
                this.m_State = STATE.NONE;
            }

            // 状態のリセット
            public override void Reset()
            {
                Stop();
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // The default -1 means the AI declines unless a preferred fighter is found below.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;

                bool is_find = false;

                // Card "138" is preferred only if "136" or "137" is in hand; otherwise, or if
                // "138" is not fielded, "147" is tried.
                is_find = (current_player.HandCard.FindIndex(
                    delegate (CardInfo x)
                    {
                        return (x.SysID == "136" || x.SysID == "137");
                    }) != -1);

                // FindIndex gives a position in this copy, but the value stored in the log is that
                // card's PosIndex.
                List<CardInfo> list = new List<CardInfo>(current_player.CharacterCard);

                int find_index = -1;

                if (is_find == true)
                {
                    find_index = list.FindIndex(
                        delegate (CardInfo x)
                        {
                            return (x.SysID == "138");
                        }
                    );

                    if (find_index != -1)
                    {
                        // PosIndex is stored rather than the list position, because StartFlow on
                        // the receiving side takes a zone index.
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = list[find_index].PosIndex;
                    }
                }

                // The fallback runs when the hand condition failed or no fighter "138" is on the
                // field.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] == -1)
                {
                    find_index = list.FindIndex(
                        delegate (CardInfo x)
                        {
                            return (x.SysID == "147");
                        }
                    );

                    if (find_index != -1)
                    {
                        ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = list[find_index].PosIndex;
                    }
                }

                // The index is lowered by one when the target sits after this card, since this
                // card is discarded first and later cards shift down; e.g. this at 1 and target at
                // 3 gives 2.
                if (ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] != -1 &&
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] > Info.PosIndex)
                {
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1]--;
                }
            }

            /*
             *  スキルで選択可能なカードかどうか
             */
            protected bool IsSelectableCard(CardInfo info)
            {
                // A card is selectable only by this CharaID test against TARGET_CHARA_ID; zone,
                // state and owner are not checked here.
                if (!CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID))
                {
                    return false;
                }

                return (true);
            }
        }
    }
}
