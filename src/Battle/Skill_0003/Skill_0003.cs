namespace Battle.Skill_0003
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
			// Same settings as card 0001's attack.
			Attack t_skillBase = new Attack();
			t_skillBase.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return t_skillBase;
		}
	}

	// ストライク.
	public class Strike : DefaultStrike
	{
		/// <summary>
		/// Flow runs NONE to EXEC_WAIT to DRAW to DRAW_WAIT to END; RESULT_CHECK is only checked in
		/// IsExecute.
		/// </summary>
		private enum STATE
		{
			NONE,				//なし.
			RESULT_CHECK,		//勝敗判定.
			EXEC_WAIT,			//実行待ち.
			DRAW,				//ドロー.
			DRAW_WAIT,			//ドロー終了待ち.
			END,				//終了.
		}

		/// <summary>
		/// 状態.
		/// </summary>
		private STATE m_State;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Strike t_skillBase = new Strike();
			return t_skillBase;
		}
		
		/// <summary>
		/// エフェクト再生可能か.
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			// The effect plays only in the one frame that performs the draw.
			return ( m_State == STATE.DRAW );
		}

		/// <summary>
		/// 実行可否判定.
		/// </summary>
		/// <param name="state_info">State info.</param>
		/// <param name="current_player">Current player.</param>
		/// <param name="target_player">Target player.</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			switch( m_State )
			{
			case STATE.NONE:
				{
					//ストライク倍加スキル有効条件判定.
					if ( !IsExecuteStrikeSkill( state_info, current_player, target_player ) )
					{
						// In NONE the strike rule from the base class decides whether the skill
						// arms.
						return false;
					}

					// 実行待ち状態に.
					m_State = STATE.EXEC_WAIT;
					// Armed; Start must then see EXEC_WAIT to begin the draw.
					return true;
				}
			case STATE.EXEC_WAIT:
				{
					// Stays executable until Start takes it forward, so an armed skill is not
					// dropped between checks.
					return true;
				}
			case STATE.RESULT_CHECK:
				{
					//攻撃が続いている時は停止.
					if ( current_player.AttackCard != null )
					{
						// While this card is still the attacker the skill is held, not reset.
						if( current_player.AttackCard.UID == Info.UID )
						{
							return false;
						}
					}
					
					// 尽きての終了.
					Stop();
					return false;
				}
			default:
				{
					//攻撃が続いている時は停止.
					if ( current_player.AttackCard != null )
					{
						if( current_player.AttackCard.UID == Info.UID )
						{
							// In every other state a running attack by this card likewise reports
							// false without stopping.
							return false;
						}
					}
					
					// 継続状態設定.
					return true;
				}
			}
		}
	
		/// <summary>
		/// 開始.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		/// <param name="log">ログ.</param>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			//実行可否チェック.
			if ( m_State == STATE.EXEC_WAIT )
			{
				// Start succeeds only from EXEC_WAIT; from any other state the skill is reset.
				m_State = STATE.DRAW;
				return true;
			}

			// 尽きての終了.
			Stop();
			return false;
		}
		
		/// <summary>
		/// 更新.
		/// </summary>
		/// <param name="phase">Pahse.</param>
		/// <param name="current_player">更新プレイヤー.</param>
		/// <param name="target_player">相手プレイヤー視点用.</param>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool b_ret = false;
			switch( m_State )
			{
			case STATE.DRAW:
				{
					//カードを1枚引く.
					current_player.Deck.Draw( current_player.HandCard, 1 );
		
					//ドローセット.
					for ( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						//引いたカードの位置.
						current_player.HandCard[i].PosIndex = i;
						// Every hand card gets its slot index and the new hand size so the layout
						// can be rebuilt to fit the drawn card.
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
						// MOVE is set on every card; DRAW_WAIT waits until all of them clear it.
						current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					//デッキ枚数更新.
					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( false ), current_player.HeroCard.PlayerType );

					//デッキアウトチェック.
					phase.CheckDeckOut( current_player, target_player );

					// The deck count and deck-out check run before waiting so an empty deck is
					// caught this frame.
					m_State = STATE.DRAW_WAIT;	//ドロー完了待ちへ.
				}
				break;
				
			case STATE.DRAW_WAIT:
				{
					bool b_wait = false;
					for ( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						//カードが動いている.
						if ( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) )
						{
							b_wait = true;
							break;
						}
					}

					// Finishes only when no hand card is moving; an empty hand finishes at once.
					if ( !b_wait )
					{
						b_ret = true;
						m_State = STATE.END;
					}
				}
				break;
			}

			return b_ret;
		}
		
		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			// Stop only resets the state, since this skill holds no lasting stat change.
			m_State = STATE.NONE;
		}
		
		/// <summary>
		/// リセット.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		public override void Reset()
		{
			Stop();
		}
	}

	// 進化スキル.
	public class Evolution : DefaultEvolution
	{
		/// <summary>
		/// ドロー数.
		/// </summary>
		private const int DRAW_NUM = 0;
		
		/// <summary>
		/// ライフ境界線.
		/// </summary>
		private const int LIFE_BORDER = 4;
		
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			// A draw count of 0 means this evolution draws nothing; the life border here is 4.
			Evolution t_skillBase = new Evolution();
			t_skillBase.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);
			return t_skillBase;
		}
	}
}
