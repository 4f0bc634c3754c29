/*
 * When the card is placed, asks the playing side whether to use this skill. On acceptance, one
 * hand card is discarded through HandToDrop, up to SELECT_NUM deck cards matching TARGET_SYS_ID
 * move into the character area, characters are dropped through BattleToDrop while the area would
 * exceed Defines.CHARA_PLACE_MAX, and the deck is shuffled and renumbered. IsExecute stores the
 * StateInfo and enters PLACE_EXEC, Start picks the local path (FADE) or the replay path
 * (CONNECT_WAITING), and Update is polled until EXEC returns true. Decisions travel in
 * PlayLogInfo.Param: the playing side records them and the other side replays them. States without
 * an Update case wait for a UI callback.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0322
{
    public class Place : DefaultPlace
    {
        /// <summary>
        /// Consecutive PlayLogInfo.Param indexes starting at 3; the deck and drop index entries are
        /// bases, with the i-th selection stored at base + i.
        /// </summary>
        public enum SKILL_PARAM_0322
        {
            SELECT_CONFIRM = 3,       //  撃破するか
            SELECT_HAND_INDEX,        // 手札のIndex
            SELECT_DECK_NUM,          // 山札の数
            SELECT_DECK_INDEX,        // 山札のIndex
            SELECT_DROP_NUM,          // ドロップするキャラの数
            SELECT_DROP_INDEX,        // ドロップするキャラのIndex
        }

        /// <summary>
        /// Update steps: PLACE_EXEC is set by IsExecute and consumed by Start. CONFIRM_WAIT and
        /// DECK_SELECT_OUT have no Update case and are left only through the confirm button
        /// callbacks or the card list Out callback.
        /// </summary>
        enum STATE
        {
            NONE = 0,   //	なんもしていない
            PLACE,      //	建てる実行
            PLACE_EXEC,
            FADE,
            CONFIRM,
            CONFIRM_WAIT,
            HAND_DROP_IN,
            HAND_DROP,
            DECK_SELECT,
            DECK_SELECT_OUT,
            BATTLE_DROP_CHECK,
            BATTLE_DROP,
            DECK_MOVE,
            CONNECT_MOVE,
            CONNECT_WAITING,
            CLOSE,
            EXEC,		//	建てる
        }

        /// <summary>
        /// Stored as an int in the SELECT_CONFIRM slot: NO is 0 and YES is 1.
        /// </summary>
        private enum SELECT_TYPE
        {
            NO,
            YES,
        }

        private const string TARGET_SYS_ID = "324";
        /// <summary>
        /// Maximum number of deck cards taken; it also sizes the per-selection arrays, so the card
        /// list's MaxNum must not exceed it.
        /// </summary>
        private const int SELECT_NUM = 1;

        STATE m_State;
        /// <summary>
        /// Set by Start and read by IsSkillExecute to check the hand.
        /// </summary>
        Player m_CurrentPlayer;
        /// <summary>
        /// StateInfo captured by IsExecute; its IsPlayPlayer picks the local or replay branch
        /// throughout Update, and it seeds new logs.
        /// </summary>
        StateInfo m_StateInfo;

        /// <summary>
        /// Number of deck cards actually chosen (locally) or resolved from the log (on replay); it
        /// bounds every loop over m_SelectCard.
        /// </summary>
        int m_SelectNum;
        int m_DropNum;
        /// <summary>
        /// Count of finished character drops; it indexes both m_DropIndex and the logged drop
        /// slots.
        /// </summary>
        int m_DropCnt;

        Card[] m_SelectCard = new Card[SELECT_NUM];
        /// <summary>
        /// Per selected card, whether its arrival effect and sound have already played, so EXEC
        /// plays them only once.
        /// </summary>
        bool[] m_MoveEnd = new bool[SELECT_NUM];
        int[] m_DropIndex = new int[SELECT_NUM];

        HandToDrop m_HandToDrop = new HandToDrop();
        BattleToDrop m_BattleToDrop = new BattleToDrop();

        //----------------------------------------------------------------------
        //	メソッド：Create関数
        //	力      ：
        //	返り値  ：なし
        //	解説    ：
        //----------------------------------------------------------------------
        public static SkillBase Create()
        {
            return ( new Place() );
        }

        /************************************************************/
        /*	スキルが発動するか.										*/
        /************************************************************/
        protected override bool IsSkillExecute()
        {
            // 発動条件を返す
            if ( IsPlaceSkill( StateInfo ) == false )
            {
                return ( false );
            }

            // Also requires at least one hand card, since accepting forces a discard;
            // m_CurrentPlayer is the player stored by the last Start.
            if ( IsPlaceCheck( m_CurrentPlayer ) == false )
            {
                return ( false );
            }

            return ( true );

        }

        /************************************************************/
        /*	スキルを使うか.											*/
        /************************************************************/
        protected override bool IsPlayEffectState()
        {
            return ( true );
        }

        /************************************************************/
        /*	スキルを実行できるか.										*/
        /************************************************************/
        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // 実行していない
            if ( m_State == STATE.NONE )
            {
                // From NONE, the skill becomes ready only when IsPlaceSkill accepts this state. It
                // then stays ready in PLACE_EXEC until Start runs, and any later state reports
                // false.
                if ( IsPlaceSkill( state_info ) == false )
                {
                    return ( false );
                }

                m_State = STATE.PLACE_EXEC;
                m_StateInfo = state_info;

                return ( true );

            }
            else if ( m_State == STATE.PLACE_EXEC )
            {
                return ( true );
            }

            // スキルが実行できなかった
            return ( false );
        }

        /************************************************************/
        /*	スキルを実行できるか.										*/
        /************************************************************/
        private bool IsPlaceCheck( Player current_player )
        {
            if ( current_player.HandCard.Count <= 0 )
            {
                return false;
            }

            return true;
        }

        /************************************************************/
        /*	スキルを開始できるか.										*/
        /************************************************************/
        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // スキルを開始する
            m_CurrentPlayer = current_player;

            // Start only proceeds from PLACE_EXEC, after IsExecute; m_CurrentPlayer is stored even
            // when it returns false.
            if ( m_State == STATE.PLACE_EXEC )
            {
                for ( int i = 0; i < SELECT_NUM; i++ )
                {
                    m_MoveEnd[i] = false;
                }
                m_SelectNum = 0;
                // The side that plays this action drives the UI, and the other side waits for the
                // log.
                m_State = m_StateInfo.IsPlayPlayer() ? STATE.FADE : STATE.CONNECT_WAITING;

                return ( true );
            }

            return ( false );
        }

        /************************************************************/
        /*	スキルを更新する.											*/
        /*	戻り値  ：完了したら true.									*/
        /************************************************************/
        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool ret = false;
            
            switch ( m_State )
            {

                //-------------------------------------------
                // フェード
                //-------------------------------------------
                case STATE.FADE:

                    // Disables the next button while the dialog is up, and opens a fresh log from
                    // the stored StateInfo that every later step fills in.
                    Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
                    Field.Instance.m_FieldUI.FadeIn();

                    PlayLogInfo = new PlayLogInfo( m_StateInfo );
                    PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    m_State = STATE.CONFIRM;
                    break;

                //-------------------------------------------
                // 建てる確認
                //-------------------------------------------
                case STATE.CONFIRM:
                    Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
                    Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
                    Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

                    // The chess clock runs only while a decision is pending, and each button
                    // callback stops it.
                    if ( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart( this.Info.PlayerType );
                    }

                    // The red button declines: NO is logged immediately, the dialog is closed, and
                    // nothing else is recorded.
                    Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () =>
                    {
                        ChessClock.Instance.StopTime();

                        PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
                        PlayLog.Instance.AddLog( PlayLogInfo );

                        m_State = STATE.CLOSE;

                    } );
                    // The blue button accepts: YES is written, but the log is only sent in
                    // DECK_MOVE once all choices are known; the hand discard flow starts with
                    // local input.
                    Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () =>
                    {
                        ChessClock.Instance.StopTime();

                        PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;

                        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                        m_HandToDrop.StartFlow( true );

                        m_State = STATE.HAND_DROP_IN;
                    } );

                    // Update then idles until one of the callbacks changes the state.
                    m_State = STATE.CONFIRM_WAIT;

                    break;

                //-------------------------------------------
                // 建てる確認選択終了
                //-------------------------------------------
                case STATE.HAND_DROP_IN:
                    // Hides the confirm buttons one call after acceptance, both locally and on
                    // replay.
                    Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
                    m_State = STATE.HAND_DROP;
                    break;

                //-------------------------------------------
                // 手札捨てる処理
                //-------------------------------------------
                case STATE.HAND_DROP:
                    // Once the discard finishes, the locally chosen hand index is logged and the
                    // fade is lifted.
                    if ( m_HandToDrop.UpdateFlow( this.Info, current_player ) == true )
                    {
                        if ( m_StateInfo.IsPlayPlayer() )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        }

                        Field.Instance.m_FieldUI.FadeOut();

                        // Locally, opens the deck card list allowing 0 to SELECT_NUM cards
                        // filtered by TARGET_SYS_ID, so choosing none is allowed; the replay side
                        // goes straight to CONNECT_MOVE.
                        if ( m_StateInfo.IsPlayPlayer() )
                        {
                            Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetID( TARGET_SYS_ID );

                            Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

                            Field.Instance.m_SelectCardListFlow.In( phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DECK );

                            m_State = STATE.DECK_SELECT;
                        }
                        else
                        {
                            m_State = STATE.CONNECT_MOVE;
                        }
                    }

                    break;

                //-------------------------------------------
                // 通信待ち
                //-------------------------------------------
                case STATE.CONNECT_WAITING:
                    // Outside PvP, a log declining the skill is queued for the non-playing side,
                    // so that side answers NO.
                    if ( Setting.Instance.m_IsPvp == false )
                    {
                        PlayLogInfo ai_log = new PlayLogInfo( m_StateInfo.Clone() );
                        ai_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        ai_log.LogType = PlayLogInfo.TYPE.SKILL;
                        ai_log.Param[(int)SKILL_PARAM_0322.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;

                        PlayLog.Instance.AddLog( ai_log );
                    }

                    if ( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart( this.Info.PlayerType );
                    }

                    // Reads the next log; SKILL logs drive this skill, and any other type goes to
                    // the phase's common handler while waiting continues.
                    PlayLogInfo log_info = PlayLog.Instance.GetLog();

                    if ( log_info != null )
                    {
                        ChessClock.Instance.StopTime();

                        if ( log_info.LogType == PlayLogInfo.TYPE.SKILL )
                        {
                            PlayLogInfo = log_info;
                            // On YES, the logged hand index seeds HandToDrop so the replay
                            // discards the same card. On NO, the skill ends with no selection, so
                            // EXEC finishes at once.
                            if ( PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_CONFIRM] == (int)SELECT_TYPE.YES )
                            {
                                // ハンドのＩｎｄｅｘ保存
                                m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_HAND_INDEX];
                                m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                                m_HandToDrop.StartFlow( false );

                                m_State = STATE.HAND_DROP_IN;
                            }
                            else
                            {
                                m_State = STATE.EXEC;
                            }
                        }
                        else
                        {
                            phase.CommonPlayLogSetting( log_info );
                        }
                    }

                    break;

                //-------------------------------------------
                // ウィンドウ非表示
                //-------------------------------------------
                case STATE.CLOSE:
                    Field.Instance.m_FieldUI.FadeOut();
                    Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
                    Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

                    m_State = STATE.EXEC;

                    break;

                case STATE.DECK_SELECT:
                    if ( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart( this.Info.PlayerType );
                    }

                    // When the selection is confirmed, the clock stops and the list closes; the
                    // result is read in the Out callback, and DECK_SELECT_OUT keeps Update idle
                    // until that callback runs.
                    if ( Field.Instance.m_SelectCardListFlow.Update() )
                    {
                        ChessClock.Instance.StopTime();

                        Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

                        // ウィンドウ非表示
                        Field.Instance.m_SelectCardListFlow.Out( () =>
                        {
                            // Defaults are written first, so an empty selection logs count 0 and
                            // index -1 for both deck and drop.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_INDEX] = -1;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_NUM] = 0;
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_INDEX] = -1;

                            m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_NUM] = m_SelectNum;
                            // The deck PosIndex of each chosen card is logged, so the replay side
                            // can find the same card in its own deck list.
                            for ( int i=0; i<m_SelectNum; i++ )
                            {
                                m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_INDEX+i] = m_SelectCard[i].Info.PosIndex;
                            }

                            // The logged drop count is how far the placement would overflow the
                            // character area. Example: one card chosen while the area already
                            // holds Defines.CHARA_PLACE_MAX characters gives 1.
                            if ( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_NUM] =  m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                            }

                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        });

                        m_State = STATE.DECK_SELECT_OUT;
                    }

                    break;

                //-------------------------------------------
                //  移動
                //-------------------------------------------
                case STATE.CONNECT_MOVE:
                    // On replay, the logged count is clamped to 0..SELECT_NUM and each logged deck
                    // index is resolved against this deck. The first missing or out-of-range index
                    // stops the loop, so m_SelectNum counts only resolved cards. Example: count 1
                    // with index -1 yields 0 cards.
                    int log_select_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_NUM], 0, SELECT_NUM );
                    List<CardInfo> list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

                    m_SelectNum = 0;
                    for ( int i=0; i<log_select_num; i++ )
                    {
                        int no = PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DECK_INDEX + i];

                        if ( list == null || no < 0 || no >= list.Count )
                        {
                            break;
                        }

                        m_SelectCard[i] = list[no].Card;
                        m_SelectNum++;
                    }

                    // Logged drop indexes are copied up to the capacity of m_DropIndex.
                    int log_drop_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_NUM], 0, m_DropIndex.Length );
                    for( int i=0; i<log_drop_num; i++ )
                    {
                        m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_INDEX+i];
                    }

                    m_DropCnt = 0;
                    m_State = STATE.BATTLE_DROP_CHECK;

                    break;

                //-------------------------------------------
                //  選択した
                //-------------------------------------------
                case STATE.BATTLE_DROP_CHECK:
                    // Re-evaluated after every drop, so BATTLE_DROP repeats until the chosen cards
                    // fit alongside the current characters.
                    if ( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
                    {
                        m_DropNum =  m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

                        if ( m_StateInfo.IsPlayPlayer() )
                        {
                            m_BattleToDrop.StartFlow( true, 0, this.StateInfo.IsBattleChange );
                        }
                        else
                        {
                            // Replay uses the logged drop position for this round, falling back to
                            // 0 when m_DropCnt is past the stored indexes.
                            int drop_index = m_DropCnt < m_DropIndex.Length ? m_DropIndex[m_DropCnt] : 0;
                            m_BattleToDrop.StartFlow( false, drop_index, this.StateInfo.IsBattleChange );
                        }

                        m_State = STATE.BATTLE_DROP;
                    }
                    else
                    {
                        m_State = STATE.DECK_MOVE;
                    }
                    break;

                //-------------------------------------------
                //  選択した
                //-------------------------------------------
                case STATE.BATTLE_DROP:
                    if ( m_BattleToDrop.UpdateFlow( this.Info, current_player ) == true )
                    {
                        if ( m_StateInfo.IsPlayPlayer() )
                        {
                            // Locally, each dropped character's index is logged at
                            // SELECT_DROP_INDEX + m_DropCnt before the count advances.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0322.SELECT_DROP_INDEX+m_DropCnt] = m_BattleToDrop.m_DropIndex;
                        }

                        m_DropCnt++;

                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;

                //-------------------------------------------
                //  デッキから移動
                //-------------------------------------------
                case STATE.DECK_MOVE:
                    {
                        Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

                        // The complete log is sent here, after the hand, deck and drop choices
                        // have all been recorded.
                        if ( m_StateInfo.IsPlayPlayer() )
                        {
                            PlayLog.Instance.AddLog( PlayLogInfo );
                        }

                        // Each chosen card leaves the deck for the character area and is placed
                        // after the existing characters. Arrivals are staggered by 0.5 seconds
                        // each, so the first starts at 0 and a second would start at 0.5.
                        for( int i=0; i<m_SelectNum; i++ )
                        {
                            m_SelectCard[i].Info.AddActionLog( this.Info,CardInfo.ACT_TYPE.PLACE_BATTLE );
                            m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
                            m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                            m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                            m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

                            float delay = i * 0.5f;
                            m_SelectCard[i].SetDelay( delay );

                            current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
                        }

                        // 山札切れ確認
                        if ( m_SelectNum > 0 )
                        {
                            // Deck-out is checked only when a card actually left the deck.
                            phase.CheckDeckOut( current_player, target_player );
                        }

                        // シャッフルしてIndex更新
                        current_player.Deck.Shuffle();

                        // After the shuffle, every remaining deck card gets PosIndex 0..n-1 and
                        // PosNum n and is flagged to move to its new slot.
                        List<CardInfo> list1 = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                        for ( int i=0; i<list1.Count; i++)
                        {
                            list1[i].PosIndex = i;
                            list1[i].PosNum = list1.Count;
                            list1[i].SetState( CardInfo.STATE.MOVE, true );
                            list1[i].SetState( CardInfo.STATE.CONTROL, false );
                        }

                        // The deck counter display is refreshed with the new remaining count.
                        Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), this.Info.PlayerType );

                        m_State = STATE.EXEC;
                    }
                    break;

                //-------------------------------------------
                // スキル実行終了
                //-------------------------------------------
                case STATE.EXEC:
                    {
                        bool end_check = false;

                        // Finishes only when no chosen card is still flagged MOVE, and each card
                        // that has arrived plays its effect and sound once, guarded by m_MoveEnd.
                        // With no chosen cards, the first call returns true.
                        for ( int i = 0; i < m_SelectNum; i++ )
                        {
                            if ( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) == true )
                            {
                                end_check = true;
                            }
                            else
                            {
                                if ( m_MoveEnd[i] == false )
                                {
                                    EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );
                                    DSM.Play( "SE", "18_cardset" );
                                    m_MoveEnd[i] = true;
                                }
                            }
                        }

                        if ( end_check == false )
                        {
                            ret = true;
                        }
                    }
                    break;
            }

            return ret;

        }

        /************************************************************/
        /*	スキルを中止する.											*/
        /************************************************************/
        public override void Stop()
        {
            // Returning to NONE lets IsExecute offer the skill again.
            m_State = STATE.NONE;
        }

        /************************************************************/
        /*	スキルをリセットする.										*/
        /************************************************************/
        public override void Reset()
        {
            // スキルの実行を中止する
            Stop();
        }
        
        //----------------------------------
        // この情報で既に実行済なら、呼んでください.
        //
        //----------------------------------
        public override void AlreadyDone()
        {
            // Jumps straight to EXEC, so Update only performs the finishing check over the current
            // selection.
            m_State = STATE.EXEC;
        }
    }
}
