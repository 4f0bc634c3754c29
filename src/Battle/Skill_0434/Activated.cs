/*
 * Runs an activated main-phase skill as a state machine. IsExecute arms it when it is the owner's
 * main-phase turn, this card sits in a character slot, and a hand card passes
 * CardTable.IsFeatureKami. Start then sends a hand card through HandToEnergy, and Update walks the
 * states: the player picks an opponent character (or the pick is read back from
 * PlayLogInfo.Param), its power is lowered, and it is dropped if its power reaches zero or below.
 * m_TargetCard, m_ExecTurn and m_PowerDownParam carry the effect past the end of Update;
 * PowerReset undoes the power change once the target leaves play or the turn changes.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    namespace Skill_0434
    {
        public class Activated : SkillBase
        {
            /// <summary>
            /// Amount passed to CommonFieldPowerDownTarget. The value that call returns, not this
            /// constant, is what PowerReset later applies back.
            /// </summary>
            private const int POWER_DOWN_PARAM = 15000;

            /// <summary>
            /// パラメータID
            /// </summary>
            public enum SKILL_PARAM_0434 : int
            {
                /// <summary>
                /// Slots in PlayLogInfo.Param. Index 3 is read in Start when IsPlayPlayerLog is
                /// false, and written after the hand step when it is true.
                /// </summary>
                SELECT_HAND_INDEX = 3,          //選択手札インデックス
                /// <summary>
                /// Written only as -1, when the opponent has no characters at the time of
                /// selection.
                /// </summary>
                SELECT_CHARACTER_INDEX = 4,     //選択キャラクターインデックス
                /// <summary>
                /// Holds a CardInfo.POSITION cast to int. SELECT_WAITING switches on it to choose
                /// between the hero and a character slot.
                /// </summary>
                SELECT_POSITION = 5,            //選択キャラクター位置
                /// <summary>
                /// Character slot index, used only when SELECT_POSITION is CHARACTER.
                /// </summary>
                SELECT_INDEX = 6,               //選択キャラクターインデックス
            }

            /// <summary>
            /// NONE means idle. Every other value, END included, makes IsRunning report true, so
            /// the skill still counts as running after it resolves until Stop returns it to NONE.
            /// </summary>
            enum STATE
            {
                NONE,
                FADE,
                HAND_DROP,
                SELECT_FADE,
                SELECT,
                SELECT_WAITING,
                DETAIL,
                DECIDE,
                DECIDE_WAIT,
                POWER_DOWN,
                /// <summary>
                /// CONNECT_WAITING and DETAIL have no case in Update, so reaching them would make
                /// Update return false every frame.
                /// </summary>
                CONNECT_WAITING,
                EXEC,
                TARGET_DROP,
                FADEOUT,
                END,
            }

            /// <summary>
            /// Feature value given to HandToEnergy as the discard filter. The readiness check in
            /// IsExecute goes through CardTable.IsFeatureKami instead of this string.
            /// </summary>
            private readonly string TARGET_FEATURE = "神";

            private STATE m_State;                             //ステート

            private Player m_CurrentPlayer;
            private Player m_TargetPlayer;

            //手札破棄
            private HandToEnergy m_HandToEnergy = new HandToEnergy();    //H.T.Eクラス

            //敵選択
            private Card m_TargetCard;          //選択カード

            /// <summary>
            /// Turn recorded when the skill became ready. While it equals the current turn the
            /// skill only waits; once it differs, Start calls Stop and the power change is undone.
            /// </summary>
            private int m_ExecTurn;             //効果発動ターン

            /// <summary>
            /// Runs the flow that sends the target to the drop when its power falls to zero or
            /// below.
            /// </summary>
            private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

            /// <summary>
            /// Result of CommonFieldPowerDownTarget, kept so that PowerReset can apply the same
            /// amount back through AddUpPower and TargetUpAttackParam.
            /// </summary>
            private int m_PowerDownParam;

            public Activated() { }

            /// <summary>
            /// Factory that returns a new instance with m_State at NONE.
            /// </summary>
            public static SkillBase Create()
            {
                return new Activated();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot());
            }

            public override bool IsPlayEffect()
            {
                return false;
            }

            /// <summary>
            /// True from Start until Stop. This keeps the skill active for the rest of the
            /// activation turn, so it can watch the target.
            /// </summary>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                if (m_State != STATE.NONE) return true;

                return false;
            }

            /// <summary>
            /// When idle, this checks whether the skill may fire and records m_ExecTurn. While
            /// active, it returns true (so Start runs) when the target has left its position or the
            /// turn has moved on, and returns false during the activation turn.
            /// </summary>
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                if( m_State == STATE.NONE )
                {
                    //フェイズチェック
                    if (state_info.Phase != StateInfo.PHASE.MAIN)
                    {
                        return SetReady(false);
                    }

                    //ターンチェック
                    if (!IsCurrentTurn(state_info, current_player))
                    {
                        return SetReady(false);
                    }

                    //配置チェック(キャラクターのみ)
                    if (Info.Position != CardInfo.POSITION.CHARACTER)
                    {
                        return SetReady(false);
                    }

                    //手札チェック
                    for (int i = 0; i < current_player.HandCard.Count; i++)
                    {
                        // The first matching hand card is enough to become ready. An empty hand
                        // falls through to SetReady(false).
                        if (CardTable.IsFeatureKami(current_player.HandCard[i].FeatureID))
                        {
                            m_ExecTurn = state_info.Turn;
                            return SetReady(true);
                        }
                    }

                    return SetReady(false);
                }
                else
                {
                    //選択カード退場チェック
                    if (m_TargetCard != null && IsEffectExitPos(m_TargetCard.Info))
                    {
                        // This returns true even though readiness is cleared, so Start's second
                        // branch still runs and calls PowerReset on the departed target.
                        SetReady(false);
                        return true;
                    }

                    //発動ターン中は待機
                    if (m_ExecTurn == state_info.Turn)
                    {
                        // Returning false here keeps the lowered power in place for the rest of
                        // the turn the skill fired in.
                        return SetReady(false);
                    }

                    return true;
                }
            }

            /// <summary>
            /// The first call, from NONE, sets up the hand discard and enters FADE. Later calls
            /// only undo the effect: PowerReset if the target has left, Stop (which also resets) if
            /// the turn differs from m_ExecTurn. These later calls return false.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                if (m_State == STATE.NONE )
                {
                    this.PlayLogInfo = log;
                    m_CurrentPlayer = current_player;
                    m_TargetPlayer = target_player;
                    // If IsPlayPlayerLog returns true, choices are made live and written to the
                    // log. If it returns false, they are read back from PlayLogInfo.Param.
                    bool is_random = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);
                    if (!is_random)
                    {
                        m_HandToEnergy.m_SelectHandIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_HAND_INDEX];
                    }

                    //手札破棄
                    m_HandToEnergy.TargetType = HandToEnergy.TARGET.FEATURE;
                    m_HandToEnergy.FeatureID = this.TARGET_FEATURE;
                    m_HandToEnergy.StartFlow(null, is_random);

                    m_State = STATE.FADE;
                    SetReady(false);

                    return true;
                }
                else
                {
                    //敵キャラが居なくなったらパワーリセット
                    if (m_TargetCard != null && IsEffectExitPos(m_TargetCard.Info))
                    {
                        PowerReset();
                    }

                    //ターン終了なら無効
                    if( m_ExecTurn != StateInfo.Turn )
                    {
                        Stop();
                    }

                    return false;
                }
            }

            /// <summary>
            /// Advances one state per call and returns true only in END. DECIDE_WAIT has no case,
            /// so Update idles there until the FadeOut callback moves the state to POWER_DOWN.
            /// </summary>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool ret = false;

                switch (m_State)
                {
                case STATE.FADE:
                    Field.Instance.m_FieldUI.FadeIn(0.4f);
                    m_State = STATE.HAND_DROP;
                    break;

                case STATE.HAND_DROP:
                    // UpdateFlow returns true once the hand card has been handled. The selected
                    // index is then available to be logged.
                    if( m_HandToEnergy.UpdateFlow(this.Info, current_player) )
                    {
                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_HAND_INDEX] = m_HandToEnergy.m_SelectHandIndex;
                        }

                        //効果発動時カードのレイヤー変更
                        int count = 0;
                        // Raises every opponent character to the BattleTop layer, so count always
                        // ends equal to CharacterCard.Count. With no characters, the skill skips
                        // selection and fades out.
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            count++;
                        }

                        //選択可能なキャラクターが存在する
                        if (count > 0)
                        {
                            m_State = STATE.SELECT_FADE;
                        }
                        else
                        {
                            if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                            {
                                this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_CHARACTER_INDEX] = -1;
                                // The log entry is added here because the DECIDE callback, which
                                // normally adds it, is never reached on this path.
                                PlayLog.Instance.AddLog(this.PlayLogInfo);
                            }

                            Field.Instance.m_FieldUI.FadeOut();
                            m_State = STATE.FADEOUT;
                        }
                    }
                    break;

                case STATE.SELECT_FADE:
                    bool is_random = PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo);

                    if (is_random)
                    {
                        Field.Instance.m_FieldUI.FadeIn(0.4f);
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));          //確認テキストセット
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);                    //確認ウインドウの表示
                        Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
                        // The button is set to DECIDE and then immediately to INVALID, so it
                        // starts disabled until SELECT picks a target.
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);        //決定ボタンに設定
                        Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);        //無効


                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        }

                        Field.Instance.m_HandScrollList.End();
                    }

                    m_State = ( is_random ) ? STATE.SELECT : STATE.SELECT_WAITING;
                    break;

                case STATE.SELECT_WAITING:
                    // Replay can restore a hero target as well as a character slot, although the
                    // live selection in SELECT accepts only characters.
                    switch ((CardInfo.POSITION)this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_POSITION])
                    {
                    case CardInfo.POSITION.HERO:
                        m_TargetCard = target_player.HeroCard.Card;

                        break;

                    case CardInfo.POSITION.CHARACTER:
                        int cindex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_INDEX];
                        m_TargetCard = target_player.CharacterCard[cindex].Card;
                        break;
                    }

                    if (m_TargetCard == null)
                    {
                        // After this error the state still moves to DECIDE, and the code that
                        // follows reads m_TargetCard.
                        Debug.LogError("NotFound Skill0434 SelectCard");
                    }

                    m_State = STATE.DECIDE;
                    break;

                case STATE.SELECT:
                    // Restarts the owner's clock if something paused it, so selection time is
                    // counted.
                    if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                    {
                        SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                    }

                    //タッチ
                    TouchScreen.TouchInfo ti = TouchScreen.Instance.GetTouchInfo(0);
                    switch (ti.state)
                    {
                    case TouchScreen.TouchState.Began:
                        break;

                    case TouchScreen.TouchState.Ended:
                        //選択カード取得
                        Card sel_card = GetTouchCard(ti.pos);
                        if (sel_card != null)
                        {
                            //キャラクターのみ
                            for (int i = 0; i < target_player.CharacterCard.Count; i++)
                            {
                                if (sel_card.Info.UID == target_player.CharacterCard[i].UID)
                                {
                                    // Toggles the selection: touching the selected card again
                                    // clears it, and the button then turns INVALID below.
                                    UpdateSelectCard(sel_card);
                                    break;
                                }
                            }

                            //選択
                            if (m_TargetCard != null)
                            {
                                SetSelectFrame(true, m_TargetCard);
                            }
                        }

                        //確定ボタン設定
                        if (m_TargetCard != null)
                        {
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);        //決定ボタンに設定
                        }
                        else
                        {
                            Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);        //無効
                        }

                        break;
                    }

                    // Checked on every SELECT frame, not just on touch frames, so a click on the
                    // next button is seen even when no touch ended this frame.
                    if (Field.Instance.m_IsNextClick && m_TargetCard != null && m_State == STATE.SELECT)    //選択カードから動作中するとボタン用メソッドが動作しないのでここで処理
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                        m_State = STATE.DECIDE;
                    }
                    break;

                case STATE.DECIDE:
                    // Layer reset, frame removal and logging of position and index wait until the
                    // fade finishes. Only this callback moves on to POWER_DOWN.
                    Field.Instance.m_FieldUI.FadeOut(() =>
                    {
                        target_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("Default"));
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        }

                        SetSelectFrame(false, m_TargetCard);

                        Field.Instance.m_FieldUI.SetFadeActive(false);

                        if (PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo))
                        {
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_POSITION] = ((int)m_TargetCard.Info.Position);
                            this.PlayLogInfo.Param[(int)SKILL_PARAM_0434.SELECT_INDEX] = m_TargetCard.Info.PosIndex;
                            PlayLog.Instance.AddLog(this.PlayLogInfo);
                        }

                        m_State = STATE.POWER_DOWN;
                    });
                    // Setting DECIDE_WAIT keeps Update from calling FadeOut again on the next
                    // frame while the fade is still running.
                    m_State = STATE.DECIDE_WAIT;
                    break;

                case STATE.POWER_DOWN:
                    // The last argument and the StateInfo are passed through unchanged. The
                    // returned amount is stored for the later reset.
                    m_PowerDownParam = CommonFieldPowerDownTarget(this.StateInfo, current_player, target_player, POWER_DOWN_PARAM, m_TargetCard, true);
                    m_State = STATE.EXEC;
                    break;

                case STATE.EXEC:
                    //相手を0以下なら破壊
                    if (m_TargetCard.Info.Power <= 0)
                    {
                        // Only slot 0 is filled, matching the count of 1 passed to StartFlow.
                        m_TargetCharaToDrop.m_SelectCharaIndex[0] = m_TargetCard.Info.PosIndex;
                        m_TargetCharaToDrop.StartFlow(false, 1, false, StateInfo.IsBattleChange, false);
                        m_State = STATE.TARGET_DROP;
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.TARGET_DROP:
                    if (m_TargetCharaToDrop.UpdateFlow(this.Info, current_player, target_player))
                    {
                        m_State = STATE.END;
                    }
                    break;

                case STATE.FADEOUT:
                    // Waits for the FadeOut started in HAND_DROP to finish before restoring the
                    // Default layer on opponent characters.
                    if (!Field.Instance.m_FieldUI.IsFadeActive())
                    {
                        for (int i = 0; i < target_player.CharacterCard.Count; i++)
                        {
                            target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        }

                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                   // State stays END and m_TargetCard stays set, so the power change persists
                   // until Start or Reset calls Stop.
                   ret = true;
                   break;
                }

                return ret;
            }

            public override void Stop()
            {
                // The power is reverted before returning to NONE. Because PowerReset clears
                // m_TargetCard, a later Stop or Reset does nothing to the card.
                PowerReset();

                m_State = STATE.NONE;
            }

            public override void Reset()
            {
                Stop();
            }

            /// <summary>
            /// パワーダウン対象カードか
            /// </summary>
            /// <param name="info">カード情報</param>
            /// <returns>対象カードかどうか</returns>
            public override bool IsPowerDownTarget(CardInfo info)
            {
                if (m_TargetCard != null && m_TargetCard.Info.UID == info.UID)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Applies m_PowerDownParam back through TargetUpAttackParam and AddUpPower, marks the
            /// card for a parameter refresh, and drops the reference. With no target it does
            /// nothing, which prevents a second application.
            /// </summary>
            private void PowerReset()
            {
                //戻す
                if( m_TargetCard != null )
                {
                    TargetUpAttackParam(m_CurrentPlayer, m_PowerDownParam, m_TargetCard.Info);
                    m_TargetCard.Info.AddUpPower(m_PowerDownParam);
                    m_TargetCard.Info.IsUpdateParam = true;
                    m_TargetCard = null;
                }
            }

            /// <summary>
            /// Clicking a different card moves the selection frame off the old one. Clicking the
            /// current card deselects it, which leaves m_TargetCard null so SELECT disables the
            /// next button.
            /// </summary>
            private void UpdateSelectCard( Card card )
            {
                if (m_TargetCard == null || m_TargetCard.Info.UID != card.Info.UID)
                {
                    if (m_TargetCard != null)
                    {
                        SetSelectFrame(false, m_TargetCard);
                    }

                    m_TargetCard = card;
                }
                else
                {
                    SetSelectFrame(false, m_TargetCard);
                    m_TargetCard = null;
                }
            }
        }
    }
}
