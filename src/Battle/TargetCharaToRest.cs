/*
 * Runs a battle step that lets a player pick up to a set number of the target player's non-rested
 * character cards and rests them. StartFlow arms the flow, and UpdateFlow runs one state per call
 * until END returns true. In play mode the picks come from taps; otherwise they come from
 * m_SelectCharaIndex. Each rested card plays a staggered fade tween, and m_RestCnt counts the
 * tweens that finish, so REST_MOVE can wait for all of them. PRESSURE is removed at the start and
 * restored by UID before END.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class TargetCharaToRest : SkillFlowBase
	{
		private enum STATE : int
		{
			NONE,
			SELECT_REST_IN,
			SELECT_REST_WAITING,
			SELECT_REST,
			REST_DECIDE,
			REST_MOVE,
			DETAIL,
			END,
		}

		private STATE m_State;
		private bool m_IsPlay;
		private int m_SelectMaxNum;
		/// <summary>
		/// Counts the fade tweens that have finished; StartFlow resets it to 0.
		/// </summary>
		private int m_RestCnt;
		private bool m_EnableSkip;
		private int m_SelectNum;
		private List<int> m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Packed at the front, with m_SelectNum as the count; the slots at and after the count are
		/// null.
		/// </summary>
		public Card[] m_SelectCard = new Card[4];
		/// <summary>
		/// Holds -1 for an empty slot. It is input in the waiting path and is written back on
		/// confirm.
		/// </summary>
		public int[] m_SelectCharaIndex = new int[4];
		private List<int> m_PressuredUID = new List<int>();

		public TargetCharaToRest() : base() {
		}

		/// <summary>
		/// Call this before each run. Skipping is off unless it is requested.
		/// </summary>
		public void StartFlow(bool is_play, bool enable_skip = false, int select_max_num = 1) {
			m_IsPlay = is_play;
			m_EnableSkip = enable_skip;
			m_RestCnt = 0;
			m_SelectMaxNum = select_max_num;
			m_SelectNum = 0;

			for (int i = 0; i < m_SelectCard.Length; i++) {
				m_SelectCard[i] = null;
			}

			m_State = STATE.SELECT_REST_IN;
		}
		/// <summary>
		/// 戦闘中にキャラクターカードをレストする為のもの
		/// </summary>
		public bool UpdateFlow(CardInfo current_info , Player current_player , Player target_player) {

			bool is_end = false;
			switch (m_State) {
			case STATE.SELECT_REST_IN:
				if (m_IsPlay) {
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Rest"));

					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
					if (!m_EnableSkip) {
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);
					}
				}
				// The existing dims are remembered, and PRESSURE is removed with its UID kept for
				// REST_MOVE.
				m_DIMTrueCardUID.Clear();
				for (int i = 0; i < target_player.CharacterCard.Count; i++) {
					if (target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)) {
						m_DIMTrueCardUID.Add(target_player.CharacterCard[i].UID);
					}
					if(target_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE)) {
						m_PressuredUID.Add(target_player.CharacterCard[i].UID);
						target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
				}
				m_State = (m_IsPlay) ? STATE.SELECT_REST : STATE.SELECT_REST_WAITING;

				break;

			/// 外部から、m_SelectCharaIndexに強制的にキャラ情報を代入して使用する方法
			case STATE.SELECT_REST_WAITING:
				// Only non-negative entries count, and they must come first: {1, -1} with a
				// maximum of 2 gives a single pick from CharacterCard[1].
				for (int i = 0; i < m_SelectMaxNum; i++) {
					if (m_SelectCharaIndex[i] >= 0) {
						m_SelectNum++;
					}
				}

				if (m_SelectNum > 0) {
					for (int i = 0; i < m_SelectNum; i++) {
						int select = m_SelectCharaIndex[i];
						if (select != -1) {
							m_SelectCard[i] = target_player.CharacterCard[select].Card;
							if(m_SelectCard == null) {
								Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
							}
						}
						
						m_State = STATE.REST_DECIDE;
					}
				} else {
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.FadeOut();
					// With no picks, m_RestCnt and m_SelectNum are both 0, so REST_MOVE passes on
					// its first call.
					m_State = STATE.REST_MOVE;
				}

				break;
			/// プレイヤーのキャラ情報の選択
			case STATE.SELECT_REST:
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
				}

				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
				switch (touch_info.state) {
				case TouchScreen.TouchState.Began:
				case TouchScreen.TouchState.Moved:
					break;
				case TouchScreen.TouchState.Ended:
					Card card = GetTouchCard(touch_info.pos);
					if (card != null) {
						for(int i = 0;i<target_player.CharacterCard.Count;i++) {
							// Rested cards cannot be picked at all.
							if(target_player.CharacterCard[i].IsState(CardInfo.STATE.REST)) {
								continue;
							}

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
				// The next button is checked after the tap is handled, so a tap and a confirm can
				// both act in the same call.
				if (Field.Instance.m_IsNextClick && m_State == STATE.SELECT_REST) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if (m_SelectNum > 0) {
						for (int i = 0; i < m_SelectMaxNum; i++) {
							if (m_SelectCard[i] != null) {
								m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
							} else {
								m_SelectCharaIndex[i] = -1;
							}
						}
						m_State = STATE.REST_DECIDE;
					} else {
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_FieldUI.FadeOut();

						for (int i = 0; i < m_SelectMaxNum; i++) {
							m_SelectCharaIndex[i] = -1;
						}
						m_State = STATE.REST_MOVE;
					}
				}

				break;
			/// 決定または時間切れによる選択したキャラカードのレスト処理
			case STATE.REST_DECIDE:
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID, false);

				// Nulls sort last and cards sort by position, so the fades run in field order.
				Array.Sort(m_SelectCard, delegate (Card a, Card b) {
					if(a == null) { return 1; }
					if(b == null) { return -1; }
					return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
				});

				// Card i starts fading at 0.5 + 0.6·i seconds and takes 0.2 seconds, so three
				// cards finish at 0.7, 1.3 and 1.9 seconds.
				float interval = 0f;
				for (int i = 0; i < m_SelectNum; i++) {
					// This variable is declared inside the loop, so each callback captures its own
					// card.
					Card card = m_SelectCard[i];

					card.Info.SetState(CardInfo.STATE.REST, true);
					card.Info.SetState(CardInfo.STATE.MOVE, true);
					card.SetDelay(interval);

					LeanTween.value(card.gameObject, Defines.FADE_ALPHA, 0f, 0.2f)
						.setDelay(0.5f + interval)
						.setOnUpdate(Field.Instance.m_FieldUI.SetFadeAlpha)
						.setOnComplete(()=> {
							SetSelectFrame(false, card , 0);
							card.SetLayer(LayerMask.NameToLayer("Default"));
							Field.Instance.m_FieldUI.SetFadeActive(false);
							// When a tween ends, the card's frame and fade are cleared and the
							// count goes up toward m_SelectNum.
							m_RestCnt++;
						});
					interval += 0.6f;
				}
				m_State = STATE.REST_MOVE;
				break;
			/// アニメーション完了まち
			case STATE.REST_MOVE:
				// The flow waits until every tween has finished, then restores PRESSURE on its
				// owners.
				if(m_RestCnt >= m_SelectNum) {
					for(int i = 0;i<target_player.CharacterCard.Count;i++) {
						foreach (int uid in m_PressuredUID) {
							if(target_player.CharacterCard[i].UID == uid) {
								target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
								// The break right after Remove stops the foreach before it can go
								// on over the changed list.
								m_PressuredUID.Remove(uid);
								break;
							}
						}
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
					m_State = STATE.END;
				}
				break;
			/// スキルフロー終了
			case STATE.END:
				// Every character card gets MOVE, loses DIM and is flagged for a parameter update.
				for (int i = 0; i < target_player.CharacterCard.Count; i++) {
					target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
					target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					target_player.CharacterCard[i].IsUpdateParam = true;
				}

				is_end = true;
				break;
			}
			

			return is_end;
		}

		/// <summary>
		/// Returns the slot of the chosen card with the same UID, or -1.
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
		/// Shifts the later slots left to keep the picks packed, then undims the cards that are
		/// neither selected nor in the start snapshot.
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
		/// At the limit, every other card is dimmed, so only the chosen cards respond to taps.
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
