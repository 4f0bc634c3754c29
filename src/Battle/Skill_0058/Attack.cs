/*
 * Attack skill that fires only when a card in current_player's drop zone matches TARGET_CHARA_ID.
 * IsExecute is polled. m_IsAttackDone limits the drop-zone scan to one per pass, and a match sets
 * m_IsExecute, which keeps returning true until IsEffectExitPos holds and Stop clears both flags.
 * After a failed scan, a call made in the current battle phase or at an exit position with
 * m_DefState NONE clears the flags for a fresh check. Any m_DefState other than NONE returns true.
 */
using UnityEngine;

namespace Battle.Skill_0058
{
  /// <summary>
  /// 攻撃制御
  /// </summary>
  public class Attack : DefaultAttack
  {
    // ドロー数
    private const int          DRAW_PARAM               = 0;
    // パワー
    private const int          POWER_UP_PARAM           = 8000;
    // 条件チェック用キャラID
    private const string TARGET_CHARA_ID = "ブルマ";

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

        // ドロップに対象キャラがいる時に発動する
        for( int i = 0; i < current_player.DropCard.Count; ++i )
        {
          if( CardTable.IsContainChar( current_player.DropCard[ i ].CharaID, TARGET_CHARA_ID ) )
          {
            m_IsExecute = true;
            return (true);
          }
        }

        return (false);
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
      // Both flags are cleared before base.Stop so the drop zone is scanned again on the next
      // attack.
      m_IsAttackDone = false;
      m_IsExecute    = false;
      base.Stop();
    }
  }
}
