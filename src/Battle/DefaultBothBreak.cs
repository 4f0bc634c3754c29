/*
 * Destroys the attacking character once an attack that this card is the target of reaches the
 * result phase. IsExecute checks the conditions, Start arms the effect, and Update runs a one-card
 * TargetCharaToDrop flow preset to the attacker's position index. The state goes START,
 * ATTACKER_BREAK, END, then back to NONE, so completion takes at least three Update calls.
 */
namespace Battle
{
	public class DefaultBothBreak : SkillBase
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum STATE
		{
			NONE = 0,
			START,			// 開始
			ATTACKER_BREAK,	// アタッカーの破壊
			END,			// 完了
		}

		STATE m_State = STATE.NONE;

		/// <summary>
		/// キャラターゲットフロー
		/// </summary>
		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();

		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BOTH_BREAK;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		public override bool IsPlayEffect()
		{
			// Always true, so the execution effect plays whenever it is asked for.
			return true;
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE)
			{
				return false;
			}

			// Gates: idle, this card is the break target, result phase, and the opponent's
			// attacker sits in the character position.
			if (!IsTarget(target_player, Info))											// ブレイクの効果対象判定
			{
				return false;
			}

			if (state_info.Phase != StateInfo.PHASE.RESULT)								// リザルトフェイズではない
			{
				return false;
			}
				
			if (target_player.AttackCard == null 
				|| target_player.AttackCard.Position != CardInfo.POSITION.CHARACTER)	// 攻撃キャラがいるか
			{
				return false;
			}


			return true;
		}

		/// <summary>
		/// スキル効果開始
		/// </summary>
		/// <returns></returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State != STATE.NONE)
			{
				return false;
			}

			m_State = STATE.START;

			return true;
		}

		/// <summary>
		/// スキル効果更新
		/// </summary>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			var end = false;

			switch (m_State)
			{
			// 開始
			case STATE.START:
				// One selection with its index preset to the attacker's PosIndex, so no choice is
				// offered; target_player.AttackCard is dereferenced here as checked in IsExecute.
				m_TargetCharaToDrop.StartFlow(false, 1, false, false, false);
				m_TargetCharaToDrop.m_SelectCharaIndex[0] = target_player.AttackCard.PosIndex;
				m_State = STATE.ATTACKER_BREAK;
				break;

			// アタッカーの破壊
			case STATE.ATTACKER_BREAK:
				if (m_TargetCharaToDrop.UpdateFlow(Card.Info, current_player, target_player))
				{
					m_State = STATE.END;
				}
				break;

			// 終了
			case STATE.END:
				// Back to NONE so the skill can fire in a later result phase.
				m_State = STATE.NONE;
				end = true;
				break;
			}
			return end;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// スキル効果リセット
		/// </summary>
		public override void Reset()
		{
			Stop();
		}
	}
}
