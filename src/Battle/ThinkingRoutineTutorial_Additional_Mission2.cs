/*
 * Drives the computer opponent in one tutorial battle by overriding the standard judge-based
 * routine's decisions: charging energy, playing hand cards, attacking, adding bullets when
 * attacking or defending, and using upgrade, union, counter and activated skills. Most Judge
 * methods follow one pattern. They filter a candidate list, rank it with a GetCardScoreFor...
 * method, take the first card, write a PlayLogInfo entry and pay the cost, and empty the log again
 * if payment fails. The scoring overrides hard-code preferences for particular SysID values and
 * for character names counted among drop cards. A static step counter, reset by Init, lets
 * SetUpCommonTutorialDialog open the tutorial dialog once during the prepare phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Battle
{
    /// <summary>
    /// Inherits its thresholds and helpers, such as m_AIPlayer, m_TargetPlayer, m_StateInfo,
    /// PayCardCost, PayComboCost and GetComboPower, from ThinkingRoutineJudgeBasedStandard. The
    /// methods below replace or extend the inherited decisions and scores.
    /// </summary>
    public class ThinkingRoutineTutorial_Additional_Mission2 : ThinkingRoutineJudgeBasedStandard
    {
        /// <summary>
        /// Steps of the one-off tutorial sequence held in s_MainStep. TUTORIAL_1 is the waiting
        /// state that Init sets. END is reached once the dialog has been opened. NUM is not read in
        /// this class.
        /// </summary>
        protected enum PREPARE_STEP
        {
            TUTORIAL_1,
            END,
            NUM
        }
        /// <summary>
        /// SysIDs that get special handling. GetCardScoreForCharge sets their score to 0,
        /// GetCardScoreForMain adds 100000, and JudgeDefense removes them from bullet candidates
        /// unless the attack is deadly. The constructor fills the list.
        /// </summary>
        protected List<string> SpecialCardSysIDList;
        /// <summary>
        /// Static, so every instance of this routine shares one step value. Init resets it and
        /// SetUpCommonTutorialDialog advances it. It is stored as an int and cast to PREPARE_STEP
        /// when read.
        /// </summary>
        private static int s_MainStep;
        /// <summary>
        /// Runs the base constructor first and then fills the special list. The list must exist
        /// before any scoring runs, because GetCardScoreForCharge, GetCardScoreForMain and
        /// JudgeDefense read it directly.
        /// </summary>
        public ThinkingRoutineTutorial_Additional_Mission2() : base()
        {
            {
                SpecialCardSysIDList = new List<string>()
                {
                    "162",
                    "163",
                    "154",
                    "157"
                };
            }
        }
        /// <summary>
        /// Calls base.Init first so that the assignments below replace the inherited defaults, then
        /// resets the tutorial step. LEVEL4 makes JudgeCharge compare the energy count against
        /// ThinkingParam_EnergyMaxBorder. Within JudgeCharge, the low and high energy borders are
        /// read only by the LEVEL2 and LEVEL3 branches.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            {
                this.ThinkingLevel_Charge = ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL4;
                this.ThinkingParam_MulliganLowCostBorderMin = 2;
                this.ThinkingParam_MulliganLowCostBorderMax = 2;
                this.ThinkingParam_EnergyLowBorder = 5;
                this.ThinkingParam_EnergyHighBorder = 8;
                // With LEVEL4, this value 8 is the charge ceiling: JudgeCharge keeps charging
                // while fewer than 8 energy cards are in play.
                this.ThinkingParam_EnergyMaxBorder = 8;
                // JudgeBullet uses these two values. When HeroCard.IsEvert() is false and no
                // bullet has been played yet, the AI needs at least 4 hand cards and at least 4
                // character cards before it spends a first bullet.
                this.ThinkingParam_BulletHandCardBorder = 4;
                this.ThinkingParam_BulletCharacterCardBorder = 4;
                // JudgeDefense uses these three values: 4 or more hand cards, 3 or more character
                // cards (or 3 or fewer when a battle card is targeted), and 4 or fewer life cards
                // when the leader is targeted.
                this.ThinkingParam_DefenseHandCardBorder = 4;
                this.ThinkingParam_DefenseCharacterCardBorder = 3;
                this.ThinkingParam_DefenseLifeBorder = 4;
                // Puts the shared step back to TUTORIAL_1 each time Init runs, so the
                // prepare-phase dialog can open again.
                ThinkingRoutineTutorial_Additional_Mission2.s_MainStep = (int)ThinkingRoutineTutorial_Additional_Mission2.PREPARE_STEP.TUTORIAL_1;
            }
        }
        /// <summary>
        /// Picks at most one hand card to charge as energy and records it as a flag in the log.
        /// ThinkingParam_EnergyNoChargeHandCardBorder is not assigned in Init, so its value comes
        /// from the base class.
        /// </summary>
        protected override bool JudgeCharge(PlayLogInfo log)
        {
            int energy_card_num = this.m_AIPlayer.EnergyCard.Count;
            int thinkingParam_EnergyLowBorder = this.ThinkingParam_EnergyLowBorder;
            int thinkingParam_EnergyHighBorder = this.ThinkingParam_EnergyHighBorder;
            int thinkingParam_EnergyMaxBorder = this.ThinkingParam_EnergyMaxBorder;
            int thinkingParam_EnergyNoChargeHandCardBorder = this.ThinkingParam_EnergyNoChargeHandCardBorder;
            bool doCharge = false;
            CardInfo cardInfo = null;
            // When the hand has no more cards than the no-charge border, the method returns false
            // before any scoring and leaves the log untouched.
            if (this.m_AIPlayer.HandCard.Count <= thinkingParam_EnergyNoChargeHandCardBorder)
            {
                return false;
            }
            // LEVEL1 never charges and LEVEL5 always tries to. With the LEVEL4 set in Init, 7
            // energy cards against a border of 8 gives doCharge true, while 8 or more gives false.
            // Any level without a case leaves doCharge false.
            switch (this.ThinkingLevel_Charge)
            {
                case ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL1:
                    doCharge = false;
                    break;
                case ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL2:
                    if (energy_card_num < thinkingParam_EnergyLowBorder)
                    {
                        doCharge = true;
                    }
                    else
                    {
                        doCharge = false;
                    }
                    break;
                case ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL3:
                    if (energy_card_num < thinkingParam_EnergyHighBorder)
                    {
                        doCharge = true;
                    }
                    else
                    {
                        doCharge = false;
                    }
                    break;
                case ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL4:
                    if (energy_card_num < thinkingParam_EnergyMaxBorder)
                    {
                        doCharge = true;
                    }
                    else
                    {
                        doCharge = false;
                    }
                    break;
                case ThinkingRoutineJudgeBasedStandard.THINKING_LEVEL.LEVEL5:
                    doCharge = true;
                    break;
            }
            if (doCharge == true)
            {
                // Works on a copy of the hand so that the player's HandCard list is neither
                // trimmed nor reordered. Cards whose charge score is 0 or less are removed; this
                // includes the special-list SysIDs and 162/163.
                List<CardInfo> scoreList =
                              new List<CardInfo>(this.m_AIPlayer.HandCard);
                List<CardInfo> purpose_card_info_list = new List<CardInfo>();
                scoreList.RemoveAll((CardInfo info) => {
                    return this.GetCardScoreForCharge(info) <= 0;
                }
                );
                purpose_card_info_list.AddRange(scoreList);
                // Sorts in ascending order, so the lowest positive charge score is charged first.
                // If the hand holds a 101-scored card (164 to 167) and a 105-scored card (160 or
                // 161), the 101 card is chosen unless some other card has a lower base score.
                purpose_card_info_list.Sort(
                           (CardInfo x, CardInfo y) => {
                               return this.GetCardScoreForCharge(x).CompareTo(
                              this.GetCardScoreForCharge(y));
                           }
                        );
                // Takes only the first element. When the filtered list is empty, cardInfo stays
                // null and the method returns false.
                foreach (CardInfo info in purpose_card_info_list)
                {
                    cardInfo = info;
                    break;
                }
            }
            if (cardInfo != null)
            {
                // A charge is recorded as a flag set on the card's PosIndex rather than in the
                // Param slots that other log types use.
                log.LogType = PlayLogInfo.TYPE.CHARGE;
                log.SetFlag(cardInfo.PosIndex, true);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Plays the highest-scoring non-extra hand card that the player can afford, as long as
        /// there is a free character slot.
        /// </summary>
        protected override bool JudgeHandCard(PlayLogInfo log, SkillFlow skill_flow)
        {
            CardInfo cardInfo = null;
            // Once the number of character cards reaches Defines.CHARA_PLACE_MAX, nothing more can
            // be placed, so the method returns false before filtering.
            if (this.m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
            {
                return false;
            }
            // Keeps only the hand cards whose cost IsOKPayCost accepts; see the
            // GetCardListByUseableCard override near the end of the class.
            List<CardInfo> cardListByUseableCard =
                       this.GetCardListByUseableCard(this.m_AIPlayer.HandCard, ThinkingRoutineJudgeBased.THINKING_PHASE.NONE);
            cardListByUseableCard.RemoveAll(
                       (CardInfo info) => {
                           return info.IsExtraCard();
                       }
                    );
            cardListByUseableCard.RemoveAll(
                       (CardInfo info) => {
                           return info.IsState(CardInfo.STATE.PRESSURE);
                       }
                    );
            // Removes cards that the main-phase score rejects. Examples are 162, 163 and 167, and
            // 154/157 while fewer than 3 drop cards exist.
            cardListByUseableCard.RemoveAll(
                       (CardInfo info) => {
                           return this.GetCardScoreForMain(info) <= 0;
                       }
                    );
            // The negated comparison sorts in descending order, so the +100000 bonus that
            // special-list cards receive moves them toward the front.
            cardListByUseableCard.Sort(
                       (CardInfo x, CardInfo y) => {
                           return -this.GetCardScoreForMain(x).CompareTo(
                              this.GetCardScoreForMain(y));
                       }
                    );
            foreach (CardInfo info in cardListByUseableCard)
            {
                cardInfo = info;
                break;
            }
            if (cardInfo != null)
            {
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                // The card is marked SELECT before PayCardCost runs. If payment fails, the log
                // type, params and flags are all cleared so that no half-filled entry goes back to
                // the caller.
                cardInfo.SetState(CardInfo.STATE.SELECT, true);
                if (!this.PayCardCost(log, cardInfo))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Places an extra card from the hand. Three conditions must hold: HeroCard.IsEvert() is
        /// false, the board has room, and no own character is already in FIELD state.
        /// </summary>
        protected override bool JudgeUseSkillActivatedExtraMain(
                   PlayLogInfo log, SkillFlow skill_flow)
        {
            CardInfo cardInfo = null;
            if (this.m_AIPlayer.HeroCard.IsEvert())
            {
                return false;
            }
            if (this.m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX)
            {
                return false;
            }
            // If any own character already has FIELD state, this path stops before any candidates
            // are collected.
            if (this.m_AIPlayer.CharacterCard.Find(
                       (CardInfo x) => {
                           return x.IsState(CardInfo.STATE.FIELD);
                       }
                    ) != null)
            {
                return false;
            }
            List<CardInfo> cardListByUseableCard =
                       this.GetCardListByUseableCard(this.m_AIPlayer.HandCard, ThinkingRoutineJudgeBased.THINKING_PHASE.NONE);
            // Keeps only usable hand cards that are extra cards and are themselves in FIELD state.
            // Unlike JudgeHandCard, nothing is scored or sorted here, so the first match in hand
            // order is used.
            cardListByUseableCard.RemoveAll(
                       (CardInfo info) => {
                           return !info.IsExtraCard();
                       }
                    );
            cardListByUseableCard.RemoveAll(
                       (CardInfo info) => {
                           return !info.IsState(CardInfo.STATE.FIELD);
                       }
                    );
            foreach (CardInfo info in cardListByUseableCard)
            {
                cardInfo = info;
                break;
            }
            if (cardInfo != null)
            {
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                cardInfo.SetState(CardInfo.STATE.SELECT, true);
                if (!this.PayCardCost(log, cardInfo))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Chooses one attacker from the AI's characters plus its hero, and one target from the
        /// opponent's characters plus the opponent's hero. The result goes into the log's attack
        /// and target params.
        /// </summary>
        protected override bool JudgeBattle(PlayLogInfo log, SkillFlow skill_flow)
        {
            // No attack is chosen on turn 1.
            if (this.m_StateInfo.Turn == 1)
            {
                return false;
            }
            bool attackFound = false;
            CardInfo attack_info = null;
            CardInfo target_info = null;
            List<CardInfo> ownCharacterList = new List<CardInfo>();
            List<CardInfo> targetCharacterList = new List<CardInfo>();
            ownCharacterList.AddRange(this.m_AIPlayer.CharacterCard);
            ownCharacterList.Add(this.m_AIPlayer.HeroCard);
            targetCharacterList.AddRange(this.m_TargetPlayer.CharacterCard);
            targetCharacterList.Add(this.m_TargetPlayer.HeroCard);
            List<CardInfo> cardListByAttackable =
                       this.GetCardListByAttackable(ownCharacterList);
            // Checks whether any attacker could make a final attack on the opponent's hero. If one
            // can, the routine attacks that hero instead of scoring trades.
            bool isFinalAttack =
                  cardListByAttackable.Find(
                     (CardInfo info) => {
                         return this.IsFinalAttack(
                        info, this.m_TargetPlayer.HeroCard);
                     }
                  ) != null;
            if (isFinalAttack == true)
            {
                CardInfo target_card_info = this.m_TargetPlayer.HeroCard;
                // Keeps only the attackers that can finish and sorts them by attack score, highest
                // first. The first attacker that the hero accepts through IsAbleAttackTarget is
                // used.
                cardListByAttackable.RemoveAll(
                              (CardInfo info) => {
                                  return !this.IsFinalAttack(
                                 info, target_card_info);
                              }
                           );
                cardListByAttackable.Sort(
                              (CardInfo x, CardInfo y) => {
                                  return -this.GetCardScoreForAttack(x).CompareTo(
                                 this.GetCardScoreForAttack(y));
                              }
                           );
                foreach (CardInfo info in cardListByAttackable)
                {
                    if (target_card_info.IsAbleAttackTarget(
                                 this.m_AIPlayer, this.m_TargetPlayer, info))
                    {
                        attack_info = info;
                        target_info = target_card_info;
                        attackFound = true;
                        break;
                    }
                }
            }
            else
            {
                // In the normal case, attackers scoring 0 or less are skipped. The ascending sort
                // tries the lowest-scored attacker first, so a card carrying the +50000 hero-SysID
                // bonus is tried late.
                cardListByAttackable.RemoveAll(
                              (CardInfo info) => {
                                  return this.GetCardScoreForAttack(info) <= 0;
                              }
                           );
                cardListByAttackable.Sort(
                              (CardInfo x, CardInfo y) => {
                                  return this.GetCardScoreForAttack(x).CompareTo(
                                 this.GetCardScoreForAttack(y));
                              }
                           );
                foreach (CardInfo attack_card_info in cardListByAttackable)
                {
                    // For each attacker, the targetable cards are sorted by target score, highest
                    // first. Targets with more power than the attacker are then removed and ties
                    // stay: a 5000 attacker keeps a 5000 target but drops a 6000 one.
                    List<CardInfo> cardListByTargetable =
                              this.GetCardListByTargetable(targetCharacterList, attack_card_info);
                    cardListByTargetable.Sort(
                                 (CardInfo x, CardInfo y) => {
                                     return -this.GetCardScoreForTarget(x).CompareTo(
                                    this.GetCardScoreForTarget(y));
                                 }
                              );
                    cardListByTargetable.RemoveAll(
                                 (CardInfo target) => {
                                     return target.Power > attack_card_info.Power;
                                 }
                              );
                    // Attackers with their own life strike skill narrow the target list further.
                    // SysID 162 avoids leaders when more than one target remains. Any other such
                    // attacker prefers targets costing 3 or more, keeping leaders among them, and
                    // otherwise falls back to leaders only.
                    if (attack_card_info.IsOwnLifeStrikeSkill() == true)
                    {
                        if (attack_card_info.SysID == "162")
                        {
                            // Leaders are removed only when at least two targets remain. If the
                            // lone remaining target is a leader, it can still be attacked.
                            if (cardListByTargetable.Count > 1)
                            {
                                cardListByTargetable.RemoveAll(
                                             (CardInfo target) => {
                                                 return target.IsLeaderCard();
                                             }
                                          );
                            }
                        }
                        else
                        {
                            // Example: the targets are a 2-cost card, a 4-cost card and a leader.
                            // Because a 4-cost target exists, the 2-cost card is removed, and the
                            // 4-cost card and the leader stay in score order.
                            CardInfo highCostTarget =
                                  cardListByTargetable.Find(
                                 (CardInfo target) => {
                                     return target.Cost >= 3;
                                 }
                              );
                            if (highCostTarget != null)
                            {
                                cardListByTargetable.RemoveAll(
                                             (CardInfo target) => {
                                                 return target.Cost < 3 && !target.IsLeaderCard();
                                             }
                                          );
                            }
                            else
                            {
                                // No target costs 3 or more. If a leader is reachable, every
                                // non-leader is removed; otherwise the list stays as it is.
                                CardInfo leaderTarget =
                                      cardListByTargetable.Find(
                                     (CardInfo target) => {
                                         return target.IsLeaderCard();
                                     }
                                  );
                                if (leaderTarget != null)
                                {
                                    cardListByTargetable.RemoveAll(
                                                 (CardInfo target) => {
                                                     return !target.IsLeaderCard();
                                                 }
                                              );
                                }
                            }
                        }
                    }
                    else
                    {
                        // For attackers without life strike, when the AI's own HeroCard.IsEvert()
                        // is true and a leader is reachable, only leaders are kept.
                        if (this.m_AIPlayer.HeroCard.IsEvert() == true)
                        {
                            CardInfo leaderTarget =
                                  cardListByTargetable.Find(
                                 (CardInfo target) => {
                                     return target.IsLeaderCard();
                                 }
                              );
                            if (leaderTarget != null)
                            {
                                cardListByTargetable.RemoveAll(
                                             (CardInfo target) => {
                                                 return !target.IsLeaderCard();
                                             }
                                          );
                            }
                        }
                    }
                    // Takes the first target, in score order, that IsAbleAttackTarget accepts. The
                    // outer loop stops at the first attacker that has such a target.
                    foreach (CardInfo target_card_info in cardListByTargetable)
                    {
                        if (target_card_info.IsAbleAttackTarget(
                                     this.m_AIPlayer, this.m_TargetPlayer, attack_card_info))
                        {
                            attack_info = attack_card_info;
                            target_info = target_card_info;
                            attackFound = true;
                            break;
                        }
                    }
                    if (attackFound == true)
                    {
                        break;
                    }
                }
            }
            // Checks the chosen pair once more before writing the log. The attacker's position and
            // index go into the ATTACK_SELECT params, and the target's go into the TARGET_SELECT
            // params.
            if (attack_info != null && target_info != null &&
                target_info.IsAbleAttackTarget(this.m_AIPlayer, this.m_TargetPlayer, attack_info))
            {
                log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
                log.Param[(int)PlayLogInfo.PARAM.ATTACK_SELECT_POSITION] = (int)attack_info.Position;
                log.Param[(int)PlayLogInfo.PARAM.ATTACK_SELECT_INDEX] = attack_info.PosIndex;
                log.Param[(int)PlayLogInfo.PARAM.TARGET_SELECT_POSITION] = (int)target_info.Position;
                log.Param[(int)PlayLogInfo.PARAM.TARGET_SELECT_INDEX] = target_info.PosIndex;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds one combo (bullet) card to the AI's own attack when its power would fall short of
        /// the target's power.
        /// </summary>
        protected override bool JudgeBullet(PlayLogInfo log, SkillFlow skill_flow)
        {
            int thinkingParam_BulletHandCardBorder = 0;
            int thinkingParam_BulletCharacterCardBorder = 0;
            int combatTrickCardBorder = 0;
            thinkingParam_BulletHandCardBorder = this.ThinkingParam_BulletHandCardBorder;
            thinkingParam_BulletCharacterCardBorder = this.ThinkingParam_BulletCharacterCardBorder;
            combatTrickCardBorder = 0;
            CardInfo cardInfo = null;
            CardInfo attackCard = this.m_AIPlayer.AttackCard;
            CardInfo targetCard = this.m_AIPlayer.TargetCard;
            // Each side's power is its card's power plus the combo power of the bullets it has
            // already played in this battle.
            int ownComboPower = this.GetComboPower(this.m_AIPlayer.BulletCard);
            int targetComboPower = this.GetComboPower(this.m_TargetPlayer.BulletCard);
            int ownPower = attackCard.Power + ownComboPower;
            int targetPower = targetCard.Power + targetComboPower;
            // assumedTargetPower adds the combo power that the opponent could still add. It
            // replaces targetPower only for a final attack, so the AI plans against the stronger
            // defense when a win is at stake.
            int assumedTargetPower = this.GetAssumedComboPower(this.m_TargetPlayer, attackCard, targetCard) + targetPower;
            bool isFinalAttack = this.IsFinalAttack(attackCard, targetCard);
            if (isFinalAttack == true)
            {
                targetPower = assumedTargetPower;
            }
            // combatTrickCardBorder is 0, so a tie counts as already winning. With own power 10000
            // against target power 10000, the method returns false and plays no bullet.
            if (ownPower >= targetPower + combatTrickCardBorder)
            {
                return false;
            }
            bool needBullet = false;
            // The border tests decide only whether to play the first bullet. Once ownComboPower is
            // above 0, the selection block below runs whatever needBullet is.
            if (ownComboPower == 0)
            {
                if (this.m_AIPlayer.HeroCard.IsEvert() == true)
                {
                    needBullet = true;
                }
                else
                {
                    // With the values from Init, a hero whose IsEvert() is false needs at least 4
                    // hand cards and at least 4 character cards before a first bullet is played.
                    if (this.m_AIPlayer.HandCard.Count >= thinkingParam_BulletHandCardBorder &&
                        this.m_AIPlayer.CharacterCard.Count >= thinkingParam_BulletCharacterCardBorder)
                    {
                        needBullet = true;
                    }
                }
                // A final attack forces a bullet whatever the borders say.
                if (isFinalAttack == true)
                {
                    needBullet = true;
                }
            }
            if (needBullet == true || ownComboPower > 0)
            {
                // Candidates are hand cards and board characters that IsPossibleBullet accepts for
                // this attacker and target; extra cards are excluded.
                List<CardInfo> purpose_card_info_list = new List<CardInfo>();
                purpose_card_info_list.AddRange(this.m_AIPlayer.HandCard);
                purpose_card_info_list.AddRange(this.m_AIPlayer.CharacterCard);
                purpose_card_info_list.RemoveAll(
                           (CardInfo info) => {
                               return !info.IsPossibleBullet(this.m_AIPlayer, attackCard, targetCard);
                           }
                        );
                purpose_card_info_list.RemoveAll(
                           (CardInfo info) => {
                               return info.IsExtraCard();
                           }
                        );
                // For a final attack, zero-scored cards are kept so that every possible bullet
                // counts toward finishing.
                if (isFinalAttack == false)
                {
                    purpose_card_info_list.RemoveAll(
                               (CardInfo info) => {
                                   return this.GetCardScoreForBullet(info) <= 0;
                               }
                            );
                }
                purpose_card_info_list.Sort(
                           (CardInfo x, CardInfo y) => {
                               return this.GetCardScoreForBullet(x).CompareTo(
                              this.GetCardScoreForBullet(y));
                           }
                        );
                // Gives up when all candidates together still cannot close the gap. Example: own
                // 10000, target 16000, candidates totalling 5000. Since 16000 > 15000, the method
                // returns false. A total of 6000 passes, because the comparison is strict.
                if (targetPower > ownPower + this.GetComboPower(purpose_card_info_list))
                {
                    return false;
                }
                // After the ascending sort, the lowest-scored usable card is spent first, and
                // IsPossibleBullet is checked again for it.
                foreach (CardInfo info in purpose_card_info_list)
                {
                    if (info.IsPossibleBullet(this.m_AIPlayer, attackCard, targetCard))
                    {
                        cardInfo = info;
                        break;
                    }
                }
            }
            if (cardInfo != null)
            {
                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                // If PayComboCost fails, the log is emptied and false is returned, as in the other
                // Judge methods.
                if (!this.PayComboCost(log, cardInfo))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a bullet to the AI's defending card when the opponent attacks. Here m_TargetPlayer
        /// is the attacker and m_AIPlayer is the defender.
        /// </summary>
        protected override bool JudgeDefense(PlayLogInfo log, SkillFlow skill_flow)
        {
            int thinkingParam_DefenseHandCardBorder = this.ThinkingParam_DefenseHandCardBorder;
            int thinkingParam_DefenseCharacterCardBorder = this.ThinkingParam_DefenseCharacterCardBorder;
            int thinkingParam_DefenseLifeBorder = this.ThinkingParam_DefenseLifeBorder;
            // Without both an attacking card and a targeted card there is nothing to defend.
            if (this.m_TargetPlayer.AttackCard == null)
            {
                return false;
            }
            if (this.m_TargetPlayer.TargetCard == null)
            {
                return false;
            }
            CardInfo cardInfo = null;
            CardInfo attackCard = this.m_TargetPlayer.AttackCard;
            CardInfo targetCard = this.m_TargetPlayer.TargetCard;
            int attackComboPower = this.GetComboPower(this.m_TargetPlayer.BulletCard);
            int targetComboPower = this.GetComboPower(this.m_AIPlayer.BulletCard);
            int attackPower = attackCard.Power + attackComboPower;
            int targetPower = targetCard.Power + targetComboPower;
            // assumedTargetPower includes the combo power that the AI itself could still add.
            // Below, it is used to drop the defense when even that extra would not stop the
            // attack.
            int assumedTargetPower = this.GetAssumedComboPower(this.m_AIPlayer, attackCard, targetCard) + targetPower;
            bool isDeadlyAttack = this.IsDeadlyAttack(attackCard, targetCard);
            // If the target is already stronger than the attack, no bullet is needed. A tie
            // continues on into the defense logic.
            if (targetPower > attackPower)
            {
                return false;
            }
            if (targetPower > attackPower)
            {
                return false;
            }
            bool needDefense = false;
            // These tests run only when the AI has not yet played a defensive bullet. Each later
            // assignment overrides the earlier ones, so their order decides the outcome.
            if (targetComboPower == 0)
            {
                // Either border alone is enough here: 4 or more hand cards, or 3 or more character
                // cards.
                if (this.m_AIPlayer.HandCard.Count >= thinkingParam_DefenseHandCardBorder ||
                    this.m_AIPlayer.CharacterCard.Count >= thinkingParam_DefenseCharacterCardBorder)
                {
                    needDefense = true;
                }
                if (this.m_AIPlayer.CharacterCard.Count <=
                    thinkingParam_DefenseCharacterCardBorder && targetCard.IsBattleCard() == true)
                {
                    needDefense = true;
                }
                if (this.m_AIPlayer.LifeCard.Count <= thinkingParam_DefenseLifeBorder &&
                    targetCard.IsLeaderCard() == true)
                {
                    needDefense = true;
                }
                if (isDeadlyAttack == true)
                {
                    needDefense = true;
                }
                // Cancels every earlier reason, including a deadly attack, when attackPower
                // reaches assumedTargetPower. Example: an attack of 20000 against a target of
                // 10000 with 5000 assumed extra power sets needDefense to false.
                if (attackPower >= assumedTargetPower)
                {
                    needDefense = false;
                }
                // A CRITICAL skill on the attacking card turns the need back on after that check.
                if (this.m_TargetPlayer.AttackCard.IsOwnSkill(SKILL_TYPE.CRITICAL) == true)
                {
                    needDefense = true;
                }
                // A target in KO_DISABLED state is checked last, so it turns defense off even
                // after a CRITICAL attacker.
                if (this.m_TargetPlayer.TargetCard.IsState(CardInfo.STATE.KO_DISABLED) == true)
                {
                    needDefense = false;
                }
            }
            if (needDefense == true || targetComboPower > 0)
            {
                List<CardInfo> purpose_card_info_list = new List<CardInfo>();
                purpose_card_info_list.AddRange(this.m_AIPlayer.HandCard);
                purpose_card_info_list.AddRange(this.m_AIPlayer.CharacterCard);
                purpose_card_info_list.RemoveAll(
                           (CardInfo info) => {
                               return !info.IsPossibleBullet(this.m_AIPlayer, attackCard, targetCard);
                           }
                        );
                // Against a deadly attack, every possible bullet stays available, including
                // zero-scored cards and the special-list SysIDs.
                if (isDeadlyAttack == false)
                {
                    purpose_card_info_list.RemoveAll(
                               (CardInfo info) => {
                                   return this.GetCardScoreForDefense(info) <= 0;
                               }
                            );
                    // Each RemoveAll call runs at once inside its own iteration, so the lambda
                    // reads the current value of i.
                    for (
                                  int i = 0; i < SpecialCardSysIDList.Count; i++) {
                        purpose_card_info_list.RemoveAll(
                                   (CardInfo info) => {
                                       return info.SysID == SpecialCardSysIDList[i];
                                   }
                                );
                    }
                }
                purpose_card_info_list.Sort(
                           (CardInfo x, CardInfo y) => {
                               return this.GetCardScoreForDefense(x).CompareTo(
                              this.GetCardScoreForDefense(y));
                           }
                        );
                // Defense gives up if attackPower still reaches targetPower plus all the
                // candidates' combo power. Unlike JudgeBullet, a tie counts against the AI here.
                if (attackPower >= targetPower + this.GetComboPower(purpose_card_info_list))
                {
                    return false;
                }
                foreach (CardInfo info in purpose_card_info_list)
                {
                    if (info.IsPossibleBullet(this.m_AIPlayer, attackCard, targetCard))
                    {
                        cardInfo = info;
                        break;
                    }
                }
            }
            if (cardInfo != null)
            {
                log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                if (!this.PayComboCost(log, cardInfo))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Asks for the hero's evolution skill when SkillFlow offers one and the player has more
        /// energy cards than GetSelectableEnergyCount returns. Only the log type is set here; no
        /// cost is paid in this method.
        /// </summary>
        protected override bool JudgeUseSkillEvolution(
                   PlayLogInfo log, SkillFlow skill_flow)
        {
            SkillBase skillBase = null;
            SkillBase evolutionSkill =
                  skill_flow.IsExecuteEvolutionSkill(
                 this.m_AIPlayer.HeroCard.Card, this.m_AIPlayer);
            // If the energy count is no greater than the selectable energy count, the method
            // returns false even when an evolution skill was found.
            if (this.m_AIPlayer.EnergyCard.Count <=
                this.m_AIPlayer.GetSelectableEnergyCount())
            {
                return false;
            }
            if (evolutionSkill != null)
            {
                skillBase = evolutionSkill;
            }
            if (skillBase != null)
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
                return true;
            }
            return false;
        }
        protected override bool JudgeUseSkillUpgrade(PlayLogInfo log, SkillFlow skill_flow)
        {
            CardInfo upgradeCardInfo = null;
            CardInfo targetCardInfo = null;
            DefaultUpgrade defaultUpgrade = null;
            // Collects hand cards with an executable UPGRADE skill, drops those scoring 0 or less,
            // and sorts the rest with the highest upgrade score first.
            List<CardInfo> cardListByExecutableSkillType =
                       this.GetCardListByExecutableSkillType(
                              this.m_AIPlayer.HandCard,
                              skill_flow,
                              new SKILL_TYPE[] {
                          SKILL_TYPE.UPGRADE
                       }
                           );
            cardListByExecutableSkillType.RemoveAll(
                       (CardInfo info) => {
                           return this.GetCardScoreForUpgrade(info, skill_flow) <= 0;
                       }
                    );
            cardListByExecutableSkillType.Sort(
                       (CardInfo x, CardInfo y) => {
                           return -this.GetCardScoreForUpgrade(x, skill_flow).CompareTo(
                              this.GetCardScoreForUpgrade(y, skill_flow));
                       }
                    );
            foreach (CardInfo info in cardListByExecutableSkillType)
            {
                upgradeCardInfo = info;
                // The skill is taken with an as-cast. If it is not a DefaultUpgrade,
                // defaultUpgrade is null and the method returns false.
                defaultUpgrade = skill_flow.IsExecuteUpgradeSkill(
                              info.Card, this.m_AIPlayer) as DefaultUpgrade;
                break;
            }
            if (upgradeCardInfo != null && defaultUpgrade != null)
            {
                List<CardInfo> targetList = null;
                // Targets are the AI's own character cards, matched by character name for CHARA_ID
                // or by exact SysID for SYS_ID.
                switch (defaultUpgrade.TargetType)
                {
                    case DefaultUpgrade.TARGET_TYPE.CHARA_ID:
                        targetList = this.GetCardListByCharName(
                              this.m_AIPlayer.CharacterCard, defaultUpgrade.TargetName);
                        break;
                    case DefaultUpgrade.TARGET_TYPE.SYS_ID:
                        targetList = new List<CardInfo>();
                        for (int i = 0; i < this.m_AIPlayer.CharacterCard.Count; i++)
                        {
                            if (this.m_AIPlayer.CharacterCard[i].SysID ==
                                defaultUpgrade.TargetSysID)
                            {
                                targetList.Add(this.m_AIPlayer.CharacterCard[i]);
                            }
                        }
                        break;
                }
                // Targets are sorted in ascending order by GetCardScoreForUpgrade. That method
                // returns -1 for a card with no upgrade skill of its own, so such targets come
                // before the others.
                targetList.Sort(
                              (CardInfo x, CardInfo y) => {
                                  return this.GetCardScoreForUpgrade(x, skill_flow).CompareTo(
                                 this.GetCardScoreForUpgrade(y, skill_flow));
                              }
                           );
                foreach (CardInfo info in targetList)
                {
                    targetCardInfo = info;
                    break;
                }
            }
            if (upgradeCardInfo != null && targetCardInfo != null && defaultUpgrade != null)
            {
                log.LogType = PlayLogInfo.TYPE.UPGRADE;
                // Params 0 to 3 are written by raw index: the upgrade card's position and index,
                // then the target's position and index.
                log.Param[0] = (int)upgradeCardInfo.Position;
                log.Param[1] = upgradeCardInfo.PosIndex;
                log.Param[2] = (int)targetCardInfo.Position;
                log.Param[3] = targetCardInfo.PosIndex;
                if (!this.PayUpgradeCost(log, defaultUpgrade))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        protected override bool JudgeUseSkillUnion(PlayLogInfo log, SkillFlow skill_flow)
        {
            CardInfo cardInfo = null;
            DefaultUnion defaultUnion = null;
            // Collects hand cards with an executable UNION skill, removes those in PRESSURE state
            // and those scoring 0 or less, and sorts the rest with the highest union score first.
            List<CardInfo> cardListByExecutableSkillType =
                       this.GetCardListByExecutableSkillType(
                              this.m_AIPlayer.HandCard,
                              skill_flow,
                              new SKILL_TYPE[] {
                          SKILL_TYPE.UNION
                       }
                           );
            cardListByExecutableSkillType.RemoveAll(
                       (CardInfo info) => {
                           return info.IsState(CardInfo.STATE.PRESSURE);
                       }
                    );
            cardListByExecutableSkillType.RemoveAll(
                       (CardInfo info) => {
                           return this.GetCardScoreForUnionSkill(info, skill_flow) <= 0;
                       }
                    );
            cardListByExecutableSkillType.Sort(
                       (CardInfo x, CardInfo y) => {
                           return -this.GetCardScoreForUnionSkill(x, skill_flow).CompareTo(
                              this.GetCardScoreForUnionSkill(y, skill_flow));
                       }
                    );
            foreach (CardInfo info in cardListByExecutableSkillType)
            {
                cardInfo = info;
                defaultUnion = skill_flow.IsExecuteUnionSkill(
                              info.Card, this.m_AIPlayer) as DefaultUnion;
                break;
            }
            if (cardInfo != null && defaultUnion != null)
            {
                // SetDropCardList is called on the union skill before the log is written and
                // before PayUnionCost runs.
                defaultUnion.SetDropCardList();
                log.LogType = PlayLogInfo.TYPE.UNION;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                if (!this.PayUnionCost(log, defaultUnion))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the base class's counter-attack decision unchanged.
        /// </summary>
        protected override bool JudgeUseSkillCounterAttack(PlayLogInfo log, SkillFlow skill_flow)
        {
            return base.JudgeUseSkillCounterAttack(log, skill_flow);
        }
        /// <summary>
        /// Uses an APPEAR-type counter skill from the hand, the board or the hero, but only when
        /// the last entry in the opponent's character list has one of six listed SysIDs.
        /// </summary>
        protected override bool JudgeUseSkillCounterPlace(PlayLogInfo log, SkillFlow skill_flow)
        {
            List<CardInfo> cardInfos = new List<CardInfo>();
            cardInfos.AddRange(this.m_AIPlayer.HandCard);
            cardInfos.AddRange(this.m_AIPlayer.CharacterCard);
            cardInfos.Add(this.m_AIPlayer.HeroCard);
            List<CardInfo> cardListByExecutableSkillType =
                       this.GetCardListByExecutableSkillType(cardInfos, skill_flow, new SKILL_TYPE[] {
                              SKILL_TYPE.COUNTER
                       }
                           );
            // Keeps only cards that own an APPEAR counter skill. If none remain, the method
            // returns false before it looks at the opponent.
            cardListByExecutableSkillType.RemoveAll(
                       (CardInfo info) => {
                           return !info.IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.APPEAR);
                       }
                    );
            CardInfo cardInfo = null;
            if (cardListByExecutableSkillType.Count <= 0)
            {
                return false;
            }
            bool isCounterTarget = false;
            // lastIndex is Count - 1, which points at the final entry of the opponent's
            // CharacterCard list.
            int lastIndex =
                  this.m_TargetPlayer.CharacterCard.Count - 1;
            switch (this.m_TargetPlayer.CharacterCard[lastIndex].SysID)
            {
                case "50":
                case "52":
                case "129":
                case "130":
                case "132":
                case "133":
                    isCounterTarget = true;
                    break;
            }
            if (isCounterTarget == true)
            {
                // When the opponent's last character matches, candidates are sorted by
                // GetCardScore in ascending order and the lowest-scored one is used.
                cardListByExecutableSkillType.Sort(
                              (CardInfo x, CardInfo y) => {
                                  return this.GetCardScore(x).CompareTo(this.GetCardScore(y));
                              }
                           );
                foreach (CardInfo info in cardListByExecutableSkillType)
                {
                    cardInfo = info;
                    break;
                }
            }
            if (cardInfo != null && cardInfo.IsOwnCounterSkill(
                       DefaultCounterBase.COUNTER_TYPE.APPEAR))
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                // Sets the EXEC slot of the counter log to 1, then records the card's position and
                // index before PayCardCost runs.
                log.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.EXEC] = 1;
                log.Param[(int)PlayLogInfo.PARAM.POSITION] = (int)cardInfo.Position;
                log.Param[(int)PlayLogInfo.PARAM.INDEX] = cardInfo.PosIndex;
                if (!this.PayCardCost(log, cardInfo))
                {
                    log.LogType = PlayLogInfo.TYPE.NONE;
                    log.ClearParam();
                    log.ClearFlag();
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Dispatches by exact runtime type, so a subclass of a listed skill class falls through to
        /// the base method. Each matching handler lets the skill fill the log and returns true.
        /// </summary>
        protected override bool JudgeUseSkillOther(PlayLogInfo log, SkillBase skill)
        {
            if (skill.GetType() == typeof(Battle.Skill_NA_0136.Activated))
            {
                return this.JudgeUseSkillLog_0136_Activated(
                              log, skill as Battle.Skill_NA_0136.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0152.Activated))
            {
                return this.JudgeUseSkillLog_0152_Activated(
                              log, skill as Battle.Skill_NA_0152.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0153.Activated))
            {
                return this.JudgeUseSkillLog_0153_Activated(
                              log, skill as Battle.Skill_NA_0153.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0154.Activated))
            {
                return this.JudgeUseSkillLog_0154_Activated(
                              log, skill as Battle.Skill_NA_0154.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0155.Activated))
            {
                return this.JudgeUseSkillLog_0155_Activated(
                              log, skill as Battle.Skill_NA_0155.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0157.Activated))
            {
                return this.JudgeUseSkillLog_0157_Activated(
                              log, skill as Battle.Skill_NA_0157.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0157.Activated_2))
            {
                return this.JudgeUseSkillLog_0157_Activated2(
                              log, skill as Battle.Skill_NA_0157.Activated_2);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0158.Activated))
            {
                return this.JudgeUseSkillLog_0158_Activated(
                              log, skill as Battle.Skill_NA_0158.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0160.Activated))
            {
                return this.JudgeUseSkillLog_0160_Activated(
                              log, skill as Battle.Skill_NA_0160.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0161.Activated))
            {
                return this.JudgeUseSkillLog_0161_Activated(
                              log, skill as Battle.Skill_NA_0161.Activated);
            }
            if (skill.GetType() == typeof(Battle.Skill_NA_0165.Activated))
            {
                return this.JudgeUseSkillLog_0165_Activated(
                              log, skill as Battle.Skill_NA_0165.Activated);
            }
            return base.JudgeUseSkillOther(log, skill);
        }
        /// <summary>
        /// Uses the base score unchanged. GetCardScoreForBullet, GetCardScoreForUpgrade and
        /// JudgeUseSkillCounterPlace rank cards by this value.
        /// </summary>
        protected override int GetCardScore(CardInfo card_info)
        {
            return base.GetCardScore(card_info);
        }
        /// <summary>
        /// Uses the base mulligan score unchanged.
        /// </summary>
        protected override int GetCardScoreForMulligan(CardInfo card_info)
        {
            return base.GetCardScoreForMulligan(card_info);
        }
        /// <summary>
        /// Charge score read by JudgeCharge. Cards scoring 0 or less are never charged, and lower
        /// positive scores are charged first.
        /// </summary>
        protected override int GetCardScoreForCharge(CardInfo card_info)
        {
            int cardScoreForCharge = base.GetCardScoreForCharge(card_info);
            // The special list sets the base score to 0. SysIDs 154 and 157 do not appear in the
            // switch below, so they stay at 0 and are never charged.
            if (this.SpecialCardSysIDList.Find(
                       (string sys_id) => {
                           return sys_id == card_info.SysID;
                       }
                    ) != null)
            {
                cardScoreForCharge = 0;
            }
            // Fixed overrides replace whatever score came before. SysIDs 164 to 167 become 101,
            // 160/161 become 105, and 162/163 become 0. With ascending selection, a 164 card is
            // charged before a 160 card.
            switch (card_info.SysID)
            {
                case "164":
                case "165":
                case "166":
                case "167":
                    cardScoreForCharge = 101;
                    break;
                case "160":
                case "161":
                    cardScoreForCharge = 105;
                    break;
                case "162":
                case "163":
                    cardScoreForCharge = 0;
                    break;
            }
            return cardScoreForCharge;
        }
        /// <summary>
        /// Main-phase score read by JudgeHandCard. Higher is played first, and 0 or less is never
        /// played from this path.
        /// </summary>
        protected override int GetCardScoreForMain(CardInfo card_info)
        {
            int cardScoreForMain = base.GetCardScoreForMain(card_info);
            if (this.SpecialCardSysIDList.Find(
                       (string sys_id) => {
                           return sys_id == card_info.SysID;
                       }
                    ) != null)
            {
                // The +100000 bonus moves special-list cards toward the front. For 162 and 163 the
                // switch below sets the score back to 0.
                cardScoreForMain += 100000;
            }
            switch (card_info.SysID)
            {
                case "156":
                case "159":
                    // SysIDs 156 and 159 are held back once the player has 4 or more energy cards
                    // and 2 or more character cards.
                    if (this.m_AIPlayer.EnergyCard.Count >= 4 &&
                             this.m_AIPlayer.CharacterCard.Count >= 2)
                    {
                        cardScoreForMain = 0;
                    }
                    break;
                case "155":
                case "158":
                    // SysIDs 155 and 158 are held back while there are fewer than 2 drop cards and
                    // more than one hand card. If one of them is the only card in hand, it can
                    // still be played.
                    if (this.m_AIPlayer.DropCard.Count < 2 &&
                        this.m_AIPlayer.HandCard.Count > 1)
                    {
                        cardScoreForMain = 0;
                    }
                    break;
                case "154":
                case "157":
                    // For 154 and 157, fewer than 3 drop cards gives a score of 0. Otherwise they
                    // keep the +100000 bonus and gain 10000 more with 3 or more energy: a base of
                    // 50 becomes 110050.
                    if (this.m_AIPlayer.DropCard.Count < 3)
                    {
                        cardScoreForMain = 0;
                    }
                    else
                    {
                        if (this.m_AIPlayer.EnergyCard.Count >= 3)
                        {
                            cardScoreForMain += 10000;
                        }
                    }
                    break;
                case "162":
                case "163":
                    cardScoreForMain = 0;
                    break;
                case "166":
                    // SysID 166 is played only at cost 0, with +1000. At any other cost it scores
                    // 0.
                    if (card_info.Cost == 0)
                    {
                        cardScoreForMain += 1000;
                    }
                    else
                    {
                        cardScoreForMain = 0;
                    }
                    break;
                // SysID 167 is never chosen by JudgeHandCard.
                case "167":
                    cardScoreForMain = 0;
                    break;
            }
            return cardScoreForMain;
        }
        protected override int GetCardScoreForAttack(CardInfo card_info)
        {
            int cardScoreForAttack = base.GetCardScoreForAttack(card_info);
            if (card_info.SysID == "147")
            {
            }
            // Any card that shares the hero's SysID gets +50000. In JudgeBattle's finishing
            // branch, which sorts in descending order, this moves the card toward the front. In
            // the normal branch, which sorts in ascending order, it moves the card toward the
            // back.
            if (card_info.SysID == this.m_AIPlayer.HeroCard.SysID)
            {
                cardScoreForAttack += 50000;
            }
            return cardScoreForAttack;
        }
        /// <summary>
        /// Bullet score read by JudgeBullet. Zero-scored cards are removed there unless the attack
        /// is final, and lower scores are spent first.
        /// </summary>
        protected override int GetCardScoreForBullet(CardInfo card_info)
        {
            int score = 0;
            CardInfo attackCard = this.m_AIPlayer.AttackCard;
            // Starts from GetCardScore, not from the base class's bullet score.
            score = this.GetCardScore(card_info);
            switch (card_info.SysID)
            {
                case "147":
                    {
                        // SysID 147 keeps its score only when a character with SysID 147, 136,
                        // 137, 138 or 146 is on the AI's board; otherwise the score is 0.
                        CardInfo partner =
                              this.m_AIPlayer.CharacterCard.Find(
                                    (CardInfo x) => {
                                        return x.SysID == "147" || x.SysID == "136" || x.SysID == "137" ||
                                               x.SysID == "138" || x.SysID == "146";
                                    }
                                 );
                        if (partner != null)
                        {
                        }
                        else
                        {
                            score = 0;
                        }
                        break;
                    }
                case "138":
                    {
                        // SysID 138 likewise needs a 138, 136 or 137 on the AI's board to keep its
                        // score.
                        CardInfo partner =
                              this.m_AIPlayer.CharacterCard.Find(
                                    (CardInfo x) => {
                                        return x.SysID == "138" || x.SysID == "136" || x.SysID == "137";
                                    }
                                 );
                        if (partner != null)
                        {
                        }
                        else
                        {
                            score = 0;
                        }
                        break;
                    }
                // SysIDs 136 and 137 always score 0 as bullets.
                case "136":
                case "137":
                    score = 0;
                    break;
            }
            // Board characters at or above a power border get 0, which keeps them from being used
            // as bullets. The border is 15000 when the opponent's HeroCard.IsEvert() is true and
            // 10000 otherwise. A 12000 character scores 0 in the second case and keeps its score
            // in the first.
            int powerBorder = 0;
            if (this.m_TargetPlayer.HeroCard.IsEvert() == true)
            {
                powerBorder = 15000;
            }
            else
            {
                powerBorder = 10000;
            }
            if (card_info.Position == CardInfo.POSITION.CHARACTER &&
                card_info.Power >= powerBorder)
            {
                score = 0;
            }
            return score;
        }
        /// <summary>
        /// Defense score read by JudgeDefense. It filters and sorts the candidates when the attack
        /// is not deadly.
        /// </summary>
        protected override int GetCardScoreForDefense(CardInfo card_info)
        {
            int score = base.GetCardScoreForDefense(card_info);
            int powerBorder = 0;
            if (this.m_TargetPlayer.HeroCard.IsEvert() == true)
            {
                powerBorder = 15000;
            }
            else
            {
                powerBorder = 10000;
            }
            if (card_info.Position == CardInfo.POSITION.CHARACTER &&
                card_info.Power >= powerBorder)
            {
                score = 0;
            }
            // The switch sets the final score. SysIDs 160, 161, 165, 166 and 167 add 1000, and
            // every other SysID becomes 0. A strong board character with one of these five SysIDs
            // therefore ends at 1000 even though the power check set it to 0.
            switch (card_info.SysID)
            {
                case "160":
                case "161":
                case "165":
                case "166":
                case "167":
                    score += 1000;
                    break;
                default:
                    score = 0;
                    break;
            }
            return score;
        }
        /// <summary>
        /// Returns -1 when the card has no executable active skill, 1000 for a skill without a
        /// specific rule, and otherwise the value of the matching IsExecuteActivatedMainSkill_
        /// method. The match is by exact runtime type.
        /// </summary>
        protected override int GetCardScoreForActivatedMainSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            SkillBase skillBase = skill_flow.IsExecuteActiveSkill(
                          card_info.Card, this.m_AIPlayer);
            if (skillBase == null)
            {
                return -1;
            }
            int result = 1000;
            if (skillBase.GetType() == typeof(Battle.Skill_NA_0152.Activated))
            {
                result = this.IsExecuteActivatedMainSkill_0152_Activated(
                              skillBase as Battle.Skill_NA_0152.Activated);
            }
            else
            {
                if (skillBase.GetType() == typeof(Battle.Skill_NA_0154.Activated))
                {
                    result = this.IsExecuteActivatedMainSkill_0154_Activated(
                                 skillBase as Battle.Skill_NA_0154.Activated);
                }
                else
                {
                    if (skillBase.GetType() == typeof(Battle.Skill_NA_0155.Activated))
                    {
                        result = this.IsExecuteActivatedMainSkill_0155_Activated(
                                    skillBase as Battle.Skill_NA_0155.Activated);
                    }
                    else
                    {
                        if (skillBase.GetType() == typeof(Battle.Skill_NA_0157.Activated))
                        {
                            result = this.IsExecuteActivatedMainSkill_0157_Activated(
                                       skillBase as Battle.Skill_NA_0157.Activated);
                        }
                        else
                        {
                            if (skillBase.GetType() == typeof(Battle.Skill_NA_0157.Activated_2))
                            {
                                result =
                                this.IsExecuteActivatedMainSkill_0157_Activated2(
                                       skillBase as Battle.Skill_NA_0157.Activated_2);
                            }
                            else
                            {
                                if (skillBase.GetType() == typeof(Battle.Skill_NA_0158.Activated))
                                {
                                    result =
                                this.IsExecuteActivatedMainSkill_0158_Activated(
                                           skillBase as Battle.Skill_NA_0158.Activated);
                                }
                                else
                                {
                                    if (skillBase.GetType() == typeof(Battle.Skill_NA_0160.Activated))
                                    {
                                        result =
                                    this.IsExecuteActivatedMainSkill_0160_Activated(
                                               skillBase as Battle.Skill_NA_0160.Activated);
                                    }
                                    else
                                    {
                                        if (skillBase.GetType() == typeof(Battle.Skill_NA_0161.Activated))
                                        {
                                            result =
                                        this.IsExecuteActivatedMainSkill_0161_Activated(
                                                   skillBase as Battle.Skill_NA_0161.Activated);
                                        }
                                        else
                                        {
                                            if (skillBase.GetType() == typeof(Battle.Skill_NA_0165.Activated))
                                            {
                                                result =
                                            this.IsExecuteActivatedMainSkill_0165_Activated(
                                                       skillBase as Battle.Skill_NA_0165.Activated);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns -1 without an executable active skill, and 1000 otherwise, except that
        /// Skill_NA_0153 uses the bullet-skill rule.
        /// </summary>
        protected override int GetCardScoreForActivatedBattleSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            SkillBase skillBase =
                  skill_flow.IsExecuteActiveSkill(card_info.Card, this.m_AIPlayer);
            if (skillBase == null)
            {
                return -1;
            }
            int result = 1000;
            if (skillBase.GetType() == typeof(Battle.Skill_NA_0153.Activated))
            {
                result =
                this.IsExecuteActivatedBulletSkill_0153_Activated(
                       skillBase as Battle.Skill_NA_0153.Activated);
            }
            return result;
        }
        /// <summary>
        /// Starts from the base bullet-skill score and replaces it only for Skill_NA_0153.
        /// </summary>
        protected override int GetCardScoreForActivatedBulletSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            SkillBase skillBase =
                  skill_flow.IsExecuteActiveSkill(card_info.Card, this.m_AIPlayer);
            if (skillBase == null)
            {
                return -1;
            }
            int score =
                  base.GetCardScoreForActivatedBulletSkill(card_info, skill_flow);
            if (skillBase.GetType() == typeof(Battle.Skill_NA_0153.Activated))
            {
                score =
                this.IsExecuteActivatedBulletSkill_0153_Activated(
                       skillBase as Battle.Skill_NA_0153.Activated);
            }
            return score;
        }
        /// <summary>
        /// Returns 1000 for any card with an executable active skill and -1 for one without.
        /// </summary>
        protected override int GetCardScoreForActivatedDefenseSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            SkillBase skillBase =
                  skill_flow.IsExecuteActiveSkill(card_info.Card, this.m_AIPlayer);
            if (skillBase == null)
            {
                return -1;
            }
            return 1000;
        }
        /// <summary>
        /// Declared virtual here rather than override. JudgeUseSkillUnion uses it both to drop
        /// cards scoring 0 or less and to sort the rest. It returns -1 without a DefaultUnion, 1000
        /// by default, and a per-skill rule for the four listed Union types.
        /// </summary>
        protected virtual int GetCardScoreForUnionSkill(CardInfo card_info, SkillFlow skill_flow)
        {
            DefaultUnion defaultUnion =
                  skill_flow.IsExecuteUnionSkill(
                 card_info.Card, this.m_AIPlayer) as DefaultUnion;
            if (defaultUnion == null)
            {
                return -1;
            }
            int result = 1000;
            if (defaultUnion.GetType() == typeof(Battle.Skill_NA_0160.Union))
            {
                result = this.IsExecuteUnionSkill_0160_Activated(
                              defaultUnion as Battle.Skill_NA_0160.Union);
            }
            else
            {
                if (defaultUnion.GetType() == typeof(Battle.Skill_NA_0161.Union))
                {
                    result = this.IsExecuteUnionSkill_0161_Activated(
                                 defaultUnion as Battle.Skill_NA_0161.Union);
                }
                else
                {
                    if (defaultUnion.GetType() == typeof(Battle.Skill_NA_0163.Union))
                    {
                        result = this.IsExecuteUnionSkill_0163_Activated(
                                    defaultUnion as Battle.Skill_NA_0163.Union);
                    }
                    else
                    {
                        if (defaultUnion.GetType() == typeof(Battle.Skill_NA_0165.Union))
                        {
                            result = this.IsExecuteUnionSkill_0165_Activated(
                                       defaultUnion as Battle.Skill_NA_0165.Union);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns -1 when the card has no executable DefaultUpgrade, and otherwise its
        /// GetCardScore.
        /// </summary>
        protected override int GetCardScoreForUpgrade(CardInfo card_info, SkillFlow skill_flow)
        {
            DefaultUpgrade defaultUpgrade =
                  skill_flow.IsExecuteUpgradeSkill(
                 card_info.Card, this.m_AIPlayer) as DefaultUpgrade;
            if (defaultUpgrade == null)
            {
                return -1;
            }
            int score = 0;
            score = this.GetCardScore(card_info);
            CardInfo card162 =
                  this.m_AIPlayer.CharacterCard.Find(
                        (CardInfo x) => {
                            return x.SysID == "162";
                        }
                     );
            // While the AI has a 162 character that is not in REST state, any card with an upgrade
            // skill scores 0, so JudgeUseSkillUpgrade removes it. A 162 in REST state does not
            // block.
            if (card162 != null && card162.IsState(CardInfo.STATE.REST) == false)
            {
                return 0;
            }
            return score;
        }
        /// <summary>
        /// Returns 10000 when the hand holds any of SysIDs 155, 156, 158 or 159, and 0 otherwise.
        /// </summary>
        protected int IsExecuteActivatedMainSkill_0152_Activated(
                   Battle.Skill_NA_0152.Activated skill)
        {
            int score = 0;
            string[] drop_list = null;
            int energy_card_num = this.m_AIPlayer.EnergyCard.Count;
            // The order of the list changes depending on whether the energy count is exactly 1.
            // Every match yields the same 10000 and the loop stops at the first one, so the order
            // does not change the result.
            if (energy_card_num != 1)
            {
                drop_list = new string[] {
                       "159",
                       "156",
                       "158",
                       "155"
                    };
            }
            else
            {
                drop_list = new string[] {
                       "158",
                       "155",
                       "159",
                       "156"
                    };
            }
            for (int i = 0; i < drop_list.Length; i++)
            {
                if (this.m_AIPlayer.HandCard.Find(
                           (CardInfo x) => {
                               return x.SysID == drop_list[i];
                           }
                        ) != null)
                {
                    score = 10000;
                    break;
                }
            }
            return score;
        }
        protected int IsExecuteActivatedMainSkill_0154_Activated(
                   Battle.Skill_NA_0154.Activated skill)
        {
            // A fixed 10000, above the 1000 default. The 0155, 0157, 0157 second activated, 0158
            // and 0165 scorers below return the same fixed value.
            return 10000;
        }
        protected int IsExecuteActivatedMainSkill_0155_Activated(
                   Battle.Skill_NA_0155.Activated skill)
        {
            return 10000;
        }
        protected int IsExecuteActivatedMainSkill_0157_Activated(
                   Battle.Skill_NA_0157.Activated skill)
        {
            return 10000;
        }
        protected int IsExecuteActivatedMainSkill_0157_Activated2(
                   Battle.Skill_NA_0157.Activated_2 skill)
        {
            return 10000;
        }
        protected int IsExecuteActivatedMainSkill_0158_Activated(
                   Battle.Skill_NA_0158.Activated skill)
        {
            return 10000;
        }
        protected int IsExecuteActivatedMainSkill_0160_Activated(
                   Battle.Skill_NA_0160.Activated skill)
        {
            // Scores 10000 unless one of the checks below returns 0.
            int result = 10000;
            int vegetaCount = 0;
            int gokuCount = 0;
            // Each drop card counts toward vegetaCount if its CharaID contains the first name
            // string, and otherwise toward gokuCount if it contains the second. A card matching
            // both is counted only in vegetaCount.
            for (int i = 0; i < this.m_AIPlayer.DropCard.Count; i++)
            {
                if (CardTable.IsContainChar(
                    this.m_AIPlayer.DropCard[i].CharaID, "ベジータ:Br"))
                {
                    vegetaCount++;
                }
                else
                {
                    if (CardTable.IsContainChar(
                        this.m_AIPlayer.DropCard[i].CharaID, "孫悟空:Br"))
                    {
                        gokuCount++;
                    }
                    else
                    {
                    }
                }
            }
            // Both names must appear among the drop cards at least once; otherwise the score is 0.
            if (vegetaCount == 0 || gokuCount == 0)
            {
                return 0;
            }
            // If the skill's own card is not in REST state, the score is 0 in three cases: its
            // power matches or exceeds any opponent character not in FIELD state, it matches or
            // exceeds the opponent hero's power, or the opponent's HeroCard.IsEvert() is false.
            // Example: power 8000 against an opponent character of 7000 gives 0.
            if (skill.Info.IsState(CardInfo.STATE.REST) == false)
            {
                for (int j = 0; j < this.m_TargetPlayer.CharacterCard.Count; j++)
                {
                    if (this.m_TargetPlayer.CharacterCard[j].IsState(CardInfo.STATE.FIELD) == false)
                    {
                        if (skill.Info.Power >= this.m_TargetPlayer.CharacterCard[j].Power)
                        {
                            return 0;
                        }
                    }
                }
                if (skill.Info.Power >= this.m_TargetPlayer.HeroCard.Power)
                {
                    return 0;
                }
                if (this.m_TargetPlayer.HeroCard.IsEvert() == false)
                {
                    return 0;
                }
            }
            return result;
        }
        protected int IsExecuteActivatedMainSkill_0161_Activated(
                   Battle.Skill_NA_0161.Activated skill)
        {
            int result = 10000;
            int vegetaCount = 0;
            int gokuCount = 0;
            // The counting is the same as in the 0160 rule, and both names must again be present.
            for (int i = 0; i < this.m_AIPlayer.DropCard.Count; i++)
            {
                if (CardTable.IsContainChar(
                    this.m_AIPlayer.DropCard[i].CharaID, "ベジータ:Br"))
                {
                    vegetaCount++;
                }
                else
                {
                    if (CardTable.IsContainChar(
                        this.m_AIPlayer.DropCard[i].CharaID, "孫悟空:Br"))
                    {
                        gokuCount++;
                    }
                    else
                    {
                    }
                }
            }
            if (vegetaCount == 0 || gokuCount == 0)
            {
                return 0;
            }
            // If the skill's card is in REST state, the score is 0 only when no opponent character
            // outside FIELD state has 10000 or more power and the opponent has more than 4 life
            // cards.
            if (skill.Info.IsState(CardInfo.STATE.REST) == true)
            {
                bool hasStrongTarget = false;
                for (int j = 0; j < this.m_TargetPlayer.CharacterCard.Count; j++)
                {
                    if (this.m_TargetPlayer.CharacterCard[j].IsState(CardInfo.STATE.FIELD) == false)
                    {
                        if (this.m_TargetPlayer.CharacterCard[j].Power >= 10000)
                        {
                            hasStrongTarget = true;
                        }
                    }
                }
                if (hasStrongTarget == false && this.m_TargetPlayer.LifeCard.Count > 4)
                {
                    return 0;
                }
            }
            else
            {
                // If the card is not in REST state, the score is 0 when its power matches or
                // exceeds a rested opponent character outside FIELD state, when it matches or
                // exceeds the hero's power, or when the opponent's HeroCard.IsEvert() is false.
                for (int k = 0; k < this.m_TargetPlayer.CharacterCard.Count; k++)
                {
                    if (this.m_TargetPlayer.CharacterCard[k].IsState(CardInfo.STATE.FIELD) == false)
                    {
                        if (skill.Info.Power >= this.m_TargetPlayer.CharacterCard[k].Power &&
                            this.m_TargetPlayer.CharacterCard[k].IsState(
                               CardInfo.STATE.REST) == true)
                        {
                            return 0;
                        }
                    }
                }
                if (skill.Info.Power >= this.m_TargetPlayer.HeroCard.Power)
                {
                    return 0;
                }
                if (this.m_TargetPlayer.HeroCard.IsEvert() == false)
                {
                    return 0;
                }
            }
            return result;
        }
        protected int IsExecuteActivatedMainSkill_0165_Activated(
                   Battle.Skill_NA_0165.Activated skill)
        {
            return 10000;
        }
        protected int IsExecuteActivatedBulletSkill_0153_Activated(
                   Battle.Skill_NA_0153.Activated skill)
        {
            int result = 10000;
            int gokuCount = 0;
            int vegetaCount = 0;
            // Unlike the 0160 and 0161 rules, both checks run for every card, so one drop card can
            // count toward both names.
            for (int i = 0; i < this.m_AIPlayer.DropCard.Count; i++)
            {
                if (CardTable.IsContainChar(
                    this.m_AIPlayer.DropCard[i].CharaID, "孫悟空:Br"))
                {
                    gokuCount++;
                }
                if (CardTable.IsContainChar(
                    this.m_AIPlayer.DropCard[i].CharaID, "ベジータ:Br"))
                {
                    vegetaCount++;
                }
            }
            // Needs at least 2 of each name; counts of 2 and 1 give 0.
            if (gokuCount >= 2 && vegetaCount >= 2)
            {
            }
            else
            {
                result = 0;
            }
            return result;
        }
        /// <summary>
        /// Scores 1000 only with 8 or more hand cards and 3 or more energy cards; otherwise 0.
        /// </summary>
        protected int IsExecuteUnionSkill_0160_Activated(
                   Battle.Skill_NA_0160.Union skill)
        {
            int result = 1000;
            if (this.m_AIPlayer.HandCard.Count < 8)
            {
                return 0;
            }
            if (this.m_AIPlayer.EnergyCard.Count < 3)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Also scores 0 when the opponent's HeroCard.IsEvert() is true and GetCharacterCardCount
        /// returns 0 or less. It then needs 3 or more energy cards and 8 or more hand cards.
        /// </summary>
        protected int IsExecuteUnionSkill_0161_Activated(
                   Battle.Skill_NA_0161.Union skill)
        {
            int result = 1000;
            if (this.m_TargetPlayer.HeroCard.IsEvert() == true &&
                this.m_TargetPlayer.GetCharacterCardCount() <= 0)
            {
                return 0;
            }
            if (this.m_AIPlayer.EnergyCard.Count < 3)
            {
                return 0;
            }
            if (this.m_AIPlayer.HandCard.Count < 8)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Scores 0 while the AI has a 162 character not in REST state, the same rule that
        /// GetCardScoreForUpgrade applies.
        /// </summary>
        protected int IsExecuteUnionSkill_0163_Activated(
                   Battle.Skill_NA_0163.Union skill)
        {
            int result = 1000;
            CardInfo card162 =
                  this.m_AIPlayer.CharacterCard.Find(
                        (CardInfo x) => {
                            return x.SysID == "162";
                        }
                     );
            if (card162 != null && card162.IsState(CardInfo.STATE.REST) == false)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Checks the same three conditions as the 0161 union rule, in a different order.
        /// </summary>
        protected int IsExecuteUnionSkill_0165_Activated(
                   Battle.Skill_NA_0165.Union skill)
        {
            int result = 1000;
            if (this.m_TargetPlayer.HeroCard.IsEvert() == true &&
                this.m_TargetPlayer.GetCharacterCardCount() <= 0)
            {
                return 0;
            }
            if (this.m_AIPlayer.HandCard.Count < 8)
            {
                return 0;
            }
            if (this.m_AIPlayer.EnergyCard.Count < 3)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Lets the skill write its own choice into the log through AIPlayLog and reports true
        /// whatever it wrote. The handlers for 0152 through 0165 below follow the same pattern.
        /// </summary>
        protected bool JudgeUseSkillLog_0136_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0136.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0152_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0152.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0153_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0153.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0154_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0154.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0155_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0155.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0157_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0157.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0157_Activated2(
                   PlayLogInfo log, Battle.Skill_NA_0157.Activated_2 skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0158_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0158.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0160_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0160.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0161_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0161.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        protected bool JudgeUseSkillLog_0165_Activated(
                   PlayLogInfo log, Battle.Skill_NA_0165.Activated skill)
        {
            skill.AIPlayLog(log, this.m_AIPlayer, this.m_TargetPlayer);
            return true;
        }
        /// <summary>
        /// Builds a new list and leaves card_list unchanged. Hand cards pass when IsOKPayCost
        /// accepts them, and energy cards pass when IsSelectableEnergy does. Cards in any other
        /// position are excluded, and the phase argument is not read.
        /// </summary>
        protected override List<CardInfo> GetCardListByUseableCard(List<CardInfo> card_list, ThinkingRoutineJudgeBased.THINKING_PHASE phase = ThinkingRoutineJudgeBased.THINKING_PHASE.NONE)
        {
            List<CardInfo> cardList =
                  new List<CardInfo>();
            foreach (CardInfo info in card_list)
            {
                bool flag = false;
                switch (info.Position)
                {
                    case CardInfo.POSITION.HAND:
                        flag = this.m_AIPlayer.IsOKPayCost(info);
                        break;
                    case CardInfo.POSITION.ENERGY:
                        flag = info.IsSelectableEnergy();
                        break;
                    default:
                        break;
                }
                if (flag == true)
                {
                    cardList.Add(info);
                }
            }
            return cardList;
        }
        protected bool PayUnionCost(
                   PlayLogInfo log, DefaultUnion union_skill)
        {
            // Asks the player which energy cards would pay the union's CostList, passing true as
            // the third argument.
            List<int> payCostCardList =
                  this.m_AIPlayer.GetPayCostCardList(
                        this.m_AIPlayer.EnergyCard, union_skill.CostList, true);
            // Clears any flags left from earlier steps so that only the chosen energy cards are
            // flagged.
            log.ClearFlag();
            foreach (int index in payCostCardList)
            {
                log.SetFlag(index, true);
            }
            // Succeeds when at least one energy card was chosen or the union costs nothing. A cost
            // of 2 with no payable cards returns false.
            return payCostCardList.Count > 0 || union_skill.CostList.TotalCost == 0;
        }
        /// <summary>
        /// Opens the tutorial dialog at one point in the prepare phase and reports whether it
        /// opened.
        /// </summary>
        public override bool SetUpCommonTutorialDialog(
                   StateInfo.PHASE phase, int phase_state)
        {
            ThinkingRoutineTutorial_Additional_Mission2.PREPARE_STEP
            step =
                  (ThinkingRoutineTutorial_Additional_Mission2.PREPARE_STEP)
                  ThinkingRoutineTutorial_Additional_Mission2.s_MainStep;
            // Fires only in step TUTORIAL_1, during the PREPARE phase, at phase state 5. Because
            // the step moves to END before the dialog opens, later calls return false until Init
            // resets it.
            if (step == ThinkingRoutineTutorial_Additional_Mission2.PREPARE_STEP.TUTORIAL_1 &&
                phase == StateInfo.PHASE.PREPARE && phase_state == 5)
            {
                ThinkingRoutineTutorial_Additional_Mission2.s_MainStep++;
                // Returns the result of the dialog's Open call, passing the tutorial stage from
                // Setting.Instance together with the arguments 1 and true.
                return Field.Instance.m_TutorialDialog.Open(
                             Setting.Instance.m_TutorialStage, 1, true);
            }
            return false;
        }
    }
}
