/*
 * Lets this character or leader take over an opponent's attack. During the opponent's battle
 * phase, an unrested card that is not already the attack target becomes ready. Start then makes it
 * the attacker's new target with its own power, rests it, and moves the target arrow and marker
 * onto it. The effect stays in EXEC until the battle or turn ends, and its visual plays once per
 * activation.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// スキル効果　ブロッカー
	/// </summary>
	public class DefaultBlocker : SkillBase
	{
		/// <summary>
		/// 状態
		/// </summary>
		enum DEF_STATE
		{
			NONE = 0,
			EXEC,
		}
		/// <summary>
		/// 進行タイプ
		/// </summary>
		protected enum RETURN_TYPE
		{
			NONE = 0,
			INSERT_LAST = 1,
		}

		DEF_STATE m_DefState = DEF_STATE.NONE;

		/// <summary>
		/// エフェクト再生済みか
		/// </summary>
		bool m_IsPlayedEffect = false;

		/// <summary>
		/// スキル種別取得
		/// </summary>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BLOCKER;
		}

		public override void PlaySkillEffect()
		{
			// Plays for every blocker skill on the card, not just this one; each instance's
			// m_IsPlayedEffect limits it to one play, after which IsPlayEffect is false for it.
			for (int i = 0; i < Card.Info.SkillList.Count; ++i)
			{
				if (Card.Info.SkillList[i].GetSkillType() == SKILL_TYPE.BLOCKER)
				{
					DefaultBlocker dfBlocker = Card.Info.SkillList[i] as DefaultBlocker;
					dfBlocker.PlayEffect();
				}
			}
		}

		public override bool IsPlayEffect()
		{
			return m_DefState == DEF_STATE.EXEC && !m_IsPlayedEffect;
		}

		/// <summary>
		/// スキル効果実行判定
		/// </summary>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_DefState == DEF_STATE.NONE)
			{
				// Readiness is refused on the owner's own turn, outside the battle phase, away
				// from the character and leader positions, when already the attack target, and
				// when rested; each result passes through SetReady.
				if (IsCurrentTurn(state_info, current_player))								// 自分のターン
				{
					return SetReady(false);
				}

				if (state_info.Phase != StateInfo.PHASE.BATTLE)							// バトルフェイズではない
				{
					return SetReady(false);
				}

				if (Card.Info.Position != CardInfo.POSITION.CHARACTER						// キャラではない
					&& Card.Info.Position != CardInfo.POSITION.HERO)							// リーダーではない
				{
					return SetReady(false);
				}

				if (target_player.TargetCard == Card.Info)								// 攻撃対象か
				{
					return SetReady(false);
				}

				if( Card.Info.IsState(CardInfo.STATE.REST) )							// レスト状態か
				{
					return SetReady(false);
				}

				return SetReady(true);
			}
			else
			{
				// Running case: the effect ends with the battle or the turn, and the card reports
				// not ready either way.
				if (IsEndBattle(state_info) || IsEndTurn(state_info))					// スキル効果時間の終了
				{
					Stop();
				}
			}

			return SetReady(false);
		}

		/// <summary>
		/// スキル効果開始
		/// </summary>
		/// <returns></returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// The card owner may be either player argument, so the attacker is whichever one has
			// the current turn.
			Player attacker = IsCurrentTurn(StateInfo, current_player) ? current_player : target_player;	// 攻撃側
			Player defenser = IsCurrentTurn(StateInfo, current_player) ? target_player : current_player;	// 防御側

			if (m_DefState == DEF_STATE.NONE)
			{
				// スキル効果開始時のパワーを退避しておく
				int n_before_power = attacker.TargetTotalPower;

				// こっちのパワーとブロッカーのパワーを比較
				attacker.TargetCard = Card.Info;
				// The total is replaced by the blocker's power alone; the old total is kept only
				// to animate the display. Example: a total of 7000 against a 5000-power blocker
				// tweens from 7000 to 5000.
				attacker.TargetTotalPower = Card.Info.Power;

				// 攻撃対象のパワー表示更新
				Field.Instance.PowerParamUpdateTween((int)defenser.IsType(), n_before_power, attacker.TargetTotalPower);

				// この瞬間攻撃出来ない
				Card.Info.SetState(CardInfo.STATE.REST, true);
				// Resting the card also makes the REST check in IsExecute refuse readiness while
				// it stays rested.
				Card.Info.SetState(CardInfo.STATE.MOVE, true);

				// 攻撃対象用の矢印表示更新
				Card attacker_card = attacker.AttackCard.Card;
				Card target_card = attacker.TargetCard.Card;
				Field.Instance.m_TargetArrow.SetPos(attacker_card.transform.position, target_card.transform.position);
				Field.Instance.m_TargetArrow.ArrowEnable(false);

				// 攻撃対象のシステム演出表示設定
				Field.Instance.m_TargetAnim.SetRenderEnable(true);

				// The marker is placed on the blocker card, offset by -5 on z, with the card's
				// rotation and a 0.75 scale.
				Field.Instance.m_TargetAnim.transform.position = new Vector3(target_card.transform.position.x,
																			  target_card.transform.position.y,
																			  target_card.transform.position.z - 5f);
				Field.Instance.m_TargetAnim.transform.rotation = Quaternion.Euler(target_card.GetPositionRotate(target_card.Info));
				Field.Instance.m_TargetAnim.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

				// 攻撃対象のシステム演出再生
				Field.Instance.m_TargetAnim.Play((int)BattleAnimation.ANIM.TARGET_BLOCKER, 125, false);
				
				// Start on a blocker already in EXEC calls Stop and returns false instead.
				m_DefState = DEF_STATE.EXEC;
				return true;
			}
			Stop();
			return false;
		}

		/// <summary>
		/// スキル効果更新
		/// </summary>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			// Nothing to advance; all the work happens in Start.
			return true;
		}

		/// <summary>
		/// スキル効果中断
		/// </summary>
		public override void Stop()
		{
			m_IsPlayedEffect = false;
			m_DefState = DEF_STATE.NONE;
		}

		public void PlayEffect()
		{
			// Guarded so repeated calls from PlaySkillEffect play the effect once until Stop
			// clears the flag.
			if (!m_IsPlayedEffect)
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
				m_IsPlayedEffect = true;
			}
		}
	}
}
