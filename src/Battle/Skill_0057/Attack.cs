/*
 * Attack skill that fires only when the opponent has no character cards. IsExecute is polled.
 * m_IsAttackDone makes the attack check and the opponent check run once per pass. A true result
 * then sets m_IsExecute, and later calls keep returning true until IsEffectExitPos holds, at which
 * point Stop clears both flags. After a failed check, a call made during the current battle phase
 * or at an exit position with m_DefState NONE clears the flags so that the next call checks again.
 * Any m_DefState other than NONE returns true.
 */
using UnityEngine;

namespace Battle.Skill_0057
{
  /// <summary>
  /// 攻撃制御
  /// </summary>
  public class Attack : DefaultAttack
  {
    // ドロー数
    private const int    DRAW_PARAM   = 0;
    // パワー
    private const int    POWER_UP_PARAM    = 10000;

    bool                        m_IsAttackDone;
    bool                        m_IsExecute;

    // コンストラクタ
    public Attack() : base()
    {
    }

    // 生成
    public static SkillBase Create()
    {
      Attack skill = new Attack();
      skill.SetParam( DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND );
      
      return skill;
    }

    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
      if( m_DefState == DEF_STATE.NONE && (m_IsAttackDone == false) )
      {
        if( IsExecuteAttackSkill( state_info, current_player ) == false )
        {
          return (false);
        }

        m_IsAttackDone = true;

        // ネガティブダークネス対象は相手がキャラクターを場に置いてない時に発動する
        if( target_player.CharacterCard.Count > 0 )
        {
          return (false);
        }
        
        m_IsExecute = true;
        return (true);
      }
      
      if( m_DefState == DEF_STATE.NONE && m_IsExecute )
      {
        if( IsEffectExitPos( this.Info ) )
        {
          Stop();
          return (false);
        }
        
        return (true);
      }
      
      
      if( IsCurrentBattlePhase( state_info, current_player ) == false && IsEffectExitPos( this.Info ) == false )
      {
        return (false);
      }
      
      if( m_DefState == DEF_STATE.NONE )
      {
        m_IsAttackDone = false;
        m_IsExecute    = false;
        return (false);
      }
      
      return (true);
    }

    // スキルフロー強制終了
    public override void Stop()
    {
      // Both flags are cleared before base.Stop, so the next pass evaluates the trigger again.
      m_IsAttackDone = false;
      m_IsExecute    = false;
      base.Stop();
    }
  }
}
