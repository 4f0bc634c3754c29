/*
 * Adds one to the owning card's strike count when its effect plays and takes the same one back
 * when it stops, on top of DefaultAttack. PlaySkillEffect and Stop each call
 * CheckUpdateStrikeParam, change Info.Strike by STRIKE_UP_PARAM and set IsUpdateParam, so the
 * count returns to its start only when every play is matched by one Stop.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_NA_0169
    {
        public class DoubleStrike : DefaultAttack
        {
            /// <summary>
            /// Single source for the raise, the undo and the value ExpectationStrike reports, so
            /// the three stay equal.
            /// </summary>
            const int STRIKE_UP_PARAM = 1;

            //---------------------------------------------------------------------
            /// <summary>
            /// DoubleStrike インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public DoubleStrike()
            {
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// DoubleStrike インスタンス作成
            /// </summary>
            //---------------------------------------------------------------------
            public static SkillBase Create()
            {
                DoubleStrike instance = new DoubleStrike();
                // Only this factory calls SetParam; an instance built with the bare constructor,
                // as the Skill_NA_0173 Activated skill does, skips this call.
                instance.SetParam(0, 0, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);

                return instance;
            }


            //---------------------------------------------------------------------
            /// <summary>
            /// スキルエフェクト再生
            /// </summary>
            //---------------------------------------------------------------------
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
                CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
                // Example: Strike 1 becomes 2 here, and Stop brings it back to 1.
                Info.Strike += STRIKE_UP_PARAM;
                Info.IsUpdateParam = true;
            }


			//---------------------------------------------------------------------
			/// <summary>
			/// 効果停止
			/// </summary>
			//---------------------------------------------------------------------
			public override void Stop()
			{
                CheckUpdateStrikeParam(aip, STRIKE_UP_PARAM);
                Info.Strike -= STRIKE_UP_PARAM;
                Info.IsUpdateParam = true;

                base.Stop();
			}


			//---------------------------------------------------------------------
			/// <summary>
			/// 効果予想ストライク数取得
			/// </summary>
			//---------------------------------------------------------------------
			override public int ExpectationStrike()
			{
                return STRIKE_UP_PARAM;
			}
        }
    }
}
