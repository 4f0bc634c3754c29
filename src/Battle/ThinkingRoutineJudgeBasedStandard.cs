/*
 * Picks the moves of an AI card player against its opponent: each Judge override inspects
 * m_AIPlayer and m_TargetPlayer, chooses at most one card or skill, writes it into the PlayLogInfo
 * and returns true, or returns false to pass. Most judges gather candidates, drop those whose
 * GetCardScoreFor… value is zero or less, sort, take the first, then fill LogType and Param and
 * mark energy through a Pay… method, resetting the log when payment fails. ThinkingInit refreshes
 * the stage and life-balance fields first. Combat judges compare card Power plus committed combo
 * power, and use IsFinalAttack, IsDeadlyAttack and GetAssumedComboPower to foresee replies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Adds threshold-driven heuristics to the judge-based routine. The ThinkingParam_ borders and
    /// ThinkingLevel_ fields are protected and not readonly, so code lower in the hierarchy can
    /// change them before judging.
    /// </summary>
    public class ThinkingRoutineJudgeBasedStandard : ThinkingRoutineJudgeBased
    {
        /// <summary>
        /// Game phase derived in UpdateThinkingParameter. The declaration order EARLY_STAGE &lt;
        /// MIDDLE_STAGE &lt; FINAL_STAGE is relied on by a less-than comparison there, so
        /// reordering the members changes that logic. NONE (-1) is the value before the first
        /// update.
        /// </summary>
        public enum BATTLE_SITUATION
        {
            EARLY_STAGE,
            MIDDLE_STAGE,
            FINAL_STAGE,
            NONE = -1
        }

        // コスト1あたりのスコア(パワー換算)
        protected const int COST_SCORE = 1000;

        /// <summary>
        /// Life-card balance of the AI against its opponent, set from the difference in their life
        /// counts in UpdateThinkingParameter; NONE until the first update.
        /// </summary>
        public enum LIFE_SITUATION
        {
            VERY_SUPERIORITY,
            SUPERIORITY,
            EQUILIBRIUM,
            INFERIORITY,
            VERY_INFERIORITY,
            NONE = -1
        }

        /// <summary>
        /// In JudgeCharge, ThinkingLevel_Charge decides how much energy is enough: LEVEL1 never
        /// charges, LEVEL2, LEVEL3 and LEVEL4 charge while the energy count is below the low, high
        /// and max borders, and LEVEL5 always charges.
        /// </summary>
        public enum THINKING_LEVEL
        {
            LEVEL1,
            LEVEL2,
            LEVEL3,
            LEVEL4,
            LEVEL5,
            MIN = LEVEL1,
            MAX = LEVEL5,
            NONE = -1
        }

        /// <summary>
        /// Both are recomputed by UpdateThinkingParameter at every ThinkingInit, so they describe
        /// the board at the start of the current thinking phase.
        /// </summary>
        protected LIFE_SITUATION       LifeSituation       = LIFE_SITUATION.NONE;
        protected BATTLE_SITUATION     BattleSituation     = BATTLE_SITUATION.NONE;

        /// <summary>
        /// All four levels start at LEVEL3. For charging, that means adding energy until the AI
        /// holds ThinkingParam_EnergyHighBorder (8) energy cards.
        /// </summary>
        protected THINKING_LEVEL        ThinkingLevel_Attack    = THINKING_LEVEL.LEVEL3;
        protected THINKING_LEVEL        ThinkingLevel_Defence   = THINKING_LEVEL.LEVEL3;
        protected THINKING_LEVEL        ThinkingLevel_Bullet    = THINKING_LEVEL.LEVEL3;
        protected THINKING_LEVEL        ThinkingLevel_Charge    = THINKING_LEVEL.LEVEL3;

        /// <summary>
        /// The mulligan keeps the number of cost-0-to-1 hand cards between these two values. Below
        /// 5 it swaps out pricier cards, and above 6 it swaps out cheap ones.
        /// </summary>
        protected int ThinkingParam_MulliganLowCostBorderMin = 5;
        protected int ThinkingParam_MulliganLowCostBorderMax = 6;
        /// <summary>
        /// JudgeCharge compares the energy-card count against these borders, chosen by
        /// ThinkingLevel_Charge. The no-charge hand border stops charging when the hand holds that
        /// many cards or fewer, so with 1 the last hand card is never charged.
        /// </summary>
        protected int ThinkingParam_EnergyLowBorder = 4;
        protected int ThinkingParam_EnergyHighBorder = 8;
        protected int ThinkingParam_EnergyMaxBorder = 12;
        protected int ThinkingParam_EnergyNoChargeHandCardBorder = 1;
        /// <summary>
        /// JudgeBullet needs both bullet borders met, hand and character counts, before it spends a
        /// card when no combo is committed yet. JudgeDefense checks its hand and character borders
        /// with OR, and the life border marks when a targeted leader makes defending worthwhile.
        /// </summary>
        protected int ThinkingParam_BulletHandCardBorder = 4;
        protected int ThinkingParam_BulletCharacterCardBorder = 4;
        protected int ThinkingParam_DefenseHandCardBorder = 4;
        protected int ThinkingParam_DefenseCharacterCardBorder = 3;
        protected int ThinkingParam_DefenseLifeBorder = 3;

        // =============================================================================/
        #region ThinkingParamRoutine

        protected override void Init()
        {
            base.Init();
        }

        protected override void ThinkingInit(ThinkingRoutineJudgeBased.THINKING_PHASE thinking_phase)
        {
            // The base initialisation runs first and the situation fields are refreshed
            // afterwards, so every judge called after ThinkingInit sees the stage and life balance
            // of the current board.
            base.ThinkingInit(thinking_phase);

            UpdateThinkingParameter();
        }

        protected virtual void UpdateThinkingParameter()
        {
            // Both values take the lower count of the two players, so the game counts as late when
            // either deck or either life pile runs low.
            int self_deck_num   = Mathf.Min(m_AIPlayer.Deck.GetRestNum(), m_TargetPlayer.Deck.GetRestNum());
            int risk_life_num   = Mathf.Min(m_AIPlayer.LifeCard.Count, m_TargetPlayer.LifeCard.Count);

            // Stage from the remaining deck: 12 or fewer is final, 13 to 24 is middle and more is
            // early. Example: decks of 30 and 20 give 20, which is middle.
            if ( self_deck_num <= 12 )
            {
                BattleSituation = BATTLE_SITUATION.FINAL_STAGE;
            }
            else if ( self_deck_num <= 24 )
            {
                BattleSituation = BATTLE_SITUATION.MIDDLE_STAGE;
            }
            else
            {
                BattleSituation = BATTLE_SITUATION.EARLY_STAGE;
            }

            // The life counts then override this. A count of 2 or fewer forces the final stage. A
            // count of 3 or 4 raises early to middle but keeps a final stage from the deck check.
            // Example: decks 30/30 give early, but lives of 5 and 4 give 4, so the stage becomes
            // middle.
            if ( risk_life_num <= 2 )
            {
                BattleSituation = BATTLE_SITUATION.FINAL_STAGE;
            }
            else if ( risk_life_num <= 4 )
            {
                // Relies on the enum order EARLY_STAGE < MIDDLE_STAGE < FINAL_STAGE, so this step
                // can only raise the stage, never lower it.
                BattleSituation = ((BattleSituation < BATTLE_SITUATION.MIDDLE_STAGE) ? BATTLE_SITUATION.MIDDLE_STAGE : BattleSituation);
            }

            // A positive difference means the AI has more life cards. Bands: -4 or less is very
            // inferior, -3 and -2 inferior, 4 or more very superior, 2 and 3 superior, and -1 to 1
            // equilibrium. Example: 3 life against 6 gives -3, which is inferiority.
            int life_diff_num = m_AIPlayer.LifeCard.Count - m_TargetPlayer.LifeCard.Count;

            if ( life_diff_num <= -4 )
            {
                LifeSituation = LIFE_SITUATION.VERY_INFERIORITY;
            }
            else if ( life_diff_num <= -2 )
            {
                LifeSituation = LIFE_SITUATION.INFERIORITY;
            }
            else if (life_diff_num >= 4)
            {
                LifeSituation = LIFE_SITUATION.VERY_SUPERIORITY;
            }
            else if ( life_diff_num >= 2 )
            {
                LifeSituation = LIFE_SITUATION.SUPERIORITY;
            }
            else
            {
                LifeSituation = LIFE_SITUATION.EQUILIBRIUM;
            }
        }

        #endregion
        // =============================================================================/
        #region JudgeRoutine

        protected override bool JudgeMulligan( PlayLogInfo log )
        {
            // Decides which starting hand cards to return and marks each one in the log flags by
            // its hand position. It returns false when the number of cost-0-to-1 cards is already
            // within the borders (5 to 6 by default).
            int min_cost = ThinkingParam_MulliganLowCostBorderMin;
            int max_cost = ThinkingParam_MulliganLowCostBorderMax;

            // GetCardListByCost treats -1 as no bound and both ends as inclusive, so these lists
            // hold cost 4 and up, cost 2 to 3, and cost 0 to 1. Only the last list is counted
            // against the borders.
            List<CardInfo> low_cost_card  = GetCardListByCost( m_AIPlayer.HandCard, 4, -1 );
            List<CardInfo> mid_cost_card0 = GetCardListByCost( m_AIPlayer.HandCard, 2, 3 );
            List<CardInfo> mid_cost_card1 = GetCardListByCost( m_AIPlayer.HandCard, 0, 1 );

            List<CardInfo> mulliganTarget = new List<CardInfo>();
            List<CardInfo> importance     = new List<CardInfo>();

            // With too few cheap cards, as many cards of cost 2 or more are returned as are
            // missing. Example: 3 cheap cards against the default minimum 5 gives a target of 2.
            // If there are fewer candidates than the target, all of them are marked.
            if ( mid_cost_card1.Count < min_cost )
            {
                int target_border = (min_cost - mid_cost_card1.Count);

                importance.AddRange( low_cost_card );
                importance.AddRange( mid_cost_card0 );
                // The list is sorted twice, and the order that counts is the one from the second
                // sort: highest FreeCost first, so the most expensive cards are returned first.
                importance.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return GetCardScoreForMulligan( x ).CompareTo( GetCardScoreForMulligan( y ) );
                    });

                importance.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return -x.CostColor.FreeCost.CompareTo( y.CostColor.FreeCost );
                    });

                // Cards are taken from the front until the target count is reached. Because the
                // check comes after Add, at least one card is taken whenever a candidate exists,
                // and target_border is at least 1 on this path.
                foreach ( CardInfo info in importance )
                {
                    mulliganTarget.Add( info );
                    if ( mulliganTarget.Count >= target_border )
                    {
                        break;
                    }
                }
            }
            else if ( mid_cost_card1.Count > max_cost )
            {
                // With too many cheap cards, the surplus is returned, lowest FreeCost first (the
                // second sort is ascending). Example: 8 cheap cards against the maximum 6 returns
                // the two with the lowest FreeCost.
                int target_border = (mid_cost_card1.Count - max_cost);

                importance.AddRange( mid_cost_card1 );
                importance.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return  GetCardScoreForMulligan( x ).CompareTo( GetCardScoreForMulligan( y ) );
                    });

                importance.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return x.CostColor.FreeCost.CompareTo( y.CostColor.FreeCost );
                    });

                foreach ( CardInfo info in importance )
                {
                    mulliganTarget.Add( info );
                    if ( mulliganTarget.Count >= target_border )
                    {
                        break;
                    }
                }
            }

            // PosIndex is used as the flag index, so the flags address hand positions. LogType is
            // set only when at least one card is returned.
            if ( mulliganTarget.Count > 0 )
            {
                log.LogType = PlayLogInfo.TYPE.MULLIGAN;
                foreach ( CardInfo info in mulliganTarget )
                {
                    log.SetFlag( info.PosIndex, true );
                }
                return true;
            }
            return false;
        }

        protected override bool JudgeCharge( PlayLogInfo log )
        {
            // Chooses one hand card to place as energy, or returns false. enable_num counts all
            // energy cards, not only the selectable ones, and it is this count that the level
            // borders are compared against.
            int enable_num      = m_AIPlayer.EnergyCard.Count;
            int low_border      = ThinkingParam_EnergyLowBorder;
            int high_border     = ThinkingParam_EnergyHighBorder;
            int max_border      = ThinkingParam_EnergyMaxBorder;
            int charge_border   = ThinkingParam_EnergyNoChargeHandCardBorder;
            bool is_charge      = false;
            CardInfo chargeTarget = null;

            // With the default border of 1, nothing is charged from a hand of one card or none.
            if ( m_AIPlayer.HandCard.Count <= charge_border )
            {
                return false;
            }

            // Example with the default LEVEL3: 7 energy cards is below the high border of 8, so a
            // charge is attempted; at 8 it is not. A level outside LEVEL1..LEVEL5 leaves is_charge
            // false.
            switch ( ThinkingLevel_Charge )
            {
                case THINKING_LEVEL.LEVEL1:
                    is_charge = false;
                    break;
                case THINKING_LEVEL.LEVEL2:
                    if ( enable_num < low_border )
                    {
                        is_charge = true;
                    }
                    else
                    {
                        is_charge = false;
                    }
                    break;
                case THINKING_LEVEL.LEVEL3:
                    if ( enable_num < high_border )
                    {
                        is_charge = true;
                    }
                    else
                    {
                        is_charge = false;
                    }
                    break;
                case THINKING_LEVEL.LEVEL4:
                    if ( enable_num < max_border )
                    {
                        is_charge = true;
                    }
                    else
                    {
                        is_charge = false;
                    }
                    break;
                case THINKING_LEVEL.LEVEL5:
                    is_charge = true;
                    break;
            }

            if ( is_charge == true )
            {
                // Hand cards are bucketed by cost: 3 and up, exactly 2, and 0 to 1. Duplicates are
                // looked for only among the cost-3-and-up cards, and that list is built before the
                // score filter runs.
                List<CardInfo> highCostCard = GetCardListByCost( m_AIPlayer.HandCard, 3, -1 );
                List<CardInfo> middleCostCard = GetCardListByCost( m_AIPlayer.HandCard, 2, 2 );
                List<CardInfo> lowCostCard = GetCardListByCost( m_AIPlayer.HandCard, 0, 1 );

                List<CardInfo> duplicatedCard = GetCardListByDuplicatedCard( highCostCard );
                List<CardInfo> ordered        = new List<CardInfo>();

                // Cards whose charge score is zero or less are dropped. GetCardScoreForCharge
                // reaches zero or below when a card's FreeCost exceeds the energy count by 10 or
                // more.
                highCostCard.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForCharge( info ) <= 0; } );
                middleCostCard.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForCharge( info ) <= 0; } );
                lowCostCard.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForCharge( info ) <= 0; } );
                duplicatedCard.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForCharge( info ) <= 0; } );

                // チャージしても良好な手札かどうか？
                if ( duplicatedCard.Count > 0 )
                {
                    // Preference order is a duplicated high-cost card, then a cost-2 card, then a
                    // cost-0-to-1 card. If all the filtered buckets are empty, the whole hand is
                    // used without the score filter, so a card is always chosen once charging is
                    // decided and the hand is over the border.
                    ordered.AddRange( duplicatedCard );
                }
                else if ( middleCostCard.Count > 0 )
                {
                    ordered.AddRange( middleCostCard );
                }
                else if ( lowCostCard.Count > 0 )
                {
                    ordered.AddRange( lowCostCard );
                }
                else
                {
                    ordered.AddRange( m_AIPlayer.HandCard );
                }

                // The sort is ascending and the first card wins, so the card with the lowest
                // charge score is the one put into energy.
                ordered.Sort( //チャージ向き順にソーティング
                    delegate( CardInfo x, CardInfo y ){
                        return GetCardScoreForCharge( x ).CompareTo( GetCardScoreForCharge( y ) ); // 昇順
                });

                foreach ( CardInfo info in ordered )
                {
                    chargeTarget = info;
                    break;
                }
            }

            if ( chargeTarget != null )
            {
                // The chosen card is identified by a flag at its PosIndex.
                log.LogType = PlayLogInfo.TYPE.CHARGE;
                log.SetFlag( chargeTarget.PosIndex, true );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plays the highest-scoring affordable non-extra card from hand, but only while the
        /// character area has room.
        /// </summary>
        protected override bool JudgeHandCard( PlayLogInfo log, SkillFlow skill_flow )
        {
            CardInfo TargetCardInfo = null;

            // Defines.CHARA_PLACE_MAX caps the character area; at or above it, no card is played.
            if ( m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX )
            {
                return false;
            }

            // A hand card passes when its FreeCost does not exceed the selectable energy count,
            // and an energy-zone card passes through IsSelectableEnergy. Extra cards and cards
            // with non-positive scores are then removed, and the rest are sorted highest score
            // first.
            List<CardInfo> CardList = GetCardListByUseableCard( m_AIPlayer.HandCard );

            CardList.RemoveAll( delegate( CardInfo info ){ return info.IsExtraCard(); } );
            CardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForMain( info ) <= 0; } );
            CardList.Sort( delegate( CardInfo x, CardInfo y ){ return -GetCardScoreForMain( x ).CompareTo( GetCardScoreForMain( y ) ); } );

            foreach ( CardInfo info in CardList )
            {
                TargetCardInfo = info;
                break;
            }

            if ( TargetCardInfo != null )
            {
                // Param[0] and Param[1] locate the card by zone and index. The card is marked
                // SELECT before the payment is worked out.
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                TargetCardInfo.SetState( CardInfo.STATE.SELECT, true );

                // PayCardCost writes the energy cards to use as flags. When it finds no payment
                // for a card that costs something, the log is reset to NONE with its params and
                // flags cleared, and the judge passes.
                if ( PayCardCost( log, TargetCardInfo ) == false )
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
        /// Plays an extra card from hand that carries the FIELD state, but only while none of the
        /// AI's characters already has FIELD.
        /// </summary>
        protected override bool JudgeUseSkillActivatedExtraMain( PlayLogInfo log, SkillFlow skill_flow )
        {
            CardInfo TargetCardInfo = null;

            if ( m_AIPlayer.CharacterCard.Count >= Defines.CHARA_PLACE_MAX )
            {
                return false;
            }

            //フィールドカードが存在していたら取り除く
            if ( m_AIPlayer.CharacterCard.Find( delegate( CardInfo x ){ return x.IsState( CardInfo.STATE.FIELD ); } ) != null )
            {
                return false;
            }

            // Candidates are affordable hand cards that are extra cards and carry FIELD. The first
            // one in hand order is taken, without scoring.
            List<CardInfo> CardList = GetCardListByUseableCard( m_AIPlayer.HandCard );
            CardList.RemoveAll( delegate( CardInfo info ){ return info.IsExtraCard() == false; } );
            CardList.RemoveAll( delegate( CardInfo info ){ return info.IsState( CardInfo.STATE.FIELD ) == false; } );

            foreach ( CardInfo info in CardList )
            {
                TargetCardInfo = info;
                break;
            }

            if ( TargetCardInfo != null )
            {
                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                TargetCardInfo.SetState( CardInfo.STATE.SELECT, true );

                if ( PayCardCost( log, TargetCardInfo ) == false )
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

        protected override bool JudgeBattle( PlayLogInfo log, SkillFlow skill_flow )
        {
            // No attack is declared on turn 1.
            if ( m_StateInfo.Turn == 1 )
            {
                return false;
            }

            //予測をし攻撃トリガーのストライク
            bool isBattle = false;
            // Attackers are the AI's characters plus its hero, and targets are the opponent's
            // characters plus its hero. GetCardListByAttackable keeps the attackers that can hit
            // at least one target.
            CardInfo selectAttacker = null;
            CardInfo selectTarget   = null;

            // 誰が攻撃するべきか振り分ける
            List<CardInfo> attacker_list = new List<CardInfo>();
            attacker_list.AddRange( m_AIPlayer.CharacterCard );
            attacker_list.Add( m_AIPlayer.HeroCard );

            List<CardInfo> target_list = new List<CardInfo>();
            target_list.AddRange( m_TargetPlayer.CharacterCard );
            target_list.Add( m_TargetPlayer.HeroCard );

            List<CardInfo> AttackCardList = GetCardListByAttackable( attacker_list );
            // If any attacker would finish the opponent's leader, as judged by IsFinalAttack, that
            // attack takes priority over every other choice.
            bool is_final_attack = (AttackCardList.Find( delegate( CardInfo info ){ return IsFinalAttack( info, m_TargetPlayer.HeroCard ); } ) != null);

            if ( is_final_attack == true )
            {
                CardInfo target_card_info = m_TargetPlayer.HeroCard;

                // Only the finishing attackers are kept, highest attack score first. The first one
                // that may legally target the hero is used.
                AttackCardList.RemoveAll( delegate( CardInfo info ){ return IsFinalAttack( info, target_card_info ) == false; } );
                AttackCardList.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return -GetCardScoreForAttack( x ).CompareTo( GetCardScoreForAttack( y ) );
                    });

                foreach ( CardInfo attackCard in AttackCardList )
                {
                    if ( target_card_info.IsAbleAttackTarget( m_AIPlayer, m_TargetPlayer, attackCard ) == true )
                    {
                        selectAttacker  = attackCard;
                        selectTarget    = target_card_info;
                        isBattle        = true;
                        break;
                    }
                }
            }
            else
            {
                // In the normal case, only attackers with a positive attack score are kept,
                // weakest first because the sort is ascending, so lower-valued cards attack before
                // stronger ones.
                AttackCardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForAttack( info ) <= 0; } );
                AttackCardList.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return GetCardScoreForAttack( x ).CompareTo( GetCardScoreForAttack( y ) );
                    });

                //選択した方が勝てるところからチェック
                foreach ( CardInfo attackCard in AttackCardList )
                {
                    // 対象になる可能性があるカードのリスト
                    List<CardInfo> TargetCardList = GetCardListByTargetable( target_list, attackCard );
                    // Targets are sorted most valuable first by GetCardScoreForTarget. Any target
                    // with more power than the attacker is then dropped, but equal power stays in.
                    // Example: a 5000 attacker may pick a 5000 target but not a 5001 one.
                    TargetCardList.Sort(
                        delegate( CardInfo x, CardInfo y ){
                            return -GetCardScoreForTarget( x ).CompareTo( GetCardScoreForTarget( y ) );
                        });
                    // 選択攻撃者よりパワーが劣っているものだけ
                    TargetCardList.RemoveAll( delegate( CardInfo target ){ return target.Power > attackCard.Power; } );

                    // An attacker that owns a blocker skill gets an empty target list, so it is
                    // skipped in this branch.
                    if ( attackCard.IsOwnBlockerSkill() == true )
                    {
                        // ブロッカーチェック
                        TargetCardList.Clear();
                    }
                    else if ( attackCard.IsOwnLifeStrikeSkill() == true )
                    {
                        // ライフストライクチェック
                        if ( TargetCardList.Find( delegate( CardInfo target ){ return target.Cost >= 3; } ) != null )
                        {
                            // A life-strike attacker prefers targets of cost 3 or more, and
                            // leaders are kept alongside them. If no such target exists, it keeps
                            // only the leader when the leader is in the list.
                            TargetCardList.RemoveAll( delegate( CardInfo target ){ return (target.Cost < 3 && target.IsLeaderCard() == false); } );
                        }
                        else if ( TargetCardList.Find( delegate( CardInfo target ){ return target.IsLeaderCard() == true; } ) != null )
                        {
                            TargetCardList.RemoveAll( delegate( CardInfo target ){ return target.IsLeaderCard() == false; } );
                        }
                    }
                    else
                    {
                        // 特に無し
                    }

                    // すべてのカードを見てチェック
                    foreach ( CardInfo target in TargetCardList )
                    {
                        // The first target that passes IsAbleAttackTarget ends both loops.
                        if ( target.IsAbleAttackTarget( m_AIPlayer, m_TargetPlayer, attackCard ) == true )
                        {
                            selectAttacker  = attackCard;
                            selectTarget    = target;
                            isBattle        = true;
                            break;
                        }
                    }

                    if ( isBattle == true )
                    {
                        break;
                    }
                }
            }

            // The pair is checked once more before the log is filled. Param[0..1] locate the
            // attacker and Param[2..3] the target.
            if ( ( selectAttacker != null ) && ( selectTarget != null ) )
            {
                if ( selectTarget.IsAbleAttackTarget( m_AIPlayer, m_TargetPlayer, selectAttacker ) == true )
                {
                    log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;
                    log.Param[0] = (int)selectAttacker.Position;
                    log.Param[1] = selectAttacker.PosIndex;
                    log.Param[2] = (int)selectTarget.Position;
                    log.Param[3] = selectTarget.PosIndex;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether the AI, as the attacker, sends a card in as a bullet to raise its
        /// attack. The AI player's AttackCard and TargetCard describe the current attack.
        /// </summary>
        protected override bool JudgeBullet( PlayLogInfo log, SkillFlow skill_flow )
        {
            int handBorder      = ThinkingParam_BulletHandCardBorder;
            int charaBorder     = ThinkingParam_BulletCharacterCardBorder;
            CardInfo targetCard = null;

            CardInfo attack_card = m_AIPlayer.AttackCard;
            CardInfo target_card = m_AIPlayer.TargetCard;

            // self_attack is the attacker's power plus the combo power the AI has already
            // committed. risk_attack is the target's power plus the opponent's committed combo.
            int self_combo = GetComboPower( m_AIPlayer.BulletCard );
            int risk_combo = GetComboPower( m_TargetPlayer.BulletCard );

            int self_attack = attack_card.Power + self_combo;
            int risk_attack = target_card.Power + risk_combo;

            // On a final attack the opponent's possible reply is added, so risk_attack also
            // includes GetAssumedComboPower for the opponent. Example: a 6000 target with 1000
            // committed and 2500 assumed gives 9500.
            int risk_assumed    = GetAssumedComboPower( m_TargetPlayer, attack_card, target_card ) + risk_attack;
            bool is_final_attack = IsFinalAttack( attack_card, target_card );
            if( is_final_attack == true )
            {
                risk_attack = risk_assumed;
            }

            // If the attack already matches or beats the defense, nothing more is spent; a tie
            // counts as a win for the attacker.
            if ( self_attack >= risk_attack )
            {
                // 攻撃が防げない状況取得
                return false;
            }
            // 攻撃を防がなければ行けない状況受け取り

            // コンボを所持していない場合
            bool isGoDefenseQualifications = false;
            // With no combo committed, the AI spends a card only when it has at least 4 hand cards
            // and at least 4 characters by default, or when this is a final attack. With a combo
            // already committed, it always looks for a card.
            if ( self_combo == 0 )
            {
                if ( m_AIPlayer.HandCard.Count >= handBorder
                  && m_AIPlayer.CharacterCard.Count >= charaBorder )
                {
                    isGoDefenseQualifications = true; // 手札を消費しても良い状況
                }
                if ( is_final_attack == true )
                {
                    isGoDefenseQualifications = true; // ファイナルアタック後のためブロックする
                }
            }

            //バウンス、センタリングを所持していたら無条件で選考対象
            if ( isGoDefenseQualifications == true
              || self_combo > 0 )
            {
                // Candidates come from the hand and the characters and must pass IsPossibleBullet
                // for this attack. The score filter is skipped on a final attack, so no usable
                // card is held back.
                List<CardInfo> ordered = new List<CardInfo>();
                ordered.AddRange( m_AIPlayer.HandCard );
                ordered.AddRange( m_AIPlayer.CharacterCard );
                ordered.RemoveAll( delegate( CardInfo info ){ return info.IsPossibleBullet( m_AIPlayer, attack_card, target_card ) == false; } );

                if ( is_final_attack == false )
                {
                    ordered.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForBullet( info ) <= 0; } );
                }
                ordered.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return GetCardScoreForBullet( x ).CompareTo( GetCardScoreForBullet( y ) );
                    });

                // The AI gives up when even the combined combo power of all candidates cannot
                // reach the defense. Example: self 5000, candidates totalling 2000 and risk 8000
                // give 7000 < 8000, so it returns false. With risk 7000 it carries on, because a
                // tie goes to the attacker.
                if ( risk_attack > (self_attack + GetComboPower( ordered )) )
                {
                    return false; // チェック後、有効なコモンスキルを保持していても防げない事が確定した
                }

                // The lowest-scoring usable candidate is taken, because the sort is ascending. The
                // IsPossibleBullet check here repeats the earlier filter.
                foreach ( CardInfo info in ordered )
                {
                    //バルネラビリティを所持しているか
                    if ( info.IsPossibleBullet( m_AIPlayer, attack_card, target_card ) == false )
                    {
                        continue;
                    }
                    targetCard = info;
                    break;
                }
            }

            if ( targetCard != null )
            {
                log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
                log.Param[0] = (int)targetCard.Position;
                log.Param[1] = targetCard.PosIndex;
                // PayComboCost marks the energy used for the card's combo cost. If payment fails,
                // the log is reset and the judge passes.
                if ( PayComboCost( log, targetCard ) == false )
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
        /// Mirrors JudgeBullet for when the opponent attacks. attack_card is the opponent's
        /// attacker and target_card is the AI card under attack, and both are read from the
        /// opponent's player.
        /// </summary>
        protected override bool JudgeDefense( PlayLogInfo log, SkillFlow skill_flow )
        {
            int handBorder      = ThinkingParam_DefenseHandCardBorder;
            int charaBorder     = ThinkingParam_DefenseCharacterCardBorder;
            int lifeBorder      = ThinkingParam_DefenseLifeBorder;
            CardInfo targetCard = null;

            CardInfo attack_card = m_TargetPlayer.AttackCard;
            CardInfo target_card = m_TargetPlayer.TargetCard;

            int risk_combo = GetComboPower( m_TargetPlayer.BulletCard );
            int self_combo = GetComboPower( m_AIPlayer.BulletCard );

            // risk_attack is the attack power with the opponent's committed combos, and
            // self_attack is the defender's power with the AI's. self_assumed also adds what the
            // AI could still pay for from hand and characters.
            int risk_attack = attack_card.Power + GetComboPower( m_TargetPlayer.BulletCard );
            int self_attack = target_card.Power + GetComboPower( m_AIPlayer.BulletCard );

            int self_assumed = GetAssumedComboPower( m_AIPlayer, attack_card, target_card ) + self_attack;
            bool is_deadly_attack = IsDeadlyAttack( attack_card, target_card );

            // This comparison is strictly greater, so a tie counts as the defense failing, which
            // matches the attacker's tie rule in JudgeBullet.
            if ( self_attack > risk_attack )
            {
                return false; // 攻撃が防げている状況
            }

            // 攻撃を防がなければ行けない状況受け取り

            // コンボを所持していない場合
            bool isGoDefenseQualifications = false;
            // With no combo committed, any of these makes defending worthwhile: at least 4 hand
            // cards or at least 3 characters by default; a battle card targeted while the AI has 3
            // or fewer characters; the leader targeted with 3 or fewer life cards; or a deadly
            // attack.
            if ( self_combo == 0 )
            {
                if ( m_AIPlayer.HandCard.Count >= handBorder
                  || m_AIPlayer.CharacterCard.Count >= charaBorder )
                {
                    isGoDefenseQualifications = true; // 手札を消費しても良い状況
                }
                if ( m_AIPlayer.CharacterCard.Count <= charaBorder )
                {
                    if ( target_card.IsBattleCard() == true )
                    {
                        // キャラカードが不足している状態なため
                        isGoDefenseQualifications = true;
                    }
                }
                if ( m_AIPlayer.LifeCard.Count <= lifeBorder )
                {
                    if ( target_card.IsLeaderCard() == true )
                    {
                        // ライフカードが不足している状態なため
                        isGoDefenseQualifications = true;
                    }
                }
                if ( is_deadly_attack )
                {
                    // 死に至る攻撃のため
                    isGoDefenseQualifications = true;
                }
                // This overrides all of the conditions above. If the attack would win even against
                // every combo the AI could afford, nothing is spent. Example: an attack of 9000
                // against a defender of 5000 plus 3000 assumed gives 8000, so no defense.
                if ( risk_attack >= self_assumed )
                {
                    isGoDefenseQualifications = false; // 防御行動しても意味がない攻撃のため
                }
            }

            //バウンス、センタリングを所持していたら無条件で選考対象
            if ( isGoDefenseQualifications == true
              || self_combo > 0 )
            {
                // Candidates are built as in JudgeBullet. On a deadly attack the score filter is
                // skipped, so every usable card stays available.
                List<CardInfo> ordered = new List<CardInfo>();
                ordered.AddRange( m_AIPlayer.HandCard );
                ordered.AddRange( m_AIPlayer.CharacterCard );
                ordered.RemoveAll( delegate( CardInfo info ){ return info.IsPossibleBullet( m_AIPlayer, attack_card, target_card ) == false; } );

                if ( is_deadly_attack == false )
                {
                    ordered.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForDefense( info ) <= 0; } );
                }
                ordered.Sort(
                    delegate( CardInfo x, CardInfo y ){
                        return GetCardScoreForDefense( x ).CompareTo( GetCardScoreForDefense( y ) );
                    });

                // A tie also means failure here, because the defense must end strictly above the
                // attack. Example: attack 8000 against a 6000 defender with candidates totalling
                // 2000 gives 8000, so it returns false.
                if ( risk_attack >= self_attack + GetComboPower( ordered ) )
                {
                    return false; //チェック後、有効なコモンスキルを保持していても防げない事が確定した
                }

                // The candidate with the lowest defense score is chosen. The log then gets
                // DEFENSE_BULLET, and the combo cost is paid as in JudgeBullet.
                foreach ( CardInfo info in ordered )
                {
                    //バルネラビリティを所持しているか
                    if ( info.IsPossibleBullet( m_AIPlayer, attack_card, target_card ) == false )
                    {
                        continue;
                    }
                    targetCard = info;
                    break;
                }
            }

            if ( targetCard != null )
            {
                log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;
                log.Param[0] = (int)targetCard.Position;
                log.Param[1] = targetCard.PosIndex;
                if ( PayComboCost( log, targetCard ) == false )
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

        protected override bool JudgeUseSkillActivatedMain( PlayLogInfo log, SkillFlow skill_flow )
        {
            // Looks for a main-phase activated or extra skill on a hand card, a character or the
            // hero that skill_flow reports as executable now.
            List<CardInfo> check_list = new List<CardInfo>();
            check_list.AddRange( m_AIPlayer.HandCard );
            check_list.AddRange( m_AIPlayer.CharacterCard );
            check_list.Add( m_AIPlayer.HeroCard );
            List<CardInfo> CardList = GetCardListByExecutableSkillType( check_list, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.ACTIVATED_MAIN, SKILL_TYPE.EXTRA } );

            CardInfo TargetCardInfo = null;
            SkillBase TargetSkill   = null;

            if ( CardList.Count <= 0 )
            {
                return false;
            }
            // In this class an activation score is -1 without an executable skill, 0 on the leader
            // and 1000 otherwise. The filter therefore keeps the non-leader cards with an
            // executable skill, and they all score the same.
            CardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForActivatedMainSkill( info, skill_flow ) <= 0; } );
            CardList.Sort( delegate( CardInfo x, CardInfo y ){ return -GetCardScoreForActivatedMainSkill( x, skill_flow ).CompareTo( GetCardScoreForActivatedMainSkill( y, skill_flow ) ); } );

            foreach ( CardInfo info in CardList )
            {
                SkillBase skill = skill_flow.IsExecuteActiveSkill( info.Card, m_AIPlayer );

                TargetCardInfo = info;
                TargetSkill = skill;
                // A skill that IsRunning is skipped and the next card is tried. If every candidate
                // is running, TargetSkill ends up null and the judge passes, even though
                // TargetCardInfo is set.
                if ( TargetSkill.IsRunning( m_AIPlayer, m_TargetPlayer ) == true )
                {
                    TargetSkill = null;
                    continue;
                }
                break;
            }
            if ( ( TargetCardInfo != null ) && ( TargetSkill != null ) )
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                // Param[2] carries the skill's Index, which selects which of the card's skills is
                // started.
                log.Param[2] = TargetSkill.Index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same pattern for battle-time activated skills while attacking, scored by
        /// GetCardScoreForActivatedBulletSkill. Unlike the main-phase version, it makes no
        /// IsRunning check.
        /// </summary>
        protected override bool JudgeUseSkillActivatedBullet( PlayLogInfo log, SkillFlow skill_flow )
        {
            List<CardInfo> check_list = new List<CardInfo>();
            check_list.AddRange( m_AIPlayer.HandCard );
            check_list.AddRange( m_AIPlayer.CharacterCard );
            check_list.Add( m_AIPlayer.HeroCard );
            List<CardInfo> CardList = GetCardListByExecutableSkillType( check_list, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.ACTIVATED_BATTLE } );

            CardInfo TargetCardInfo = null;
            SkillBase TargetSkill = null;

            if ( CardList.Count <= 0 )
            {
                return false;
            }
            CardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForActivatedBulletSkill( info, skill_flow ) <= 0; } );
            CardList.Sort( delegate( CardInfo x, CardInfo y ){ return -GetCardScoreForActivatedBulletSkill( x, skill_flow ).CompareTo( GetCardScoreForActivatedBulletSkill( y, skill_flow ) ); } );

            foreach ( CardInfo info in CardList )
            {
                SkillBase skill = skill_flow.IsExecuteActiveSkill( info.Card, m_AIPlayer );

                TargetCardInfo = info;
                TargetSkill = skill;
                break;
            }
            if ( ( TargetCardInfo != null ) && ( TargetSkill != null ) )
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                log.Param[2] = TargetSkill.Index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same pattern for battle-time skills while defending. The filter uses the
        /// battle-skill score and the sort uses the defense-skill score, and in this class both
        /// compute the same value.
        /// </summary>
        protected override bool JudgeUseSkillActivatedDefense( PlayLogInfo log, SkillFlow skill_flow )
        {
            List<CardInfo> check_list = new List<CardInfo>();
            check_list.AddRange( m_AIPlayer.HandCard );
            check_list.AddRange( m_AIPlayer.CharacterCard );
            check_list.Add( m_AIPlayer.HeroCard );
            List<CardInfo> CardList = GetCardListByExecutableSkillType( check_list, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.ACTIVATED_BATTLE } );

            CardInfo TargetCardInfo = null;
            SkillBase TargetSkill = null;

            if ( CardList.Count <= 0 )
            {
                return false;
            }
            CardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForActivatedBattleSkill( info, skill_flow ) <= 0; } );
            CardList.Sort( delegate( CardInfo x, CardInfo y ){ return -GetCardScoreForActivatedDefenseSkill( x, skill_flow ).CompareTo( GetCardScoreForActivatedDefenseSkill( y, skill_flow ) ); } );

            foreach ( CardInfo info in CardList )
            {
                SkillBase skill = skill_flow.IsExecuteActiveSkill( info.Card, m_AIPlayer );

                TargetCardInfo = info;
                TargetSkill = skill;
                break;
            }
            if ( ( TargetCardInfo != null ) && ( TargetSkill != null ) )
            {
                log.LogType = PlayLogInfo.TYPE.ACTIVATED_SKILL;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                log.Param[2] = TargetSkill.Index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Evolution is tried only for the hero card. Only LogType EVOLUTION is set, and no params
        /// are written.
        /// </summary>
        protected override bool JudgeUseSkillEvolution( PlayLogInfo log, SkillFlow skill_flow )
        {
            SkillBase TargetSkill = null;

            SkillBase evo_skill = skill_flow.IsExecuteEvolutionSkill( m_AIPlayer.HeroCard.Card, m_AIPlayer );
            if ( evo_skill != null )
            {
                TargetSkill = evo_skill;
            }

            if ( TargetSkill != null )
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the best-scoring hand card with an executable upgrade skill, then a character on
        /// the field whose name matches the upgrade's TargetName.
        /// </summary>
        protected override bool JudgeUseSkillUpgrade( PlayLogInfo log, SkillFlow skill_flow )
        {
            CardInfo TargetCardInfo = null;
            CardInfo TargetCharInfo = null;
            DefaultUpgrade TargetSkill = null;

            List<CardInfo> CardList = GetCardListByExecutableSkillType( m_AIPlayer.HandCard, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.UPGRADE } );
            CardList.RemoveAll( delegate( CardInfo info ){ return GetCardScoreForUpgrade( info, skill_flow ) <= 0; } );
            CardList.Sort( delegate( CardInfo x, CardInfo y ){ return -GetCardScoreForUpgrade( x, skill_flow ).CompareTo( GetCardScoreForUpgrade( y, skill_flow ) ); } );

            foreach ( CardInfo card in CardList )
            {
                SkillBase upgrade_skill = skill_flow.IsExecuteUpgradeSkill( card.Card, m_AIPlayer );

                TargetCardInfo = card;
                // A skill that is not a DefaultUpgrade becomes null here and the judge passes,
                // because TargetName and CostList are read from DefaultUpgrade.
                TargetSkill = upgrade_skill as DefaultUpgrade;
                break;
            }

            if ( ( TargetCardInfo != null )
              && ( TargetSkill != null ) )
            {
                // Among the matching characters, the one with the lowest GetCardScoreForUpgrade is
                // the one upgraded.
                List<CardInfo> CharList = GetCardListByCharName( m_AIPlayer.CharacterCard, TargetSkill.TargetName );
                CharList.Sort( delegate( CardInfo x, CardInfo y ){ return GetCardScoreForUpgrade( x, skill_flow ).CompareTo( GetCardScoreForUpgrade( y, skill_flow ) ); } );

                foreach ( CardInfo chara in CharList )
                {
                    TargetCharInfo = chara;
                    break;
                }
            }

            if ( ( TargetCardInfo != null )
              && ( TargetCharInfo != null )
              && ( TargetSkill != null ) )
            {
                // Param[0..1] locate the upgrade card and Param[2..3] the character.
                // PayUpgradeCost pays the skill's CostList, not the card's own cost.
                log.LogType = PlayLogInfo.TYPE.UPGRADE;
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                log.Param[2] = (int)TargetCharInfo.Position;
                log.Param[3] = TargetCharInfo.PosIndex;

                if ( PayUpgradeCost( log, TargetSkill ) == false )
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
        /// Decides whether to answer the opponent's attack with an attack-type counter skill from
        /// the hand, the characters or the hero.
        /// </summary>
        protected override bool JudgeUseSkillCounterAttack( PlayLogInfo log, SkillFlow skill_flow )
        {
            CardInfo attack_card = m_TargetPlayer.AttackCard;
            CardInfo target_card = m_TargetPlayer.TargetCard;

            int risk_combo = GetComboPower( m_TargetPlayer.BulletCard );
            int self_combo = GetComboPower( m_AIPlayer.BulletCard );

            int risk_attack = attack_card.Power + risk_combo;
            int self_attack = target_card.Power + self_combo;

            // 誰がカウンターを使うかを決める振り分け
            List<CardInfo> check_list = new List<CardInfo>();
            check_list.AddRange( m_AIPlayer.HandCard );
            check_list.AddRange( m_AIPlayer.CharacterCard );
            check_list.Add( m_AIPlayer.HeroCard );
            List<CardInfo> CardList = GetCardListByExecutableSkillType( check_list, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.COUNTER } );
            // Only cards whose counter skill is of COUNTER_TYPE.ATTACK stay as candidates.
            CardList.RemoveAll( delegate( CardInfo info ){ return info.IsOwnCounterSkill( DefaultCounterBase.COUNTER_TYPE.ATTACK ) == false; } );

            CardInfo TargetCardInfo = null;

            // カウンターを使わないでいいことが確定した
            if ( CardList.Count <= 0 )
            {
                return false;
            }

            // カウンターを使う状況を裁定する
            bool isGoCounter = false;
            //敵のキャラ含み総リーサルが発生する場合
            if ( target_card.IsLeaderCard()
              && attack_card.AssumedStrike >= 2 )
            {
                // ミラーズショット用に複数リーサルできればやる方向で
                isGoCounter = true;
            }
            // Any of these triggers a counter: the leader is targeted by an attacker with
            // AssumedStrike of 2 or more; the attack is deadly; AssumedStrike alone would use up
            // the AI's life (2 life and strike 2 give 0); or the attacker owns a CRITICAL skill.
            if ( IsDeadlyAttack( attack_card, target_card ) )
            {
                // 死ぬかどうか？
                isGoCounter = true;
            }
            if ( ( m_AIPlayer.LifeCard.Count - attack_card.AssumedStrike ) <= 0 )
            {
                // 自分のダメージ総量が死ぬかどうか？
                isGoCounter = true;
            }
            if ( m_TargetPlayer.AttackCard.IsOwnSkill( SKILL_TYPE.CRITICAL ) )
            {
                // 攻撃側がクリティカルを持っているかどうか？
                isGoCounter = true;
            }

            if ( isGoCounter == true )
            {
                // The candidate with the lowest GetCardScore is spent, which keeps the more
                // valuable cards.
                CardList.Sort( delegate( CardInfo x, CardInfo y ){ return GetCardScore( x ).CompareTo( GetCardScore( y ) ); } );

                foreach ( CardInfo card in CardList )
                {
                    TargetCardInfo = card;
                    break;
                }
            }

            if ( ( TargetCardInfo != null )
              && ( TargetCardInfo.IsOwnCounterSkill( DefaultCounterBase.COUNTER_TYPE.ATTACK ) == true ) )
            {
                log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
                // The EXEC slot of Param is set to 1 to mark the counter as activated. Param[0..1]
                // then locate the card, and its cost is paid like a played card's.
                log.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.EXEC] = 1;	// 発動する
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;

                if ( PayCardCost( log, TargetCardInfo ) == false )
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

        protected override bool JudgeUseSkillCounterPlace( PlayLogInfo log, SkillFlow skill_flow )
        {
            // Counter placement is always declined.
            return false;
        }

        /// <summary>
        /// Decides whether a character or the hero blocks the opponent's attack with a blocker
        /// skill.
        /// </summary>
        protected override bool JudgeUseSkillBlocker( PlayLogInfo log, SkillFlow skill_flow )
        {
            CardInfo attack_card = m_TargetPlayer.AttackCard;
            CardInfo target_card = m_TargetPlayer.TargetCard;

            int risk_combo = GetComboPower( m_TargetPlayer.BulletCard );
            int self_combo = GetComboPower( m_AIPlayer.BulletCard );

            // attack_power is the attacker's power with the opponent's committed combos, and
            // target_power is the attacked card's power with the AI's.
            int attack_power    = attack_card.Power + risk_combo;
            int target_power    = target_card.Power + self_combo;

            // 誰がブロッカーを使うかを決める振り分け
            List<CardInfo> check_list = new List<CardInfo>();
            check_list.AddRange( m_AIPlayer.CharacterCard );
            check_list.Add( m_AIPlayer.HeroCard );
            List<CardInfo> CardList = GetCardListByExecutableSkillType( check_list, skill_flow, new SKILL_TYPE[]{ SKILL_TYPE.BLOCKER } );
            // ブロッカーは敵の攻撃にしか発動できないので

            CardInfo TargetCardInfo = null;

            // ブロッカーを使わないでいいことが確定した
            if ( CardList.Count <= 0 )
            {
                return false;
            }

            // ブロッカーを使う状況を裁定する
            bool isGoCounter = false;
            // Any of these triggers a block: some blocker's power is above attack_power; the
            // leader is targeted by AssumedStrike of 2 or more; a battle card at least as strong
            // as the AI's strongest character would lose (target_power <= attack_power); or the
            // attack is deadly.
            if ( CardList.Find( delegate( CardInfo info ){ return (attack_power < info.Power); } ) != null )
            {
                // ブロッカーのパワーが攻撃側を上回る
                isGoCounter = true;
            }
            if ( target_card.IsLeaderCard()
              && attack_card.AssumedStrike >= 2 )
            {
                // ライフへのリーサル
                isGoCounter = true;
            }
            // Copies the character list and sorts it by power, highest first, so CheckList[0] is
            // the strongest character.
            List<CardInfo> CheckList = new List<CardInfo>( m_AIPlayer.CharacterCard );
            CheckList.Sort( delegate( CardInfo x, CardInfo y ){ return -x.Power.CompareTo( y.Power ); } );
            if ( target_card.IsBattleCard()
              && target_card.Power >= CheckList[0].Power
              && target_power <= attack_power )
            {
                // 最大パワーのキャラが倒される
                isGoCounter = true;
            }
            if ( IsDeadlyAttack( attack_card, target_card ) )
            {
                // 死んじゃうかとうか
                isGoCounter = true;
            }

            if ( isGoCounter == true )
            {
                // If some blocker would outpower the attack, only those blockers are kept and the
                // one with the lowest GetCardScore is chosen. Otherwise the lowest-scoring blocker
                // is chosen anyway. Example: against a 6000 attack with blockers of 5000 and 7000,
                // only the 7000 one stays.
                if ( CardList.Find( delegate( CardInfo info ){ return (info.Power > attack_power); } ) != null )
                {
                    CardList.RemoveAll( delegate( CardInfo info ){ return (info.Power <= attack_power); } );
                    CardList.Sort( delegate( CardInfo x, CardInfo y ){ return GetCardScore( x ).CompareTo( GetCardScore( y ) ); } );

                    foreach ( CardInfo card in CardList )
                    {
                        TargetCardInfo = card;
                        break;
                    }
                }
                else
                {
                    CardList.Sort( delegate( CardInfo x, CardInfo y ){ return GetCardScore( x ).CompareTo( GetCardScore( y ) ); } );

                    foreach ( CardInfo card in CardList )
                    {
                        TargetCardInfo = card;
                        break;
                    }
                }
            }

            // The blocker skill is checked again with skill_flow before the BLOCKER_EXEC log is
            // written with the EXEC marker and the card's location. No cost is paid on this path.
            if ( ( TargetCardInfo != null ) && ( skill_flow.IsExecuteBlockerSkill( TargetCardInfo.Card, m_AIPlayer ) != null ) )
            {
                log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
                log.Param[(int)PhaseBase.CounterSkillFlow.LOG_SKILL_EXEC.EXEC] = 1;	// 発動する
                log.Param[0] = (int)TargetCardInfo.Position;
                log.Param[1] = TargetCardInfo.PosIndex;
                return true;
            }
            return false;
        }

        protected override bool JudgeUseSkillOther( PlayLogInfo log, SkillBase skill )
        {
            // JudgeUseSkillOther always returns false.
            bool ret = false;
            return ret;
        }

        #endregion
        // =============================================================================/
        #region PrivateMembers

        protected List<CardInfo> GetCardListBySysID( List<CardInfo> card_list, string sys_id )
        {
            // Returns the cards whose SysID equals sys_id, in input order.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                if ( info.SysID != sys_id )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByCharName( List<CardInfo> card_list, string char_name )
        {
            // Keeps the cards for which CardTable.IsContainChar matches their CharaID to
            // char_name, in input order.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                if ( CardTable.IsContainChar( info.CharaID, char_name ) == false )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByFeatureName( List<CardInfo> card_list, string feature_name )
        {
            // Keeps the cards for which CardTable.IsContainFeature matches their FeatureID to
            // feature_name, in input order.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                if ( CardTable.IsContainFeature( info.FeatureID, feature_name ) == false )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByCost( List<CardInfo> card_list, int cost_min = -1, int cost_max = -1 )
        {
            // Inclusive cost filter in which -1 disables a bound. Example: (4, -1) keeps costs 4
            // and up, and (2, 3) keeps costs 2 and 3.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                if ( ( cost_min > -1 ) && ( info.Cost < cost_min ) )
                {
                    continue;
                }
                if ( ( cost_max > -1 ) && ( info.Cost > cost_max ) )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByDuplicatedCard( List<CardInfo> card_list )
        {
            // Returns every card whose SysID occurs at least twice in the list, each copy
            // included, so a pair yields both cards. The order follows the input.
            List<CardInfo> ret = new List<CardInfo>();

            foreach ( CardInfo info in card_list )
            {
                List<CardInfo> duplicatedCardList = card_list.FindAll( delegate( CardInfo temp ){ return (temp.SysID == info.SysID); } );
                int count = duplicatedCardList.Count;

                if ( count >= 2 )
                {
                    // 2枚以上所持していたら
                    ret.Add( info );
                    continue;
                }
            }
            return ret;
        }

        protected virtual List<CardInfo> GetCardListByUseableCard( List<CardInfo> card_list, ThinkingRoutineJudgeBased.THINKING_PHASE phase = ThinkingRoutineJudgeBased.THINKING_PHASE.NONE )
        {
            // A hand card counts as usable when its FreeCost does not exceed the AI's selectable
            // energy, and an energy-zone card when IsSelectableEnergy holds. Cards in any other
            // position are excluded.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                bool is_add = false;
                switch ( info.Position )
                {
                    case CardInfo.POSITION.HAND:    is_add = (info.CostColor.FreeCost <= m_AIPlayer.GetSelectableEnergyCount());  break;
                    case CardInfo.POSITION.ENERGY:  is_add = info.IsSelectableEnergy();    break;
                    default: break;
                }

                if ( is_add == true )
                {
                    ret.Add( info );
                }
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByAttackable( List<CardInfo> attack_card_list )
        {
            // Keeps each attacker that may legally hit at least one of the opponent's characters
            // or the opponent's hero.
            List<CardInfo> ret = new List<CardInfo>();

            List<CardInfo> target_card_list = new List<CardInfo>();
            target_card_list.AddRange( m_TargetPlayer.CharacterCard );
            target_card_list.Add( m_TargetPlayer.HeroCard );

            foreach ( CardInfo attack in attack_card_list )
            {
                bool is_add_list = false;
                foreach ( CardInfo target in target_card_list )
                {
                    if ( target.IsAbleAttackTarget( m_AIPlayer, m_TargetPlayer, attack ) == true )
                    {
                        is_add_list = true;
                        break;
                    }
                }
                if ( is_add_list == true )
                {
                    ret.Add( attack );
                }
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByTargetable( List<CardInfo> target_card_list, CardInfo attack_card )
        {
            // Keeps the targets that the given attacker may legally attack, in input order.
            List<CardInfo> ret = new List<CardInfo>();

            foreach ( CardInfo b_card in target_card_list )
            {
                if ( b_card.IsAbleAttackTarget( m_AIPlayer, m_TargetPlayer, attack_card ) == false )
                {
                    continue;
                }
                ret.Add( b_card );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByHasSkillType( List<CardInfo> card_list, SKILL_TYPE skill_type )
        {
            // Filters on owning a skill of the given type, whether or not that skill can run now.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                if ( info.IsOwnSkill( skill_type ) == false )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected List<CardInfo> GetCardListByExecutableSkillType( List<CardInfo> card_list, SkillFlow skill_flow, SKILL_TYPE[] skill_type_list )
        {
            // Keeps the cards for which skill_flow finds a skill of one of the listed types that
            // the AI can execute now.
            List<CardInfo> ret = new List<CardInfo>();
            foreach ( CardInfo info in card_list )
            {
                SkillBase skill = skill_flow.IsExecuteSkill_CheckType( info.Card, m_AIPlayer, skill_type_list );
                if ( skill == null )
                {
                    continue;
                }
                ret.Add( info );
            }
            return ret;
        }

        protected virtual int GetCardScore( CardInfo card_info )
        {
            // The base value is cost times 1000 plus power. Each skill then adds its expected
            // strikes times 1000 for STRIKE, 500 for BLOCKER or COUNTER, and 100 otherwise.
            // Example: cost 3, power 5000, a STRIKE with expectation 1 and one other skill give
            // 3000+5000+1000+100 = 9100.
            int score = 0;

            score += (card_info.Cost * COST_SCORE);
            score += (card_info.Power);
            foreach ( SkillBase skill in card_info.SkillList )
            {
                switch ( skill.GetSkillType() )
                {
                    case SKILL_TYPE.STRIKE:   score += (skill.ExpectationStrike() * COST_SCORE);  break;
                    case SKILL_TYPE.BLOCKER:
                    case SKILL_TYPE.COUNTER:  score += (COST_SCORE/2);  break;
                    default:                  score += (COST_SCORE/10);  break;
                }
            }
            return score;
        }

        protected virtual int GetCardScoreForMulligan( CardInfo card_info )
        {
            // For duplicates the base score is replaced by 1000 minus 100 per extra copy, so two
            // copies score 900 and three score 800. Duplicated cards thus rank as low-value cards
            // in the mulligan sort.
            int score = 0;

            score = GetCardScore( card_info );

            int dup_count = m_AIPlayer.HandCard.FindAll(
                            delegate( CardInfo info ){
                                return info.SysID == card_info.SysID;
                            }).Count;
            if ( dup_count >= 2 )
            {
                score = 1000 - ( (dup_count - 1) * 100 );
            }

            return score;
        }

        protected virtual int GetCardScoreForCharge( CardInfo card_info )
        {
            // Two rules replace the base score. Duplicates score 400 minus 100 per extra copy, so
            // two copies give 300. A card whose FreeCost exceeds the energy count scores 1000
            // minus 100 per missing energy, and this rule wins over the duplicate one. Example:
            // FreeCost 6 with 4 energy gives 800. Lower scores are charged first.
            int score = 0;

            score = GetCardScore( card_info );

            int dup_count = m_AIPlayer.HandCard.FindAll(
                            delegate( CardInfo info ){
                                return info.SysID == card_info.SysID;
                            }).Count;
            if ( dup_count >= 2 )
            {
                score = 400 - ( (dup_count - 1) * 100 );
            }

            if ( card_info.CostColor.FreeCost > m_AIPlayer.EnergyCard.Count )
            {
                score = 1000 - ( card_info.CostColor.FreeCost - m_AIPlayer.EnergyCard.Count ) * 100;
            }

            return score;
        }

        protected virtual int GetCardScoreForMain( CardInfo card_info )
        {
            // Extra cards score 0, which removes them wherever scores of zero or less are filtered
            // out.
            int score = 0;

            score = GetCardScore( card_info );

            if ( card_info.IsExtraCard() )
            {
                score = 0;
            }

            return score;
        }

        protected virtual int GetCardScoreForAttack( CardInfo card_info )
        {
            // The score is power plus AssumedStrike times 1000. Example: power 4000 with
            // AssumedStrike 2 scores 6000.
            int score = 0;
            score += card_info.Power;
            score += (card_info.AssumedStrike * COST_SCORE);

            return score;
        }

        protected virtual int GetCardScoreForTarget( CardInfo card_info )
        {
            // The target value is power, plus AssumedStrike times 1000, plus cost times 500, plus
            // per skill its expected strikes times 1000, 2000 for BLOCKER or COUNTER, or 100
            // otherwise. Blockers and counters weigh more here than in GetCardScore. Example:
            // power 3000, strike 1, cost 2 and one BLOCKER give 3000+1000+1000+2000 = 7000.
            int score = 0;

            score += card_info.Power;
            score += (card_info.AssumedStrike * COST_SCORE);
            score += (card_info.Cost * (COST_SCORE / 2));
            foreach ( SkillBase skill in card_info.SkillList )
            {
                switch ( skill.GetSkillType() )
                {
                    case SKILL_TYPE.STRIKE: score += (skill.ExpectationStrike() * COST_SCORE);  break;
                    case SKILL_TYPE.BLOCKER:
                    case SKILL_TYPE.COUNTER:score += (COST_SCORE * 2);   break;
                    default:                score += (COST_SCORE / 10);  break;
                }
            }
            return score;
        }

        protected virtual int GetCardScoreForBullet( CardInfo card_info )
        {
            int score = 0;

            CardInfo attackinfo = m_AIPlayer.AttackCard;

            // A character candidate that is stronger than a character attacker scores 0, so it is
            // dropped outside final attacks. Example: a 4000 attacker and a 5000 candidate
            // character give 0.
            score = GetCardScore( card_info );
            if ( attackinfo.Position == CardInfo.POSITION.CHARACTER
              && card_info.Position == CardInfo.POSITION.CHARACTER
              && attackinfo.Power < card_info.Power )
            {
                // アタッカがキャラで、送れるカードもキャラの場合
                // すでに送る側の防御力が送られる側の防御力を超えている
                score = 0;
            }

            return score;
        }

        protected virtual int GetCardScoreForDefense( CardInfo card_info )
        {
            int score = 0;

            CardInfo info = m_TargetPlayer.TargetCard;

            // When the card under attack is a character worth less by GetCardScore than the
            // candidate, the candidate scores 0. Outside deadly attacks, a card is therefore not
            // spent to save a cheaper one.
            score = GetCardScore( card_info );
            if ( info.Position == CardInfo.POSITION.CHARACTER
              && GetCardScore( info ) < GetCardScore( card_info ) )
            {
                // ターゲットがキャラで、送る側の防御力が送られる側の防御力を下回る場合
                score = 0;
            }

            return score;
        }

        protected virtual int GetCardScoreForActivatedMainSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            // Returns -1 without an executable activated skill, 0 for the leader and 1000
            // otherwise. The three sibling methods below compute the same values.
            SkillBase activatedskill = skill_flow.IsExecuteActiveSkill( card_info.Card, m_AIPlayer );

            if ( null == activatedskill )
            {
                return -1;
            }

            int score = 1000;

            if ( card_info.IsLeaderCard() )
            {
                score = 0; // リーダースキルは消費しない
            }

            return score;
        }

        protected virtual int GetCardScoreForActivatedBattleSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            // Uses the same -1, 0 or 1000 scheme as the main-skill score.
            SkillBase activatedskill = skill_flow.IsExecuteActiveSkill( card_info.Card, m_AIPlayer );

            if ( null == activatedskill )
            {
                return -1;
            }

            int score = 1000;

            if ( card_info.IsLeaderCard() )
            {
                score = 0; // リーダースキルは消費しない
            }

            return score;
        }

        protected virtual int GetCardScoreForActivatedBulletSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            // Uses the same -1, 0 or 1000 scheme as the main-skill score.
            SkillBase activatedskill = skill_flow.IsExecuteActiveSkill( card_info.Card, m_AIPlayer );

            if ( null == activatedskill )
            {
                return -1;
            }

            int score = 1000;

            if ( card_info.IsLeaderCard() )
            {
                score = 0; // リーダースキルは消費しない
            }

            return score;
        }

        protected virtual int GetCardScoreForActivatedDefenseSkill( CardInfo card_info, SkillFlow skill_flow )
        {
            // Uses the same -1, 0 or 1000 scheme as the main-skill score.
            SkillBase activatedskill = skill_flow.IsExecuteActiveSkill( card_info.Card, m_AIPlayer );

            if ( null == activatedskill )
            {
                return -1;
            }

            int score = 1000;

            if ( card_info.IsLeaderCard() )
            {
                score = 0; // リーダースキルは消費しない
            }

            return score;
        }

        protected virtual int GetCardScoreForUpgrade( CardInfo card_info, SkillFlow skill_flow )
        {
            int score = 0;

            // Uses the plain GetCardScore both to rank the upgrade cards (highest first) and to
            // rank the target characters (lowest first).
            score = GetCardScore( card_info );

            return score;
        }

        #endregion
        // =============================================================================/
        #region SOGet ComboCalc

        /**
         *  @brief  カードリストの合計コンボ値を返す
         */

        protected int GetComboPower( List<CardInfo> card_list )
        {
            // Sums ComboPower over the list; an empty list gives 0.
            int power = 0;

            foreach ( CardInfo info in card_list )
            {
                power += info.ComboPower;
            }

            return power;
        }


        /**
         *  @brief  振ってきた場合Mainで使われそうなcomb値を返す
         */
        protected int GetAssumedComboPower( Player target_player, CardInfo attack_card=null, CardInfo target_card=null )
        {
            int power = 0;
            // For the AI, the estimate is greedy in list order. Each hand card, then each
            // character that is not the attacker, the target or rested, is added if its ComboCost
            // fits the remaining selectable energy, which it then reduces. Example: with 3 energy
            // and hand costs 2, 2, 1 with powers 1000, 1500, 500, the first and third fit, giving
            // 1500.
            if ( target_player.Info.ID == m_AIPlayer.Info.ID )
            {
                int enable_num = target_player.GetSelectableEnergyCount();

                // 想定値　エナがある時、バウンス判定
                foreach ( CardInfo card in target_player.HandCard )
                {
                    if ( card.ComboCost > enable_num )
                    {
                        continue;
                    }
                    power += card.ComboPower;
                    enable_num -= card.ComboCost;
                }

                // 想定値　エナがある時、センタリング判定
                foreach ( CardInfo card in target_player.CharacterCard )
                {
                    if ( card == attack_card )
                    {
                        continue;
                    }
                    if ( card == target_card )
                    {
                        continue;
                    }
                    if ( true == card.IsState( CardInfo.STATE.REST ) )
                    {
                        continue;
                    }
                    if ( card.ComboCost > enable_num )
                    {
                        continue;
                    }
                    power += card.ComboPower;
                    enable_num -= card.ComboCost;
                }
            }
            else
            {
                // AIでない場合
                int enable_num = target_player.GetSelectableEnergyCount();

                // 想定値　エナがある時、センタリング判定
                foreach ( CardInfo card in target_player.CharacterCard )
                {
                    if ( card == attack_card )
                    {
                        continue;
                    }
                    if ( card == target_card )
                    {
                        continue;
                    }
                    if ( true == card.IsState( CardInfo.STATE.REST ) )
                    {
                        continue;
                    }
                    if ( card.ComboCost > enable_num )
                    {
                        continue;
                    }
                    power += card.ComboPower;
                    enable_num -= card.ComboCost;
                }

                // 手札・エナ受取によるバウンス・センタリング等は想定が難しいので万能コモン発動を前提として
                power += (target_player.HandCard.Count * (COST_SCORE / 2));
                // For the opponent, characters are counted the same greedy way, and each hand card
                // then adds 500. Each selectable energy left over adds another 500. Example: 3
                // hand cards and 2 energy left add 1500 + 1000.
                if ( enable_num > 0 )
                {
                    power += (enable_num * (COST_SCORE / 2));
                }
            }
            return power;
        }

        /**
         *  @brief 現在の攻撃はファイナルアタックになる状況かどうか
         */
        protected bool IsFinalAttack( CardInfo attack_card, CardInfo target_card )
        {
            // True when the AI's attack on the opponent's leader would end the game. The
            // attacker's AssumedStrike must be at least the opponent's life count, and its power
            // plus the AI's committed combos must match or beat the leader's power plus the
            // opponent's. Example: 2 life left, strike 2 and 6000+1000 against 7000 give true.
            if ( target_card.IsLeaderCard() == false )
            {
                //リーダー攻撃でない
                return false;
            }

            if ( attack_card.AssumedStrike < m_TargetPlayer.LifeCard.Count )
            {
                //効果による攻撃回数がファイナルアタックになるかどうか？
                return false;
            }

            int self_combo      = GetComboPower( m_AIPlayer.BulletCard );
            int target_combo    = GetComboPower( m_TargetPlayer.BulletCard );
            int final_power     = attack_card.Power + self_combo;
            int defense_power   = target_card.Power + target_combo;

            if ( final_power >= defense_power )
            {
                // ファイナルアタック確定である
                return true;
            }
            return false;
        }

        /**
         *  @brief 現在の防御が死に至る攻撃を防いでいるかどうか
         */
        protected bool IsDeadlyAttack( CardInfo attack_card, CardInfo target_card )
        {
            // Runs the same test from the defending side. The opponent's attacker must strike at
            // least as many times as the AI has life cards, with the opponent's combos added to
            // the attack and the AI's combos to the leader's defense.
            if ( target_card.IsLeaderCard() == false )
            {
                //リーダー攻撃でない
                return false;
            }

            if ( attack_card.AssumedStrike < m_AIPlayer.LifeCard.Count )
            {
                //効果による攻撃回数がファイナルアタックになるかどうか？
                return false;
            }

            int self_combo      = GetComboPower( m_TargetPlayer.BulletCard );
            int target_combo    = GetComboPower( m_AIPlayer.BulletCard );
            int final_power     = attack_card.Power + self_combo;
            int defense_power   = target_card.Power + target_combo;

            if ( final_power >= defense_power )
            {
                // ファイナルアタック確定である
                return true;
            }
            return false;
        }

        #endregion
        // =============================================================================/
        #region SOGet Payment

        /**
         *  @brief  指定された対象が支払う事が可能なlogを返す [メインで使うよ！]
         */
        protected bool PayCardCost( PlayLogInfo log, CardInfo card_info )
        {
            // Asks the AI player for the energy card indexes that pay the card's coloured cost and
            // writes them as the only flags, clearing any earlier ones. It succeeds when some card
            // was found or when the total cost is 0.
            List<int> pos_index = m_AIPlayer.GetPayCostColorCardList( m_AIPlayer.EnergyCard, card_info );
            log.ClearFlag();
            foreach ( int index in pos_index )
            {
                log.SetFlag( index, true );
            }

            return (0 < pos_index.Count) || (card_info.CostColor.TotalCost == 0);
        }

        protected bool PayComboCost( PlayLogInfo log, CardInfo card_info )
        {
            // Works the same way for the combo cost; a ComboCost of 0 succeeds with no flags set.
            List<int> pos_index = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard, card_info, true );
            log.ClearFlag();
            foreach ( int index in pos_index )
            {
                log.SetFlag( index, true );
            }
            return (0 < pos_index.Count) || (card_info.ComboCost == 0);
        }

        protected bool PayUpgradeCost( PlayLogInfo log, DefaultUpgrade upgrade_skill )
        {
            // Pays the upgrade skill's CostList instead of a card's cost; a TotalCost of 0
            // succeeds with no flags set.
            List<int> pos_index = m_AIPlayer.GetPayCostCardList( m_AIPlayer.EnergyCard, upgrade_skill.CostList, true );
            log.ClearFlag();
            foreach ( int index in pos_index )
            {
                log.SetFlag( index, true );
            }
            return (0 < pos_index.Count) || (upgrade_skill.CostList.TotalCost == 0);
        }

        #endregion
        // =============================================================================/
    }
}
