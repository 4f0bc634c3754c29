/*
 * Runs a battle-phase activated skill as a small state machine. IsExecute readies it when the
 * owner holds a hand card matching TARGET_CHARA_ID. Start then begins a hand-discard flow, and
 * Update fades in the field, waits for the discard and adds a 10000 power boost. The discard
 * choice goes through the play log: a local run writes the chosen hand index into the log, and a
 * replayed run reads it back before the flow starts. m_State also records whether the boost is in
 * place, because it stays at UP_PARAM after the boost and PowerReset only reverses from that
 * state.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0647
{
  //◆[コスト1/青/メガミ/チャージ]：「戦闘フェイズ」開始時、手札の【孫悟空】を1枚捨てる。
  // その場合、アタック＋10000。
  public class Activated_Battle : SkillBase
  {
    const int POWER_UP_PARAM = 10000;

    STATE m_State = STATE.NONE;

    Player m_CurrentPlayer;
    Player m_TargetPlayer;

    string TARGET_CHARA_ID = "孫悟空";

    HandToDrop m_HandToDrop = new HandToDrop();

    /// <summary>
    /// NONE means idle and lets IsExecute look for a new trigger; any other value makes IsRunning
    /// report true until Stop sets NONE again.
    /// </summary>
    enum STATE
    {
      NONE,
      FADE,		// フィールド フェイド
      HAND_DROP,	// 捨てる手札選択
      UP_PARAM,		// パワーアップ
      END,
    }

    public enum Skill_0647
    {
      /// <summary>
      /// Index into PlayLogInfo.Param where the discarded hand card's index is stored and replayed.
      /// </summary>
      SELECT_HAND_INDEX = 3,

    }

    public static SkillBase Create()
    {
      Activated_Battle skill = new Activated_Battle();
      return skill;
    }

    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.ACTIVATED_BATTLE;
    }

    public override void PlaySkillEffect()
    {
      EffectManager.Instance.Play(
        EffectManager.EFFECT.SKILL_EXEC,
        Card.gameObject,
        Card.GetCardEffectRot(),
        0.0f
      );
    }

    public override bool IsPlayEffect()
    {
      return( false );
    }

    public override bool IsRunning( Player current_player, Player target_player )
    {
      if( m_State != STATE.NONE ) return( true );
      return( false );
    }

    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      if( m_State == STATE.NONE )
      {
        // Every failed check also clears the ready flag through SetReady(false); in the defense
        // phase the turn check uses target_player instead of current_player.
        if( !IsEnableSkill( current_player, target_player )) return( SetReady( false ));

        if( state_info.Phase != StateInfo.PHASE.BATTLE
        &&  state_info.Phase != StateInfo.PHASE.DEFENSE ) return( SetReady( false ));

        if( state_info.Phase != StateInfo.PHASE.DEFENSE )
        {
          if( !IsCurrentTurn( state_info, current_player  )) return( SetReady( false ));
        }
        else
        {
          if( !IsCurrentTurn( state_info, target_player  )) return( SetReady( false ));
        }

        // Ready only if at least one hand card's character matches TARGET_CHARA_ID; an empty hand
        // falls through to not ready.
        for( int i=0; i<current_player.HandCard.Count; ++i )
        {
          if( CardTable.IsContainChar( current_player.HandCard[i].CharaID, TARGET_CHARA_ID )) return( SetReady( true ));
        }

        return( SetReady( false ));

      }

      // After the skill has run, a new battle phase for this player removes the boost left over
      // from earlier.
      if( IsCurrentBattlePhase( state_info, current_player )) 
      {
        PowerReset();
      }

      // Returning true at end of turn lets Start be called again, and because m_State is no longer
      // NONE, Start then calls Stop to reverse the boost and return to idle.
      if( IsEndTurn( state_info ))
      {
        return( true );
      }

      return( SetReady( false ));
    }

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      m_CurrentPlayer = current_player;
      m_TargetPlayer  = target_player;

      if( m_State == STATE.NONE ) 
      {
        PlayLogInfo = log;

        bool is_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

        // A log not made by the local player is being replayed, so the hand index comes from it
        // instead of from a selection.
        if( !is_player_log )
        {  
          m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)Skill_0647.SELECT_HAND_INDEX];

        }

        m_HandToDrop.TargetType = HandToDrop.TARGET.CHARA;
        m_HandToDrop.CharaID    = TARGET_CHARA_ID;

        m_HandToDrop.StartFlow( is_player_log );

        m_State = STATE.FADE;

        SetReady( false );

        return( true );
      }

      Stop();
      return( false );
    }


    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = false;

      switch( m_State )
      {
        case STATE.FADE:
        {
          Field.Instance.m_FieldUI.FadeIn( 0.4f );

          m_State = STATE.HAND_DROP;
        }
        break;

        case STATE.HAND_DROP:
        {
          // UpdateFlow returns true once the discard is done; on a local run the chosen index is
          // written into the log before the log is added.
          if( m_HandToDrop.UpdateFlow( Info, current_player ))
          {
            Field.Instance.m_FieldUI.FadeOut();

            if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
            {
              PlayLogInfo.Param[(int)Skill_0647.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;

              PlayLog.Instance.AddLog( PlayLogInfo );
            }

            m_State = STATE.UP_PARAM;
          }
        }
        break;

        case STATE.UP_PARAM:
        {
          // m_State is left at UP_PARAM after the boost so PowerReset can tell that a boost must
          // be reversed.
          BattleFieldPowerUp( StateInfo, current_player, target_player, POWER_UP_PARAM );

          ret = true;
        }
        break;
      }

      return( ret ); 
    }

    public override void Stop()
    {
      PowerReset();

      m_State = STATE.NONE;
    }

    public override void Reset()
    {
      PowerReset();
    }

    /// <summary>
    /// Removes the 10000 boost without an effect only when in UP_PARAM, then moves to END, so later
    /// calls from Stop, Reset or IsExecute do not remove it a second time.
    /// </summary>
    void PowerReset()
    {
      if( m_State == STATE.UP_PARAM )
      {
        BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, is_effect:false );

        m_State = STATE.END;
      }
    }
  }
}
