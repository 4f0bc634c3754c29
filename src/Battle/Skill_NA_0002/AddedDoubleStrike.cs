/*
 * Attaches one extra strike to a card while the skill is active. PlaySkillEffect raises
 * Info.Strike by one and flags the card for a parameter refresh, and Stop lowers it by one before
 * the base Stop, so each paired call leaves the count as it was. ExpectationStrike reports the
 * same +1 for prediction.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0002
{
public class AddedDoubleStrike : DefaultAttack
   {
        const int STRIKE_UP_PARAM = 1;
        
        //--ID--------------------------------------------------------------------------
        
        //------------------------------------------------------------------
        public static SkillBase Create()
        {
            AddedDoubleStrike instance = new AddedDoubleStrike();
            instance.SetParam(0,0,TARGET_TYPE.LEADER,0,DRAW_TYPE.HAND);
            return instance;
        }
        //------------------------------------------------------------------
        //   スキル効果再生
        public override void PlaySkillEffect()
        {
            EffectManager.Instance.Play (
                EffectManager.EFFECT.SKILL_EXEC ,
                Card.gameObject ,
                Card.GetCardEffectRot() ,
                0.0f
                );
                
            //ストライク加算効果　加算.
            CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
        	// Each call adds one with no guard; for example Strike 1 becomes 2, and a matching
        	// Stop returns it to 1.
        	Info.Strike ++;
            Info.IsUpdateParam = true;
        }
        
        //------------------------------------------------------------------
        //   停止
        public override void Stop ()
        {
            //ストライク加算効果　減算.
            CheckUpdateStrikeParam( aip , STRIKE_UP_PARAM );
        	Info.Strike --;
            Info.IsUpdateParam = true;
            
            // The strike is restored before base.Stop runs.
            base.Stop();
        }
        
        //-------------------------------------------------------------------------------
        //   ストライク数　元のストライク数に追加で何回攻撃するか？予想用.
        public override int ExpectationStrike()
        {
            return STRIKE_UP_PARAM;
        }
   }
                
}
