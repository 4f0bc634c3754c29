/*
 * Replaces the default attack flow with two steps: the top three deck cards go to the drop area,
 * and then the last three drop entries are checked for two character matches. A TARGET_POWERUP_ID
 * match adds the configured 13000 power to the owner's field, and a TARGET_STRIKEUP_ID match
 * raises this card's Strike by 2. Flags record each boost so Stop reverses exactly what was
 * applied.
 */
using UnityEngine;
using Battle;

namespace Battle.Skill_0650
{
  //◆[コスト3/青/メガミ/チャージ]：
  // 登場時/自分のデッキの上から3枚をドロップ置き場に置き、その中に【孫悟空】があるなら、
  // アタック＋13000。【ベジータ】があるなら、このオーラのストライクを＋2。
  public class Attack : DefaultAttack
  {
    const int HEAD_DRAW_NUM     = 3;
    const int POWER_UP_PARAM    = 13000;
    const int UP_STRIKE         = 2;
    readonly string TARGET_POWERUP_ID  = "孫悟空";
    readonly string TARGET_STRIKEUP_ID = "ベジータ";

    DeckDrawToDrop m_DeckDrawToDrop = new DeckDrawToDrop();

    bool m_IsPowerUp;
    bool m_IsStrikeUp;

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

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      aip = current_player;

      if( m_DefState == DEF_STATE.NONE ) 
      {
        m_DeckDrawToDrop.StartFlow( HEAD_DRAW_NUM );

        m_DefState = DEF_STATE.DRAW;

        return( true );
      }

      Stop();
      return( false );
    }

    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = false;

      switch( m_DefState )
      {
        case DEF_STATE.DRAW:
        {
          if( m_DeckDrawToDrop.UpdateFlow( phase, current_player, target_player ))
          {
            m_DefState = DEF_STATE.UP;
          }
        }
        break;

        case DEF_STATE.UP:
        {

          bool is_getup_power_up = false;
          bool is_getup_strike_up = false;

          // Reads the last three drop entries as the cards just moved; with 10 drop cards it
          // checks indices 9, 8 and 7.
          int index = current_player.DropCard.Count-1;

          for( int i=0; i<HEAD_DRAW_NUM; ++i )
          {
            string char_id = current_player.DropCard[index - i].CharaID;

            if( CardTable.IsContainChar( char_id, TARGET_POWERUP_ID )) 
            {
              is_getup_power_up = true;
            }  

            if( CardTable.IsContainChar( char_id, TARGET_STRIKEUP_ID )) 
            {
              is_getup_strike_up = true;
            }  
          }

          // m_UpParam is 13000 here, set by SetParam; a value of zero would skip the power boost.
          if( m_UpParam > 0 && is_getup_power_up )
          {
            CommonFieldPowerUp( aip, m_UpParam );

            m_IsPowerUp = true;
          }

          if( is_getup_strike_up )
          {
            CheckUpdateStrikeParam( aip, UP_STRIKE );

            Info.Strike += UP_STRIKE;

            Info.IsUpdateParam = true;

            m_IsStrikeUp = true;
          }

          ret = true;

          // The switch has no UP_WAITING case, so moving there stops the checks and boosts from
          // running again.
          m_DefState = DEF_STATE.UP_WAITING;
        }
        break;
      }

      return( ret ); 

    }

    public override void Stop()
    {
      if( m_IsStrikeUp ) 
      {
        CheckUpdateStrikeParam( aip, UP_STRIKE );

        Info.Strike -= UP_STRIKE;

        Info.IsUpdateParam = true;

        m_IsStrikeUp = false;
      }

      if( m_IsPowerUp ) 
      {
        CommonFieldPowerDown( aip, m_UpParam, is_effect:false );

        m_IsPowerUp = false;
      }

      m_DefState = DEF_STATE.NONE;
    }
  }
}
