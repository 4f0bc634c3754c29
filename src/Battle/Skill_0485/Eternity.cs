/*
 * Lowers this card's cost by one for each character on the current player's battle area that
 * matches TARGET_CHARA_ID, but only while the card is in the hand. IsExecute counts the matches
 * and asks for a Start only when the count differs from the one last applied. Start swaps the old
 * reduction for the new one on Info.Cost, and Stop adds the current reduction back. m_PrevCostDown
 * holds the reduction currently applied, which keeps repeated updates from stacking.
 */
using UnityEngine;

using Battle;

namespace Battle.Skill_0485
{
	//常時：自身のバトルエリアのメタルクウラ１体につきコスト－１（手札のみ）
	public class Eternity : SkillBase
	{
		private const string TARGET_CHARA_ID = "メタルクウラ";

		bool	m_IsExecute;
		bool	m_IsEffect;
		int		m_CostDown;
		int		m_PrevCostDown;

		public Eternity()
		{
		}

		public static SkillBase Create()
		{
			return new Eternity();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ETERNITY;
		}

		#region アクセサ
		#endregion

		#region パブリック関数
		public override bool IsPlayEffect()
		{
			return m_IsEffect;
		}

		public override void PlaySkillEffect()
		{
			if(m_IsEffect)
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
			}
		}

		//-----------------------------------------------------------
		// 説明	: 継続スキルを実行しているかを判定する.
		// 引数	: current_player	現在のプレイヤー 
		//			target_player	対象プレイヤー
		// 戻り値: trueで実行中
		//-----------------------------------------------------------
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return m_IsExecute;
		}

		//-----------------------------------------------------------
		// 説明	:	スキルを実行できるかを判断
		// 引数	:	state_info	状態遷移情報
		//			current_player	現在のプレイヤー 
		//			target_player	対象プレイヤー
		// 戻り値:	trueで実行できる
		//-----------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//エフェクトも停止
			m_IsEffect = false;

			//手札以外で停止
			if(Info.Position != CardInfo.POSITION.HAND)
			{
				// Leaving the hand restores the cost once. The m_IsExecute guard keeps later
				// checks outside the hand from adding it again.
				if(m_IsExecute)
				{
					Stop();
					m_IsExecute = false;
				}
				return false;
			}

			//バトルエリアのキャラ数
			m_CostDown = GetCharaNumOnBattleArea(current_player, TARGET_CHARA_ID);
			//変化がない
			if(m_CostDown == m_PrevCostDown)
			{
				return false;
			}

			return true;
        }

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// The effect is shown only when this player is acting and the reduction grew. A
			// shrinking reduction updates the cost silently.
			if(StateInfo.PlayPlayerID == current_player.Info.ID &&
			   m_CostDown > m_PrevCostDown
			   )
			{
				//自分による効果発生
				m_IsEffect = true;
			}
			else
			{
				m_IsEffect = false;
			}
			//一度もとに戻し、再度設定をする
			Info.Cost += m_PrevCostDown;
			Info.Cost -= m_CostDown;
			Info.IsUpdateParam = true;

			m_PrevCostDown = m_CostDown;
			m_IsExecute = true;
			return false;
		}

		public override void Stop()
		{
			//コストを元に戻す.
			Info.Cost += m_CostDown;
			Info.IsUpdateParam = true;
			m_PrevCostDown = 0;
			m_CostDown = 0;
			m_IsExecute = false;
		}

		public override void Reset()
		{
			Stop();
		}
		#endregion

		#region プライベート関数
		private int GetCharaNumOnBattleArea(Player current_player, string target_chara)
		{
			int result = 0;
			for(int i = 0; i < current_player.CharacterCard.Count; i++)
			{
				// Each character is counted at most once, when CardTable.IsContainChar reports a
				// match on its CharaID.
				if(CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, target_chara))
				{
					result += 1;
				}
			}
			return result;
		}
		#endregion
	}
}
