/*
 * Applies a lasting power change to the opposing hero for as long as the skill is active: 5000, or
 * 10000 when every name in TARGET_CHARA_NAME is matched by the player's character cards. IsExecute
 * calls IsPowerDownStage to recompute the wanted level (m_UpState) and fires only during the
 * owner's turn when that level differs from the one applied (m_State). Start computes the
 * difference from the amount already applied. Update passes that difference to
 * CommonFieldPowerDownTarget and adds the returned value to m_PowerDownParam. At turn end, Stop
 * hands the accumulated amount back to the hero through AddUpPower and clears the state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0291
{
	public class Eternity : SkillBase
	{
		/// <summary>
		/// Target amount for the NORMAL level. SetPowerDownParam chooses between this and
		/// COMPLETE_POWER_DOWN.
		/// </summary>
		private const int NORMAL_POWER_DOWN	  = 5000;		// パワーダウン数値 通常時
		private const int COMPLETE_POWER_DOWN = 10000;		// パワーダウン数値 コンプリート時

		/// <summary>
		/// The declaration order NONE &lt; NORMAL &lt; COMPLETE matters, because IsExecute compares
		/// m_State &gt; m_UpState.
		/// </summary>
		enum STATE
		{
			NONE = 0,		// なし
			NORMAL,			// 通常
			COMPLETE,		// コンプリート
		};		

		/*------------------------------------------------------------------------*/
		// メンバ変数
		/*------------------------------------------------------------------------*/
		STATE m_State;			// 状態
		/// <summary>
		/// Level the current field calls for, rewritten by every IsPowerDownStage call.
		/// </summary>
		STATE m_UpState;		// 上昇する状態
		Player m_CurrentPlayer;	// 現在のプレイヤー
		Player m_TargetPlayer;	// ターゲットのプレイヤー
		/// <summary>
		/// Computed as up_power minus m_PowerDownParam. It is negative when moving from COMPLETE
		/// down to NORMAL.
		/// </summary>
		int m_DiffPowerDownParam;	// パワーダウン数値の差
		/// <summary>
		/// Running total built from Update's return values and lowered in Start. Stop returns this
		/// total to the hero.
		/// </summary>
		int m_PowerDownParam;	// パワーダウン数値
		bool m_IsExecute;		// 発動中か
		bool m_IsPlayEffect;	// エフェクトを再生しているか
		
		/// <summary>
		/// All four names must be found for the COMPLETE level.
		/// </summary>
		string[] TARGET_CHARA_NAME = { "リクーム", "バータ", "ジース", "グルド" };

		/*------------------------------------------------------------------------*/
		// メンバ関数
		/*------------------------------------------------------------------------*/
		public Eternity()
		{
		}

		/*------------------------------------------------------------------------*/
		// 生成
		/*------------------------------------------------------------------------*/
		public static SkillBase Create()
		{
			Eternity instance = new Eternity();
			
			return instance;
		}

		/*------------------------------------------------------------------------*/
		// スキルタイプを取得
		/*------------------------------------------------------------------------*/
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		/*------------------------------------------------------------------------*/
		// エフェクト再生中か
		/*------------------------------------------------------------------------*/
		public override bool IsPlayEffect()
		{
			return m_IsPlayEffect;
		}

		/*------------------------------------------------------------------------*/
		// エフェクト再生
		/*------------------------------------------------------------------------*/
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0,0,0) );
		}

		/*------------------------------------------------------------------------*/
		// 実行中か
		/*------------------------------------------------------------------------*/
		public override bool IsRunning( Player current_player, Player target_player )
		{
			return m_IsExecute;
		}

		/*------------------------------------------------------------------------*/
		// 発動するか
		/*------------------------------------------------------------------------*/
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// When inactive, the skill fires only on the owner's turn, outside turn end, while
			// enabled, and when the wanted level differs from m_State.
			if( !m_IsExecute ) {
				// 現在自分のターンか
				if( !IsCurrentTurn( state_info, current_player ) )
					return false;

				// ターン終了時か
				if( IsEndTurn( state_info ) )
					return false;
				
				// 自分自身のスキル発動可能か
				if( !IsEnableSkill( current_player, target_player ) )
					return false;
		
				// フェイズをチェック 通常状態はスキル発動可能ステータスに入っていない
				if( !IsPowerDownStage( current_player ) )
					return false;

			}
			else {
				// ターン終了時か
				if( IsEndTurn( state_info ) ) {
					// At turn end an active skill restores the hero through Stop and stops firing.
					Stop();
					return false;
				}

				// フェイズをチェック
				if( !IsPowerDownStage( current_player ) )
					return false;
				
				// ステータスが上昇したらエフェクトを停止(対象から外れたら)
				if ( m_State > m_UpState )
				{
					m_IsPlayEffect = false;
					return true;
				}

			}

			m_IsPlayEffect = true;

			return true;
		}

		/*------------------------------------------------------------------------*/
		// スタート
		/*------------------------------------------------------------------------*/
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Proceeds only on first activation or when the applied level no longer matches the
			// wanted one.
			if( !m_IsExecute || m_State != m_UpState ) {
				m_CurrentPlayer = current_player;
				m_TargetPlayer  = target_player;
				SetPowerDownParam();

				// For example, with 10000 applied and a NORMAL target, the difference is 5000 -
				// 10000 = -5000. The total drops to 5000, 5000 is added back to the hero, and
				// Start returns false so Update does not run.
				if( m_DiffPowerDownParam < 0 ) {
					m_PowerDownParam += m_DiffPowerDownParam;

					m_State = m_UpState;

					int uppower = System.Math.Abs( m_DiffPowerDownParam );

					// ターゲットにアタック力アップの再演出
					TargetUpAttackParam( current_player, uppower, m_TargetPlayer.HeroCard );

					// パワーアップを適用
					m_TargetPlayer.HeroCard.AddUpPower( uppower );
					m_TargetPlayer.HeroCard.IsUpdateParam = true;

					return false;
				}
				else {
					// For a zero or positive difference, records the level and marks the skill
					// active. Returning true lets Update apply the amount.
					m_State = m_UpState;
					m_IsExecute = true;
				}

				return true;
			}
			return false;
		}

		/*------------------------------------------------------------------------*/
		// 更新
		/*------------------------------------------------------------------------*/
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// パワーダウンはスキルによって加減する場合もあるので、動的に変更するように変更
			int uppower = System.Math.Abs( m_DiffPowerDownParam );
			// Passes the absolute difference, for example 5000 when going from NONE to NORMAL, and
			// accumulates whatever CommonFieldPowerDownTarget returns. Update then reports
			// completion at once.
			m_PowerDownParam += CommonFieldPowerDownTarget( StateInfo, current_player, target_player, uppower, target_player.HeroCard.Card );

			return true;
		}

		/*------------------------------------------------------------------------*/
		// ストップ
		/*------------------------------------------------------------------------*/
		public override void Stop()
		{
			// ターゲットにアタック力アップの再演出
			TargetUpAttackParam( m_CurrentPlayer, m_PowerDownParam, m_TargetPlayer.HeroCard );
			
			// パワーダウンを適用
			m_TargetPlayer.HeroCard.AddUpPower( m_PowerDownParam );
			m_TargetPlayer.HeroCard.IsUpdateParam = true;
			
			m_IsExecute = false;
			m_PowerDownParam = 0;

			m_State = STATE.NONE;
			m_UpState = STATE.NONE;
		}

		/*------------------------------------------------------------------------*/
		// リセット
		/*------------------------------------------------------------------------*/
		public override void Reset()
		{
			// Stop is called only when active, because Stop reads m_TargetPlayer, which is set in
			// Start.
			if( m_IsExecute )
				Stop();
		}


		// パワーダウンフェイズチェック
		private bool IsPowerDownStage( Player current_player )
		{
			// コンプリート状態なら
			if( IsTargetCharaInList( current_player.CharacterCard, TARGET_CHARA_NAME ) ) {
				// Besides returning a result, this sets m_UpState as a side effect. It returns
				// false when that level is already applied.
				m_UpState = STATE.COMPLETE;
			}
			else {
				m_UpState = STATE.NORMAL;
			}
			
			// 実行状態を変更
			if( m_State == m_UpState )
				return false;
			
			return true;
		}

		// パワーダウンを設定
		private void SetPowerDownParam()
		{
			// For example, NONE to COMPLETE gives 10000 - 0 = 10000. With 5000 already applied,
			// moving to COMPLETE gives 5000.
			int current_power = m_PowerDownParam;
			int up_power = 0;

			switch( m_UpState ) {
			case STATE.NORMAL:
				up_power  = NORMAL_POWER_DOWN;
				break;
			case STATE.COMPLETE:
				up_power  = COMPLETE_POWER_DOWN;
				break;
			}
			
			m_DiffPowerDownParam = up_power - current_power;
		}

		// 特定のキャラが場にいるかチェック
		private bool IsTargetCharaInList( List<CardInfo> card_list, string[] target_chara_name )
		{
			// Every name must match at least one card through CardTable.IsContainChar. An empty
			// list or any name without a match returns false.
			for( int i = 0; i < target_chara_name.Length; i++ ) {
				bool isFind = false;
				for( int j = 0; j < card_list.Count; j++ ){
					if( CardTable.IsContainChar( card_list[j].CharaID, target_chara_name[i] ) ) {
						isFind = true;
						break;
					}
				}
				
				// それぞれのキャラが列に入っているか
				if( !isFind ) {
					return false;
				}
			}

			return true;
		}

		/*------------------------------------------------------------------------*/
		// パワーダウン対象であるか
		/*------------------------------------------------------------------------*/
		public override bool IsPowerDownTarget( CardInfo info )
		{
			// Only the target player's hero card counts as a target, compared by UID.
			if( m_TargetPlayer.HeroCard.UID == info.UID ) {
				return true;
			}

			return false;
		}
		
	}
}
