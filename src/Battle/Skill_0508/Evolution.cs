/*
 * Builds an evolution skill on DefaultEvolution. Its factory passes a life border of 3, a draw
 * count of 1 and the HAND type to SetParam. Its AI evaluation returns one entry built from the
 * player's defaults.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_0508
    {
        // root 0508       : 進化 相手のライフが３枚以下のとき1枚を引く
        public class Evolution : DefaultEvolution
        {
            private const int DRAW_NUM     = 1;
            private const int LIFE_BORDER  = 3;
            
            //============================================================
            //============================================================
            public static SkillBase Create()
            {
                Evolution skill = new Evolution();
                skill.SetParam( LIFE_BORDER, DRAW_NUM, TYPE.HAND );
                return skill;
            }

            //============================================================
            //============================================================
            public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player, bool is_last )
            {
                // Returns a one-element list whatever target_player and is_last are.
                List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();
                
                ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
                
                data.SetDefault(ai_player);
                
                // Set after SetDefault, so this value replaces whatever card_point SetDefault
                // filled in.
                data.card_point = 3.0f;
                
                list.Add( data );

                return list;
            }
        }
    }
}
