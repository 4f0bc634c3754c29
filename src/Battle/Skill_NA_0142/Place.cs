/*
 * Place skill that marks the player's other cards sharing this card's SysID with PRESSURE and
 * clears those marks when it stops. IsExecute moves from NONE straight to PLACE_EXEC, and Start
 * turns that into PRESSURE. The next Update marks the cards and moves to EXEC, and the Update
 * after that returns true. At end of turn IsExecute is true again in EXEC, and Start then calls
 * Stop, which relies on m_CurrentPlayer saved by an earlier Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0142
{
// 起置
public class Place : DefaultPlace
{
    private enum STATE
    {
        NONE = 0,
        PLACE,
        PLACE_EXEC,
        PRESSURE,
        EXEC,
        END,
    };

    private const int DRAW_NUM = 1;

    public Place() {}
    public static SkillBase Create()
    {
        return new Place();
    }
    //=========================================================================
    protected override bool IsSkillExecute()
    {
        if( !IsPlaceSkill( StateInfo ) ) { return false; }
        return true;
    }
    /// <summary>
    /// Reports an effect state only while the cards are being marked.
    /// </summary>
    protected override bool IsPlayEffectState() { return ( m_State == STATE.PRESSURE ); }
    //=========================================================================
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
        if( m_State == STATE.NONE )
        {
            if( !IsPlaceSkill( state_info ) ) { return false; }
            m_State = STATE.PLACE;
            m_State = STATE.PLACE_EXEC;
            return true;
        }

        if(      m_State == STATE.PLACE_EXEC ) { return true; }
        else if( m_State == STATE.EXEC       )
        {
            if( !IsEndTurn( state_info ) ) { return false; }
            return true;
        }

        return false;
    }
    //=========================================================================
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
    {
        // Saved on every Start because Stop reads the deck through it.
        m_CurrentPlayer = current_player;

        if( m_State == STATE.PLACE_EXEC )
        {
            m_State = STATE.PRESSURE;

            return true;
        }
        else if( m_State == STATE.EXEC )
        {
            Stop();

            return false;
        }

        return false;
    }
    //=========================================================================
    public override bool Update( PhaseBase phase, Player current_player, Player target_player )
    {
        bool is_end = false;

        switch( m_State )
        {
        case STATE.PRESSURE:
            // Skips this card itself and any copy in the CHARACTER position, so only the other
            // matching cards get PRESSURE.
            List<CardInfo> deck = current_player.Deck.GetCard( CardInfo.POSITION.NONE );
            for( int i = 0; i < deck.Count; i++ )
            {
                if( deck[i].UID == Info.UID ) { continue; }
                if( deck[i].Position == CardInfo.POSITION.CHARACTER ) { continue; }
                if( deck[i].SysID == Info.SysID ) { deck[i].SetState( CardInfo.STATE.PRESSURE, true ); }
            }
            m_State = STATE.EXEC;
            break;

        case STATE.EXEC:
            is_end = true;
            break;
        }

        return is_end;
    }
    //=========================================================================
    public override void Stop()
    {
        m_State = STATE.END;

        // Clears PRESSURE from every other card sharing this SysID, including any in the CHARACTER
        // position.
        List<CardInfo> deck = m_CurrentPlayer.Deck.GetCard( CardInfo.POSITION.NONE );
        for( int i = 0; i < deck.Count; i++ )
        {
            if( deck[i].UID == Info.UID ) { continue; }
            if( deck[i].SysID == Info.SysID ) { deck[i].SetState( CardInfo.STATE.PRESSURE, false ); }
        }
    }
    //=========================================================================
    public override void Reset() { m_State = STATE.NONE; }
    /// <summary>
    /// Parks the skill in END, where IsExecute returns false and Update does nothing.
    /// </summary>
    public override void AlreadyDone() { m_State = STATE.END; }
    //=========================================================================
    private STATE m_State;
    protected Player m_CurrentPlayer;
}
}
