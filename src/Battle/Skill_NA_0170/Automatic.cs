/*
 * Lets a card in the hand enter battle once a partner card with SysID "174" has gone to the drop
 * pile, where the partner was recorded earlier while it sat on the character area. IsExecute scans
 * the character area to record or cancel that partner, then fires only if this card is in the
 * hand, the area has room and the recorded card is in DropCard. Start picks a confirm window or a
 * waiting path, and Update steps the state machine: confirm, place the card through
 * AddBattlePlace, run any interrupting skill through SkillFlow, then end. Stop clears the record
 * and state.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0170
    {
        public class Automatic : SkillBase
        {
            protected enum STATE
            {
                NONE           = 0, // 無効値
                CONFIRM        = 1, // 確認ウィンドウ表示
                CONFIRM_WAIT   = 2, // 確認ウィンドウ入力待ち
                BATTLE_IN      = 3, // バトルへ投入
                BATTLE_WAIT    = 4, // バトルへ投入中
                SKILL_CHECK    = 5, // スキルチェック
                SKILL_UPDATE   = 6, // スキル進行中
                CONNECT_WAITING= 7, // 接続待機
                END            = 8, // 終了
            }

            /// <summary>
            /// SysID of the partner card that IsExecute looks for, compared as a string against
            /// card.SysID.
            /// </summary>
            private const string FIELD_CARD = "174";                        // フィールドカード


            /// <summary>
            /// UID of the partner found on the character area, so the drop-pile check matches that
            /// exact card and not just any card with the same SysID; -1 means none recorded.
            /// </summary>
            private int m_Field_UID = -1;
            /// <summary>
            /// Persists between IsExecute calls: the partner is recorded while it is still in
            /// CharacterCard and is only looked for in DropCard on a later call, after it has left.
            /// </summary>
            private bool m_isExist;
            /// <summary>
            /// NONE until Start; Update does nothing in NONE or CONFIRM_WAIT.
            /// </summary>
            private STATE m_State = STATE.NONE;

            private AddBattlePlace m_AddCardToBattle = new AddBattlePlace();


            /**
             * @brief スキルフロー
             **/
            private SkillFlow m_SkillFlow = new SkillFlow();


            //---------------------------------------------------------------------
            /// <summary>
            /// Automatic インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public Automatic()
            {
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// Automatic インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public static SkillBase Create()
            {
                Automatic instance = new Automatic();
                return instance;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキルタイプ取得
            /// </summary>
            //---------------------------------------------------------------------
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.AUTOMATIC;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキルエフェクト再生
            /// </summary>
            //---------------------------------------------------------------------
            public override bool IsPlayEffect()
            {
                return true;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキルエフェクト再生
            /// </summary>
            //---------------------------------------------------------------------
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキルを発動するか判定する
            /// (汎用型用メソッド)
            /// </summary>
            //---------------------------------------------------------------------
            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                foreach (CardInfo card in current_player.CharacterCard)
                {
                    // A card with this card's own SysID already in the character area clears any
                    // recorded partner and stops the scan, which makes the check below refuse.
                    if(card.SysID == Info.SysID)
                    {
                        m_isExist = false;
                        break;
                    }
                    // While m_isExist is true, a later "174" card does not replace the partner
                    // already recorded.
                    if(!m_isExist &&
                        card.SysID == FIELD_CARD)
                    {
                        m_Field_UID = card.UID;
                        m_isExist = true;
                    }
                }

                if (m_isExist == false)
                {
                    return false;
                }
                if (Info.Position != CardInfo.POSITION.HAND)
                {
                    return false;
                }
                // No room in the character area, meaning Count has already reached
                // Defines.CHARA_PLACE_MAX, refuses.
                if (current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
                {
                    return false;
                }
                // Fires only when the recorded card is in DropCard with Position DROP and
                // PrePosition CHARACTER; e.g. a partner with UID 12 seen on the field earlier and
                // since moved to the drop pile passes, while a "174" card with another UID fails
                // the UID test.
                foreach (CardInfo card in current_player.DropCard)
                {
                    if (card.UID == m_Field_UID &&
                        card.SysID == FIELD_CARD &&
                        card.Position == CardInfo.POSITION.DROP &&
                        card.PrePosition == CardInfo.POSITION.CHARACTER)
                    {
                        return true;
                    }
                }

                return false;
            }


			//---------------------------------------------------------------------
			/// <summary>
			/// スキル開始時処理
			/// </summary>
			//---------------------------------------------------------------------
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // Clearing the flag means a new activation needs the partner to be seen on the
                // field again; m_Field_UID itself is only reset by Stop.
                m_isExist = false;

                // When IsOperationPlayer is true the confirm window is shown; otherwise
                // CONNECT_WAITING moves straight to BATTLE_IN on the next Update without asking.
                if (IsOperationPlayer(StateInfo, current_player))
                {
                    m_State = STATE.CONFIRM;
                }
                else
                {
                    m_State = STATE.CONNECT_WAITING;
                }

                return true;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキル進行中, 終了時はtrueを返す
            /// </summary>
            //---------------------------------------------------------------------
            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                // Returns true only in END, so the caller must keep calling Update until then;
                // each call handles one state.
                bool ret = false;

                switch (m_State)
                {
                    case STATE.CONFIRM:
                        // The window and both button callbacks are set up once, then the state
                        // moves to CONFIRM_WAIT, which has no case and idles until a callback
                        // changes m_State.
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_0170_AddSkillText"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                        // Cancel stops the clock, fades out and goes to END without placing the
                        // card.
                        Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                        {
                            // キャンセル
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
                            m_State = STATE.END;
                        });
                        // Accept goes to BATTLE_IN, where the card is placed on a later Update.
                        Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                        {
                            // バトルへ投入する
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
                            m_State = STATE.BATTLE_IN;
                        });

                        m_State = STATE.CONFIRM_WAIT;
                        break;

                    case STATE.BATTLE_IN:

                        var c = this.Card;
                        // Hands this skill's own card to AddBattlePlace as a one-card array with
                        // count 1 and HAND as the source position; BATTLE_WAIT then polls
                        // UpdateFlow until it reports true.
                        m_AddCardToBattle.StartFlow(Info, false, 1, new Card[1]{c}, CardInfo.POSITION.HAND);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        m_State = STATE.BATTLE_WAIT;
                        break;

                    case STATE.BATTLE_WAIT:
                        // バトルへ投入
                        if (m_AddCardToBattle.UpdateFlow(phase, StateInfo, Info, current_player, target_player) == true)
                        {
                            m_State = STATE.SKILL_CHECK;
                        }
                        break;

                    case STATE.SKILL_CHECK:
                        // 割込みスキルチェック
                        if (m_SkillFlow.CheckInterruptSkill(StateInfo, current_player, target_player) == true)
                        {
                            // The counter runs only when SkillFlow finds an interrupting skill;
                            // otherwise the skill ends right after the card is placed.
                            m_SkillFlow.StartAppearCounter(phase, StateInfo, current_player, target_player);
                            m_State = STATE.SKILL_UPDATE;
                        }
                        else
                        {
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.SKILL_UPDATE:
                        if (m_SkillFlow.UpdateCounter() == true)
                        {
                            m_State = STATE.END;
                        }
                        break;

                    case STATE.CONNECT_WAITING:
                        m_State = STATE.BATTLE_IN;
                        break;

                    case STATE.END:
                        // Hiding the window again here also covers the cancel path, which never
                        // passes through BATTLE_IN; END returns true on every call until Stop.
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        ret = true;
                        break;

                    default:
                        break;
                }

                return ret;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// 効果停止
            /// </summary>
            //---------------------------------------------------------------------
            public override void Stop()
            {
                // Clears the remembered partner so the next IsExecute records a new one.
                m_isExist = false;
                m_Field_UID = -1;
                // Back to NONE, in which Update returns false and does nothing.
                m_State = STATE.NONE;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// リセット
            /// </summary>
            //---------------------------------------------------------------------
            public override void Reset()
            {
            }
        }
    }
}
