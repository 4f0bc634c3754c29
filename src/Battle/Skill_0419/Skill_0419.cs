/*
 * Holds two skills for one card. On a leader attack, the attack skill draws one card through
 * DeckDrawToHand and then lifts the top deck card into view. After a one-second wait its Color
 * decides whether it joins the hand with a 5000 field power-up or is released while staying in the
 * deck. A second Start while it runs calls Stop, which removes that power-up. The automatic skill
 * gives an attacking character whose CharaID contains TARGET_CARD_CHARAID a 5000 boost, removes it
 * when that card leaves, and clears it at turn end. In each skill, IsExecute, Start and Update
 * pass control through the STATE value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0419
{
    public class Attack : SkillBase
    {
        /// <summary>
        /// Update runs DRAW, ONE_MORE_DRAW, DRAW_WAIT and END in that order. NONE means idle, and
        /// it is what IsRunning and Reset test.
        /// </summary>
        private enum STATE
        {
            NONE,
            DRAW,
            ONE_MORE_DRAW,
            DRAW_WAIT,
            UP_PARAM,
            END,
        }

        private const int DRAW_PARAM = 1;
        private const int POWER_UP_PARAM = 5000;
        private STATE m_State;
        private CardInfo m_DrawCard;
        /// <summary>
        /// Set only when the revealed card went to the hand; it decides both the power-up in END
        /// and the power-down in Stop.
        /// </summary>
        private bool m_IsUpParam;
        protected Player m_CurrentPlayer;
        protected StateInfo m_StateInfo;
        /// <summary>
        /// Time.time at which the revealed card's tweens began.
        /// </summary>
        private float m_WaitTime;
        private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

        public static SkillBase Create()
        {
            Attack skill = new Attack();
            return skill;
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.ATTACK;
        }

        public override bool IsPlayEffect()
        {
            return m_State == STATE.DRAW;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
        }

        public override bool IsRunning(Player current_player, Player target_player)
        {
            if (m_State != STATE.NONE) { return true; }

            return false;
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            // A fresh trigger needs an executable attack skill, the skill enabled and a leader
            // attack. Once running, the skill needs only the current battle phase, so the
            // following Start can end it.
            if (m_State == STATE.NONE)
            {
                if (!IsExecuteAttackSkill(state_info, current_player)) { return false; }

                if (!IsEnableSkill(current_player, target_player)) { return false; }

                if (!IsLeaderAttack(current_player, target_player)) { return false; }

                m_StateInfo = state_info;
                m_CurrentPlayer = current_player;
            }
            else
            {
                if (!IsCurrentBattlePhase(state_info, current_player)) { return false; }
            }

            return true;
        }

        /// <summary>
        /// The first Start begins the one-card draw. A Start while the skill is active ends it
        /// through Stop and returns false, so Update does not run.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;

            if (m_State == STATE.NONE)
            {
                m_DeckDrawToHand.StartFlow(DRAW_PARAM);
                m_State = STATE.DRAW;
                return true;
            }
            else
            {
                Stop();
                return false;
            }
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.DRAW:
                    if(m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
                    {
                        m_State = STATE.ONE_MORE_DRAW;
                    }
                    break;

                case STATE.ONE_MORE_DRAW:
                    // Takes the top deck card after the normal draw. With an empty deck the skill
                    // ends here without revealing a card.
                    List<CardInfo> cs = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                    if (cs.Count == 0) { ret = true; break; }
                    m_DrawCard = cs[0];
                    m_DrawCard.SetState(CardInfo.STATE.CONTROL, true);
                    // The card moves to z -300 and tweens to zero rotation and full scale over 0.5
                    // seconds. DRAW_WAIT counts 1 second from here, so the card stays in view
                    // after the tweens finish.
                    m_DrawCard.Card.SetMoveTween(new Vector3(0.0f, 0.0f, -300.0f), 0.5f);
                    m_DrawCard.Card.SetRotateTween(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
                    m_DrawCard.Card.SetScaleTween(new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
                    m_WaitTime = Time.time;
                    m_State = STATE.DRAW_WAIT;
                    break;

                case STATE.DRAW_WAIT:
                    if(Time.time - m_WaitTime > 1.0f)
                    {
                        // Only a card whose Color is the string "1" goes to the hand.
                        m_IsUpParam = m_DrawCard.Color == "1";
                        if(m_IsUpParam)
                        {
                            m_DrawCard.Position = CardInfo.POSITION.HAND;
                            m_DrawCard.SetState(CardInfo.STATE.CONTROL, false);
                            m_DrawCard.SetState(CardInfo.STATE.MOVE, true);
                            // Renumbers every hand card so PosIndex runs from 0 and PosNum is the
                            // new size; e.g. a hand of 4 after the append gets indices 0 to 3,
                            // each with PosNum 4, and all are set moving.
                            current_player.AppendList(current_player.HandCard, m_DrawCard);

                            for (var idx = 0; idx < current_player.HandCard.Count; idx++)
                            {
                                current_player.HandCard[idx].PosIndex = idx;
                                current_player.HandCard[idx].PosNum = current_player.HandCard.Count;
                                current_player.HandCard[idx].SetState(CardInfo.STATE.CONTROL, false);
                                current_player.HandCard[idx].SetState(CardInfo.STATE.MOVE, true);
                            }

                            // The deck is renumbered the same way because its top card left. The
                            // deck counter and the deck-out check are then refreshed.
                            List<CardInfo> deck_cs = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                            for(var idx = 0; idx < deck_cs.Count; idx++)
                            {
                                deck_cs[idx].PosIndex = idx;
                                deck_cs[idx].PosNum = deck_cs.Count;
                                deck_cs[idx].SetState(CardInfo.STATE.CONTROL, false);
                                deck_cs[idx].SetState(CardInfo.STATE.MOVE, true);
                            }
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                            phase.CheckDeckOut(current_player, target_player);
                        }
                        else
                        {
                            // Otherwise the card is released and set moving while its position
                            // stays DECK, so only the counter is refreshed.
                            m_DrawCard.SetState(CardInfo.STATE.CONTROL, false);
                            m_DrawCard.SetState(CardInfo.STATE.MOVE, true);
                            Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
                        }
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    // Waits for the revealed card's move to finish before granting the power-up
                    // and reporting done.
                    if (m_DrawCard.IsState(CardInfo.STATE.MOVE)) { break; }

                    if(m_IsUpParam)
                    {
                        this.CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
                    }

                    ret = true;
                    break;

            }

            return ret;
        }

        /// <summary>
        /// Removes the field power-up when m_IsUpParam is set and returns to NONE, so the next
        /// leader attack can trigger the skill again.
        /// </summary>
        public override void Stop()
        {
            if(m_IsUpParam)
            {
                this.CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null, false);
                m_IsUpParam = false;
            }

            m_State = STATE.NONE;
        }

        /// <summary>
        /// Only an active skill is stopped; an idle one has nothing to undo.
        /// </summary>
        public override void Reset()
        {
            if(m_State > STATE.NONE)
            {
                Stop();
            }
        }
    }

    public class Automatic : SkillBase
    {
        /// <summary>
        /// AFTER_EVOL skips one trigger when the card is placed during an attack. UP_WAITING holds
        /// the boost until exit or turn end, and TURN_END lets Start call Stop.
        /// </summary>
        protected enum STATE
        {
            NONE,
            AFTER_EVOL,
            UP_PARAM,
            UP_WAITING,
            TURN_END,
        }

        private const string TARGET_CARD_CHARAID = "シャンパ";
        private const int UP_PARAM = 5000;
        private STATE m_State;
        private CardInfo m_TargetCard;
        private Player m_CurrentPlayer;
        /// <summary>
        /// Turn of the first enabled check; zero marks that this check has not happened yet.
        /// </summary>
        private int m_PlaceTurn;

        public static SkillBase Create()
        {
            return new Automatic();
        }

        public override SKILL_TYPE GetSkillType()
        {
            return SKILL_TYPE.AUTOMATIC;
        }

        public override bool IsPlayEffect()
        {
            return m_State == STATE.UP_PARAM;
        }

        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0.0f, 0.0f, 0.0f));
        }

        public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
        {
            switch (m_State)
            {
                case STATE.NONE:
                    if (!IsEnableSkill(current_player, target_player)) { return false; }

                    // If an attack card already exists at that first check, the skill waits in
                    // AFTER_EVOL. The default case then needs the current battle phase, and the
                    // next Start returns it to NONE without a boost.
                    if (m_PlaceTurn == 0)
                    {
                        m_PlaceTurn = state_info.Turn;
                        if (current_player.AttackCard != null)
                        {
                            m_State = STATE.AFTER_EVOL;
                            return false;
                        }
                    }

                    // A boost needs the battle phase, an attack by the current player's attack
                    // card, and that card's CharaID containing TARGET_CARD_CHARAID.
                    if (state_info.Phase != StateInfo.PHASE.BATTLE) { return false; }

                    if (!this.IsAttack(current_player, current_player.AttackCard)) { return false; }

                    if (!CardTable.IsContainChar(current_player.AttackCard.CharaID, TARGET_CARD_CHARAID)) { return false; }

                    m_TargetCard = current_player.AttackCard;
                    break;

                // While boosted, IsExecute keeps returning true. It removes the boost as soon as
                // the target leaves and flags TURN_END at turn end.
                case STATE.UP_WAITING:
                    if(IsEffectExitPos(m_TargetCard))
                    {
                        PowerReset();
                    }
                    if(IsEndTurn(state_info))
                    {
                        m_State = STATE.TURN_END;
                    }
                    break;

                default:
                    if (!IsCurrentBattlePhase(state_info, current_player, m_TargetCard)) { return false; }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Starts the boost from NONE, clears it through Stop from TURN_END, and re-arms from
        /// AFTER_EVOL. From UP_WAITING it only stores the player and returns false.
        /// </summary>
        public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
        {
            m_CurrentPlayer = current_player;
            if(m_State == STATE.NONE)
            {
                m_State = STATE.UP_PARAM;
                return true;
            }
            else if (m_State == STATE.TURN_END)
            {
                Stop();
            }
            else if(m_State == STATE.AFTER_EVOL)
            {
                m_State = STATE.NONE;
            }

            return false;
        }

        public override bool Update(PhaseBase phase, Player current_player, Player target_player)
        {
            bool ret = false;

            switch (m_State)
            {
                case STATE.UP_PARAM:
                    // With no target the state stays UP_PARAM and Update reports unfinished.
                    if(m_TargetCard != null)
                    {
                        this.CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM, m_TargetCard.Card);
                        m_State = STATE.UP_WAITING;
                    }
                    break;

                case STATE.UP_WAITING:
                    ret = true;
                    break;

                case STATE.TURN_END:
                    ret = true;
                    break;
            }

            return ret;
        }

        public override void Stop()
        {
            PowerReset();
            m_State = STATE.NONE;
        }

        public override bool IsPowerUpTarget(CardInfo info)
        {
            if(m_TargetCard != null)
            {
                return m_TargetCard.UID == info.UID;
            }

            return false;
        }

        /// <summary>
        /// Takes the 5000 back off the target and forgets it. A second call does nothing because
        /// m_TargetCard is then null, so the exit check and Stop cannot remove it twice.
        /// </summary>
        private void PowerReset()
        {
            if (m_TargetCard != null)
            {
                this.CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM, m_TargetCard.Card, false);
                m_TargetCard = null;
            }
        }
    }
}
