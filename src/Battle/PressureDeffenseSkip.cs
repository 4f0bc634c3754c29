//-----------------------
// 圧倒
//-----------------------
namespace Battle
{
	// 攻撃時、ガード使用時に相手のディフェンスカードを無視して攻撃できるスキル
	public class PressureDeffenseSkip : DefaultPressure
	{
		//----------------------------------------
		// スキル開始判定
		//----------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// In NONE, the skill may start only in the BATTLE phase, when current_player is
			// attacking and the skill is enabled.
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.BATTLE )
					return false;
				
				if( !IsAttack( current_player, null ) )
					return false;
				
				if( !IsEnableSkill( current_player, target_player ) )
					return false;
				
				return true;
			}
			
			// Once running, the skill stays active unless its card is at CHARACTER or HERO and
			// this is not the current battle phase; cards elsewhere return true.
			if( this.Card.Info.Position == CardInfo.POSITION.CHARACTER ||
			    this.Card.Info.Position == CardInfo.POSITION.HERO )
			{			
				// このカード自身を攻撃する場合は特別処理
				if(!IsCurrentBattlePhase(state_info, current_player, null))
					return false;
			}
			
			return true;
		}
		//----------------------------------------
		// スキル処理を開始する
		//----------------------------------------
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Players are stored before the state check because Stop, called when the start is
			// rejected, reads m_TargetPlayer.
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;
			if( m_State == STATE.NONE )
			{
				// ガードできない状態にする
				m_State = STATE.SET;
				return true;
			}
			Stop();
			return false;
		}
		//----------------------------------------
		// 更新処理
		//----------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool	complete = false;
			switch( m_State )
			{
				case STATE.SET:
				{
					// Sets the flag on the target player; completion is reported on the next
					// Update.
					m_TargetPlayer.IsPressureDeffense = true;

					m_State = STATE.EXEC;
					break;
				}
				case STATE.EXEC:
				{
					complete = true;		// 終了が来たらTRUE
					break;
				}
			}
			return complete;
		}
		//----------------------------------------
		// スキル処理を停止する
		//----------------------------------------
		public override void Stop()
		{
			// Stop undoes the flag set in SET and needs m_TargetPlayer from Start; Reset only
			// clears the state and leaves the flag as it is.
			m_TargetPlayer.IsPressureDeffense = false;

			m_State = STATE.NONE;
		}
		//----------------------------------------
		// スキル処理を停止する
		//----------------------------------------
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
