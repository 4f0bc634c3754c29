/*
 * A place skill that reveals the first card of the owner's deck: placing the card moves IsExecute
 * to PLACE, Start moves it to DRAW, and Update tweens that card into view. After a wait of over
 * one second the card goes to the hand if it has the Kami feature, or is released otherwise. The
 * skill reports done once that card stops moving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0425
{
	public class Place : DefaultPlace
	{
		private enum STATE
		{
			NONE,
			PLACE,
			DRAW,
			DRAW_WAIT,
			END,
		}
		private STATE m_State;
		private CardInfo m_DrawCard;
		private float m_WaitTime;

		public static SkillBase Create()
		{
			return new Place();
		}

		protected override bool IsSkillExecute()
		{
			if (!IsPlaceSkill(this.StateInfo))
			{
				return false;
			}
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return m_State == STATE.DRAW;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsPlaceSkill(state_info))
				{
					return false;
				}
				m_State = STATE.PLACE;
				return true;
			}
			else if (m_State == STATE.PLACE)
			{
				return true;
			}
			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if (m_State == STATE.PLACE)
			{
				// Start has no Stop path; any state other than PLACE simply returns false.
				m_State = STATE.DRAW;
				return true;
			}

			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (m_State)
			{
				case STATE.DRAW:
					{
						// Takes the first card at the DECK position; the list must hold at least
						// one card, since indexing an empty list throws.
						List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
						m_DrawCard = deck[0];
						m_DrawCard.SetState(CardInfo.STATE.CONTROL, true);
						// Half-second tweens bring the card to z -300 with zero rotation and unit
						// scale while control is held.
						m_DrawCard.Card.SetMoveTween(new Vector3(0f, 0f, -300f), 0.5f);
						m_DrawCard.Card.SetRotateTween(new Vector3(0f, 0f, 0f), 0.5f);
						m_DrawCard.Card.SetScaleTween(new Vector3(1f, 1f, 1f), 0.5f);
						m_WaitTime = Time.time;
						m_State = STATE.DRAW_WAIT;
						break;
					}

				case STATE.DRAW_WAIT:
					// Polled each frame; nothing happens until more than one second has passed
					// since the tweens began.
					if (Time.time - m_WaitTime > 1.000000)
					{
						if (CardTable.IsFeatureKami(m_DrawCard.FeatureID))
						{
							m_DrawCard.Position = CardInfo.POSITION.HAND;
							m_DrawCard.SetState(CardInfo.STATE.CONTROL, false);
							m_DrawCard.SetState(CardInfo.STATE.MOVE, true);
							current_player.AppendList(current_player.HandCard, m_DrawCard, null);
							// Hand and remaining deck cards are re-indexed with their new counts
							// and set moving.
							for (int i = 0; i < current_player.HandCard.Count; i++)
							{
								current_player.HandCard[i].PosIndex = i;
								current_player.HandCard[i].PosNum = current_player.HandCard.Count;
								current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
								current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
							}
							List<CardInfo> deck = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
							for (int i = 0; i < deck.Count; i++)
							{
								deck[i].PosIndex = i;
								deck[i].PosNum = deck.Count;
								deck[i].SetState(CardInfo.STATE.CONTROL, false);
								deck[i].SetState(CardInfo.STATE.MOVE, true);
							}
							Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
							phase.CheckDeckOut(current_player, target_player);
						}
						else
						{
							// A card without the feature is released and set moving without
							// changing its position.
							m_DrawCard.SetState(CardInfo.STATE.CONTROL, false);
							m_DrawCard.SetState(CardInfo.STATE.MOVE, true);
							Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);
						}
						m_State = STATE.END;
						break;
					}
					break;
				case STATE.END:
					// Waits for the revealed card's MOVE flag to clear before finishing.
					if (m_DrawCard.IsState(CardInfo.STATE.MOVE))
					{
						break;
					}
					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			// Jumps straight to END, which then waits on m_DrawCard.
			m_State = STATE.END;
		}

		public override void AutoSkillEvaluationData(Player ai_player, Player target_player, ref ThinkingRoutineBase.EvaluationData data)
		{
			// Counts one card for the AI even though the card only reaches the hand when it has
			// the feature.
			data.hand_num++;
		}
	}
}
