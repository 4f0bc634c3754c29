/// <summary>
/// --- 配置時常駐スキル
/// --- ヒーローがフリーザ特徴かフリーザーガン持ちなら
/// --- 山札からコスト０のスキルなしキャラを１枚まで場に出す
/// </summary>
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0307
{
    //========================================
    //	
    //========================================
    public class Place : DefaultPlace
    {
        //------------------------------
        //	定数
        //------------------------------
        private const	int SELECT_NUM = 1;
        /// <summary>
        /// Largest number of characters a player may hold on the field here. When the cards already
        /// on the field plus the selected ones would exceed it, BATTLE_DROP_CHECK has the player
        /// discard the surplus first. Example: 4 on the field plus 1 pick gives 5, so 1 must go.
        /// </summary>
        private const	int CHARACTER_MAX = 4;

        //------------------------------
        //------------------------------
        protected	enum	SKILL_PARAM_0307
        {
            /// <summary>
            /// These are slots in PlayLogInfo.Param. The operating side writes them in the Out
            /// callback and in BATTLE_DROP, and the other side reads the same slots in
            /// CONNECT_WAITING, so both sides must use these exact numbers. Counts default to 0 and
            /// indexes to -1.
            /// </summary>
            SELECT_DECK_NUM		= 3,	// 選んだカードの枚数
            SELECT_DECK_INDEX_1	= 4,	// 山札のインデックス１
            SELECT_DECK_INDEX_2	= 5,	// 山札のインデックス２
            SELECT_DROP_NUM		= 6,	// 捨てるカードの枚数
            SELECT_DROP_INDEX_1	= 7,	// ドロップのインデックス１
            SELECT_DROP_INDEX_2	= 8,	// ドロップのインデックス２
        }

        //------------------------------
        //	変数
        //------------------------------
        private	enum	STATE
        {
            /// <summary>
            /// NONE is idle. PLACE marks a placement that failed the hero check, and IsExecute and
            /// Start then keep refusing until Stop resets to NONE. PLACE_EXEC means Start may
            /// proceed. Update has no case for PLACE, PLACE_EXEC or DECK_SELECT_OUT, so it does
            /// nothing while in them; DECK_SELECT_OUT only waits for the Out callback to move on.
            /// </summary>
            NONE	= 0,
            PLACE,
            PLACE_EXEC,
            IN,
            DECK_SELECT,
            DECK_SELECT_OUT,
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DECK_MOVE,
            CONNECT_WAITING,
            EXEC,
        }

        private	STATE			m_State;
        /// <summary>
        /// Assigned at the top of Start; IsSkillExecute reads the hero card through it.
        /// </summary>
        private	Player			m_CurrentPlayer;
        /// <summary>
        /// Captured when IsExecute arms the skill. Update uses it to decide whether this client is
        /// the playing side, and to build the logs it sends.
        /// </summary>
        private	StateInfo		m_StateInfo;
        /// <summary>
        /// Number of cards actually being placed, 0 or 1. The selection allows zero, and the
        /// receiving path clamps the logged count and cuts it short at the first invalid index.
        /// </summary>
        private	int				m_SelectNum;
        private	Card[]			m_SelectCard	= new Card[ SELECT_NUM ];
        /// <summary>
        /// One flag per selected card, telling whether its arrival effect and sound have played.
        /// Start clears them so that EXEC plays each only once.
        /// </summary>
        private	bool[]			m_MoveEnd		= new bool[ SELECT_NUM ];
        private	int				m_DropNum;
        /// <summary>
        /// Number of discards finished in this run. It picks the log slot the sending side writes
        /// and the m_DropIndex entry the receiving side replays.
        /// </summary>
        private	int				m_DropCnt;
        /// <summary>
        /// Field indexes to discard, copied from the log on the receiving side and consumed one per
        /// BATTLE_DROP_CHECK pass.
        /// </summary>
        private	int[]			m_DropIndex		= new int[ SELECT_NUM ];
        private	BattleToDrop	m_BattleToDrop	= new BattleToDrop();

        //========================================
        //	生成
        //========================================
        public static SkillBase	Create( )
        {
            return new Place( );
        }

        //========================================
        //	更新
        //========================================
        protected override bool IsSkillExecute( )
        {
            // Applies the same two tests IsExecute uses to arm the placement. The state must be a
            // placement for this skill, and the hero's feature must pass either of the two feature
            // checks; either one is enough.
            if ( !IsPlaceSkill( StateInfo ) )
            {
                return false;
            }
            if ( !CardTable.IsFeatureFuriza( m_CurrentPlayer.HeroCard.FeatureID ) &&
                 !CardTable.IsFeatureFurizaGun( m_CurrentPlayer.HeroCard.FeatureID ) )
            {
                return false;
            }

            return	true;
        }

        //----------------
        //	エフェクトを再生するステートか
        //----------------
        protected override bool IsPlayEffectState( )
        {
            // Only IN, the first Update step after Start, counts as the effect-playing state.
            return ( m_State == STATE.IN );
        }

        //----------------
        //	実行できるか
        //----------------
        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // From NONE, a qualifying placement arms the skill. In PLACE_EXEC it keeps answering
            // true without re-checking, because the checks already passed, until Start moves it
            // on.
            if ( m_State == STATE.NONE )
            {
                if ( !IsPlaceSkill( state_info ) )
                {
                    return	false;
                }

                // The state leaves NONE before the hero check. So a placement that fails the check
                // leaves the skill in PLACE, where later calls fall through to false until Stop or
                // Reset.
                m_State	= STATE.PLACE;

                // フリーザ特徴とフリーザーガン持ちのヒーローしか開始処理はしない
                if ( !CardTable.IsFeatureFuriza( current_player.HeroCard.FeatureID ) &&
                     !CardTable.IsFeatureFurizaGun( current_player.HeroCard.FeatureID ) )
                {
                    return	false;
                }

                m_StateInfo	= state_info;
                m_State		= STATE.PLACE_EXEC;
                return	true;
            }
            else if ( m_State == STATE.PLACE_EXEC )
            {
                // 処理だけ先行してとっている
                return	true;
            }

            // Any other state, including a run already under way, reports not executable.
            return	false;
        }

        //----------------
        //	開始
        //----------------
        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Stored before the state test, so IsSkillExecute can reach the hero even when Start
            // declines.
            m_CurrentPlayer	= current_player;
            // Start proceeds only after IsExecute has armed the skill. It clears the per-card
            // effect flags and hands control to Update at IN.
            if ( m_State == STATE.PLACE_EXEC )
            {
                for ( int i = 0; i < SELECT_NUM; i++ )
                {
                    m_MoveEnd[ i ]	= false;
                }
                m_State	= STATE.IN;
                return	true;
            }
            return	false;
        }

        //----------------
        //	更新
        //----------------
        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool	is_end		= false;
            // 実行プレイヤーの取得
            bool	is_exec_player	=	m_StateInfo.IsPlayPlayer( ) && current_player.IsOperationPlayer( );

            // Update is called repeatedly and returns true only from EXEC, once every placed card
            // has stopped moving. Only a client that is both the playing side of the captured
            // state and the operating player makes the choice on screen. Every other client
            // replays that choice from the play log in CONNECT_WAITING.
            switch ( m_State )
            {
            // スキル開始
            case STATE.IN:
                if ( is_exec_player )
                {
                    // A fresh log for this run. The Out callback and BATTLE_DROP fill its
                    // parameters, and DECK_MOVE sends it.
                    PlayLogInfo				= new PlayLogInfo( m_StateInfo );
                    PlayLogInfo.LogType		= PlayLogInfo.TYPE.SKILL;
                    // キープレイヤーの場合
                    Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                    Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

                    // カードの選択設定
                    Field.Instance.m_SelectCardListFlow.TypeClear( );
                    // Selection rules: free choice of 0 to SELECT_NUM cards, level border 0, and
                    // only cards without skills. The In call below takes them from the deck.
                    Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.FREE );
                    Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
                    Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
                    Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
                    Field.Instance.m_SelectCardListFlow.TargetLevelBorder	= 0;
                    Field.Instance.m_SelectCardListFlow.MaxNum	= SELECT_NUM;
                    // MinNum 0 lets the player decline, so m_SelectNum may be 0 and every later
                    // step must cope with an empty choice.
                    Field.Instance.m_SelectCardListFlow.MinNum	= 0;
                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

                    // フローのインを呼ぶ
                    Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
                    m_State	= STATE.DECK_SELECT;
                }
                else
                {
                    // Clients that are not operating skip the selection entirely and wait for the
                    // log.
                    m_State	= STATE.CONNECT_WAITING;
                }
                break;
            // デッキから選択
            case STATE.DECK_SELECT:
                // The chess clock counts while the player chooses and stops as soon as the choice
                // is confirmed.
                if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop( ) )
                {
                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
                }
                if ( Field.Instance.m_SelectCardListFlow.Update( ) )
                {
                    // スキルを発動確定したらゲーム時間を戻す
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime( );

                    Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                    // The callback records the choice and moves the state to BATTLE_DROP_CHECK.
                    // Until it runs, the state is DECK_SELECT_OUT, for which Update does nothing.
                    Field.Instance.m_SelectCardListFlow.Out(
                        delegate
                        {
                            // ログに選択したカードのインデックスを登録する
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM	]	=  0;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_2]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_NUM	]	=  0;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_INDEX_1]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_INDEX_2]	= -1;
                            // Each chosen card's deck position is logged so the receiving side can
                            // find the same card in its own deck list.
                            m_SelectNum		= Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM	]	=  m_SelectNum;
                            for ( int i = 0; i < m_SelectNum; i++ )
                            {
                                m_SelectCard[i]											=  Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1 + i	]	=  m_SelectCard[i].Info.PosIndex;
                            }
                            // Only the number of discards is logged here, taken from the current
                            // field size. Example: 4 characters plus 1 pick logs 1. The discarded
                            // indexes are written later, in BATTLE_DROP.
                            if ( m_SelectNum + current_player.CharacterCard.Count > CHARACTER_MAX )
                            {
                                PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_NUM ]	= ( m_SelectNum + current_player.CharacterCard.Count ) - CHARACTER_MAX;
                            }
                            m_DropCnt		= 0;
                            m_State			= STATE.BATTLE_DROP_CHECK;
                        }
                    );
                    m_State	= STATE.DECK_SELECT_OUT;
                }
                break;
            // 通信待ち
            case STATE.CONNECT_WAITING:
                // ログの送信
                if ( !Setting.Instance.m_IsPvp )
                {
                    // Outside PvP, no remote side sends a log. This client therefore builds the
                    // choice for the non-operating side itself, queues it, and then reads the
                    // queue further down in the same call, like a received log.
                    PlayLogInfo	log		= new PlayLogInfo( m_StateInfo.Clone() );
                    log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;	// 送信側から送ったプレイヤーIDに変更しておく
                    log.LogType			= PlayLogInfo.TYPE.SKILL;
                    // Defaults mean no card is chosen.
                    log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM	]	=  0;
                    log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1]	= -1;
                    List<CardInfo>	deck_list	= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                    for ( int i = 0; i < deck_list.Count; i++ )
                    {
                        // The first pass takes the first deck card whose SysID equals the literal
                        // "503". The second pass below runs only if nothing matched.
                        if ( deck_list[i].SysID == "503" )
                        {
                            log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM    ]	= 1;
                            log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1]	= deck_list[i].PosIndex;
                            break;
                        }
                    }
                    // みつからなかったらコスト０で探す
                    if ( log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM    ] == 0 )
                    {
                        for ( int i = 0; i < deck_list.Count; i++ )
                        {
                            // Fallback: the first deck card with cost 0 and an empty skill list.
                            // If neither pass matches, the count stays 0 and nothing is placed.
                            if ( deck_list[i].Cost == 0 && deck_list[i].SkillList.Count == 0 )
                            {
                                log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM    ]	= 1;
                                log.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1]	= deck_list[i].PosIndex;
                                break;
                            }
                        }
                    }
                    PlayLog.Instance.AddLog( log );
                }
                if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop( ) )
                {
                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
                }
                {
                    // Polls the log queue. While it is empty, Update returns false and stays in
                    // this state.
                    PlayLogInfo	log		= PlayLog.Instance.GetLog( );
                    if ( log != null )
                    {
                        // スキルを発動確定したらゲーム時間を戻す
                        SingletonMonoBehaviour<ChessClock>.Instance.StopTime( );

                        // ここから通信データを取得する
                        if ( log.LogType == PlayLogInfo.TYPE.SKILL )
                        {
                            // Only a SKILL log is taken as this skill's result. Any other log goes
                            // to the phase's common handling while the state stays here, so
                            // waiting continues.
                            PlayLogInfo	= log;
                            // ログに選択したカードのインデックスを参照
                            m_SelectNum		=  Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_NUM	], 0, SELECT_NUM );
                            List<CardInfo>	deck_list	= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                            for ( int i = 0; i < m_SelectNum; i++ )
                            {
                                int	pos_index		= PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DECK_INDEX_1 + i ];
                                // An index outside this client's deck list stops the loop and
                                // truncates m_SelectNum at that card, so only the cards before it
                                // are placed.
                                if ( pos_index < 0 || pos_index >= deck_list.Count )
                                {
                                    m_SelectNum		= i;
                                    break;
                                }
                                m_SelectCard[i]		= deck_list[ pos_index ].Card;
                            }
                            // The drop count is clamped the same way. The logged field indexes are
                            // copied so BATTLE_DROP_CHECK can replay each discard.
                            int	drop_num	= Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_NUM ], 0, SELECT_NUM );
                            for ( int i = 0; i < drop_num; i++ )
                            {
                                m_DropIndex[i]							= PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_INDEX_1 + i ];
                            }
                            m_DropCnt		= 0;
                            m_State			= STATE.BATTLE_DROP_CHECK;
                        }
                        else
                        {
                            // 共通ログ設定へ
                            phase.CommonPlayLogSetting( log );
                        }
                    }
                }
                break;
            // バトル登録チェック
            case STATE.BATTLE_DROP_CHECK:
                // The state returns here after each finished discard and re-tests the sum. It
                // moves on to DECK_MOVE only once the cards on the field plus the picks no longer
                // exceed CHARACTER_MAX; with nothing picked, no discard is needed unless the field
                // is already over the limit.
                if ( ( m_SelectNum + current_player.CharacterCard.Count ) > CHARACTER_MAX )
                {
                    m_DropNum	= ( m_SelectNum + current_player.CharacterCard.Count ) - CHARACTER_MAX;

                    // バトル登録フェイズ開始
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        // The sending side starts an interactive discard and passes 0. The
                        // receiving side passes the logged index for the current discard number.
                        m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange, false, false );
                    }
                    else
                    {
                        m_BattleToDrop.StartFlow( false, m_DropIndex[ m_DropCnt ], StateInfo.IsBattleChange, false, false );
                    }
                    m_State	= STATE.BATTLE_DROP;
                }
                else
                {
                    m_State	= STATE.DECK_MOVE;
                }
                break;
            // バトル登録
            case STATE.BATTLE_DROP:
                // When a discard finishes, the sending side stores the dropped field index in the
                // slot for this discard number.
                if ( m_BattleToDrop.UpdateFlow( Info, current_player ) )
                {
                    // ログ保存
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLogInfo.Param[ (int)SKILL_PARAM_0307.SELECT_DROP_INDEX_1 + m_DropCnt ]	= m_BattleToDrop.m_DropIndex;
                    }
                    m_DropCnt++;
                    m_State		= STATE.BATTLE_DROP_CHECK;
                }
                break;
            // デッキから場に移動
            case STATE.DECK_MOVE:
                // The log is sent only from the sending side and only after every discard has been
                // recorded, so it carries the full set of parameters.
                Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                {
                    // ログを保存する
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    for ( int i = 0; i < m_SelectNum; i++ )
                    {
                        // Each card is recorded, made uncontrollable and flagged MOVE before its
                        // position changes. EXEC waits for that MOVE flag to clear.
                        m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );

                        // 操作不可にしてから
                        m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
                        m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
                        m_SelectCard[i].Info.Position	= CardInfo.POSITION.CHARACTER;
                        // Both values are computed before AppendList adds the card. Example: with
                        // 3 characters and one pick, PosIndex is 3 and PosNum is 4.
                        m_SelectCard[i].Info.PosIndex	= current_player.CharacterCard.Count + i;
                        m_SelectCard[i].Info.PosNum		= current_player.CharacterCard.Count + m_SelectNum;
                        // Cards are staggered by half a second each; the first starts at once.
                        float	delay	= i * 0.5f;
                        m_SelectCard[i].SetDelay( delay );

                        current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info, null );
                    }

                    // The deck-out check runs only when a card actually left the deck.
                    if ( m_SelectNum > 0 )
                    {
                        phase.CheckDeckOut( current_player, target_player );
                    }

                    // 配置して山札のカウントを減らすのはここで行う
                    current_player.Deck.Shuffle();

                    // After the shuffle, every remaining deck card gets a new PosIndex from 0 to
                    // n-1 and PosNum n, locked against moving and control. Later lookups by deck
                    // position then match the new order.
                    List<CardInfo>	deck_list	= current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                    for ( int i = 0; i < deck_list.Count; i++ )
                    {
                        deck_list[i].PosIndex			= i;
                        deck_list[i].PosNum				= deck_list.Count;
                        // カードを操作不可にしておく
                        deck_list[i].SetState( CardInfo.STATE.MOVE, true );
                        deck_list[i].SetState( CardInfo.STATE.CONTROL, false );
                    }

                    // Refreshes the remaining-deck count on screen.
                    Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );

                    m_State		= STATE.EXEC;
                }
                break;
            // 実行
            case STATE.EXEC:
                {
                    // The skill ends only when no selected card still carries MOVE. With nothing
                    // selected, the loop is skipped and Update returns true at once. Each card
                    // plays its aura effect and sound once, on the first call after it stops
                    // moving.
                    bool		is_move		= false;
                    for ( int i = 0; i < m_SelectNum; i++ )
                    {
                        if ( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
                        {
                            is_move	= true;
                        }
                        else if ( !m_MoveEnd[i] )
                        {
                            EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot(), 0.0f );
                            DSM.Play( "SE", "18_cardset" );
                            m_MoveEnd[i]	= true;
                        }
                    }
                    if ( !is_move )
                    {
                        is_end	= true;
                    }
                }
                break;
            }

            return	is_end;
        }

        //----------------
        //	終了
        //----------------
        public override void Stop( )
        {
            // Back to NONE, so IsExecute can arm the skill on a later placement. Reset does the
            // same.
            m_State	= STATE.NONE;
        }
        //----------------
        //	リセット
        //----------------
        public override void Reset( )
        {
            Stop( );
        }

        //----------------
        //	常駐スキルを反映済みの状態にする
        //----------------
        public override void AlreadyDone( )
        {
            // Jumps straight to the final step, without selection or placement; Update then only
            // runs the EXEC wait.
            m_State	= STATE.EXEC;
        }

        //========================================
        //	AIスキル実行値
        //========================================
        public override void AutoSkillEvaluationData( Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data )
        {
            // The AI estimate counts this skill only while battle_num is below CHARACTER_MAX.
            if ( data.battle_num < CHARACTER_MAX )
            {
                int		use_power	= 0;
                // Takes the highest power among the AI's listed cards that have cost 0 and a null
                // skill id. Example: qualifying powers 2000 and 3000 add 3000. If none qualify,
                // power gains 0 but battle_num still rises by 1.
                for ( int i = 0; i < Field.Instance.m_MissionData.AI_CardScoreDataList.Count; i++ )
                {
                    M_card		m_card	= CardTable.Get( Field.Instance.m_MissionData.AI_CardScoreDataList[i].sys_id );
                    if ( ( m_card.cost == 0 ) && ( m_card.skill_id == null ) )
                    {
                        use_power	= Mathf.Max( use_power, m_card.power );
                    }
                }

                data.battle_power	+= use_power;
                data.battle_num		+= 1;
            }
        }
    }
}
