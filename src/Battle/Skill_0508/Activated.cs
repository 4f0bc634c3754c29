/*
 * Runs an activated main-phase skill for the hero card: the player drops one hand card, may bring
 * one deck card with the "ボージャック一味" feature within the level border onto the character field, and
 * discards field characters first if that would go over Defines.CHARA_PLACE_MAX. IsExecute gates
 * activation, Start arms the state machine, and Update advances it one state per call until END
 * reports that every placed card has stopped moving. The acting side records its hand, deck and
 * drop choices in PlayLogInfo.Param and sends the log; the other side replays those indices
 * instead of showing selection UI. For an AI player, GetEvaluationDataList stores hand and deck
 * UIDs in fields, and SetAILog, called from Start, turns them into log indices.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    namespace Skill_0508
    {
        // root 0508       : 起動 手札１枚をドロップゾーンへ置く 「ボージャック一味」のカード１枚をデッキからフィールドに出す
        public class Activated : SkillBase
        {
            /// <summary>
            /// Minimum hand size IsExecute requires before the skill can be readied.
            /// </summary>
            private const int HAND_DROP_NUM     = 1;
            /// <summary>
            /// Only deck cards within this level border are offered.
            /// </summary>
            private const int LEVEL_BORDER      = 1;
            /// <summary>
            /// Sizes m_SelectCard, m_MoveEnd and m_DropIndex, and is the MaxNum given to the deck
            /// selection list, so at most one deck card is brought out.
            /// </summary>
            private const int SELECT_NUM        = 1;

            /// <summary>
            /// Indices into PlayLogInfo.Param; values start at SkillBase.ACTIVATED_MAIN_END and
            /// each later member is one higher.
            /// </summary>
            public enum SKILL_PARAM_0508
            {
                SELECT_HAND_INDEX           = 0 + SkillBase.ACTIVATED_MAIN_END,
                /// <summary>
                /// Count of deck cards chosen, 0 or 1; 0 means the player took nothing from the
                /// deck.
                /// </summary>
                SELECT_CHARACTER_NUM        ,
                SELECT_CHARACTER_INDEX      ,
                /// <summary>
                /// Number of field characters to discard before placing; the acting side writes it
                /// only when placing would overflow the field.
                /// </summary>
                SELECT_DROP_NUM             ,
                /// <summary>
                /// Drop indices occupy consecutive slots from here, one per card pushed off the
                /// field.
                /// </summary>
                SELECT_DROP_INDEX           ,    //255まで
            }

            /// <summary>
            /// Acting flow: FADE, HAND_TO_DROP, DECK_SELECT_IN, DECK_SELECT, DECK_SELECT_OUT, then
            /// BATTLE_DROP_CHECK and BATTLE_DROP alternating, DECK_MOVE, END. The replaying side
            /// goes from HAND_TO_DROP to CONNECT_WAITING, then into BATTLE_DROP_CHECK. NONE means
            /// idle.
            /// </summary>
            private enum STATE
            {
                NONE                = 0,
                FADE                ,
                HAND_TO_DROP        ,
                DECK_SELECT_IN      ,
                DECK_SELECT         ,
                DECK_SELECT_OUT     ,
                BATTLE_DROP_CHECK   ,
                BATTLE_DROP         ,
                DECK_MOVE           ,
                CONNECT_WAITING     ,
                END                 ,
            }
                        
            /// <summary>
            /// NONE is the idle value; IsRunning, IsExecute and Start all branch on whether the
            /// state is NONE.
            /// </summary>
            private STATE m_State;
            
            /// <summary>
            /// Filled from the selection UI or from the log; 0 makes DECK_MOVE place nothing and
            /// lets END finish at once.
            /// </summary>
            private int m_SelectNum;
            /// <summary>
            /// Overflow still to discard this round, recomputed in BATTLE_DROP_CHECK from the
            /// current field count.
            /// </summary>
            private int m_DropNum;

            /// <summary>
            /// Cards being moved from the deck to the field; only the first m_SelectNum entries are
            /// valid.
            /// </summary>
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            
            /// <summary>
            /// UID picked by GetEvaluationDataList, or -1 when no deck card qualified; SetAILog
            /// converts it to a deck index.
            /// </summary>
            private int m_SelectDeckUid;
            
            /// <summary>
            /// Hand UID picked by GetEvaluationDataList, or -1; SetAILog converts it to a hand
            /// PosIndex.
            /// </summary>
            private int m_SelectHandUid;
            
            /// <summary>
            /// Tracks per selected card whether the landing effect and sound already played, so
            /// each plays once.
            /// </summary>
            private bool[] m_MoveEnd = new bool[SELECT_NUM];

            /// <summary>
            /// Completed discards so far; it selects both the log slot to write and the m_DropIndex
            /// entry to replay.
            /// </summary>
            private int m_DropCnt = 0;
            /// <summary>
            /// Discard indices read from the log in CONNECT_WAITING and consumed one per round on
            /// the replaying side.
            /// </summary>
            private int[] m_DropIndex = new int[SELECT_NUM];

            /// <summary>
            /// Sub-flows reused across activations: HandToDrop drives the hand discard,
            /// BattleToDrop drives one field discard per StartFlow/UpdateFlow cycle.
            /// </summary>
            HandToDrop m_HandToDrop = new HandToDrop();
            BattleToDrop m_BattleToDrop = new BattleToDrop();

            //============================================================
            //============================================================
            public static SkillBase Create()
            {
                // Factory returning a fresh instance, so per-activation fields start at their
                // declared defaults.
                return new Activated();
            }

            //============================================================
            public override SKILL_TYPE GetSkillType()
            {
                // Reports this skill as an activated main-phase skill.
                return SKILL_TYPE.ACTIVATED_MAIN;
            }

            // ==================================================
            // カード効果時のエフェクト再生中か
            public override bool IsPlayEffect()
            {
                // True only while the hand card is being dropped, which is when the skill effect
                // is considered to be playing.
                return ( m_State == STATE.HAND_TO_DROP );
            }

            // ==================================================
            // カード効果時のエフェクト/音の再生
            public override void PlaySkillEffect()
            {
                // Plays the SKILL_EXEC effect on this skill's own card, using the card's effect
                // rotation.
                EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject,
                    Card.GetCardEffectRot() );
            }

            //============================================================
            public override bool IsRunning( Player current_player, Player target_player )
            {
                // Any state other than NONE, including END, counts as running.
                return ( m_State != STATE.NONE );
            }

            //============================================================
            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
            {
                // Idle: decides whether the skill may be activated now. Running: decides whether
                // it has reached the end of the turn.
                if( m_State == STATE.NONE )
                {
                    // マリガン終わり  
                    if( !IsEnableSkill( current_player, target_player ) )
                    {
                        // Every failed check also clears the ready flag through SetReady.
                        return SetReady( false );
                    }
            
                    //発動タイミング メインフェイズ  
                    if( state_info.Phase != StateInfo.PHASE.MAIN )
                    {
                        return SetReady( false );
                    }
            
                    //発動タイミング 自ターンのメインフェイズ
                    if( !IsCurrentTurn( state_info, current_player ) )
                    {
                        return SetReady( false );
                    }

                    // The skill can be activated only while this card is the hero.
                    if( Card.Info.Position != CardInfo.POSITION.HERO )
                    {
                        return SetReady( false );
                    }

                    // A hand card is needed because the cost is dropping one; with an empty hand
                    // the skill is never readied.
                    if( current_player.HandCard.Count < HAND_DROP_NUM )
                    {
                        return SetReady( false );
                    }
                    
                    // All checks passed, so the skill is readied and IsExecute returns the value
                    // SetReady gives back.
                    return SetReady( true );
                }
                else
                {
                    //発動タイミング 自ターンの終わり
                    if( !IsEndTurn( state_info ) )
                    {
                        return SetReady( false );
                    }
                }

                // While running it reports done only at turn end; SetReady(false) is returned
                // otherwise.
                return true;
            }

            //============================================================
            public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
            {
                // Start only begins from idle; a second Start while running stops the skill and
                // returns false.
                if( m_State == STATE.NONE )
                {
                    // Clears the once-per-card effect flags left over from a previous activation.
                    for( int i = 0; i < SELECT_NUM; ++i )
                    {
                        m_MoveEnd[i] = false;
                    }
                    
                    // Update writes every choice into this log object, and DECK_MOVE sends it.
                    PlayLogInfo = log;
                    
                    // Must run before the flow starts: for an AI player it fills the log with the
                    // hand and deck choices made during evaluation.
                    SetAILog( current_player, target_player, log );
                    
                    // The first Update call begins in FADE.
                    m_State = STATE.FADE;
                    
                    // Clears the ready flag that IsExecute set, now that the skill has started.
                    SetReady( false );
                    return true;
                }
                
                Stop();
                return false;
            }

            //============================================================
            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                // Update returns true only from END, once no placed card is still moving; every
                // other state returns false.
                bool ret = false;

                switch( m_State )
                {
                case STATE.FADE:
                    {
                        // True when this client drives the acting player's choices; false means
                        // choices come from the log.
                        bool is_player = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
                    
                        // AIが考える必要あり
                        if( !is_player )
                        {
                            // For a non-acting player the hand index comes from the log rather
                            // than from a UI pick.
                            m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_HAND_INDEX];
                        }
                        
                        // Fades the field UI in for the hand pick; HAND_TO_DROP fades it out again
                        // when the drop finishes.
                        Field.Instance.m_FieldUI.FadeIn( 0.4f );
                        
                        // The flag tells HandToDrop whether this side picks interactively or uses
                        // the preset m_SelectHandIndex.
                        m_HandToDrop.StartFlow( is_player );

                        m_State = STATE.HAND_TO_DROP;
                    }
                    break;

                // --- 手札から選択したカードをドロップへ置いて終わったら戻る ---
                case STATE.HAND_TO_DROP:
                    // UpdateFlow returns true once the chosen hand card has reached the drop zone.
                    if( m_HandToDrop.UpdateFlow( Info, current_player ) )
                    {
                        Field.Instance.m_FieldUI.FadeOut(null,0f);

                        // RPCログ
                        if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                        {
                            // Written only after the flow finishes, so the log holds the hand
                            // index actually used.
                            PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        }

                        // Only the acting player picks from the deck; the other side replays the
                        // indices already in the log.
                        m_State = ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) ? STATE.DECK_SELECT_IN : STATE.CONNECT_WAITING;
                    }
                    break;

                // --- デッキから選択デッキへ ---
                case STATE.DECK_SELECT_IN:
                    {
                        // Sets up the deck picker: types are cleared, then a count range, a
                        // feature filter and a level filter are enabled before the limits are set.
                        Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                        Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
                        
                        Field.Instance.m_SelectCardListFlow.TypeClear();
                        
                        Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
                        Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
                        Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );

                        Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                        // A minimum of 0 lets the player confirm without choosing, which leaves
                        // m_SelectNum at 0.
                        Field.Instance.m_SelectCardListFlow.MinNum = 0;
                        
                        Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "ボージャック一味" );
                        Field.Instance.m_SelectCardListFlow.TargetLevelBorder = LEVEL_BORDER;
                        
                        // Opens the list over the current player's own deck, keyed by the hero's
                        // player type.
                        Field.Instance.m_SelectCardListFlow.In( phase,
                            current_player,
                            current_player.HeroCard.PlayerType, CardInfo.POSITION.DECK );
            
                        // スクロール終了
                        Field.Instance.m_HandScrollList.End();
            
                        m_State = STATE.DECK_SELECT;
                    }
                    break;

                // Keeps the turn clock running while the player chooses and stops it as soon as
                // the selection is confirmed.
                case STATE.DECK_SELECT:
                    // タイムストップ問題
                    if( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart( Info.PlayerType );
                    }
                    
                    if( Field.Instance.m_SelectCardListFlow.Update() )
                    {                        
                        // タイムストップ問題
                        ChessClock.Instance.StopTime();

                        Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

                        // Out runs this callback after the list closes; it records the choice and
                        // moves on to BATTLE_DROP_CHECK.
                        Field.Instance.m_SelectCardListFlow.Out( () =>
                        {
                            {
                                //--- この画面だけこの順番
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

                                // Stores the count before the indices so the replaying side knows
                                // how many index slots to read.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_NUM] = m_SelectNum;
                                
                                for( int i = 0; i < m_SelectNum; ++i )
                                {
                                    m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                    // Writes the fixed first index each time, so only one selected
                                    // card is recorded, matching SELECT_NUM of 1.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_INDEX] = m_SelectCard[i].Info.PosIndex;
                                }
                                
                                // The field holds four characters; e.g. 4 on field plus 1 chosen
                                // gives 1 card to drop first.
                                if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
                                {
                                    // Example: 1 chosen and 4 on the field with a maximum of 4
                                    // gives 1 + 4 - 4 = 1 discard.
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
                                }
                            }

                            // Resets the discard counter before the discard loop starts.
                            m_DropCnt = 0;
                            m_State = STATE.BATTLE_DROP_CHECK;
                        } );

                        // DECK_SELECT_OUT has no case in Update, so Update does nothing here until
                        // the Out callback changes the state.
                        m_State = STATE.DECK_SELECT_OUT;
                    }
                    break;

                // 接続待ち
                case STATE.CONNECT_WAITING:
                    {
                        {
                            
                            // Deck indices are resolved against the current deck list, which must
                            // be in the same order the sender saw.
                            m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_NUM];
                            
                            // Fetched once; each logged index is used directly as a position in
                            // this list.
                            List<CardInfo> deck_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
                            
                            for( int i = 0; i < m_SelectNum; ++i )
                            {
                                // Index slots are read as SELECT_CHARACTER_INDEX + i, so slot i
                                // belongs to the i-th chosen card.
                                int select_card_idx = PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_INDEX + i];
                                m_SelectCard[i] = deck_list[select_card_idx].Card;
                            }

                            // Loop bound comes from the log, so with no overflow recorded this
                            // reads no discard indices.
                            for( int i = 0; i < PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_DROP_NUM]; ++i )
                            {
                                m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_DROP_INDEX + i];
                            }
                        }

                        // Discard replay starts from the first logged index.
                        m_DropCnt = 0;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;

                // --- 表側表示になったカードをドロップへ（最大４枚） ---
                case STATE.BATTLE_DROP_CHECK:
                    {
                        // Re-evaluated after each drop: CharacterCard shrinks by one per drop, so
                        // the loop stops once the total reaches four.
                        if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
                        {
                            // Example: m_SelectNum 1 with 4 characters on the field and a maximum
                            // of 4 gives m_DropNum 1; after one discard the field count is 3 and
                            // the check fails.
                            m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

                            if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                            {                            
                                // The acting player picks the card to drop; the remote side
                                // replays m_DropIndex for this round.
                                m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
                            }
                            else
                            {
                                // Replays the logged field index for round m_DropCnt instead of
                                // asking for a choice.
                                m_BattleToDrop.StartFlow( false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange );
                            }

                            m_State = STATE.BATTLE_DROP;
                        }
                        else
                        {
                            // No overflow, including the case of no chosen card or none left to
                            // discard, so placement begins.
                            m_State = STATE.DECK_MOVE;
                        }
                    }
                    break;

                case STATE.BATTLE_DROP:
                    // UpdateFlow returns true when one field character has been discarded; control
                    // goes back to the check.
                    if( m_BattleToDrop.UpdateFlow( Info, current_player ) )
                    {
                        if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                        {
                                // Each drop's chosen index is logged in order so the other side
                                // removes the same cards.
                                PlayLogInfo.Param[(int)SKILL_PARAM_0508.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
                        }
                        
                        // Advances to the next log slot and next replay index.
                        m_DropCnt++;
                        m_State = STATE.BATTLE_DROP_CHECK;
                    }
                    break;

                // --- グリッドへ移動 ---
                case STATE.DECK_MOVE:
                    {
                        // 確認ウインドウを消す
                        Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
                        
                        // RPCログ
                        if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                        {
                            // The log is sent only once all drops are recorded, so it carries the
                            // full sequence.
                            PlayLog.Instance.AddLog( PlayLogInfo );
                        }

                        // Places each chosen card after the existing characters and appends it to
                        // the character list.
                        for( int i = 0; i < m_SelectNum; ++i )
                        {
                            m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
                            // Takes away control and marks the card as moving; END polls MOVE to
                            // know when it has landed.
                            m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
                            m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );

                            // デッキ位置情報 ⇒ リーダー情報にしておき、表に戻す。
                            m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
                            // New characters are placed after existing ones; with several, each is
                            // delayed half a second more.
                            m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
                            // Example: 3 characters and 1 chosen gives PosIndex 3 and PosNum 4.
                            m_SelectCard[i].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;

                            float delay_time = i * 0.5f;
                            // The first card starts at once; any later card would start 0.5 s
                            // after the one before.
                            m_SelectCard[i].SetDelay( delay_time );
                            
                            // CharacterCard.Count is read for PosIndex and PosNum before
                            // AppendList adds the card.
                            current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
                        }
                        
                        // CheckDeckOut runs only when a card actually left the deck.
                        if( m_SelectNum > 0 )
                        {
                            // デッキのカードがリーダーだったら確認
                            phase.CheckDeckOut( current_player, target_player );
                        }

                        // デッキシャッフル
                        current_player.Deck.Shuffle();

                        // After the shuffle every deck card is renumbered 0..n-1 with PosNum n and
                        // set moving, so positions match the new order.
                        List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
                        for( int i = 0; i < deck_list.Count; ++i )
                        {
                            deck_list[i].PosIndex = i;
                            deck_list[i].PosNum   = deck_list.Count;

                            deck_list[i].SetState( CardInfo.STATE.MOVE, true );
                            deck_list[i].SetState( CardInfo.STATE.CONTROL, false );
                        }

                        // Refreshes the deck counter on the field using the rest count after the
                        // card was removed.
                        Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );
                        
                        m_State = STATE.END;
                    }
                    break;

                case STATE.END:
                    {
                        // Stays false unless some chosen card still has MOVE set.
                        bool is_move = false;
                        
                        for( int i = 0; i < m_SelectNum; ++i )
                        {
                            // A card still moving keeps the skill running; its landing effect
                            // waits for a later Update.
                            if( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
                            {
                                is_move = true;
                            }	
                            else
                            {
                                if( !m_MoveEnd[i] )
                                {
                                    // 演出
                                    EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE,
                                        m_SelectCard[i].gameObject,
                                        m_SelectCard[i].GetCardEffectRot() );
                                    // Effect and sound play once per card when its movement ends;
                                    // the skill ends when no selected card is still moving.
                                    DSM.Play( "SE", "18_cardset" );
                                    
                                    // Flags this card so later END updates do not replay its
                                    // effect and sound.
                                    m_MoveEnd[i] = true;
                                }
                            }
                        }
                        
                        // With m_SelectNum 0 the loop does nothing, so END finishes on its first
                        // update.
                        if( !is_move )
                        {                            
                            ret = true;
                        }
                    }
                    break;
                }
                
                return ret;
            }

            //============================================================
            //============================================================
            public override void Stop()
            {
                // Only the state is reset; choices and log data are overwritten on the next
                // activation.
                m_State = STATE.NONE;
            }

            // ==================================================
            public override void Reset()
            {
                // Reset does the same as Stop.
                Stop();
            }

            //============================================================
            //============================================================
            public override List<ThinkingRoutineBase.EvaluationData> GetEvaluationDataList( Player ai_player, Player target_player, bool is_last )
            {
                // The AI skips this when the deck has under five cards, the field already has four
                // characters, or the hand is empty.
                if( ( ai_player.Deck.GetRestNum( false ) < 5 ) || ( ai_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX ) || ( ai_player.HandCard.Count < 1 ) )
                {
                    return null;
                }

                //############################################################
                //############################################################
                bool is_exist_target_weak = false;
                // Stays 0 when no opponent character is cost 2 or less and not BREAK_DONE.
                int target_power = 0;
                {
                    for( int i = 0; i < target_player.CharacterCard.Count; i++ )
                    {
                        // A weak target is cost 2 or less and not BREAK_DONE.
                        if( ( target_player.CharacterCard[i].Cost <= 2 ) && !target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ) )
                        {
                            is_exist_target_weak = true;

                            // Ends at the first weak opponent card found, so target_power is that
                            // card's power rather than the minimum.
                            if( ( target_power == 0 ) || ( target_power > target_player.CharacterCard[i].Power ) )
                            {
                                target_power = target_player.CharacterCard[i].Power;
                            }

                            break;
                        }
                    }
                }

                //############################################################
                //############################################################
                bool is_exist_target_weak_actable = false;
                {
                    for( int i = 0; i < target_player.CharacterCard.Count; i++ )
                    {
                        // Same test as above, but the card must also not be in REST.
                        if( ( target_player.CharacterCard[i].Cost <= 2 ) && !target_player.CharacterCard[i].IsState( CardInfo.STATE.BREAK_DONE ) && !target_player.CharacterCard[i].IsState( CardInfo.STATE.REST ) )
                        {
                            is_exist_target_weak_actable = true;
                            break;
                        }
                    }
                }

                //############################################################
                //############################################################
                bool is_exist_energy = false;
                // At least one energy card is one of the conditions for the SysID 534 pick below.
                if( ai_player.EnergyCard.Count >= 1 )
                {
                    is_exist_energy = true;
                }

                //############################################################
                //############################################################
                List<CardInfo> deck_card_list = ai_player.Deck.GetCard( CardInfo.POSITION.DECK );

                // Set when the deck holds a card with SysID 518; this is one condition of the
                // first deck pick.
                bool is_exist_focus_active_skill5 = false;
                {
                    for( int i = 0; i < deck_card_list.Count; ++i )
                    {
                        if( deck_card_list[i].SysID == "518" )
                        {
                            is_exist_focus_active_skill5 = true;
                            break;
                        }
                    }
                }

                //############################################################
                //############################################################
                m_SelectDeckUid = -1;

                // はめ手    相手に追加のキャラが出たので足止め＋落とす
                if( is_exist_target_weak && is_exist_energy && is_exist_focus_active_skill5 && ( target_power > 10000 ) )
                {
                    // There is no break, so the last deck card with SysID 534 wins.
                    for( int i = 0; i < deck_card_list.Count; ++i )
                    {
                        if( deck_card_list[i].SysID == "534" )
                        {
                            m_SelectDeckUid = deck_card_list[i].UID;
                        }
                    }
                }

                // 活動停止
                if( is_exist_target_weak_actable && ( m_SelectDeckUid == -1 ) )
                {
                    // Tried only when the opponent has an actable weak card and nothing was picked
                    // yet; the last SysID 520 card wins.
                    for( int i = 0; i < deck_card_list.Count; ++i )
                    {
                        if( deck_card_list[i].SysID == "520" )
                        {
                            m_SelectDeckUid = deck_card_list[i].UID;
                        }
                    }
                }

                // バグ技    自分のキャラを相手に受ける
                if( ( m_SelectDeckUid == -1 ) && ( target_power <= 10000 ) )
                {
                    // Tried when nothing is picked and the weak target's power is 10000 or less,
                    // which includes target_power 0 when none was found.
                    for( int i = 0; i < deck_card_list.Count; ++i )
                    {
                        if( deck_card_list[i].SysID == "535" )
                        {
                            m_SelectDeckUid = deck_card_list[i].UID;
                        }
                    }
                }

                // 仲間サーチ
                {
                    // The search tries cost 1 first, then cost 0, taking the first matching deck
                    // card at each cost.
                    int select_cost = 1;
                    
                    // Searches cost 1, then cost 0; this overrides any earlier special pick once a
                    // matching card exists.
                    for( int power_nest = 0; power_nest < 2; power_nest++ )
                    {
                        for( int i = 0; i < deck_card_list.Count; ++i )
                        {
                            if( CardTable.IsContainFeature( deck_card_list[i].FeatureID, "ボージャック一味" ) && ( deck_card_list[i].Cost == select_cost ) )
                            {
                                m_SelectDeckUid = deck_card_list[i].UID;
                                break;
                            }
                        }

                        if( m_SelectDeckUid != -1 )
                        {
                            break;
                        }

                        // After the cost 0 pass the outer loop ends, so no cost below 0 is tried.
                        --select_cost;
                    }
                }

                //############################################################
                //############################################################
                m_SelectHandUid = -1;

                // ボージャック一味以外の低コストカードを選ぶ
                {
                    // Hand picks exclude used cards and, in this pass, cards with the "ボージャック一味"
                    // feature.
                    int select_cost = 0;
                    // Tries hand costs up to 0, 1, then 2, keeping the last matching card in hand
                    // order.
                    for( int power_nest = 0; power_nest < 3; power_nest++ )
                    {
                        for( int i = 0; i < ai_player.HandCard.Count; ++i )
                        {
                            // Cost is compared with <=, so each pass also takes cheaper cards than
                            // in the previous pass.
                            if( !ai_player.HandCard[i].IsUse() && !CardTable.IsContainFeature( ai_player.HandCard[i].FeatureID, "ボージャック一味" ) && ( ai_player.HandCard[i].Cost <= select_cost ) )
                            {
                                m_SelectHandUid = ai_player.HandCard[i].UID;
                            }
                        }

                        if( m_SelectHandUid != -1 )
                        {
                            break;
                        }

                        ++select_cost;
                    }
                }

                // パワーマイナス
                if( m_SelectHandUid == -1 )
                {
                    // The first pass already covered cost 0 cards without the feature, so this
                    // fallback can only add a cost 0 feature card; the last one in hand wins.
                    for( int i = 0; i < ai_player.HandCard.Count; ++i )
                    {
                        if( ( ai_player.HandCard[i].Cost == 0 ) && !ai_player.HandCard[i].IsUse() )
                        {
                            m_SelectHandUid = ai_player.HandCard[i].UID;
                        }
                    }
                }

                // 足止め・拘束
                if( m_SelectHandUid == -1 )
                {
                    for( int i = 0; i < ai_player.HandCard.Count; ++i )
                    {
                        // Last fallback: the last unused hand card with SysID 517.
                        if( ( ai_player.HandCard[i].SysID == "517" ) && !ai_player.HandCard[i].IsUse() )
                        {
                            m_SelectHandUid = ai_player.HandCard[i].UID;
                        }
                    }
                }

                //############################################################
                //############################################################
                if( ( m_SelectHandUid != -1 ) && ( m_SelectDeckUid != -1 ) )
                {
                    // Both a hand card and a deck card are needed; then one evaluation entry with
                    // card_point 5.0 is returned.
                    List<ThinkingRoutineBase.EvaluationData> list = new List<ThinkingRoutineBase.EvaluationData>();
                    
                    ThinkingRoutineBase.EvaluationData data = new ThinkingRoutineBase.EvaluationData();
                    
                    data.SetDefault(ai_player);
                    
                    data.card_point = 5.0f;
                    
                    list.Add( data );

                    return list;
                }
                else
                {                    
                    // Without both picks the AI does not offer this skill.
                    return null;
                }
            }

            //============================================================
            //============================================================
            private void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
            {
                // Acts only when the log belongs to the current player and that player is AI;
                // human choices come from Update instead.
                if( ( log.LogStateInfo.PlayPlayerID == current_player.Info.ID ) && current_player.IsAI() )
                {
                    // The evaluation choices are stored in fields, so SetAILog relies on
                    // GetEvaluationDataList having run first on this instance.
                    if( ( m_SelectHandUid == -1 ) || ( m_SelectDeckUid == -1 ) )
                    {
                        // The error is only logged; any slot whose UID is not found keeps its
                        // earlier value.
                        Debug.LogError( "Skill 508 Select Error" );
                    }

                    for( int i = 0; i < current_player.HandCard.Count; ++i )
                    {
                        if( current_player.HandCard[i].UID == m_SelectHandUid )
                        {
                            // Stores the hand card's PosIndex, which FADE later gives HandToDrop
                            // on a side that does not pick.
                            log.Param[(int)SKILL_PARAM_0508.SELECT_HAND_INDEX] = current_player.HandCard[i].PosIndex;
                            break;
                        }
                    }

                    List<CardInfo> temp_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

                    for( int i = 0; i < temp_list.Count; ++i )
                    {
                        if( temp_list[i].UID == m_SelectDeckUid )
                        {
                            // Writes count 1 only when the deck UID is found, since the AI picks
                            // exactly one deck card.
                            log.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_NUM] = 1;
                            // Records the deck card's PosIndex, which the replay side uses to
                            // index the deck list.
                            log.Param[(int)SKILL_PARAM_0508.SELECT_CHARACTER_INDEX] = temp_list[i].PosIndex;
                            break;
                        }
                    }
                }
            }
        }
    }
}
