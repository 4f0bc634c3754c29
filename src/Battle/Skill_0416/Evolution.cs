/*
 * Evolution skill that configures DefaultEvolution with LEVEL_BORDER, DRAW_NUM and the HAND type,
 * and adds an AI score for when to use it. GetEvaluationDataList returns an empty list for human
 * players or when there is no state info. Otherwise it returns at most one entry, whose card_point
 * depends on the current phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    namespace Skill_0416
    {
        public class Evolution : DefaultEvolution
        {
            public const int LEVEL_BORDER = 3;
            public const int DRAW_NUM = 1;

            public Evolution()
            {
            }

            public static SkillBase Create()
            {
                Evolution evolution = new Evolution();
                evolution.SetParam(LEVEL_BORDER, DRAW_NUM, TYPE.HAND);
                return evolution;
            }

            public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList(Player ai_player, Player target_player, bool is_last)
            {
                List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();
                if ((ai_player.IsAI() && (base.StateInfo != null)))
                {
                    ThinkingRoutineBase.EvaluationData item = new ThinkingRoutineBase.EvaluationData();
                    item.SetDefault(ai_player);
                    switch (base.StateInfo.Phase)
                    {
                        case StateInfo.PHASE.MAIN:
                            // In the main phase the score is 5 when the opponent has fewer than
                            // two characters, or on the last evaluation when the AI has two or
                            // fewer life cards and fewer than two opposing characters are
                            // BREAK_DONE.
                            if (target_player.CharacterCard.Count < 2)
                            {
                                item.card_point = 5f;
                                list.Add(item);
                            }
                            else if (is_last && (ai_player.LifeCard.Count <= 2))
                            {
                                // Example: three opposing characters with two of them BREAK_DONE
                                // gives breakDoneNum 2, so no entry is added.
                                int breakDoneNum = 0;
                                for (int i = 0; i < target_player.CharacterCard.Count; i++)
                                {
                                    if (target_player.CharacterCard[i].IsState(CardInfo.STATE.BREAK_DONE))
                                    {
                                        breakDoneNum++;
                                    }
                                }
                                if (breakDoneNum < 2)
                                {
                                    item.card_point = 5f;
                                    list.Add(item);
                                }
                            }
                            break;

                        case StateInfo.PHASE.BATTLE:
                            // In the battle phase the default point rises by one while a character
                            // attacks and the card's second skill, SkillList[1], is running.
                            if (((ai_player.AttackCard != null) && (ai_player.AttackCard.Position == CardInfo.POSITION.CHARACTER)) && Info.SkillList[1].IsRunning(ai_player, target_player))
                            {
                                item.card_point++;
                                list.Add(item);
                            }
                            break;

                        case StateInfo.PHASE.DEFENSE:
                            // In the defense phase the AI must not be the turn player and must
                            // have two or fewer life cards.
                            if ((ai_player.Info.ID != base.StateInfo.GetCurrentPlayerID()) && (ai_player.LifeCard.Count <= 2))
                            {
                                item.card_point = 5f;
                                list.Add(item);
                            }
                            break;
                    }
                }
                return list;
            }
        }
    }
}
