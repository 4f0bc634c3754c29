/*
 * Runs a main-phase activated skill. When this card sits in the character area on its owner's own
 * main turn, and at least one discard-pile card passes IsSelectableCard, the operating side moves
 * this card to the discard pile. It then picks up to one level-1 TARGET_CHARA_ID card from the
 * discard pile, puts it into battle, and checks for interrupt skills. The other side waits in
 * CONNECT_WAITING for a skill log, then replays the same steps using the index stored in parameter
 * slot 3, or ends if that slot holds -1. Every step is driven by m_State. Start must be called
 * from NONE, Update is polled until it returns true, and Stop or Reset return the skill to NONE.
 */
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_NA_0149
    {
        // 起動メイン スキル
        public class Activated : SkillBase
        {
            // スキルカード選択数
            private const int SELECT_NUM = 1;

            // コストの合計値
            private const int ENERGY_COST = 1;

            // 対象のキャラ
            private const string TARGET_CHARA_ID = "ブロリー：Br";

            // スキルパラメータ
            public enum SKILL_PARAM_SUB
            {
                /// <summary>
                /// Parameter slot 3 of the play log holds the chosen discard-pile PosIndex.
                /// AIPlayLog writes -1 here when nothing matched, and the waiting side reads -1 as
                /// "no target".
                /// </summary>
                SELECT_TARGET_INDEX_1 = 3,       // ドロップからバトルへ
            }

            // スキルの進捗ステート
            enum STATE
            {
                NONE = 0,
                THIS_DROP,              // 自身をドロップ
                BATTLE_DROP,            // バトルゾーンからドロップ
                DROP_BATTLE,            // ドロップからバトルゾーンへ
                CONNECT_WAITING,        // 接続待ち
                FADE_OUT,               // フェードアウト
                SKILL_CHECK,            // 効果解決時スキル
                SKILL_UPDATE,           // 効果解決時スキルの更新
                END,                    // 終了
            };

            /// <summary>
            /// NONE means idle. Every other value counts as running for IsRunning and Start, and
            /// the state goes back to NONE only through Stop or Reset.
            /// </summary>
            STATE m_State = STATE.NONE;

            // 進行中の自プレイヤー
            private Player m_CurrentPlayer = null;
            // 進行中の他プレイヤー
            private Player m_TargetPlayer = null;

            // バトルゾーンからドロップへのクラス
            private BattleToDrop m_BattleToDrop = new BattleToDrop();
            // ドロップからバトルへのクラス
            private DropToBattle m_DropToBattle = new DropToBattle();
            // スキルフロークラス
            SkillFlow m_SkillFlow = new SkillFlow();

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

            public override bool IsRunning(Player current_player, Player target_player)
            {
                // END also counts as running, so the skill stays busy after finishing until Stop
                // or Reset is called.
                if (this.m_State != STATE.NONE)
                {
                    return (true);
                }

                return (false);
            }

            // スキル発動できるかどうか
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // The checks run in order, and the first one that fails returns SetReady(false)
                // without testing the rest.
                if (this.m_State == STATE.NONE)
                {
                    // ウリン１体のみ
                    if (current_player.HeroCard.SysID == "135")
                    {
                        // Only a hero with SysID "135" is limited here. For example, a count of 3
                        // ends the check, while a count of 2 falls through to the remaining
                        // conditions.
                        if (current_player.GetCharacterCardCount() >= 3)
                        {
                            // ウリン２体スキル配置しているとき
                            // ３体以上はパス
                            return SetReady(false);
                        }
                    }

                    // 起動スキルの発動条件
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return (SetReady(false));
                    }

                    // メインフェイズのみ
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        // A call during any phase other than MAIN stops here, even if every other
                        // condition would pass.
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
                        // The skill can only be used while the card is in the character area. Once
                        // THIS_DROP moves it away, this check would fail on a later call.
                        return (SetReady(false));
                    }

                    // 1固姿のブロリードロップに存在するかどうか
                    bool is_find = false;
                    // Activation requires at least one card that IsSelectableCard accepts, so the
                    // selection flow started later never opens on an empty choice.
                    for (int i = 0; i < current_player.DropCard.Count; i++)
                    {
                        if (IsSelectableCard(current_player.DropCard[i]))
                        {
                            is_find = true;
                            break;  // 一つでも見つかればOK
                        }
                    }

                    // Without a matching discard-pile card, the skill is reported as not ready.
                    if (!is_find)
                    {
                        return (SetReady(false));
                    }

                    // 発動できるので、取れその状態を常時チェック
                    return (SetReady(true));
                }

                // Being asked while the skill is already running resets it to NONE and still
                // reports true.
                Reset();

                return (true);
            }

            // 起動スキルの開始
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Start only advances from NONE. If a flow is already in progress, Stop returns
                // the state to NONE and Start reports false.
                if (this.m_State == STATE.NONE)
                {
                    this.PlayLogInfo = log;

                    // スキルを発動した
                    if (IsOperationPlayer(this.StateInfo, current_player))
                    {
                        // The operating side begins by sending this card to the discard pile. The
                        // other side skips ahead to waiting for the log.
                        this.m_State = STATE.THIS_DROP;
                    }
                    else
                    {
                        // 相手のスキルが、即発動するまでビット
                        this.m_State = STATE.CONNECT_WAITING;
                    }

                    // The ready flag is cleared as soon as the skill starts.
                    SetReady(false);

                    return (true);
                }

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
                            // This card leaves the character area first, using its own PosIndex,
                            // before the discard-pile selection starts.
                            this.m_BattleToDrop.StartFlow(false, this.Info.PosIndex, true, false, false);
                            // The move begins here, and BATTLE_DROP then polls it every frame
                            // until it completes.
                            this.m_State = STATE.BATTLE_DROP;
                        }
                        break;

                    // 自身をドロップへ移動 => キャラクター置き場をバックする
                    case STATE.BATTLE_DROP:
                        {
                            // Until UpdateFlow returns true, the state stays BATTLE_DROP and
                            // Update returns false.
                            if (this.m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                            {

                                // スキルの対象になれるかどうか
                                OpponentSelectIn(current_player, target_player);

                                // This is read before the selection is configured because it
                                // decides the path. The local player picks from a list, while any
                                // other log has its indices filled in from PlayLogInfo.
                                bool is_player_log = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                                // The selection types are cleared first, since the three
                                // SetSelectType calls below are repeated on every run of this
                                // state.
                                this.m_DropToBattle.TypeClear();

                                // 複数選択
                                this.m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);

                                // 指定のレベル
                                this.m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_LEVEL_EQUAL);

                                // 指定のキャラのみ
                                this.m_DropToBattle.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);

                                // 選択可能最小数（０以上）
                                this.m_DropToBattle.SelectCardListFlow.MinNum = 0;

                                // 選択可能最大数（１以上）
                                this.m_DropToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;

                                // 選択対象のレベル１
                                this.m_DropToBattle.SelectCardListFlow.AddTargetLevel(1);

                                // 選択対象のキャラはTARGET_CHARA_ID
                                this.m_DropToBattle.SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID, 1);

                                // プレイログがプレイヤーのログでなければ
                                if (is_player_log == false)
                                {
                                    // コストが、１以下のもの（SELECT_NUM（１枚））
                                    this.m_DropToBattle.m_SelectNum = SELECT_NUM;

                                    // The loop runs SELECT_NUM times, which is once at the current
                                    // value of 1, so exactly one logged index is added.
                                    for (int i = 0; i < SELECT_NUM; i++)
                                    {
                                        // Each replayed choice is read from consecutive parameter
                                        // slots starting at slot 3; with SELECT_NUM at 1 only slot
                                        // 3 is read.
                                        this.m_DropToBattle.AddSelectIndex(this.PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1 + i]);
                                    }
                                }

                                // For the local player the selection list is shown; otherwise the
                                // indices taken from the log are applied directly.
                                this.m_DropToBattle.StartFlow(is_player_log, current_player, target_player);
                                // The placement flow is started before the switch to DROP_BATTLE,
                                // so that state only needs to poll it.
                                this.m_State = STATE.DROP_BATTLE;
                            }
                        }
                        break;

                    // ドロップからバトルへ => 終了
                    case STATE.DROP_BATTLE:
                        {
                            // UpdateFlow returns true once the chosen card, or no card, has been
                            // handled. It receives this skill's StateInfo and Info.
                            if (this.m_DropToBattle.UpdateFlow(phase, this.StateInfo, this.Info))
                            {

                                // フェードアウト終わり
                                OpponentSelectEnd(current_player, target_player);

                                // The flow moves on to SKILL_CHECK instead of END, so any
                                // interrupt skills set off by the placement are found and run
                                // before this skill finishes.
                                this.m_State = STATE.SKILL_CHECK;
                            }
                        }
                        break;

                    // Against the computer, its choice is produced and queued here, so the GetLog
                    // call below sees it on this frame or a later one.
                    case STATE.CONNECT_WAITING:
                        {
                            // PVPでないとき（AIの思考処理）
                            if (Setting.Instance.m_IsPvp == false)
                            {
                                // スキル実行
                                PlayLogInfo log02 = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                                // ThinkingOtherSkill may return null, which means no log is added
                                // on this frame.
                                if (log02 != null)
                                {
                                    PlayLog.Instance.AddLog(log02);
                                }
                            }

                            // 対面が操作しているので、自分の時間を進める
                            if (ChessClock.Instance.IsStop() == true)
                            {
                                // The clock counts for the opponent's hero PlayerType while this
                                // side waits for their input.
                                ChessClock.Instance.CountStart(target_player.HeroCard.PlayerType);
                            }

                            // GetLog is polled once per Update call. A null result leaves the
                            // state unchanged, so waiting continues on the next frame.
                            PlayLogInfo log = PlayLog.Instance.GetLog();
                            if (log != null)
                            {
                                // 時間を止める
                                ChessClock.Instance.StopTime();
                                // Only a skill log resumes this skill. Other log types are passed
                                // to the phase in the else branch.
                                if (log.LogType == PlayLogInfo.TYPE.SKILL)
                                {
                                    this.PlayLogInfo = log;

                                    // A logged -1 sends the waiting side straight to END. In that
                                    // case it does not replay the self-drop or the placement
                                    // either.
                                    if (log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] != -1)
                                    {
                                        // On replay, BATTLE_DROP sees a log that is not the local
                                        // player's. It therefore takes the logged index instead of
                                        // opening a selection.
                                        this.m_State = STATE.THIS_DROP;
                                    }
                                    else
                                    {
                                        this.m_State = STATE.END;
                                    }
                                }
                                else
                                {
                                    // A log that is not a skill log is passed to the phase for the
                                    // usual handling, and waiting continues.
                                    phase.CommonPlayLogSetting(log);
                                }
                            }
                        }
                        break;

                    // フェードアウト中
                    case STATE.FADE_OUT:
                        {
                            // The state waits while the field UI fade is active and moves to END
                            // once the fade is finished.
                            if (Field.Instance.m_FieldUI.IsFadeActive() == false)
                            {
                                this.m_State = STATE.END;
                            }
                        }
                        break;

                    // 効果解決時スキル 確認
                    case STATE.SKILL_CHECK:
                        {
                            // 効果解決時のスキルをチェックして登録
                            if (this.m_SkillFlow.CheckInterruptSkill(this.StateInfo, current_player, target_player))
                            {
                                // 臨時ターンスキルがある、フェーズを抜けてアピア臨時待ちを伝える
                                this.m_SkillFlow.StartAppearCounter(phase, this.StateInfo, current_player, target_player);
                                this.m_State = STATE.SKILL_UPDATE;
                            }
                            else
                            {
                                this.m_State = STATE.END;
                            }
                        }
                        break;

                    // 効果解決時のスキルを更新
                    case STATE.SKILL_UPDATE:
                        {
                            // UpdateCounter returning true means the interrupt handling is
                            // finished.
                            if (this.m_SkillFlow.UpdateCounter())
                            {
                                this.m_State = STATE.END;
                            }
                        }
                        break;

                    // 終了
                    case STATE.END:
                        {
                            // END returns true on every call until Stop or Reset sets the state
                            // back to NONE.
                            is_end = true;
                        }
                        break;
                }

                return is_end;
            }

            // 起動スキルの停止
            public override void Stop()
            {
                // Only the state is reset. The BattleToDrop, DropToBattle and SkillFlow objects
                // keep their contents and are reconfigured the next time the skill starts.
                this.m_State = STATE.NONE;
            }

            // 状態のリセット
            public override void Reset()
            {
                // Reset and Stop behave the same way.
                Stop();
            }

            public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
            {
                base.AIPlayLog(ai_log, current_player, target_player);

                // -1 marks no target; it stays unless a discard-pile card passes IsSelectableCard,
                // and then the first such card's PosIndex is stored.
                ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = -1;

                // Find returns the first matching card in discard-pile order. For example, with
                // matching cards at PosIndex 2 and 5, the value 2 is stored.
                List<CardInfo> list = new List<CardInfo>(current_player.DropCard);

                CardInfo find = list.Find(
                    delegate (CardInfo x)
                    {
                        return IsSelectableCard(x);
                    }
                );

                if (find != null)
                {
                    // This is the same slot that BATTLE_DROP reads on replay and that
                    // CONNECT_WAITING tests against -1.
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_TARGET_INDEX_1] = find.PosIndex;
                }
            }

            /*
             *  スキルで選択可能なカードかどうか
             */
            protected bool IsSelectableCard(CardInfo info)
            {
                // Both conditions must hold: the character ID contains TARGET_CHARA_ID and the
                // cost is exactly 1.
                if (!CardTable.IsContainChar(info.CharaID, TARGET_CHARA_ID))
                {
                    // A card whose character ID does not contain TARGET_CHARA_ID is rejected
                    // before its cost is looked at.
                    return false;
                }

                // Only a cost of exactly 1 is accepted. For example, a matching character with
                // cost 0 or 2 returns false.
                if (info.Cost != 1)
                {
                    return false;
                }

                // This point is reached only when both checks have passed.
                return (true);
            }
        }
    }
}
