/*
 * Runs a main-phase activated skill in which the owner picks one of their own hero or character
 * cards whose CharaID contains TARGET_CHARA_ID, and raises its power by POWOR_UP_PARAM until the
 * card leaves the kept positions or the END phase arrives. IsExecute retires earlier boosts kept
 * in ExecutedList and then decides readiness. Start arms the state machine, and Update then
 * advances REST, REST_WAIT, SELECT or SELECT_WAITING, DECIDE, UP_PARAM and EXEC, one step per
 * call. The playing side picks by touch and writes its choice into PlayLogInfo.Param, and the
 * other side reads those slots back, so both apply the boost to the same card.
 */
namespace Battle
{
    namespace Skill_0224
    {
        using System.Collections.Generic;
        using UnityEngine;

        //-------------------------------------------------------------------
        /// <summary>
        /// スキル効果定義.
        /// </summary>
        public class Activated : Battle.SkillBase
        {
            //-------------------------------------------------------------------
            //!< スキルパラメータ
            //-------------------------------------------------------------------
            public enum SKILL_PARAM_0224
            {
                /// <summary>
                /// Slot indices into PlayLogInfo.Param: SEELCT_POSITION is 3 and SELECT_INDEX
                /// follows as 4, so the log's Param array must hold at least five entries.
                /// </summary>
                SEELCT_POSITION = 3,
                SELECT_INDEX,
            }

            //-------------------------------------------------------------------
            //!< 引数定義
            //-------------------------------------------------------------------
            private const string TARGET_CHARA_ID = "バーダック";
            /// <summary>
            /// Added in UP_PARAM and subtracted with the same value when IsExecute retires the
            /// boost, so a single constant keeps the raise and the lowering equal.
            /// </summary>
            private const int POWOR_UP_PARAM = 10000;

            //-------------------------------------------------------------------
            //!< 制御用変数
            //-------------------------------------------------------------------
            private enum STATE
            {
                NONE,       //!< 無し
                REST,       //!< カードを縦に
                /// <summary>
                /// Held while the MOVE state set in REST is still on the card.
                /// </summary>
                REST_WAIT,
                FADE,       //!< フェードのウェイト
                SELECT,     //!< カード選択
                /// <summary>
                /// Path for the side that is not the playing player: the choice comes from the play
                /// log instead of from touch.
                /// </summary>
                SELECT_WAITING,
                DETAIL,     //!< 詳細画面
                DECIDE,     //!< カード決定
                UP_PARAM,   //!< パラメータアップ
                EXEC,
            }
            /// <summary>
            /// NONE means idle, and any other value makes IsRunning report true.
            /// </summary>
            private STATE m_State;                  //!< ステート変数

            /// <summary>
            /// State stored in each ExecutedInfo entry; only RUN entries are retired in IsExecute
            /// and matched by IsPowerUpTarget.
            /// </summary>
            private enum EXE_STATE
            {
                NONE,
                RUN,        //!< 実行中
            }

            /// <summary>
            /// Turn number recorded when IsExecute reports the skill ready.
            /// </summary>
            private int m_ExecTurn; //!<　実行するターン

            //-------------------------------------------------------------------
            //!< ローカル変数
            //-------------------------------------------------------------------
            private string m_TargetID = string.Empty;
            /// <summary>
            /// Chosen boost target, cleared in Start and filled in SELECT or SELECT_WAITING; DECIDE
            /// and UP_PARAM expect it to be set, which SELECT ensures by advancing only when it is
            /// non-null.
            /// </summary>
            private Card m_SelectCard;
            /// <summary>
            /// Saved in Start so that IsExecute can lower retired boosts against the player passed
            /// to the last Start, not against its own argument.
            /// </summary>
            private Player m_CurrentPlayer;


            //-------------------------------------------------------------------
            //!< 各種メソッド.
            //-------------------------------------------------------------------
            /// <summary>
            /// 生成.
            /// </summary>
            public static Battle.SkillBase Create()
            {
                Activated obj = new Activated();

                return obj;
            }

            /// <summary>
            /// 種類を取得.
            /// </summary>
            public override SKILL_TYPE GetSkillType()
            {
                // Kind reported to callers; IsExecute separately limits readiness to the MAIN
                // phase.
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            /// <summary>
            /// スキルが効果を演出するか.
            /// </summary>
            public override void PlaySkillEffect()
            {
                // Plays SKILL_EXEC on this skill's own card with that card's effect rotation, not
                // on the chosen target.
                EffectManager.Instance.Play(
                EffectManager.EFFECT.SKILL_EXEC,
                this.Card.gameObject,
                this.Card.GetCardEffectRot());
            }

            /// <summary>効果演出するか</summary>
            public override bool IsPlayEffect()
            {
                // Returns false in every state.
                return false;
            }


            /// <summary>
            /// スキル処理が実行中か.
            /// </summary>
            /// <returns>true : 実行中, false : 終了</returns>
            public override bool IsRunning(Player current_player, Player target_player)
            {
                // True from Start until the EXEC step or Reset sets NONE.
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
                // Retirement runs before the readiness checks, so boosts are lowered on every call
                // whatever the phase or turn.
                if (ExecutedList.Count > 0)
                {
                    // Walks backwards so that removing entry i does not shift the entries still to
                    // be visited.
                    for (int i = ExecutedList.Count - 1; i >= 0; i--)
                    {
                        int state = ExecutedList[i].State;
                        switch (state)
                        {
                            case (int)EXE_STATE.RUN:
                                {
                                    bool is_end = false;

                                    // In the END phase every running boost ends, wherever its card
                                    // is.
                                    if (state_info.Phase == StateInfo.PHASE.END)
                                    {
                                        is_end = true;
                                    }
                                    else
                                    {
                                        // Outside END, a boost lasts only while its card is in
                                        // CHARACTER, HERO or BULLET, and any other position ends
                                        // it.
                                        switch (ExecutedList[i].CardInfo.Position)
                                        {
                                            case CardInfo.POSITION.CHARACTER:
                                            case CardInfo.POSITION.HERO:
                                            case CardInfo.POSITION.BULLET:
                                                break;

                                            default:
                                                is_end = true;
                                                break;
                                        }
                                    }

                                    // Undoes the boost with the same POWOR_UP_PARAM on the card
                                    // saved in the entry, then drops the entry so the power goes
                                    // down only once.
                                    if (is_end)
                                    {
                                        // パラメーター減少
                                        CommonFieldPowerDown(
                                        m_CurrentPlayer,
                                        POWOR_UP_PARAM,
                                        ExecutedList[i].CardInfo.Card, false);
                                        ExecutedList.Remove(ExecutedList[i]);
                                    }
                                }
                                break;
                        }
                    }
                }
                

                // Readiness requires, in this order, the MAIN phase, the current player's turn,
                // this card in the CHARACTER position and this card not in REST.
                if (state_info.Phase != StateInfo.PHASE.MAIN)
                {
                    return SetReady(false);
                }

                if (IsCurrentTurn(state_info, current_player) == false)
                {
                    return SetReady(false);
                }

                if (Info.Position != CardInfo.POSITION.CHARACTER)
                {
                    return SetReady(false);
                }

                // レスト状態なら実行しない
                if (Card.Info.IsState(CardInfo.STATE.REST))
                {
                    return SetReady(false);
                }

                // Set on each check so that Update compares against the same id the readiness test
                // used.
                m_TargetID = TARGET_CHARA_ID;

                // HEROがHERO名「バーダック」を包含していたら
                if (CardTable.IsContainChar(current_player.HeroCard.CharaID, m_TargetID, null) == true)
                {
                    // Ready as soon as the hero or any one character matches. For example, a hero
                    // without the id but a second character with it still returns true from the
                    // loop below.
                    m_ExecTurn = state_info.Turn;
                    return SetReady(true);
                }
                

                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                {
                    // キャラがキャラ名「バーダック」を包含していたら
                    if (CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, m_TargetID, null) == true)
                    {
                        m_ExecTurn = state_info.Turn;
                        return SetReady(true);
                    }
                }

                // No matching card on the field, so nothing could be chosen.
                return SetReady(false);
            }

            /// <summary>
            /// スキル処理の実行.
            /// </summary>
            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Refreshed even when a run is already in progress.
                m_CurrentPlayer = current_player;
                // Only an idle skill starts; a second Start during a run returns false and changes
                // nothing but m_CurrentPlayer.
                if (m_State == STATE.NONE)
                {
                    // Starts at REST so the first Update rests this card, and clearing
                    // m_SelectCard keeps a previous run's choice from carrying over.
                    m_State = STATE.REST;
                    PlayLogInfo = log;
                    IsReady = false;
                    Info.IsUpdateParam = true;
                    m_SelectCard = null;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// スキル処理の更新.
            /// </summary>
            /// <returns>true : 更新完了</returns>
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Advances at most one state per call and returns true only on the call that
                // passes EXEC, after which the skill is idle.
                var is_return = false;

                switch (m_State)
                {
                    // 縦向きに
                    case STATE.REST:
                        {
                            // Setting MOVE together with REST makes REST_WAIT hold until MOVE is
                            // cleared.
                            Card.Info.SetState(CardInfo.STATE.REST);
                            Card.Info.SetState(CardInfo.STATE.MOVE);
                            m_State = STATE.REST_WAIT;
                        }
                        break;

                    case STATE.REST_WAIT:
                        {
                            // 移動中か
                            if (Card.Info.IsState(CardInfo.STATE.MOVE) == true)
                            {
                                break;
                            }

                            // 対象のカードの選択画面
                            var is_play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                            if (is_play_player == true)
                            {
                                Field.Instance.m_FieldUI.FadeIn();
                                Field.Instance.m_FieldUI.SetConfirmText(
                                    StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
                                Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                                // The next button is left INVALID until a valid card is tapped in
                                // SELECT.
                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);

                                // Eligible cards are moved onto the BattleTop layer while the fade
                                // is up, and DECIDE returns the same cards to Default.
                                if (CardTable.IsContainChar(current_player.HeroCard.CharaID, m_TargetID, null) == true)
                                {
                                    current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                }

                                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                                {
                                    if (CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, m_TargetID, null) == true)
                                    {
                                        current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                                    }
                                }

                                Field.Instance.m_HandScrollList.End();
                            }

                            m_State = is_play_player ? STATE.SELECT : STATE.SELECT_WAITING;
                        }
                        break;

                    // 選択カード情報の取得
                    case STATE.SELECT_WAITING:
                        {
                            // Rebuilds the logged choice: HERO picks the hero card, and CHARACTER
                            // picks the character at SELECT_INDEX. For example, CHARACTER with
                            // index 1 and two characters on the field selects the second one.
                            switch ((CardInfo.POSITION)PlayLogInfo.Param[(int)SKILL_PARAM_0224.SEELCT_POSITION])
                            {
                                // Hero
                                case CardInfo.POSITION.HERO:
                                    m_SelectCard = current_player.HeroCard.Card;
                                    break;

                                // Character
                                case CardInfo.POSITION.CHARACTER:
                                    int index = PlayLogInfo.Param[(int)SKILL_PARAM_0224.SELECT_INDEX];
                                    // An out-of-range index, like any position other than HERO or
                                    // CHARACTER, leaves m_SelectCard null.
                                    if (index >= 0 && index < current_player.CharacterCard.Count)
                                    {
                                        m_SelectCard = current_player.CharacterCard[index].Card;
                                    }
                                    break;
                            }

                            // With no usable choice, the boost is skipped and the run ends through
                            // EXEC without writing the log.
                            if (m_SelectCard == null)
                            {
                                Debug.LogError("NotFound Skill0224 SelectCard");
                                m_State = STATE.EXEC;
                                break;
                            }

                            m_State = STATE.DECIDE;
                        }
                        break;

                    // カードの所持者が選択する
                    case STATE.SELECT:
                        {
                            // Starts the owner's chess clock if it is stopped, so selection time
                            // is counted; it is stopped again when the choice is confirmed.
                            if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
                            {
                                SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
                            }

                            // Only touch 0 is read, and only a touch in the Ended state counts as
                            // a tap.
                            var info = TouchScreen.Instance.GetTouchInfo(0);
                            var state = info.state;
                            switch (state)
                            {
                                case TouchScreen.TouchState.Ended:
                                    {
                                        Card card = GetTouchCard(info.pos);
                                        if (card != null)
                                        {
                                            // A tapped hero counts only if its CharaID contains
                                            // the target id and its UID matches. Tapping the
                                            // selected card again deselects it, and tapping
                                            // another eligible card replaces the old selection.
                                            if (CardTable.IsContainChar(current_player.HeroCard.CharaID, m_TargetID, null) == true &&
                                                card.Info.UID == current_player.HeroCard.UID)
                                            {
                                                // 前に選択されているものを選択され場合解除
                                                if (m_SelectCard != null && m_SelectCard.Info.UID != card.Info.UID)
                                                {
                                                    SetSelectFrame(false, m_SelectCard);
                                                    m_SelectCard = null;
                                                }

                                                // 選択
                                                if (m_SelectCard == null)
                                                {
                                                    m_SelectCard = card;
                                                }
                                                else
                                                {
                                                    SetSelectFrame(false, m_SelectCard);
                                                    m_SelectCard = null;
                                                }
                                            }

                                            // Applies the same toggle rules to characters,
                                            // stopping at the first character whose UID matches
                                            // the tap.
                                            for (int i = 0; i < current_player.CharacterCard.Count; i++)
                                            {
                                                if (CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, m_TargetID, null) == true &&
                                                    card.Info.UID == current_player.CharacterCard[i].UID)
                                                {
                                                    // 前に選択されているものを選択され場合解除
                                                    if (m_SelectCard != null && m_SelectCard.Info.UID != card.Info.UID)
                                                    {
                                                        SetSelectFrame(false, m_SelectCard);
                                                        m_SelectCard = null;
                                                    }

                                                    // 選択
                                                    if (m_SelectCard == null)
                                                    {
                                                        m_SelectCard = card;
                                                    }
                                                    else
                                                    {
                                                        SetSelectFrame(false, m_SelectCard);
                                                        m_SelectCard = null;
                                                    }
                                                    break;
                                                }
                                            }

                                            // The frame and the button follow the result of the
                                            // tap; for example, tapping the same card twice leaves
                                            // no selection and the button INVALID.
                                            if (m_SelectCard != null)
                                            {
                                                SetSelectFrame(true, m_SelectCard, 0);
                                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
                                            }
                                            else
                                            {
                                                Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                                            }
                                        }
                                    }
                                    break;
                            }

                            // Confirmation needs both the next-click flag and a selection, so a
                            // click with nothing selected is ignored.
                            if (Field.Instance.m_IsNextClick)
                            {
                                if (m_SelectCard != null)
                                {
                                    if (m_State == STATE.SELECT)
                                    {
                                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime();                                        
                                        m_State = STATE.DECIDE;
                                    }
                                }
                            }
                        }
                        break;

                    // 決定
                    case STATE.DECIDE:
                        {
                            // The layer restore and frame removal are passed as the fade-out
                            // callback, and the state advance below does not wait for them.
                            Field.Instance.m_FieldUI.FadeOut(() =>
                            {
                                // 選択カードを元に戻す
                                if (CardTable.IsContainChar(current_player.HeroCard.CharaID, m_TargetID, null) == true)
                                {
                                    current_player.HeroCard.Card.SetLayer(LayerMask.NameToLayer("Default"));
                                }

                                for (int i = 0; i < current_player.CharacterCard.Count; i++)
                                {
                                    if (CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, m_TargetID, null) == true)
                                    {
                                        current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
                                    }

                                    SetSelectFrame(false, m_SelectCard);

                                    Field.Instance.m_FieldUI.SetFadeActive(false);
                                }
                            });


                            // プレイログに初め選択したカードのみ登録
                            if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) == true)
                            {
                                // Stores the chosen card's Position and PosIndex; SELECT_WAITING
                                // on the other side uses the index into CharacterCard to rebuild
                                // the same choice.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0224.SEELCT_POSITION] = (int)m_SelectCard.Info.Position;
                                PlayLogInfo.Param[(int)SKILL_PARAM_0224.SELECT_INDEX] = m_SelectCard.Info.PosIndex;
                                PlayLog.Instance.AddLog(PlayLogInfo);
                            }

                            m_State = STATE.UP_PARAM;
                        }
                        break;

                    // パラメータアップ
                    case STATE.UP_PARAM:
                        {
                            // The card's info goes into ExecutedList as RUN before the power is
                            // raised, so IsExecute can later lower it and IsPowerUpTarget can
                            // report it.
                            ExecutedInfo info = new ExecutedInfo();
                            info.CardInfo = m_SelectCard.Info;
                            info.State = (int)EXE_STATE.RUN;
                            ExecutedList.Add(info);
                            CommonFieldPowerUp(current_player, POWOR_UP_PARAM, m_SelectCard);

                            m_State = STATE.EXEC;
                        }
                        break;

                    case STATE.EXEC:
                        {
                            // Returning to NONE ends IsRunning and lets Start run again.
                            m_State = STATE.NONE;
                            is_return = true;
                        }
                        break;
                }

                return is_return;
            }

            /// <summary>
            /// スキル処理が停止.
            /// </summary>
            public override void Reset()
            {
                // Only idles the state machine; entries already in ExecutedList stay and are still
                // retired by IsExecute.
                m_State = STATE.NONE;
            }

            /// <summary>
            /// カードが対象か確認.
            /// </summary>
            public override bool IsPowerUpTarget(CardInfo info)
            {
                // Delegates to the list check with RUN, the state each boost entry keeps until
                // IsExecute removes it.
                return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
            }
            
        }
    }
}
