/*
 * Runs an activated main-phase skill as a state machine advanced by Update. First this card is
 * sent to the drop zone through m_ThisDrop. Then one energy card is moved to the drop zone: the
 * player who played the skill picks it in the list UI, and the other side reads it from
 * PlayLogInfo.Param. If the hero card's Color is "3", up to one deck card matching TARGET_SYS_ID
 * is put into battle, with m_BattleToDrop removing excess battle cards first when battle would
 * overfill. Both sides share the SKILL_PARAM_0281 slots; after a placement step the deck is
 * shuffled, and Update returns true when the chosen cards stop moving.
 */
using System.Collections.Generic;

namespace Battle.Skill_0281
{
	/// <summary>
	/// <自>【ACTIVATED】 (メイン)：
	/// このカードをドロップ置き場に置き、あなたのエナジー置き場のカード１枚を、ドロップ置き場に置く。
	/// 青の場合、あなたは、あなたのデッキのカード「『アトミックメタルバクテリア』」を１枚まで選び、バトルに出す。その後デッキをシャッフルする。
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// Exact number of energy cards that must be chosen; IsExecute also requires at least this
		/// many in the energy zone.
		/// </summary>
		private const int ENERGY_NUM = 1;
		/// <summary>
		/// ID the deck selection list filters on.
		/// </summary>
		private const string TARGET_SYS_ID = "282";	// 「『アトミックメタルバクテリア』」
		private STATE m_State = STATE.NONE;
		private const int SELECT_NUM = 1;
		private int m_SelectNum = 0;
		/// <summary>
		/// Filled by the selection callback or from the log; SELECT_NUM sizes it and the per-card
		/// log slots.
		/// </summary>
		private Card[] m_SelectCard = new Card[SELECT_NUM];
		/// <summary>
		/// Per-card flag so the landing effect and sound play only once; Start clears it.
		/// </summary>
		private bool[] m_MoveEnd = new bool[SELECT_NUM];
		/// <summary>
		/// Counts overflow drops done so far; it indexes m_DropIndex and the SELECT_DROP_INDEX
		/// slots.
		/// </summary>
		private int m_DropCnt = 0;
		private int m_DropNum = 0;
		/// <summary>
		/// Drop indexes read from the log on the receiving side; CONNECT_DECK_MOVE caps how many
		/// are copied at this array's length.
		/// </summary>
		private int[] m_DropIndex = new int[SELECT_NUM];
		/// <summary>
		/// Flow that moves this card itself from battle to the drop zone.
		/// </summary>
		private BattleToDrop m_ThisDrop = new BattleToDrop();
		/// <summary>
		/// Flow that removes an existing battle card when the placement would exceed
		/// CHARA_PLACE_MAX.
		/// </summary>
		private BattleToDrop m_BattleToDrop = new BattleToDrop();
		/// <summary>
		/// With SELECT_NUM 1 each per-card range is a single slot, so energy index 3, deck index 5
		/// and drop index 7 do not overlap the count slots 4 and 6.
		/// </summary>
		public enum SKILL_PARAM_0281
		{
			SELECT_ENERGY_INDEX = 3,// 選択されたカード(エナジー)
			SELECT_DECK_NUM = 4,	// 選択枚数
			SELECT_DECK_INDEX = 5,	// 選択したデッキのカードのIndex　(選択枚数分)
			SELECT_DROP_NUM = 6,	// 移動するBattleのカード枚数
			SELECT_DROP_INDEX = 7,	// 移動するBattleのカードのIndex　(移動カード枚数分)
		}
		#region 状態
		private enum STATE
		{
			NONE = 0,
			OWN_DROP_IN,		// ドロップ開始
			OWN_DROP,			// ドロップ
			CONNECT_ENERGY_WAITING,// ネット対戦待機
			CONNECT_ENERGY_MOVE,// 相手のカードを移動

			ENERGY_IN,			// ドロップ開始
			ENERGY_SELECT,		// ドロップ選択
			ENERGY_SELECT_OUT,	// ドロップ選択終了

			CONNECT_DECK_MOVE,	// ネット対戦時移動

			DECK_SELECT_IN,		// 選択開始
			DECK_SELECT,		// 選定
			DECK_SELECT_OUT,	// 選定終了

			BATTLE_DROP_CHECK,	// Battle上限チェック
			BATTLE_DROP,		// Battle上限を超えていた時にドロップにカードを移動

			DECK_MOVE,			// カード移動

			EXEC,				// 実行
		}
		#endregion
		#region static関数
		public static SkillBase Create()
		{
			return new Activated();
		}
		#endregion

		#region 種類
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
		#endregion
		#region 効果音再生

		/// <summary>
		/// 効果音再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		#endregion
		#region 実行中

		/// <summary>
		/// 待つ必要があるスキルか？
		/// </summary>
		/// <returns></returns>
		public override bool IsPlayEffect() { return false; }

		/// <summary>
		/// 実行中
		/// </summary>
		/// <returns></returns>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Any state other than NONE counts as running, including EXEC while waiting for
			// movement.
			if (m_State == STATE.NONE)
			{
				return false;
			}
			return true;
		}
		#endregion
		#region スキル開始チェック

	/// <summary>
	/// スキルが実行できるか
	/// </summary>
	/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
	{
		// A new run needs the main phase, this player's turn, this card in the CHARACTER zone and
		// at least ENERGY_NUM energy cards; the result is also stored through SetReady.
		if (m_State == STATE.NONE)
		{
			if (state_info.Phase != StateInfo.PHASE.MAIN) return SetReady(false);

			if (!IsCurrentTurn(state_info, current_player)) return SetReady(false);
			if (Info.Position != CardInfo.POSITION.CHARACTER) return SetReady(false);
			if (current_player.EnergyCard.Count < ENERGY_NUM) return SetReady(false);

			return SetReady(true);
		}
		else
		{
			// While running, readiness is cleared only when IsEndTurn fails; otherwise the call
			// reports true.
			if (!IsEndTurn(state_info)) return SetReady(false);
		}
		return true;
	}
	#endregion
		#region スキル開始処理

	/// <summary>
	/// スキルの実行開始
	/// </summary>
	/// <returns></returns>
	public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
	{
		if (m_State == STATE.NONE)
		{
			// Landing flags are cleared so EXEC replays the effect for this run.
			for (int cnt = 0; cnt < SELECT_NUM; cnt++)
			{
				m_MoveEnd[cnt] = false;
			}
			PlayLogInfo = log;

			SetReady(false);
			m_State = STATE.OWN_DROP_IN;
			return true;
		}
		// Starting while already running stops the machine instead.
		Stop();
		return false;
	}
	#endregion
		#region 状態更新

	/// <summary>
	/// 状態の更新
	/// </summary>
	/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
	{
		bool is_end = false;
		switch (m_State)
		{
			case STATE.OWN_DROP_IN:
				// The card's current index in the battle list tells the flow which card to move.
				m_ThisDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, true, false);
				m_State = STATE.OWN_DROP;
				break;

			case STATE.OWN_DROP:
				if (m_ThisDrop.UpdateFlow(Info, current_player))
				{
					// The player who played the skill picks the energy card; the other side
					// replays the pick from the log.
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						m_State = STATE.ENERGY_IN;
					}
					else
					{
						m_State = STATE.CONNECT_ENERGY_WAITING;
					}
				}
				break;

			case STATE.CONNECT_ENERGY_WAITING:
				// エナジー置き場からカードを選択
				for (int select_index = 0; select_index < SELECT_NUM; select_index++)
				{
					// The logged energy index is bounds-checked and skipped if invalid. A valid
					// card is re-tagged DROP, placed after the current drop cards and flagged
					// MOVE, while it still sits in the energy list until DECK_SELECT_IN moves it.
					int select_card_energy_index = PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_ENERGY_INDEX + select_index];
					if (select_card_energy_index < 0 || select_card_energy_index >= current_player.EnergyCard.Count)
					{
						continue;
					}
					Card select_card = current_player.EnergyCard[select_card_energy_index].Card;
					select_card.Info.Position = CardInfo.POSITION.DROP;
					select_card.Info.PosIndex = current_player.DropCard.Count + select_index;
					select_card.Info.SetState(CardInfo.STATE.CONTROL, false);
					select_card.Info.SetState(CardInfo.STATE.HIDE, false);
					select_card.Info.SetState(CardInfo.STATE.MOVE, true);
				}
				m_State = STATE.CONNECT_ENERGY_MOVE;
				break;

			case STATE.CONNECT_ENERGY_MOVE:
				{
					// 相手のカードを移動する場合の移動待ち
					bool is_moving = false;
					// Waits while any energy-list card already tagged DROP is still moving.
					for (int cnt = 0; cnt < current_player.EnergyCard.Count; cnt++)
					{
						if (current_player.EnergyCard[cnt].Position == CardInfo.POSITION.DROP
							&& current_player.EnergyCard[cnt].IsState(CardInfo.STATE.MOVE))
						{
							is_moving = true;
							break;
						}
					}
					// 完了
					if (!is_moving)
					{
						m_State = STATE.DECK_SELECT_IN;
					}
				}
				break;

			case STATE.ENERGY_IN:
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
				Field.Instance.m_SelectCardListFlow.TypeClear();
				// NUM_NEED with NeedNum ENERGY_NUM requires exactly one card, so this cost cannot
				// be skipped.
				Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
				Field.Instance.m_SelectCardListFlow.NeedNum = ENERGY_NUM;
				Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null);
				Field.Instance.m_HandScrollList.End();
				m_State = STATE.ENERGY_SELECT;
				break;

			case STATE.ENERGY_SELECT:
				// 選択
				if (Field.Instance.m_SelectCardListFlow.Update())
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// OutDrop's callback records the picked energy index and advances the machine;
					// ENERGY_SELECT_OUT has no case, so Update idles until then.
					Field.Instance.m_SelectCardListFlow.OutDrop(delegate()
					{
						// 選択カードの保存
						for (int select_index = 0; select_index < SELECT_NUM; select_index++)
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_ENERGY_INDEX + select_index] = Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(select_index);
						}
						m_State = STATE.DECK_SELECT_IN;
					});
					m_State = STATE.ENERGY_SELECT_OUT;
				}
				break;

			case STATE.DECK_SELECT_IN:
				// 選んだカードをエナジー置き場からドロップ置き場へ移動
				{
					// Both paths arrive here. Cards re-tagged DROP are appended to the drop list
					// and trimmed from the energy list, then both counters on the field UI are
					// refreshed.
					int add_cnt		= current_player.AppendList(current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP);
					int energy_cnt	= current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, Info.PlayerType);		// エナジー枚数反映
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, Info.PlayerType);					// ドロップ枚数反映

					// ここで色の確認
					if (current_player.HeroCard.Color == "3")
					{
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
							Field.Instance.m_SelectCardListFlow.TypeClear();
							// Zero or one deck card with TARGET_SYS_ID may be chosen.
							Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
							Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ID);
							Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
							Field.Instance.m_SelectCardListFlow.MinNum = 0;
							Field.Instance.m_SelectCardListFlow.AddTargetID(TARGET_SYS_ID);
							Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);
							Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK, null);
							m_State = STATE.DECK_SELECT;
						}
						else
						{
							m_State = STATE.CONNECT_DECK_MOVE;
						}
					}
					else
					{
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_NUM] = 0;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_INDEX] = -1;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_NUM] = 0;
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_INDEX] = -1;

							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.DECK_SELECT:
				if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				// 選択
				if (Field.Instance.m_SelectCardListFlow.Update())
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// The callback clears the deck and drop slots, then records the count and each
					// chosen card's PosIndex in the deck. If the placement would overfill battle,
					// the excess is logged: with battle already at CHARA_PLACE_MAX and one card
					// chosen, SELECT_DROP_NUM becomes 1.
					Field.Instance.m_SelectCardListFlow.Out(delegate()
					{
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_NUM] = 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_INDEX] = -1;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_NUM] = 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_INDEX] = -1;
						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_NUM] = m_SelectNum;

						// 選択カード記録
						for (int index = 0; index < m_SelectNum; index++)
						{
							m_SelectCard[index] = Field.Instance.m_SelectCardListFlow.GetSelectCard(index);
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_INDEX + index] = m_SelectCard[index].Info.PosIndex;
						}

						// Battle上限オーバー
						Player player = current_player;
						if (m_SelectNum + player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_NUM] = m_SelectNum + player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						}

						m_DropCnt = 0;
						m_State = STATE.BATTLE_DROP_CHECK;
					});
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;

			case STATE.CONNECT_DECK_MOVE: // 相手のスキル実行だった場合のこちら側での画面上の移動
				{
					// Logged values are clamped: a count outside 0..SELECT_NUM becomes 0, and an
					// index outside the current deck list cuts m_SelectNum to the cards found so
					// far.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_NUM];
					if (m_SelectNum < 0 || m_SelectNum > SELECT_NUM)
					{
						m_SelectNum = 0;
					}

					// デッキにあるカード
					List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

					// 選んだカード
					for (int index = 0; index < m_SelectNum; index++)
					{
						int card_index = PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DECK_INDEX + index];
						if (card_index < 0 || card_index >= deck_list.Count)
						{
							m_SelectNum = index;
							break;
						}
						m_SelectCard[index] = deck_list[card_index].Card;
					}

					// 移動するカードの場所
					int drop_num = PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_NUM];
					if (drop_num > m_DropIndex.Length)
					{
						drop_num = m_DropIndex.Length;
					}
					for (int index = 0; index < drop_num; index++)
					{
						m_DropIndex[index] = PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_INDEX + index];
					}

					m_DropCnt = 0;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

			case STATE.BATTLE_DROP_CHECK:
				{
					Player player = current_player;
					// Recomputed on every pass, so this check and BATTLE_DROP repeat until the
					// chosen cards fit beside those in battle, then the machine moves on to
					// DECK_MOVE.
					if (m_SelectNum + player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
					{
						m_DropNum = m_SelectNum + player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						
						// 選んだカードは自分のカードで移動は相手から
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
						}
						else
						{
							m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false, false);
						}

						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
				}
				break;

			case STATE.BATTLE_DROP:
				// バトルに入るキャラが多い場、ドロップに移動させる
				if (m_BattleToDrop.UpdateFlow(Info, current_player))
				{
					// ログ保存
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// The local side writes the index the flow actually dropped into this
						// pass's slot, which the other side later reads into m_DropIndex.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0281.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
					}

					m_DropCnt++;

					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

			case STATE.DECK_MOVE:
				// ログ保存
				Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
				// The log is sent only here, after BATTLE_DROP has filled the drop indexes, so the
				// other side receives a complete entry.
				if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
				{
					PlayLog.Instance.AddLog(PlayLogInfo);
				}

				for (int cnt = 0; cnt < m_SelectNum; cnt++)
				{
					// Positions are set before the card joins the list: with 3 cards in battle and
					// one chosen, PosIndex is 3 and PosNum 4. The cnt * 0.5 delay staggers several
					// cards and gives 0 for the first.
					m_SelectCard[cnt].Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
					m_SelectCard[cnt].Info.SetState(CardInfo.STATE.CONTROL, false);
					m_SelectCard[cnt].Info.SetState(CardInfo.STATE.MOVE, true);
					m_SelectCard[cnt].Info.Position = CardInfo.POSITION.CHARACTER;
					m_SelectCard[cnt].Info.PosIndex = current_player.CharacterCard.Count + cnt;
					m_SelectCard[cnt].Info.PosNum = current_player.CharacterCard.Count + m_SelectNum;
					float delay = cnt * 0.5f;
					m_SelectCard[cnt].SetDelay(delay);
					
					current_player.AppendList(current_player.CharacterCard, m_SelectCard[cnt].Info);
				}

				// Deck-out is checked only when a card actually left the deck.
				if (m_SelectNum > 0)
				{
					phase.CheckDeckOut(current_player, target_player);
				}

				// シャッフル
				current_player.Deck.Shuffle();
				{
					List<CardInfo> deck_list = current_player.Deck.GetCard(CardInfo.POSITION.DECK);
					for (int cardIndex = 0; cardIndex < deck_list.Count; cardIndex++)
					{
						deck_list[cardIndex].PosIndex = cardIndex;
						deck_list[cardIndex].PosNum = deck_list.Count;
						deck_list[cardIndex].SetState(CardInfo.STATE.MOVE, true);
						deck_list[cardIndex].SetState(CardInfo.STATE.CONTROL, false);
					}
				}
				Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);

				m_State = STATE.EXEC;
				break;

			case STATE.EXEC:
				{
					// 5. カード移動が完了まで待つ
					bool is_end_delay = false;
					// The skill stays here while any chosen card is moving. Once a card has
					// stopped, its battle aura and set sound play once, guarded by m_MoveEnd; with
					// nothing chosen the loop is empty and the skill ends on the first pass.
					for (int i = 0; i < m_SelectNum; i++)
					{
						if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
						{
							is_end_delay = true;
						}
						else if (!m_MoveEnd[i])
						{
							EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot());
							DSM.Play("SE", "18_cardset");
							m_MoveEnd[i] = true;
						}
					}

					// 6. スキルの完了
					if (!is_end_delay)
					{
						is_end = true;
					}
				}
				break;
		}
		return is_end;
	}
	#endregion
		#region 状態を止める
	/// <summary>
	/// 状態を止める
	/// </summary>
	public override void Stop()
	{
		m_State = STATE.NONE;
	}
	#endregion
		#region 強制リセット

		/// <summary>
		///  強制リセット時用メソッド
		/// </summary>
		public override void Reset()
		{
			// Only a running skill is stopped and marked not ready; an idle one is left as it is.
			if (m_State != STATE.NONE)
			{
				Stop();
				SetReady(false);
			}
		}
		#endregion
	}
}
