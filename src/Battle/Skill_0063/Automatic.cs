/*
 * Gives each of the owner's character cards that matches TARGET_CARD_CHARAID and passes IsNonSkill
 * a power boost of UP_PARAM while this card is in the character area. Each tracked card has an
 * ExecutedList entry whose EXE_STATE is UP_PARAM (waiting to be boosted), RUN (boosted), END
 * (boost removed) or DELETE (about to be removed). IsExecute adds new matching cards as UP_PARAM
 * and returns true when some entry needs work. Start removes the boost from RUN entries that left
 * the field or reached the end phase, then deletes departed entries. Update boosts every UP_PARAM
 * entry and moves it to RUN, and IsPowerUpTarget reports whether a card is in RUN.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0063
{
	//場に出た時
	//場に出ている間、自分の「トランクス」のキャラカードはパワー＋５０００になる（キャラカード１枚ごとに
	//それぞれ独自にパワー＋５０００した状態になる）
	public class Automatic : SkillBase
	{
		private const string TARGET_CARD_CHARAID = "トランクス";
		private const int	UP_PARAM = 5000;

		// ステート
		enum STATE
		{
			NONE	= 0,
			UP_PARAM,
		}

		// ステート
		private STATE			m_State = STATE.NONE;
		/// <summary>
		/// A value of 0 means the first character-area check has not happened yet; Reset sets it
		/// back to 0.
		/// </summary>
		private int				m_PlaceTurn		= 0;

		// 自分プレイヤー
		private Player 	m_CurrentPlayer			= null;

		private CardInfo	m_TargetCard		= null;

		private StateInfo		m_StateInfo;
		
		public Automatic()
		{

		}

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		public override bool IsPlayEffect()
		{
			if(m_State == STATE.UP_PARAM)
			{
				return true;
			}

			return false;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0,0,0), 0f);
		}

		enum EXE_STATE
		{
			NONE = 0,		// 待機中
			UP_PARAM,		// ｐ＋５０００
			RUN,
			END,
			DELETE,
		}

		// スキルが実行できるかどうか
		public override bool IsExecute(
			StateInfo	state_info,
			Player		current_player,
			Player		target_player
		)
		{
			// Stored for Start, which reads its Phase to decide whether boosts end.
			m_StateInfo = state_info;

			// ドロップやフィールドに出た時点で解除される、戦闘スキルで終わったら解除される
			if(Info.Position == CardInfo.POSITION.CHARACTER )
			{
				// On the first check after arrival, matching cards already present are queued but
				// false is returned. Their UP_PARAM entries make a later call return true through
				// the loop at the end.
				if(m_PlaceTurn == 0)
				{
					m_PlaceTurn = state_info.Turn;

					// フィールドにいる時に追加
					for(int i=0; i<current_player.CharacterCard.Count;i++)
					{
						if(CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CARD_CHARAID,null)
							&& IsNonSkill(current_player.CharacterCard[i]))
						{
							bool isFind_ = false;

							// The UID lookup keeps each card in ExecutedList at most once, so a
							// card is not queued for a second boost while its entry remains.
							for(int k=0; k<ExecutedList.Count; k++)
							{
								if(current_player.CharacterCard[i].UID == ExecutedList[k].CardInfo.UID)
								{
									isFind_ = true;
									break;
								}
							}

							if(!isFind_)
							{
								ExecutedInfo addInfo = new ExecutedInfo();
								// Characters already on the field are stored as UP_PARAM, so they
								// are boosted on the next check.
								addInfo.State = (int)EXE_STATE.UP_PARAM;		// 次の処理で倒されるかもしれないしすでにあるかもしれないから一回確認
								addInfo.CardInfo = current_player.CharacterCard[i];
								ExecutedList.Add(addInfo);
							}

						}
					}

					return false;
				}else
				{
					bool isAdd_ = false;

					for(int i=0; i<current_player.CharacterCard.Count;i++)
					{
						if(CardTable.IsContainChar(current_player.CharacterCard[i].CharaID, TARGET_CARD_CHARAID,null) 
							&& IsNonSkill(current_player.CharacterCard[i]))
						{
							bool isFind_ = false;

							for(int k=0; k<ExecutedList.Count; k++)
							{
								if(current_player.CharacterCard[i].UID == ExecutedList[k].CardInfo.UID)
								{
									isFind_ = true;
									break;
								}
							}

							if(!isFind_)
							{
								// 発動しとけ
								ExecutedInfo addInfo = new ExecutedInfo();
								addInfo.State = (int)EXE_STATE.UP_PARAM;		// キャラクター等に載っているから確実にパワーを上げちゃっていい
								addInfo.CardInfo = current_player.CharacterCard[i];
								ExecutedList.Add(addInfo);

							}
						}
					}


					if(isAdd_)
					{
						return true;
					}
				}
			}


			// Returns true at the first entry that needs handling: any UP_PARAM entry, a RUN entry
			// in the end phase or outside the character and bullet positions, or an END entry
			// outside those positions.
			for(int i=0; i<ExecutedList.Count; i++)
			{
				switch(ExecutedList[i].State)
				{
					// 次に実行するかもしれない
					case (int)EXE_STATE.UP_PARAM:

						return true;
						
					// すでに実行中
					case (int)EXE_STATE.RUN:			
						
						if(state_info.Phase == StateInfo.PHASE.END)
						{
							// ターンが終了したら実行
							return true;
						}
						
						// フィールドから引いて戻されるかもしれないから解除チェック
						// フィールドから次元に落とされたら終了（終了した時はもう発動できない）
						if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
						{
							return true;
						}
						
						break;

					// 発動終了
					case (int)EXE_STATE.END:
						
						// 再度発動できるかもしれないのでチェックし直す
						if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
						{
							return true;
						}
						break;
				}				
			}

			return false;
		}

		//スキルを開始する
		public override bool Start(
			Player			current_player,
			Player			target_player,
			PlayLogInfo		log
		)
		{
			m_CurrentPlayer = current_player;

			for(int i=0; i<ExecutedList.Count; i++)
			{
				if(ExecutedList[i].State == (int)EXE_STATE.RUN)
				{
					bool isRelease_ = false;

					//フィールドから引いて戻されるかもしれないから解除チェック
					// フィールドから次元に落とされたら終了（終了した時はもう発動できない）
					if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
					{
						isRelease_ = true;
					}

					// For example, a RUN card still in the character area at the end phase loses
					// UP_PARAM and becomes END. A RUN card that has left both CHARACTER and BULLET
					// loses the boost and becomes DELETE.
					if(isRelease_ || m_StateInfo.Phase == StateInfo.PHASE.END)
					{
						// ターンが終了したら実行
						CommonFieldPowerDown(m_CurrentPlayer,UP_PARAM,ExecutedList[i].CardInfo.Card);

						// 解除後の状態へ
						ExecutedList[i].State = isRelease_ ? ((int)EXE_STATE.DELETE) : ((int)EXE_STATE.END); 
						
					}
					
				}else if(ExecutedList[i].State == (int)EXE_STATE.END)
				{
					bool isRelease_ = false;

					//フィールドから引いて戻されるかもしれないから解除チェック
					// フィールドから次元に落とされたら終了（終了した時はもう発動できない）
					if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
					{
						isRelease_ = true;
					}

					// An END entry is deleted only after its card leaves both positions. Until
					// then, its UID still blocks a new boost for that card.
					if(isRelease_)
					{
						// 削除する準備
						ExecutedList[i].State = (int)EXE_STATE.DELETE; 

					}
				}
				
			}

			// 一つでも行に入れる可能性があるやつがいたらいけ
			for(int i=0; i<ExecutedList.Count; i++)
			{
				if(ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
				{
					m_State = STATE.UP_PARAM;
				}
			}

			// Removal runs backwards, so deleting an entry does not shift the indices still to be
			// visited.
			for(int i=ExecutedList.Count - 1; i>=0; i--)
			{
				if(ExecutedList[i].State == (int)EXE_STATE.DELETE)
				{
					ExecutedList.Remove(ExecutedList[i]);
				}
			}

			// Returns true when m_State is UP_PARAM, which the loop above sets if any entry is
			// still waiting for its boost.
			return m_State == STATE.UP_PARAM;
		}

		public override bool Update(
			PhaseBase	phase,
			Player		current_player,
			Player		target_player
		)
		{
			bool isFinish = false;

			switch(m_State)
			{
				// パワーアップ
				case STATE.UP_PARAM :			
					{
						for(int i=0; i<ExecutedList.Count; i++)
						{
							// Each waiting entry is boosted once and marked RUN in the same pass.
							// The state then drops to NONE, so the next Update reports finished.
							if(ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
							{
								ExecutedList[i].State = (int)EXE_STATE.RUN; 
								CommonFieldPowerUp(m_CurrentPlayer,UP_PARAM,ExecutedList[i].CardInfo.Card);

							}
						}
					}
					m_State = STATE.NONE;
					break;


				case STATE.NONE:
					isFinish = true;
					break;
			}

			return isFinish;
		}

		public override bool IsPowerUpTarget(CardInfo info)
		{
			// Only RUN entries count as boosted; UP_PARAM and END entries are not reported.
			return (IsExecutedListTarget(info,(int)EXE_STATE.RUN));
		}

		// スキルをリセット
		public override void Reset()
		{
			// Only the place turn is cleared, so the next character-area check repeats the
			// first-check scan. ExecutedList and m_State keep their values.
			m_PlaceTurn			= 0;
		}

	}
}
