/*
 * Runs an automatic card skill as a state machine that advances on repeated Update calls. While
 * its card is in the character position and a qualifying ally reports it as a power-up target, the
 * skill raises field power by POWER_UP_PARAM. It then lets the player take up to one
 * feature-matching card from their drop zone and animates it into the hand. The acting player
 * picks through the shared selection list UI and records the pick in a PlayLogInfo, while the
 * other side waits in CONNECT_WAITING for a SKILL log and rebuilds the same pick from its
 * drop-zone indices. Start must come before Update, Update returns true only once EXEC is reached,
 * and Stop removes the bonus whenever the state is not NONE.
 */
using UnityEngine;

namespace Battle
{
    namespace Skill_0506
    {
        // root 0506       : 自動 パワー+7000  自分のドロップゾーンから「チルド軍」のカード１枚を手札に加える
        public class Automatic : SkillBase
        {
            /// <summary>
            /// The same amount goes to CommonFieldPowerUp in UP_PARAM and to CommonFieldPowerDown
            /// in Stop, so the bonus and its removal match.
            /// </summary>
            private const int POWER_UP_PARAM  = 7000;
            /// <summary>
            /// Sets the selection list maximum, the length of m_SelectCard and the number of index
            /// slots written to the log, so all three stay in step.
            /// </summary>
            private const int SELECT_NUM      = 1;
            /// <summary>
            /// Compared by CardTable.IsContainChar against the CharaID of the hero and of each
            /// character card in IsPowerPlus.
            /// </summary>
            private const string TARGET_CHARA_ID = "チルド";
            /// <summary>
            /// Passed to AddIgnoreID on the selection list before the list opens.
            /// </summary>
            private const string IGNORE_SYS_ID   = "506";

            /// <summary>
            /// Slots in PlayLogInfo.Param that follow the base automatic slots. The count sits at
            /// AUTOMATIC_END and the drop-zone index of the i-th chosen card sits at AUTOMATIC_END
            /// + 1 + i. The writing side and the reading side both use this layout.
            /// </summary>
            public enum SKILL_PARAM_0506
            {
                SELECT_CHARACTER_NUM        =  0 + SkillBase.AUTOMATIC_END,
                SELECT_CHARACTER_INDEX      ,
            }

            /// <summary>
            /// FOCUS_WAIT and SELECT_OUT have no case in Update, so the skill idles in them until a
            /// tween callback or a selection-close callback moves it on.
            /// </summary>
            private enum STATE
            {
                NONE            = 0,
                UP_PARAM        ,
                SELECT_IN       ,
                SELECT          ,
                SELECT_OUT      ,
                CONNECT_WAITING ,
                FOCUS_UP        ,
                FOCUS_WAIT,
                HAND_MOVE       ,
                HAND_MOVE_WAIT  ,
                EXEC            ,
            }

            private STATE m_State;
            /// <summary>
            /// Set in Start and reused by UP_PARAM and Stop, so the bonus is removed from the same
            /// player it was given to.
            /// </summary>
            private Player m_CurrentPlayer;

            /// <summary>
            /// Number of cards actually taken, 0 or 1, filled either from the local selection or
            /// from a received log.
            /// </summary>
            private int m_SelectNum;
            private Card[] m_SelectCard = new Card[SELECT_NUM];
            /// <summary>
            /// Position in m_SelectCard of the card currently animating; Start resets it to 0 and
            /// HAND_MOVE_WAIT advances it.
            /// </summary>
            private int m_MoveIndex;

            // ==================================================
            // virtual function
            // ==================================================

            public static SkillBase Create()
            {
                return new Automatic();
            }

            // ==================================================
            public override SKILL_TYPE GetSkillType()
            {
                return SKILL_TYPE.AUTOMATIC;
            }

            // ==================================================
            // カード効果時のエフェクト再生中か
            public override bool IsPlayEffect()
            {
                // True only while the state is UP_PARAM, which Start sets and the next Update
                // leaves after applying the bonus.
                return ( m_State == STATE.UP_PARAM );
            }

            // ==================================================
            // カード効果時のエフェクト/音の再生
            public override void PlaySkillEffect()
            {
                EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC,
                    Card.gameObject, new Vector3( 0f, 0f, 0f ) );
            }

            // ==================================================
            // スキルの実行中
            public override bool IsRunning( Player current_player, Player target_player )
            {
                // Every state other than NONE counts as running, including EXEC, until Stop resets
                // it.
                return ( m_State != STATE.NONE );
            }

            // ==================================================
            // スキルが全完了しフィールドに戻れるならtrue
            public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
            {
                // While idle, the skill may fire only from the character position and only if
                // IsPowerPlus finds a qualifying card. Once running, it reports that it can finish
                // when the turn ends or when IsEffectExitPos is true for this card's info.
                if( m_State == STATE.NONE )
                {
                    if( Info.Position != CardInfo.POSITION.CHARACTER )
                    {
                        return false;
                    }

                    if( !IsPowerPlus( current_player ) )
                    {
                        return false;
                    }

                    return true;
                }
                else if( IsEndTurn( state_info ) || IsEffectExitPos( Info ) )
                {
                    return true;
                }

                return false;
            }

            // ==================================================
            // スキルの実行開始
            public override bool Start( Player current_player, Player target_player,PlayLogInfo log )
            {
                m_CurrentPlayer = current_player;

                // A second Start while the skill is running does not restart it. Instead it calls
                // Stop, which removes the bonus and returns to NONE, and then reports false.
                if( m_State == STATE.NONE )
                {
                    m_MoveIndex = 0;
                    m_State = STATE.UP_PARAM;

                    return true;
                }

                Stop();

                return false;
            }

            // ==================================================
            public override bool Update( PhaseBase phase, Player current_player, Player target_player )
            {
                bool ret = false;

                switch( m_State )
                {
                case STATE.UP_PARAM:
                    {
                        // Applies the bonus once; the state moves on in the same call, so later
                        // frames do not add it again.
                        CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM, null );

                        // 相手ターン中時
                        m_State = ( StateInfo.IsPlayPlayer() ) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
                    }
                    break;

                case STATE.SELECT_IN:
                    {
                        // A new log is built for each activation, so its Param slots describe only
                        // this selection.
                        PlayLogInfo = new PlayLogInfo( StateInfo );
                        
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;                            
                        
                        // An empty drop zone skips the UI and logs a no-choice entry with count 0
                        // and index -1, so a SKILL log is still produced for the waiting side.
                        if( current_player.DropCard.Count > 0 )
                         {
                            // ドロップゾーン選択表示
                            Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
                            
                            Field.Instance.m_SelectCardListFlow.TypeClear();
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
                            Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
                            
                            Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
                            // A MinNum of 0 lets the player confirm with nothing chosen;
                            // m_SelectNum is then 0 and FOCUS_UP goes straight to EXEC.
                            Field.Instance.m_SelectCardListFlow.MinNum = 0;
                            Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "チルド軍" );
                            Field.Instance.m_SelectCardListFlow.AddIgnoreID( IGNORE_SYS_ID );
                            
                            Field.Instance.m_SelectCardListFlow.In( phase,
                                current_player, Info.PlayerType, CardInfo.POSITION.DROP );
                            
                            m_State = STATE.SELECT;
                        }
                        else
                        {
                            // カードを選択できない場合
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0506.SELECT_CHARACTER_NUM] = 0;
                                
                                for( int i = 0; i < SELECT_NUM; ++i )
                                {
                                    PlayLogInfo.Param[( int )SKILL_PARAM_0506.SELECT_CHARACTER_INDEX + i] = -1;
                                }
                                
                                PlayLog.Instance.AddLog( PlayLogInfo );
                            }

                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.SELECT:
                    {
                        // タイムストップ問題
                        if( ChessClock.Instance.IsStop() )
                        {
                            // Restarts the acting player's clock if it was stopped, so selection
                            // time is counted while the list is open.
                            ChessClock.Instance.CountStart( Info.PlayerType );
                        }

                        // Returns true once the choice is confirmed; the clock is then stopped and
                        // the list is closed.
                        if( Field.Instance.m_SelectCardListFlow.Update() )
                        {
                            // タイムストップ問題
                            ChessClock.Instance.StopTime();
                            
                            Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

                            // The callback fills the log after the list has closed. Until then the
                            // state is SELECT_OUT, which Update ignores.
                            Field.Instance.m_SelectCardListFlow.Out( () =>
                            {
                                PlayLogInfo.Param[(int)SKILL_PARAM_0506.SELECT_CHARACTER_NUM] = 0;
                                
                                // 取得を始める前に残り枚数でのセットが必要
                                PlayLogInfo.Param[( int )SKILL_PARAM_0506.SELECT_CHARACTER_INDEX] = -1;
                                
                                m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
                                PlayLogInfo.Param[(int)SKILL_PARAM_0506.SELECT_CHARACTER_NUM] = m_SelectNum;

                                // For example, picking the card at drop-zone position 4 writes
                                // count 1 and index 4, and the receiving side later resolves this
                                // as DropCard[4]. With nothing picked the loop does not run,
                                // leaving count 0 and index -1.
                                for( int i = 0; i < m_SelectNum; ++i )
                                {
                                    m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
                                    PlayLogInfo.Param[(int)SKILL_PARAM_0506.SELECT_CHARACTER_INDEX + i] = m_SelectCard[i].Info.PosIndex;
                                }

                                // RPC LOG
                                if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                                {
                                    // The log is added only when IsPlayPlayerLog accepts it.
                                    PlayLog.Instance.AddLog( PlayLogInfo );
                                }

                                m_State = STATE.FOCUS_UP;
                            } );

                            m_State = STATE.SELECT_OUT;
                        }
                    }
                    break;

                case STATE.CONNECT_WAITING:
                    // PvP以外は選択なしのログを追加
                    if( !Setting.Instance.m_IsPvp )
                    {
                        // Outside PvP, a no-choice SKILL log attributed to the current player is
                        // added, using the same count 0 and index -1 layout as the empty-drop
                        // case.
                        PlayLogInfo empty_log = new PlayLogInfo( StateInfo.Clone() );
                        empty_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                        empty_log.LogType = PlayLogInfo.TYPE.SKILL;
                        empty_log.Param[(int)SKILL_PARAM_0506.SELECT_CHARACTER_NUM] = 0;

                        for( int i = 0; i < SELECT_NUM; ++i )
                        {
                            empty_log.Param[( int )SKILL_PARAM_0506.SELECT_CHARACTER_INDEX + i] = -1;
                        }

                        PlayLog.Instance.AddLog( empty_log );
                    }

                    // タイムストップ問題
                    if( ChessClock.Instance.IsStop() )
                    {
                        ChessClock.Instance.CountStart( Info.PlayerType );
                    }

                    // SelectCardListされるまでの繋ぎ
                    PlayLogInfo returnlog = PlayLog.Instance.GetLog();
                    // A null result leaves the state in CONNECT_WAITING, which polls again on the
                    // next Update.
                    if( returnlog != null )
                    {
                        // タイムストップ問題
                        ChessClock.Instance.StopTime();

                        // Only a SKILL log carries this skill's selection. It replaces
                        // PlayLogInfo, and its indices are resolved against current_player's drop
                        // zone. Any other log type is handed to the phase while waiting continues.
                        if( returnlog.LogType == PlayLogInfo.TYPE.SKILL )
                        {
                            PlayLogInfo = returnlog;

                            m_SelectNum = PlayLogInfo.Param[( int )SKILL_PARAM_0506.SELECT_CHARACTER_NUM];

                            for( int i = 0; i < m_SelectNum; ++i )
                            {
                                int select_card_idx = PlayLogInfo.Param[( int )SKILL_PARAM_0506.SELECT_CHARACTER_INDEX + i];
                                m_SelectCard[i] = current_player.DropCard[select_card_idx].Card;
                            }

                            m_State = STATE.FOCUS_UP;
                        }
                        else
                        {
                            // 通信の再接続
                            phase.CommonPlayLogSetting( returnlog );
                        }
                    }
                    break;

                //--- ドロップから手札へ戻る
                case STATE.FOCUS_UP:
                    {
                        // With nothing chosen, all of the move steps are skipped.
                        if( m_SelectNum > 0 )
                        {
                            m_SelectCard[m_MoveIndex].Info.SkillReset();    // SkillReset(演出なしで情報だけ戻す)

                            m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, true );

                            // Position becomes HAND here, before the tween starts, so the card has
                            // already changed position when HAND_MOVE calls TrimList with DROP.
                            m_SelectCard[m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
                            // The completion callback of this 0.5 second move tween advances to
                            // HAND_MOVE; until it runs, the state is FOCUS_WAIT.
                            m_SelectCard[m_MoveIndex].SetMoveTween( new Vector3( 0f, 0f, -300f ), 0.5f, 0f, true, () =>
                            {
                                m_State = STATE.HAND_MOVE;
                            } );
                            m_SelectCard[m_MoveIndex].SetRotateTween( new Vector3( 0f, 0f, 0f ), 0.5f );
                            m_SelectCard[m_MoveIndex].SetScaleTween( new Vector3( 1f, 1f, 1f ), 0.5f );
                            m_State = STATE.FOCUS_WAIT;
                        }
                        else
                        {
                            m_State = STATE.EXEC;
                        }
                    }
                    break;

                case STATE.HAND_MOVE:
                    {
                        // 引いた場合はスキルとぶつかる場合があるので、ここでリストへ
                        current_player.AppendList( current_player.HandCard, m_SelectCard[m_MoveIndex].Info );

                        // Renumbers the whole hand after the append. For example, a 3-card hand
                        // gains the new card, and every card gets PosIndex 0 to 3 and PosNum 4.
                        // Each card is flagged MOVE so it animates to its new slot.
                        for( int i = 0; i < current_player.HandCard.Count; ++i )
                        {
                            current_player.HandCard[i].PosIndex = i;
                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
                            current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
                            current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
                        }

                        // The drop list is trimmed after the card's Position changed, and the
                        // displayed drop count is then refreshed from the trimmed list.
                        current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );

                        Battle.Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );                    
                        
                        m_State = STATE.HAND_MOVE_WAIT;
                    }
                    break;
                    
                case STATE.HAND_MOVE_WAIT:
                    // Waits until no hand card still carries the MOVE flag. Then the next chosen
                    // card is processed, or EXEC is reached once m_MoveIndex reaches m_SelectNum.
                    bool is_move = false;
                    
                    for( int i = 0; i < current_player.HandCard.Count; ++i )
                    {
                        if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) )
                        {
                            is_move = true;
                            break;
                        }
                    }
                    
                    if( !is_move )
                    {
                        ++m_MoveIndex;
                        
                        if( m_MoveIndex >= m_SelectNum )
                        {
                            m_State = STATE.EXEC;
                        }
                        else
                        {
                            m_State = STATE.FOCUS_UP;
                        }
                    }
                    break;

                case STATE.EXEC:
                    // This is the only case where Update returns true, and the state stays EXEC
                    // until Stop.
                    ret = true;
                    break;
                }
                
                return ret;
            }

            // ==================================================
            public override void Stop()
            {
                // Any started state calls CommonFieldPowerDown with the same amount, while calling
                // Stop again in NONE only reassigns NONE.
                if( m_State != STATE.NONE )
                {
                    CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null, false );
                }

                m_State = STATE.NONE;
            }

            // ==================================================
            public override void Reset()
            {
                // Reset does nothing beyond Stop.
                Stop();
            }

            // ==================================================
            // パワーアップするか
            private bool IsPowerPlus( Player current_player )
            {
                // Checks the hero first, then each character card. The result is true at the first
                // skill that sits on a card whose CharaID passes IsContainChar and whose
                // IsPowerUpTarget accepts this card's Info.
                if( CardTable.IsContainChar( current_player.HeroCard.CharaID, TARGET_CHARA_ID ) )
                {
                    for( int skill_idx = 0; skill_idx < current_player.HeroCard.SkillList.Count; ++skill_idx )
                    {
                        SkillBase skill = current_player.HeroCard.SkillList[skill_idx];
                        
                        if( skill.IsPowerUpTarget( Info ) )
                        {
                            return true;
                        }
                    }
                }

                for( int card_idx = 0; card_idx < current_player.CharacterCard.Count; ++card_idx )
                {
                    if( CardTable.IsContainChar( current_player.CharacterCard[card_idx].CharaID, TARGET_CHARA_ID ) )
                    {
                        for( int skill_idx = 0; skill_idx < current_player.CharacterCard[card_idx].SkillList.Count; ++skill_idx )
                        {
                            SkillBase skill = current_player.CharacterCard[card_idx].SkillList[skill_idx];
                            
                            if( skill.IsPowerUpTarget( Info ) )
                            {
                                return true;
                            }
                        }
                    }
                }

                // No qualifying card or skill was found, so IsExecute keeps the skill idle.
                return false;
            }
        }
    }
}
