/*
 * Runs an extra-activated skill where the turn player picks one non-rested hero or character whose
 * CharaID matches TARGET_CHARA_ID and raises its field power by 10000 or by 5000. The 5000 choice
 * also deals Life damage to the opponent. IsExecute gates activation: own turn, main phase, and
 * the card in hand or extra. On every call, IsExecute also removes boosts recorded in ExecutedList
 * that have expired, by lowering power again. Start moves m_State from NONE to FADE, and Update is
 * then polled as a state machine: FADE lifts candidates and opens the prompt, SELECT reads
 * touches, SELECT_EXEC offers the two choices, POWER_UP applies and logs the effect, LIFE_DAMAGE
 * drives m_LifeDamage, and EXEC reports completion. The side that is not the active turn player
 * goes through CONNECT_WAITING instead, rebuilding target and choice from the received play log.
 */
using UnityEngine;

namespace Battle.Skill_0666
{
    /// <summary>
    /// 特殊発動スキル
    /// </summary>
    public class ExtraActivated : SkillBase
    {
        #region define

        /// <summary>
        /// Power added by the first choice (SKILL_EXEC.POWER_10000); IsExecute subtracts the same
        /// amount when that boost ends, so the two uses must stay equal.
        /// </summary>
        private const int POWER_UP_PARAM_MAX = 10000;       // パワー上昇量
        /// <summary>
        /// Power added by the second choice, which also starts the Life damage flow; IsExecute
        /// subtracts this amount for RUN_5000 entries.
        /// </summary>
        private const int POWER_UP_PARAM_MIN = 5000;        // パワー上昇最小量
        /// <summary>
        /// Passed to LifeDamage.StartFlow when the 5000 choice is applied in POWER_UP.
        /// </summary>
        private const int LIFE_DAMAGE_PARAM = 1;            // 相手に与えるLifeダメージ量
        private const int FONT_SIZE = 22;                   // フォントサイズ
        /// <summary>
        /// Also used in FADE as the end value of the fade alpha tween, so changing it changes how
        /// dark the fade becomes as well as the line spacing.
        /// </summary>
        private const float FONT_LINE_SPACING = 0.7f;       // フォントの行間
        private const int SELECT_NUM = 2;                   // 選択できるカードの数
        private const int SELECT_DECK_NUM = 1;              // デッキから特定のカードを選択。手札に加えるカードの枚数

        /// <summary>実行状態 スキル処理順から取得</summary>
        private enum EXEC_STATE
        {
            NONE = 0,       // なし
            /// <summary>
            /// Stored as an int in ExecutedInfo.State by POWER_UP; IsExecute maps RUN_10000 and
            /// RUN_5000 back to the amount to subtract.
            /// </summary>
            RUN_10000,      // 実行中 パワー10000
            RUN_5000,       // 実行中 パワー5000
            END,            // 終了
        }
        /// <summary>パラメータ取得用</summary>
        public enum SKILL_PARAM_0666 : int
        {
            /// <summary>
            /// Indices into PlayLogInfo.Param: slot 3 holds the target's position, slot 4 its index
            /// within that position and slot 5 the chosen SKILL_EXEC, written in POWER_UP and read
            /// back in CONNECT_WAITING.
            /// </summary>
            SELECT_POSITION = 3,
            SELECT_INDEX = 4,
            SELECT_SKILL_EXEC = 5,
        }

        /// <summary>選択したスキル</summary>
        private enum SKILL_EXEC
        {
            /// <summary>
            /// These numeric values travel through the play log as ints, so changing them would
            /// make the receiving side apply the other choice.
            /// </summary>
            POWER_10000 = 0,    // パワー10000アップ
            POWER_5000 = 1,     // パワー5000アップ
        }
        #endregion

        /// <summary>状態</summary>
        private enum STATE
        {
            NONE = 0,
            FADE,              // フェード演出用
            SELECT,             // 選択中
            /// <summary>
            /// Update does nothing in WAIT; the machine only leaves it when a UI callback (confirm
            /// window close or a skill button) assigns the next state.
            /// </summary>
            WAIT,               // 入力待ち
            SELECT_EXEC,        // スキル選択
            POWER_UP,           // パワーアップ
            LIFE_DAMAGE,        // 相手にLifeダメージ
            /// <summary>
            /// Used by the side that is not the active turn player; it shows no selection UI and
            /// waits for the opponent's SKILL log.
            /// </summary>
            CONNECT_WAITING,    // 通信待ち状態
            EXEC,               // 実行処理
        }


        /// <summary>
        /// Compared through CardTable.IsContainChar with each candidate's CharaID in FADE, SELECT
        /// and SELECT_EXEC.
        /// </summary>
        private readonly string TARGET_CHARA_ID = "ゴテンクス"; // 対象キャラのCharaID
        private STATE m_State;                          // 現在の状態
        /// <summary>
        /// Set by a skill button callback or from the received log, and read in POWER_UP to pick
        /// the amount, the ExecutedInfo state and whether Life damage follows.
        /// </summary>
        private SKILL_EXEC m_SkillExec;                 // スキルの実行方法
        /// <summary>
        /// Chosen in SELECT or rebuilt in CONNECT_WAITING; both paths enter POWER_UP only with it
        /// non-null, which POWER_UP relies on when it dereferences it.
        /// </summary>
        private Card m_TargetCard;                      // 選択された対象のカード
        /// <summary>
        /// One instance is reused; POWER_UP calls StartFlow before LIFE_DAMAGE polls UpdateFlow.
        /// </summary>
        private LifeDamage m_LifeDamage = new LifeDamage(); // Lifeダメージ処理


        /// <summary>
        /// 生成処理からスキル生成
        /// </summary>
        public static SkillBase Create()
        {
            return new ExtraActivated();
        }

        /// <summary>
        /// スキルタイプ
        /// </summary>
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.EXTRA;
        }

        /// <summary>
        /// スキルエフェクトの再生
        /// </summary>
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                Card.gameObject,
                Card.GetCardEffectRot()
            );
        }

        /// <summary>
        /// スキルエフェクトが再生中かどうか
        /// </summary>
        public override bool IsPlayEffect()
        {
            // Always reports no effect in progress, whether or not PlaySkillEffect was called.
            return false;
        }

        /// <summary>
        /// スキルが実行中か
        /// </summary>
        public override bool IsRunning(Player current_player, Player target_player)
        {
            // Every state other than NONE counts as running, including WAIT and the finished EXEC;
            // only Stop and Reset set NONE again.
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        /// <summary>
        /// スキルが実行可能か
        /// </summary>
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // 効果終了判定
            if (ExecutedList.Count > 0)
            {
                // 効果が解除されていたら効果を終了する
                for (int i = ExecutedList.Count -1 ;i >= 0; i--)
                {
                    // The loop walks backward so RemoveAt(i) cannot shift entries not yet visited;
                    // each entry stands for one boost applied in POWER_UP.
                    EXEC_STATE exec_state = (EXEC_STATE)ExecutedList[i].State;
                    CardInfo target_info = ExecutedList[i].CardInfo;

                    bool end_effect = false;

                    // At turn end every recorded boost ends, whatever its amount; otherwise an
                    // entry ends only when IsEffectExitPos reports that its card has left the
                    // effect range.
                    if (IsEndTurn(state_info))
                    {
                        // ターンの終了判定
                        end_effect = true;
                    }
                    else
                    {
                        switch (exec_state)
                        {
                            case EXEC_STATE.RUN_5000:
                                if (IsEffectExitPos(target_info))
                                {
                                    // 効果範囲に居なくなったら終了
                                    end_effect = true;
                                }
                                break;
                            case EXEC_STATE.RUN_10000:
                                if (IsEffectExitPos(target_info))
                                {
                                    // 効果範囲に居なくなったら終了
                                    end_effect = true;
                                }
                                break;
                        }
                    }

                    if (end_effect)
                    {
                        // 効果の終了
                        int power = 0;
                        // The amount comes from the stored state: RUN_5000 gives 5000 and
                        // RUN_10000 gives 10000; any other state leaves power at 0.
                        if (exec_state == EXEC_STATE.RUN_5000)
                        {
                            power = POWER_UP_PARAM_MIN;
                        }
                        else if (exec_state == EXEC_STATE.RUN_10000)
                        {
                            power = POWER_UP_PARAM_MAX;
                        }

                        // Undoes the CommonFieldPowerUp from POWER_UP on the same card, and the
                        // entry is then removed so the same boost is not lowered twice.
                        CommonFieldPowerDown(current_player, power, target_info.Card, false);

                        ExecutedList.RemoveAt(i);
                    }
                }
            }

            // The cleanup above runs on every call, even while the skill is mid-run; readiness is
            // evaluated only while idle.
            if (m_State == STATE.NONE)
            {
                if (!IsEnableSkill(current_player, target_player))
                {
                    return SetReady(false);
                }

                // 自分のターンのみ実行可能
                if (!IsCurrentTurn(state_info, current_player))
                {
                    return SetReady(false);
                }

                // メインフェイズのみ実行可能
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                // 自身が手札にあるカードか
                if ((Info.Position != CardInfo.POSITION.HAND) && (Info.Position != CardInfo.POSITION.EXTRA))
                {
                    return SetReady(false);
                }

                return SetReady(true);
            }

            // While the skill is running it never reports itself ready, so it cannot be started a
            // second time until it returns to NONE.
            return SetReady(false);
        }

        /// <summary>
        /// スキルを開始する
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Only an idle skill can start. The log argument is not used; PlayLogInfo is created
            // in FADE on the active side or taken from the received log in CONNECT_WAITING.
            if (m_State == STATE.NONE)
            {
                m_State = STATE.FADE;
                SetReady(false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// スキル更新
        /// </summary>
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool end = false;

            switch (m_State)
            {
                case STATE.FADE:
                    // Counts the hero and the character cards that are not in REST and whose
                    // CharaID contains TARGET_CHARA_ID. With zero matches the skill goes straight to EXEC and
                    // nothing happens.
                    int target_count = 0;

                    // フェードイン
                    if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
                    {
                        target_count++;
                    }

                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
                        {
                            target_count++;
                        }
                    }

                    if (target_count > 0)
                    {
                        // The active turn player drives selection locally; the other side waits
                        // for the log carrying that choice.
                        if (IsActiveTurnPlayer(StateInfo, current_player))
                        {
                            // ログを生成
                            PlayLogInfo = new PlayLogInfo(this.StateInfo);
                            // This fresh log is what POWER_UP later fills in slots 3 to 5 and adds
                            // to PlayLog.
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            // フェードを入れる
                            Field.Instance.m_FieldUI.SetFadeActive(true);
                            // Alpha starts at 0, and the tween below raises it to
                            // FONT_LINE_SPACING over 0.4 seconds, driven from this card's
                            // GameObject.
                            Field.Instance.m_FieldUI.SetFadeAlpha(0.0f);

                            LeanTween.value(Card.gameObject, 0.0f, FONT_LINE_SPACING, 0.4f)
                                     .setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha);

                            // Uses the same test as the count above, so exactly the counted cards
                            // are lifted; SELECT_EXEC moves them back to Default.
                            if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
                            {
                                current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));      // フェード下に隠れないように
                            }

                            for (int i = 0; i < current_player.CharacterCard.Count; i++)
                            {
                                if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
                                {
                                    current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));    // フェード下に隠れないように
                                }
                            }


                            Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));  // 「対象を選択してください。」
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);        // 決定
                            // The INVALID call comes last, so confirming is not offered until
                            // SELECT holds a target.
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);       // 無効

                            // 都合上手札のスクロールを横スライドを出して、選択中の横スライドを解除する
                            Field.Instance.m_HandScrollList.End();

                            // SELECT is reached only on the active side, after the prompt and
                            // button state are set up.
                            m_State = STATE.SELECT;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_WAITING;
                        }
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }

                    break; // FADE

                case STATE.SELECT:
                    // The clock runs for this player while the target is chosen; it is stopped
                    // again when the choice is confirmed.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        // 対象を選択中なので時間を進める
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    var touchInfo = TouchScreen.Instance.GetTouchInfo();

                    // Only a finished touch (Ended) changes the selection; Began and Moved are
                    // ignored.
                    switch (touchInfo.state)
                    {
                        case TouchScreen.TouchState.Began:
                        case TouchScreen.TouchState.Moved:
                            break;

                        case TouchScreen.TouchState.Ended:
                            // 対象の選択
                            Card touch_card = GetTouchCard(touchInfo.pos);

                            if (touch_card != null)
                            {
                                // Tapping an eligible card toggles the target. For example: tap
                                // the hero and it becomes the target; tap it again and the target
                                // is null. With the hero selected, tapping an eligible character
                                // clears the hero's frame and makes that character the target.
                                if (!current_player.HeroCard.IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
                                {
                                    if (touch_card.Info.UID == current_player.HeroCard.UID)
                                    {
                                        if ((m_TargetCard == null) || (m_TargetCard.Info.UID != touch_card.Info.UID))
                                        {
                                            if (m_TargetCard != null)
                                            {
                                                SetSelectFrame(false, m_TargetCard, 0);
                                            }

                                            m_TargetCard = touch_card;
                                        }
                                        else
                                        {
                                            SetSelectFrame(false, m_TargetCard, 0);

                                            m_TargetCard = null;
                                        }
                                    }
                                }

                                // Characters use the same toggle, and the break stops the scan
                                // once the touched card's UID has been found.
                                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                                {
                                    if (!current_player.CharacterCard[i].IsState(CardInfo.STATE.REST) && CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
                                    {
                                        if (touch_card.Info.UID == current_player.CharacterCard[i].UID)
                                        {
                                            if ((m_TargetCard == null) || (m_TargetCard.Info.UID != touch_card.Info.UID))
                                            {
                                                if (m_TargetCard != null)
                                                {
                                                    SetSelectFrame(false, m_TargetCard, 0);
                                                }

                                                m_TargetCard = touch_card;
                                            }
                                            else
                                            {
                                                SetSelectFrame(false, m_TargetCard, 0);

                                                m_TargetCard = null;
                                            }

                                            break;
                                        }
                                    }
                                }

                                // スキルを適用するカード
                                if (m_TargetCard != null)
                                {
                                    // The frame is drawn after the toggles, so only the current
                                    // target carries it. Taps on ineligible or empty spots leave
                                    // the selection as it was.
                                    SetSelectFrame(true, m_TargetCard, 0);
                                }
                            }

                            // Runs on every Ended touch, even one that hits no card, so the button
                            // state always follows whether a target is held.
                            if (m_TargetCard != null)
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);        // 決定
                            }
                            else
                            {
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);       // 無効
                            }

                            break;
                    }

                    // The confirm press is checked every frame, but it has an effect only while a
                    // target is held.
                    if (Field.Instance.m_IsNextClick)
                    {
                        if ((m_TargetCard != null) && (m_State == STATE.SELECT))
                        {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            // SELECT_EXEC is entered only from the window-close callback; until
                            // then the machine idles in WAIT.
                            Field.Instance.m_FieldUI.SetConfirmWindowActive(false, () =>
                            {
                                m_State = STATE.SELECT_EXEC;
                            });

                            m_State = STATE.WAIT;
                        }
                    }

                    break; // SELECT

                case STATE.SELECT_EXEC:

                    // Unlike FADE, this check ignores the REST state, so every card with a
                    // matching CharaID is moved back to Default.
                    if (CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CHARA_ID))
                    {
                        current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("Default"));        // フェード上なデフォルトレイヤーに移動
                    }

                    for (int i = 0; i < current_player.CharacterCard.Count; i++)
                    {
                        if (CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID))
                        {
                            current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));    // フェード上なデフォルトレイヤーに移動
                        }
                    }

                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        // 対象を選択中なので時間を進める
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    // 効果の選択ボタンを設定
                    Field.Instance.m_FieldUI.SetSkillButton1CallBack(null);
                    Field.Instance.m_FieldUI.SetSkillButton2CallBack(null);

                    Field.Instance.m_FieldUI.SetSkillButton1Text(StringTable.Instance.GetText("Battle_Skill_0666_PatternA"));
                    Field.Instance.m_FieldUI.SetSkillButton2Text(StringTable.Instance.GetText("Battle_Skill_0666_PatternB"));

                    // Button 1 picks the 10000 boost and button 2 the 5000 boost plus Life damage;
                    // either callback moves the machine from WAIT to POWER_UP.
                    Field.Instance.m_FieldUI.SetSkillButton1CallBack(() =>
                    {
                        m_SkillExec = SKILL_EXEC.POWER_10000;
                        m_State = STATE.POWER_UP;
                    });
                    Field.Instance.m_FieldUI.SetSkillButton2CallBack(() =>
                    {
                        m_SkillExec = SKILL_EXEC.POWER_5000;
                        m_State = STATE.POWER_UP;
                    });

                    Field.Instance.m_FieldUI.SetSkillEffectConfirmActive(true, FONT_SIZE, FONT_LINE_SPACING);
                    Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_UP_Y);

                    Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Skill")); // 「発効する効果を選択してください。」
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

                    // Stays here until one of the skill button callbacks fires.
                    m_State = STATE.WAIT;

                    break; // SELECT_EXEC

                // Reached from a button callback on the active side or from CONNECT_WAITING on the
                // other side, with m_TargetCard set in both cases.
                case STATE.POWER_UP:
                    Field.Instance.m_FieldUI.SetSkillEffectConfirmActive(false, FONT_SIZE, FONT_LINE_SPACING);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    SetSelectFrame(false, m_TargetCard, 0);

                    Field.Instance.m_FieldUI.FadeOut(null, 0.0f);

                    // プレイログ
                    if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
                    {
                        // The target is written as position plus PosIndex, which CONNECT_WAITING
                        // turns back into HeroCard or CharacterCard[index].
                        PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_POSITION] = (int)m_TargetCard.Info.Position;
                        PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_INDEX] = m_TargetCard.Info.PosIndex;
                        PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_SKILL_EXEC] = (int)m_SkillExec;
                        PlayLog.Instance.AddLog(PlayLogInfo);
                    }

                    int power = 0;
                    // This uses the same mapping as IsExecute, so the later power-down matches the
                    // boost applied here.
                    if (m_SkillExec == SKILL_EXEC.POWER_5000)
                    {
                        power = POWER_UP_PARAM_MIN;
                    }
                    else if (m_SkillExec == SKILL_EXEC.POWER_10000)
                    {
                        power = POWER_UP_PARAM_MAX;
                    }

                    CommonFieldPowerUp(current_player, power, m_TargetCard);

                    // Recording the card and the choice lets IsExecute remove exactly this boost
                    // later, when the turn ends or the card leaves range.
                    SkillBase.ExecutedInfo executedInfo = new ExecutedInfo();
                    executedInfo.CardInfo = m_TargetCard.Info;
                    if (m_SkillExec == SKILL_EXEC.POWER_5000)
                    {
                        executedInfo.State = (int)EXEC_STATE.RUN_5000;
                    }
                    else if (m_SkillExec == SKILL_EXEC.POWER_10000)
                    {
                        executedInfo.State = (int)EXEC_STATE.RUN_10000;
                    }
                    ExecutedList.Add(executedInfo);


                    // パワーアップに成功し、パワーアップ効果が5000なら
                    if (m_SkillExec == SKILL_EXEC.POWER_5000)
                    {
                        // Only the 5000 choice continues to LIFE_DAMAGE; the 10000 choice goes
                        // straight to EXEC.
                        m_LifeDamage.StartFlow(LIFE_DAMAGE_PARAM);
                        m_State = STATE.LIFE_DAMAGE;
                    }
                    else
                    {
                        m_State = STATE.EXEC;
                    }

                    break; // POWER_UP

                case STATE.LIFE_DAMAGE:
                    // Polled each frame until the flow reports completion, with this skill card's
                    // info passed in.
                    if(m_LifeDamage.UpdateFlow(phase, Card.Info, current_player, target_player))
                    {
                        m_State = STATE.EXEC;
                    }

                    break;

                case STATE.CONNECT_WAITING:
                    // In a non-PvP match a SKILL log with this player's ID is queued here, so
                    // GetLog below has one to return.
                    if (!Setting.Instance.m_IsPvp)
                    {
                        // CPU戦はここで合わせる
                        var log = new PlayLogInfo(this.StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        PlayLog.Instance.AddLog(log);
                    }

                    // 通信対戦中は時間を進めておく
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
                    }

                    // GetLog may return null while nothing has arrived; the state then stays
                    // CONNECT_WAITING and is polled again next frame.
                    var play_log = PlayLog.Instance.GetLog();

                    if (play_log != null)
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                        // A log of any other type is handed to the phase's common handling, and
                        // the wait continues.
                        if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = play_log;

                            m_TargetCard = null;

                            // Rebuilds the target from slots 3 and 4. For example, position
                            // CHARACTER with index 2 and three characters gives CharacterCard[2].
                            // An unknown position or an index outside 0..Count-1 leaves the target
                            // null, and the skill ends at EXEC without an effect.
                            switch (PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_POSITION])
                            {
                                case (int)CardInfo.POSITION.HERO:
                                    m_TargetCard = current_player.HeroCard.Card;
                                    break;

                                case (int)CardInfo.POSITION.CHARACTER:
                                    int target_index = PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_INDEX];
                                    if (target_index >= 0 && target_index < current_player.CharacterCard.Count)
                                    {
                                        m_TargetCard = current_player.CharacterCard[target_index].Card;
                                    }
                                    break;
                            }

                            m_SkillExec = (SKILL_EXEC)PlayLogInfo.Param[(int)SKILL_PARAM_0666.SELECT_SKILL_EXEC];
                            if (m_TargetCard != null)
                            {
                                m_State = STATE.POWER_UP;
                            }
                            else
                            {
                                m_State = STATE.EXEC;
                            }
                        }
                        else
                        {
                            phase.CommonPlayLogSetting(play_log);
                        }
                    }
                    break; // CONNECT_WAITING

                case STATE.EXEC:
                    // EXEC only reports completion and keeps its state, so Update goes on
                    // returning true until Stop or Reset sets NONE.
                    end = true;
                    break; // EXEC
            }

            return end; // スキル終了
        }

        /// <summary>
        /// スキルを停止する
        /// </summary>
        public override void Stop()
        {
            // Only the state is cleared; ExecutedList is left as it is, so boosts already applied
            // are still ended later by IsExecute.
            m_State = STATE.NONE;
        }

        /// <summary>
        /// スキルをリセットする
        /// </summary>
        public override void Reset()
        {
            m_State = STATE.NONE;
        }
    }
}
