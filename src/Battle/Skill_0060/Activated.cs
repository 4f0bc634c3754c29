/*
 * Runs a main-phase activated skill that destroys one life card, lets the player pick up to
 * SELECT_NUM deck cards matching the target chara IDs, moves those cards to hand, and shuffles the
 * deck. IsExecute reports ready only in the main phase, on the owner's turn, while the card sits
 * in the character area. Start stores the log and begins the life drop, and Update walks the STATE
 * sequence one step per call. The acting side picks in the shared select-card list UI and writes
 * the pick count and deck position indices into the PlayLogInfo params; the receiving side reads
 * them back in CONNECT_WAITING. Both sides then animate each chosen card to hand, reindex hand and
 * deck, and finish with a shuffle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0060
{
	// 起動型スキル
	// 自分のメインフェイズにキャラエリアにいるとき、発動することができる。
	// ライフを１枚破壊し、デッキから「孫悟天」か「トランクス」のカードを１枚まで選択して手札に加え、
	// デッキをシャッフルする。
	public class Activated : SkillBase
	{
		// 選択を行う枚数
		private const int	SELECT_NUM	= 1;

		/// <summary>
		/// Chara IDs the deck selection accepts; each is registered with a limit of SELECT_NUM.
		/// </summary>
		private string[]	TARGET_CHARA_ID	= {"孫悟天", "トランクス"};

		/// <summary>
		/// Holds the chosen cards in selection order. DECK_FOCUS and DECK_MOVE index it with
		/// m_MoveIndex, and EXEC scans its first m_SelectNum entries.
		/// </summary>
		private Card[]	m_SelectCard	= new Card[SELECT_NUM];

		// ステート
		enum STATE
		{
			NONE	= 0,
			LIFE_DROP,
			SELECT_IN,
			DECK_SELECT,
			DECK_SELECT_OUT,
			DECK_MOVE,
			DECK_FOCUS,
			DECK_FOCUS_WAIT,
			CONNECT_WAITING,
			EXEC,
		}

		/// <summary>
		/// Param slots for the pick count and the deck positions. SELECT_DECK_INDEX_1 + i addresses
		/// the i-th pick.
		/// </summary>
		public enum SKILL_PARAM_0060
		{
			SELECT_DECK_NUM            = 3,       //キャラの選択数
			SELECT_DECK_INDEX_1        = 4,       //キャラの選択結果ID
			SELECT_DECK_INDEX_2		= 5,		//キャラの選択結果ID
		};



		// ステート
		private STATE		m_State = STATE.NONE;
		private StateInfo	m_StateInfo;
		private int			m_SelectNum		= 0;
		private int			m_MoveIndex		= 0;
		/// <summary>
		/// True when Start has already logged a zero-pick result, which makes LIFE_DROP skip the
		/// deck selection.
		/// </summary>
		private bool		m_ZeroPickLogged	= false;

		private LifeToDrop	m_LifeToDrop	= new LifeToDrop();
		
		public Activated()
		{

		}

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}


		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		// スキル動作中か
		public override bool IsRunning(
			Player current_player,
			Player target_player
		)
		{
			// Any state other than NONE counts as running, including the states that wait on
			// animations.
			if( m_State != STATE.NONE )
			{
				return true;
			}

			return false;
		}


		// スキルが実行できるかどうか
		public override bool IsExecute(
			StateInfo	state_info,
			Player		current_player,
			Player		target_player
		)
		{
			//待機中
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN )
				{
					return( SetReady( false ) );
				}

				//自分のターン
				if( !IsCurrentTurn( state_info, current_player ) )
				{
					return( SetReady( false ) );
				}

				//キャラバトルにいるかどうか
				if(Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return (SetReady(false));
				}


				m_StateInfo	= state_info;

				return( SetReady( true ) );
			}else
			{
				// While the skill is running, the end of the turn stops it; any other call falls
				// through and reports not ready.
				if( IsEndTurn( state_info ) )
				{
					Stop();
					return( SetReady( false ) );
				}
			}

			//最新であることを保障する為にここから実行できないようにする
			return( SetReady( false ) );
		}

		//スキルを開始
		public override bool Start(
			Player			current_player,
			Player			target_player,
			PlayLogInfo		log
		)
		{
			if( m_State == STATE.NONE )
			{
				this.PlayLogInfo = log;

				// These are reset on every start, so a previous run's move position and logged
				// flag do not carry over.
				m_MoveIndex		= 0;
				m_ZeroPickLogged	= false;

				if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
				{
					// With exactly one life card left, the acting side logs a zero pick up front
					// (count 0, both indices -1). For example, LifeCard.Count 1 sets
					// m_ZeroPickLogged, and LIFE_DROP then goes to CONNECT_WAITING, which reads
					// count 0 and reaches EXEC without moving a card.
					if(current_player.LifeCard.Count == 1)
					{
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_NUM] 		= 0;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_INDEX_1] 	= -1;
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_INDEX_2] 	= -1;

						//ログ保存
						PlayLog.Instance.AddLog( this.PlayLogInfo );
						m_ZeroPickLogged	= true;
					}
				}

				// One life card is dropped before any selection, and that drop must finish in
				// Update before the skill moves on.
				m_LifeToDrop.StartFlow(1);
				m_State = STATE.LIFE_DROP;
				return true;
			}

			return false;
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
				case STATE.LIFE_DROP :

					if(m_LifeToDrop.UpdateFlow(
						phase,
						current_player,
						target_player
						) == true
					)
					{
						// Only the acting side without a pre-logged zero pick opens the selection
						// UI; every other case takes its picks from the log.
						m_State = ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) && !m_ZeroPickLogged ) ? STATE.SELECT_IN : STATE.CONNECT_WAITING;
					}
					break;

				case STATE.SELECT_IN:
					
					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true , null );

					// The list flow is shared through Field.Instance, so its types are cleared
					// before this skill sets its own.
					Field.Instance.m_SelectCardListFlow.TypeClear();
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
					Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);

					Field.Instance.m_SelectCardListFlow.MaxNum		= SELECT_NUM;
					// MinNum 0 allows confirming with no card chosen, which gives a count of 0 and
					// leads DECK_FOCUS straight to EXEC.
					Field.Instance.m_SelectCardListFlow.MinNum		= 0;
					for(int i=0;i<TARGET_CHARA_ID.Length;i++)
					{
						Field.Instance.m_SelectCardListFlow.AddTargetCharaID(TARGET_CHARA_ID[i],SELECT_NUM);
					}
					Field.Instance.m_HandScrollList.End();
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE, false);

					Field.Instance.m_SelectCardListFlow.In(phase, current_player, this.Info.PlayerType, CardInfo.POSITION.DECK);
					
					m_State = STATE.DECK_SELECT;

					break;

				//デッキを見る
				case STATE.DECK_SELECT:

					//チェスクロックが動いていない時は動かす
					if(ChessClock.Instance.IsStop() == true)
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					// Update returns true once the player confirms. The clock runs while the
					// player chooses and stops on confirm.
					bool result = Field.Instance.m_SelectCardListFlow.Update();

					if(result == true)
					{
						
						// とめる
						ChessClock.Instance.StopTime();

						Field.Instance.m_FieldUI.SetConfirmWindowActive( false , null );

						// 演算に必要なデータを入れて送る
						Field.Instance.m_SelectCardListFlow.Out(
							delegate
							{
								// Param slots are cleared to 0 and -1 before filling, so unused
								// slots read as no pick.
								this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_NUM] = 0;

								for(int i=0;i<SELECT_NUM;i++)
								{
									this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_INDEX_1 + i] = -1;
								}

								m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

								this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_NUM] = m_SelectNum;

								for(int i=0;i<m_SelectNum;i++)
								{
									m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);

									// デッキの並び替え
									Debug.Log("SetLogIndex:"+m_SelectCard[i].Info.PosIndex);
									// The deck position index is logged instead of the card
									// itself, so the receiving side can find the same card in its
									// own deck list.
									this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
								}

								//ログ保存
								PlayLog.Instance.AddLog( this.PlayLogInfo );

								m_State = STATE.DECK_FOCUS;
							}
						);
						// DECK_SELECT_OUT has no case in this switch, so Update idles until the
						// Out callback sets DECK_FOCUS.
						m_State = STATE.DECK_SELECT_OUT;
					}					
					break;

				case STATE.CONNECT_WAITING:
					// Rebuilds m_SelectCard from the logged positions. For example, count 1 with
					// SELECT_DECK_INDEX_1 4 takes the fifth card of the current deck list.
					m_SelectNum = this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_NUM];
					List<CardInfo> deckCards = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

					for(int i=0; i<m_SelectNum; i++)
					{
						int posIndex = this.PlayLogInfo.Param[(int)SKILL_PARAM_0060.SELECT_DECK_INDEX_1 + i];
						m_SelectCard[i] = deckCards[posIndex].Card;
					}
					m_State = STATE.DECK_FOCUS;

					break;

				case STATE.DECK_FOCUS:

					// With no picks, the move steps are skipped entirely.
					if(m_SelectNum > 0)
					{
						m_SelectCard[m_MoveIndex].Info.Position   = CardInfo.POSITION.HAND;			// 移動中にも手札としたい
						m_SelectCard[m_MoveIndex].Info.SetState( CardInfo.STATE.CONTROL, true );
						m_SelectCard[m_MoveIndex].Info.Position   = CardInfo.POSITION.HAND;			// 確定したら

						// The move tween's callback advances to DECK_MOVE. DECK_FOCUS_WAIT has no
						// case, so Update idles there until the tween completes.
						m_SelectCard[m_MoveIndex].SetMoveTween(
							new Vector3(0, 0, -300),
							0.5f,
							0,
							true,
							delegate
							{	
								m_State	= STATE.DECK_MOVE;
							}
						);

						m_SelectCard[m_MoveIndex].SetRotateTween(
							new Vector3(0, 0, 0),
							0.5f,
							0,
							false
						);

						m_SelectCard[m_MoveIndex].SetScaleTween(
							new Vector3(1f, 1f, 1f),
							0.5f
						);

						m_State = STATE.DECK_FOCUS_WAIT;
					}else
					{
						m_State	= STATE.EXEC;
					}	


					break;


				case STATE.DECK_MOVE :
				
					m_SelectCard[m_MoveIndex].Info.Position   = CardInfo.POSITION.HAND;

					// After the card is added to hand, every hand card gets a fresh PosIndex and
					// PosNum and the MOVE state so the hand lays out again.
					current_player.AppendList(current_player.HandCard, m_SelectCard[m_MoveIndex].Info, null);

					for(int i=0; i<current_player.HandCard.Count; i++)
					{
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum	= current_player.HandCard.Count;
						current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
					}

					// The remaining deck cards are reindexed the same way, because the picked card
					// no longer counts as a deck card.
					List<CardInfo>	cards_ = current_player.Deck.GetCard(CardInfo.POSITION.DECK);

					for(int i=0; i<cards_.Count; i++)
					{
						cards_[i].PosIndex = i;
						cards_[i].PosNum   = cards_.Count;
						cards_[i].SetState(CardInfo.STATE.MOVE, true);						// 並び替えを動かしとけ
						cards_[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(true), Info.PlayerType);					

					// ゲームオーバー
					phase.CheckDeckOut( current_player, target_player);

					// Each pick goes through DECK_FOCUS and DECK_MOVE in turn. With one pick,
					// m_MoveIndex becomes 1, which equals m_SelectNum, so EXEC follows.
					m_MoveIndex ++;

					if(m_MoveIndex >= m_SelectNum)
					{
						m_State = STATE.EXEC;
					}else
					{
						m_State = STATE.DECK_FOCUS;
					}								

					break;
				
				case STATE.EXEC:
					bool isMove = false;
					// The shuffle waits until no picked card is still in MOVE. With no picks, it
					// shuffles on the first EXEC call.
					for (int i = 0; i < m_SelectNum; i++)
					{
						if (m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE))
						{
							isMove = true;
						}
					}			

					if(!isMove)
					{
						current_player.Deck.Shuffle();

						isFinish = true;
					}			


					break;


			}

			return isFinish;
		}

		//スキル終了
		public override void Stop()
		{

			m_State = STATE.NONE;
		}

		//スキルをリセット
		public override void Reset()
		{
			// Only a running skill is stopped and marked not ready; an idle one is left unchanged.
			if( m_State != STATE.NONE )
			{
				Stop();

				SetReady( false );
			}
		}
	}
}
