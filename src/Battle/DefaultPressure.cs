/*
 * A pressure skill that, during the defense phase of a leader attack, sets the PRESSURE state on
 * non-hero cards whose cost (floored at 0) is at most m_PressureLevel. The affected side is the
 * current player's, the target's, or both, as chosen by m_TargetFlag; subclasses set the level and
 * flag through SetParam. Start moves the state from NONE to SET, the first Update marks the cards,
 * and EXEC then returns true on every call. While the skill is active, IsExecute re-marks the
 * cards and returns false once the card's side is no longer in its battle phase. Stop and Reset
 * clear PRESSURE on the flagged sides and return to NONE.
 */
using UnityEngine;

namespace Battle
{
	public class DefaultPressure : SkillBase
	{
		#region Enum
		/// <summary>
		/// ステート
		/// </summary>
		protected enum STATE
		{
			NONE = 0,
			SET,		// 付与待ち
			EXEC,
			END,
		}

		/// <summary>
		/// 対象フラグ
		/// </summary>
		protected enum TARGET_FLAG
		{
			NONE		= 0,
			TARGET		= 0x0001,
			PLAYER		= 0x0002,
			/// <summary>
			/// Both bits, so IsTargetFlagOn is true for PLAYER and for TARGET.
			/// </summary>
			ALL			= 0x0001|0x0002,			// TARGET|PLAYER
		}
		#endregion

		#region メンバ変数
		protected STATE m_State				= STATE.NONE;
		protected TARGET_FLAG m_TargetFlag	= TARGET_FLAG.NONE;

		// 対象と面していいカードレベル
		protected int m_PressureLevel		= 0;
		/// <summary>
		/// Set by Start and needed by CheckTargetCard and Stop to find each side's PlayerType.
		/// </summary>
		protected Player m_CurrentPlayer;
		protected Player m_TargetPlayer;
		#endregion


		public DefaultPressure()
		{
		}

		/// <summary>
		/// 対象に面していいフラグが立っているか
		/// </summary>
		protected bool IsTargetFlagOn( TARGET_FLAG flag )
		{
			// Bitwise test; ALL & PLAYER is non-zero, while NONE matches nothing.
			return ( ( m_TargetFlag & flag ) != 0 );
		}

		/// <summary>
		/// 値設定
		/// </summary>
		protected void SetParam( int level, TARGET_FLAG target_flag )
		{
			m_PressureLevel = level;
			m_TargetFlag = target_flag;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.PRESSURE;
		}
		
		/// <summary>
		/// エフェクトを再生するか
		/// </summary>
		public override bool IsPlayEffect()
		{
			// The effect plays only between Start and the first Update, which moves SET on to
			// EXEC.
			return( m_State == STATE.SET ); 
		}

		/// <summary>
		/// スキルエフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/// <summary>
		/// スキルを使うか
		/// </summary>
		public override bool IsExecute( 
			StateInfo	state_info,
			Player current_player,
			Player target_player )
		{
			// 開始待ち
			if( m_State == STATE.NONE )
			{
				// バトルフェイズじゃない
				if( state_info.Phase != StateInfo.PHASE.DEFENSE )
				{
					// All four checks must pass for the skill to start from NONE.
					return( false );
				}
				// 攻撃してないなら発動しない
				if( IsAttack( current_player ) == false )
				{
					return( false );
				}
				// 汎用チェック
				if( IsEnableSkill( current_player, target_player ) == false )
				{
					return false;
				}
				// リーダーの攻撃じゃないなら発動しない
				if( IsLeaderAttack( current_player, target_player ) == false )
				{
					return( false );
				}
				return( true );
			}
			else
			{
				// While active, the skill keeps returning true except when a character or hero
				// card leaves its battle phase; then the marks are recomputed and false is
				// returned.
				if( Card.Info.Position == CardInfo.POSITION.CHARACTER || 
					Card.Info.Position == CardInfo.POSITION.HERO )
				{
					if( IsCurrentBattlePhase( state_info, current_player ) == false )
					{
						CheckTargetCard();
						return( false );
					}
				}
			}
			return ( true );
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;

			if( m_State == STATE.NONE )
			{
				m_State = STATE.SET;
				return( true );
			}
			// Start on an already active skill clears its marks and refuses.
			Stop();
			return ( false );
		}

		/// <summary>
		/// スキル更新
		/// </summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool result = false;

			switch( m_State )
			{
				case STATE.SET:
					{
						// Marks are applied once when Update runs in SET; later changes only come
						// from IsExecute's re-check.
						CheckTargetCard();
						m_State = STATE.EXEC;
					}break;

				case STATE.EXEC:
					{
						// バトルフェイズ終了まで継続
						result = true;
					}break;
			}
			
			return ( result );
		}
		
		/// <summary>
		/// スキル強制終了
		/// </summary>
		public override void Stop()
		{
			if( m_State != STATE.NONE )
			{
				bool player_flag = IsTargetFlagOn( TARGET_FLAG.PLAYER );
				bool target_flag = IsTargetFlagOn( TARGET_FLAG.TARGET );

				for( int n = 0; n < Field.Instance.m_CardList.Count; n++ )
				{
					// Hero cards are skipped, matching CheckTargetCard, which never marks them.
					if( Field.Instance.m_CardList[ n ].Info.Position == CardInfo.POSITION.HERO )
					{
						// 主人公には面を付与しない
						continue;
					}

					// プレイヤーフラグが立っているなら
					if( player_flag == true )
					{
						if( Field.Instance.m_CardList[ n ].Info.PlayerType == m_CurrentPlayer.HeroCard.PlayerType )
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, false );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
					}

					// ターゲットフラグが立っているなら
					if( target_flag == true )
					{
						if( Field.Instance.m_CardList[ n ].Info.PlayerType == m_TargetPlayer.HeroCard.PlayerType )
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, false );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
					}
				}
			}
			// The state is reset even when the skill was already NONE.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// スキルリセット
		/// </summary>
		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// 対象となるカードのPressureフラグをオンにする
		/// </summary>
		public void CheckTargetCard()
		{
			// Every non-hero card on the owning side is set, to true or to false, so cards whose cost rose
			// above the level lose their mark. This step needs m_CurrentPlayer and m_TargetPlayer
			// from Start.
			bool player_flag = IsTargetFlagOn( TARGET_FLAG.PLAYER );
			bool target_flag = IsTargetFlagOn( TARGET_FLAG.TARGET );

			for( int n = 0; n < Field.Instance.m_CardList.Count; n++ )
			{
				if( Field.Instance.m_CardList[ n ].Info.Position == CardInfo.POSITION.HERO )
				{
					// 主人公には面を付与しない
					continue;
				}

				// プレイヤーフラグが立っているなら
				if( player_flag == true )
				{
					if( Field.Instance.m_CardList[ n ].Info.PlayerType == m_CurrentPlayer.HeroCard.PlayerType )
					{
						// 面条件を満たしているなら
						if( Mathf.Max( 0, Field.Instance.m_CardList[ n ].Info.Cost ) <= m_PressureLevel )
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, true );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
						else
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, false );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
					}
				}

				// ターゲットフラグが立っているなら
				if( target_flag == true )
				{
					if( Field.Instance.m_CardList[ n ].Info.PlayerType == m_TargetPlayer.HeroCard.PlayerType )
					{
						// 面条件を満たしているなら
						if( Mathf.Max( 0, Field.Instance.m_CardList[ n ].Info.Cost ) <= m_PressureLevel )
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, true );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
						else
						{
							Field.Instance.m_CardList[ n ].Info.SetState( CardInfo.STATE.PRESSURE, false );
							Field.Instance.m_CardList[ n ].Info.IsUpdateParam = true;
						}
					}
				}
			}
		}
	}
}
