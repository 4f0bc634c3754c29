/*
 * Runs a per-frame state machine that lets a player pick up to a set number of the target player's
 * character cards and break them. Broken cards go to the energy zone by default, or to another
 * zone such as the drop. StartFlow resets the selection and must run first; UpdateFlow is then
 * called repeatedly until it returns true. In the touch path taps toggle picks, optionally within
 * a total cost, and deciding writes the chosen board positions into m_SelectCharaIndex; the other
 * path reads those indices instead. The break step staggers each card's effect and counts finished
 * cards in m_BreakCnt, and the end step clears dim marks and reapplies the pressure marks it
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class TargetCharaToBreak : SkillFlowBase
	{
		private enum STATE
		{
			NONE,
			SELECT_BREAK_IN,
			SELECT_BREAK_WAITING,
			SELECT_BREAK,
			BREAK_DECIDE,
			BREAK_MOVE,
			DETAIL,
			END
		}

		/// <summary>
		/// Stays NONE until StartFlow runs; NONE and DETAIL have no case in UpdateFlow, so calls in
		/// those states do nothing and return false.
		/// </summary>
		private STATE m_State = STATE.NONE;
		/// <summary>
		/// True routes selection through touch input in SELECT_BREAK; false skips the UI and takes
		/// the choice from m_SelectCharaIndex in SELECT_BREAK_WAITING.
		/// </summary>
		private bool m_IsPlay;
		private int m_SelectMaxNum;
		/// <summary>
		/// Incremented once per selected card when its move or barricade callback finishes;
		/// BREAK_MOVE compares it with m_SelectNum.
		/// </summary>
		private int m_BreakCnt;
		private bool m_IsBattleChange;
		/// <summary>
		/// -1 means no cost limit; otherwise the summed Cost of the picks, kept in m_SelectCost,
		/// may not exceed it.
		/// </summary>
		private int m_TotalCost;
		private int m_SelectCost;
		private bool m_EnableSkip = false;
		private CardInfo.POSITION m_DestPosition;
		/// <summary>
		/// UIDs of cards that were already dimmed before this flow, so cancelling a pick never
		/// undims them.
		/// </summary>
		private List<int> m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Four fixed slots kept packed from index 0, so m_SelectMaxNum must not exceed 4.
		/// </summary>
		public Card[] m_SelectCard = new Card[4];
		/// <summary>
		/// Board PosIndex for each slot, -1 when empty; written when the player decides and read by
		/// the non-interactive path.
		/// </summary>
		public int[] m_SelectCharaIndex = new int[4];
		/// <summary>
		/// Cards whose PRESSURE state is removed at the start; each UID is removed from the list
		/// once its card gets the state back.
		/// </summary>
		private List<int> m_PressuredUID = new List<int>();

		private int m_SelectNum;
		public TargetCharaToBreak() : base() { }
		/// <summary>
		/// Resets counters and slots but leaves m_SelectCharaIndex untouched, so values set
		/// beforehand survive for the non-interactive path.
		/// </summary>
		public void StartFlow(
				bool is_play, 
			int select_max_num, 
			bool enable_skip, 
			bool is_battle_change, 
			int select_total_cost = -1, 
			CardInfo.POSITION dest_position = CardInfo.POSITION.ENERGY
			)
		{
			this.m_IsPlay = is_play;
			this.m_IsBattleChange = is_battle_change;
			this.m_EnableSkip = enable_skip;

			this.m_SelectMaxNum = select_max_num;
			this.m_SelectNum = 0;
			this.m_BreakCnt = 0;
			this.m_TotalCost = select_total_cost;
			this.m_SelectCost = 0;
			this.m_DestPosition = dest_position;
			for (int i = 0; i < 4; i++)
			{
				this.m_SelectCard[i] = null;
			}

			this.m_State = STATE.SELECT_BREAK_IN;
		}

		/// <summary>
		/// Returns true only from END. END is reached by an empty decision, by an empty pre-set
		/// selection, or after every selected card has finished breaking.
		/// </summary>
		public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
		{
			bool rt = false;

			switch (this.m_State)
			{
				case STATE.SELECT_BREAK_IN:
					if (this.m_IsPlay)
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);

						string txt = StringTable.Instance.GetText("Battle_Confirm_Select_Break");
						if (this.m_TotalCost != -1)
						{
							txt += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level", this.m_SelectCost, this.m_TotalCost);
						}
						Field.Instance.m_FieldUI.SetConfirmText(txt);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						// This overrides the DECIDE set just above, so without skip the button
						// stays INVALID until SELECT_BREAK sees a full selection.
						if (!m_EnableSkip)
						{
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						}
					}

					this.m_DIMTrueCardUID.Clear();
					// The DIM check comes before the cost dimming for each card, so the snapshot
					// holds only marks that existed before this flow.
					for (int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						if (target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM))
						{
							this.m_DIMTrueCardUID.Add(target_player.CharacterCard[i].UID);
						}
						if (target_player.CharacterCard[i].IsState(CardInfo.STATE.PRESSURE))
						{
							this.m_PressuredUID.Add(target_player.CharacterCard[i].UID);
							target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, false);
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
						// A card costing more than the whole budget can never be picked; with a
						// total of 3, a cost-4 card is dimmed here.
						if ((this.m_TotalCost != -1) && (this.m_TotalCost < target_player.CharacterCard[i].Cost))
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
					}

					this.m_State = this.m_IsPlay ? STATE.SELECT_BREAK : STATE.SELECT_BREAK_WAITING;
					break;

				case STATE.SELECT_BREAK_WAITING:
					// Counts non-negative entries among the first m_SelectMaxNum slots and then
					// uses the first m_SelectNum entries, so valid indices must sit at the front:
					// [3, 1, -1, -1] with a max of 2 selects the cards at positions 3 and 1.
					for (int i = 0; i < m_SelectMaxNum; i++)
					{
						if (m_SelectCharaIndex[i] >= 0)
						{
							m_SelectNum++;
						}
					}

					if (m_SelectNum > 0)
					{
						for (int i = 0; i < m_SelectNum; i++)
						{
							int index = m_SelectCharaIndex[i];
							// PosIndex values are used directly as indices into CharacterCard.
							this.m_SelectCard[i] = target_player.CharacterCard[index].Card;
							if (m_SelectCard[i] == null)
							{
								Debug.LogError("NotFound TargetCharaToEnergy Character SelectCard");
							}
						}

						this.m_State = STATE.BREAK_DECIDE;
					}
					else
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						this.m_State = STATE.END;
					}
					break;

				case STATE.SELECT_BREAK:
					// Starts the clock only while it is stopped, so calling this every frame does
					// not restart it.
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(current_info.PlayerType);
					}

					TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
					switch (touch_info.state)
					{
						case TouchScreen.TouchState.Ended:
							Card touch_card = this.GetTouchCard(touch_info.pos);
							if (touch_card != null)
							{
								for (int i = 0; i < target_player.CharacterCard.Count; i++)
								{
									// Only undimmed cards in the target's character list react; a
									// tap on a dimmed card is ignored entirely.
									if ((touch_card.Info.UID == target_player.CharacterCard[i].UID) &&
										(!target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)))
									{
										// Tapping a picked card removes it; a new card is added
										// only while there is room, so taps on a full selection do
										// nothing.
										int exist = this.IsExistCard(touch_card.Info);
										if (exist >= 0)
										{
											this.SelectCardCancel(exist, touch_card.Info, target_player.CharacterCard);
										}
										else
										{
											if (this.m_SelectNum < this.m_SelectMaxNum)
											{
												this.AddSelectCard(touch_card.Info, target_player.CharacterCard);
											}
										}
										break;
									}
								}

								// Refreshes the remaining-cost text after every tap so it matches
								// m_SelectCost.
								if (m_TotalCost != -1)
								{
									string txt = StringTable.Instance.GetText("Battle_Confirm_Select_Break");
									txt += StringTable.Instance.GetFormat("Battle_Confirm_Remain_Level", this.m_SelectCost, this.m_TotalCost);
									Field.Instance.m_FieldUI.SetConfirmText(txt);
								}

								if (!m_EnableSkip)
								{
									if (this.m_SelectNum >= this.m_SelectMaxNum)
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
									}
									else
									{
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
									}
								}
							}
							break;
					}

					if (Field.Instance.m_IsNextClick)
					{
						if (this.m_State == STATE.SELECT_BREAK)
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if (this.m_SelectNum > 0)
							{
								// Covers every slot up to the maximum, writing -1 for empty ones
								// so readers of the array see only real picks.
								for (int i = 0; i < this.m_SelectMaxNum; i++)
								{
									if (this.m_SelectCard[i] != null)
									{
										this.m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
									}
									else
									{
										this.m_SelectCharaIndex[i] = -1;
									}
								}
								this.m_State = STATE.BREAK_DECIDE;
							}
							else
							{
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

								// Clears the indices so the skipped choice reads as no selection.
								for (int i = 0; i < m_SelectMaxNum; i++)
								{
									this.m_SelectCharaIndex[i] = -1;
								}

								this.m_State = STATE.END;
							}
						}
					}
					break;

				case STATE.BREAK_DECIDE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);

					current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAKING);
					// Orders picks by board position with empty slots last: picks at positions 3
					// and 1 become [pos 1, pos 3, null, null].
					Array.Sort(m_SelectCard, (Card a, Card b) =>
					{
						if (a == null)
						{
							return 1;
						}
						else if (b == null)
						{
							return -1;
						}

						return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
					});

					// Grows by 0.6 per card, so three cards start at 0, 0.6 and 1.2; for ENERGY
					// their moves start at 1.5, 2.1 and 2.7 seconds and their shrinks 0.3 later.
					float acc_delay = 0;
					for (int i = 0; i < m_SelectNum; i++)
					{
						Card card = m_SelectCard[i];
						this.SetSelectFrame(false, card);

						// Barricaded cards stay on the board and take one barricade hit instead;
						// they still add to m_BreakCnt through the callback.
						if (card.Info.IsBarricadeEffected() == false)
						{
							// Drops the current player's target reference when it points at the
							// card being broken.
							if ((current_player.TargetCard != null) && (current_player.TargetCard.UID == m_SelectCard[i].Info.UID))
							{
								current_player.TargetCard = null;
							}

							// ターゲットされていたら、ターゲットを外す
							if ((target_player.AttackCard != null) && (target_player.AttackCard.UID == m_SelectCard[i].Info.UID))
							{
								target_player.AttackCard = null;
							}

							EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, card.gameObject.transform.position, card.GetCardEffectRot(), 1f, LayerMask.NameToLayer("BattleTop"), acc_delay);
							DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + acc_delay);
							// For ENERGY the lists change only when the shrink finishes, so the
							// card stays in CharacterCard while it animates.
							if (this.m_DestPosition == CardInfo.POSITION.ENERGY)
							{
								card.Info.Position = this.m_DestPosition;
								card.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAK);

								Vector3 pos = Field.Instance.m_FieldUI.GetEnergyPos(card.Info.PlayerType);
								LeanTween.move(card.gameObject, new Vector3(pos.x, pos.y, 0), 0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(1.5f + acc_delay);

								LeanTween.scale(card.gameObject, new Vector3(0f, 0f, 0f), 0.2f).setDelay(1.8f + acc_delay).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
								{
									target_player.AppendList(target_player.EnergyCard, card.Info);
									target_player.TrimList(target_player.CharacterCard, CardInfo.POSITION.CHARACTER);
									card.Info.SetState(CardInfo.STATE.CONTROL, false);
									card.Info.SetState(CardInfo.STATE.HIDE, true);
									card.Info.SetState(CardInfo.STATE.REST, false);
									card.SetLayer(LayerMask.NameToLayer("Default"));

									Field.Instance.m_FieldUI.SetEnergyNumber(target_player.EnergyCard, card.Info.PlayerType);
									// One of the per-card increments that BREAK_MOVE waits on.
									this.m_BreakCnt++;
								});
							}
							else
							{
								// バトル外で手札・ドロップに戻る場合、とりあえずアニメなし
								card.Info.Position = this.m_DestPosition;
								card.Info.SetState(CardInfo.STATE.CONTROL, false);
								card.Info.SetState(CardInfo.STATE.REST, false);
								// WaitCardMove polls this MOVE flag and runs the list update only
								// after it has been cleared.
								card.Info.SetState(CardInfo.STATE.MOVE, true);
								card.SetDelay(1.5f + acc_delay);
								card.Info.AddActionLog(current_info, CardInfo.ACT_TYPE.BREAK);

								// The coroutine runs on the card's own component and calls the
								// finish action once the move is over.
								card.StartCoroutine(this.WaitCardMove(card.Info, () =>
								{
									target_player.AppendList(target_player.GetCardList(this.m_DestPosition), card.Info);
									target_player.TrimList(target_player.CharacterCard, CardInfo.POSITION.CHARACTER);
									card.SetLayer(LayerMask.NameToLayer("Default"));
									// Only the drop destination refreshes the drop count display.
									if (this.m_DestPosition == CardInfo.POSITION.DROP)
									{
										Field.Instance.DropParamUpdate(target_player.DropCard.Count, card.Info.PlayerType);
									}

									this.m_BreakCnt++;
								}));
							}
						}
						else
						{
							card.Info.BarricadeDamage(1, acc_delay, acc_delay + Defines.BARRICADE_BREAK_TIME, delegate ()
							{
								this.m_BreakCnt++;
							});
						}

						// Applies to barricaded cards too, so the delays stay evenly spaced across
						// all picks.
						acc_delay += 0.6f;
					}
					this.m_State = STATE.BREAK_MOVE;
					break;
				// If any card's callback never fires, the flow stays in this state.
				case STATE.BREAK_MOVE:
					if (this.m_BreakCnt >= this.m_SelectNum)
					{
						this.m_State = STATE.END;
					}
					break;

				case STATE.END:
					// Reapplies PRESSURE to the broken cards that had it and removes their UIDs so
					// the next loop does not match them again.
					for (int i = 0; i < m_SelectNum; i++)
					{
						if (m_SelectCard[i] != null)
						{
							// The break right after Remove is required, since changing a list
							// during foreach invalidates its enumerator.
							foreach (var pUID in m_PressuredUID)
							{
								if (m_SelectCard[i].Info.UID == pUID)
								{
									m_SelectCard[i].Info.SetState(CardInfo.STATE.PRESSURE, true);
									m_SelectCard[i].Info.IsUpdateParam = true;
									m_PressuredUID.Remove(pUID);
									break;
								}
							}
						}
					}

					// Every remaining character card gets MOVE unless this is a battle change,
					// loses DIM, including marks set before the flow, and gets back any stripped
					// PRESSURE.
					for (int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						if (!m_IsBattleChange)
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
						}
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						foreach (var pUID in m_PressuredUID)
						{
							if (target_player.CharacterCard[i].UID == pUID)
							{
								target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
								m_PressuredUID.Remove(pUID);
								break;
							}
						}
						target_player.CharacterCard[i].IsUpdateParam = true;
					}
					// END makes no state change, so further calls keep redoing this step and
					// returning true.
					rt = true;
					break;
			}

			return rt;
		}

		/// <summary>
		/// Linear search over the filled slots; returns the slot index, or -1 when the card is not
		/// picked.
		/// </summary>
		private int IsExistCard(CardInfo info)
		{
			int ret = -1;

			for (int i = 0; i < this.m_SelectNum; i++)
			{
				if (this.m_SelectCard[i].Info.UID == info.UID)
				{
					ret = i;
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Removes the pick in the given slot, shifts later slots left to keep them packed, and
		/// undims cards that became affordable again.
		/// </summary>
		private void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
		{
			this.m_SelectCost -= info.Cost;
			this.SetSelectFrame(false, this.m_SelectCard[index]);

			this.m_SelectCard[index] = null;
			for (int i = index + 1; i < this.m_SelectCard.Length; i++)
			{
				this.m_SelectCard[i - 1] = this.m_SelectCard[i];
			}
			this.m_SelectCard[this.m_SelectCard.Length - 1] = null;

			// Undims a card only if it is not selected, was not dim before the flow, and fits the
			// remaining budget: with a total of 5 and 2 still picked, a cost-3 card is undimmed
			// and a cost-4 card stays dim.
			for (int i = 0; i < target_card_list.Count; i++)
			{
				if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == true)
				{
					continue;
				}

				bool is_dim_in_card = false;
				for (int j = 0; j < m_DIMTrueCardUID.Count; j++)
				{
					if (target_card_list[i].UID == m_DIMTrueCardUID[j])
					{
						is_dim_in_card = true;
						break;
					}
				}

				if (is_dim_in_card == false)
				{
					if ((this.m_TotalCost == -1) || (this.m_TotalCost - this.m_SelectCost >= target_card_list[i].Cost))
					{
						target_card_list[i].SetState(CardInfo.STATE.DIM, false);
						target_card_list[i].IsUpdateParam = true;
					}
				}
			}

			// Guarded so the count cannot go below zero.
			if (this.m_SelectNum > 0)
			{
				this.m_SelectNum--;
			}
		}

		/// <summary>
		/// The caller must ensure m_SelectNum is below m_SelectMaxNum, since the card is written at
		/// slot m_SelectNum.
		/// </summary>
		private void AddSelectCard(CardInfo info, List<CardInfo> target_card_list)
		{
			m_SelectCard[m_SelectNum] = info.Card;
			this.m_SelectCost += info.Cost;

			this.SetSelectFrame(true, m_SelectCard[m_SelectNum]);
			this.m_SelectNum++;

			// Once the selection is full, every other card is dimmed so it cannot be tapped.
			if (this.m_SelectNum >= this.m_SelectMaxNum)
			{
				for (int i = 0; i < target_card_list.Count; i++)
				{
					if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == true)
					{
						continue;
					}

					if (target_card_list[i].IsState(CardInfo.STATE.DIM) == true)
					{
						continue;
					}

					target_card_list[i].SetState(CardInfo.STATE.DIM, true);
					target_card_list[i].IsUpdateParam = true;
				}
			}

			// Dims any unselected card that no longer fits the remaining budget: with a total of 6
			// and 4 picked, a cost-3 card is dimmed and a cost-2 card is not.
			for (int i = 0; i < target_card_list.Count; i++)
			{
				if (target_card_list[i].IsState(CardInfo.STATE.SELECT) == true)
				{
					continue;
				}

				bool is_cost_over = false;
				if ((this.m_TotalCost != -1) && (this.m_TotalCost - this.m_SelectCost < target_card_list[i].Cost))
				{
					is_cost_over = true;
				}

				if (is_cost_over == true)
				{
					target_card_list[i].SetState(CardInfo.STATE.DIM, true);
					target_card_list[i].IsUpdateParam = true;
				}
			}
		}

		/// <summary>
		/// Checks the MOVE flag once per frame and runs finish_proc once it is cleared; a null
		/// action is skipped.
		/// </summary>
		private IEnumerator WaitCardMove(CardInfo info, Action finish_proc)
		{
			while (info.IsState(CardInfo.STATE.MOVE) == true)
			{
				yield return null;
			}

			if (finish_proc != null)
			{
				finish_proc();
			}
		}
	}

}
