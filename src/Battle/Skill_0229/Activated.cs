/*
 * Runs an activated main-phase skill as a per-frame state machine: the player discards one hand
 * card and draws one, then rests one unrested opposing character. IsExecute reports readiness
 * through SetReady and records the turn in which readiness was granted. Start prepares the
 * hand-drop flow and enters FADE. Each Update call then moves through at most one state. When
 * IsPlayPlayerLog is true, the chosen indexes are written into PlayLogInfo.Param and the log is
 * added once per run. Otherwise, the indexes are read from the log before each selection flow
 * starts. Stop and Reset return the machine to NONE.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0229
{
/// 起：手札1枚をドロップ置き場に置き、1枚ドローする。それから、相手のキャラ1体を選び、「休」状態にする。
public class Activated : SkillBase
{
    /// <summary>
    /// Flow runs FADE, HAND_DROP, DRAW, CHARA_REST, EXEC; END is not entered by any shown
    /// transition.
    /// </summary>
    private enum STATE
    {
        NONE,
        FADE,
        HAND_DROP,
        DRAW,
        CHARA_REST,
        EXEC,
        END,
    }
    public enum SKILL_PARAM_0229
    {
        /// <summary>
        /// Starting at BASE_PARAM.LAST places these slots after the base indexes in
        /// PlayLogInfo.Param, so SELECT_CHARACTER_INDEX is LAST + 1.
        /// </summary>
        SELECT_HAND_INDEX = BASE_PARAM.LAST,
        SELECT_CHARACTER_INDEX,
    }

    private const int DRAW_PARAM = 1;

    private STATE m_State = STATE.NONE;
    
    /// <summary>
    /// Turn number saved when readiness was granted; the default branch of IsExecute compares it
    /// against the current turn.
    /// </summary>
    private int m_ExecTurn = 0;

    private StateInfo m_StateInfo;

    private HandToDrop m_HandToDrop = new HandToDrop();
    private TargetCharaToRest m_TargetCharaToRest = new TargetCharaToRest();
    
    public Activated()
    {
    }

    public static SkillBase Create()
    {
        return new Activated();
    }

    public override SKILL_TYPE GetSkillType()
    {
        return SKILL_TYPE.ACTIVATED_MAIN;
    }
    
    public override void PlaySkillEffect()
    {   
        EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,Card.GetCardEffectRot(), 0);
    }

    public override bool IsPlayEffect()
    {
        return false;
    }

    /// <summary>
    /// True from a successful Start until Stop or Reset puts the state back to NONE.
    /// </summary>
    public override bool IsRunning( Player current_player, Player target_player )
    {
        return ( m_State != STATE.NONE );
    }
    
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
        switch( m_State )
        {
        case STATE.NONE:
            {
                //起
                if( !IsEnableSkill(current_player,target_player) )
                {
                    // Returns false without clearing the ready flag, unlike the checks below.
                    return false;
                }
                if( state_info.Phase != StateInfo.PHASE.MAIN )
                {
                    return SetReady( false );
                }
                if( !IsCurrentTurn(state_info,current_player) )
                {
                    return SetReady( false );
                }
                // Usable only from the hero slot, not from a character slot.
                if( Info.Position != CardInfo.POSITION.HERO )
                {
                    return SetReady( false );
                }
                // Needs at least one hand card to pay the discard cost.
                if( current_player.HandCard.Count > 0 )
                {
                    // The turn and state are saved only on the ready path, so m_ExecTurn always
                    // reflects the most recent turn in which the skill could start.
                    m_ExecTurn = state_info.Turn;
                    m_StateInfo = state_info;
                    return SetReady( true );
                }
                return SetReady( false );
                    
            }
        default:
            {
                // Stays ready only while the turn it started in is still going.
                if( m_ExecTurn == state_info.Turn )
                {
                    return SetReady(false);
                }
            }
            break;
        }

        // Reached only from the default branch when state_info.Turn differs from m_ExecTurn,
        // because the NONE case returns inside its block on every path.
        return true;
    }
    
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
        // Start works only from NONE; a second call while the skill is running stops it and
        // returns false, so nothing runs that frame.
        if( m_State == STATE.NONE )
        {
            PlayLogInfo = log;
            bool play_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
            //プレイヤーでない場合は情報取得
            if( !play_player )
            {
                // On replay the recorded hand index is preloaded before the flow starts, so the
                // same card is discarded.
                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0229.SELECT_HAND_INDEX];
            }
            
            m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
            m_HandToDrop.StartFlow(play_player);
            // The next Update call handles FADE, which fades the field in before the hand choice
            // is shown.
            m_State = STATE.FADE;
            // Readiness is cleared as soon as the skill starts, so IsExecute does not report it
            // again during this run.
            SetReady( false );
            return true;
        }
        
        Stop();
        return false;
    }
    

    public override bool Update(PhaseBase phase, Player current_player, Player target_player)
    {
        bool active_end = false;
        
        switch( m_State )
        {
        case STATE.FADE:
            {
                Field.Instance.m_FieldUI.FadeIn();
                m_State = STATE.HAND_DROP;
            }
            break;
        case STATE.HAND_DROP:
            {
                // UpdateFlow returns true once the discard is done; only then is the chosen index
                // saved, which lets a replay preload it in Start.
                if( m_HandToDrop.UpdateFlow(Info,current_player) )
                {
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0229.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                    }
                    // Fade out before drawing so the draw animation is visible.
                    Field.Instance.m_FieldUI.FadeOut();
                    
                    m_State = STATE.DRAW;
                }
            }
            break;
        case STATE.DRAW:
            {
                // The draw waits until the fade has finished.
                if( Field.Instance.m_FieldUI.IsFadeActive() )
                {
                    break;
                }
                //ドロー
                current_player.Deck.Draw( current_player.HandCard, 1 );

                //手札の属性更新
                for( int ii = 0; ii < current_player.HandCard.Count; ii++ )
                {
                    current_player.HandCard[ii].PosIndex = ii;
                    current_player.HandCard[ii].PosNum = current_player.HandCard.Count;
                    current_player.HandCard[ii].SetState(CardInfo.STATE.CONTROL,false);
                    current_player.HandCard[ii].SetState(CardInfo.STATE.MOVE,true);
                }
                
                Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false),current_player.HeroCard.PlayerType);
                // Drawing the last card can trigger a deck-out loss.
                phase.CheckDeckOut( current_player, target_player );
                // With the deck empty the rest step is skipped, but the log is still written so
                // the remote side stays in step.
                if( current_player.Deck.GetRestNum(false) <= 0 )
                {
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }
                    m_State = STATE.EXEC;
                }
                else
                {
                    //対象選択
                    int select_chara = 0;
                    // Counts the opposing characters that can be selected and raises each one to
                    // the BattleTop layer so it shows above the fade.
                    for( int jj = 0; jj < target_player.CharacterCard.Count; jj++ )
                    {
                        // Any unrested opposing character is a target, whatever its cost; the
                        // others are not dimmed here.
                        if( !target_player.CharacterCard[jj].IsState(CardInfo.STATE.REST) )
                        {
                            target_player.CharacterCard[jj].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
                            select_chara++;
                        }
                    }
                    if( select_chara > 0 )
                    {
                        Field.Instance.m_FieldUI.FadeIn();
                        bool play_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
                        if( !play_log )
                        {
                            // On replay, the recorded character index is put into slot 0 before
                            // StartFlow, so the same target is chosen.
                            m_TargetCharaToRest.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0229.SELECT_CHARACTER_INDEX];
                        }
                        // The flow is given this skill's card before it starts.
                        m_TargetCharaToRest.Card = Card;
                        m_TargetCharaToRest.StartFlow(play_log);
                        m_State = STATE.CHARA_REST;
                    }
                    else
                    {
                        // -1 marks that no target could be chosen.
                        PlayLogInfo.Param[(int)SKILL_PARAM_0229.SELECT_CHARACTER_INDEX] = -1;
                        if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                        {
                            PlayLog.Instance.AddLog( PlayLogInfo );
                            
                        }
                        m_State = STATE.EXEC;
                    }
                }
            }
            break;
        case STATE.CHARA_REST:
            {
                // The index is saved and the log is added only after the rest choice completes, so
                // the log holds both the hand and the character choice.
                if( m_TargetCharaToRest.UpdateFlow( Info, current_player, target_player) )
                {
                    if( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0229.SELECT_CHARACTER_INDEX] = m_TargetCharaToRest.m_SelectCharaIndex[0];
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }
                    m_State = STATE.EXEC;
                }
            }
            break;
        case STATE.EXEC:
            {
                // EXEC waits for any fade to end, then resets every opposing character to the
                // Default layer, including those raised in DRAW, and reports the skill as
                // finished.
                if( !Field.Instance.m_FieldUI.IsFadeActive() )
                {
                    for( int jj = 0; jj < target_player.CharacterCard.Count; jj++ )
                    {
                        target_player.CharacterCard[jj].Card.SetLayer(LayerMask.NameToLayer("Default"));
                    }
                    
                    active_end = true;
                }
            }
            break;
        // No shown transition sets END; if it were reached, Update would report completion at
        // once.
        case STATE.END:
            {
                active_end = true;
            }
            break;
        }
        
        return active_end;
    }
    
    public override void Stop()
    {
        // Only the state is reset; m_ExecTurn and both selection flows keep their values until the
        // next Start changes them.
        m_State = STATE.NONE;
    }
    
    public override void Reset()
    {
        Stop();
    }
}
}
}
