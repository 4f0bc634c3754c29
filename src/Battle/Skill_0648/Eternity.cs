/*
 * Gives the owner a continuous 5000 power boost during the owner's turn. IsExecute returns true
 * only while the skill is inactive and enabled, the turn has not ended and it is the owner's turn.
 * Start then marks the skill active once, Update applies the boost and finishes, and Stop removes
 * the boost.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0648
{
  //◆［コスト2/青/メガミ/チャージ］【永】：自分のターンの間、アタック＋5000。
  public class Eternity : SkillBase
  {
    const int POWER_UP_PARAM = 5000;

    bool m_IsExecute;

    Player m_CurrentPlayer;

    public static SkillBase Create()
    {
      Eternity skill = new Eternity();
      return skill;
    }

    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.ETERNITY;
    }

    public override bool IsPlayEffect()
    {
      return( m_IsExecute );
    }

    public override void PlaySkillEffect()
    {
      EffectManager.Instance.Play(
        EffectManager.EFFECT.SKILL_EXEC,
        Card.gameObject,
        new Vector3( 0, 0, 0 ),
        0.0f
      );
    }

    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      // While active, the skill never asks to run again; at end of turn, or once it is no longer
      // enabled, it removes the boost through Stop.
      if( m_IsExecute ){
        if( IsEndTurn( state_info ) || !IsEnableSkill( current_player, target_player ) ) 
        {
          Stop();
          m_IsExecute = false;
        }
        return( false );
      }

      if( !IsEnableSkill( current_player, target_player )) return( false );

      if( IsEndTurn( state_info )) return( false );

      if( !IsCurrentTurn( state_info, current_player )) return( false );

      return( true );
    }

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      // Stored so that Update and Stop boost and restore the same player.
      m_CurrentPlayer = current_player;

      if( !m_IsExecute )
      {
        m_IsExecute = true;
  
        return( true );
      }

      return( false );
    }

    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = true;

      CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );

      return( ret ); 
    }

    public override void Stop()
    {
      CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, is_effect:false );

      m_IsExecute = false;
    }
  }
}
