/*
 * Implements a bullet skill that draws one card and then adds a 10000 power boost for the rest of
 * the turn. IsExecute moves an idle skill to BULLET_EXEC when the bullet conditions hold, Start
 * begins the draw, and Update moves from DECK_DRAW to UP_PARAM to END. m_UpCnt counts the boosts
 * applied. While it is above zero, IsExecute only waits for end of turn or for the card to leave
 * its effect position, and then PowerReset removes each boost and the skill returns to idle.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0651
{
  //◆[コスト3/フィールド]
  //◆このオーラの使用は1ターンに1回まで。
  //◆このオーラを使用した時、自分は手札を１枚引き、このターンの間、アタックパラメーターを＋10000。
  //◆効果終了時、このパラメーターを、－10000する。
  public class Bullet : DefaultBullet
  {
    enum STATE
    {
      NONE,

      BULLET_PLACE,
      BULLET_EXEC,
      DECK_DRAW,
      UP_PARAM,
 
      END,
    }

    const int DRAW_NUM   = 1;
    const int POWER_UP_PARAM = 10000;

    STATE m_State = STATE.NONE;

    Player m_CurrentPlayer;
    Player m_TargetPlayer;

    int m_UpCnt;

    DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();


    public static SkillBase Create()
    {
      Bullet skill = new Bullet();
      return skill;
    }

    protected override bool IsSkillExecute()
    {
      if( !IsBulletSkill( StateInfo ))  return( false );

      // The hero card's Color must also equal the string "1".
      if( m_CurrentPlayer.HeroCard.Color != "1" ) return( false );

      return( true );
    }

    protected override bool IsPlayEffectState()
    {
      return( m_State == STATE.DECK_DRAW );
    }

    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      // Returning false while a boost is active stops the skill from triggering again until the
      // boost has been removed.
      if( m_UpCnt > 0 )
      {
        if( IsEndTurn( state_info ) || IsEffectExitPos( Card.Info ))
        {
          PowerReset();
          m_State = STATE.NONE;
        }

        return( false );
      }

      if( m_State == STATE.NONE )
      {
        if( !IsBulletSkill( state_info ))  return( false );

        m_State = STATE.BULLET_EXEC;

        return( true );
      }

      if( m_State == STATE.BULLET_EXEC )
      {
        return( true );
      }

      return( false );
    }

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      m_CurrentPlayer = current_player;
      m_TargetPlayer  = target_player;

      if( m_State == STATE.BULLET_EXEC ) 
      {
        m_DeckDrawToHand.StartFlow( DRAW_NUM );
        m_State = STATE.DECK_DRAW;

        return( true );
      }

      return( false );
    }

    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = false;

      switch( m_State )
      {
        case STATE.DECK_DRAW:
        {
          if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ))
          {
            m_State = STATE.UP_PARAM;
          }
        }
        break;

        case STATE.UP_PARAM:
        {
          BattleFieldPowerUp( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, Card );

          ++m_UpCnt;
          m_State = STATE.END;
        }
        break;

        case STATE.END:
        {
          ret = true;
        }
        break;
      }

      return( ret ); 
    }

    /// <summary>
    /// Stop leaves the state at END rather than idle; only Reset or the IsExecute reset path sets
    /// NONE.
    /// </summary>
    public override void Stop()
    {
      m_State = STATE.END;
    }

    public override void Reset()
    {
      m_State = STATE.NONE;
    }

    /// <summary>
    /// Removes one 10000 boost per recorded application; with m_UpCnt of 1 it calls
    /// BattleFieldPowerDown once, and then it clears the count.
    /// </summary>
    void PowerReset()
    {
      for( int i=0; i<m_UpCnt; ++i )
      {
        BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, Card, is_effect:false );
      }

      m_UpCnt = 0;
    }
  }
}
