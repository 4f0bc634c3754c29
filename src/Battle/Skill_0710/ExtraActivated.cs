/*
 * Implements an extra skill, used from hand or the extra zone in the owner's main phase, that
 * lowers the cost of matching hand cards until the turn ends. Start moves to COST_DOWN. Update
 * then adds COST_DOWN_PARAM to m_CostDownParam, reduces matching hand cards, records them in
 * ExecutedList, sets the player's IsBroryControll flag and moves to EXEC. While the skill is
 * active, IsExecute reduces newly arrived matching cards and restores cards that left the hand. At
 * turn end it calls Stop, which undoes every reduction and clears the flag. Reset keeps an active
 * skill in RE_PLACE, so it can be activated again and stack.
 */
using UnityEngine;

namespace Battle.Skill_0710
{
	//エキストラ
	//このターン中、ハンドゾーンのブロリーカードのコストは-2になる。
	public class ExtraActivated : SkillBase
	{
		/// <summary>
		/// Per-entry state in ExecutedList; EXEC marks a card whose cost is currently reduced.
		/// </summary>
		private enum EXEC_STATE
		{
			NONE,
			EXEC,
		}

		/// <summary>
		/// RE_PLACE is an active skill whose Update has finished; IsRunning treats it like NONE,
		/// and Start accepts it for another activation.
		/// </summary>
		private enum STATE
		{
			NONE,
			RE_PLACE,

			COST_DOWN,		//コスト処理

			EXEC,
		}

		private const int COST_DOWN_PARAM = 2;

		private STATE					m_State				= STATE.NONE;
		
		/// <summary>
		/// The total reduction applied to each recorded card; it grows by 2 per activation and
		/// returns to 0 in CostReset.
		/// </summary>
		private int						m_CostDownParam;

		/// <summary>
		/// Set in Start and read by Stop to clear IsBroryControll.
		/// </summary>
		private Player					m_CurrentPlayer;

		private readonly string TARGET_CHARA_ID			= "ブロリー";

		
		public static SkillBase Create()
		{
			return (new ExtraActivated());
		}

		//スキルのタイプを返す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}

		//エフェクトの再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject,this.Card.GetCardEffectRot());
		}

		//エフェクトを再生するか
		public override bool IsPlayEffect()
		{
			return false;
		}


		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Only COST_DOWN and EXEC count as running.
			if( m_State != STATE.NONE && m_State != STATE.RE_PLACE )
			{
				return true;
			}
			return false;
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{

			//実行中の場合はハンドゾーンに配置されたブロリーのコストを下げる
			if( m_State != STATE.NONE )
			{
				// Runs on every poll while the state is not NONE, RE_PLACE included, so cards
				// drawn later in the turn also get the reduction.
				for( int i = 0; i < current_player.HandCard.Count; ++i )
				{
					//ブロリーカードではない
					if( false == CardTable.IsContainChar(current_player.HandCard[i].CharaID, this.TARGET_CHARA_ID) )
					{
						continue;
					}

					//実行リストと比較して登録されているなら次へ
					bool is_executed = false;
					// Matching by UID keeps a card that is already reduced from being reduced
					// again.
					for( int j = 0; j < this.ExecutedList.Count; ++j )
					{
						if (current_player.HandCard[i].UID == this.ExecutedList[j].CardInfo.UID)
						{
							is_executed = true;
							break;
						}
					}
					//実行していない場合はコストを下げて実行リストに登録
					if( false == is_executed )
					{
						// A new card gets the whole accumulated amount. For example, after two
						// activations m_CostDownParam is 4, so a cost 6 card entering the hand
						// becomes 2.
						current_player.HandCard[i].Cost -= m_CostDownParam;
						current_player.HandCard[i].IsUpdateParam = true;

						ExecutedInfo work = new ExecutedInfo();
						work.CardInfo = current_player.HandCard[i];
						work.State = (int)EXEC_STATE.EXEC;
						this.ExecutedList.Add(work);
					}
				}

				//ハンドゾーンのブロリーカードがハンド以外に配置されたらコスト処理解除
				for( int i = this.ExecutedList.Count - 1; i >= 0; --i )
				{
					// Iterates backward because RemoveAt shifts the entries after i.
					ExecutedInfo exec_info = this.ExecutedList[i];

					//手札から移動したカードを検知
					if ((int)EXEC_STATE.EXEC == exec_info.State && (CardInfo.POSITION.HAND != exec_info.CardInfo.Position))
					{
						// Restores a card that left the hand and forgets it; if it comes back, it
						// is treated as new and reduced again.
						exec_info.CardInfo.Cost += m_CostDownParam;
						exec_info.CardInfo.IsUpdateParam = true;
						this.ExecutedList.RemoveAt(i);
					}
				}

				//フェイズ/ターンが進行したら中断
				if (IsEndTurn(state_info))
				{
					// Stop undoes every reduction, so nothing carries into the next turn.
					this.Stop();
					return false;
				}


			}
			//待機中
			if (STATE.NONE == m_State || STATE.RE_PLACE == m_State)
			{
				//カウント中でない場合はスキルが使えない
				if (false == IsEnableSkill(current_player, target_player))
				{
					// NONE and RE_PLACE share these checks, which is what lets an active skill be
					// activated again.
					return SetReady(false);
				}

				//こちらの手番以外は何もしない
				if (false == IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}

				//メインフェイズ以外の場合は特性を使えない
				if (StateInfo.PHASE.MAIN != state_info.Phase)
				{
					return SetReady(false);
				}

				//手札に入っていること
				if ( CardInfo.POSITION.HAND != Info.Position && CardInfo.POSITION.EXTRA != Info.Position)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}

			return SetReady(false);
		}
		
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			if( m_State == STATE.NONE || m_State == STATE.RE_PLACE )
			{
				m_State = STATE.COST_DOWN;
				SetReady(false);

				return true;
			}
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			switch (m_State)
			{
			case STATE.COST_DOWN:
				// The total grows first. Recorded cards then drop by only the new 2, and
				// unrecorded cards drop by the whole total. On a second activation, a recorded
				// card at cost 5 becomes 3 and a new card at cost 7 also becomes 3.
				this.m_CostDownParam += COST_DOWN_PARAM;

				//手札のブロリーカードのコストを下げて、実行リストに登録する
				for (int i = 0; i < current_player.HandCard.Count; ++i)
				{
					//ブロリーカードではない
					if (false == CardTable.IsContainChar(current_player.HandCard[i].CharaID, this.TARGET_CHARA_ID))
					{
						continue;
					}
					
					//実行リストと比較して登録されているなら追加分のみコストを下げる
					bool is_executed = false;
					for( int j = 0; j < this.ExecutedList.Count; ++j )
					{
						if (current_player.HandCard[i].UID == this.ExecutedList[j].CardInfo.UID)
						{
							is_executed = true;
							break;
						}
						
					}


					if (is_executed)
					{
						current_player.HandCard[i].Cost -= COST_DOWN_PARAM;
						current_player.HandCard[i].IsUpdateParam = true;
					}
					//実行していない場合はコストを下げて実行リストに登録
					else
					{
						current_player.HandCard[i].Cost -= m_CostDownParam;
						current_player.HandCard[i].IsUpdateParam = true;

						ExecutedInfo work = new ExecutedInfo();
						work.CardInfo = current_player.HandCard[i];
						work.State = (int)EXEC_STATE.EXEC;
						this.ExecutedList.Add(work);
					}

				}

				// While this flag is set, the Skill_0704 placement skill skips its selection.
				m_CurrentPlayer.IsBroryControll = true;
				m_State = STATE.EXEC;
				break;

			case STATE.EXEC:
				// EXEC finishes only once the field fade is inactive.
				if (!Field.Instance.m_FieldUI.IsFadeActive())
				{
					ret = true;
				}
				break;
			}


			return ret;
		}

		public override void Stop()
		{
			this.CostReset();
			m_CurrentPlayer.IsBroryControll = false;
			m_State = STATE.NONE;
		}
		//リセット(継承用)
		public override void Reset()
		{
			// Reset leaves reductions in place: an active skill moves to RE_PLACE, and only Stop
			// restores costs.
			m_State = (m_State != STATE.NONE) ? STATE.RE_PLACE : STATE.NONE;
		}

		/// <summary>
		/// Adds m_CostDownParam back to each EXEC entry, then clears the list and zeroes the total.
		/// The add-back has to happen before the total is zeroed; after two activations each card
		/// regains 4.
		/// </summary>
		private void CostReset()
		{
			//スキルによって変更されたコストを初期化
			for (int i = 0; i < ExecutedList.Count; ++i)
			{
				if ((int)EXEC_STATE.EXEC == ExecutedList[i].State)
				{
					ExecutedList[i].CardInfo.Cost += this.m_CostDownParam;
					ExecutedList[i].CardInfo.IsUpdateParam = true;
				}
				
			}
			//実行リストをクリア
			this.ExecutedList.Clear();
			m_CostDownParam = 0;
		}
	}
}
