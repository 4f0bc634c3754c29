/*
 * Automatic hero skill that draws a card after a break. IsExecute fires when this card is the hero
 * and either IsAttackBreakSkill holds for the current attacker in the character area, or an
 * opposing energy card was broken by another of this player's characters. Update then draws
 * DRAW_NUM card, re-lays out the hand, checks for deck-out and waits for the hand to settle before
 * reporting the end. The state stays past NONE after finishing, which blocks a second trigger
 * until IsExecute sees a later turn.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0416
    {
        public class Automatic : SkillBase
        {
            private const int DRAW_NUM = 1;
            private STATE m_State;
            private int m_ExecTurn;

            public static SkillBase Create()
            {
                return new Automatic();
            }

            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.AUTOMATIC;
            }

            /// <summary>
            /// The skill-exec effect is requested only while the draw is still pending.
            /// </summary>
            public override bool IsPlayEffect()
            {
                return (m_State == STATE.DRAW);
            }

            public override bool IsRunning(Player current_player, Player target_player)
            {
                return (m_State != STATE.NONE);
            }

            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, base.Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
            }

            public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
            {
                // The trigger checks run only while idle, and they require the skill to be
                // enabled, this card to be the hero, and one of the two break checks to hold.
                if (m_State == STATE.NONE)
                {
                    if (!IsEnableSkill(current_player, target_player))
                    {
                        return false;
                    }
                    if (Info.Position != CardInfo.POSITION.HERO)
                    {
                        return false;
                    }
                    if (!IsBattleBreak(state_info, current_player, target_player) && !IsSkillBreak(current_player, target_player))
                    {
                        return false;
                    }
                    // The trigger turn is recorded before Start, so the running branch can tell
                    // when the turn has changed.
                    m_ExecTurn = state_info.Turn;
                    return true;
                }
                // Once triggered, the same turn always returns false. On a later turn the first
                // call resets to NONE and still returns false, so a new trigger needs a further
                // call.
                if (m_ExecTurn != state_info.Turn)
                {
                    m_State = STATE.NONE;
                    return false;
                }
                return false;
            }

            public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
            {
                // A start while running returns false without stopping, so a draw already in
                // progress continues.
                if (m_State != STATE.NONE)
                {
                    return false;
                }
                m_State = STATE.DRAW;
                return true;
            }

            public override bool Update(PhaseBase phase, Player current_player, Player target_player)
            {
                bool isEnd = false;
                switch (m_State)
                {
                    case STATE.DRAW:
                        // After the draw, every hand card is renumbered to its list position and
                        // flagged to move so the hand re-lays out.
                        current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
                        for (int i = 0; i < current_player.HandCard.Count; i++)
                        {
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
                            current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
                        }
                        // The deck counter is refreshed before the deck-out check.
                        Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
                        phase.CheckDeckOut(current_player, target_player);
                        this.m_State = STATE.MOVE_WAIT;
                        break;

                    case STATE.MOVE_WAIT:
                    {
                        // Waits until no hand card is still moving; a single moving card is enough
                        // to keep waiting.
                        bool isMoving = false;
                        for (int j = 0; j < current_player.HandCard.Count; j++)
                        {
                            if (current_player.HandCard[j].IsState(CardInfo.STATE.MOVE))
                            {
                                isMoving = true;
                                break;
                            }
                        }
                        if (!isMoving)
                        {
                            m_State = STATE.END;
                        }
                        break;
                    }
                    // Keeps returning true on each call until IsExecute resets the state on a
                    // later turn.
                    case STATE.END:
                        isEnd = true;
                        break;
                }
                return isEnd;
            }

            /// <summary>
            /// The attacker must pass IsAttackBreakSkill and must also be in the character area.
            /// </summary>
            private bool IsBattleBreak(StateInfo state_info, Player current_player, Player target_player)
            {
                if (!IsAttackBreakSkill(state_info, current_player, target_player, current_player.AttackCard))
                {
                    return false;
                }
                if (current_player.AttackCard.Position != CardInfo.POSITION.CHARACTER)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Looks through the target's energy cards for one whose BREAK action points to a card
            /// of this player. That breaking card must have been in the character area, must carry
            /// a BREAKING action, must not be this skill's own card, and must still be in the
            /// character area. The first match returns true; no match returns false.
            /// </summary>
            private bool IsSkillBreak(Player current_player, Player target_player)
            {
                for (int i = 0; i < target_player.EnergyCard.Count; i++)
                {
                    // IsAction returns the CardInfo tied to the BREAK action, or null when there
                    // is none.
                    CardInfo targetSkillInfo = target_player.EnergyCard[i].IsAction(CardInfo.ACT_TYPE.BREAK);
                    if ((targetSkillInfo != null) && (targetSkillInfo.PlayerType == current_player.HeroCard.PlayerType))
                    {
                        if (target_player.EnergyCard[i].PrePosition != CardInfo.POSITION.CHARACTER)
                        {
                            continue;
                        }
                        if (targetSkillInfo.IsAction(CardInfo.ACT_TYPE.BREAKING) == null)
                        {
                            continue;
                        }
                        if (targetSkillInfo.UID == this.Info.UID)
                        {
                            continue;
                        }
                        if (targetSkillInfo.Position != CardInfo.POSITION.CHARACTER)
                        {
                            continue;
                        }
                        return true;
                    }
                }
                return false;
            }

            protected enum STATE
            {
                NONE,
                DRAW,
                MOVE_WAIT,
                END
            }
        }
    }
}
