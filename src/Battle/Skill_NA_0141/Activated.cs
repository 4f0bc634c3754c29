/*
 * Runs an activated main-phase skill as a state machine that Update advances one step per call.
 * The player pays one energy, discards one hand card through m_MultiHandToDrop, and may move up to
 * one matching deck card into play through m_DeckToBattle, followed by an interrupt-skill check.
 * When IsPlayPlayerLog is true, each choice goes through the UI. Otherwise the choices are
 * replayed from PlayLogInfo.Param, which AIPlayLog fills for a computer player. IsExecute gates
 * the start, Start picks the first state, and Stop returns m_State to NONE so the skill can be
 * used again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0141
{
// アクティブ1
public class Activated : SkillBase
{
    /// <summary>
    /// Offsets into PlayLogInfo.Param. Slot 3 holds the paid energy card, slot 4 the discarded hand
    /// card and slot 5 the deck card, with -1 meaning no choice.
    /// </summary>
    public enum SKILL_PARAM_SUB
    {
        SELECT_ENERGY_INDEX_1 = 3,
        SELECT_HAND_INDEX_1,    // 使用
        SELECT_DECK_INDEX_1,    // 使用
    };
	//=========================================================================
	private enum STATE
	{
		/// <summary>
		/// NONE is the only idle value. Any other state, END included, makes IsRunning true.
		/// </summary>
		NONE = 0,
        ENERGY_IN,            // エネルギー投入
        ENERGY_SELECT,        // エネルギー投入の実行
                                // 使用
        HAND_TO_DROP,
        DECK_TO_BATTLE,       // デッキトップから場に出す
                                // 使用
        CONNECT_WAITING,

        FADE_OUT,

        SKILL_CHECK,
        SKILL_UPDATE,

        END,
	};

	private const int SELECT_NUM = 1;   // デッキトップから選択できる最大枚数
    /// <summary>
    /// Minimum hand size for the skill to be ready, since the run discards one card.
    /// </summary>
    private const int HAND_DROP = 1;
    /// <summary>
    /// Number of energy slots replayed from the log. A value of 1 means only Param[3] is read.
    /// </summary>
    private const int ENERGY_PAY_COST = 1;
    /// <summary>
    /// Character ID given to the deck selection filter with a count of 1.
    /// </summary>
    private const string TARGET_CHARA_ID = "チライ:Br";
    private const int TARGET_ENERGY_COST = 2;

    public Activated() {}
	/// <summary>
	/// Factory returning a new instance, so each card keeps its own state and flow objects.
	/// </summary>
	public static SkillBase Create()
	{
		return new Activated();
	}

    public override SKILL_TYPE GetSkillType()    { return SKILL_TYPE.ACTIVATED_MAIN; }
    public override void PlaySkillEffect()
    {
        EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot() );
    }
    public override bool IsPlayEffect() { return false; }
    public override bool IsRunning( Player current_player, Player target_player )
    {
        if( m_State != STATE.NONE ) { return true; }
        return false;
    }
    public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
    {
        if( m_State == STATE.NONE )
        {
            // A hero with SysID "135" blocks the skill once two or more character cards are out.
            if( current_player.HeroCard.SysID == "135" &&
                current_player.GetCharacterCardCount() >= 2 ) { return SetReady( false ); }
            if( !IsEnableSkill( current_player, target_player ) ) { return SetReady( false ); }

            // フェイズチェック
            if( state_info.Phase != StateInfo.PHASE.MAIN ) { return SetReady( false ); }

            // ターンチェック
            if( !IsCurrentTurn( state_info, current_player ) ) { return SetReady( false ); }

            // 自分のカードかチェック
            if( Info.Position != CardInfo.POSITION.CHARACTER ) { return SetReady( false ); }

            // Refuses when the character row already holds CHARA_PLACE_MAX cards.
            if( current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX ) { return SetReady( false ); }
            if( current_player.HandCard.Count < HAND_DROP ) { return SetReady( false ); }
            // Builds the same single-entry cost (1 under key "3") that ENERGY_IN later asks for,
            // so the two must change together.
            CardInfo.CostInfo cost_info = new CardInfo.CostInfo();
            cost_info.Set( "3", 1 );
            if( BattleUtility.IsExistPayCost( current_player.EnergyCard, cost_info, true ) ) { return SetReady( true ); }
            return SetReady( false );
        }

        // After the skill has left NONE, IsExecute returns true only when IsEndTurn holds, and
        // clears readiness otherwise.
        if( !IsEndTurn( state_info ) ) { return SetReady( false ); }

        return true;
    }
    public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
        // A fresh start stores the log and uses this card's own info as the paying card.
        if( m_State == STATE.NONE )
        {
            PlayLogInfo = log;
            m_SelectCard = Info;
            
            // The operating player pays right away. The other side waits in CONNECT_WAITING for
            // the log that carries the choices.
            if( IsOperationPlayer( StateInfo, current_player ) ) { m_State = STATE.ENERGY_IN;      }
            else                                                 { m_State = STATE.CONNECT_WAITING; }
    
            SetReady( false );
            
            return true;
        }

        // Calling Start while the skill is already running stops it and returns false.
        Stop();

        return false;
	}
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{
		bool is_end = false;

        switch( m_State )
        {
        case STATE.ENERGY_IN:
            {
                // エネルギーの投入
                CardInfo.CostInfo cost_info = new CardInfo.CostInfo();
                cost_info.Set( "3", 1 );

                // If IsPlayPlayerLog is true, the energy is chosen through m_EnergyPayFlow.
                // Otherwise the choices are replayed from Param.
                bool is_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                if( is_log )
                {
                    Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                    Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
                    m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, cost_info );
                    m_State = STATE.ENERGY_SELECT;
                }
                else
                {
                    // With ENERGY_PAY_COST = 1, only Param[3] is read. An index of -1, or one at
                    // or past EnergyCard.Count, is skipped.
                    for( int i = 0; i < Activated.ENERGY_PAY_COST; ++ i )
                    {
                        int index = PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1 + i];
                        if( index < 0 || index >= current_player.EnergyCard.Count ) { continue; }
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.REST   , true  );
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.CONTROL, false );
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.MOVE   , true  );
                    }
                    Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

                    // A hand index in Param[4] is queued for a non-interactive drop of one card.
                    // With -1 the run ends right after payment, and the deck step is never
                    // reached.
                    if( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] != -1 )
                    {
                        m_MultiHandToDrop.Clear();
                        m_MultiHandToDrop.m_SelectHandIndex.Add( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] );
                        m_MultiHandToDrop.StartFlow( false, 1 );
                        m_State = STATE.HAND_TO_DROP;
                    }
                    else { m_State = STATE.END; }
                }
            }
            break;

        case STATE.ENERGY_SELECT:
            {
                // Starts this player's clock if it is stopped, so choosing the energy is timed.
                if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) { SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType ); }

                // エネルギーの選択
                bool is_ok = Field.Instance.m_IsNextClick;
                // Polled with the current next-click flag until the pay flow reports COMPLETE.
                PhaseBase.EnergyPayFlow.ENERGY_PAY select_flow = m_EnergyPayFlow.Update( is_ok, false );
                if( select_flow == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE )
                {
                    // 選択終了
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                    // In the interactive path the character row is renumbered right after payment,
                    // before the discard. PosIndex runs 0 to Count-1 and PosNum equals Count.
                    for( int i = 0; i < current_player.CharacterCard.Count; ++i )
                    {
                        current_player.CharacterCard[i].PosIndex = i;
                        current_player.CharacterCard[i].PosNum   = current_player.CharacterCard.Count;
                        current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE   , true );
                        current_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
                    }

                    m_MultiHandToDrop.Clear();
                    // Fades the field in over 0.4 seconds before the player picks the one hand
                    // card to drop. HAND_TO_DROP fades it out again.
                    Field.Instance.m_FieldUI.FadeIn( 0.4f );
                    m_MultiHandToDrop.StartFlow( true, 1 );
                    m_State = STATE.HAND_TO_DROP;
                }
            }
            break;

        case STATE.HAND_TO_DROP:
            {
                // Polled until the drop flow reports done, and only then is the deck step
                // prepared.
                bool is_update_ok = m_MultiHandToDrop.UpdateFlow( Info, current_player );
                if( is_update_ok ) 
                {
                    // カットイン演出
                    Field.Instance.m_FieldUI.FadeOut( null, 0.0f );

                    // m_DeckToBattle is reused across activations, so its types are cleared before
                    // either branch sets it up.
                    m_DeckToBattle.TypeClear();

                    bool is_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                    if( is_log )
                    {
                        Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_MIN_MAX );
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_CHARA );
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_LEVEL );

                        // Filters for the interactive pick: 0 to SELECT_NUM cards, TARGET_CHARA_ID
                        // with count 1, and level border 2.
                        m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                        m_DeckToBattle.SelectCardListFlow.MaxNum = Activated.SELECT_NUM;
                        m_DeckToBattle.SelectCardListFlow.AddTargetCharaID( Activated.TARGET_CHARA_ID, 1 );
                        m_DeckToBattle.SelectCardListFlow.TargetLevelBorder = 2;
                        m_DeckToBattle.StartFlow( is_log, current_player, target_player );
                        m_State = STATE.DECK_TO_BATTLE;
                    }
                    else
                    {
                        // デッキからセットできるかどうかチェックを行う.
                        if( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 )
                        {
                            // Replays the deck index from Param[5] with is_log false. A -1 value
                            // ends the run without a shuffle or an interrupt check.
                            m_DeckToBattle.m_SelectNum = Activated.SELECT_NUM;
                            m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] );
                            m_DeckToBattle.StartFlow( is_log, current_player, target_player );
                            m_State = STATE.DECK_TO_BATTLE;
                        }
                        else { m_State = STATE.END; }
                    }
                }
            }
            break;

        case STATE.DECK_TO_BATTLE:
            {
                // DECK_TO_BATTLE waits here until UpdateFlow reports that the deck flow has
                // finished.
                bool is_end_battle = m_DeckToBattle.UpdateFlow( phase, StateInfo, Card.Info );
                if( is_end_battle )
                {
                    // Renumbers the character row again after the deck flow. For example, three
                    // characters get PosIndex 0, 1, 2 and PosNum 3, each set to MOVE with CONTROL
                    // cleared.
                    for( int i = 0; i < current_player.CharacterCard.Count; ++i )
                    {
                        current_player.CharacterCard[i].PosIndex = i;
                        current_player.CharacterCard[i].PosNum   = current_player.CharacterCard.Count;
                        current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE   , true );
                        current_player.CharacterCard[i].SetState( CardInfo.STATE.CONTROL, false );
                    }
                    // The deck is shuffled only after the selection has finished.
                    current_player.Deck.Shuffle();
                    m_State = STATE.SKILL_CHECK;
                }
            }
            break;

        // @ PvP用. 相手の反応待ち
        case STATE.CONNECT_WAITING:
            {
                // デバッグ
                if( !Setting.Instance.m_IsPvp )
                {
                    // Outside PvP, ThinkingOtherSkill builds the other side's log locally and
                    // queues it, so the wait below can finish.
                    PlayLogInfo new_info = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill( current_player, this );
                    if( new_info != null ) { PlayLog.Instance.AddLog( new_info ); }
                }

                // While waiting, the opponent's clock runs.
                if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() ) { SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType ); }

                // A SKILL log becomes PlayLogInfo and moves the run to ENERGY_IN for replay. Any
                // other log type goes to phase.CommonPlayLogSetting, and the wait continues.
                PlayLogInfo log = PlayLog.Instance.GetLog();
                if( log != null )
                {
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

                    if( log.LogType == PlayLogInfo.TYPE.SKILL )
                    {
                        PlayLogInfo = log;
                        m_State = STATE.ENERGY_IN;
                    }
                    else { phase.CommonPlayLogSetting( log ); }
                }
            }
            break;

        case STATE.FADE_OUT:
            {
                // Moves on only once the field fade is no longer active.
                if( !Field.Instance.m_FieldUI.IsFadeActive() )
                {
                    m_State = STATE.END;
                }
            }
            break;

        case STATE.SKILL_CHECK:
            {
                // An m_SelectNum of -1 left by the deck flow ends the run without checking for
                // interrupt skills.
                if( m_DeckToBattle.m_SelectNum == -1 )
                {
                    m_State = STATE.END;
                    break;
                }

                // If another skill can interrupt, its counter flow starts here and SKILL_UPDATE
                // polls UpdateCounter until it reports done.
                if( m_SkillFlow.CheckInterruptSkill( StateInfo, current_player, target_player ) )
                {
                    m_SkillFlow.StartAppearCounter( phase, StateInfo, current_player, target_player );
                    m_State = STATE.SKILL_UPDATE;
                }
                else { m_State = STATE.END; }
            }
            break;

        case STATE.SKILL_UPDATE:
            {
                bool is_ok = m_SkillFlow.UpdateCounter();
                if( is_ok ) { m_State = STATE.END; }
            }
            break;

        case STATE.END:
            {
                // END returns true on every call until Stop runs.
                is_end = true;
            }
            break;
        }

        return is_end;
	}
	public override void Stop()
	{
        // Going back to NONE makes IsRunning false and makes IsExecute check the start conditions
        // again.
        m_State = STATE.NONE;
	}
	public override void Reset()
	{
		Stop();
	}

    public override void AIPlayLog( PlayLogInfo ai_log, Player current_player, Player target_player )
    {
        base.AIPlayLog( ai_log, current_player, target_player );
        
        // Every slot starts at -1, so a choice the AI cannot make replays as nothing.
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = -1;
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

        List<CardInfo> select_energy = new List<CardInfo>( current_player.EnergyCard );
        select_energy.RemoveAll( info => {return ( info.IsSelectableEnergy() == false );} );
        // The energy pick is the first selectable energy card with Color "3". Its PosIndex goes
        // into slot 3.
        CardInfo find_color = select_energy.Find( x => x.Color == "3" );
        if( find_color != null ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = find_color.PosIndex; select_energy.Remove( find_color ); }

        /// コスト確保
        List<CardInfo> select_hand = new List<CardInfo>( current_player.HandCard );
        // Keeps every hand card except SysID "136" and "137" as a discard candidate.
        // select_hand_num is the smaller of 1 and the candidate count, so at most the first
        // candidate's PosIndex is written to slot 4.
        select_hand.RemoveAll( info => {return ( !IsKeyCard(info) );} );
        int select_hand_num = ( 1 < select_hand.Count ) ? ( 1 ) : ( select_hand.Count );
        for( int i = 0; i < select_hand_num; ++ i )
        {
            ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] = select_hand[i].PosIndex;
            break;
        }

        // A deck card is chosen only after a discard was chosen, matching the replay, which ends
        // when slot 4 is -1.
        if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_HAND_INDEX_1] != -1 )
        {
            List<CardInfo> select_deck = new List<CardInfo>( current_player.Deck.GetCard( CardInfo.POSITION.DECK ) );
            int find_deck_index = -1;
            
            // 優先順位1. 果実狙い
            if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1 )
            {
                // Takes the first deck card with SysID "140" and stores its PosIndex, not its
                // index in select_deck.
                find_deck_index = select_deck.FindIndex( x => x.SysID == "140" );
                if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
            }
        }
    }

    /// <summary>
    /// Returns false only for SysID "136" and "137", which AIPlayLog then keeps out of the discard
    /// candidates.
    /// </summary>
    protected bool IsKeyCard( CardInfo info )
    {
        if( info.SysID == "136" ) { return false; }
        if( info.SysID == "137" ) { return false; }
        return true;
    }
	//=========================================================================
    private STATE m_State;
    private Player m_CurrentPlayer;
    private Player m_TargetPlayer;
    private CardInfo m_SelectCard;
    /// <summary>
    /// The flow objects are created once per instance and reused for every activation, which is why
    /// each one is cleared before use.
    /// </summary>
    private MultiHandToDrop m_MultiHandToDrop = new MultiHandToDrop();
    private DeckToBattle m_DeckToBattle = new DeckToBattle();
    private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
    private SkillFlow m_SkillFlow = new SkillFlow();
}
}
