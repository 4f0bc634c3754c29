/*
 * Moves cards one at a time from the front of the current player's life list into its hand,
 * waiting for each card's move animation to finish before counting it. StartFlow sets the count
 * and must come first. UpdateFlow is then called per frame and returns true after the last draw.
 */
using UnityEngine;

namespace Battle
{
	public class LifeDrawToHand : SkillFlowBase
	{
		private enum STATE
		{
			NONE = 0,
			LIFE_DRAW,			// ライフデッキからドロー
			LIFE_DRAW_MOVE,		// ライフデッキから引き終わり
			END,
		};

		private STATE m_State;
		CardInfo m_DrawCard;
		int m_DrawNum;
		int m_DrawCnt;

		/// <summary>
		/// 初期化
		/// </summary>
		public void StartFlow(int draw_num = 1)
		{
			m_DrawNum = draw_num;
			m_DrawCnt = 0;
			m_DrawCard = null;
			m_State = STATE.LIFE_DRAW;
		}

		/// <summary>
		/// システム
		/// </summary>
		public bool UpdateFlow(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State) {
			case STATE.LIFE_DRAW:
				// LifeCard must not be empty here, or the indexer throws. CheckLifeLess below runs
				// after every single draw.
				m_DrawCard = current_player.LifeCard[0];
				m_DrawCard.Position = CardInfo.POSITION.HAND;
				m_DrawCard.SetState(CardInfo.STATE.HIDE, false);

				int add_cnt = current_player.AppendList(current_player.HandCard, current_player.LifeCard, CardInfo.POSITION.HAND);
				current_player.TrimList(current_player.LifeCard, CardInfo.POSITION.LIFE);
				Field.Instance.m_FieldUI.SetLifeNumber(current_player.LifeCard.Count, current_player.HeroCard.PlayerType);

				for (int i = 0; i < current_player.HandCard.Count; i ++) {
					current_player.HandCard[i].SetState(CardInfo.STATE.HIDE, false);
					current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
					current_player.HandCard[i].SetState(CardInfo.STATE.MOVE);
				}

				phase.CheckLifeLess(current_player, target_player);

				m_State = STATE.LIFE_DRAW_MOVE;
				break;

			case STATE.LIFE_DRAW_MOVE:
				// ハンドへ移動待ち
				if (m_DrawCard.IsState(CardInfo.STATE.MOVE) == false) {
					m_DrawCnt ++;
					m_State = STATE.END;
				}
				break;

			case STATE.END:
				// Example: draw_num 2 loops back once. draw_num 0 still draws one card, because
				// StartFlow always begins at LIFE_DRAW.
				if (m_DrawCnt < m_DrawNum) {
					m_State = STATE.LIFE_DRAW;
				} else {
					result = true;
				}
				break;
			}

			return result;
		}

	}
}
