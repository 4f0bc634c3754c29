/*
 * Runs a battle step that lets a player pick up to a set number of the target player's character
 * cards and returns them to that player's hand. StartFlow arms the flow; UpdateFlow then runs one
 * state per call and returns true only when it runs the END state. In play mode the picks come
 * from taps while the confirm window and chess clock are active; otherwise the indexes in
 * m_SelectCharaIndex are read directly. PRESSURE is taken off the character cards at the start and
 * set back by UID at the end. The helpers keep m_SelectCard packed at the front, with m_SelectNum
 * as its count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Battle
{
	public class TargetCharaToHand : SkillFlowBase
	{
		private enum STATE : int
		{
			NONE,
			SELECT_HAND_IN,
			SELECT_HAND_WAITING,
			SELECT_HAND,
			HAND_DECIDE,
			HAND_MOVE,
			DETAIL,
			END,
		}

		private STATE m_State;
		private bool m_IsPlay;
		/// <summary>
		/// AddSelectCard writes m_SelectCard[m_SelectNum] and the index loops run up to this value,
		/// so it has to stay within the four slots of both arrays.
		/// </summary>
		private int m_SelectMaxNum;
		private bool m_IsBattleChange;
		/// <summary>
		/// When false, the next button stays INVALID until m_SelectNum reaches m_SelectMaxNum.
		/// </summary>
		private bool m_EnableSkip;
		/// <summary>
		/// Count of filled slots at the front of m_SelectCard; every loop over chosen cards relies
		/// on the slots below this count being non-null.
		/// </summary>
		private int m_SelectNum;
		/// <summary>
		/// UIDs that were already dimmed when selection began, so that SelectCardCancel leaves them
		/// dimmed.
		/// </summary>
		private List<int> m_DIMTrueCardUID = new List<int>();
		public Card[] m_SelectCard = new Card[4];
		/// <summary>
		/// Position indexes of the chosen cards, with -1 for an empty slot. The waiting path reads
		/// them as input, and a confirm writes them back; StartFlow does not reset them.
		/// </summary>
		public int[] m_SelectCharaIndex = new int[4];
		private List<int> m_PressuredUID = new List<int>();

		public TargetCharaToHand() : base() {
		}

		/// <summary>
		/// Call this before each run: it stores the options, empties the selection and sets the
		/// first state.
		/// </summary>
		public void StartFlow(bool is_play, bool enable_skip, bool is_battle_change, int select_max_num = 1) {
			m_IsPlay = is_play;
			m_EnableSkip = enable_skip;
			m_IsBattleChange = is_battle_change;
			m_SelectMaxNum = select_max_num;
			m_SelectNum = 0;

			for (int i = 0; i < m_SelectCard.Length; i++) {
				m_SelectCard[i] = null;
			}

			m_State = STATE.SELECT_HAND_IN;
		}
		/// <summary>
		/// 戦闘中にキャラクターカードを手札に戻す為のもの
		/// </summary>
		public bool UpdateFlow(CardInfo current_info , Player current_player , Player target_player) {

			bool is_end = false;
			switch (m_State) {
			case STATE.SELECT_HAND_IN:
				if (m_IsPlay) {
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_ToHand"));

					// DECIDE is replaced by INVALID when skipping is off, so the button starts as
					// DECIDE only when skipping is allowed.
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
					if (!m_EnableSkip) {
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					}
				}
				// Taken fresh for each run. PRESSURE is removed while choosing, and its UID is
				// kept so that HAND_MOVE or END can restore it.
				m_DIMTrueCardUID.Clear();
				for (int i = 0; i < target_player.CharacterCard.Count; i++) {
					if (target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)) {
						m_DIMTrueCardUID.Add(target_player.CharacterCard[i].UID);
					}
					if (target_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE)) {
						m_PressuredUID.Add(target_player.CharacterCard[i].UID);
						target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
				}
				m_State = (m_IsPlay) ? STATE.SELECT_HAND : STATE.SELECT_HAND_WAITING;

				break;

			/// 外部から、m_SelectCharaIndexに強制的にキャラ情報を代入して使用する方法
			case STATE.SELECT_HAND_WAITING:
				// Counts the non-negative entries among the first m_SelectMaxNum, starting from
				// the 0 set by StartFlow; {2, -1} with a maximum of 2 gives 1.
				for (int i = 0; i < m_SelectMaxNum; i++) {
					if (m_SelectCharaIndex[i] >= 0) {
						m_SelectNum++;
					}
				}

				if (m_SelectNum > 0) {
					// Entries are read from the front, so the valid indexes must come first: {3,
					// -1} fills slot 0 from CharacterCard[3].
					for (int i = 0; i < m_SelectNum; i++) {
						int select = m_SelectCharaIndex[i];
						if (select != -1) {
							m_SelectCard[i] = target_player.CharacterCard[select].Card;
							if(m_SelectCard == null) {
								Debug.LogError("NotFound TargetCharaToHand Character SelectCard");
							}
						}
						m_State = STATE.HAND_DECIDE;
					}
				} else {
					// Nothing was chosen, so the flow ends without moving any card.
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.FadeOut();
					m_State = STATE.END;
				}

				break;
			case STATE.SELECT_HAND:
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
				}

				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
				switch (touch_info.state) {
				case TouchScreen.TouchState.Began:
				case TouchScreen.TouchState.Moved:
					break;
				// Only a release counts as a tap. A tapped card counts only if it is an undimmed
				// character card of the target player. Tapping a chosen card cancels it, and a new
				// card is added only while there is room.
				case TouchScreen.TouchState.Ended:
					Card card = GetTouchCard(touch_info.pos);
					if (card != null) {
						for(int i = 0;i<target_player.CharacterCard.Count;i++) {
							if (card.Info.UID == target_player.CharacterCard[i].UID && !target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)) {
								int cnt = IsExistCard(card.Info);
								if(cnt >= 0) {
									SelectCardCancel(cnt , card.Info , target_player.CharacterCard);
								} else if(m_SelectNum < m_SelectMaxNum) {
									AddSelectCard(card.Info , target_player.CharacterCard);
								}
								break;
							}
						}

						if (!m_EnableSkip) {
							if (m_SelectNum >= m_SelectMaxNum) {
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
							} else {
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
							}
						}
					}
					break;
				}
				// A confirm copies each slot's PosIndex into m_SelectCharaIndex, so both paths
				// reach HAND_DECIDE with the same data.
				if (Field.Instance.m_IsNextClick && m_State == STATE.SELECT_HAND) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if (m_SelectNum > 0) {
						for (int i = 0; i < m_SelectMaxNum; i++) {
							if (m_SelectCard[i] != null) {
								m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
							} else {
								m_SelectCharaIndex[i] = -1;
							}
						}
						m_State = STATE.HAND_DECIDE;
					} else {
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_FieldUI.FadeOut();

						for (int i = 0; i < m_SelectMaxNum; i++) {
							m_SelectCharaIndex[i] = -1;
						}
						m_State = STATE.END;
					}
				}

				break;
			case STATE.HAND_DECIDE:
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

				// Nulls sort last and cards sort by field position, so picks at positions 2 then 0
				// join the hand in the order 0, 2.
				Array.Sort(m_SelectCard, delegate (Card a, Card b) {
					if(a == null) { return 1; }
					if(b == null) { return -1; }
					return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
				});

				for (int i = 0; i < m_SelectNum; i++) {
					// The attack or target reference is dropped when it points to a card that is
					// leaving the field.
					if (target_player.AttackCard != null && target_player.AttackCard.UID == m_SelectCard[i].Info.UID) {
						target_player.AttackCard = null;
					}
					if (current_player.TargetCard != null && current_player.TargetCard.UID == m_SelectCard[i].Info.UID) {
						current_player.TargetCard = null;
					}
					SetSelectFrame(false, m_SelectCard[i] , 0);

					m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
					// These are provisional numbers: with 3 cards in hand and 2 chosen, the picks
					// get PosIndex 3 and 4, and PosNum 5.
					m_SelectCard[i].Info.Position = CardInfo.POSITION.HAND;
					m_SelectCard[i].Info.PosIndex = target_player.HandCard.Count + i;
					m_SelectCard[i].Info.PosNum = target_player.HandCard.Count + m_SelectNum;
					m_SelectCard[i].Info.SetState(CardInfo.STATE.SELECT, false);
					m_SelectCard[i].Info.SetState(CardInfo.STATE.REST, false);
					m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
				}
				target_player.AppendList(target_player.HandCard, target_player.CharacterCard, CardInfo.POSITION.HAND);
				target_player.TrimList(target_player.CharacterCard, CardInfo.POSITION.CHARACTER);
				// Every HAND card is renumbered from 0 and flagged MOVE, which overwrites the
				// provisional numbers and lays out the whole hand again.
				int index = 0;
				for (int i = 0; i < target_player.HandCard.Count; i++) {
					if (target_player.HandCard[i].Position == CardInfo.POSITION.HAND) {
						target_player.HandCard[i].PosIndex = index++;
						target_player.HandCard[i].PosNum = target_player.HandCard.Count;
						target_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
					}
				}
				m_State = STATE.HAND_MOVE;
				break;
			case STATE.HAND_MOVE:

				// The flow stays here, returning false, while any chosen card still has MOVE set.
				bool is_large = false;
				for(int i = 0;i<m_SelectNum;i++) {
					if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE)) {
						is_large = true;
					}
				}

				if (is_large) { break; }

				// The Remove call is followed at once by break, so the foreach never goes on over
				// the changed list.
				for(int i = 0;i<m_SelectNum;i++) {
					m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));
					foreach (int uid in m_PressuredUID) {
						if (m_SelectCard[i].Info.UID == uid) {
							m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
							m_SelectCard[i].Info.IsUpdateParam = true;
							m_PressuredUID.Remove(uid);
							break;
						}
					}
				}
				m_State = STATE.END;
				break;
			case STATE.END:
				// The returned cards are reset. The cards left on the field lose DIM, regain any
				// PRESSURE not yet restored, and get MOVE unless m_IsBattleChange is set.
				for (int i = 0; i < m_SelectNum; i++) {
					m_SelectCard[i].Info.SkillReset();
				}

				for (int i = 0; i < target_player.CharacterCard.Count; i++) {
					if (!m_IsBattleChange) {
						target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					}
					target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					foreach(int uid in m_PressuredUID) {
						if (target_player.CharacterCard[i].UID == uid) {
							target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
							m_PressuredUID.Remove(uid);
							break;
						}
					}
					target_player.CharacterCard[i].IsUpdateParam = true;
				}

				is_end = true;
				break;
			}
			

			return is_end;
		}

		/// <summary>
		/// Returns the slot of the chosen card with the same UID, or -1 if there is none.
		/// </summary>
		int IsExistCard(CardInfo info) {
			int cnt = -1;
			for (int i = 0; i < m_SelectNum; i++) {
				if (m_SelectCard[i].Info.UID == info.UID) {
					cnt = i;
					break;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Removes a pick and shifts the later slots left: cancelling slot 0 of [A, B, C, null]
		/// gives [B, C, null, null]. It then undims every card that is not in SELECT and not in the
		/// start snapshot, which undoes the limit dimming.
		/// </summary>
		void SelectCardCancel(int index , CardInfo info , List<CardInfo> target_card_list) {
			/// 元が白枠ならば、白枠を非表示
			SetSelectFrame(false, m_SelectCard[index] , 0);
			m_SelectCard[index] = null;

			for (int i = index + 1; i < m_SelectCard.Length; i++) {
				m_SelectCard[i - 1] = m_SelectCard[i];
			}
			m_SelectCard[m_SelectCard.Length - 1] = null;


			for (int i = 0; i < target_card_list.Count; i++) {
				if (target_card_list[i].IsState(CardInfo.STATE.SELECT)) {
					continue;
				}
				bool is_true = false;
				for (int j = 0; j < m_DIMTrueCardUID.Count; j++) {
					if (target_card_list[i].UID == m_DIMTrueCardUID[j]) {
						is_true = true;
						break;
					}
				}
				if(!is_true) {
					target_card_list[i].SetState(CardInfo.STATE.DIM, false);
					target_card_list[i].IsUpdateParam = true;
				}
			}
			if (m_SelectNum > 0) {
				m_SelectNum--;
			}
		}
		/// <summary>
		/// Fills the next free slot and shows its frame. At the limit it dims every other card, and
		/// since taps ignore dimmed cards, only the chosen ones can then be tapped, which cancels
		/// them.
		/// </summary>
		void AddSelectCard(CardInfo info , List<CardInfo> target_card_list) {
			m_SelectCard[m_SelectNum] = info.Card;
			SetSelectFrame(true, m_SelectCard[m_SelectNum] , 0);
			m_SelectNum++;

			if (m_SelectNum >= m_SelectMaxNum) {
				for (int i = 0; i < target_card_list.Count; i++) {
					if (target_card_list[i].IsState(CardInfo.STATE.SELECT)) {
						continue;
					}
					if (target_card_list[i].IsState(CardInfo.STATE.DIM)) {
						continue;
					}
					target_card_list[i].SetState(CardInfo.STATE.DIM, true);
					target_card_list[i].IsUpdateParam = true;
				}
			}
		}
	}
}
