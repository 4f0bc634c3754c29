/*
 * Automatic skill that, at the ATTACK_SKILL_START step of a battle phase on the other side's turn,
 * offers to pay its energy cost. When paid, it moves its own character card out through
 * BattleToDrop and sets ReqAttackInvalid on the target player. IsExecute lets it trigger once per
 * battle phase through m_IsExec. Start chooses a local confirm dialog or waiting for a play log.
 * Update then runs confirmation, payment, the move out, renumbering of the remaining characters
 * and the final flag. AIPlayLog decides whether to pay for the computer side and fills the energy
 * param that CONNECT_WAITING reads.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Battle.Skill_NA_0174
{
    // ゴクウ
    public class Automatic2 : SkillBase
    {
        /// <summary>
        /// This param slot carries the chosen energy index; -1 means the skill is declined.
        /// </summary>
        public enum SKILL_PARAM_SUB
        {
            SELECT_ENERGY_INDEX = 3,
        }

        private enum STATE
        {
            NONE = 0,

            CONFIRM,            //確認画面
            CONFIRM_WAIT,       //確認画面待ち
            PAY_COST,           //コストの支払い
            PAY_COST_WAIT,
            DROP,               //エネルギーを置く
            DROP_WAIT,
            COUNTER,            //バックステップ移動チェック

            //async
            CONNECT_WAITING,

            END,
        }

        private STATE m_State;
        private CardInfo m_SelectCard;
        /// <summary>
        /// The cost is filled once in Create, checked in IsExecute and paid through EnergyPayFlow.
        /// </summary>
        private CardInfo.CostInfo m_Cost = new CardInfo.CostInfo();

        private BattleToDrop m_BattleToDrop = new BattleToDrop();
        private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();

        /// <summary>
        /// This latch limits triggering to once per battle phase; any IsExecute call outside the
        /// battle phase clears it.
        /// </summary>
        private bool m_IsExec;

        //*************************************************
        // 生成
        //*************************************************
        public static SkillBase Create()
        {
            Automatic2 new_skill = new Automatic2();

            //普通
            new_skill.m_Cost.Set("1", 1);

            return new_skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            return true;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // On this player's own turn nothing triggers, and the latch is left as it is.
            if (IsCurrentTurn(state_info, current_player)) {
                return false;
            }

            if (state_info.Phase != StateInfo.PHASE.BATTLE)
            {
                m_IsExec = false;
                return false;
            }

            if (m_IsExec)
            {
                return false;
            }

            // Only the ATTACK_SKILL_START step can trigger, and only while the target player's
            // attack is not already invalidated.
            if (state_info.GetPhaseState() != (int)PhaseBattle.STATE.ATTACK_SKILL_START) {
                return false;
            }

            //起動条件
            if (Info.Position != CardInfo.POSITION.CHARACTER)
            {
                return false;
            }

            if (target_player.ReqAttackInvalid)
            {
                return false;
            }

            //コスト支払い可能
            if ( BattleUtility.IsExistPayCost(current_player.EnergyCard, m_Cost, true) ){
                // The latch is set only after the cost check passes, so a check that fails on cost
                // does not use up the phase's single trigger.
                m_IsExec = true;
                return true;
            }

            return false;
        }

        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            // Info is captured as the card that pays and is moved out.
            m_SelectCard = Info;

            if (IsOperationPlayer(StateInfo, current_player)) {
                m_State = STATE.CONFIRM;
            } else {
                m_State = STATE.CONNECT_WAITING;
            }

            return true;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool result = false;

            switch (m_State)
            {
                case STATE.CONFIRM:
                    {
                        // Both buttons stop the clock and fade: red ends the skill without paying,
                        // blue goes to PAY_COST. The callbacks change m_State outside Update, and
                        // CONFIRM_WAIT has no case, so Update just returns false until a button is
                        // pressed.
                        Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_0174_AddSkillText"));
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
                        Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() => {
                            
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);

                            m_State = STATE.END;
                        });
                        Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(() => {
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                            Field.Instance.m_FieldUI.FadeOut(null, 0.2f);

                            m_State = STATE.PAY_COST;
                        });

                        m_State = STATE.CONFIRM_WAIT;
                    }
                    break;

                case STATE.PAY_COST:
                    {
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
                        // The dialog is hidden before EnergyPayFlow starts on this card and its
                        // cost.
                        m_EnergyPayFlow.Init(phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, m_Cost, true);
                        m_State = STATE.PAY_COST_WAIT;
                    }
                    break;

                case STATE.PAY_COST_WAIT:
                    {
                        // The field's next-click flag is fed to the pay flow each frame. Only
                        // COMPLETE advances; any other result keeps waiting.
                        bool next = Field.Instance.m_IsNextClick;
                        PhaseBase.EnergyPayFlow.ENERGY_PAY check = m_EnergyPayFlow.Update(next, false);
                        if (check == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE)
                        {
                            m_State = STATE.DROP;
                        }
                    }
                    break;

                case STATE.DROP:
                    {
                        // This card is moved out from its PosIndex through BattleToDrop, and
                        // DROP_WAIT polls the flow until it finishes.
                        m_BattleToDrop.StartFlow(false, Info.PosIndex, true, false, false);
                        m_State = STATE.DROP_WAIT;
                    }
                    break;

                case STATE.DROP_WAIT:
                    {
                        if (m_BattleToDrop.UpdateFlow(Card.Info, current_player))
                        {
                            // The characters still in the list are renumbered and set moving. For
                            // example, three remaining cards get PosIndex 0, 1 and 2, each with
                            // PosNum 3.
                            for (int i = 0; i < current_player.CharacterCard.Count; i++)
                            {
                                current_player.CharacterCard[i].PosIndex = i;
                                current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count;

                                current_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
                            }

                            m_State = STATE.COUNTER;
                        }
                    }
                    break;

                case STATE.COUNTER:
                    {
                        // The attack is invalidated only after this card's MOVE flag clears.
                        // Setting the flag also stops further triggers, because IsExecute refuses
                        // while it is set.
                        if (! Info.IsState(CardInfo.STATE.MOVE))
                        {
                            target_player.ReqAttackInvalid = true;
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    {
                        if (!Setting.Instance.m_IsPvp) {
                            PlayLogInfo log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);
                            if (log != null){
                                PlayLog.Instance.AddLog(log);
                            }
                        }

                        if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
                            SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_player.HeroCard.PlayerType);
                        }
                        PlayLogInfo result_log = PlayLog.Instance.GetLog();
                        if (result_log != null){
                            SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
                            if (result_log.LogType == PlayLogInfo.TYPE.SKILL) {
                                PlayLogInfo = result_log;

                                // A skill log with an energy index replays the payment from that
                                // log and jumps straight to PAY_COST_WAIT, skipping the dialog. An
                                // index of -1 means the other side declined, and the skill ends.
                                if (PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX] != -1) {
                                    m_EnergyPayFlow.Init(phase, current_player, current_player.IsType(), m_SelectCard, m_SelectCard.Card, true, m_Cost, true, PlayLogInfo);
                                    m_State = STATE.PAY_COST_WAIT;
                                } else {
                                    m_State = STATE.END;
                                }

                            } else {
                                phase.CommonPlayLogSetting(result_log);
                            }
                        }
                    }
                    break;

                case STATE.END:
                    {
                        // The confirm UI is hidden on every finishing path, including the remote
                        // and declined ones.
                        Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                        Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                        result = true;
                    }
                    break;
            }

            return result;
        }

        public override void Stop()
        {
            // Only the state is reset; m_IsExec keeps its value until IsExecute runs outside the
            // battle phase.
            m_State = STATE.NONE;
        }

        public override void Reset()
        {
            Stop();
        }


        //*************************************************
        //ログ保存用
        //*************************************************
        public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
        {
            base.AIPlayLog(ai_log, current_player, target_player);

            // The default is to decline.
            ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX] = -1;

            // The AI does not pay when the target's power exceeds the attacker's, or when the
            // target is not the leader card.
            CardInfo attack_card = target_player.AttackCard;
            CardInfo target_card = target_player.TargetCard;

            // 攻撃失敗時(無敵、判定時代用の誘発失敗等は除く)は発動させず.
            if (target_card.Power > attack_card.Power){
                return;
            }

            if (! target_card.IsLeaderCard()){
                return;
            }

            // ドライブの発動確認.
            bool decide = false;
            // Paying is chosen when life is at or below 2, or at or below 4 for an EVOLUTION hero.
            // An evolved hero also pays when the attacker owns CRITICAL or STRIKE, or when its
            // power is at least the target's. For example, attack 5000 against target 5000 gives
            // an offset of 0, so an evolved hero pays at any life count.
            int overdrive_border = 2;
            if (current_player.HeroCard.IsState(CardInfo.STATE.EVOLUTION)) {
                overdrive_border = 4;

                // 判定時代用、もしくは基礎戦闘力差以内である場合は発動.
                if (target_player.AttackCard.IsOwnSkill(SKILL_TYPE.CRITICAL)) {
                    decide = true;
                }
                else if (target_player.AttackCard.IsOwnSkill(SKILL_TYPE.STRIKE)) {
                    decide = true;
                }
                int poweroffset = attack_card.Power - target_card.Power;
                if (poweroffset >= 0) {
                    decide = true;
                }
            }
            if (current_player.LifeCard.Count <= overdrive_border) {
                decide = true;
            }

            if (decide)
            {
                // Every energy card that GetPayCostCardList returns is flagged, and the last one
                // is stored as the index. Any value other than -1 makes CONNECT_WAITING replay the
                // payment.
                List<int> decide_pay_flag = current_player.GetPayCostCardList(current_player.EnergyCard, m_Cost, true);

                ai_log.ClearFlag();
                foreach (int decide_flag in decide_pay_flag)
                {   
                    ai_log.SetFlag(decide_flag, true);
                    ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX] = decide_flag;
                }
            }
        }
    }
}
