/*
 * Extends the default attack with a step that sends one character from either side's field back to
 * hand, kept in step between both sides through the play log. Start picks the first state: the
 * active turn player goes straight to IN, and the other player waits in CONNECT_WAITING for the
 * selection log. Update hands control to the inherited attack logic while m_DefState is below UP
 * and the skill is not waiting, and after that runs its own states. IN raises every field
 * character to the BattleTop layer and starts the selection, BATTLE_TO_HAND records the pick, EXEC
 * restores the Default layer, and END reports completion.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_0648
{
  //◆[コスト2/青/メガミ/チャージ]：
  // アタック/相手か自分の場にいるキャラ１枚を手札に戻す。
  public class Attack : DefaultAttack
  {
    const int DRAW_PARAM = 1;
    const int POWER_UP_PARAM = 0;

    const int SELECT_NUM = 1;

    enum SELECT_PLAYER
    {
      CURRENT,
      TARGET,
    }

    enum AREA_TYPE
    {
      NONE,
      PLAYER,
      ENEMY,
    }

    /// <summary>
    /// Slots in PlayLogInfo.Param: SELECT_PLAYER holds 0 for the current player and 1 for the
    /// other, SELECT_CHARACTER_NUM is 1 when a card was chosen and 0 when none was, and
    /// SELECT_CHARACTER_INDEX holds the chosen field index.
    /// </summary>
    enum SKILL_PARAM_0648
    {
      SELECT_PLAYER          = 3,
      SELECT_CHARACTER_NUM   = 4,
      SELECT_CHARACTER_INDEX = 5,
    };

    enum STATE
    {
      CONNECT_WAITING,

      IN,

      BATTLE_TO_HAND,
      EXEC,

      END,
    }

    STATE m_State = STATE.CONNECT_WAITING;
    
    BothCharaToHand     m_BothCharaToHand     = new BothCharaToHand();

    public static SkillBase Create()
    {
      Attack skill = new Attack();

      skill.SetParam
      (
        DRAW_PARAM,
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
        // Builds a new queue from m_DrawParamList each time the attack starts, so the inherited
        // draw steps consume a fresh sequence.
        m_DrawParamQueue = new Queue<DrawParam>( m_DrawParamList );

        m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.IN : STATE.CONNECT_WAITING;

        m_DefState = DEF_STATE.DRAW;


        return( true );
      }

      Stop();
      return( false );
    }

    public override bool Update( PhaseBase phase,  Player current_player, Player target_player )
    {
      bool ret = false;

      // The waiting state is left out so a waiting player does not run the inherited steps before
      // the log arrives; this depends on DEF_STATE values before UP comparing lower.
      if( m_DefState < DEF_STATE.UP
      &&  m_State != STATE.CONNECT_WAITING )
      {
        base.Update( phase, current_player, target_player );
      }
      else
      {
        switch( m_State )
        {

          case STATE.CONNECT_WAITING:
          {
            // Outside PvP, a skill log that picks the current player's side is built from a cloned
            // StateInfo and added to the log.
            if( !Setting.Instance.m_IsPvp )
            {
              var p = new PlayLogInfo( StateInfo.Clone() );
              p.LogStateInfo.PlayPlayerID = current_player.Info.ID;
              p.LogType = PlayLogInfo.TYPE.SKILL;
              p.Param[(int)SKILL_PARAM_0648.SELECT_PLAYER] = (int)SELECT_PLAYER.CURRENT;

              PlayLog.Instance.AddLog( p );
            }

            // The clock runs for this card's player while waiting and is stopped as soon as a log
            // entry is read.
            if( ChessClock.Instance.IsStop() ) ChessClock.Instance.CountStart( Info.PlayerType );

            var log = PlayLog.Instance.GetLog();
            if( log != null )
            {
              ChessClock.Instance.StopTime();

              // A skill log with SELECT_CHARACTER_NUM of 0 means nothing was picked, so selection
              // is skipped and only EXEC's layer restore runs; other log types go to the phase's
              // common handler, and the wait continues.
              if( log.LogType == PlayLogInfo.TYPE.SKILL )
              {
                PlayLogInfo = log;

                if( PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_CHARACTER_NUM] != 0 )
                {
                  m_State = STATE.IN;
                }
                else
                {
                  m_State = STATE.EXEC;
                }
              }
              else
              {
                phase.CommonPlayLogSetting( log );
              }
            }
          }
          break;

          case STATE.IN:
          {
            // The active player starts a new skill log to fill in; the other side keeps the log it
            // received.
            if( IsActiveTurnPlayer( StateInfo, current_player ))
            {
              PlayLogInfo = new PlayLogInfo( StateInfo );
              PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
            }

            int cnt = 0;

            // cnt counts the characters on both fields, and each one is moved to the BattleTop
            // layer for the selection.
            for( int i=0; i<current_player.CharacterCard.Count; ++i )
            {
              current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ));

              ++cnt;
            }

            for( int i=0; i<target_player.CharacterCard.Count; ++i )
            {
              target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ));

              ++cnt;
            }
 
            bool is_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

            if( cnt > 0 )
            {
              // On a replay the pick is preset: SELECT_PLAYER 0 maps to current_player and any
              // other value maps to target_player.
              if( !is_player_log )
              {
                m_BothCharaToHand.m_SelectedPlayer = (PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_PLAYER]==0 ? current_player : target_player);
                m_BothCharaToHand.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_CHARACTER_INDEX];
              }
              else
              {
                Field.Instance.m_FieldUI.FadeIn( 0.4f );
              }

              int selnum = SELECT_NUM;

              m_BothCharaToHand.StartFlow( is_player_log, selnum, true, true );
   
              m_State = STATE.BATTLE_TO_HAND;
            }
            else
            {
              // With no characters on either field, a local run still adds its log, and EXEC is
              // skipped because no card was raised.
              if( is_player_log ) PlayLog.Instance.AddLog( PlayLogInfo );
              m_State = STATE.END;
            }
          }
          break;

          case STATE.BATTLE_TO_HAND:
          {
            if( m_BothCharaToHand.UpdateFlow( Card.Info, current_player, target_player ))
            {
              Field.Instance.m_FieldUI.FadeOut();

              if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
              {
                if( m_BothCharaToHand.m_SelectCard[0] != null )
                {
                  // The player is stored as 0 or 1 relative to current_player, which matches how
                  // IN decodes it.
                  PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_PLAYER] = (m_BothCharaToHand.m_SelectedPlayer.Info.ID==current_player.Info.ID ? 0 : 1);
                  PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_CHARACTER_NUM] = 1;
                  PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_CHARACTER_INDEX] = m_BothCharaToHand.m_SelectCharaIndex[0];
                }
                else
                {
                  PlayLogInfo.Param[(int)SKILL_PARAM_0648.SELECT_CHARACTER_NUM] = 0;
                }

                PlayLog.Instance.AddLog( PlayLogInfo );
              }

              m_State = STATE.EXEC;
            }
          }
          break;

          case STATE.EXEC:
          {
            // Puts every field character on both sides back on the Default layer, undoing what IN
            // did.
            for( int i=0; i<current_player.CharacterCard.Count; ++i )
            {
              current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ));
            }

            for( int i=0; i<target_player.CharacterCard.Count; ++i )
            {
              target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ));
            }
 
            m_State = STATE.END;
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
 }
}
