/*
 * Runs a cooperation skill that, during battle or defense phases, flags its card as
 * cooperation-possible while every condition holds. Once started, it works through a queue of draw
 * steps, each drawing a number of cards to hand or from deck to energy. It waits for hand cards to
 * stop moving after each step, then runs a CooperationFlow and writes the play log. Subclasses
 * configure it through SetParam, either with a single step or with a list. Start copies that list
 * into a fresh queue, and Update is called until it returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle {
	public class DefaultCooperation : SkillBase {

		//-------------------------------------------------------
		// ローカル列挙型
		//-------------------------------------------------------
		protected enum STATE {
			/// <summary>
			/// DRAW performs one step; DRAW_ENERGY waits on the energy flow; MOVE_WAIT loops back
			/// to DRAW while steps remain; EVOLUTION starts the cooperation flow; EVOLUTION_WAIT
			/// finishes it.
			/// </summary>
			NONE,
			DRAW,
			DRAW_ENERGY,
			MOVE_WAIT,
			EVOLUTION,
			EVOLUTION_WAIT,
		}

		protected enum TYPE {
			HAND,
			ENERGY,
		}

		//-------------------------------------------------------
		// メンバ構造体
		//-------------------------------------------------------
		protected struct DrawParam {
			/// <summary>
			/// A card count: it is used as the draw amount, the energy amount and the tween-length
			/// multiplier; 0 means the step draws nothing.
			/// </summary>
			public int m_Card;
			public TYPE m_Type;
			public DrawParam(int card, TYPE type) {
				m_Card = card;
				m_Type = type;
			}
		}

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		protected bool							m_IsAnimSkip;
		protected STATE							m_State;
		/// <summary>
		/// The step currently being processed; with an empty list, the value set by the single-step
		/// SetParam is used once.
		/// </summary>
		protected DrawParam						m_DrawParam;
		protected List<DrawParam>				m_DrawParamList = new List<DrawParam>();
		protected Queue<DrawParam>				m_DrawParamQueue = new Queue<DrawParam>();

		protected PhaseBase.CooperationFlow		m_CooperationFlow;
		protected DeckDrawToEnergy				m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/// <summary>
		/// Holds the CONTROL state read from the last hand card in the draw loop; EVOLUTION_WAIT
		/// writes this one value back to every hand card.
		/// </summary>
		protected bool is_control;

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		protected void SetParam( int draw_card, TYPE type = TYPE.HAND ) {
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = type;
		}

		protected void SetParam( List<DrawParam> draw_param ) {
			// The list is kept by reference; Start copies it into a new queue, so the list itself
			// is never consumed.
			m_DrawParamList = draw_param;
		}

		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.COOPERATION; }

		/// <summary>このスキルが発動中かどうか</summary>
		public override bool IsRunning( Player current_player, Player target_player ) {
			if( m_State != STATE.NONE ) {
				return true;
			}
			return false;
		}

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return m_State == STATE.DRAW; }

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			if( m_State == STATE.NONE ) {
				if( !IsEnableSkill( current_player, target_player ) ) {
					return SetReady( false );
				}
				// Every failing check after the enable test also clears the card's
				// cooperation-possible flag.
				if( state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE ) {
					Card.SetCooperationPossible( false );
					return SetReady( false );
				}
				if( !IsActivateAbleTurn( state_info, current_player, target_player ) ) {
					Card.SetCooperationPossible( false );
					return SetReady( false );
				}
				if( !IsBattle( current_player, target_player, null ) ) {
					Card.SetCooperationPossible( false );
					return SetReady( false );
				}
				if( !IsBulletInCooperation( current_player ) ) {
					Card.SetCooperationPossible( false );
					return SetReady( false );
				}
				// The flag is set only on the transition from not ready to ready, not on every
				// poll.
				if( IsReady == false ) {
					Card.SetCooperationPossible( true );
				}

				return SetReady( true );
			}
			return false;
		}


		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			if( m_State == STATE.NONE ) {
				// A new flow object is made for each activation.
				m_CooperationFlow = new PhaseBase.CooperationFlow();

				m_DrawParamQueue = new Queue<DrawParam>(m_DrawParamList);

				PlayLogInfo = log;
				IsReady = false;
				m_State = STATE.DRAW;
				return true;
			}
			return false;
		}

		/// <summary>スキル処理の更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;

			switch( m_State ) {
				case STATE.DRAW:
					// With the queue empty, the previous m_DrawParam is kept.
					if( m_DrawParamQueue.Count > 0 ) {
						m_DrawParam = m_DrawParamQueue.Dequeue();
					}

					phase.SetActiveChoice( false );
					if( m_DrawParam.m_Card > 0 ) {
						switch( m_DrawParam.m_Type ){
							//カード手札に加える
							case TYPE.HAND:
								// The remaining deck count before the draw is the start value of
								// the counter tween below.
								int m_DeckNum = current_player.Deck.GetRestNum( false );
								current_player.Deck.Draw( current_player.HandCard, m_DrawParam.m_Card );

		                        // Every hand card is reindexed: PosIndex runs from 0 to Count-1,
		                        // PosNum is the new count, MOVE is set and CONTROL is cleared.
		                        for( int i = 0; i < current_player.HandCard.Count; i++ ){
		                            current_player.HandCard[i].PosIndex = i;
		                            current_player.HandCard[i].PosNum = current_player.HandCard.Count;
		                            current_player.HandCard[i].SetState( CardInfo.STATE.MOVE, true );

									is_control = current_player.HandCard[i].IsState(CardInfo.STATE.CONTROL);
		                            current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, false );
		                        }

								// Animates the deck counter from the old count to the new one over
								// 0.1 s per card, so 3 cards take 0.3 s. DeckParamUpdate receives
								// the player type on each tick.
								LTDescr ltd = LeanTween.value( Card.gameObject, m_DeckNum, current_player.Deck.GetRestNum( false ),0.1f * m_DrawParam.m_Card );
								ltd.setOnUpdate(Field.Instance.DeckParamUpdate);
								ltd.setOnUpdateParam( Info.PlayerType );
								m_State = STATE.MOVE_WAIT;
								break;

							//エナジーに置く
							case TYPE.ENERGY:
								m_DeckDrawToEnergy.StartFlow( m_DrawParam.m_Card );
								m_State = STATE.DRAW_ENERGY;
								break;
						}


						// The deck-out check runs right after either draw type is issued; on
						// deck-out the owning side writes the log.
						if( phase.CheckDeckOut( current_player, target_player ) ) {
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
						}
					} else {
						m_State = STATE.MOVE_WAIT;
					}
					break;
				case STATE.DRAW_ENERGY:
					if( m_DeckDrawToEnergy.UpdateFlow( phase, current_player, target_player ) ) {
						if( m_DeckDrawToEnergy.IsDeckOut ) {
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
								PlayLog.Instance.AddLog( PlayLogInfo );
							}
						}
						m_State = STATE.MOVE_WAIT;
					}
					break;
				case STATE.MOVE_WAIT:{
						bool is_active = false;
						// Steps that drew nothing skip the wait; otherwise any hand card still in
						// MOVE keeps the state here.
						if( m_DrawParam.m_Card > 0 ) {
							for( int i = 0; i < current_player.HandCard.Count; i++ ) {
								if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) ) {
									is_active = true;
									break;
								}
							}
						}
						if( is_active == false ) {
							m_State = (m_DrawParamQueue.Count > 0)? STATE.DRAW:STATE.EVOLUTION;
						}
					}
					break;
				case STATE.EVOLUTION:
					if(ChessClock.Instance.IsStop() ){
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					Card.SetCooperationPossible( false );
					// The first activation passes the current m_IsAnimSkip; after it, the flag is
					// set to true, so later activations pass true.
					m_CooperationFlow.Init( current_player, target_player, Info.PlayerType, Info, m_IsAnimSkip );
					m_IsAnimSkip = true;
					m_State = STATE.EVOLUTION_WAIT;
					break;

				case STATE.EVOLUTION_WAIT:
					// Once the flow finishes, the saved CONTROL value is restored. Any attack or
					// target card slot on either player holding this skill's UID is pointed at
					// Card.Info, so it reads the updated data.
					if( m_CooperationFlow.Update() ) {
						if( m_DrawParam.m_Card > 0 ) {
							for( int i = 0; i < current_player.HandCard.Count; i++ ) {
								current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL, is_control );
							}
						}
						//格闘場にカードがある場合はカード情報を最新にする
						if( current_player.AttackCard != null ) {
							if( current_player.AttackCard.UID == Info.UID ) {
								current_player.AttackCard = Card.Info;
							}
						}
						if( current_player.TargetCard != null ) {
							if( current_player.TargetCard.UID == Info.UID ) {
								current_player.TargetCard = Card.Info;
							}
						}
						if( target_player.AttackCard != null ) {
							if( target_player.AttackCard.UID == Info.UID ) {
								target_player.AttackCard = Card.Info;
							}
						}
						if( target_player.TargetCard != null ) {
							if( target_player.TargetCard.UID == Info.UID ) {
								target_player.TargetCard = Card.Info;
							}
						}

						// The log is written by its owning side, and the skill returns to idle and
						// reports done.
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_State = STATE.NONE;
						ret = true;
					}
					break;
			}
			return ret;
		}

		/// <summary>スキル停止</summary>
		public override void Stop() {
		}
	}
}
