/*
 * Raises this card's power by UP_PARAM until the turn ends, when the card is in the hero position
 * during its owner's battle phase. IsExecute moves NONE to EXEC_WAIT, and Start moves it to
 * UP_PARAM. One Update then applies the gain and settles in UP_WAITING, and Stop removes the gain
 * and returns to NONE.
 */
using UnityEngine;

namespace Battle.Skill_0595
{
    // 自分のバトルフェイズに、ヒーローにいる場合、
    // ターン終了までこのカードの能力値を+5000する。
    public class Automatic : SkillBase
    {
        private const int   UP_PARAM        = 5000;         // アップパラメータ

        // バトルスキルの状態
        protected enum STATE
        {
            NONE = 0,
            BATTLE_START,
            EXEC_WAIT,
            UP_PARAM,
            UP_WAITING,
        }

        private STATE   m_State;                                // スキルの状態
        private Player  m_CurrentPlayer;                        // スキル発動したプレイヤー情報

        public Automatic( ) : base( )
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
            // The effect is reported only between Start and the first Update, while the state is
            // UP_PARAM.
            return( m_State == STATE.UP_PARAM );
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
                // 自分のターンじゃない
                if( !IsCurrentTurn( state_info, current_player ) )
                    return false;

                // バトルフェイズじゃない
                if( state_info.Phase != StateInfo.PHASE.BATTLE )
                    return false;
                // BATTLE_START is set before the enable and position checks, so if they fail the
                // skill leaves NONE and is not re-checked. IsExecute then returns true only at end
                // of turn, where Start fails and Stop resets it to NONE.
                m_State = STATE.BATTLE_START;

                // スキルの発動条件をみたしている
                if( !IsEnableSkill( current_player, target_player ) )
                    return false;

                // ヒーローにいない
                if( Info.Position != CardInfo.POSITION.HERO )
                    return false;

                m_State = STATE.EXEC_WAIT;
                return true;
            }

            // スキル開始
            if( m_State == STATE.EXEC_WAIT )
                return true;

            // ターン終了で終了
            if( !IsEndTurn( state_info ) )
                return false;

            return true;
        }

        public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
        {
            m_CurrentPlayer = current_player;

            if( m_State == STATE.EXEC_WAIT )
            {
                m_State = STATE.UP_PARAM;
                return true;
            }

            // 状態が不正
            Stop( );
            return false;
        }

        public override bool Update( PhaseBase phase, Player current_player, Player target_player )
        {
            bool result = false;

            switch( m_State )
            {
            case STATE.UP_PARAM:
                CommonFieldPowerUp( m_CurrentPlayer, UP_PARAM, Card );
                // UP_WAITING keeps the gain applied; every later Update returns true without
                // changing state.
                m_State = STATE.UP_WAITING;
                break;

            case STATE.UP_WAITING:
                result = true;
                break;
            }

            return result;
        }

        public override void Stop( )
        {
            // Power goes down only from UP_WAITING, matching the single CommonFieldPowerUp in
            // UP_PARAM; Stop ends in NONE from any state.
            if( m_State == STATE.UP_WAITING )
                CommonFieldPowerDown( m_CurrentPlayer, UP_PARAM, Card, false );
            m_State = STATE.NONE;
        }

        public override void Reset( )
        {
            Stop( );
        }

        // 能力値が上昇するか
        // info ：能力値が上昇する対象のカード情報
        public override bool IsPowerUpTarget( CardInfo info )
        {
            // Only this card, matched by UID, and only while the gain is applied.
            if( m_State == STATE.UP_WAITING )
            {
                if( Card.Info.UID == info.UID )
                    return true;
            }

            return false;
        }
    }
}
