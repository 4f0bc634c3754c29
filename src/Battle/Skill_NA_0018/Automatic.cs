/*
 * Automatic skill that offers to draw one life card to hand, but only when IsEnableSkill and
 * IsExecuteAttackSkill pass and its player holds at least two life cards; on yes it also grants
 * its own card 10000 power and an AddedDoubleStrike skill. Start sends the turn player into a
 * local confirmation and the other side into CONNECT_WAITING for that answer, and Update steps the
 * shared m_State through both paths to END. Granted effects are tracked in ExecutedList, and
 * IsExecute removes them when the card leaves the field or IsEndTurn holds. Stop only resets
 * m_State.
 */
using System;
using System.Collections.Generic;
using Battle;
using Battle.Skill_NA_0018;

namespace Battle
{
namespace Skill_NA_0018
{

    /// <summary>
    /// オート：自ターン終了時：自分のライフカードが2枚以上の場合はドローチェック しても良い 【自ルーク系】を持つ発動者のいるフィールドのキャラすべて【アクション】【ダブルアタック】を得る 【PP10000】
    /// </summary>
    public class Automatic : SkillBase
    {
        /// <summary>
        /// Values written into the log's SELECT_CONFIRM slot to record the choice; both sides
        /// compare the slot against YES.
        /// </summary>
        enum SKILL_PARAM_SELECT
        {
            NO = 0,
            YES = 1,
        }

        /// <summary>
        /// Lifecycle of an ExecutedList entry: NONE when added, EXEC once power and skill are
        /// granted, END once they are removed, so neither step is applied twice to the same entry.
        /// </summary>
        enum EXE_STATE
        {
            NONE = 0,
            EXEC = 1,
            END = 2,
        }

        /// <summary>
        /// SELECT_CONFIRM is an index into PlayLogInfo.Param, not a value; slot 3 carries the yes
        /// or no choice between the two players.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            // デッキから1ドローで確定のパラメータ
            SELECT_CONFIRM = 3,  // はい(1)・いいえ(0)
        }

        /// <summary>
        /// NONE means idle and ready to fire; END means finished and waiting for IsEndBattle before
        /// going back to NONE. The CONFIRM and WAIT states idle in Update until a button callback
        /// or a timer moves them on.
        /// </summary>
        enum STATE
        {
            NONE = 0,   // 無し
            CONNECT_WAITING,    // 相手のデッキ送りの返答待機

            LIFE_DRAW_CONFIRM_IN,   // 確認処理開始
            LIFE_DRAW_CONFIRM,      // 確認処理中
            LIFE_DRAW_CONFIRM_OUT,  // 確認処理終了
            LIFE_DRAW_IN,           // ライフカードドロー開始
            LIFE_DRAW,              // ライフカードドロー中
            ADD_SKILL_EFFECT,       // パワーアップ付与
            ADD_SKILL_EFFECT_WAIT,  // パワーアップ付与中
            END,        // 終了
        }

        /// <summary>
        /// BattleFieldPowerUp adds this value and BattleFieldPowerDown subtracts the same value, so
        /// a grant and its removal cancel out.
        /// </summary>
        const int POWER_UP_PARAM = 10000;

        private STATE m_State;
        /// <summary>
        /// Overwritten on every IsExecute call and read later when power is granted or removed, so
        /// it holds the latest state passed to IsExecute.
        /// </summary>
        private StateInfo m_StateInfo;
        /// <summary>
        /// Both players are stored in Start and reused by the grant and removal helpers, which take
        /// no player arguments.
        /// </summary>
        private Player m_CurrentPlayer;
        private Player m_TargetPlayer;

        // ライフカードを手札へコルーチンインスタンス
        private LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();


        /************************************************/
        // template function
        /************************************************/
        /// <summary> コンストラクタ </summary>
        public Automatic()
        {
        }

        /// <summary> インスタンス生成 </summary>
        public static SkillBase Create()
        {
            var skill = new Automatic();

            return skill;
        }

        /// <summary>
        /// スキルの種類取得
        /// </summary>
        /// <returns>デフォ値は defaultにしているので特殊カードは適切な値を返す</returns>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ATTACK;
        }

        /// <summary>
        /// エフェクトがスキル毎に入っている場合 True
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayEffect()
        {
            return true;
        }

        /// <summary>
        /// スキルを全部実行した時に発動するエフェクト
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        /// <summary>
        /// 発動条件を満たしているか確認する
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            m_StateInfo = state_info;

            // スキル終了処理
            // 呼び出しが多すぎるのでコールバックに入れた
            if (ExecutedList.Count > 0)
            {
                // 上から順番に確認（下からだと引く事で番兵が鳴る）
                for (int i = ExecutedList.Count - 1; i >= 0; i--)
                {
                    // Walking the list downward keeps the indexes still to visit in range after an
                    // entry is removed. The effect is removed before the entry, because
                    // RemoveExecutedSkillEffect has to find the entry in the list.
                    CardInfo card_info = ExecutedList[i].CardInfo;
                    
                    // フィールドにキャラクターが残っていない場合は、実行リストから削除してスキル終了処理をする
                    if (IsEffectExitPos(card_info))
                    {
                        RemoveExecutedSkillEffect(card_info);
                        RemoveExecutedList(card_info);
                    }
                }
                
                // フェイズが相手ターンになったら全て解除
                if (IsEndTurn(state_info) == true)
                {
                    // At turn end every remaining entry is dropped, whether or not its card is
                    // still on the field. Entries not in EXEC state skip the effect removal but
                    // are still removed from the list.
                    for (int i = ExecutedList.Count - 1; i >= 0; i--)
                    {
                        RemoveExecutedSkillEffect(ExecutedList[i].CardInfo);
                        RemoveExecutedList(ExecutedList[i].CardInfo);
                    }
                }
            }
            
            // switch文はスキルフローを改変しやすくする為あえて使用していない

            if (m_State == STATE.NONE)
            {
                // ステートを見て発動判断
                if (IsEnableSkill(current_player, target_player) == false)
                {
                    return false;
                }

                // 現在のフェイズが自分のアタックフェイズか
                if (IsExecuteAttackSkill(state_info, current_player) == false)
                {
                    return false;
                }

                // 発動するのにコストがある場合はチェック
                if (current_player.LifeCard.Count <= 1)
                {
                    // At least two life cards are needed: with 2 the check passes, with 1 or 0 the
                    // skill does not fire.
                    return false;
                }

                return true;
            }

            // Once finished, the skill stays in END and cannot fire again until IsEndBattle lets
            // Stop return it to NONE.
            if (m_State == STATE.END)
            {
                // スキル終了処理
                if (IsEndBattle(state_info) == true)
                {
                    Stop();
                }

                return false;  // 終了した後は実行しない
            }

            return false;
        }

        /// <summary>
        /// スキル効果開始時処理
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // switch文はスキルフローを改変しやすくする為あえて使用していない
            if (m_State == STATE.NONE)
            {
                m_CurrentPlayer = current_player;
                m_TargetPlayer = target_player;

                // 相手の効果でない場合は自分のライフを手札に加える
                if (IsActiveTurnPlayer(StateInfo, current_player) == true)
                {
                    // The turn player answers the confirmation locally; the other side waits in
                    // CONNECT_WAITING for that answer to arrive in the play log.
                    m_State = STATE.LIFE_DRAW_CONFIRM_IN;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }
                return true;
            }

            return false; // 終了した後は実行しない
        }

        /// <summary>
        /// スキル効果Update
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false; // フロー終了

            // スキルフロー
            switch (m_State)
            {
                /***
                 * 相手の効果の場合
                 */
                case STATE.CONNECT_WAITING:
                    // Outside PvP the code writes the answer itself. It records YES only when the
                    // hero card's SysID is one of the two listed IDs and the player has five or
                    // more life cards, and NO otherwise; a listed ID with four life cards still
                    // gives NO.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        PlayLogInfo send_log = new PlayLogInfo(StateInfo.Clone());
                        send_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        // 必要なプレイログを自分で作成して送る------------------
                        send_log.LogType = PlayLogInfo.TYPE.SKILL;
                        if (current_player.HeroCard.SysID == "168" || current_player.HeroCard.SysID == "169")
                        {
                            if (current_player.LifeCard.Count >= 5)
                            {
                                send_log.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] = (int)SKILL_PARAM_SELECT.YES;
                            }
                            else
                            {
                                send_log.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] = (int)SKILL_PARAM_SELECT.NO;
                            }
                        }
                        else
                        { 
                            send_log.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] = (int)SKILL_PARAM_SELECT.NO;
                        }

                        PlayLog.Instance.AddLog(send_log);
                    }

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);

                    // Polls once per Update; with no log yet the state stays CONNECT_WAITING and
                    // the next Update checks again.
                    PlayLogInfo log = PlayLog.Instance.GetLog();
                    if (log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        if (log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            // スキル発動
                            PlayLogInfo = log;

                            // The received log becomes this skill's log, and its SELECT_CONFIRM
                            // slot decides whether this side also runs the life draw or ends here.
                            if (log.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] == (int)SKILL_PARAM_SELECT.YES)
                            {
                                m_State = STATE.LIFE_DRAW_IN;
                            }
                            else
                            {
                                m_State = STATE.END;
                            }
                        }
                        else
                        {
                            // Logs of any other type go to the phase's common log handling instead
                            // of this skill.
                            phase.CommonPlayLogSetting(log);
                        }
                    }
                    break;
                /***
                 * 自分の効果の場合
                 */
                case STATE.LIFE_DRAW_CONFIRM_IN:
                    // 必要なプレイログを自分で作成して送る準備------------------
                    PlayLogInfo = new PlayLogInfo(StateInfo);
                    // A fresh log is built here and filled in by the button callbacks; it is sent
                    // only in LIFE_DRAW_CONFIRM_OUT.
                    PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
                    Field.Instance.m_FieldUI.FadeIn(0.4f);

                    // The two listed hero SysIDs get a different confirmation text, but the choice
                    // itself is handled the same way.
                    if (current_player.HeroCard.SysID == "168" || current_player.HeroCard.SysID == "169")
                    {
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_147"));
                    }
                    else
                    {
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
                    }


                    // Both callbacks stop the clock, fade the UI out, record YES or NO in
                    // SELECT_CONFIRM and move to LIFE_DRAW_CONFIRM_OUT. They run on a later button
                    // press, after the state below has already been set.
                    Action blue_button = () =>
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        Field.Instance.m_FieldUI.FadeOut(null,0.2f);
                        PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] = (int)SKILL_PARAM_SELECT.YES;
                        m_State = STATE.LIFE_DRAW_CONFIRM_OUT;
                    };
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(blue_button);
                    Action red_button = () =>
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
                        PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] = (int)SKILL_PARAM_SELECT.NO;
                        m_State = STATE.LIFE_DRAW_CONFIRM_OUT;
                    };
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(red_button);

                    // Set after the callbacks are wired, so Update idles in LIFE_DRAW_CONFIRM
                    // until one of them fires.
                    m_State = STATE.LIFE_DRAW_CONFIRM;
                    break;
                case STATE.LIFE_DRAW_CONFIRM:
                    break;
                // Hides the window and sends the choice so the other side's CONNECT_WAITING can
                // read it, then follows the same branch that side takes.
                case STATE.LIFE_DRAW_CONFIRM_OUT:
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    PlayLog.Instance.AddLog(PlayLogInfo);

                    if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_CONFIRM] == (int)SKILL_PARAM_SELECT.YES)
                    {
                        m_State = STATE.LIFE_DRAW_IN;
                    }
                    else
                    {
                        m_State = STATE.END;
                    }

                    break;
                /***
                 * 共通処理
                 */
                case STATE.LIFE_DRAW_IN:
                    // Draws exactly one life card; LIFE_DRAW then polls the flow until it reports
                    // completion.
                    m_LifeDrawToHand.StartFlow(1);
                    m_State = STATE.LIFE_DRAW;
                    break;
                case STATE.LIFE_DRAW:
                    if (m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player) == true)
                    {
                        m_State = STATE.ADD_SKILL_EFFECT;
                    }
                    break;
                case STATE.ADD_SKILL_EFFECT:
                    // The entry must be added first, because AppendExecutedSkillEffect only grants
                    // to an entry for this card that is still in NONE state; without the entry
                    // nothing is granted.
                    AppendExecutedList(Info);

                    AppendExecutedSkillEffect(Info);
                    // The timer ends the flow 1.5 seconds later; until then Update idles in
                    // ADD_SKILL_EFFECT_WAIT.
                    LeanTween.delayedCall(Card.gameObject, 1.5f, () =>
                    {
                        m_State = STATE.END;
                    });

                    m_State = STATE.ADD_SKILL_EFFECT_WAIT;
                    break;
                case STATE.ADD_SKILL_EFFECT_WAIT:
                    break;
                // スキルフロー終了
                case STATE.END:
                    ret = true;
                    break;

            } // switch

            return ret;
        }

        /// <summary>
        /// スキル処理中止時処理
        /// </summary>
        public override void Stop()
        {
            // Only the flow state is reset; granted power and skills stay tracked in ExecutedList
            // until IsExecute removes them.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキル初期化
        /// </summary>
        public override void Reset()
        {
            Stop();
        }



        /************************************************/
        // 特殊処理追加
        /************************************************/

        /// <summary>
        /// リストに追加
        /// </summary>
        protected ExecutedInfo AppendExecutedList(CardInfo info, int exe_state = (int)EXE_STATE.NONE, int exe_turn = 0)
        {
            // スキルの実行済みを管理しておけるようなシステムを入れる
            ExecutedInfo new_info = new ExecutedInfo();
            // New entries start in NONE with turn 0 by default, which is the state
            // AppendExecutedSkillEffect looks for.
            new_info.State = exe_state;
            new_info.Turn = exe_turn;

            new_info.CardInfo = info;

            this.ExecutedList.Add(new_info);
            return new_info;
        }

        /// <summary>
        /// リストから削除
        /// </summary>
        protected ExecutedInfo RemoveExecutedList(CardInfo info)
        {
            // Matches by card UID and removes the first such entry; when nothing matches it
            // returns null and leaves the list unchanged.
            ExecutedInfo index = this.ExecutedList.Find(exe => exe.CardInfo.UID == info.UID);
            if (index != null) this.ExecutedList.Remove(index);
            return index;
        }

        /// <summary>
        /// スキル付与
        /// </summary>
        protected void AppendExecutedSkillEffect(CardInfo info)
        {
            // Picks the newest entry for this card that has not been granted yet; if there is
            // none, the grant is skipped, so one entry never boosts a card twice. The state and
            // players used below are the ones stored by IsExecute and Start.
            ExecutedInfo exe_info = this.ExecutedList.FindLast(exe => (exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.NONE));

            if (exe_info == null)
                return;

            BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, info.Card);     // 攻撃力10000増やす

            AppendCardSkill<AddedDoubleStrike>(info, "Battle_Skill_0018_AddSkillText");

            exe_info.State = (int)EXE_STATE.EXEC;
        }

        /// <summary>
        /// スキル消滅
        /// </summary>
        protected void RemoveExecutedSkillEffect(CardInfo info)
        {
            // Only granted entries are reversed; NONE and END entries return early, so an effect
            // is never removed twice.
            ExecutedInfo exe_info = this.ExecutedList.Find(exe => (exe.CardInfo.UID == info.UID && exe.State == (int)EXE_STATE.EXEC));

            if (exe_info == null)
                return;

            BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, info.Card);    // 攻撃力を周辺キャラから減らす

            RemoveCardSkill<AddedDoubleStrike>(info);

            exe_info.State = (int)EXE_STATE.END;
        }

        /// <summary>
        /// カードのスキルテキスト追加
        /// </summary>
        protected void AppendCardSkill<T>(CardInfo info, string skill_text_label) where T : SkillBase, new()
        {
            // テキストでスキルを使用しておきながらスキルが無い場合は特殊処理
            var index = info.SkillList.Exists(s => s as T != null);
            // An existing skill of type T on the card blocks the add, so repeated grants never
            // stack a second copy.
            if (index == true)
            {
                return;
            }

            var skill = new T();
            skill.ID = this.ID;
            skill.Card = info.Card;
            // Index is one past the current count, so with two skills already listed the new one
            // gets 3.
            skill.Index = info.SkillList.Count + 1;
            skill.TextLabel = skill_text_label;
            skill.Info = info;
            info.SkillList.Add(skill);
        }

        /// <summary>
        /// カードのスキルテキスト削除
        /// </summary>
        protected void RemoveCardSkill<T>(CardInfo info) where T : SkillBase
        {
            // Removes only the first skill of type T; the break also ends the loop right after the
            // list changes.
            for (var i = 0; i < info.SkillList.Count; i++)
            {
                var skill = info.SkillList[i] as T;
                if (skill != null)
                {
                    info.SkillList.Remove(skill);
                    break;
                }
            }
        }
    } // Automatic
}
}
