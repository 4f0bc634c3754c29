/*
 * Runs a per-frame state machine that lets a player pick up to a set number of the target player's
 * character cards and send them to the drop zone. StartFlow must run first; UpdateFlow is then
 * called each frame and returns true once END is reached. Touch selection ignores dimmed, FIELD
 * and BARRIER cards. In replace mode, a tap on a full selection swaps out the oldest pick, while
 * the non-interactive path builds the selection from m_SelectCharaIndex. DROP_DECIDE updates the
 * card lists at once and starts each card's move; DROP_MOVE then waits for every move and
 * barricade hit before restoring pressure and clearing dim marks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class TargetCharaToDrop : SkillFlowBase
	{
		private enum STATE
		{
			NONE,
			SELECT_DROP_IN,
			SELECT_DROP_WAITING,
			SELECT_DROP,
			DROP_DECIDE,
			DROP_MOVE,
			DETAIL,
			END
		}

		/// <summary>
		/// Stays NONE until StartFlow runs; NONE and DETAIL have no case in UpdateFlow, so calls in
		/// those states return false.
		/// </summary>
		private STATE m_State = STATE.NONE;
		private bool m_IsPlay;
		private bool m_IsBattleChange;
		/// <summary>
		/// When true, a full selection accepts new taps by dropping the oldest pick, and adding or
		/// cancelling never changes DIM marks.
		/// </summary>
		private bool m_IsSelectReplace;
		private int m_SelectMaxNum = 0;
		private int m_SelectNum = 0;
		/// <summary>
		/// Number of picks that took a barricade hit instead of dropping; DROP_MOVE waits until
		/// m_BarricadeCnt, raised by their callbacks, reaches it.
		/// </summary>
		private int m_BarricadeNum;
		private int m_BarricadeCnt;
		private bool m_EnableSkip = false;
		/// <summary>
		/// UIDs of cards already dimmed before this flow, so a cancel never undims them.
		/// </summary>
		private List<int> m_DIMTrueCardUID = new List<int>();
		/// <summary>
		/// Four fixed slots kept packed from index 0, so m_SelectMaxNum must not exceed 4.
		/// </summary>
		public Card[] m_SelectCard = new Card[4];
		public int[] m_SelectCharaIndex = new int[4];
		/// <summary>
		/// Cards whose PRESSURE state is removed for the flow's duration and restored in DROP_MOVE
		/// or RestorePressure.
		/// </summary>
		private List<int> m_PressuredUID = new List<int>();

		public TargetCharaToDrop() : base() { }

		/// <summary>
		/// Leaves m_SelectCharaIndex untouched, so indices set beforehand remain for the
		/// non-interactive path.
		/// </summary>
		public void StartFlow(bool is_play, int select_max_num, bool enable_skip, bool is_battle_change = false, bool is_select_replace = false)
		{
			this.m_IsPlay = is_play;
			this.m_IsBattleChange = is_battle_change;
			this.m_EnableSkip = enable_skip;
			this.m_IsSelectReplace = is_select_replace;

			this.m_SelectMaxNum = select_max_num;
			this.m_SelectNum = 0;
			for (int i = 0; i < 4; i++)
			{
				this.m_SelectCard[i] = null;
			}
			this.m_BarricadeNum = 0;
			this.m_BarricadeCnt = 0;

			this.m_State = STATE.SELECT_DROP_IN;
		}

		public bool UpdateFlow(CardInfo current_info, Player current_player, Player target_player)
		{
			bool rt = false;

			switch (this.m_State)
			{
				case STATE.SELECT_DROP_IN:
					if (this.m_IsPlay)
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmWindowPos(Defines.CONFRIM_WIN_DOWN_Y);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						// Overrides the DECIDE just set, so without skip the button stays INVALID
						// until the selection is full.
						if (!m_EnableSkip)
						{
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
						}
					}

					// Records existing DIM marks before any selection dims more cards.
					this.m_DIMTrueCardUID.Clear();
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
					}

					this.m_State = this.m_IsPlay ? STATE.SELECT_DROP : STATE.SELECT_DROP_WAITING;
					break;

				case STATE.SELECT_DROP_WAITING:
					// Counts non-negative entries among the first m_SelectMaxNum slots and reads
					// only the first m_SelectNum of them, so valid indices must be at the front.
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
							if (this.m_SelectCard[i] == null)
							{
								Debug.LogError("NotFound TargetCharaToDrop Character SelectCard");
							}
							this.m_State = STATE.DROP_DECIDE;
						}
					}
					else
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						// With nothing to drop, the stripped pressure marks are put back before
						// ending.
						this.RestorePressure(target_player.CharacterCard);
						this.m_State = STATE.END;
					}
					break;

				case STATE.SELECT_DROP:
					// Starts the clock only while stopped, so per-frame calls do not restart it.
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
									// Dimmed cards and cards in the FIELD or BARRIER state cannot
									// be picked, and taps on them are ignored.
									if ((touch_card.Info.UID == target_player.CharacterCard[i].UID) &&
										(!target_player.CharacterCard[i].IsState(CardInfo.STATE.DIM)) &&
										(!target_player.CharacterCard[i].IsState(CardInfo.STATE.FIELD)) &&
										(!target_player.CharacterCard[i].IsState(CardInfo.STATE.BARRIER)))
									{
										// Normal mode toggles a pick, and taps on a full selection
										// do nothing.
										if (!m_IsSelectReplace)
										{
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
										}
										else
										{
											// Replace mode: with a maximum of 2 and picks [A, B],
											// tapping C cancels slot 0 and adds C, giving [B, C].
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
												else
												{
													this.SelectCardCancel(0, touch_card.Info, target_player.CharacterCard);
													this.AddSelectCard(touch_card.Info, target_player.CharacterCard);
												}
											}
										}

										break;
									}
								}

								// Without skip, DECIDE is offered only when the selection is full.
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
						if (this.m_State == STATE.SELECT_DROP)
						{
							SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

							if (this.m_SelectNum > 0)
							{
								// Relies on the slots being packed, so the first m_SelectNum slots
								// hold the picks and the rest get -1.
								for (int i = 0; i < this.m_SelectMaxNum; i++)
								{
									if (i < this.m_SelectNum)
									{
										this.m_SelectCharaIndex[i] = m_SelectCard[i].Info.PosIndex;
									}
									else
									{
										this.m_SelectCharaIndex[i] = -1;
									}
								}
								this.m_State = STATE.DROP_DECIDE;
							}
							else
							{
								Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
								// Restores pressure and clears the whole index array, so the
								// skipped choice reads as no selection.
								this.RestorePressure(target_player.CharacterCard);

								for (int i = 0; i < this.m_SelectCharaIndex.Length; i++)
								{
									this.m_SelectCharaIndex[i] = -1;
								}

								this.m_State = STATE.END;
							}
						}
					}
					break;

				case STATE.DROP_DECIDE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					// Orders picks by board position with empty slots last, so the loops below see
					// the picks in position order.
					Array.Sort(m_SelectCard, (Card a, Card b) =>
					{
						if (a == null)
						{
							return 1;
						}
						else
							if (b == null)
						{
							return -1;
						}

						return a.Info.PosIndex.CompareTo(b.Info.PosIndex);
					});
					current_info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROPING);
					float acc_delay = 0;
					for (int i = 0; i < m_SelectNum; i++)
					{
						this.SetSelectFrame(false, m_SelectCard[i]);

						// Cards in the KO_DISABLED state stay on the board and take one barricade
						// hit instead of dropping.
						if (m_SelectCard[i].Info.IsState(CardInfo.STATE.KO_DISABLED) == false)
						{
							if ((current_player.TargetCard != null) && (current_player.TargetCard.UID == m_SelectCard[i].Info.UID))
							{
								current_player.TargetCard = null;
							}

							// ターゲットされていたら、ターゲットを外す
							if ((target_player.AttackCard != null) && (target_player.AttackCard.UID == m_SelectCard[i].Info.UID))
							{
								target_player.AttackCard = null;
							}

							EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, m_SelectCard[i].gameObject.transform.position, m_SelectCard[i].GetCardEffectRot(), 1f, LayerMask.NameToLayer("BattleTop"), acc_delay);
							DSM.PlayDelayed("SE", "22_skill_attack", 0.3f + acc_delay);
							// Setting MOVE here is what DROP_MOVE polls, so each card counts as
							// finished only once this flag is cleared.
							m_SelectCard[i].Info.Position = CardInfo.POSITION.DROP;
							m_SelectCard[i].Info.SetState(CardInfo.STATE.CONTROL, false);
							m_SelectCard[i].Info.SetState(CardInfo.STATE.MOVE, true);
							m_SelectCard[i].Info.SetState(CardInfo.STATE.REST, false);
							m_SelectCard[i].Info.AddActionLog(current_info, CardInfo.ACT_TYPE.DROP);
							// Starts are staggered by acc_delay: three cards get delays of 0.3,
							// 0.9 and 1.5 seconds.
							m_SelectCard[i].SetDelay(0.3f + acc_delay);

							// When the card has an upgrade base card, that card is handed to
							// ToMoveCardBreak as well.
							if (m_SelectCard[i].Info.UpgradeBaseCard != null)
							{
								target_player.ToMoveCardBreak(m_SelectCard[i].Info.UpgradeBaseCard);
							}
						}
						else
						{
							m_SelectCard[i].Info.BarricadeDamage(1, acc_delay, acc_delay + Defines.BARRICADE_BREAK_TIME, delegate ()
							{
								m_BarricadeCnt++;
							});

							m_BarricadeNum += 1;
						}

						acc_delay += 0.6f;
					}

					// The list update happens once for all picks, before any card finishes moving.
					target_player.AppendList(target_player.DropCard, target_player.CharacterCard, CardInfo.POSITION.DROP);
					target_player.TrimList(target_player.CharacterCard, CardInfo.POSITION.CHARACTER);

					this.m_State = STATE.DROP_MOVE;
					break;
				case STATE.DROP_MOVE:
					// The flag becomes true while any picked card still has MOVE.
					bool flag = false;
					for (int i = 0; i < m_SelectNum; i++)
					{
						if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) == true)
						{
							flag = true;
							break;
						}
					}

					// Finishes only when no pick is still moving and every barricade callback has
					// reported.
					if ((flag == false) && (m_BarricadeCnt >= m_BarricadeNum))
					{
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
						// loses DIM, including earlier marks, and gets back any stripped PRESSURE.
						for (int i = 0; i < target_player.CharacterCard.Count; i++)
						{
							if (!m_IsBattleChange)
							{
								target_player.CharacterCard[i].SetState(CardInfo.STATE.MOVE, true);
							}
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
							foreach(var pUID in m_PressuredUID)
							{
								if(target_player.CharacterCard[i].UID == pUID)
								{
									target_player.CharacterCard[i].SetState(CardInfo.STATE.PRESSURE, true);
									m_PressuredUID.Remove(pUID);
									break;
								}
							}
							target_player.CharacterCard[i].IsUpdateParam = true;
						}
						// The hero card's PlayerType selects which side's drop count display is
						// refreshed.
						Field.Instance.DropParamUpdate(target_player.DropCard.Count, target_player.HeroCard.PlayerType);

						this.m_State = STATE.END;
					}
					break;

				// All cleanup happens before END is reached, so this state only reports completion
				// and keeps returning true on further calls.
				case STATE.END:
					rt = true;
					break;
			}

			return rt;
		}
		/// <summary>
		/// After the non-interactive path this is the number of non-negative indices counted there.
		/// </summary>
		public int GetSelectNum()
		{
			return m_SelectNum;
		}
		/// <summary>
		/// Reapplies PRESSURE to listed cards still in card_list, then empties the list, so UIDs
		/// whose cards have left are discarded.
		/// </summary>
		private void RestorePressure(List<CardInfo> card_list)
		{
			for (int i = 0; i < card_list.Count; i++)
			{
				if (m_PressuredUID.Contains(card_list[i].UID))
				{
					card_list[i].SetState(CardInfo.STATE.PRESSURE, true);
					card_list[i].IsUpdateParam = true;
				}
			}
			m_PressuredUID.Clear();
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
		/// Removes the pick in the given slot and shifts later slots left to keep them packed.
		/// </summary>
		private void SelectCardCancel(int index, CardInfo info, List<CardInfo> target_card_list)
		{
			this.SetSelectFrame(false, this.m_SelectCard[index]);

			this.m_SelectCard[index] = null;
			for (int i = index + 1; i < this.m_SelectCard.Length; i++)
			{
				this.m_SelectCard[i - 1] = this.m_SelectCard[i];
			}
			this.m_SelectCard[this.m_SelectCard.Length - 1] = null;

			// Replace mode never dims cards, so there is nothing to undim.
			if (!m_IsSelectReplace)
			{
				for (int i = 0; i < target_card_list.Count; i++)
				{
					// Unselected cards that were not dim before the flow are undimmed, reopening
					// them after a full selection.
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

			this.SetSelectFrame(true, m_SelectCard[m_SelectNum]);
			this.m_SelectNum++;

			if (!m_IsSelectReplace)
			{
				// In normal mode a full selection dims every other undimmed card, so further taps
				// are ignored until a pick is cancelled.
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
			}
		}
	}
}
