namespace Battle.Skill_0015
{
	// 常時.
	public class Automatic : SkillBase
	{
		/// <summary>
		/// ステート.
		/// </summary>
		protected enum STATE
		{
			/// <summary>
			/// NONE to UP_PARAM in Start, then UP_WAITING after the power-up, until Stop.
			/// </summary>
			NONE,			// なし.
			UP_PARAM,		// アップ.
			UP_WAITING,		// アップ完了待ち.
		}

		/// <summary>
		/// 対象とするキャラのキャラID.
		/// </summary>
		private const string TARGET_CARD_CHARAID = "クリリン";

		/// <summary>
		/// アップ値.
		/// </summary>
		private const int UP_PARAM = 10000;

		/// <summary>
		/// 状態.
		/// </summary>
		private STATE m_State;

		/// <summary>
		/// 対象カード.
		/// </summary>
		private CardInfo m_TargetCard;

		/// <summary>
		/// プレイヤー情報.
		/// </summary>
		private Player m_CurrentPlayer;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Automatic t_skillBase = new Automatic();
			return t_skillBase;
		}

		/// <summary>
		/// スキルタイプ取得.
		/// </summary>
		/// <returns>The skill type.</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		/// <summary>
		/// エフェクト再生可能を伝達.
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return ( m_State == STATE.UP_PARAM );
		}

		/// <summary>
		/// スキルエフェクトの再生.
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), 0.0f );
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
					//キャラクター場に配置されていない.
					if ( Info.Position != CardInfo.POSITION.CHARACTER )
					{
						return false;
					}

					//攻撃キャラ存在チェック.
					if ( current_player.AttackCard == null )
					{
						return false;
					}

					//対象キャラでない.
					if ( !CardTable.IsContainChar( current_player.AttackCard.CharaID, TARGET_CARD_CHARAID, null ) )
					{
						// Boosts only a matching attacker that is in the non-skill state.
						return false;
					}

					//ノンスキル状態か.
					if ( !IsNonSkill( current_player.AttackCard ) )
					{
						return false;
					}

					//対象カード保存.
					m_TargetCard = current_player.AttackCard;
				}
				return true;
				
			default:
				{
					//バトルフェイズ中でなければ.
					if ( !IsCurrentBattlePhase( state_info, current_player, m_TargetCard ) )
					{
						return false;
					}
				}
				break;
			}

			// 継続状態設定.
			return true;
		}
	
		/// <summary>
		/// 実行.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		/// <param name="log">ログ.</param>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			m_CurrentPlayer = current_player;

			//実行可否チェック.
			if ( m_State == STATE.NONE )
			{
				//パワーアップ開始.
				m_State = STATE.UP_PARAM;
				// Boost begins only from NONE; any other Start ends the effect.
				return true;
			}

			//終了処理.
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
			case STATE.UP_PARAM:
				{
					//攻撃力アップ.
					CommonFieldPowerUp( m_CurrentPlayer, UP_PARAM, m_TargetCard.Card );
					m_State = STATE.UP_WAITING;
				}
				break;
				
			case STATE.UP_WAITING:
				{
					// 終了処理.
					b_ret = true;
				}
				// UP_WAITING keeps reporting done while the boost stays in place.
				break;
			}

			return b_ret;
		}
		
		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			//参照カードを戻す.
			CommonFieldPowerDown( m_CurrentPlayer, UP_PARAM, m_TargetCard.Card, false );

			m_TargetCard = null;
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセット.
		/// </summary>
		/// <param name="target_charia">実行対象のキャラ.</param>
		public override void Reset()
		{
			if ( m_TargetCard != null )
			{
				Stop();
			}

			// With no target saved the state is just cleared.
			m_State = STATE.NONE;
		}

		/// <summary>
		/// パワーアップ対象になっているカードかを判定.
		/// </summary>
		/// <returns><c>true</c>, パワーアップ対象かどうかを判定, <c>false</c> パワーアップすべきではない.</returns>
		/// <param name="info">パワーアップ計算を行おうとしているカード.</param>
		public override bool IsPowerUpTarget( CardInfo info )
		{
			if ( m_TargetCard != null )
			{
				//同一カードならアップ対象.
				return ( m_TargetCard.UID == info.UID );
			}
			
			return false;
		}
	}
}
