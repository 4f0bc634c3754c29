/*
 * Lets a player pick up to a maximum number of the target player's character cards, or takes a
 * preset pick. It can then run a caller-supplied coroutine, and it restores the cards' display
 * states at the end. When is_play is true, the pick comes from touches and the next button;
 * otherwise it is read from m_SelectCharaIndex, which the caller fills beforehand. Set the filter
 * before SELECT_TARGET_IN and the callback before SELECT_DECIDE. StartFlow must run first, then
 * UpdateFlow once per frame until it returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class TargetCharaToCallback : SkillFlowBase
	{
		public delegate bool IsSelectableProc(CardInfo info);
		/// <summary>
		/// Receives this flow, so the coroutine can read m_SelectCard and m_SelectNum.
		/// </summary>
		public delegate IEnumerator CallbackProc(TargetCharaToCallback flow);

		private enum STATE
		{
			NONE = 0,
			SELECT_TARGET_IN,	// 対象選択開始
			SELECT_TARGET_WAITING,
			SELECT_TARGET,		// 対象選択
			SELECT_DECIDE,		// 対象決定
			SELECT_END_PROC,
			SELECT_FINISH,	// 完了処理
			DETAIL,				// 情報詳細表示
			END,
		};

		private STATE m_State;
		private bool m_IsPlay;
		private int m_SelectMaxNum;
		private bool m_EnableSkip;
		private IsSelectableProc m_IsSelectableProc;
		private CallbackProc m_SelectEndProc;

		public int m_SelectNum;
		/// <summary>
		/// UIDs of the cards already dimmed when selection began. A cancel never undims these.
		/// </summary>
		private List<int> m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Both arrays have four slots, so select_max_num is expected to be at most 4.
		/// </summary>
		public Card[] m_SelectCard = new Card[4];
		/// <summary>
		/// Holds PosIndex values, with -1 for an empty slot. It is read as input when not playing
		/// and written as output when the next button is taken.
		/// </summary>
		public int[] m_SelectCharaIndex = new int[4];
		/// <summary>
		/// Cards whose PRESSURE state is switched off during selection. SELECT_FINISH switches it
		/// back on.
		/// </summary>
		private List<int> m_PressuredUID = new List<int>();

		/// <summary>
		/// 初期化
		/// </summary>
		public void StartFlow(bool is_play, bool enable_skip, int select_max_num = 1)
		{
			m_IsPlay = is_play;
			m_EnableSkip = enable_skip;
			m_SelectMaxNum = select_max_num;
			m_SelectNum = 0;
			for (int i = 0; i < m_SelectCard.Length; i ++) {
				m_SelectCard[i] = null;
			}

			m_State = STATE.SELECT_TARGET_IN; 
		}

		/// <summary>
		/// システム
		/// </summary>
		public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State) {
				case STATE.SELECT_TARGET_IN:
					if (m_IsPlay) {
						if (Field.Instance.m_FieldUI.IsFadeActive() == false) {
							Field.Instance.m_FieldUI.FadeIn(0.4f);
						}
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						if (m_EnableSkip == false) {
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						}
					}
					// Selectable cards go to the BattleTop layer undimmed, and the rest are dimmed
					// on Default. Without a filter, each card keeps its current dim state.
					m_DIMTrueCardUID.Clear();
					for (int i = 0; i < target_player.CharacterCard.Count; i ++) {
						if (m_IsSelectableProc != null) {
							if (m_IsSelectableProc(target_player.CharacterCard[i])) {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
								target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
							} else {
                                target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
								target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM);
							}
						}

						if (target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)) {
							m_DIMTrueCardUID.Add(target_player.CharacterCard[i].UID);
						}
						if (target_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE)) {
							m_PressuredUID.Add(target_player.CharacterCard[i].UID);
							target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
					}
					m_State = (m_IsPlay ? STATE.SELECT_TARGET: STATE.SELECT_TARGET_WAITING);
					break;

				case STATE.SELECT_TARGET_WAITING:
					// Example: max 2 with indices {2, -1} gives m_SelectNum 1 and puts the Card of
					// CharacterCard[2] in slot 0. With no non-negative index, the UI closes and
					// nothing is chosen.
					for (int i = 0; i < m_SelectMaxNum; i ++) {
						if (m_SelectCharaIndex[i] >= 0) {
							m_SelectNum ++;
						}
					}

					if (m_SelectNum > 0) {	// 対象が一体でもいたら終了
						for (int i = 0; i < m_SelectNum; i ++) {
							int index = m_SelectCharaIndex[i];
							if (index != -1) {
								m_SelectCard[i] = target_player.CharacterCard[index].Card;
								if (m_SelectCard[i] == null) {
									Debug.LogError("NotFound TargetCharaToProc Character SelectCard");
								}
							}
						}

						m_State = STATE.SELECT_DECIDE;
					} else {
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_FieldUI.FadeOut();
						m_State = STATE.SELECT_FINISH;
					}
					break;


				case STATE.SELECT_TARGET:
					// Starts the chess clock for the current card's player if it is stopped.
					// Taking the next button stops it again.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
					}

					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
					switch(touch_info.state) {
						case TouchScreen.TouchState.Ended:
							Card touch_card = GetTouchCard(touch_info.pos);
							// Touching an undimmed target card toggles it: a card already picked
							// is cancelled, otherwise it is added while slots remain. Without
							// skip, the decide button is enabled only once the maximum is reached.
							if (touch_card != null) {
								for (int i = 0; i < target_player.CharacterCard.Count; i ++) {
									if (touch_card.Info.UID == target_player.CharacterCard[i].UID) {
										if (target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM) == false) {
											int exist_index = IsExistCard(touch_card.Info);
											if (exist_index >= 0) {
												SelectCardCancel(exist_index, touch_card.Info, target_player.CharacterCard);
											} else {
												if (m_SelectNum < m_SelectMaxNum) {
													AddSelectCard(touch_card.Info, target_player.CharacterCard);
												}
											}
										}
										break;
									}
								}
								if (m_EnableSkip == false) {
									if (m_SelectNum >= m_SelectMaxNum) {
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
									} else {
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
									}
								}
							}
							break;
					}

					// 決定時
					if (Field.Instance.m_IsNextClick == true && m_State == STATE.SELECT_TARGET) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						if (m_SelectNum > 0) {
							for (int i = 0; i < m_SelectMaxNum; ++i) {
								if (m_SelectCard[i] != null) {
									m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
								} else {
									m_SelectCharaIndex[i] = -1;
								}
							}

							m_State = STATE.SELECT_DECIDE;
						} else {
							Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
							Field.Instance.m_FieldUI.FadeOut();
							for (int i = 0; i < m_SelectMaxNum; ++i) {
								m_SelectCharaIndex[i] = -1;
							}

							m_State = STATE.SELECT_FINISH;
						}
					}
					break;

				case STATE.SELECT_DECIDE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					Field.Instance.m_FieldUI.FadeOut();
					// Puts null slots last and the rest in ascending PosIndex, so PosIndex 3 then
					// 1 becomes 1 then 3. m_SelectCharaIndex is not reordered.
					System.Array.Sort(m_SelectCard, (Card a, Card b)=>{
						if (a == null) {
							return 1;
						}
						if (b == null) {
							return -1;
						}
						return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
					});
					for (int i = 0; i < m_SelectNum; i ++) {
						m_SelectCard[i].Info.SetState(CardInfo.STATE.SELECT, false);
						m_SelectCard[i].Info.SetState(CardInfo.STATE.DIM, false);
						m_SelectCard[i].Info.IsUpdateParam = true;
					}
					Field.Instance.m_SelectFrame[0].gameObject.SetActive(false);

					// With a callback, the flow waits in SELECT_END_PROC, which does nothing,
					// until the coroutine's finish delegate sets SELECT_FINISH.
					if (m_SelectEndProc != null) {
						Field.Instance.m_FieldUI.StartCoroutine(WaitCoroutine(m_SelectEndProc, delegate {
							m_State = STATE.SELECT_FINISH;
						}));
						m_State = STATE.SELECT_END_PROC;
					} else {
						m_State = STATE.SELECT_FINISH;
					}
					break;

				case STATE.SELECT_END_PROC:
					break;

				case STATE.SELECT_FINISH:
					for (int i = 0; i < target_player.CharacterCard.Count; i++) {
						// The break right after Remove leaves the foreach before the changed list
						// is enumerated again.
						foreach (int uid in m_PressuredUID) {
							if (target_player.CharacterCard[i].UID == uid) {
								target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE);
								m_PressuredUID.Remove(uid);
								break;
							}
						}
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
					m_State = STATE.END;
					break;

				case STATE.END:
					// Each target character goes back to the Default layer, with MOVE set and DIM
					// cleared. Every call in this state returns true.
					for (int i = 0; i < target_player.CharacterCard.Count; i ++) {
                        target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE);
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
					result = true;
					break;
			}

			return result;
		}

		/// <summary>
		/// Searches the first m_SelectNum slots by UID and returns the slot, or -1 if none matches.
		/// </summary>
		private int IsExistCard(CardInfo info)
		{
			int result = -1;

			for (int i = 0; i < m_SelectNum; i ++) {
				if (m_SelectCard[i].Info.UID == info.UID) {
					result = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Hides the slot's frame and shifts later slots down, so cancelling slot 0 of [A,B,C,null]
		/// gives [B,C,null,null]. It then undims every unselected card not in the starting dim
		/// list, undoing what AddSelectCard dims at the maximum.
		/// </summary>
		private void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
		{
			SetSelectFrame(false, m_SelectCard[index]);
			m_SelectCard[index] = null;
			for (int i = index + 1; i < m_SelectCard.Length; i ++) {
				m_SelectCard[i - 1] = m_SelectCard[i];
			}
			m_SelectCard[m_SelectCard.Length - 1] = null;

			for (int i = 0; i < target_card_list.Count; i ++) {
				if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == true) {
					continue;
				}
				bool is_fast = false;
				for (int j = 0; j < m_DIMTrueCardUID.Count; j ++) {
					if (target_card_list[i].UID == m_DIMTrueCardUID[j]) {
						is_fast = true;
						break;
					}
				}
				if (is_fast == false) {
					target_card_list[i].SetState(CardInfo.STATE.DIM, false);
					target_card_list[i].IsUpdateParam = true;
				}
			}

			if (m_SelectNum > 0) {
				m_SelectNum --;
			}
		}
		
		/// <summary>
		/// Writes into the next free slot; the caller keeps m_SelectNum below the maximum. Reaching
		/// the maximum dims each card that is neither SELECT nor already DIM.
		/// </summary>
		private void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
		{
			m_SelectCard[m_SelectNum] = info.Card;
			SetSelectFrame(true, m_SelectCard[m_SelectNum]);
			m_SelectNum ++;

			if (m_SelectNum >= m_SelectMaxNum) {
				for (int i = 0; i < target_card_list.Count; i ++) {
					if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == true) {
						continue;
					}
					if (target_card_list[i].IsState(CardInfo.STATE.DIM) == true) {
						continue;
					}
					target_card_list[i].SetState(CardInfo.STATE.DIM, true);
					target_card_list[i].IsUpdateParam = true;
				}
			}
		}

		/// <summary>
		/// Starts the callback coroutine on FieldUI, waits for it to finish, then calls
		/// finish_proc.
		/// </summary>
		private IEnumerator WaitCoroutine(CallbackProc call_proc, System.Action finish_proc)
		{
			yield return Field.Instance.m_FieldUI.StartCoroutine(call_proc(this));

			finish_proc();
		}

		public void SetIsSelectableProc(IsSelectableProc proc)
		{
			m_IsSelectableProc = proc;
		}

		public void SetSelectEndProc(CallbackProc proc)
		{
			m_SelectEndProc = proc;
		}
	}
}
