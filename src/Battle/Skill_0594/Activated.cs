/*
 * Runs an activated battle skill as a state machine: IsExecute decides readiness, Start arms the
 * flow, and Update advances it one step per call until it returns true. The flow moves one bullet
 * card with SysID TARGET_SYS_ID to energy and raises battle field power by POWER_UP_PARAM. It then
 * breaks one opposing character, or, if the opponent has none, makes the opponent drop a hand
 * card. The side whose PlayPlayerID matches the activator chooses and records in PlayLogInfo.Param
 * while the other side replays, with the roles swapped for the hand drop. PowerReset undoes the
 * gain once: when IsExecute sees the activator's battle phase while the skill is not idle, or on
 * Reset.
 */
using UnityEngine;

namespace Battle.Skill_0594
{
    // 対象のバレットカード1枚をエネルギーに置く。
    // 自分のバトルフェイズまで、バトルフィールドパワーを15000上昇させる。
    // 相手のキャラクター1枚にブレイク1回を行う。
    // 相手のキャラクターがいない場合、相手はハンド1枚をドロップする。
    public class Activated : SkillBase
    {
        /// <summary>
        /// Amount added by BattleFieldPowerUp in UP_PARAM and subtracted again in PowerReset, so
        /// both steps must use this one constant.
        /// </summary>
        private const int   POWER_UP_PARAM  = 15000;
        /// <summary>
        /// Number of bullet cards the acting side must pick; it also bounds how many index slots
        /// are written from SELECT_BULLET_INDEX onward.
        /// </summary>
        private const int   SELECT_NUM      = 1;
        /// <summary>
        /// Passed to TargetCharaToBreak.StartFlow as the break count.
        /// </summary>
        private const int   BREAK_NUM       = 1;        // 必要ブレイク数

        // パラメータ
        public enum SKILL_PARAM_0594
        {
            /// <summary>
            /// Slots in PlayLogInfo.Param that carry choices between the two sides. Bullet indexes
            /// fill SELECT_BULLET_INDEX + n, one per pick, so one pick uses only slot 4, while two
            /// picks would write slot 5, which SELECT_CHARACTER_INDEX also uses.
            /// </summary>
            SELECT_BULLET_NUM       = 3,
            SELECT_BULLET_INDEX     = 4,
            SELECT_CHARACTER_INDEX  = 5,
            SELECT_HAND_INDEX       = 6,            // ハンドへのインデックス
            USED_RANDOM             = 7,            // ランダム選択したか
        };

        // 発生ランダム
        public enum USED_RANDOM
        {
            /// <summary>
            /// Stored as an int in the USED_RANDOM slot; YES tells the waiting side that the
            /// dropped card was picked at random after a time-out.
            /// </summary>
            NO  = 0,
            YES = 1,
        };

        // バトルスキルの状態
        private enum STATE
        {
            /// <summary>
            /// NONE is the idle state; IsRunning reports the skill active in every other state,
            /// including END until Stop returns it to NONE.
            /// </summary>
            NONE = 0,
            BULLET_TO_ENERGY_IN,
            BULLET_TO_ENERGY,
            UP_PARAM,
            CHARA_BREAK,
            CONNECT_WAITING,
            HAND_DROP,
            /// <summary>
            /// Handled together with HAND_DROP, but marks that the time-out random pick has already
            /// been made so it is not repeated.
            /// </summary>
            TIME_OUT_AFTER,
            END,
        };

        private STATE   m_State;                            // スキルの状態
        /// <summary>
        /// Both players are kept by Start because PowerReset takes no parameters but must power
        /// down for the same pair that was powered up.
        /// </summary>
        private Player  m_CurrentPlayer;                    // スキル発動プレイヤー
        private Player  m_TargetPlayer;                     // スキル対象プレイヤー
        /// <summary>
        /// Guards PowerReset so POWER_UP_PARAM is subtracted only after a power-up, and only once.
        /// </summary>
        private bool    m_IsPowerUp;                        // パワーアップ済み
        private int     m_MemTime;                          // 時間計測用

        private BulletToEnergy      m_BulletToEnergy        = new BulletToEnergy( );
        private TargetCharaToBreak  m_TargetCharaToBreak    = new TargetCharaToBreak( );
        private HandToDrop          m_HandToDrop            = new HandToDrop( );

        /// <summary>
        /// SysID a bullet card must have, both for IsExecute to report ready and for the selection
        /// list to accept the card.
        /// </summary>
        string TARGET_SYS_ID            = "614";

        public Activated( ) : base( )
        {
        }

        public static SkillBase Create( )
        {
            return( new Activated( ) );
        }

        public override SKILL_TYPE GetSkillType( )
        {
            return( SKILL_TYPE.ACTIVATED_BATTLE );
        }

        public override void PlaySkillEffect( )
        {
            EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot( ), 0.0f );
        }
        public override bool IsPlayEffect( )
        {
            return false;
        }

        // スキル発動が実行中か？
        public override bool IsRunning( Player current_player, Player target_player )
        {
            if( m_State != STATE.NONE )
                return true;

            return false;
        }

        public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
        {
            // スキル終了
            if( m_State == STATE.NONE )
            {
                // スキル発動の条件を満たしているか？
                if( !IsEnableSkill( current_player, target_player ) )
                    return SetReady( false );

                // バトルフェイズじゃないとダメ
                if( state_info.Phase != StateInfo.PHASE.BATTLE &&
                    state_info.Phase != StateInfo.PHASE.DEFENSE )
                    return SetReady( false );

                // 防御フェイズ中はAT側のターンでの実行も許可
                if( state_info.Phase != StateInfo.PHASE.DEFENSE )
                {
                    // Outside the defense phase only the activator's turn qualifies; during
                    // defense the turn check uses target_player, so the skill can be used in the
                    // opponent's turn.
                    if( !IsCurrentTurn( state_info, current_player ) )
                        return SetReady( false );
                }
                else if( !IsCurrentTurn( state_info, target_player ) )
                    return SetReady( false );

                // The card itself must sit in the HERO position.
                if( Info.Position != CardInfo.POSITION.HERO )
                    return SetReady( false );

                // 実行できる条件の指定
                //対象キャラクターがバレットにあるか
                for( int idx = 0;idx < current_player.BulletCard.Count;idx++ )
                {
                    // Ready as soon as any one bullet card matches; an empty bullet list, or no
                    // match, falls through to not ready.
                    if( current_player.BulletCard[idx].SysID == TARGET_SYS_ID )
                    {
                        return SetReady( true );
                    }
                }

                return SetReady( false );
            }

            // 自分のバトルフェイズ終了時に元に戻す
            if( IsCurrentBattlePhase( state_info, current_player ) )
                PowerReset( );

            // 処理終了
            if( m_State == STATE.END )
            {
                // Once finished, the skill reports true only at end of turn, and this exit skips
                // SetReady, unlike every other return here.
                if( IsEndTurn( state_info ) )
                    return true;
            }

            return SetReady( false );
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Players are stored before the state check, so even a rejected Start replaces the
            // pair PowerReset will later use.
            m_CurrentPlayer = current_player;
            m_TargetPlayer  = target_player;

            if( m_State == STATE.NONE )
            {
                // A fresh activation clears the power flag and adopts the incoming log, whose
                // Param slots the acting side writes and the replaying side reads.
                m_IsPowerUp = false;
                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;

                SetReady( false );

                return true;
            }

            // 状態が不正
            Stop( );
            // Start fails from any non-idle state; since Stop only clears END, a flow still in
            // progress keeps its state.
            return false;
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool result = false;
            // True on the side whose PlayPlayerID is the activating player. That side selects
            // through UI flows and writes PlayLogInfo; the other side rebuilds the same choices
            // from PlayLogInfo.Param.
            bool isPlayer_0 = ( StateInfo.PlayPlayerID == current_player.Info.ID );

            switch( m_State )
            {
            case STATE.BULLET_TO_ENERGY_IN:
                // Both sides clear the types first; the acting side then configures the list to
                // need SELECT_NUM cards matching TARGET_SYS_ID.
                m_BulletToEnergy.TypeClear( );
                if( isPlayer_0 )
                {
                    m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
                    m_BulletToEnergy.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
                    m_BulletToEnergy.SelectCardListFlow.NeedNum = SELECT_NUM;
                    m_BulletToEnergy.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
                }
                else
                {
                    // The replaying side takes count and indexes from the log; for example, a
                    // recorded count of 1 reads only Param[4].
                    int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_NUM];
                    m_BulletToEnergy.m_SelectNum = select_num;
                    for( int loop = 0;loop < select_num;loop++ )
                    {
                        m_BulletToEnergy.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_INDEX + loop] );
                    }
                }
                m_BulletToEnergy.StartFlow( isPlayer_0, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT );

                m_State = STATE.BULLET_TO_ENERGY;
                break;

            case STATE.BULLET_TO_ENERGY:
                // UpdateFlow is polled on each call. When it reports done, the acting side copies
                // its picks into the log, but the log is only added later, in the break or the
                // fallback branch.
                if( m_BulletToEnergy.UpdateFlow( phase, StateInfo, Info ) )
                {
                    if( isPlayer_0 )
                    {
                        int select_num = m_BulletToEnergy.m_SelectNum;
                        PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_NUM] = select_num;
                        for( int loop = 0;loop < select_num;loop++ )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_BULLET_INDEX + loop] = m_BulletToEnergy.m_SelectIndex[loop];
                        }
                    }

                    m_State = STATE.UP_PARAM;
                }
                break;

            case STATE.UP_PARAM:
                // Power is raised on both sides before any target check, and the flag is set right
                // after so PowerReset can undo it even if the flow stops later.
                BattleFieldPowerUp( StateInfo, current_player, target_player, POWER_UP_PARAM );
                m_IsPowerUp = true;

                // ブレイク可能キャラクターをフィールド上で操作可能に
                int chara_cnt = 0;
                // Every opposing character is lifted to the BattleTop layer so it can be picked,
                // which makes chara_cnt equal CharacterCard.Count; END puts them back on Default.
                for( int loop = 0;loop < target_player.CharacterCard.Count;loop++ )
                {
                    target_player.CharacterCard[loop].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
                    chara_cnt++;
                }

                // 相手のキャラクターがエナジーにある
                //  →フェードイン→相手にキャラクター選択
                if( chara_cnt > 0 )
                {
                    Field.Instance.m_FieldUI.FadeIn( );

                    // The replaying side presets the recorded target before StartFlow; the acting
                    // side passes true and chooses.
                    if( !isPlayer_0 )
                        m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_CHARACTER_INDEX];
                    m_TargetCharaToBreak.StartFlow( isPlayer_0, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

                    m_State = STATE.CHARA_BREAK;
                }

                // 相手のキャラクターがエナジーにいない
                //  →ハンドドロップ
                else
                {
                    // No break will be recorded, so the acting side adds its log now, carrying
                    // only the bullet choice.
                    if( isPlayer_0 )
                        PlayLog.Instance.AddLog( PlayLogInfo );

                    // With an empty opposing hand there is nothing to drop, and the flow goes
                    // straight to END without any fade.
                    if( target_player.HandCard.Count > 0 )
                    {
                        OpponentSelectIn( current_player, target_player, false );

                        // PlayLogInfo is dropped here because the drop is chosen on the non-acting
                        // side, which builds its own log; the acting side later takes that log
                        // from PlayLog in CONNECT_WAITING.
                        PlayLogInfo = null;

                        // 相手ターンエフェクトのときにのみ、相手のハンド枚数が多い場合はフェードと演出が起こり
                        // 相手側のログの到着が遅れる可能性があるので最初から演出を出さない
                        if( isPlayer_0 )
                        {
                            m_State = STATE.CONNECT_WAITING;
                        }
                        else
                        {
                            // This branch runs on the non-acting side, which picks the card to
                            // drop itself via StartFlow(true) and records the pick in a new SKILL
                            // log.
                            Field.Instance.m_FieldUI.FadeIn( );

                            PlayLogInfo = new PlayLogInfo( StateInfo );
                            PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                            m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                            m_HandToDrop.StartFlow( true );

                            m_State = STATE.HAND_DROP;
                        }
                    }
                    else
                    {
                        m_State = STATE.END;
                    }
                }
                break;

            // ブレイズの選択
            case STATE.CHARA_BREAK:
                // When the break finishes, the acting side writes the chosen character into slot 5
                // and adds the single log that also holds the bullet choice.
                if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
                {
                    if( isPlayer_0 )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    Field.Instance.m_FieldUI.FadeOut( );

                    m_State = STATE.END;
                }
                break;

            // ハンドドロップ
            case STATE.HAND_DROP:
            case STATE.TIME_OUT_AFTER:
                // 制限時間オーバー
                if( m_State != STATE.TIME_OUT_AFTER && SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( target_player.HeroCard.PlayerType ) && !isPlayer_0 )
                {
                    // On a chess clock time-out for the target player, only the dropping side
                    // picks one hand index at random, gives that card to HandToDrop and flags
                    // USED_RANDOM. Switching to TIME_OUT_AFTER keeps this from running again.
                    int[] select_card_list = RandomSelectIndex( target_player.HandCard.Count, 1 );
                    m_HandToDrop.SetRandomCard( target_player.HandCard[select_card_list[0]].Card );
                    PlayLogInfo.Param[(int)SKILL_PARAM_0594.USED_RANDOM] = (int)USED_RANDOM.YES;
                    m_State = STATE.TIME_OUT_AFTER;
                }

                // A chosen or random drop finishes here; the dropping side stores the index in
                // SELECT_HAND_INDEX and adds its log for the waiting side.
                if( m_HandToDrop.UpdateFlow( Info , target_player ) )
                {
                    OpponentSelectEnd( current_player, target_player );

                    if( !isPlayer_0 )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    Field.Instance.m_FieldUI.FadeOut( );

                    m_State = STATE.END;
                }
                break;

            case STATE.CONNECT_WAITING:
                //オフラインだったら、自身のターン時間がログ間隔と同じのためログを入れて進行させる。
                if ( !Setting.Instance.m_IsPvp )
                {
                    // ログ保存
                    PlayLogInfo playLogInfo = new PlayLogInfo( StateInfo.Clone() );

                    // Offline, a log is made on the spot as if the target player had sent it, with
                    // SELECT_HAND_INDEX set to -1 instead of a chosen card.
                    playLogInfo.LogStateInfo.PlayPlayerID = target_player.Info.ID;
                    playLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

                    //ログ保存
                    playLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX] = -1;

                    PlayLog.Instance.AddLog( playLogInfo );
                }

                // チェスクロック開始
                if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop( ) )
                    SingletonMonoBehaviour<ChessClock>.Instance.CountStart( target_player.HeroCard.PlayerType );

                // ログ取得
                PlayLogInfo playLog = PlayLog.Instance.GetLog( );
                // The target's clock runs while waiting. Any arriving log pauses it, and logs that
                // are not SKILL go to the phase's common handling instead of this skill.
                if( playLog != null )
                {
                    // チェスクロック一時停止
                    SingletonMonoBehaviour<ChessClock>.Instance.StopTime( );

                    if( playLog.LogType == PlayLogInfo.TYPE.SKILL )
                    {
                        PlayLogInfo = playLog;

                        // ランダム選択
                        if( PlayLogInfo.Param[(int)SKILL_PARAM_0594.USED_RANDOM] == (int)USED_RANDOM.YES )
                        {
                            // The result is discarded: this repeats the one-card RandomSelectIndex
                            // made on the timed-out side, while the card actually dropped comes
                            // from SELECT_HAND_INDEX below.
                            RandomSelectIndex( target_player.HandCard.Count, 1 );
                        }
                        m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0594.SELECT_HAND_INDEX];

                        // ハンドドロップ開始
                        m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
                        // StartFlow(false) replays the recorded drop instead of asking for a
                        // choice.
                        m_HandToDrop.StartFlow( false );

                        m_State = STATE.HAND_DROP;
                    }
                    else
                    {
                        phase.CommonPlayLogSetting( playLog );
                    }
                }

                break;

            // Waits for any fade to finish, then restores every opposing character to Default and
            // returns true; the state stays END until Stop.
            case STATE.END:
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

            return result;
        }

        public override void Stop( )
        {
            // Only a finished flow returns to NONE; Stop leaves every other state unchanged.
            switch( m_State )
            {
            case STATE.END:
                m_State = STATE.NONE;
                break;
            }
        }

        public override void Reset( )
        {
            // Unlike Stop, Reset removes any remaining power gain and returns to NONE from every
            // state.
            PowerReset( );
            m_State = STATE.NONE;
        }

        private void PowerReset( )
        {
            // Uses the players saved by Start, since this method is called from IsExecute and
            // Reset, which pass none to it.
            if( m_IsPowerUp )
            {
                BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM );
                m_IsPowerUp = false;
            }
        }
    }
}
