/*
 * Runs an automatic skill that fires when a card of the current player matching a
 * TARGET_CARD_CHARAID entry breaks an opposing character. The break can come from an attack or
 * from a skill. IsExecute checks both triggers while idle. Start then launches a DeckDrawToEnergy
 * flow for DRAW_NUM cards, and Update waits for that flow before finishing through END. The state
 * goes back to NONE on Reset, or when IsExecute sees the turn end while running.
 */
using UnityEngine;

namespace Battle
{
namespace Skill_0230
{
/// 自動：自分の孫悟空またはピッコロのキャラが相手のキャラを破壊した時、デッキの上から1枚エナジーに置く。
public class Automatic : SkillBase
{
    protected enum STATE
    {
        NONE,
        DRAW_ENERGY,
        END,
    }

    private const int DRAW_NUM = 1;

    private STATE m_State = STATE.NONE;
    
    /// <summary>
    /// Names checked with CardTable.IsContainChar against a CharaID; a match on any one of them is
    /// enough.
    /// </summary>
    private string[] TARGET_CARD_CHARAID = { "孫悟空","ピッコロ" };

    private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

    public Automatic()
    {
    }

    public static SkillBase Create()
    {
        return new Automatic();
    }    
    
    public override SKILL_TYPE GetSkillType()
    {
        return SKILL_TYPE.AUTOMATIC;
    }

    /// <summary>
    /// True only during DRAW_ENERGY, the step in which the deck-to-energy flow runs.
    /// </summary>
    public override bool IsPlayEffect()
    {
        return ( m_State == STATE.DRAW_ENERGY );
    }
    
    public override void PlaySkillEffect()
    {   
        EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC,Card.gameObject,new Vector3(0,0,0), 0);
    }

    
    /// <summary>
    /// While idle, the skill fires when it is enabled and either break check passes. While running,
    /// it returns to NONE at turn end, and in all other cases it returns false.
    /// </summary>
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
        switch( m_State )
        {
        case STATE.NONE:
            {
                if( !IsEnableSkill(current_player,target_player) )
                {
                    return false;
                }
                if( IsBattleBreak(state_info,current_player,target_player) ||  IsSkillBreak(state_info,current_player,target_player) )
                {
                    return true;
                }
            }
            break;
        default:
            {
                if( IsEndTurn(state_info) )
                {
                    m_State = STATE.NONE;
                    return false;
                }
            }
            break;
        }

        return false;
    }
    
    /// <summary>
    /// Starts only from NONE and returns false while the skill is already running.
    /// </summary>
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
        if( m_State == STATE.NONE )
        {
            m_DeckDrawToEnergy.StartFlow(DRAW_NUM);
            m_State = STATE.DRAW_ENERGY;
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Returns true on the call after the draw flow completes, because DRAW_ENERGY only switches to
    /// END and END reports completion. The state then stays END until Reset or turn end.
    /// </summary>
    public override bool Update(PhaseBase phase, Player current_player, Player target_player)
    {
        bool active_end = false;
        
        switch( m_State )
        {
        case STATE.DRAW_ENERGY:
            {
                if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) )
                {
                    m_State = STATE.END;
                }
            }
            break;
        case STATE.END:
            {
                active_end = true;
            }
            break;
        }
        
        return active_end;
    }
    
    public override void Reset()
    {
        m_State = STATE.NONE;
    }
    
    /// <summary>
    /// Attack case: IsAttackBreakSkill must pass for the attacking card, and that card's CharaID
    /// must match one of the names.
    /// </summary>
    private bool IsBattleBreak( StateInfo state_info, Player current_player, Player target_player )
    {
        if( !IsAttackBreakSkill(state_info,current_player,target_player,current_player.AttackCard) )
        {
            return false;
        }
        for( int ii = 0; ii < TARGET_CARD_CHARAID.Length ; ii++ )
        {
            if( CardTable.IsContainChar(current_player.AttackCard.CharaID,TARGET_CARD_CHARAID[ii],null) )
            {
                return true;
            }
        }

        return false;
    }
    private bool IsSkillBreak( StateInfo state_info, Player current_player, Player target_player )
    {
        //エナジーに置かれた相手のキャラ
        for( int ii = 0 ; ii < target_player.EnergyCard.Count; ii++ )
        {
            CardInfo breaked = target_player.EnergyCard[ii].IsAction(CardInfo.ACT_TYPE.BREAK);
            if( breaked != null )
            {
                if( breaked.PlayerType != current_player.HeroCard.PlayerType )
                {
                    continue;
                }
                if( target_player.EnergyCard[ii].PrePosition != CardInfo.POSITION.CHARACTER )
                {
                    continue;
                }
                
                if( breaked.IsAction(CardInfo.ACT_TYPE.BREAKING) == null )
                {
                    continue;
                }
                
                if( breaked.UID == Info.UID )
                {
                    continue;
                }
                
                //そのキャラが孫悟空またはピッコロの場合
                for( int kk = 0; kk < TARGET_CARD_CHARAID.Length ; kk++ )
                {
                    if( CardTable.IsContainChar(breaked.CharaID,TARGET_CARD_CHARAID[kk],null) )
                    {
                        return true;
                    }
                }
            }
        }
        
        return false;
    }
}
}
}
