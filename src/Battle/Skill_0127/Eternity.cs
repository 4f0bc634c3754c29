using UnityEngine;

namespace Battle.Skill_0127
{
	/// <summary>
	/// 永続0127の実装
	/// </summary>
	public class Eternity : SkillBase
	{
		/// <summary>
		/// パワー上昇値
		/// </summary>
		private const int POWER_UP_PARAM = 5000;

		/// <summary>
		/// 実行中=true
		/// </summary>
		bool m_IsExecute = false;
		
		/// <summary>
		/// 現プレイヤー
		/// </summary>
		Player m_CurrentPlayer;
		
		/// <summary>
		/// 生成
		/// </summary>
		/// <returns>生成したスキルのインスタンス</returns>
		public static SkillBase Create()
		{
			return new Eternity();
		}
		
		/// <summary>
		/// スキルの種類を取得する
		/// </summary>
		/// <returns>スキルの種類</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;	 
		}
		
		/// <summary>
		/// スキルエフェクト再生有無
		/// </summary>
		/// <returns>効果発動中かどうか</returns>
		public override bool IsPlayEffect()
		{
			// The effect is played only while the power raise is in force.
			return m_IsExecute;
		}
		
		/// <summary>
		/// スキルエフェクト再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0), 0.0f );		
		}
		
		/// <summary>
		/// スキル実行有無
		/// </summary>
		/// <param name="state_info">ステート情報</param>
		/// <param name="current_player">自身プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>実行する=true</returns>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			//効果発動中かどうか
			if( m_IsExecute ){
				//終了ターン
				if( IsEndTurn(state_info) == true ){
					// Stop already clears m_IsExecute when it was set; the next line restates it.
					Stop();
					m_IsExecute = false;
				}
				return false;
			}
			if( IsEnableSkill(current_player,target_player) == false ){
				return false;
			}

			//終了ターン
			if( IsEndTurn(state_info) == true ){
				return false;
			}
			// Applies only on its owner's turn and before the end turn.
			return IsCurrentTurn( state_info, current_player );
		}
		
 		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="current_player">現在のプレイヤー</param>
		/// <param name="target_player">対象のプレイヤー</param>
		/// <param name="log">プレイログ情報</param>
		/// <returns>実行開始したら=true、そうでなかったら=false</returns>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{	
			// The player is stored so Stop can remove the power from the same side later, even
			// when called without arguments.
			m_CurrentPlayer	= current_player;
			if( m_IsExecute == false ){
				// A second Start while active returns false, so the 5000 raise is not stacked.
				m_IsExecute = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// スキル実行中処理
		/// </summary>
		/// <param name="phase">フェーズ管理クラス</param>
		/// <param name="current_player">現プレイヤー</param>
		/// <param name="target_player">対象プレイヤー</param>
		/// <returns>trueの場合処理終了</returns>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{ 
			// Finishes in one update; the raise stays until Stop removes it.
			bool return_flag = true;

			CommonFieldPowerUp( m_CurrentPlayer, POWER_UP_PARAM );	
			
			return return_flag;
		}
		
		/// <summary>
		/// 中断処理
		/// </summary>
		public override void Stop()
		{
			//効果発動中ならパワーを戻す
			if( m_IsExecute == true ){
				// Removes exactly POWER_UP_PARAM (5000) from the side that received it.
				CommonFieldPowerDown( m_CurrentPlayer, POWER_UP_PARAM, null );
				m_IsExecute = false;
			}
		}
		
		/// <summary>
		/// リセット処理
		/// </summary>
		public override void Reset()
		{
			Stop();
		}
	}
}
