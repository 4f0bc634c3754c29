/*
 * Moves top cards of the deck into the energy zone after an attack. IsExecute arms the skill in
 * the result phase of an attack by this card and fires it during the current battle phase. Start
 * records the cards about to move and launches a DeckDrawToEnergy flow, and Update drives that
 * flow to completion. The recorded cards stay readable through GetDrawCard until Stop, the next
 * Start or an IsExecute call in the battle phase clears them. SetDisable forces the END state so
 * the next Update or end-of-turn check closes the effect.
 */
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// スキル効果　エナジー加速
	/// </summary>
	public class DefaultAttackCharge : SkillBase
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum STATE
		{
			NONE = 0,
			ATTACK_END_WAIT,	// 攻撃終了待機
			DRAW_TO_ENERGY,		// エナジー待機
			END,				// 完了
		}

		/// <summary>
		/// パワー増加値
		/// </summary>
		private const int POWER_UP_PARAM = 5000;
		/// <summary>
		/// 状態
		/// </summary>
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// ドロー枚数
		/// </summary>
		private int m_DrawNum;
		/// <summary>
		/// ドローカード一覧
		/// </summary>
		private List<CardInfo> m_DrawCards = new List<CardInfo>();
		/// <summary>
		/// エナジーへドローフロー
		/// </summary>
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/// <summary>
		/// パラメータ設定
		/// </summary>
		/// <param name="draw_num"></param>
		protected void SetParam(int draw_num)
		{
			m_DrawNum = draw_num;
		}

		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK_CHARGE;
		}

		/// <summary>
		/// スキル効果演出再生
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return m_State == STATE.DRAW_TO_ENERGY;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// スキル実行演出待ちにカードドローを行っていた場合はドロー情報を初期化する
			if (state_info.Phase == StateInfo.PHASE.BATTLE)
			{
				// Clears cards recorded by an earlier activation whenever IsExecute runs in the
				// battle phase, whatever the state.
				if (m_DrawCards.Count > 0)
				{
					m_DrawCards.Clear();
				}
			}

			if( m_State == STATE.NONE )
			{
				if( !IsEnableSkill( current_player , target_player ) )								// スキル効果が無効か
				{	
					return false;
				}

				if( !IsAttack( current_player , Info ) )								// アタックカードではない
				{	
					return false;
				}
				
				if( state_info.Phase != StateInfo.PHASE.RESULT )						// リザルトフェイズではない
				{
					return false;
				}

				// Armed; the same call falls through to the ATTACK_END_WAIT check below.
				m_State = STATE.ATTACK_END_WAIT;
			}

			if( m_State == STATE.ATTACK_END_WAIT )
			{
				// スキル効果無効
				if (!IsEnableSkill(current_player, target_player))
				{
					// Disarms if the skill becomes disabled while waiting.
					m_State = STATE.NONE;
					return false;
				}

				if( !IsCurrentBattlePhase( state_info, current_player ))				// バトルフェイズ中ではない
				{	
					return false;
				}
				return true;
			}
			else if( m_State == STATE.END )
			{
				// END is reached after SetDisable or when the flow has finished but Update has not
				// yet reset the state; at end of turn this returns true.
				if( IsEndTurn( state_info ) )											// エンドフェイズ
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// スキル効果開始
		/// </summary>
		/// <returns></returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if( m_State == STATE.ATTACK_END_WAIT )
			{
				// ドロー情報を初期化
				m_DrawCards.Clear();

				int n_rest_deck_num = current_player.Deck.GetRestNum(false);								// デッキの残り枚数
				// Example: with 2 cards left and m_DrawNum 3, n_draw is 2 and two cards are
				// recorded, while the flow still receives m_DrawNum.
				int n_draw = (n_rest_deck_num >= m_DrawNum) ? m_DrawNum : n_rest_deck_num;					// ドローする枚数
				List<CardInfo> deckcards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);				// デッキのカード一覧
				for ( int i = 0; i < n_draw; ++i )
				{
					m_DrawCards.Add(deckcards[i]);
				}

				m_DeckDrawToEnergy.StartFlow(m_DrawNum);
				m_State = STATE.DRAW_TO_ENERGY;
				return true;
			}
			// Any state other than ATTACK_END_WAIT ends the effect, which also clears the recorded
			// cards.
			Stop();
			return false;
		}

		/// <summary>
		/// スキル効果更新
		/// </summary>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool b_end = false;

			switch( m_State )
			{
			// エナジーに送る
			case STATE.DRAW_TO_ENERGY:
				if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
				{ 
					m_State = STATE.END;
				}
				break;

			case STATE.END:
				// END is held for one call, so completion is reported on the call after the flow
				// finishes.
				m_State = STATE.NONE;
				b_end = true;
				break;
			}
			return b_end;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			m_DrawCards.Clear();

			m_State = STATE.NONE;
		}

		/// <summary>
		/// スキル効果リセット
		/// </summary>
		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		public bool IsExecuted()
		{
			// True while recorded cards remain; with no cards left in the deck nothing is
			// recorded, so this is false.
			return GetDrawCardNum() > 0;
		}

		/// <summary>
		/// ドローしたカードの数
		/// </summary>
		public int GetDrawCardNum()
		{
			return m_DrawCards.Count;
		}

		/// <summary>
		/// indexのカードを取得
		/// </summary>
		public CardInfo GetDrawCard(int index)
		{
			// Out-of-range indices, including negative ones, give null instead of throwing.
			if (0 <= index && index < m_DrawCards.Count)
			{
				return m_DrawCards[index];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 効果を無効にする
		/// </summary>
		public void SetDisable()
		{
			// Skips any remaining flow; the next Update returns true and resets the state to NONE.
			m_State = STATE.END;
		}
	}
}
