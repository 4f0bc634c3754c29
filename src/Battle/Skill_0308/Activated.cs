/// <summary>
/// --- 自場アクティブ
/// --- 手札を１枚捨てる。ヒーローの色が４ならドロップからコスト３以下のスキルなしギニュー特戦隊キャラ１枚場出し
/// </summary>

namespace Battle.Skill_0308
{
    //========================================
    //	
    //========================================
    public class Activated : SkillBase
    {
        //------------------------------
        //	定数
        //------------------------------
        private const	int SELECT_NUM = 1;
        /// <summary>
        /// Largest number of characters allowed on the field. When the field plus the picked card
        /// exceeds it, BATTLE_DROP_CHECK discards the surplus before placing. Example: 4 plus 1
        /// requires 1 discard.
        /// </summary>
        private const	int CHARACTER_MAX = 4;

        //------------------------------
        //------------------------------
        public	enum	SKILL_PARAM_0308
        {
            /// <summary>
            /// These are slots in PlayLogInfo.Param, shared by the sending side, which fills them,
            /// and the receiving side, which replays them. The hand slot is set after the discard,
            /// the pick slots in the Out callback, and the field-discard slots in BATTLE_DROP.
            /// </summary>
            SELECT_HAND_INDEX	= 3,	// 捨てる手札のインデックス
            SELECT_DECK_NUM		= 4,	// 選んだカードの枚数
            SELECT_DECK_INDEX_1	= 5,	// 選んだカードのインデックス１
            SELECT_DECK_INDEX_2	= 6,	// 選んだカードのインデックス２
            SELECT_DROP_NUM		= 7,	// 場から捨てるカードの枚数
            SELECT_DROP_INDEX_1	= 8,	// 場から捨てるインデックス１
            SELECT_DROP_INDEX_2	= 9,	// 場から捨てるインデックス２
        }

        //------------------------------
        //	変数
        //------------------------------
        private	enum	STATE
        {
            /// <summary>
            /// FADE starts the hand discard. HAND_DROP waits for it and branches. DECK_SELECT lets
            /// the sending side choose from the drop pile, and CONNECT_MOVE replays that choice on
            /// the receiving side. Update has no case for DECK_SELECT_OUT, which waits for the Out
            /// callback. EXEC waits for the cards to land.
            /// </summary>
            NONE	= 0,
            FADE,
            HAND_DROP,
            DECK_SELECT,
            DECK_SELECT_OUT,
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DECK_MOVE,
            CONNECT_MOVE,
            EXEC,
        }

        private	STATE			m_State;
        /// <summary>
        /// The turn in which IsExecute last armed the skill. While the skill runs, a check made in
        /// that same turn returns not ready.
        /// </summary>
        private	int				m_ExecTurn;
        private	StateInfo		m_StateInfo;

        /// <summary>
        /// Number of cards taken from the drop pile, 0 or 1. NeedNum can be 0, and the receiving
        /// side clamps and validates the logged value.
        /// </summary>
        private	int				m_SelectNum;
        private	Card[]			m_SelectCard	= new Card[ SELECT_NUM ];
        /// <summary>
        /// One flag per picked card, telling whether its arrival effect has played. Start clears
        /// them.
        /// </summary>
        private	bool[]			m_MoveEnd		= new bool[ SELECT_NUM ];
        private	int				m_DropNum;
        /// <summary>
        /// Number of finished field discards, used as the log slot offset and as the m_DropIndex
        /// position.
        /// </summary>
        private	int				m_DropCnt;
        private	int[]			m_DropIndex		= new int[ SELECT_NUM ];
        private	BattleToDrop	m_BattleToDrop	= new BattleToDrop();
        /// <summary>
        /// Runs the mandatory hand discard that opens every activation.
        /// </summary>
        private	HandToDrop		m_HandToDrop	= new HandToDrop();

        //========================================
        //	生成
        //========================================
        public static SkillBase	Create( )
        {
            return new Activated( );
        }

        //========================================
        //	更新
        //========================================
        //----------------
        //	種類を取得
        //----------------
        public override SKILL_TYPE GetSkillType( )
        {
            return	SKILL_TYPE.ACTIVATED_MAIN;
        }

        //---------------
        //	スキル発動エフェクトを再生
        //---------------
        public override void PlaySkillEffect( )
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f );
        }

        //---------------
        //	エフェクトを再生するスキルか
        //---------------
        public override bool IsPlayEffect( )
        {
            // Returns false here; PlaySkillEffect above plays the activation effect on this card.
            return	false;
        }

        //---------------
        //	実行中か
        //---------------
        public override bool IsRunning( Player current_player, Player target_player )
        {
            // Any state other than NONE counts as running.
            if ( m_State != STATE.NONE )
            {
                return	true;
            }
            return	false;
        }

        //---------------
        //	実行できるか
        //---------------
        public override  bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // When idle, all four conditions must hold: main phase, the owner's turn, this card on
            // the character field, and at least one hand card to discard. Every outcome goes
            // through SetReady, so the ready flag follows the latest check.
            if ( m_State == STATE.NONE )
            {
                // メインフェイズでのみ発動可能
                if ( state_info.Phase != StateInfo.PHASE.MAIN )
                {
                    return	SetReady( false );
                }

                // 自分のターンでしか発動できないスキル
                if ( !IsCurrentTurn( state_info, current_player ) )
                {
                    return	SetReady( false );
                }

                if ( Info.Position != CardInfo.POSITION.CHARACTER )
                {
                    return	SetReady( false );
                }

                // 手札が無かったらダメ
                if ( current_player.HandCard.Count > 0 )
                {
                    // The turn and state are recorded only when the skill becomes ready.
                    m_ExecTurn	= state_info.Turn;
                    m_StateInfo	= state_info;
                    return	SetReady( true );
                }

                return	SetReady( false );
            }
            else
            {
                // 発動した時と同じターンならダメ
                if ( m_ExecTurn == state_info.Turn )
                {
                    // While running, readiness is withdrawn for a check made in the arming turn.
                    // In any other turn the method returns true without touching the flag.
                    return	SetReady( false );
                }
            }
            return	true;
        }

        //---------------
        //	開始
        //---------------
        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Only an idle skill can start. It clears the per-card flags, adopts the given log and
            // begins at FADE.
            if ( m_State == STATE.NONE )
            {
                for ( int i = 0; i < SELECT_NUM; i++ )
                {
                    m_MoveEnd[i]	= false;
                }
                
                // The given log becomes the working log. On the sending side it is filled and then
                // sent; on the receiving side its parameters drive the replay.
                PlayLogInfo		= log;
                m_State			= STATE.FADE;

                SetReady( false );

                return	true;
            }

            // Starting from any non-idle state stops the skill and reports failure.
            Stop( );
            return	false;
        }

        //---------------
        //	更新
        //---------------
        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool	is_end	= false;
            switch ( m_State )
            {
            // フェード
            case STATE.FADE:
                // The fade runs while the hand discard flow starts.
                Field.Instance.m_FieldUI.FadeIn( 0.4f );
                {
                    // ログの送信側か？
                    bool	is_log	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                    // 受信側の場合は
                    if ( !is_log )
                    {
                        // The receiving side preloads the logged hand index, so the discard flow
                        // replays it.
                        m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_HAND_INDEX ];
                    }
                    m_HandToDrop.TargetType	= HandToDrop.TARGET.NONE;
                    m_HandToDrop.StartFlow( is_log );
                    m_State		= STATE.HAND_DROP;
                }
                break;
            // 手札捨て
            case STATE.HAND_DROP:
                // Waits until the discard flow finishes, then removes the fade.
                if ( m_HandToDrop.UpdateFlow( Info, current_player ) )
                {
                    Field.Instance.m_FieldUI.FadeOut( null, 0.0f );
                    // ログ保存
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_HAND_INDEX ]	= m_HandToDrop.m_SelectHandIndex;
                    }

                    // ヒーローの色が４かチェック
                    if ( current_player.HeroCard.Color != "4" )
                    {
                        // When HeroCard.Color is not "4", the skill ends after the discard and
                        // both sides go to EXEC. The sending side sends the log here because
                        // DECK_MOVE, its usual sending point, is not reached on this path.
                        if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                        {
                            PlayLog.Instance.AddLog( PlayLogInfo );
                        }
                        m_State	= STATE.EXEC;
                    }
                    else
                    {
                        // ログの送信側か？
                        if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                        {
                            // キープレイヤーの場合
                            Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

                            // Cost cap for eligible drop cards, also used as the selection's level
                            // border.
                            const	int	MAX_LEVEL	= 3;

                            // カードの選択設定
                            int		select_num	= 0;
                            // Counts the drop cards that pass the same filters the selection uses:
                            // cost at most MAX_LEVEL, no skill, and the feature check.
                            for ( int i = 0; i < current_player.DropCard.Count; i++ )
                            {
                                if ( ( current_player.DropCard[i].Cost <= MAX_LEVEL ) && ( IsNonSkill( current_player.DropCard[i] ) ) && CardTable.IsFeatureGinyu( current_player.DropCard[i].FeatureID ) )
                                {
                                    select_num++;
                                }
                            }

                            Field.Instance.m_SelectCardListFlow.TypeClear( );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
                            // NeedNum is 1 when at least one card qualifies and 0 otherwise.
                            // Example: 2 eligible gives 1, and none gives 0, so the player is
                            // never required to pick a card that does not exist.
                            Field.Instance.m_SelectCardListFlow.NeedNum				= System.Math.Min( select_num, 1 );
                            Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "ギニュー特戦隊" );
                            Field.Instance.m_SelectCardListFlow.TargetLevelBorder	= MAX_LEVEL;
                            Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
                        
                            // フローのインを呼ぶ
                            Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, Battle.CardInfo.POSITION.DROP );
                            // Despite the state's name, the In call above opens the drop pile.
                            m_State		= STATE.DECK_SELECT;
                        }
                        else
                        {
                            // 通信待ち状態へ
                            m_State		= STATE.CONNECT_MOVE;
                        }
                    }
                }
                break;
            // デッキから選択
            case STATE.DECK_SELECT:
                // The chess clock counts during the choice and stops once it is confirmed.
                if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop( ) )
                {
                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
                }
                if ( Field.Instance.m_SelectCardListFlow.Update( ) )
                {
                    // スキルを発動確定したらゲーム時間を戻す
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime( );

                    Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                    // The callback records the pick and moves the state to BATTLE_DROP_CHECK.
                    // Until then the state stays DECK_SELECT_OUT.
                    Field.Instance.m_SelectCardListFlow.Out(
                        delegate
                        {
                            // ログに選択したカードのインデックスを登録する
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_NUM	]	=  0;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_INDEX_1]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_INDEX_2]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_NUM	]	=  0;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_INDEX_1]	= -1;
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_INDEX_2]	= -1;
                            m_SelectNum		= Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_NUM	]	=  m_SelectNum;
                            for ( int i = 0; i < m_SelectNum; i++ )
                            {
                                m_SelectCard[i]											=  Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_INDEX_1 + i	]	=  m_SelectCard[i].Info.PosIndex;
                            }
                            // Only the discard count is logged here. The indexes follow in
                            // BATTLE_DROP.
                            if ( m_SelectNum + current_player.CharacterCard.Count > CHARACTER_MAX )
                            {
                                PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_NUM ]	= ( m_SelectNum + current_player.CharacterCard.Count ) - CHARACTER_MAX;
                            }
                            m_DropCnt		= 0;
                            m_State			= STATE.BATTLE_DROP_CHECK;
                        }
                    );
                    m_State	= STATE.DECK_SELECT_OUT;
                }
                break;
            //  通信移動
            case STATE.CONNECT_MOVE:
                // The receiving side reads the choice directly from the log passed to Start,
                // without polling. The count is clamped to 0..SELECT_NUM; example: 5 becomes 1 and
                // -2 becomes 0.
                m_SelectNum		=  System.Math.Max( 0, System.Math.Min( PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_NUM	], SELECT_NUM ) );
                for ( int i = 0; i < m_SelectNum; i++ )
                {
                    int	pos_index		= PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DECK_INDEX_1 + i ];
                    // An index outside this client's drop list truncates the selection at that
                    // card.
                    if ( pos_index < 0 || pos_index >= current_player.DropCard.Count )
                    {
                        m_SelectNum		= i;
                        break;
                    }
                    m_SelectCard[i]		= current_player.DropCard[ pos_index ].Card;
                }
                // The discard count is clamped the same way, and the logged field indexes are kept
                // for replay.
                int	drop_num	= System.Math.Max( 0, System.Math.Min( PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_NUM ], SELECT_NUM ) );
                for ( int i = 0; i < drop_num; i++ )
                {
                    m_DropIndex[i]							= PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_INDEX_1 + i ];
                }
                m_DropCnt		= 0;
                m_State			= STATE.BATTLE_DROP_CHECK;
                break;
            // バトル登録チェック
            case STATE.BATTLE_DROP_CHECK:
                // The state re-enters here after every finished discard and moves on to DECK_MOVE
                // only once the field plus the pick fits within CHARACTER_MAX.
                if ( ( m_SelectNum + current_player.CharacterCard.Count ) > CHARACTER_MAX )
                {
                    m_DropNum	= ( m_SelectNum + current_player.CharacterCard.Count ) - CHARACTER_MAX;

                    // バトル登録フェイズ開始
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        // The sending side discards interactively; the receiving side replays the
                        // logged index for this discard number.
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
                // When a discard completes, the sending side records the dropped field index in
                // the slot offset by m_DropCnt.
                if ( m_BattleToDrop.UpdateFlow( Info, current_player ) )
                {
                    // ログ保存
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLogInfo.Param[ (int)SKILL_PARAM_0308.SELECT_DROP_INDEX_1 + m_DropCnt ]	= m_BattleToDrop.m_DropIndex;
                    }
                    m_DropCnt++;
                    m_State		= STATE.BATTLE_DROP_CHECK;
                }
                break;
            // ドロップから場に移動
            case STATE.DECK_MOVE:
                // The log is sent only from the sending side, after all discard indexes are in it.
                Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                {
                    // ログを保存する
                    if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    for ( int i = 0; i < m_SelectNum; i++ )
                    {
                        // Each card is marked uncontrollable and MOVE before its position changes,
                        // so EXEC can wait for it to land.
                        m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );

                        // 操作不可にしてから
                        m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
                        m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
                        m_SelectCard[i].Info.Position	= CardInfo.POSITION.CHARACTER;
                        // Computed before AppendList adds the card. Example: 2 characters and one
                        // pick give PosIndex 2 and PosNum 3.
                        m_SelectCard[i].Info.PosIndex	= current_player.CharacterCard.Count + i;
                        m_SelectCard[i].Info.PosNum		= current_player.CharacterCard.Count + m_SelectNum;
                        // Each card's skill state is reset through SkillReset as it moves from the
                        // drop pile to the field.
                        m_SelectCard[i].Info.SkillReset( );
                        // Cards are staggered by half a second each.
                        float	delay	= i * 0.5f;
                        m_SelectCard[i].SetDelay( delay );
                        current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info, null );
                    }

                    // ドロップを詰める
                    current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );

                    // After TrimList closes the gap the pick left, the drop count on screen is
                    // refreshed.
                    Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

                    m_State		= STATE.EXEC;
                }
                break;
            // 実行
            case STATE.EXEC:
                {
                    // Finishes once no picked card is still moving. Each card plays its aura
                    // effect and sound once, on the first call after it stops.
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

        //---------------
        //	停止
        //---------------
        public override void Stop( )
        {
            // Back to NONE, so IsRunning reports false and IsExecute can arm the skill again.
            // Reset does the same.
            m_State	= STATE.NONE;
        }

        //---------------
        //	リセット
        //---------------
        public override void Reset( )
        {
            Stop( );
        }
    }
}
