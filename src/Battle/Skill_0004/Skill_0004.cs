namespace Battle.Skill_0004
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
		private const int POWER_UP_PARAM = 3000;
		
		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Attack t_skillBase = new Attack();
			// Only the power-up value differs from cards 0001 to 0003.
			t_skillBase.SetParam( DRAW_PARAM, POWER_UP_PARAM, DefaultAttack.TARGET_TYPE.LEADER, 0, DefaultAttack.DRAW_TYPE.HAND );
			return t_skillBase;
		}
	}
	
	// エターナル.
	public class Eternity : SkillBase
	{
		/// <summary>
		/// ライフ数.
		/// </summary>
		private const int LIFE_PARAM = 4;
		
		/// <summary>
		/// アップタイプ値.
		/// </summary>
		private const int UP_PARAM = 1;
		
		/// <summary>
		/// 実行フラグ.
		/// </summary>
		private bool m_IsExecute;

		/// <summary>
		/// 攻撃操作権を持つプレイヤー.
		/// </summary>
		private Player m_CurrentPlayer;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Eternity t_skillBase = new Eternity();
			return t_skillBase;
		}

		/// <summary>
		/// スキルタイプ取得.
		/// </summary>
		/// <returns>The skill type.</returns>
		public override SKILL_TYPE GetSkillType()
		{
			// Reported as an eternity skill; it raises the card's strike while the opponent has at
			// least four life cards.
			return SKILL_TYPE.ETERNITY;
		}

		/// <summary>
		/// エフェクト再生可能を伝達.
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			// The effect plays for as long as the strike boost is active.
			return m_IsExecute;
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
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//既に実行中なら.
			if ( m_IsExecute )
			{
				//ライフが4未満なら.
				if ( target_player.LifeCard.Count < LIFE_PARAM )
				{
					//終了.
					Stop();
					// Stop already clears the flag; this line repeats it.
					m_IsExecute = false;
				}

				// Once running, this never asks to start again; it only checks whether to end.
				return false;
			}

			//スキル有効か.
			if ( !IsEnableSkill( current_player, target_player ) )
			{
				return false;
			}
			
			//ライフが4未満.
			if ( target_player.LifeCard.Count < LIFE_PARAM )
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// 開始.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// プレイヤー保存.
			m_CurrentPlayer = current_player;

			//実行開始.
			if ( !m_IsExecute )
			{
				//ストライクパワーを考慮してアップ.
				CheckUpdateStrikeParam( m_CurrentPlayer, UP_PARAM );
				
				//ストライクアップ.
				Info.Strike ++;
				Info.IsUpdateParam = true;

				//実行フラグオン.
				m_IsExecute = true;
			}

			// Returns false because the change is immediate and no Update steps follow.
			return false;
		}
		
		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			//ストライクパワーを考慮してダウン.
			CheckUpdateStrikeParam( m_CurrentPlayer, UP_PARAM );
			
			//ストライクダウン.
			Info.Strike --;
			Info.IsUpdateParam = true;
			
			//実行フラグオフ.
			m_IsExecute = false;
		}
		
		/// <summary>
		/// リセット.
		/// </summary>
		public override void Reset()
		{
			//実行中なら.
			if ( m_IsExecute )
			{
				// Stop runs only while active, so Strike is never lowered twice.
				Stop();
			}
			
			//実行フラグオフ.
			m_IsExecute = false;
		}
	}
}
