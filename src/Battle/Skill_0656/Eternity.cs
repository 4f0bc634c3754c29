/*
 * Checks whether this card is in hand during the owner's battle phase or during a defense phase on
 * the opponent's turn, and marks itself active once in each such window. IsExecute saves the
 * latest StateInfo for Start and clears the effect flag on every call, so an effect set by Start
 * is reported only until the next check.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0656
{
  //◆［コスト0/青/メガミ/手札］【永】
  // :  自分の「戦闘フェイズ」か相手の「戦闘フェイズ」の防御時に手札にある場合、他の【永】を持つカードの使用が任意になる。
  // その場合、このカードを【捨てる】。
  public class Eternity : SkillBase
  {
    bool m_IsExecute;
    bool m_IsEffect;

    StateInfo m_StateInfo;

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
      return( m_IsEffect );
    }

    public override void PlaySkillEffect()
    {
      if( m_IsEffect )
      {
        EffectManager.Instance.Play(
          EffectManager.EFFECT.SKILL_EXEC,
          Card.gameObject,
          new Vector3( 0, 0, 0 ),
          0.0f
        );
      }
    }

    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      m_IsEffect = false;

      m_StateInfo = state_info;

      // Once active, the flag clears only when the turn has ended and the card is no longer in
      // hand.
      if( m_IsExecute ){
        if( IsEndTurn( state_info ) && Card.Info.Position != CardInfo.POSITION.HAND )
        {
          m_IsExecute = false;
        }

        return( false );
      }

      if( Info.Position != CardInfo.POSITION.HAND ) return( false );

      if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE ) return( false );

      if( state_info.Phase == StateInfo.PHASE.BATTLE )
      {
        if( !IsCurrentTurn( state_info, current_player )) return( false );
      }
      else 
      {
        if( IsCurrentTurn( state_info, current_player )) return( false );
      }

      return( true );
    }

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      if( !m_IsExecute )
      {
        // The effect is shown only when the state's play player is current_player, and Start
        // always returns false.
        m_IsEffect = (m_StateInfo.PlayPlayerID == current_player.Info.ID);
        m_IsExecute = true;
      }

      return( false );
    }

    public override void Stop()
    {
      m_IsExecute = false;
    }
  }
}
