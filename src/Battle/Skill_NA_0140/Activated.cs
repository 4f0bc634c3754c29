/*
 * Runs an activated main-phase skill as a state machine that Update advances one step per call.
 * IsExecute decides whether the skill may fire, and Start picks the first state. Update then goes
 * through paying energy, moving up to one deck card into play through m_DeckToBattle, and an
 * interrupt-skill check, and then reports the end. When IsPlayPlayerLog is true for the log, the
 * energy and the deck card are chosen through the UI. Otherwise the choices are read back from
 * PlayLogInfo.Param, which AIPlayLog fills for a computer player. All methods share m_State, and
 * Stop returns it to NONE so the skill can be used again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_NA_0140
{
// アクティブ1
public class Activated : SkillBase
{
    /// <summary>
    /// Offsets into PlayLogInfo.Param that carry this skill's choices. Counting starts at 3, so
    /// slots 3 and 4 hold the two paid energy cards and slot 5 holds the deck card, with -1 meaning
    /// no choice.
    /// </summary>
    public enum SKILL_PARAM_SUB
    {
        SELECT_ENERGY_INDEX_1 = 3,
        SELECT_ENERGY_INDEX_2,  // 使用
        SELECT_DECK_INDEX_1,    // 使用
    };
	//=========================================================================
	private enum STATE
	{
		/// <summary>
		/// NONE is the only idle value. Any other state, END included, makes IsRunning true and
		/// switches IsExecute to its end-of-run check.
		/// </summary>
		NONE = 0,
        ENERGY_IN,            // エネルギー投入
                                // 使用
        ENERGY_SELECT,        // エネルギー投入の実行
        DECK_TO_BATTLE,       // デッキトップから場に出す
                                // 使用
        CONNECT_WAITING,

        FADE_OUT,

        SKILL_CHECK,
        SKILL_UPDATE,

        END,
	};

	/// <summary>
	/// Caps the deck selection at one card. It is also the select count given to the replayed deck
	/// flow.
	/// </summary>
	private const int SELECT_NUM = 1;
    private const string TARGET_FEATURE_ID = "フリーザ軍";
    /// <summary>
    /// Highest card cost that IsSelectableCard accepts.
    /// </summary>
    private const int TARGET_ENERGY_COST = 2;

    public Activated() {}
	/// <summary>
	/// Factory returning a new instance, so each card keeps its own m_State and its own flow
	/// objects.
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
        // Reports running from Start until Stop, including while parked in END.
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
            // Builds the same two-entry cost (1 under key "3" and 1 under key "0") that ENERGY_IN
            // later asks for, so the two must change together. Readiness is true only if the
            // energy row can cover it.
            CardInfo.CostInfo cost_info = new CardInfo.CostInfo();
            cost_info.Set( "3", 1 );
            cost_info.Set( "0", 1 );
            if( BattleUtility.IsExistPayCost( current_player.EnergyCard, cost_info, true ) ) { return SetReady( true ); }
            return SetReady( false );
        }

        // After the skill has left NONE, IsExecute returns true only in the END phase and clears
        // readiness in every other phase.
        if( state_info.Phase != StateInfo.PHASE.END ) { return SetReady( false ); }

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
		// Stays false until the state reaches END. From then on every call returns true until Stop
		// resets m_State.
		bool is_end = false;

        switch( m_State )
        {
        case STATE.ENERGY_IN:
            {
                // エネルギーの投入
                CardInfo.CostInfo cost_info = new CardInfo.CostInfo();
                cost_info.Set( "3", 1 );
                cost_info.Set( "0", 1 );

                // If IsPlayPlayerLog is true, the energy is chosen through m_EnergyPayFlow.
                // Otherwise the choices are replayed from PlayLogInfo.Param.
                bool is_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                if( is_log )
                {
                    Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                    Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
                    // Hides the confirm UI and prepares the pay flow for this card and cost.
                    // ENERGY_SELECT then polls the flow.
                    m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, cost_info, true );
                    m_State = STATE.ENERGY_SELECT;
                }
                else
                {
                    // Replays two energy picks: i = 0 reads Param[3] and i = 1 reads Param[4]. An
                    // index of -1, or one at or past EnergyCard.Count, is skipped, so a log with
                    // one valid slot rests only one card.
                    for( int i = 0; i < 2; ++ i )
                    {
                        int index = PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1 + i];
                        if( index < 0 || index >= current_player.EnergyCard.Count ) { continue; }
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.REST   , true  );
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.CONTROL, false );
                        current_player.EnergyCard[index].SetState( CardInfo.STATE.MOVE   , true  );
                    }
                    // Refreshes the shown energy count after the replayed cards are rested.
                    Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

                    // デッキからセットできるかどうかチェックを行う.
                    if( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] != -1 )
                    {
                        // A deck index in Param[5] is preselected with StartFlow(false). With -1
                        // the run jumps to END, skipping the shuffle and the interrupt check.
                        m_DeckToBattle.TypeClear();
                        m_DeckToBattle.m_SelectNum = Activated.SELECT_NUM;
                        m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] );
                        m_DeckToBattle.StartFlow( false, current_player, target_player );
                        m_State = STATE.DECK_TO_BATTLE;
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

                    bool is_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                    if( is_log )
                    {
                        Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

                        // m_DeckToBattle is reused across activations, so TypeClear resets it and
                        // the filters are rebuilt: 0 to SELECT_NUM cards, TARGET_FEATURE_ID, level
                        // border 2 and color "3".
                        m_DeckToBattle.TypeClear();
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_MIN_MAX );
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_FEATURE );
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_LEVEL );
                        m_DeckToBattle.SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_COLOR );

                        m_DeckToBattle.SelectCardListFlow.MinNum = 0;
                        m_DeckToBattle.SelectCardListFlow.MaxNum = Activated.SELECT_NUM;
                        m_DeckToBattle.SelectCardListFlow.AddTargetFeatureID( Activated.TARGET_FEATURE_ID );
                        m_DeckToBattle.SelectCardListFlow.TargetLevelBorder = 2;
                        m_DeckToBattle.SelectCardListFlow.AddTargetColor( "3" );
                    }
                    // StartFlow runs whether or not the filters above were set, and is_log is
                    // passed through.
                    m_DeckToBattle.StartFlow( is_log, current_player, target_player );
                    m_State = STATE.DECK_TO_BATTLE;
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
                    // Renumbers the character row so PosIndex runs 0 to Count-1 and every PosNum
                    // equals Count. For example, three characters get 0, 1, 2 and PosNum 3. Each
                    // card is set to MOVE with CONTROL cleared.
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

                // A SKILL log becomes PlayLogInfo and moves the run to ENERGY_IN, where its Param
                // slots are replayed. Any other log type goes to phase.CommonPlayLogSetting, and
                // the wait continues.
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
        
        // Every slot starts at -1, so a choice the AI cannot make replays as nothing in ENERGY_IN.
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_2] = -1;
        ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = -1;

        // The first energy is the first selectable card with Color "3". It is removed from the
        // list so the second pick cannot repeat it.
        List<CardInfo> select_energy = new List<CardInfo>( current_player.EnergyCard );
        select_energy.RemoveAll( info => {return ( info.IsSelectableEnergy() == false );} );
        CardInfo find_color = select_energy.Find( x => x.Color == "3" );
        if( find_color != null ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = find_color.PosIndex; select_energy.Remove( find_color ); }

        // select_energy_num is the smaller of 1 and the remaining count. The loop therefore writes
        // at most one PosIndex, the first remaining selectable card, into slot 4.
        int select_energy_num = ( 1 < select_energy.Count ) ? ( 1 ) : ( select_energy.Count );
        for( int i = 0; i < select_energy_num; ++ i )
        {
            ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_2] = select_energy[i].PosIndex;
            break;
        }

        // Deck pick order: "147" only when there are at least 4 life cards, then "139", "140",
        // "141", "148", keeping the first found. For example, with 3 life cards and a deck holding
        // "140" and "148", "140" is chosen. The stored value is the card's PosIndex, not its index
        // in select_deck.
        List<CardInfo> select_deck = new List<CardInfo>( current_player.Deck.GetCard( CardInfo.POSITION.DECK ) );
        int find_deck_index = -1;

        // 優先順位1. 仙豆ぽた
        if( current_player.LifeCard.Count >= 4 )
        {
            find_deck_index = select_deck.FindIndex( x => x.SysID == "147" );
            if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
        }

        if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1 )
        {
            find_deck_index = select_deck.FindIndex( x => x.SysID == "139" );
            if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
        }
        if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1 )
        {
            find_deck_index = select_deck.FindIndex( x => x.SysID == "140" );
            if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
        }
        if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1 )
        {
            find_deck_index = select_deck.FindIndex( x => x.SysID == "141" );
            if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
        }
        
        if( ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] == -1 )
        {
            find_deck_index = select_deck.FindIndex( x => x.SysID == "148" );
            if( find_deck_index != -1 ) { ai_log.Param[(int)Activated.SKILL_PARAM_SUB.SELECT_DECK_INDEX_1] = select_deck[find_deck_index].PosIndex; }
        }
    }

    /// <summary>
    /// Returns true only when the feature check passes, Cost is at most TARGET_ENERGY_COST and
    /// Color is "3". For example, a cost-3 card fails.
    /// </summary>
    protected bool IsSelectableCard( CardInfo info )
    {
        if( CardTable.IsFeatureFurizaGun( info.FeatureID ) == false ) { return false; }
        if( Activated.TARGET_ENERGY_COST < info.Cost ) { return false; }
        if( info.Color != "3" ) { return false; }
        return true;
    }
	//=========================================================================
    private STATE m_State;
    private Player m_CurrentPlayer;
    private Player m_TargetPlayer;
    /// <summary>
    /// Set to this card's info in Start and handed to m_EnergyPayFlow as the card doing the paying.
    /// </summary>
    private CardInfo m_SelectCard;
    /// <summary>
    /// The flow objects are created once per instance and reused for every activation, which is why
    /// each one is cleared before use.
    /// </summary>
    private DeckToBattle m_DeckToBattle = new DeckToBattle();
    private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();
    private SkillFlow m_SkillFlow = new SkillFlow();
}
}
