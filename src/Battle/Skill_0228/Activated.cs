/*
 * Runs this card's activated main-phase skill as a state machine. IsExecute decides in NONE
 * whether the skill may be offered, Start picks a path from the play log, and Update advances one
 * step per call. When IsPlayPlayerLog is true, the path goes through IN and SELECT, where one
 * energy card is chosen in a list. Otherwise CONNECT_WAITING reads the choice back from
 * PlayLogInfo.Param and moves that card directly. Both paths meet in ENERGY_TO_DROP, then go
 * through CHARA_REST when there is a target, and finish in EXEC; Stop and Reset return the machine
 * to NONE.
 */
using UnityEngine;
using System;

namespace Battle
{
namespace Skill_0228
{
/// 起：エナジー置き場のカード１枚をドロップ置き場に置き、相手のコスト１以下のキャラ１体を選び、「休」状態にする。
public class Activated : SkillBase
{
    /// <summary>
    /// Steps of Update. NONE means idle, and IsRunning reports true for every other value. The
    /// CONNECT_* steps serve the path replayed from the log; IN and SELECT serve the interactive
    /// path.
    /// </summary>
    protected enum STATE
    {
        NONE,
        CONNECT_WAITING,
        CONNECT_MOVE,
        IN,
        SELECT,
        ENERGY_TO_DROP,
        CHARA_REST,
        EXEC,
    }
    /// <summary>
    /// Indices into PlayLogInfo.Param, numbered from BASE_PARAM.LAST so they follow the base
    /// skill's entries. The interactive path writes them and the replay path reads them back.
    /// </summary>
    protected enum SKILL_PARAM_0228
    {
        SELECT_NUM = BASE_PARAM.LAST,
        SELECT_INDEX,
        SELECT_CHARACTER_INDEX,
    }
    protected enum END_TYPE
    {
        TURN,
        BATTLE,
    }

    private const int LEVEL_BORDER = 1;
    
    /// <summary>
    /// Leaves NONE only in Start and returns to NONE only through Stop, which Reset also calls.
    /// </summary>
    protected STATE m_State = STATE.NONE;
    
    protected int m_ExecTurn = 0;

    protected StateInfo m_StateInfo;
    protected Player m_CurrentPlayer;
    protected Player m_TargetPlayer;

    /// <summary>
    /// Count of energy cards chosen; the selection list is set to need exactly one (NeedNum = 1).
    /// </summary>
    protected int m_SelectNum;
    protected Card m_SelectCard;
    /// <summary>
    /// Helper flow that rests one target character. Its m_SelectCharaIndex[0] carries the chosen
    /// character index to and from the log.
    /// </summary>
    private TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest();

    public Activated()
    {
    }

    public static SkillBase Create()
    {
        return new Activated();
    }
    
    /// <summary>
    /// True only in IN, the first step of the interactive path, so the effect is tied to that path.
    /// </summary>
    public override bool IsPlayEffect()
    {
        return ( m_State == STATE.IN );
    }
    
    public override SKILL_TYPE GetSkillType()
    {
        return SKILL_TYPE.ACTIVATED_MAIN;
    }

    public override void PlaySkillEffect()
    {   
        if( m_State == STATE.IN )
        {
            EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot(), 0);
        }
    }
    public override bool IsRunning( Player current_player, Player target_player )
    {
        return ( m_State != STATE.NONE );
    }
    /// <summary>
    /// Keeps m_StateInfo for later use. In NONE, every check must pass before the skill is marked
    /// ready: the skill is enabled, it is the current player's turn, the card is in the CHARACTER
    /// or HERO position, the phase is MAIN, and there is at least one energy card to pay the cost.
    /// </summary>
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
        m_StateInfo = state_info;
        
        switch( m_State )
        {
        case STATE.NONE:
            {
                if( !IsEnableSkill( current_player, target_player ) )
                {
                    return SetReady( false );
                }
                //"起"
                if( !IsCurrentTurn(state_info,current_player) )
                {
                    return SetReady( false );
                }
                if( ( Info.Position != CardInfo.POSITION.CHARACTER ) && ( Info.Position != CardInfo.POSITION.HERO ) )
                {
                    return SetReady( false );
                }
                if( ( state_info.Phase != StateInfo.PHASE.MAIN )  )
                {
                    return SetReady( false );
                }
                if( ( current_player.EnergyCard.Count < 1 )  )
                {
                    return SetReady( false );
                }
                
                m_ExecTurn = state_info.Turn;
                return SetReady( true );
            }
        default:
            {
                // While running, readiness is cleared and SetReady's result is returned unless
                // IsEndTurn is true; in that case the method returns true.
                if( !IsEndTurn( state_info ) )
                {
                    return SetReady( false );
                }
            }
            break;
        }
        return true;
    }
    
    /// <summary>
    /// Only starts from NONE. A call while the skill is already running stops it and returns false
    /// instead.
    /// </summary>
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
        m_CurrentPlayer = current_player;
        m_TargetPlayer = target_player;
        
        
        if( m_State == STATE.NONE )
        {
            // Readiness is cleared as soon as the skill starts.
            SetReady( false );

            PlayLogInfo = log;
            // A true result goes to the interactive selection in IN. A false result replays the
            // stored choice, starting from CONNECT_WAITING.
            m_State = ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ) ? STATE.IN : STATE.CONNECT_WAITING;

            return true;
        }
        
        Stop();
        return false;
    }

    /// <summary>
    /// Returns true only from EXEC, once the field fade is no longer active; every other step
    /// returns false.
    /// </summary>
    public override bool Update(PhaseBase phase, Player current_player, Player target_player)
    {
        bool active_end = false;
        switch( m_State )
        {
        case STATE.CONNECT_WAITING:
            {
                //対象取得
                m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_NUM];
                
                int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_INDEX];
                // Replay path: the logged index picks the energy card. It is marked DROP at the
                // end of the drop pile and flagged MOVE; for example, with 3 cards already dropped
                // it gets PosIndex 3. The lists themselves are updated later, in ENERGY_TO_DROP.
                m_SelectCard = current_player.EnergyCard[select_index].Card;
                m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
                m_SelectCard.Info.PosIndex = current_player.DropCard.Count;
                m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL,false);
                m_SelectCard.Info.SetState(CardInfo.STATE.HIDE,false);
                m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
                
                m_State = STATE.CONNECT_MOVE;
            }
            break;
        case STATE.CONNECT_MOVE:
            {
                // Stays in this step on each call until the card's MOVE state flag has been
                // cleared.
                if( m_SelectCard.Info.IsState(CardInfo.STATE.MOVE) )
                {
                    break;
                }
                m_State = STATE.ENERGY_TO_DROP;
            }
            break;
        case STATE.IN:
            {
                //セレクト
                Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Drop") );
                Field.Instance.m_FieldUI.SetConfirmWindowActive( true, null );
                Field.Instance.m_SelectCardListFlow.TypeClear();    //種類クリア
                Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);    //必要な枚数を選択します
                Field.Instance.m_SelectCardListFlow.NeedNum = 1;    
                
                // Opens the list over the current player's ENERGY cards, asking for exactly one
                // card, and ends the hand scroll list while the choice is made.
                Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );
                Field.Instance.m_HandScrollList.End();
                
                m_State = STATE.SELECT;
            }
            break;
        case STATE.SELECT:
            {
                //対象を選ぶ
                if( Field.Instance.m_SelectCardListFlow.Update() )
                {
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false, null);
                    Field.Instance.m_SelectCardListFlow.OutDrop( delegate
                    {
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {
                            // Logs the count and the chosen card's list index. This is the same
                            // index that CONNECT_WAITING reads back on the replay path.
                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_NUM] = m_SelectNum;
                            for( int yy = 0; yy < m_SelectNum; yy++ )
                            {
                                m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(yy);
                                PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_INDEX] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(yy);
                            }
                        }
                        
                        m_State = STATE.ENERGY_TO_DROP;
                    } );
                }
            }
            break;
        case STATE.ENERGY_TO_DROP:
            {
                //ドロップ置き場に移動
                int moved_num = current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP, null );
                int deleted_num = current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY ); //エナジー置き場からとる
                
                Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
                Field.Instance.DropParamUpdate(current_player.DropCard.Count,Info.PlayerType);
                
                //対象選択
                int select_chara = 0;
                // A target character is eligible when its cost, floored at 0, is at most 1 and it
                // is not already resting. Eligible cards move to the BattleTop layer and the rest
                // are dimmed. For example, costs -1, 1 and 2 give eligible, eligible and dimmed.
                for( int jj = 0; jj < target_player.CharacterCard.Count; jj++ )
                {
                    CardInfo chara_card = target_player.CharacterCard[jj];
                    if( (Math.Max(0,chara_card.Cost) <= 1) && !chara_card.IsState(CardInfo.STATE.REST) )
                    {
                        chara_card.Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                        select_chara++;
                    }
                    else
                    {
                        chara_card.SetState( CardInfo.STATE.DIM );
                    }
                }
                if( select_chara > 0 )
                {
                    Field.Instance.m_FieldUI.FadeIn();
                    bool play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                    // On the replay path, the logged character index is loaded into the helper
                    // before its flow starts, so the same target is used.
                    if( !play_log )
                    {
                        m_TargetCharaToRest.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_CHARACTER_INDEX];
                    }
                    m_TargetCharaToRest.Card = Card;
                    m_TargetCharaToRest.StartFlow(play_log);
                    m_State = STATE.CHARA_REST;
                }
                else
                {
                    // With no eligible target, -1 is logged as the character index, CHARA_REST is
                    // skipped, and on the interactive path the log is added here.
                    PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_CHARACTER_INDEX] = -1;
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        PlayLog.Instance.AddLog( PlayLogInfo );
                        
                    }
                    m_State = STATE.EXEC;
                }
            }
            break;
        case STATE.CHARA_REST:
            {
                // When the rest flow finishes, the interactive path stores the chosen index and
                // adds the log. On each interactive run the log is added either here or in the
                // no-target branch, never both.
                if( m_TargetCharaToRest.UpdateFlow( Info, current_player, target_player) )
                {
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0228.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex[0];
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }
                    m_State = STATE.EXEC;
                }
            }
            break;
        case STATE.EXEC:
            {
                if( !Field.Instance.m_FieldUI.IsFadeActive() )
                {
                    // Undoes the marking from ENERGY_TO_DROP on every target character: each
                    // returns to the Default layer and has DIM cleared.
                    for( int jj = 0; jj < target_player.CharacterCard.Count; jj++ )
                    {
                        target_player.CharacterCard[jj].Card.SetLayer(LayerMask.NameToLayer("Default"));
                        target_player.CharacterCard[jj].SetState( CardInfo.STATE.DIM,false );
                    }
                    
                    active_end = true;
                }
            }
            break;
        }
        return active_end;
    }
    
    /// <summary>
    /// Clears readiness and returns the machine to NONE.
    /// </summary>
    public override void Stop()
    {
        IsReady = false;
        m_State = STATE.NONE;
    }
    
    public override void Reset()
    {
        Stop();
    }
}
}
}
