/*
 * Runs an activated battle skill as a state machine: IsExecute decides readiness, Start arms the
 * flow, and Update advances it one step per call until it returns true. The flow puts one bullet
 * card with SysID TARGET_SYS_ID into energy and raises battle field power by POWER_UP_PARAM. It
 * then breaks one opposing character, or, if the opponent has none, draws DRAW_NUM card from the
 * deck. The side whose PlayPlayerID matches the activator chooses and records in
 * PlayLogInfo.Param, and the other side replays from it. PowerReset removes the gain once: when
 * IsExecute sees the activator's battle phase while not idle, or on Reset.
 */
using UnityEngine;

namespace Battle.Skill_0596
{
    // 対象のバレットカード1枚をエネルギーに置く。
    // 自分のバトルフェイズまで、バトルフィールドパワーを15000上昇させる。
    // 相手のキャラクター1枚にブレイク1回を行う。
    // 相手のキャラクターがいない場合、デッキからカード1枚をハンドに加える。
    public class Activated : SkillBase
    {
        private const int   SELECT_NUM      = 1;
        /// <summary>
        /// Added in UP_PARAM and removed by the same amount in PowerReset.
        /// </summary>
        private const int   POWER_UP_PARAM  = 15000;
        private const int   BREAK_NUM       = 1 ;            // 必要ブレイク数
        /// <summary>
        /// Card count passed to DeckDrawToHand when the opponent has no character.
        /// </summary>
        private const int   DRAW_NUM        = 1 ;            // ドロー

        // パラメータ
        public enum SKILL_PARAM_0596
        {
            /// <summary>
            /// Param slots shared with the replaying side. Bullet indexes start at slot 4, one per
            /// pick, so only a SELECT_NUM of 1 keeps them clear of SELECT_CHARACTER_INDEX at slot
            /// 5.
            /// </summary>
            SELECT_BULLET_NUM       = 3,
            SELECT_BULLET_INDEX     = 4,
            SELECT_CHARACTER_INDEX  = 5,
        };

        // バトルスキルの状態
        private enum STATE
        {
            /// <summary>
            /// NONE is idle; IsRunning is true in every other state, including END until Stop.
            /// </summary>
            NONE = 0,
            BULLET_TO_ENERGY_IN,
            BULLET_TO_ENERGY,
            UP_PARAM,
            CHARA_BREAK,
            DECK_DRAW,
            END,
        }

        private STATE   m_State;                            // スキルの状態
        private Player  m_CurrentPlayer;                    // スキル発動プレイヤー
        private Player  m_TargetPlayer;                     // スキル対象プレイヤー
        /// <summary>
        /// Ensures PowerReset subtracts POWER_UP_PARAM only after a matching power-up, and only
        /// once.
        /// </summary>
        private bool    m_IsPowerUp;                        // パワーアップ済み
        private int     m_MemTime;                          // 時間計測用

        /// <summary>
        /// Bullet SysID required both by IsExecute and by the selection list.
        /// </summary>
        private string TARGET_SYS_ID = "616";

        private BulletToEnergy      m_BulletToEnergy        = new BulletToEnergy( );
        private TargetCharaToBreak  m_TargetCharaToBreak    = new TargetCharaToBreak( );
        private DeckDrawToHand      m_DeckDrawToHand        = new DeckDrawToHand( );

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
                    // Outside defense only the activator's turn counts; during defense the turn
                    // check uses target_player instead.
                    if( !IsCurrentTurn( state_info, current_player ) )
                        return SetReady( false );
                }
                else if( !IsCurrentTurn( state_info, target_player ) )
                    return SetReady( false );

                if( Info.Position != CardInfo.POSITION.HERO )
                    return SetReady( false );

                // 実行できる条件の指定
                //対象キャラクターがバレットにあるか
                for( int idx = 0;idx < current_player.BulletCard.Count;idx++ )
                {
                    // Any single matching bullet card makes the skill ready; no match, or an empty
                    // list, means not ready.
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
                // A finished flow reports true at end of turn, bypassing SetReady.
                if( IsEndTurn( state_info ) )
                    return true;
            }

            return SetReady( false );
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            // Saved before the state check, so even a rejected call replaces the players
            // PowerReset uses.
            m_CurrentPlayer = current_player;
            m_TargetPlayer  = target_player;

            if( m_State == STATE.NONE )
            {
                m_IsPowerUp = false;
                PlayLogInfo = log;
                m_State = STATE.BULLET_TO_ENERGY_IN;

                SetReady( false );

                return true;
            }

            // 状態が不正
            Stop( );
            // Stop only clears END, so a rejected Start leaves an in-progress flow as it was.
            return false;
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool result = false;
            // True on the activator's side, which selects and writes the log; the other side reads
            // the same choices from PlayLogInfo.Param.
            bool isPlayer_0 = ( StateInfo.PlayPlayerID == current_player.Info.ID );

            switch( m_State )
            {
            case STATE.BULLET_TO_ENERGY_IN:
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
                    // The replaying side rebuilds the selection; for example, a recorded count of
                    // 1 reads the index from Param[4].
                    int select_num = PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_BULLET_NUM];
                    m_BulletToEnergy.m_SelectNum = select_num;
                    for( int loop = 0;loop < select_num;loop++ )
                    {
                        m_BulletToEnergy.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_BULLET_INDEX + loop] );
                    }
                }
                m_BulletToEnergy.StartFlow( isPlayer_0, current_player, target_player, SelectCardToEnergy.TYPE.DEFAULT );

                m_State = STATE.BULLET_TO_ENERGY;
                break;

            case STATE.BULLET_TO_ENERGY:
                // When the bullet move completes, the acting side copies its picks into the log;
                // adding the log waits until the break or draw branch.
                if( m_BulletToEnergy.UpdateFlow( phase, StateInfo, Info ) )
                {
                    if( isPlayer_0 )
                    {
                        int select_num = m_BulletToEnergy.m_SelectNum;
                        PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_BULLET_NUM] = select_num;
                        for( int loop = 0;loop < select_num;loop++ )
                        {
                            PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_BULLET_INDEX + loop] = m_BulletToEnergy.m_SelectIndex[loop];
                        }
                    }

                    m_State = STATE.UP_PARAM;
                }
                break;

            case STATE.UP_PARAM:
                // Power is raised on both sides before the target check, and flagged so PowerReset
                // can undo it.
                BattleFieldPowerUp( StateInfo, current_player, target_player, POWER_UP_PARAM );
                m_IsPowerUp = true;

                // ブレイク可能キャラクターをフィールド上で操作可能に
                int chara_cnt = 0;
                // All opposing characters go to BattleTop for picking, so chara_cnt equals
                // CharacterCard.Count; END resets them to Default.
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

                    // The replaying side presets the recorded target index before StartFlow.
                    if( !isPlayer_0 )
                        m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_CHARACTER_INDEX];
                    m_TargetCharaToBreak.StartFlow( isPlayer_0, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY );

                    m_State = STATE.CHARA_BREAK;
                }

                // 相手のキャラクターがエナジーにいない
                else
                {
                    // With no break to record, the acting side adds the log here; both sides then
                    // run the deck draw, and no fade is started on this path.
                    if ( isPlayer_0 )
                        PlayLog.Instance.AddLog( PlayLogInfo );

                    m_DeckDrawToHand.StartFlow( DRAW_NUM );

                    m_State = STATE.DECK_DRAW;
                }
                break;

            // ブレイズの選択
            case STATE.CHARA_BREAK:
                // After the break, the acting side stores the chosen index in slot 5 and adds one
                // log holding both choices; both sides then fade out.
                if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
                {
                    if( isPlayer_0 )
                    {
                        PlayLogInfo.Param[(int)SKILL_PARAM_0596.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
                        PlayLog.Instance.AddLog( PlayLogInfo );
                    }

                    Field.Instance.m_FieldUI.FadeOut( );

                    m_State = STATE.END;
                }
                break;

            // デッキからドロー
            case STATE.DECK_DRAW:
                // Draw completion moves straight to END; DECK_DRAW writes no log of its own.
                if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) )
                {
                    m_State = STATE.END;
                }
                break;

            // Waits for fades to finish, restores the character layers and returns true; the state
            // stays END until Stop.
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
            // Only END returns to NONE; other states are left as they are.
            switch( m_State )
            {
            case STATE.END:
                m_State = STATE.NONE;
                break;
            }
        }

        public override void Reset( )
        {
            // Removes any remaining power gain before going idle from any state.
            PowerReset( );
            m_State = STATE.NONE;
        }

        private void PowerReset( )
        {
            // Uses the players stored by Start, because its callers pass none.
            if( m_IsPowerUp )
            {
                BattleFieldPowerDown( StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM );
                m_IsPowerUp = false;
            }
        }
    }
}
