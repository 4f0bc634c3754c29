/*
 * Runs an automatic skill that breaks one opposing character on the owner's turn. IsExecute moves
 * from NONE to CHECK once the enable condition holds, and on to EXEC_WAIT if it is also the
 * owner's turn. Start then begins at FADE, and Update steps through target lookup, waiting for the
 * other side's log, the break and a final fade wait. The active turn player's side chooses and
 * logs the target; the other side waits in CONNECT_WAITING for that log and replays it.
 */
using UnityEngine;

namespace Battle.Skill_0596
{
    // 自分のターンに発動条件を満たした場合、
    // 相手のキャラクター1枚にブレイク1回を行う。
    public class Automatic : SkillBase
    {
        private const int   BREAK_NUM       = 1;          // ブレイク

        public enum SKILL_PARAM_0596
        {
            /// <summary>
            /// Param slot for the chosen character; this class uses slot 3, unlike the slot 5 used
            /// by the Activated class in the same namespace.
            /// </summary>
            SELECT_CHARACTER_INDEX  = 3,        // 選択インデックス
        };

        // バトルスキルの状態
        private enum STATE
        {
            /// <summary>
            /// CHECK means the enable condition held but it was not the owner's turn; the skill
            /// stays there until that condition fails.
            /// </summary>
            NONE = 0,
            CHECK,
            EXEC_WAIT,
            FADE,
            CONNECT_WAITING,
            CHARA_BREAK,
            EXEC,
        }

        private STATE               m_State ;                       // スキルの状態
        private BattleToBreak       m_BattleToBreak     = new BattleToBreak( );
        private TargetCharaToBreak  m_TargetCharaToBreak= new TargetCharaToBreak( );

        public Automatic( )
        {
        }

        public static SkillBase Create( )
        {
            return( new Automatic( ) );
        }

        public override SKILL_TYPE GetSkillType( )
        {
            return( SKILL_TYPE.AUTOMATIC );
        }

        public override bool IsPlayEffect( )
        {
            // The effect is reported only in FADE and CONNECT_WAITING, that is, from Start until
            // the break flow begins.
            return m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING;
        }

        public override void PlaySkillEffect( )
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0, 0, 0 ), 0.0f );
        }

        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // スキルの実行条件を保管
            if( m_State == STATE.NONE )
            {
                // スキルの発動条件をみたしている
                if( !IsEnableSkill( current_player, target_player ) )
                    return false;
                // The state moves to CHECK before the turn test, so a failed turn test still
                // leaves the skill out of NONE.
                m_State = STATE.CHECK;

                // 自分のターンじゃない
                if( !IsCurrentTurn( state_info, current_player ) )
                    return false;
                m_State = STATE.EXEC_WAIT;

                return true ;
            }

            // スキル実行可能
            if( m_State == STATE.EXEC_WAIT )
                return true ;

            // 対象キャラクターを失って条件を満たさなくなったら終了
            if( !IsEnableSkill( current_player, target_player ) )
                return true;

            // In CHECK or any running state, IsExecute returns true only once IsEnableSkill fails;
            // a Start from CHECK then fails and Stop returns the skill to NONE.
            return false ;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Only EXEC_WAIT may start; any other state is reset to NONE by Stop and reported as a
            // failure.
            if( m_State == STATE.EXEC_WAIT )
            {
                m_State = STATE.FADE;
                return true;
            }

            // 状態が不正
            Stop( );
            return false;
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool result = false ;

            switch( m_State )
            {
            case STATE.FADE:
                // Counts opposing characters while lifting each to BattleTop; with none, the skill
                // skips straight to EXEC without starting a fade.
                int chara_cnt = 0;

                // ブレイク可能キャラクターをフィールド上で操作可能に
                for( int loop = 0;loop < target_player.CharacterCard.Count;loop++ )
                {
                    target_player.CharacterCard[loop].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
                    chara_cnt++;
                }

                // ブレイク対象がある場合 
                if( chara_cnt > 0 )
                {
                    // Only the active turn player's side starts a fade, opens a new SKILL log and
                    // chooses the target interactively; the other side waits for that log.
                    if ( IsActiveTurnPlayer( StateInfo, current_player ) )
                    {
                        // フェードの開始
                        Field.Instance.m_FieldUI.FadeIn();

                        // ログ用の保管
                        PlayLogInfo = new PlayLogInfo( StateInfo );
                        PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                        // キャラクターブレイクの開始
                        m_TargetCharaToBreak.StartFlow( true, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
                        m_State = STATE.CHARA_BREAK;
                    }
                    else
                    {
                        m_State = STATE.CONNECT_WAITING;
                    }
                }
                // ブレイクする対象がない場合はスキップ
                else
                {
                    m_State = STATE.EXEC;
                }
                break;

            case STATE.CONNECT_WAITING:
                //オフラインだったら、自身のターン時間がログ間隔と同じのためログを入れて進行させる。
                if ( !Setting.Instance.m_IsPvp )
                {
                    // ログ保存
                    PlayLogInfo playLogInfo = new PlayLogInfo( StateInfo.Clone() );

                    // Offline, a log is made locally as if the owner had sent it, with the
                    // character index set to -1.
                    playLogInfo.LogStateInfo.PlayPlayerID = current_player.Info.ID;
                    playLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    //ログ保存(選択なしとして -1 で進行させる。)
                    playLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_CHARACTER_INDEX] = -1;

                    PlayLog.Instance.AddLog( playLogInfo );
                }

                // チェスクロック開始
                if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop( ) )
                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );

                // ログ取得
                PlayLogInfo playLog = PlayLog.Instance.GetLog( );
                // The clock for this card's player type runs while waiting. Any arriving log
                // pauses it, and logs of other types are handed to the phase instead.
                if( playLog != null )
                {
                    // チェスクロック一時停止
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime( );

                    if( playLog.LogType == PlayLogInfo.TYPE.SKILL )
                    {
                        // ログ設定
                        PlayLogInfo = playLog;
                        // The recorded index is preset, and StartFlow(false) replays the break
                        // without asking for a choice.
                        m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_CHARACTER_INDEX];

                        // キャラクターブレイクの開始
                        m_TargetCharaToBreak.StartFlow( false, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );
                        m_State = STATE.CHARA_BREAK;
                    }
                    else
                    {
                        phase.CommonPlayLogSetting( playLog );
                    }
                }

                break;

            // ブレイズの選択
            case STATE.CHARA_BREAK:
                // When the break finishes, the index is written and the log added only if
                // IsPlayPlayerLog accepts PlayLogInfo; both sides request a fade-out before EXEC.
                if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
                {
                    // ログの追加
                    if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    Field.Instance.m_FieldUI.FadeOut( );
                    m_State = STATE.EXEC;
                }
                break;

            // Waits until no fade is active, restores every opposing character to Default and
            // returns true; the state remains EXEC until Stop.
            case STATE.EXEC:
                // フェード待ち
                if( !Field.Instance.m_FieldUI.IsFadeActive( ) )
                {
                    // キャラクターのレイヤーを元に戻す
                    for( int loop = 0;loop < target_player.CharacterCard.Count;loop++ )
                    {
                        target_player.CharacterCard[loop].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
                    }

                    //  おしまい
                    result = true;
                }
                break;
            }

            return result ;
        }

        public override void Stop( )
        {
            // Stop returns to NONE from every state, including mid-flow.
            m_State = STATE.NONE ;
        }

        public override void Reset( )
        {
            Stop( );
        }
    }
}
