/*
 * Implements a placement skill that draws one card when this card is placed. IsExecute moves NONE
 * to PLACE_EXEC on a placement, and Start turns that into DRAW. Update draws the card, lays out
 * the hand again, updates the deck count, checks for deck-out, and then waits in EXEC until no
 * hand card is moving. Stop and AlreadyDone set END, and Reset returns the skill to NONE.
 */
using UnityEngine;

namespace Battle.Skill_NA_0144
{
	/// <summary>
	/// 配置
	/// このカードの配置時、自分のデッキからカード１枚を引く。
	/// </summary>
	public class Place : DefaultPlace
	{
		private const int DRAW_NUM = 1; // 引くカードの枚数
		private STATE m_State;
		protected Player m_CurrentPlayer;



		//コンストラクタ.
		public Place() : base() { }


		//生成.
		public static SkillBase Create()
		{
			return new Place();
		}


		protected override bool IsSkillExecute()
		{
			// 配置スキルの時.
			if (!IsPlaceSkill(StateInfo)) return false;

			return true;
		}
		protected override bool IsPlayEffectState()
		{
			// The skill effect plays only while the draw is pending.
			return m_State == STATE.DRAW;
		}


		//実行条件
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// 停止中か止めている状態だったら.
			if (m_State == STATE.NONE) {
				// 配置スキルの時.
				if (!IsPlaceSkill(state_info)) return false;

				// 配置.
				m_State = STATE.PLACE;
				m_State = STATE.PLACE_EXEC;
				return true;
			}
			// 配置実行中なら.
			else if (m_State == STATE.PLACE_EXEC) {
				return true;
			}
			// 終了.
			else if (m_State == STATE.EXEC && IsEndTurn(state_info)) {
				return true;
			}
			return false;
		}



		//実行開始.
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			// 配置実行中なら.
			if (m_State == STATE.PLACE_EXEC) {
				m_State = STATE.DRAW;
				return true;
			}
			// 終了.
			else if (m_State == STATE.EXEC) {
				Stop();
				return false;
			}

			return false;
		}


		//更新.
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State) {
				// ドロー.
				case STATE.DRAW:
					current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);

					// Every hand card gets its PosIndex and PosNum reset for the new hand size and
					// is flagged as moving, so the layout takes in the drawn card.
					for (int i = 0; i < current_player.HandCard.Count; i++) {
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);
					// Deck-out is checked only after the draw and the deck count update.
					phase.CheckDeckOut(current_player, target_player);

					m_State = STATE.EXEC;
					break;


				// 実行.
				case STATE.EXEC:
					// 移動中か確認.
					bool is_move = false;
					// The skill finishes once no hand card still has the MOVE flag.
					for (int i = 0; i < current_player.HandCard.Count; i++) {
						if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE)) {
							is_move = true;
							break;
						}
					}

					// 移動していないなら終了.
					if (!is_move) {
						is_end = true;
					}
					break;

			}

			return is_end;
		}



		//停止.
		public override void Stop()
		{
			m_State = STATE.END;
		}



		//リセット.
		public override void Reset()
		{
			m_State = STATE.NONE;
		}



		//通常進行のスキルが適用された時に動く処理.
		public override void AlreadyDone()
		{
			m_State = STATE.END;
		}
		
		


		//状態.
		private enum STATE
		{
			NONE = 0,

			PLACE,
			PLACE_EXEC,
			DRAW,

			EXEC,

			END,
		}
	}
}
