/*
 * Runs a step-by-step flow that removes one card from the current player's hand and makes it
 * vanish with an effect. StartFlow resets it to FADE, and UpdateFlow is then called repeatedly,
 * advancing at most one state per call and returning true once END is reached. FADE dims hand
 * cards that fail the configured filter and switches off their PRESSURE state. A card is then
 * chosen by touch, by the preset m_SelectHandIndex, or by SetRandomCard, which jumps to the decide
 * step. EXCEPTION_DECIDE sets the card's position to NONE and trims it from the hand without
 * adding it to another list. EXCEPTION_MOVE plays the effect, starts a fade-out and restores the
 * remaining hand.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Battle
{
	public class HandToException : SkillFlowBase {
		//========================================================================================

		#region ENUM
		public enum TARGET
		{
			/// <summary>
			/// Picks which filter FADE applies; NONE matches no case there, so no card is dimmed
			/// and any hand card can be chosen.
			/// </summary>
			NONE = 0,				/// 無し
			COLOR,					///	色
			CHARA,					///	キャラクター
			CHARA_NONSKILL,			///	スキルでないキャラクター
			FEATURE					///	特徴
		}

		enum STATE
		{
			/// <summary>
			/// The usual order is FADE, then SELECT_EXCEPTION for a player or
			/// SELECT_EXCEPTION_WAITING otherwise, then EXCEPTION_DECIDE, EXCEPTION_MOVE and END;
			/// this class never enters NONE or DETAIL.
			/// </summary>
			NONE = 0,
			FADE,
			SELECT_EXCEPTION_WAITING,
			SELECT_EXCEPTION,
			EXCEPTION_DECIDE,
			EXCEPTION_MOVE,
			DETAIL,
			END
		}
		#endregion

		#region ENUM_METHOD
		#endregion

		#region CONST
		#endregion


		//========================================================================================

		#region メンバ変数 : Private
		STATE					m_State;							///	ステート
		string  				m_ChoiceColor;						///	選択した色
		List<string>  			m_ChoiceCharaID = new List<string>();		///	選択したキャラクター
		List<string>  			m_ChoiceFeatureID = new List<string>();		///	選択した特徴
		bool					m_IsPlay;							///	プレイヤーかどうか
		Card					m_SelectCard;						///	選択されているカード
		TARGET					m_TargetType;						///	指定タイプ
		/// <summary>
		/// UIDs whose PRESSURE was switched off in FADE; EXCEPTION_MOVE restores only those still
		/// in hand and removes each restored UID from the list.
		/// </summary>
		List<int>				m_PressuredUID = new List<int>();	/// プレッシャーを持っているカードのUID
		#endregion

		#region プロパティ
		/// <summary>
		/// 例外除外ターゲットの設定
		/// </summary>
		public TARGET TargetType
		{
			set { m_TargetType = value; }
		}

		/// <summary>
		/// 選択した色
		/// </summary>
		public string Color {
			set { m_ChoiceColor = value; }
		}

		/// <summary>
		/// 選択したキャラクター
		/// </summary>
		public string CharaID {
			set
			{
				// If CharaIDList assigned a list earlier, this clears and refills that same list
				// object, because the field holds the reference.
				m_ChoiceCharaID.Clear();
				m_ChoiceCharaID.Add(value);
			}
		}

		/// <summary>
		/// 選択したキャラクター
		/// </summary>
		public List<string> CharaIDList {
			// Keeps the caller's list itself. A null list makes every card fail the CHARA filters.
			set { m_ChoiceCharaID = value; }
		}

		/// <summary>
		/// 選択した特徴
		/// </summary>
		public string FeatureID {
			set 
			{
			    m_ChoiceFeatureID.Clear();
				m_ChoiceFeatureID.Add(value);
			}
		}

		/// <summary>
		/// 選択した特徴
		/// </summary>
		public List<string> FeatureIDList {
			// Keeps the caller's list itself. A null list makes every card fail the FEATURE
			// filter.
			set { m_ChoiceFeatureID = value; }
		}

		// Viewerが参照する選択されたカードのindexのプロパティ
		public int	m_SelectHandIndex;
		#endregion

		//========================================================================================

		#region メンバーメソッド : Public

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
		public bool UpdateFlow(CardInfo current_info,Player current_player) {
			bool ret = false;

			switch (m_State) {
				case STATE.FADE: { // 手札を非選択カードを半透明にする
						// Every hand card gets its pressure suspended and is raised to the
						// BattleTop layer, dimmed or not; the filter only decides dimming.
						for (int target_cnt = 0; target_cnt < current_player.HandCard.Count; target_cnt++) {
							switch (m_TargetType) {
								case TARGET.COLOR :// 色で判定
									// A null colour turns this filter off and leaves every card
									// selectable.
									if (m_ChoiceColor != null && current_player.HandCard[target_cnt].Color != m_ChoiceColor) {
										current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
										current_player.HandCard[target_cnt].IsUpdateParam = true;
									}
									break;
									case TARGET.CHARA :// キャラクターIDで判定
									// A card stays lit if any listed ID matches it and, for
									// CHARA_NONSKILL, IsNonSkill also holds. For example, with IDs
									// {"a","b"}, a skill card matching "b" is dimmed under
									// CHARA_NONSKILL but not under CHARA.
									case TARGET.CHARA_NONSKILL : {
										bool isFind = false;
										if (m_ChoiceCharaID != null) {
											foreach (string chara_id in m_ChoiceCharaID) {
												if (CardTable.IsContainChar(current_player.HandCard[target_cnt].CharaID, chara_id)) {
													// スキルでないチェック
													if (m_TargetType != TARGET.CHARA_NONSKILL || IsNonSkill(current_player.HandCard[target_cnt]))
													isFind = true;
												}
											}
										}
										if (!isFind) {
											current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
											current_player.HandCard[target_cnt].IsUpdateParam = true;
										}
									}
									break;
								case TARGET.FEATURE :// 特徴で判定
									bool isContains = false;
									if (m_ChoiceFeatureID != null) {
										foreach (string featureId in m_ChoiceFeatureID) {
											// Stops at the first listed feature the card contains.
											if (CardTable.IsContainFeature(current_player.HandCard[target_cnt].FeatureID,featureId)) {
												isContains = true;
												break;
											}
										}
									}							
									if (!isContains) {
										current_player.HandCard[target_cnt].SetState(CardInfo.STATE.DIM,true);
										current_player.HandCard[target_cnt].IsUpdateParam = true;
									}							
									break;
							}
							
							// プレッシャーを持っているカードならステートを一時Offにする
							if(current_player.HandCard[target_cnt].IsState(CardInfo.STATE.PRESSURE)) {
								// The UID is recorded before the state is cleared so that
								// EXCEPTION_MOVE can tell which cards to restore.
								m_PressuredUID.Add(current_player.HandCard[target_cnt].UID);
								current_player.HandCard[target_cnt].SetState(CardInfo.STATE.PRESSURE,false);
								current_player.HandCard[target_cnt].IsUpdateParam = true;
							}
							
							// TOP固定に
							current_player.HandCard[target_cnt].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						}

						if(m_IsPlay) {
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Exception"));
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE,false);
							// INVALID is set after DECIDE, so the next button stays in its invalid
							// form until a card is selected.
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID,false);
						}

						Field.Instance.m_HandScrollList.End();

						m_State = (m_IsPlay ? STATE.SELECT_EXCEPTION : STATE.SELECT_EXCEPTION_WAITING);
					}
					break;
				case STATE.SELECT_EXCEPTION_WAITING: {	// 自動選択					

						int selectIndex = m_SelectHandIndex;
						// An index outside HandCard throws. A null Card is only logged here, while
						// the state still advances.
						m_SelectCard = current_player.HandCard[selectIndex].Card;
						if(m_SelectCard == null){ Debug.LogError("NotFound Hand SelectCard"); }
						m_State = STATE.EXCEPTION_DECIDE;
					}	
					break;
				case STATE.SELECT_EXCEPTION:	// プレイヤー自身の手札選択
					// チェスクロックの時間指定と動作権
					if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(current_player.HeroCard.PlayerType); }
					// タッチトリガーを調べる
					TouchScreen.TouchInfo touchInfo = TouchScreen.Instance.GetTouchInfo(0);
					// Only the first touch is read, and only its release acts as a tap.
					TouchScreen.TouchState touchTrigger = touchInfo.state;
					switch (touchTrigger) {
						case TouchScreen.TouchState.Ended: {	// 指を放したところ
								// カードをタッチしたかどうか
								Card selectCard = GetTouchCard(touchInfo.pos);
								if (selectCard != null) {
									// 手札の中を調べます
									for (int target_cnt = 0; target_cnt < current_player.HandCard.Count; target_cnt++) {							
										// Only an undimmed hand card with the same UID can be
										// picked. Tapping the selected card again clears the
										// selection, and tapping another card moves the frame to
										// it.
										if(selectCard.Info.UID == current_player.HandCard[target_cnt].UID
											&& !current_player.HandCard[target_cnt].IsState(CardInfo.STATE.DIM)) {

											if (m_SelectCard == null || m_SelectCard.Info.UID != selectCard.Info.UID) {
												// 古いカードがあったら枠を消す（選択中の時のみ）
												if (m_SelectCard != null) {
													SetSelectFrame(false,m_SelectCard);
												}

												// 新しいカードに枠を設定
												m_SelectCard = selectCard;
												SetSelectFrame(true,m_SelectCard);
											}
											// 再選択
											else {
												SetSelectFrame(false,m_SelectCard);
												m_SelectCard = null;
											}		
											break;
										}
									}
									
									if (m_SelectCard != null) {
										// 「決定」に変更
										if (m_IsPlay) {
											Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE,false);
										}
									} else {
										// Also reached when the tap hit no eligible card and
										// nothing was selected before.
										Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID,false);
									}
								}
							}
							break;
					}
					// 選択完了？
					if(Field.Instance.m_IsNextClick && m_SelectCard!=null && m_State == STATE.SELECT_EXCEPTION) { // 手札からの除外カードが決まったら、手札を除外に捨てる
						// チェスクロック時間停止
						ChessClock.Instance.StopTime();

						// The confirm needs a selection and a next-button click in the same call.
						m_SelectHandIndex = m_SelectCard.Info.PosIndex;
						m_State = STATE.EXCEPTION_DECIDE;
					}
					break;
				case STATE.EXCEPTION_DECIDE:
					// 発動アクションログ
					current_info.AddActionLog(current_info,CardInfo.ACT_TYPE.EXCEPTION);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// 選択枠を消す
					SetSelectFrame(false,m_SelectCard);

					// プレイヤーの手札から削除する
					m_SelectCard.Info.Position = CardInfo.POSITION.NONE;
					current_player.TrimList(current_player.HandCard,CardInfo.POSITION.HAND);
					
					// カードの操作ロック
					m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL,false);
					m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
					m_SelectCard.Info.AddActionLog(current_info,CardInfo.ACT_TYPE.EXCEPTION);
					// The remaining hand cards are also locked and flagged MOVE; EXCEPTION_MOVE
					// waits only on the chosen card's flag.
					for (int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
					{
						current_player.HandCard[target_cnt].SetState(CardInfo.STATE.CONTROL,false);
						current_player.HandCard[target_cnt].SetState(CardInfo.STATE.MOVE,true);
					}

					m_State = STATE.EXCEPTION_MOVE;
					break;
				case STATE.EXCEPTION_MOVE: // カードの移動を待つ
					// Returns false on each call until something else clears MOVE on the chosen
					// card.
					if(m_SelectCard.Info.IsState(CardInfo.STATE.MOVE)) { break; }

					// 手札が除外へ行く時に演出が入る
					EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_BREAK, m_SelectCard.gameObject.transform.position, m_SelectCard.GetCardEffectRot(), 1, LayerMask.NameToLayer("BattleTop"));
					// The sound starts 0.3 s after this call.
					DSM.PlayDelayed("SE","22_skill_attack",0.3f);

					// 演出が終わったらカードを消す
					LeanTween.value(m_SelectCard.gameObject, 1, 0, 0.2f)
						.setDelay(0.1f)
						.setOnUpdate(m_SelectCard.SetAlpha)
						.setOnComplete(() => {
							m_SelectCard.Info.SetState(CardInfo.STATE.HIDE, true);
							m_SelectCard.gameObject.transform.position += new Vector3(10000, 10000, 0);
						});

					// 選択カードのレイヤーをDefaultに変更
					m_SelectCard.SetLayer(LayerMask.NameToLayer("Default"));
					
					// 手札のカード一時整理処理を解除
					for (int target_cnt = 0 ; target_cnt < current_player.HandCard.Count ; target_cnt++)
					{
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
			
			// Skips the selection states entirely; the next UpdateFlow call performs the removal.
			m_State = STATE.EXCEPTION_DECIDE;
		}
		#endregion
	}
}
