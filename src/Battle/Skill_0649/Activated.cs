/*
 * Runs a battle-phase skill that first discards one of the owner's energy cards and then returns
 * one character or bullet of cost 3 or less from either field to hand. IsExecute readies it only
 * while the card is in the hero position and at least one energy card is present. Start moves to
 * E2D_IN, and Update walks through E2D_IN, E2D, BATTLE_BULLET_HAND and END. Each choice is written
 * into PlayLogInfo.Param on a local run and read back on a replay, so both sides make the same
 * selections. SetDim raises all field cards on both sides to the BattleTop layer and dims the
 * cards over the cost limit, and END undoes both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Battle;

namespace Battle.Skill_0649
{
  // ◆[コスト2/青/メガミ/チャージ]
  // ：「戦闘フェイズ」開始時、自分のエネルギー1枚を捨てる。
  // その場合、場にいるコスト3以下のキャラ・ゲスト1枚を手札に戻す。
  public class Activated : SkillBase
  {
    const int DROP_NUM = 1;

    const int SELECT_NUM    = 1;
    /// <summary>
    /// Cards with Cost at or below this value can be selected; higher-cost cards are dimmed.
    /// </summary>
    const int TARGET_LEVEL_BORDER = 3;

    /// <summary>
    /// Log slots for the discard count and discard indices, the target area, the chosen player's ID
    /// and the chosen index; discard indices are stored from slot 4 upward, one per discarded card.
    /// </summary>
    public enum SKILL_PARAM_0649
    {
      E2D_SELECT_NUM   = 3,
      E2D_SELECT_INDEX = 4,
      SELECT_AREA      = 5,
      SELECT_PLAYER    = 6,
      SELECT_INDEX     = 7,
    }

    enum STATE
    {
      NONE,

      E2D_IN,
      E2D,

      BATTLE_BULLET_HAND,

      EXEC,
      END,
    }

    STATE m_State = STATE.NONE;

    EnergyToDrop m_EnergyToDrop = new EnergyToDrop();

    BothCharaAndBulletToHand m_BothCBToHand = new BothCharaAndBulletToHand();

    public static SkillBase Create()
    {
      Activated skill = new Activated();
      return skill;
    }

    /// <summary>
    /// The effect is reported only in E2D_IN, which is between Start and the first Update.
    /// </summary>
    public override bool IsPlayEffect()
    {
      return( m_State == STATE.E2D_IN );
    }

    public override SKILL_TYPE GetSkillType()
    {
      return SKILL_TYPE.ACTIVATED_BATTLE;
    }

    public override void PlaySkillEffect()
    {
      if( m_State == STATE.E2D_IN )
      {
        EffectManager.Instance.Play(
          EffectManager.EFFECT.SKILL_EXEC,
          Card.gameObject,
          Card.GetCardEffectRot(),
          0.0f
        );
      }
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
        // Every failed check also clears the ready flag; in the defense phase the turn check uses
        // target_player instead of current_player.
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

        if( Info.Position != CardInfo.POSITION.HERO )  return( SetReady( false ));

        // At least DROP_NUM energy cards are needed to pay the discard, so an empty energy area
        // leaves the skill not ready.
        if( current_player.EnergyCard.Count < DROP_NUM ) return( SetReady( false ));

        return( SetReady( true ));
      }

      // After use, the skill stays out of NONE and returns true only at end of turn; Start then
      // finds a non-idle state and calls Stop, which makes the skill usable again.
      if( !IsEndTurn( state_info )) return( SetReady( false ));


      return( true );
    }

    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
      if( m_State == STATE.NONE )
      {
        SetReady( false );

        PlayLogInfo = log;

        m_State = STATE.E2D_IN;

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
        case STATE.E2D_IN:
        {
          bool is_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

          // Local runs require exactly DROP_NUM cards, and replays preload the logged count and
          // indices so the flow repeats the recorded discard.
          m_EnergyToDrop.TypeClear();

          if( is_player_log )
          {
            m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
            m_EnergyToDrop.SelectCardListFlow.NeedNum = DROP_NUM;
          }
          else
          {
            int selnum = PlayLogInfo.Param[(int)SKILL_PARAM_0649.E2D_SELECT_NUM];

            m_EnergyToDrop.m_SelectNum = selnum;

            for( int i=0; i<selnum; ++i )
            {
              m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0649.E2D_SELECT_INDEX + i] );
            }
          }

          m_EnergyToDrop.StartFlow( is_player_log, current_player, target_player, false );

          m_State = STATE.E2D;
        }
        break;

        case STATE.E2D:
        {
          if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Card.Info ))
          {
            bool is_player_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

            // The discard is written into the log here, but the log is added only after the return
            // step or when there is nothing to return.
            if( is_player_log )
            {
              int selnum = m_EnergyToDrop.m_SelectNum;

              PlayLogInfo.Param[(int)SKILL_PARAM_0649.E2D_SELECT_NUM] = selnum;

              for( int i=0; i<selnum; ++i )
              {
                PlayLogInfo.Param[(int)SKILL_PARAM_0649.E2D_SELECT_INDEX + i] = m_EnergyToDrop.m_SelectIndex[i];
              }
            }

            // SetDim reports whether any field card on either side costs 3 or less; if none does,
            // the return step is skipped.
            bool is_select_able = SetDim( current_player, target_player, true );

            if( is_select_able )
            {
              if( is_player_log )
              {
                Field.Instance.m_FieldUI.FadeIn( 0.4f );
              }
              else
              {
                m_BothCBToHand.m_TargetArea     = (BothCharaAndBulletToHand.TARGET_AREA)PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_AREA];
                // Unlike the index slots, SELECT_PLAYER holds a player ID, which is compared here
                // with current_player's ID.
                m_BothCBToHand.m_SelectedPlayer = PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_PLAYER] == current_player.Info.ID ? current_player : target_player;
                m_BothCBToHand.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_INDEX];
              }

              int select_num = SELECT_NUM;

              m_BothCBToHand.StartFlow( is_player_log, StateInfo, select_num, false, StateInfo.IsBattleChange );

              m_State = STATE.BATTLE_BULLET_HAND;
            }
            else
            {
              if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
              {
                  PlayLog.Instance.AddLog( PlayLogInfo );
              }
 
              m_State = STATE.END;
            }
          }
        }
        break;



        case STATE.BATTLE_BULLET_HAND:
        {
          // When the return flow finishes, a local run stores the area, the chosen player's ID and
          // the index, then adds the log.
          if( m_BothCBToHand.UpdateFlow( phase, Card.Info, current_player, target_player ))
          {
            if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ))
            {
              PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_AREA]  = (int)m_BothCBToHand.m_TargetArea;
              PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_PLAYER] = m_BothCBToHand.m_SelectedPlayer.Info.ID;
              PlayLogInfo.Param[(int)SKILL_PARAM_0649.SELECT_INDEX]  = m_BothCBToHand.m_SelectCharaIndex[0];

              PlayLog.Instance.AddLog( PlayLogInfo );
            }

            Field.Instance.m_FieldUI.FadeOut();

            m_State = STATE.END;
          }
        }
        break;

        case STATE.END:
        {
          // Restores the Default layer and clears dimming on every field card, whether or not a
          // card was returned.
          SetDim( current_player, target_player, false );

          ret = true;
        }
        break;
      }

      return( ret ); 
    }

    /// <summary>
    /// Only returns the skill to idle; layers and dimming are restored in END, not here.
    /// </summary>
    public override void Stop()
    {
      m_State = STATE.NONE;
    }

    bool IsSelectAbleBattle( Player player )
    {
      return( IsExistTargetCard( player.CharacterCard ));
    }

    bool IsSelectAbleBullet( Player player )
    {
      return( IsExistTargetCard( player.BulletCard ));
    }

    /// <summary>
    /// Returns true when any card in list costs 3 or less; an empty list returns false.
    /// </summary>
    bool IsExistTargetCard( List<CardInfo> list )
    {
      for( int i=0; i<list.Count; ++i )
      {
        if( list[i].Cost <= TARGET_LEVEL_BORDER )
        {
          return( true );
        }
      }

      return( false );
    }

    bool SetDim( Player current_player, Player target_player, bool flag )
    {
      bool selected = false;
      // Uses |= rather than a short-circuit operator, so every list gets its layer and dim update
      // even after a selectable card is found.
      selected |= SetListDim( current_player.CharacterCard, flag );
      selected |= SetListDim( current_player.BulletCard,    flag );
      selected |= SetListDim( target_player.CharacterCard,  flag );
      selected |= SetListDim( target_player.BulletCard,     flag );

      return( selected );
    }

    /// <summary>
    /// Moves every card to BattleTop when flag is true and back to Default when it is false, sets
    /// DIM to flag on cards above the cost limit and marks them for a parameter update. For
    /// example, costs 2 and 5 with flag true dim the cost 5 card and return true because of the
    /// cost 2 card.
    /// </summary>
    bool SetListDim( List<CardInfo> list, bool flag )
    {
      bool selected = false;
      for( int i=0; i<list.Count; ++i )
      {
        if( flag )
        {
          list[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ));
        }
        else
        {
          list[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ));
        }

        if( list[i].Cost > TARGET_LEVEL_BORDER )
        {
          list[i].SetState( CardInfo.STATE.DIM, flag );
          list[i].IsUpdateParam = true;
        }
        else
        {
          selected = true;
        }
      }

      return( selected );
    }
  }
}
