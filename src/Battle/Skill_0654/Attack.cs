/*
 * Adds a life-damage step to the default attack, which is set up with a 3000 power boost and no
 * draw. Update passes control to the inherited logic until m_DefState reaches UP_WAITING. It then
 * compares life counts and, when the owner is behind by at least 2, runs a LifeDamage flow of 1
 * before reporting completion.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0654
{
  //◆アタック/アタック＋3000。このオーラが登場した時、相手よりライフが2以上少ないなら、
  // 「ライフ−１の処理を行う。」。
  public class Attack : DefaultAttack
  {
    enum STATE
    {
      IN,

      LIFE_DAMAGE,
      END,
    }

    const int POWER_UP_PARAM = 3000;
    const int LIFE_DIFF_BORDER = 2;
    const int LIFE_DAMAGE_PARAM = 1;

    STATE m_State;

    LifeDamage m_LifeDamage = new LifeDamage();

    public static SkillBase Create()
    {
      Attack skill = new Attack();

      skill.SetParam
      (
        0,
        POWER_UP_PARAM,
        DefaultAttack.TARGET_TYPE.NONE,
        0,
        DefaultAttack.DRAW_TYPE.HAND
      );

      return skill;
    }

    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = false;
      if( m_DefState != DEF_STATE.UP_WAITING )
      {
        base.Update( phase, current_player, target_player ); 
      }
      else
      {
        switch( m_State )
        {
          case STATE.IN:
          {
            // Example: an opponent with 5 life and an owner with 3 gives diff 2 and triggers the
            // damage, while 4 against 3 gives 1 and goes straight to END.
            int diff = target_player.LifeCard.Count - current_player.LifeCard.Count;
            if( diff >= LIFE_DIFF_BORDER )
            {
              m_LifeDamage.StartFlow( LIFE_DAMAGE_PARAM );
              m_State = STATE.LIFE_DAMAGE;
            }
            else
            {
              m_State = STATE.END;
            }
          }
          break;

          case STATE.LIFE_DAMAGE:
          {
            if( m_LifeDamage.UpdateFlow( phase, Card.Info, current_player, target_player ))
            {
              m_State = STATE.END;
            }
          }
          break;
            
       
          case STATE.END:
          {
            ret = true;
          }
          break;
        }
      }

      return( ret );
    }

    public override void Stop()
    {
      // Setting IN, the first enum value, lets the life check run again on the next use.
      m_State = STATE.IN;
      base.Stop();
    }

    public override void Reset()
    {
      Stop();
    }
  }
}
