/*
 * Two skills are defined here. The attack skill only passes fixed numbers to DefaultAttack. The
 * energy-drop skill's IsExecute decides readiness from the NONE state alone. It requires an
 * enabled skill, the right side's turn, the card in the HERO position, a battle or defense phase,
 * and at least m_DropNum energy cards. Every failed check first runs BattleEndCheck and then
 * reports not ready through SetReady(false).
 */
namespace Battle.Skill_0002
{
	// アタック.
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// ドロータイプ数.
		/// </summary>
		private const int DRAW_PARAM = 1;

		/// <summary>
		/// パワーアップ数.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Attack t_skillBase = new Attack();
			t_skillBase.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return t_skillBase;
		}
	}

	// エナジードロップアクティベート.
	public class Activated : EnergyDropActivate
	{
		/// <summary>
		/// 行動開始に必要なドロップ数.
		/// </summary>
		private const int DROP_NUM = 1;

		/// <summary>
		/// パワーアップ値.
		/// </summary>
		private const int POWER_UP_PARAM = 5000;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Activated t_skillBase = new Activated();
			t_skillBase.SetParam( StateInfo.PHASE.BATTLE, DROP_NUM, POWER_UP_PARAM, EnergyDropActivate.END_TYPE.BATTLE, true );
			return t_skillBase;
		}

		/// <summary>
		/// 実行可否判定.
		/// </summary>
		/// <param name="state_info">State info.</param>
		/// <param name="current_player">Current player.</param>
		/// <param name="target_player">Target player.</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Stored before any check, so m_StateInfo is refreshed even when the method returns
			// early.
			m_StateInfo = state_info;

			// Only NONE is evaluated; any other state skips the switch and ends in
			// SetReady(false).
			switch( m_State )
			{
			case STATE.NONE:
				{
					//スキル有効か.
					if ( !IsEnableSkill( current_player, target_player ) )
					{
						//外野判定.
						BattleEndCheck( state_info, current_player );
						// 実行可能状態設定.
						return SetReady( false );
					}
					
					//ターンか.
					if ( state_info.Phase == StateInfo.PHASE.DEFENSE )
					{
						// In the defense phase the turn is tested against target_player rather
						// than current_player.
						if ( !IsCurrentTurn( state_info, target_player ) )
						{
							//外野判定.
							BattleEndCheck( state_info, current_player );
							// 実行可能状態設定.
							return SetReady( false );
						}
					}
					else
					{
						// In every phase other than defense, the turn must belong to
						// current_player.
						if ( !IsCurrentTurn( state_info, current_player ) )
						{
							//外野判定.
							BattleEndCheck( state_info, current_player );
							// 実行可能状態設定.
							return SetReady( false );
						}
					}

					//キャラクターに存在しているか.
					if ( Info.Position != CardInfo.POSITION.HERO )
					{
						//外野判定.
						BattleEndCheck( state_info, current_player );
						// 実行可能状態設定.
						return SetReady( false );
					}
					
					//バトルフェイズ、防御フェイズか.
					if ( state_info.Phase != StateInfo.PHASE.BATTLE &&
					     state_info.Phase != StateInfo.PHASE.DEFENSE )
					{
						//外野判定.
						BattleEndCheck( state_info, current_player );
						// 実行可能状態設定.
						return SetReady( false );
					}
					
					//ドロップに必要な数のエナジーが埋まっているか.
					if ( current_player.EnergyCard.Count < m_DropNum )
					{
						//外野判定.
						BattleEndCheck( state_info, current_player );
						// 実行可能状態設定.
						return SetReady( false );
					}
						
					//実行ターン保存.
					m_ExecTurn = state_info.Turn;
					// 実行可能状態設定.
					return SetReady( true );
				}
			}

			// 実行可能状態設定.
			return SetReady( false );
		}

		/// <summary>
		/// バトル終了チェック.
		/// </summary>
		private void BattleEndCheck( StateInfo state_info, Player current_player )
		{
			// Nothing happens while m_ContinueCnt is zero or less. Above zero, the effect is
			// stopped only when IsCurrentBattlePhase holds for current_player with no specific
			// card.
			if ( m_ContinueCnt > 0 )
			{
				if ( IsCurrentBattlePhase( state_info, current_player, null ) )
				{
					Stop();
				}
			}
		}
	}
}
