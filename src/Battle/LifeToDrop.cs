/*
 * Moves cards one at a time from the front of the current player's life list into its drop pile,
 * waiting for each card's move animation before counting it. StartFlow must come before
 * UpdateFlow. UpdateFlow is called per frame and returns true after draw_num cards, and it moves
 * at least one card even when draw_num is zero.
 */
using UnityEngine;

namespace Battle
{
	public class LifeToDrop : SkillFlowBase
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
				// LifeCard must not be empty, or the indexer throws. The position is set before
				// AppendList and TrimList run, and those calls are given DROP and LIFE.
				m_DrawCard = current_player.LifeCard[0];
				m_DrawCard.Position = CardInfo.POSITION.DROP;
				m_DrawCard.SetState(CardInfo.STATE.HIDE, false);

				
				int add_cnt = current_player.AppendList(current_player.DropCard, current_player.LifeCard, CardInfo.POSITION.DROP);
				current_player.TrimList(current_player.LifeCard, CardInfo.POSITION.LIFE);
				Field.Instance.m_FieldUI.SetLifeNumber(current_player.LifeCard.Count, current_player.HeroCard.PlayerType);

				for (int i = 0; i < current_player.DropCard.Count; i ++) {
					current_player.DropCard[i].SetState(CardInfo.STATE.CONTROL, false);
					current_player.DropCard[i].SetState(CardInfo.STATE.HIDE, false);
					current_player.DropCard[i].SetState(CardInfo.STATE.MOVE);
				}

				phase.CheckLifeLess(current_player, target_player);

				m_State = STATE.LIFE_DRAW_MOVE;
				break;

			case STATE.LIFE_DRAW_MOVE:
				if (m_DrawCard.IsState(CardInfo.STATE.MOVE) == false) {
					// The drop counter is refreshed only after the card's move animation has
					// ended.
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);
					m_DrawCnt ++;
					m_State = STATE.END;
				}
				break;

			case STATE.END:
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
