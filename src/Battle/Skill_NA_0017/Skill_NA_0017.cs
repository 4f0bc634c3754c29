/*
 * Holds three skills. Upgrade and Automatic are bare SkillBase factories with no overrides.
 * DoubleStrike grants one extra strike while active: PlaySkillEffect adds one to Info.Strike and
 * flags the card for a parameter refresh, and Stop subtracts one before base.Stop, so each
 * apply-and-stop pair leaves the count unchanged.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_NA_0017
{
public class Upgrade : SkillBase
   {
   	public static SkillBase Create()
      {
      	return new Upgrade();
      }
   }
public class DoubleStrike : DefaultAttack
   {
        const int STRIKE_UP_PARAM = 1;
        
        //--ID--------------------------------------------------------------------------
        
        //------------------------------------------------------------------
        public static SkillBase Create()
        {
            DoubleStrike instance = new DoubleStrike();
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
        	// Each call adds one with no guard; two calls without a Stop would add two, for
        	// example Strike 1 becoming 3.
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
            
            // Runs after the strike is restored, so the base cleanup sees the original count.
            base.Stop();
        }
        
        //-------------------------------------------------------------------------------
        //   ストライク数　元のストライク数に追加で何回攻撃するか？予想用.
        public override int ExpectationStrike()
        {
            // Reports +1 for prediction, matching the increment applied in PlaySkillEffect.
            return STRIKE_UP_PARAM;
        }
   }
   
public class Automatic : SkillBase
   {
   	public static SkillBase Create()
      {
      	return new Automatic();
      }
   }
}
