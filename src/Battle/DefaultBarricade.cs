/*
 * Keeps a barricade count on this card while it sits in the character or bullet position. Start
 * writes the count, the end of a turn marks it for renewal, and the next main phase writes it
 * again. Leaving those positions calls Stop, which sets the count to -1. IsExecute returns true
 * only when not yet running; once running it just maintains the count.
 */
namespace Battle
{
	/// <summary>
	/// スキル効果　バリケード
	/// </summary>
	public class DefaultBarricade : SkillBase
	{
		private int m_BarricadeParam = 0;
		private bool m_IsPlayEffect = false;
		/// <summary>
		/// スキル効果を発動しているか
		/// </summary>
		private bool m_IsExecute = false;
		/// <summary>
		/// 次のターンで発動するかどうか
		/// </summary>
		private bool m_IsReset = false;

		/// <summary>
		/// バリケードパラメータを設定する
		/// </summary>
		public void SetParam(int barricade_param = 1)
		{
			m_BarricadeParam = barricade_param;
		}

		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BARRICADE;
		}

		/// <summary>
		/// スキル効果演出再生
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect()
		{
			return m_IsPlayEffect;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new UnityEngine.Vector3(0f, 0f, 0f));
		}

		/// <summary>
		/// スキル効果中判定
		/// </summary>
		/// <returns></returns>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return m_IsExecute;
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Cleared on every call, so the effect plays only for the call that returns true.
			m_IsPlayEffect = false;
			if (!m_IsExecute)
			{
				if (!IsBarricadeExecPos())
				{
					return false;
				}
				if (!IsEnableSkill(current_player, target_player))
				{
					return false;
				}
				m_IsPlayEffect = true;
				return true;
			}
			else
			{
				if (!IsBarricadeExecPos())
				{
					Stop();
					return false;
				}
				// Renewal order: end of turn sets m_IsReset, then the next main-phase check
				// rewrites the count and clears the flag. Example: with the default param of 1 the
				// count goes back to 1 each turn.
				if (m_IsReset)
				{
					if (state_info.Phase == StateInfo.PHASE.MAIN)
					{
						SetBarricade();
					}
				}
				else
				{
					if (IsEndTurn(state_info))
					{
						m_IsReset = true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// スキル効果開始
		/// </summary>
		/// <returns></returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
		{
			// Applies the count at once and marks the effect running; the result is false on every
			// call.
			SetBarricade();
			m_IsExecute = true;
			return false;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			// Every write to BarricadeCnt here and in SetBarricade also sets IsUpdateParam.
			Card.Info.BarricadeCnt = -1;
			Card.Info.IsUpdateParam = true;
			m_IsExecute = false;
		}

		/// <summary>
		/// バリケードをセットする
		/// </summary>
		private void SetBarricade()
		{
			Card.Info.BarricadeCnt = m_BarricadeParam;
			Card.Info.IsUpdateParam = true;
			m_IsReset = false;
		}

		/// <summary>
		/// バリケードを発動してもいいポジションかどうか
		/// </summary>
		/// <returns></returns>
		private bool IsBarricadeExecPos()
		{
			if (Card.Info.Position == CardInfo.POSITION.CHARACTER ||
				Card.Info.Position == CardInfo.POSITION.BULLET)
			{
				return true;
			}
			return false;
		}
	}
}
