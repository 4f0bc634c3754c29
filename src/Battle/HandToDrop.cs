/*
 * Runs a step-by-step flow that moves one card from the current player's hand to the drop list.
 * StartFlow resets it to FADE, and UpdateFlow is then called repeatedly, advancing at most one
 * state per call and returning true once END is reached. FADE dims hand cards that fail the
 * configured filter and switches off their PRESSURE state for the duration. A card is then chosen
 * by touch, by the preset m_SelectHandIndex, or by SetRandomCard, which jumps straight to the
 * decide step. DROP_DECIDE moves the card, and DROP_MOVE waits for the motion to finish before
 * undoing the temporary dimming, layering and pressure changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// 手札の指定カテゴリを捨て場に送る
	/// </summary>
	public class HandToDrop : SkillFlowBase {
		/// <summary>
		/// Picks which filter FADE applies; NONE matches no case there, so no card is dimmed and
		/// any hand card can be chosen.
		/// </summary>
		public enum TARGET
		{
			NONE = 0,	/// 無し
			COLOR,		///	色
			CHARA,		///	キャラクター
			CHARA_NONSKILL, ///	スキルでないキャラクター
			FEATURE		///	特徴
		};

		/// <summary>
		/// The usual order is FADE, then SELECT_DROP for a player or SELECT_DROP_WAITING otherwise,
		/// then DROP_DECIDE, DROP_MOVE and END; this class never enters NONE or DETAIL.
		/// </summary>
		enum STATE
		{
			NONE = 0,
			FADE,
			SELECT_DROP_WAITING,
			SELECT_DROP,
			DROP_DECIDE,
			DROP_MOVE,
			DETAIL,
			END
		};
		
		STATE	m_State;				//	ステート
		string  m_ChoiceColor;			//	選択した色
		List<string>  m_ChoiceCharaID = new List<string>();	//	選択したキャラクター
		List<string>  m_ChoiceFeatureID = new List<string>();	//	選択した特徴
		bool	m_IsPlay;				//	プレイヤーかどうか
		Card	m_SelectCard;			//	選択されているカード
		TARGET	m_TargetType;			//	指定タイプ
		/// <summary>
		/// UIDs whose PRESSURE was switched off in FADE; each one is removed from the list when
		/// DROP_MOVE turns its state back on.
		/// </summary>
		List<int>		m_PressuredUID = new List<int>();	// プレッシャーを持っているカードのUID
		/// <summary>
		/// Read by SELECT_DROP_WAITING, so it must hold a valid hand position before the flow
		/// reaches that state; it is written from the chosen card's PosIndex when the player
		/// confirms or SetRandomCard runs.
		/// </summary>
		public int		m_SelectHandIndex;		///	選択した手札位置
		
		public TARGET TargetType
		{
			set { m_TargetType = value; }
		}

		public string Color {
			set
			{
				m_ChoiceColor = value;
			}
		}
		
		/// <summary>
		/// Replaces the filter with a single ID. If CharaIDList assigned a list earlier, that same
		/// list object is cleared and refilled, because the field holds the reference.
		/// </summary>
		public string CharaID {
			set
			{
				m_ChoiceCharaID.Clear();
				m_ChoiceCharaID.Add(value);
			}
		}
		/// <summary>
		/// Keeps the caller's list itself. A null list makes every card fail the CHARA filters in
		/// FADE.
		/// </summary>
		public List<string> CharaIDList {
			set { m_ChoiceCharaID = value; }
		}
		
		public string FeatureID {
			set 
			{
			    m_ChoiceFeatureID.Clear();
				m_ChoiceFeatureID.Add(value);
			}
		}
		
		/// <summary>
		/// Keeps the caller's list itself. A null list makes every card fail the FEATURE filter in
		/// FADE.
		/// </summary>
		public List<string> FeatureIDList {
			set { m_ChoiceFeatureID = value; }
		}
		
		/// <summary>
		/// フローを開始する。
		/// </summary>
		public void StartFlow(bool is_play) {
			m_IsPlay = is_play;
			m_SelectCard = null;
			m_State = STATE.FADE;
		}
		
		/// <summary>
		/// 行動する。完了したらtrue。
		/// </summary>
		public bool UpdateFlow(CardInfo current_info,Player current_player)
		{
			bool	ret = false;

			switch(m_State)
			{
			case STATE.FADE:
				{	// 手札を非選択カードを半透明にする
					// Every hand card gets its pressure suspended and is raised to the BattleTop
					// layer, dimmed or not; the filter only decides dimming.
					for(int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
					{
						switch(m_TargetType)
						{
						case TARGET.COLOR :	// 色で判定
							// A null colour turns this filter off and leaves every card
							// selectable.
							if(m_ChoiceColor!=null && current_player.HandCard[target_cnt].Color != m_ChoiceColor)
							{
								current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
								current_player.HandCard[target_cnt].IsUpdateParam = true;
							}
							break;
						case TARGET.CHARA :// キャラクターIDで判定
						// A card stays lit if any listed ID matches it and, for CHARA_NONSKILL,
						// IsNonSkill also holds. For example, with IDs {"a","b"}, a skill card
						// matching "b" is dimmed under CHARA_NONSKILL but not under CHARA.
						case TARGET.CHARA_NONSKILL :
						{
							bool isFind = false;
							if (m_ChoiceCharaID != null)
							{
								foreach (string chara_id in m_ChoiceCharaID)
								{
									if (CardTable.IsContainChar(current_player.HandCard[target_cnt].CharaID, chara_id))
									{
										// スキルでないチェック
										if (m_TargetType != TARGET.CHARA_NONSKILL || IsNonSkill(current_player.HandCard[target_cnt]))
											isFind = true;
									}
								}
							}
							
							if (!isFind)
							{
								current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
								current_player.HandCard[target_cnt].IsUpdateParam = true;
							}
							break;
						}
						case TARGET.FEATURE :// 特徴で判定
						    bool isContains = false;
							if (m_ChoiceFeatureID != null)
							{
								foreach (string featureId in m_ChoiceFeatureID)
								{
									if (CardTable.IsContainFeature(current_player.HandCard[target_cnt].FeatureID,featureId))
									{
										isContains = true;
										break;
									}
								}
							}							
							if (!isContains)
							{
								current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
								current_player.HandCard[target_cnt].IsUpdateParam = true;
							}							
							break;
						}

						// プレッシャーを持っているカードならステートを一時Offにする
						if(current_player.HandCard[target_cnt].IsState(CardInfo.STATE.PRESSURE))
						{
							// The UID is recorded before the state is cleared so that DROP_MOVE
							// can tell which cards to restore.
							m_PressuredUID.Add(current_player.HandCard[target_cnt].UID);
							current_player.HandCard[target_cnt].SetState(CardInfo.STATE.PRESSURE,false);
							current_player.HandCard[target_cnt].IsUpdateParam = true;
						}

						// TOP固定に
						current_player.HandCard[target_cnt].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
					}
					
					if(m_IsPlay)
					{
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
						// INVALID is set after DECIDE, so the next button stays in its invalid
						// form until a card is selected.
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE,false);
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID,false);
					}
					
					Field.Instance.m_HandScrollList.End();
					
					// With no player input, the choice comes entirely from m_SelectHandIndex.
					m_State = (m_IsPlay ? STATE.SELECT_DROP : STATE.SELECT_DROP_WAITING);
				}
				break;
				
			case STATE.SELECT_DROP_WAITING:	// 自動選択
            {
				int select_index = m_SelectHandIndex;
				// An index outside HandCard throws. A null Card is only logged here, while the
				// state still advances.
				m_SelectCard = current_player.HandCard[select_index].Card;
				if(m_SelectCard == null){ Debug.LogError("NotFound Hand SelectCard"); }
				m_State = STATE.DROP_DECIDE;
			}	
				break;

				
			case STATE.SELECT_DROP:// プレイヤー自身の手札選択
				// チェスクロックの時間指定と動作権
				if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType); }
				// タッチトリガーを調べる
				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo(0);
				// Only the first touch is read, and only its release acts as a tap.
				TouchScreen.TouchState		touch_trigger = touch_info.state;
				switch(touch_trigger)
				{
				case TouchScreen.TouchState.Ended:	// 指を放したところ
					{
						// カードをタッチしたかどうか
						Card select_card = GetTouchCard(touch_info.pos);
						if(select_card!=null)
						{
							// 手札の中を調べます
							for(int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
							{
								// Only an undimmed hand card with the same UID can be picked.
								// Tapping the selected card again clears the selection, and
								// tapping another card moves the frame to it.
								if(select_card.Info.UID == current_player.HandCard[target_cnt].UID
								&& !current_player.HandCard[target_cnt].IsState(CardInfo.STATE.DIM))
								{
								if(m_SelectCard == null || m_SelectCard.Info.UID != select_card.Info.UID)
								{
									// 古いカードがあったら枠を消す（選択中の時のみ）
									if(m_SelectCard!=null)
									{
										SetSelectFrame(false,m_SelectCard);
									}
									
									// 新しいカードに枠を設定
									m_SelectCard = select_card;
									SetSelectFrame(true,m_SelectCard);
								}
								else	// 再選択
								{
									SetSelectFrame(false,m_SelectCard);
									m_SelectCard = null;
								}
								break;
								}
							}
							
							if(m_SelectCard!=null)
							{
								// 「決定」に変更
								if(m_IsPlay)
								{
									Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE,false);
								}
							}
							else
							{
								// Also reached when the tap hit no eligible card and nothing was
								// selected before.
								Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID,false);
							}
						}
					}
					break;
				}

				// 選択完了？
				if(Field.Instance.m_IsNextClick && m_SelectCard!=null && m_State == STATE.SELECT_DROP)
				{	// 手札のドロップカードが決まったら、手札をドロップに捨てる
					// チェスクロック時間停止
					ChessClock.Instance.StopTime();
					
					// The confirm needs a selection and a next-button click in the same call.
					m_SelectHandIndex = m_SelectCard.Info.PosIndex;
					m_State = STATE.DROP_DECIDE;
				}
				break;
				
			case STATE.DROP_DECIDE:
				
				// 発動アクションログ
				current_info.AddActionLog(current_info,CardInfo.ACT_TYPE.DROPING);
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				
				// 選択枠を消す
				SetSelectFrame(false,m_SelectCard);
				
				// 手札からドロップリストへ移動
				m_SelectCard.Info.Position = CardInfo.POSITION.DROP;
				
				// The chosen card's Position is set to DROP before these list calls, which are
				// given DROP and HAND positions, so they see the card in its new place.
				current_player.AppendList(current_player.DropCard,current_player.HandCard,CardInfo.POSITION.DROP);
				current_player.TrimList(current_player.HandCard,CardInfo.POSITION.HAND);

				// カードの操作ロック
				m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL,false);
				m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
				m_SelectCard.Info.AddActionLog(current_info,CardInfo.ACT_TYPE.DROP);
				// The remaining hand cards are also locked and flagged MOVE, presumably so they
				// can shift into the freed slot; DROP_MOVE waits only on the chosen card's flag.
				for (int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
				{
					current_player.HandCard[target_cnt].SetState(CardInfo.STATE.CONTROL,false);
					current_player.HandCard[target_cnt].SetState(CardInfo.STATE.MOVE,true);
				}
				
				m_State = STATE.DROP_MOVE;
				break;
				
			case STATE.DROP_MOVE:	// カードの移動を待つ
				// Returns false on each call until something else clears MOVE on the chosen card.
				if(m_SelectCard.Info.IsState(CardInfo.STATE.MOVE))
				{
					break;
				}
				
				// 選択カードにプレッシャー状態を戻す
				if (m_SelectCard != null)
				{
					// Gives back the PRESSURE state the dropped card lost in FADE.
					foreach (int uid in m_PressuredUID)
					{
						if (m_SelectCard.Info.UID == uid)
						{
							m_SelectCard.Info.SetState(CardInfo.STATE.PRESSURE,true);
							m_SelectCard.Info.IsUpdateParam = true;				
							m_PressuredUID.Remove(uid);
							break;
						}
					}
				}
				
				// 選択カードのレイヤーをDefaultに変更
				m_SelectCard.SetLayer(LayerMask.NameToLayer("Default"));
				
				// 手札のカード一時整理処理を解除
				for(int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
				{
					// Undoes FADE for every card still in hand: restores the layer, removes the
					// dim and restores pressure for UIDs still listed.
					current_player.HandCard[target_cnt].Card.SetLayer(LayerMask.NameToLayer("Default"));
					current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,false);
					// プレッシャー状態のカードならプレッシャーをOnにする
					foreach (int uid in m_PressuredUID)
					{
						if (current_player.HandCard[target_cnt].UID == uid)
						{
							current_player.HandCard[target_cnt].SetState(CardInfo.STATE.PRESSURE,true);
							m_PressuredUID.Remove(uid);
							break;
						}
					}
					current_player.HandCard[target_cnt].IsUpdateParam = true;
				}
				
				// ドロップの枚数を更新（表示上）
				Field.Instance.DropParamUpdate(current_player.DropCard.Count,current_player.HeroCard.PlayerType);
				
				m_State = STATE.END;
				break;

			case STATE.END:
				ret = true;
				break;
			}

			return ret;
		}
		
		/// <summary>
		/// 指定ランダムでカードを指定し、スキルを発動させます。
		/// </summary>
		public void SetRandomCard(Card random_select_card)
		{
			// チェスクロック時間停止
			ChessClock.Instance.StopTime();
			
			// 現在設定されているカードの選択エフェクトを解除
			if(m_SelectCard!=null)
			{
				SetSelectFrame(false,m_SelectCard);
			}
			
			// ランダムで指定されたカードを設定
			m_SelectCard = random_select_card;
			// random_select_card is dereferenced here, ahead of the null check below.
			m_SelectHandIndex = random_select_card.Info.PosIndex;
			if(m_SelectCard!=null)
			{
				SetSelectFrame(true,m_SelectCard);
			}
			
			// Skips the selection states entirely; the next UpdateFlow call performs the drop.
			m_State = STATE.DROP_DECIDE;
		}
	}
}
