/*
 * Picks the tutorial AI's move for each battle phase. Each override is a coroutine that writes its
 * choice into the given PlayLogInfo, yields one frame, then sets m_State to STATE.END. Choices are
 * made by reading the zones of m_AIPlayer and m_TargetPlayer. In the log, Param[0] is the entry
 * position and Param[1] its index. Param[2] and Param[3] hold the attack target, and one-argument
 * SetFlag calls mark the energy indices used to pay costs. Several checks treat Param[0] == 0 as
 * "nothing chosen yet". MainLog falls back to running BattleLog when it chooses no play, evolution
 * or upgrade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    // チュートリアル用AIの思考ルーチン
    public class ThinkingRoutineTutorial : ThinkingRoutineBase
    {

        // コンストラクタ
        public ThinkingRoutineTutorial() : base()
        {
        }

        // マリガン前の準備
        protected override IEnumerator PrepareLog(PlayLogInfo log)
        {
            // The mulligan choice is random: Random.Range(0, 2) on ints returns 0 or 1, so each of
            // the three flags is set on its own coin flip.
            log.LogType = PlayLogInfo.TYPE.MULLIGAN;
            log.SetFlag(0, UnityEngine.Random.Range(0, 2) > 0);
            log.SetFlag(1, UnityEngine.Random.Range(0, 2) > 0);
            log.SetFlag(2, UnityEngine.Random.Range(0, 2) > 0);
            yield return null;
            // Setting STATE.END after the yielded frame is what marks this decision as finished;
            // every routine below ends the same way.
            m_State = STATE.END;
        }

        // チャージログ
        protected override IEnumerator ChargeLog(PlayLogInfo log)
        {
            log.LogType = PlayLogInfo.TYPE.CHARGE;
            bool is_energy_charge = false;
            // Charges only while the AI has fewer than 6 energy cards and more than one hand card.
            // For example, 5 energy with 2 hand cards charges, but 5 energy with 1 hand card gives
            // NON_CHARGE.
            if (m_AIPlayer.EnergyCard.Count < 6 && m_AIPlayer.HandCard.Count > 1)
            {
                is_energy_charge = true;
            }
            if (is_energy_charge)
            {
                log.SetFlag(0, true);
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.NON_CHARGE;
            }
            yield return null;
            m_State = STATE.END;
        }

        // メイン処理中のログ
        protected override IEnumerator MainLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // Starts as MAIN_END. Each later check runs only while the type is still MAIN_END, so
            // the first one that succeeds wins, in this order: play a hand card, evolution,
            // upgrade, battle.
            log.LogType = PlayLogInfo.TYPE.MAIN_END;

            int select_index = -1;
            int max_cost = 0;
            List<int> select_cost_index = new List<int>();
            // These counts of zero-or-less-cost cards, in hand and on the field, decide below
            // whether a zero-cost battle card may be played.
            int hand_zero_cost_num = 0;
            int battle_zero_cost_num = 0;

            for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
            {
                if (m_AIPlayer.HandCard[i].Cost <= 0)
                {
                    hand_zero_cost_num++;
                }
            }

            for (int i = 0; i < m_AIPlayer.CharacterCard.Count; i++)
            {
                if (m_AIPlayer.CharacterCard[i].Cost <= 0)
                {
                    battle_zero_cost_num++;
                }
            }

            // 手札から出せるコストが最大の攻撃札を選ぶ
            for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
            {
                if (m_AIPlayer.HandCard[i].IsBattleCard())
                {
                    int cost = m_AIPlayer.HandCard[i].Cost;
                    // A positive cost must be strictly greater than max_cost, so among equal costs
                    // the earlier card stays. A zero-cost card qualifies only with more than 2
                    // zero-cost cards in hand and fewer than 2 on the field. With hand costs
                    // [0,0,0,3] and one zero-cost character, the zero-cost cards qualify and the 3
                    // does too.
                    if ((cost > 0 && cost > max_cost) || (cost <= 0 && hand_zero_cost_num > 2 && battle_zero_cost_num < 2))
                    {
                        // Needs a free character slot and a payable cost, and at least one
                        // selectable energy must remain after paying. With 3 selectable energy, a
                        // cost-3 card gives 3 - 3 = 0 and is rejected.
                        if (m_AIPlayer.CharacterCard.Count < Defines.CHARA_PLACE_MAX && m_AIPlayer.IsOKPayCost(m_AIPlayer.HandCard[i]) && (m_AIPlayer.GetSelectableEnergyCount() - m_AIPlayer.HandCard[i].Cost) > 0)
                        {
                            select_cost_index = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[i]);
                            // A positive-cost card is accepted only if GetPayCostCardList returned
                            // energy indices to pay with; a zero-cost card needs none.
                            if (cost <= 0 || select_cost_index.Count > 0)
                            {
                                max_cost = cost;
                                select_index = i;
                                log.LogType = PlayLogInfo.TYPE.MAIN_SELECT;
                            }
                        }
                    }
                }
                else if (m_AIPlayer.HandCard[i].IsExtraCard())
                {
                }
            }

            // ログチェック
            if (log.LogType == PlayLogInfo.TYPE.MAIN_SELECT)
            {
                // Marks the chosen hand card with the SELECT state before its position and index
                // are written to the log.
                m_AIPlayer.HandCard[select_index].SetState(CardInfo.STATE.SELECT, true);
                log.Param[0] = (int)CardInfo.POSITION.HAND;    // [0]==入り口
                log.Param[1] = select_index;                    // [1]==入り口のインデックス
                for (int i = 0; i < select_cost_index.Count; i++)
                {
                    // Each index returned by GetPayCostCardList becomes a flag, naming an energy
                    // card to spend.
                    log.SetFlag(select_cost_index[i]);              // Flag==コストに使うエナジーのインデックス
                }
            }
            else
            {
                log.LogType = PlayLogInfo.TYPE.MAIN_END;
            }

            // 進化スキル使用チェック
            if (log.LogType == PlayLogInfo.TYPE.MAIN_END)
            {
                // Evolution is considered only when no card was chosen to play; it checks the hero
                // card's evolution skill.
                if (skill_flow.IsExecuteEvolutionSkill(m_AIPlayer.HeroCard.Card, m_AIPlayer) != null)
                {
                    log.LogType = PlayLogInfo.TYPE.EVOLUTION;
                }
            }

            // 強化スキル使用チェック
            if (log.LogType == PlayLogInfo.TYPE.MAIN_END)
            {
                for (int i = 0; i < m_AIPlayer.HandCard.Count; ++i)
                {
                    // The first hand card with an executable upgrade skill ends this loop through
                    // the break below, whether or not a matching character is found.
                    SkillBase skill = skill_flow.IsExecuteUpgradeSkill(m_AIPlayer.HandCard[i].Card, m_AIPlayer);
                    if (skill != null)
                    {
                        DefaultUpgrade upgrade_skill = skill as DefaultUpgrade;

                        for(int j=0;j< m_AIPlayer.CharacterCard.Count; ++j)
                        {
                            // Only characters whose CharaID equals the skill's TargetName can
                            // receive the upgrade.
                            if (m_AIPlayer.CharacterCard[j].CharaID != upgrade_skill.TargetName)
                            {
                                continue;
                            }

                            // The loop does not stop on a match, so with several matching
                            // characters Param[3] ends up holding the last matching index.
                            select_cost_index = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, upgrade_skill.CostList, true);

                            log.Param[0] = (int)CardInfo.POSITION.HAND;
                            log.Param[1] = i;
                            log.Param[2] = (int)CardInfo.POSITION.CHARACTER;
                            log.Param[3] = j;
                            for (int k = 0; k < select_cost_index.Count; k++)
                            {
                                log.SetFlag(select_cost_index[k]);
                            }
                            
                            log.LogType = PlayLogInfo.TYPE.UPGRADE;
                        }
                        break;
                    }
                }
            }

            // BattleLog確認
            if (log.LogType == PlayLogInfo.TYPE.MAIN_END)
            {
                // Runs BattleLog on this same log, only after the play, evolution and upgrade
                // checks have all failed.
                yield return BattleLog(log, skill_flow);
                // Only a chosen attack is kept. Any other outcome from BattleLog, such as
                // BATTLE_END, is turned back into MAIN_END.
                if (log.LogType != PlayLogInfo.TYPE.BATTLE_SELECT)
                {
                    log.LogType = PlayLogInfo.TYPE.MAIN_END;
                }
            }
            
            yield return null;
            m_State = STATE.END;
        }

        // 攻撃中のログ
        protected override IEnumerator BattleLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // Defaults to attacking. A usable evolution skill replaces this, and then the attack
            // search is skipped.
            log.LogType = PlayLogInfo.TYPE.BATTLE_SELECT;


            //進化スキル使用チェック
            SkillBase evolution_skill = skill_flow.IsExecuteEvolutionSkill(m_AIPlayer.HeroCard.Card, m_AIPlayer);
            if (evolution_skill != null)
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }


            if (log.LogType == PlayLogInfo.TYPE.BATTLE_SELECT)
            {
                // ターゲット候補ヒーローチェック
                int combo_power = 0;
                // combo_power adds up the ComboPower of hand cards with zero or less combo cost,
                // and is used only for attacks on the enemy hero. With free combo cards of 2 and
                // 3, a character of power 4 reaches 9 and can attack a hero of power 8.
                for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                {
                    if (m_AIPlayer.HandCard[i].ComboCost <= 0)
                    {
                        combo_power += m_AIPlayer.HandCard[i].ComboPower;
                    }
                }

                // バトル場のキャラで攻撃チェック
                for (int i = 0; i < m_AIPlayer.CharacterCard.Count; ++i)
                {
                    // Rested characters cannot attack and are skipped.
                    if (m_AIPlayer.CharacterCard[i].IsState(CardInfo.STATE.REST))
                    {
                        continue;
                    }
                    else if (m_TargetPlayer.HeroCard.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, m_AIPlayer.CharacterCard[i]) && (m_AIPlayer.CharacterCard[i].Power + combo_power) >= m_TargetPlayer.HeroCard.Power)
                    {
                        log.Param[0] = (int)CardInfo.POSITION.CHARACTER;    // [0]==入り口
                        log.Param[1] = i;                               // [1]==入り口のインデックス
                        log.Param[2] = (int)CardInfo.POSITION.HERO;      // [2]==攻撃対象
                        log.Param[3] = 0;                               // [3]==攻撃対象のインデックス
                        break;
                    }
                    else if (log.Param[0] == 0)
                    {
                        for (int j = 0; j < m_TargetPlayer.CharacterCard.Count; j++)
                        {
                            if (m_TargetPlayer.CharacterCard[j].IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, m_AIPlayer.CharacterCard[i]))
                            {
                                if (m_AIPlayer.CharacterCard[i].Power >= m_TargetPlayer.CharacterCard[j].Power)
                                {
                                    log.Param[0] = (int)CardInfo.POSITION.CHARACTER;    // [0]==入り口
                                    log.Param[1] = i;                               // [1]==入り口のインデックス
                                    log.Param[2] = (int)CardInfo.POSITION.CHARACTER;    // [2]==攻撃対象
                                    log.Param[3] = j;                               // [3]==攻撃対象のインデックス
                                    break;
                                }
                            }
                        }
                    }
                    // Stops at the first character that found a target, so earlier characters take
                    // priority.
                    if (log.Param[0] != 0)
                    {
                        break;
                    }
                }

                // ヒーローで攻撃チェック
                if (log.Param[0] == 0 && m_AIPlayer.HeroCard.IsState(CardInfo.STATE.REST) == false)
                {
                    for (int j = 0; j < m_TargetPlayer.CharacterCard.Count; j++)
                    {
                        if (m_TargetPlayer.CharacterCard[j].IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, m_AIPlayer.HeroCard))
                        {
                            if (m_AIPlayer.HeroCard.Power >= m_TargetPlayer.CharacterCard[j].Power)
                            {
                                log.Param[0] = (int)CardInfo.POSITION.HERO;      // [0]==入り口
                                log.Param[1] = 0;                               // [1]==入り口のインデックス
                                log.Param[2] = (int)CardInfo.POSITION.CHARACTER;    // [2]==攻撃対象
                                log.Param[3] = j;                               // [3]==攻撃対象のインデックス
                                break;
                            }
                        }
                    }
                    // The hero attacks the enemy hero only when no character target was found and
                    // the opponent has more than 3 life cards. Its power plus combo_power must
                    // also reach the enemy hero's power.
                    if (log.Param[0] == 0 && m_TargetPlayer.LifeCard.Count > 3)
                    {
                        if (m_TargetPlayer.HeroCard.IsAbleAttackTarget(m_AIPlayer, m_TargetPlayer, m_AIPlayer.HeroCard) && (m_AIPlayer.HeroCard.Power + combo_power) >= m_TargetPlayer.HeroCard.Power)
                        {
                            log.Param[0] = (int)CardInfo.POSITION.HERO;      // [0]==入り口
                            log.Param[1] = 0;                               // [1]==入り口のインデックス
                            log.Param[2] = (int)CardInfo.POSITION.HERO;      // [2]==攻撃対象
                            log.Param[3] = 0;                               // [3]==攻撃対象のインデックス
                        }
                    }
                }

                // ログチェック
                if (log.Param[0] == 0)
                {
                    // With no attacker chosen, the type becomes BATTLE_END.
                    log.LogType = PlayLogInfo.TYPE.BATTLE_END;
                }
            }

            yield return null;
            m_State = STATE.END;
        }

        // TARGETが決定した後のログ
        protected override IEnumerator BulletLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            log.LogType = PlayLogInfo.TYPE.BATTLE_BULLET;
            // Param[0] is reset to 0, so HAND appears only if a bullet card is picked below.
            log.Param[0] = 0;
            // Bullet cards are added only when the attack targets a hero.
            if (m_AIPlayer.TargetCard != null && m_AIPlayer.TargetCard.Position == CardInfo.POSITION.HERO)
            {

                //チュートリアル用特殊仕込み
                int score = 0;
                if (m_AIPlayer.AttackCard != null)
                {
                    score += m_AIPlayer.AttackCard.Power;
                }
                for (int j = 0; j < m_AIPlayer.BulletCard.Count; j++)
                {
                    score += m_AIPlayer.BulletCard[j].ComboPower;
                }
                // If the attack card's power plus the combo power of the current bullet cards is
                // below the target's power, the first free combo card in hand is added. For
                // example, attack 5 and bullets 2 give 7, which is below 8, so a card is added.
                if (score < m_AIPlayer.TargetCard.Power)
                {
                    for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                    {
                        if (m_AIPlayer.HandCard[i].ComboCost <= 0)
                        {
                            log.Param[0] = (int)CardInfo.POSITION.HAND;     // [0]==入り口
                            log.Param[1] = i;                               // [1]==入り口のインデックス
                            break;
                        }
                    }
                }
            }

            yield return null;
            m_State = STATE.END;
        }

        // defense_powerが決定した後のログ
        protected override IEnumerator DefenseLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // Starts empty so that no cost flags are written when the defense uses a free combo
            // card.
            List<int> select_cost_index = new List<int>();
            log.LogType = PlayLogInfo.TYPE.DEFENSE_BULLET;

            //進化スキル使用チェック
            SkillBase evolution_skill = skill_flow.IsExecuteEvolutionSkill(m_AIPlayer.HeroCard.Card, m_AIPlayer);
            if (evolution_skill != null)
            {
                log.LogType = PlayLogInfo.TYPE.EVOLUTION;
            }

            if (log.LogType == PlayLogInfo.TYPE.DEFENSE_BULLET)
            {
                // スコア計算
                int defense_score = 0;
                // defense_score is the opponent's TargetCard power plus the combo power of the
                // AI's bullet cards.
                if (m_TargetPlayer.TargetCard != null)
                {
                    defense_score += m_TargetPlayer.TargetCard.Power;
                }
                for (int i = 0; i < m_AIPlayer.BulletCard.Count; i++)
                {
                    defense_score += m_AIPlayer.BulletCard[i].ComboPower;
                }

                // 防御値が低いだけデメリットが大きい場合は防御スキルを使う
                int score_penalty = m_TargetPlayer.AttackTotalPower - defense_score;
                if (score_penalty >= 0)
                {
                    // 加算チェック (ハンドに加算スキルがあった場合は使う)
                    defense_score = 0;
                    for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                    {
                        if (m_AIPlayer.HandCard[i].ComboCost <= 0 && !m_AIPlayer.HandCard[i].IsState(CardInfo.STATE.PRESSURE))
                        {
                            defense_score += m_AIPlayer.HandCard[i].ComboPower;
                        }
                    }
                    if (defense_score > score_penalty)
                    {
                        for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                        {
                            if (m_AIPlayer.HandCard[i].ComboCost <= 0 && !m_AIPlayer.HandCard[i].IsState(CardInfo.STATE.PRESSURE))
                            {
                                log.Param[0] = (int)CardInfo.POSITION.HAND;     // [0]==入り口
                                log.Param[1] = i;                               // [1]==入り口のインデックス
                                break;
                            }
                        }
                    }

                    // ロールを使うか確認
                    int select_cost = 0;
                    int select_power = 0;
                    // Characters are searched only when no free hand card was picked. A candidate
                    // needs ComboPower above the penalty and ComboCost within the selectable
                    // energy.
                    if (log.Param[0] == 0)
                    {
                        for (int i = 0; i < m_AIPlayer.CharacterCard.Count; i++)
                        {
                            if (m_AIPlayer.GetSelectableEnergyCount() >= m_AIPlayer.CharacterCard[i].ComboCost && m_AIPlayer.CharacterCard[i].ComboPower > score_penalty)
                            {
                                // Once a candidate is held, any card with higher power is skipped,
                                // so the search settles on the smallest adequate power, with ties
                                // going to the later card. With penalty 2 and powers 5, 3, 4 in
                                // order, the result is 3.
                                if (select_power > 0 && m_AIPlayer.CharacterCard[i].ComboPower > select_power)
                                {
                                    continue;
                                }

                                // select_cost_index is replaced only when this candidate is
                                // accepted, so the flags written later come from the selected
                                // card.
                                List<int> cost_index = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.CharacterCard[i], true);
                                if (m_AIPlayer.CharacterCard[i].ComboCost <= 0 || cost_index.Count > 0)
                                {
                                    select_cost_index = cost_index;
                                    select_cost = m_AIPlayer.CharacterCard[i].ComboCost;
                                    select_power = m_AIPlayer.CharacterCard[i].ComboPower;
                                    log.Param[0] = (int)CardInfo.POSITION.CHARACTER;     // [0]==入り口
                                    log.Param[1] = i;                               // [1]==入り口のインデックス
                                }
                            }
                        }
                    }

                    // The hand search runs unless a free hand card was already picked. It keeps
                    // select_power from the character search, so a hand card with power no higher
                    // than the chosen character's replaces it.
                    if (log.Param[0] != (int)CardInfo.POSITION.HAND)
                    {
                        for (int i = 0; i < m_AIPlayer.HandCard.Count; i++)
                        {
                            if (m_AIPlayer.HandCard[i].IsState(CardInfo.STATE.PRESSURE))
                            {
                                continue;
                            }
                            if (m_AIPlayer.GetSelectableEnergyCount() >= m_AIPlayer.HandCard[i].ComboCost && m_AIPlayer.HandCard[i].ComboPower > score_penalty)
                            {
                                if (select_power > 0 && m_AIPlayer.HandCard[i].ComboPower > select_power)
                                {
                                    continue;
                                }

                                List<int> cost_index = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[i], true);
                                if (m_AIPlayer.HandCard[i].ComboCost <= 0 || cost_index.Count > 0)
                                {
                                    select_cost_index = cost_index;
                                    select_cost = m_AIPlayer.HandCard[i].ComboCost;
                                    select_power = m_AIPlayer.HandCard[i].ComboPower;
                                    log.Param[0] = (int)CardInfo.POSITION.HAND;      // [0]==入り口
                                    log.Param[1] = i;                               // [1]==入り口のインデックス
                                }
                            }
                        }
                    }

                    // Cost flags are written for whichever hand card or character was finally
                    // chosen. A free hand card picked earlier leaves select_cost_index empty, so
                    // it adds no flags.
                    if (log.Param[0] == (int)CardInfo.POSITION.HAND || log.Param[0] == (int)CardInfo.POSITION.CHARACTER)
                    {
                        for (int i = 0; i < select_cost_index.Count; i++)
                        {
                            log.SetFlag(select_cost_index[i]);              // Flag==コストに使うエナジーのインデックス
                        }
                    }
                }

                // ログチェック
                if (log.Param[0] == 0)
                {
                    // Nothing chosen means no defense card is used, and the type becomes
                    // DEFENSE_END.
                    log.LogType = PlayLogInfo.TYPE.DEFENSE_END;
                }
            }

            yield return null;
            m_State = STATE.END;
        }

        //カウンター実行確認のログ
        protected override IEnumerator CounterAttackLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // The type is always COUNTER_EXEC; Param[2] set to 1 means a counter is used and 0
            // means it is not.
            log.LogType = PlayLogInfo.TYPE.COUNTER_EXEC;
            log.Param[2] = 0;
            List<int> select_cost_index = null;

            bool is_use = false;
            for (int i = 0; i < m_AIPlayer.HandCard.Count; ++i)
            {
                // Takes the first hand card with an ATTACK counter skill whose cost is payable. A
                // positive cost must also have returned payment indices.
                if (m_AIPlayer.HandCard[i].IsOwnCounterSkill(DefaultCounterBase.COUNTER_TYPE.ATTACK) && m_AIPlayer.IsOKPayCost(m_AIPlayer.HandCard[i]))
                {
                    select_cost_index = m_AIPlayer.GetPayCostCardList(m_AIPlayer.EnergyCard, m_AIPlayer.HandCard[i]);
                    if (select_cost_index.Count > 0 || m_AIPlayer.HandCard[i].Cost <= 0)
                    {
                        log.Param[2] = 1;
                        log.Param[0] = (int)CardInfo.POSITION.HAND;
                        log.Param[1] = i;
                        is_use = true;
                        break;
                    }
                }
            }

            // select_cost_index is read only when a card was chosen, so its null starting value is
            // never iterated.
            if(is_use)
            {
                for (int i = 0; i < select_cost_index.Count; i++)
                {
                    log.SetFlag(select_cost_index[i]);
                }
            }

            yield return null;
            m_State = STATE.END;
        }

        //カウンター置き場実行チェックのログ
        protected override IEnumerator CounterPlaceLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // No counter-place decision is made; the log is left unchanged.
            yield return null;
            m_State = STATE.END;
        }

        //ブロッカー実行確認のログ
        protected override IEnumerator BlockerSkillLog(PlayLogInfo log, SkillFlow skill_flow)
        {
            // The tutorial AI always declines the blocker skill, which it signals with Param[2] =
            // 0.
            log.LogType = PlayLogInfo.TYPE.BLOCKER_EXEC;
            log.Param[2] = 0;

            yield return null;
            m_State = STATE.END;
        }
    }
}
