using UnityEngine;

namespace Battle.Skill_0005
{
	// エターナル
	public class Eternity : SkillBase
	{
		/// <summary>
		/// ライフ境界線.
		/// </summary>
		private const int LIFE_BORDER = 3;

		/// <summary>
		/// 実行待ちフラグ.
		/// </summary>
		private bool m_IsExecute;

		/// <summary>
		/// エフェクト再生フラグ.
		/// </summary>
		private bool m_IsEffect;

		/// <summary>
		/// ステート情報.
		/// </summary>
		private StateInfo m_StateInfo;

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
			// Eternity here lowers the cost by one while the card is in hand and life is at or
			// below the border.
			return SKILL_TYPE.ETERNITY;
		}

		/// <summary>
		/// エフェクト再生可能を伝達.
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return m_IsEffect;
		}

		/// <summary>
		/// スキルエフェクトの再生.
		/// </summary>
		public override void PlaySkillEffect()
		{
			if( m_IsEffect )
			{
				// The effect plays only if the recorded acting player owns this card, so the
				// opponent's view shows nothing.
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3( 0.0f, 0.0f, 0.0f ), 0.0f );
			}
		}

		/// <summary>
		/// 実行判定.
		/// </summary>
		/// <returns><c>true</c>, if running was ised, <c>false</c> otherwise.</returns>
		/// <param name="current_player">プレイヤー情報.</param>
		/// <param name="target_player">相手プレイヤー視点用.</param>
		public override bool IsRunning( Player current_player, Player target_player )
		{
			// 実行中か.
			return m_IsExecute;
		}
		
		/// <summary>
		/// 実行可否判定.
		/// </summary>
		/// <param name="state_info">State info.</param>
		/// <param name="current_player">Current player.</param>
		/// <param name="target_player">Target player.</param>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Cleared on every check so the effect plays at most once, in the Start that follows.
			m_IsEffect = false;
			m_StateInfo = state_info;

			//既に実行中なら.
			if( m_IsExecute )
			{
				//ライフが3より上か、手札にないなら.
				if ( current_player.LifeCard.Count > LIFE_BORDER || 
				    ( Info.Position != CardInfo.POSITION.HAND ) )
				{
					//終了.
					Stop();
					// Stop already clears the flag; this line repeats it.
					m_IsExecute = false;
				}

				// Running skills never start again; they only check whether to end.
				return false;
			}

			//手札に存在しているか.
			if ( Info.Position != CardInfo.POSITION.HAND )
			{
				return false;
			}

			//HEROカラーが一致していなければ.
			if ( current_player.HeroCard.Color != "1" )
			{
				// Colour is compared with the literal string "1".
				return false;
			}
			
			//ライフが3より上なら.
			if ( current_player.LifeCard.Count > LIFE_BORDER )
			{
				return false;
			}
			
			//実行可能.
			return true;
		}
		
		/// <summary>
		/// 開始.
		/// </summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// The guard keeps a repeated Start from lowering the cost twice.
			if( !m_IsExecute )
			{
				//エフェクト取得.
				m_IsEffect = ( m_StateInfo.PlayPlayerID == current_player.Info.ID );
				
				//コストダウン.
				Info.Cost --;
				Info.IsUpdateParam = true;
				
				//実行フラグオン.
				m_IsExecute = true;
			}
			
			return false;
		}
		
		/// <summary>
		/// 終了.
		/// </summary>
		public override void Stop()
		{
			//コストアップ.
			Info.Cost ++;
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
				Stop();
			}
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
		private const int POWER_UP_PARAM = 10000;

		/// <summary>
		/// 作成.
		/// </summary>
		/// <returns>The create.</returns>
		public static SkillBase Create()
		{
			Activated t_skillBase = new Activated();
			// Fires in the main phase, needs one energy card and ends with the turn; the last flag
			// is false.
			t_skillBase.SetParam( StateInfo.PHASE.MAIN, DROP_NUM, POWER_UP_PARAM, EnergyDropActivate.END_TYPE.TURN, false );
			return t_skillBase;
		}
	}
}
