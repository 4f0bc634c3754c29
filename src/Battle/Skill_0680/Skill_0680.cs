/*
 * Defines an attack skill with a power-up of 2000 and an automatic skill. The automatic skill
 * offers to move this card from energy to the hand when it is in the energy area and the owner's
 * hero matches the target character literal. On the side where IsActiveTurnPlayer holds, Update
 * fades the field, shows a confirm window and waits for a button callback that logs the answer.
 * The other side polls the play log for that record. A YES answer moves the card through
 * EnergyToHand; NO ends without moving it. m_State is changed both in Update and inside the button
 * callbacks.
 */
using System.Xml.Serialization;
using LitJson;
using System;
using UnityEngine;

namespace Battle.Skill_0680
{
    public class Attack : DefaultAttack
    {
        private const int POWER_UP_PARAM = 2000;

        public Attack()
            : base()
        {
        }

        public new static SkillBase Create()
        {
            Attack skill = new Attack();
            skill.SetParam(0, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
            return skill;
        }
    }

    public class Automatic : SkillBase
    {
        /// <summary>
        /// Compared with the owner's hero in IsExecute.
        /// </summary>
        private const string TARGET_CARD_CHARAID = "魔人ブウ";

        public enum SKILL_PARAM_0680 : int
        {
            /// <summary>
            /// Param slot 3 holds the SELECT_TYPE answer.
            /// </summary>
            SELECT_CONFIRM = 3,
        }

        /// <summary>
        /// Local path: FADE, CONFIRM, CONFIRM_WAIT, then ENERGY_TO_HAND_IN and ENERGY_TO_HAND, or
        /// CLOSE. Remote path: CONNECT_WAITING. Both paths end in EXEC.
        /// </summary>
        private enum STATE
        {
            NONE = 0,

            FADE,
            CONFIRM,
            CONFIRM_WAIT,

            CONNECT_WAITING,

            ENERGY_TO_HAND_IN,
            ENERGY_TO_HAND,

            CLOSE,

            EXEC,
        }

        private enum SELECT_TYPE : int
        {
            NO = 0,
            YES,
        }

        private STATE m_State;

        private Player m_CurrentPlayer;

        private EnergyToHand m_EnergyToHand = new EnergyToHand();

        // 生成
        public new static SkillBase Create()
        {
            return new Automatic();
        }

        // スキル種別の取得
        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        // スキル発動演出の再生可能判定
        public override bool IsPlayEffect()
        {
            // Presentation is requested only at the first step of either path, FADE or
            // CONNECT_WAITING.
            return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
        }

        // スキル発動エフェクトの再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        // スキル動作開始判定
        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // Idle: triggers whenever this card is in energy and the hero matches, with no phase
            // or turn check.
            if (m_State == STATE.NONE)
            {
                if (Info.Position != CardInfo.POSITION.ENERGY)
                {
                    return false;
                }

                if (CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CARD_CHARAID, null) == false)
                {
                    return false;
                }

                return true;
            }
            else
            {
                // Running: if the card has left energy, the skill stops.
                if (this.Card.Info.Position != CardInfo.POSITION.ENERGY)
                {
                    Stop();
                    return false;
                }
            }

            return false;
        }

        // スキル動作開始
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if (m_State == STATE.NONE)
            {
                // The side for which IsActiveTurnPlayer holds asks the question; the other waits
                // for the logged answer.
                m_State = (IsActiveTurnPlayer(StateInfo, current_player) == true) ? STATE.FADE : STATE.CONNECT_WAITING;
                return true;
            }

            return false;
        }

        // スキル動作更新
        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool is_end = false;

            switch (m_State)
            {
            case STATE.FADE:
                {
                    // A fresh SKILL record is created to carry the answer.
                    this.PlayLogInfo = new PlayLogInfo(StateInfo);
                    this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    // The next button is disabled while the question is open.
                    Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
                    Field.Instance.m_FieldUI.FadeIn();
                    m_State = STATE.CONFIRM;
                }
                break;

            case STATE.CONFIRM:
                {
                    string confirm_text = StringTable.Instance.GetText("Battle_Skill_Confirm");
                    Field.Instance.m_FieldUI.SetConfirmText(confirm_text);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(true);

                    if (ChessClock.Instance.IsStop() == true)
                    {
                        // The clock of this card's owner starts only if it is stopped.
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }

                    // Red logs NO and goes to CLOSE. Callbacks set m_State from outside Update;
                    // CONFIRM_WAIT has no case, so Update returns false until a button is pressed.
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
                    {
                        ChessClock.Instance.StopTime();

                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0680.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog(this.PlayLogInfo);

                        m_State = STATE.CLOSE;
                    });

                    // Blue logs YES and goes straight to ENERGY_TO_HAND_IN, which closes the
                    // window itself.
                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() =>
                    {
                        ChessClock.Instance.StopTime();

                        this.PlayLogInfo.Param[(int)SKILL_PARAM_0680.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
                        PlayLog.Instance.AddLog(this.PlayLogInfo);

                        m_State = STATE.ENERGY_TO_HAND_IN;
                    });

                    m_State = STATE.CONFIRM_WAIT;
                }
                break;

            case STATE.ENERGY_TO_HAND_IN:
                {
                    // ボタンのクリックを無効状態にしてウィンドウを閉じる
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                    Field.Instance.m_FieldUI.FadeOut(null);

                    m_EnergyToHand.TypeClear();
                    // Moves exactly this card, located by its index in the owner's energy list.
                    m_EnergyToHand.m_SelectNum = 1;
                    m_EnergyToHand.AddSelectIndex(current_player.EnergyCard.IndexOf(this.Card.Info));
                    m_EnergyToHand.StartFlow(false, current_player, target_player);

                    m_State = STATE.ENERGY_TO_HAND;
                }
                break;

            case STATE.ENERGY_TO_HAND:
                {
                    if (m_EnergyToHand.UpdateFlow(phase, StateInfo, this.Card.Info) == true)
                    {
                        m_State = STATE.EXEC;
                    }
                }
                break;

            case STATE.CONNECT_WAITING:
                {
                    // プレイログにプレイヤーが選択・決定するまで待つログを追加（１人プレイ）
                    if (Setting.Instance.m_IsPvp == false)
                    {
                        PlayLogInfo log = new PlayLogInfo(this.StateInfo.Clone());
                        log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        log.LogType = PlayLogInfo.TYPE.SKILL;
                        // In non-PVP play the record answers NO on the owner's behalf.
                        log.Param[(int)SKILL_PARAM_0680.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog(log);
                    }

                    if (ChessClock.Instance.IsStop() == true)
                    {
                        ChessClock.Instance.CountStart(Info.PlayerType);
                    }

                    PlayLogInfo play_log = PlayLog.Instance.GetLog();

                    if (play_log != null)
                    {
                        ChessClock.Instance.StopTime();


                        if (play_log.LogType == PlayLogInfo.TYPE.SKILL)
                        {
                            this.PlayLogInfo = play_log;

                            // YES joins the same hand-moving steps as the local path; any other
                            // value ends without moving the card.
                            if (this.PlayLogInfo.Param[(int)SKILL_PARAM_0680.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
                            {
                                m_State = STATE.ENERGY_TO_HAND_IN;
                            }
                            else
                            {
                                m_State = STATE.EXEC;
                            }
                        }
                        else
                        {
                            // Non-skill records go to the phase's common handling and waiting
                            // continues.
                            phase.CommonPlayLogSetting(play_log);
                        }
                    }
                }
                break;

            case STATE.CLOSE:
                {
                    // NO path: closes the window and ends without moving the card.
                    Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    m_State = STATE.EXEC;
                }
                break;

            case STATE.EXEC:
                // m_State stays EXEC after completion until Stop resets it.
                is_end = true;
                break;
            }

            return is_end;
        }

        // スキル動作終了
        public override void Stop()
        {
            m_State = STATE.NONE;
        }
    }
}
