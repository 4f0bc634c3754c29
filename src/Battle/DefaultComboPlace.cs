/*
 * Runs a combo-place skill that reveals the top card of the current player's deck and either puts
 * it on the character area or sends it back to the deck. IsExecute arms it only on the play that
 * moved this card from hand to the character area. Start picks the path: the turn player goes
 * straight to DRAW, and the other side waits in CONNECT_WAITING for a SKILL log to replay. Update
 * is then called repeatedly until it returns true. The play log's drop-index parameter carries the
 * discard choice from the turn player to the replaying side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle {
	public class DefaultComboPlace : SkillBase {
		//-------------------------------------------------------
		// ローカル列挙型
		//-------------------------------------------------------
		private enum DEF_STATE {
			/// <summary>
			/// Flow: DRAW lifts the card, MOVE_WAIT decides after a delay, BATTLE_SET runs the
			/// placement flow, and END waits for the card to settle. TWEEN_WAIT has no Update case,
			/// so it holds until a tween callback moves it on. CONNECT_WAITING waits for a log
			/// entry.
			/// </summary>
			NONE,
			DRAW,
			MOVE_WAIT,
			BATTLE_SET,
			TWEEN_WAIT,

			CONNECT_WAITING,

			END,
		}

		protected enum RETURN_TYPE {
			NONE,
			INSERT_LAST,
		}

		/// <summary>スキルパラメータ定数（コンボ配置系）</summary>
		private enum SKILL_PARAM_COMBO_PLACE {
			/// <summary>捨て札に送るカードのインデックス番号その１</summary>
			SELECT_DROP_INDEX_1 = 3
		}

		//-------------------------------------------------------
		// メンバ変数
		//-------------------------------------------------------
		private DEF_STATE m_DefState;

		//コンボイベント用
		private List<Card>	m_SelectCards = new List<Card>();

		private RETURN_TYPE m_RetType;

		private Player m_CurrentPlayer;
		/// <summary>
		/// Set in DRAW and read in every later state, including END, where its MOVE state is
		/// polled; Update must pass through DRAW before reaching those states.
		/// </summary>
		private Card m_SelectCard;
		/// <summary>
		/// Time.time stamp taken when the card is lifted; MOVE_WAIT needs more than 1.00 s to pass,
		/// which is longer than the 0.5 s lift tweens.
		/// </summary>
		private float m_WaitTime;

		/// <summary>
		/// A single instance reused on every activation; MOVE_WAIT calls Clear on it before each
		/// StartFlow.
		/// </summary>
		private AddBattlePlace	m_AddCardToBattle = new AddBattlePlace();

		//-------------------------------------------------------
		// メンバ関数
		//-------------------------------------------------------
		protected void SetParam(RETURN_TYPE ret_type = RETURN_TYPE.NONE) {
			m_RetType = ret_type;
		}

		/// <summary>スキルタイプ取得</summary>
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.COMBO_PLACE; }

		/// <summary>エフェクトの再生</summary>
		public override void PlaySkillEffect() {
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f );
		}

		/// <summary>エフェクトを再生するタイミングかどうか</summary>
		public override bool IsPlayEffect() { return (m_DefState == DEF_STATE.DRAW || m_DefState == DEF_STATE.CONNECT_WAITING); }

		/// <summary>スキル発動条件</summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player ) {
			// When idle, the skill fires only if it is enabled, the card is now on the character
			// area and its previous position was the hand.
			if( m_DefState == DEF_STATE.NONE ) {
				if( !IsEnableSkill( current_player, target_player ) ) {
					return false;
				}
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ) {
					return false;
				}

				if(Card.Info.PrePosition != CardInfo.POSITION.HAND ){
					return false;
				}
				return true;
			} else {
				// While running, the card leaving the character area resets the machine through
				// Stop; this branch always reports false.
				if( Card.Info.Position != CardInfo.POSITION.CHARACTER ) {
					Stop();
				}
			}
			return false;
		}

		/// <summary>スキル開始</summary>
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) {
			m_CurrentPlayer = current_player;
			// A Start while already running changes nothing and returns false, so an active
			// sequence is not restarted.
			if( m_DefState == DEF_STATE.NONE ) {
				m_SelectCards.Clear();
				m_DefState = IsActiveTurnPlayer(StateInfo, current_player) ? DEF_STATE.DRAW : DEF_STATE.CONNECT_WAITING;
	            return true;
			}
			return false;
        }

		/// <summary>スキル処理の更新</summary>
		public override bool Update( PhaseBase phase, Player current_player, Player target_player ) {
			bool ret = false;
			switch( m_DefState ) {

				case DEF_STATE.DRAW:
					// Only the turn player builds a fresh log here; on the replaying side
					// PlayLogInfo already holds the received log, whose Param carries the drop
					// index.
					if(IsActiveTurnPlayer(StateInfo, current_player) ){
						PlayLogInfo = new PlayLogInfo( StateInfo );
						PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}

					//デッキの上から１枚を選択する
					List<CardInfo> selectTarget = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					// Index 0 of the deck-position list is taken as the top card.
					m_SelectCard = selectTarget[0].Card;

					//選択したカードを引き上げ状態にする
					m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, true );
					m_SelectCard.SetMoveTween( new Vector3(0.0f, 0.0f, -300.0f), 0.5f);
					m_SelectCard.SetRotateTween( new Vector3(0.0f, 0.0f,  0.0f), 0.5f);
					m_SelectCard.SetScaleTween( new Vector3(1.0f, 1.0f,  1.0f), 0.5f);

					m_WaitTime = Time.time;
					m_DefState = DEF_STATE.MOVE_WAIT;
					break;

				case DEF_STATE.MOVE_WAIT:
					if( (Time.time - m_WaitTime) > 1.00f ) {
						//ドロー条件チェック
						bool is_draw = (!m_SelectCard.Info.IsExtraCard() && m_SelectCard.Info.Cost <= Card.Info.Cost);
						if( is_draw ) {
							bool is_turn_player = IsActiveTurnPlayer(StateInfo, current_player);
							m_AddCardToBattle.Clear();
							m_AddCardToBattle.m_IsShuffle = false;

							// The position is switched before StartFlow, so the flow sees the card
							// as already on the character area.
							m_SelectCard.Info.Position = CardInfo.POSITION.CHARACTER;

							// On the replaying side, the drop index recorded by the turn player is
							// handed to the flow so the same card is discarded; -1 means nothing
							// was dropped.
							if(!is_turn_player ){//リプレイの場合はパラメータから捨て札に置くインデックスを取得する
								int param = PlayLogInfo.Param[(int)SKILL_PARAM_COMBO_PLACE.SELECT_DROP_INDEX_1];
								if( param != -1 ) {
									m_AddCardToBattle.AddDropIndex( param );
								}
							}

							m_AddCardToBattle.StartFlow( Card.Info, is_turn_player, 1, new Card[]{m_SelectCard}, CardInfo.POSITION.DECK );

							// This is the default next state; the full-area case below replaces it
							// with TWEEN_WAIT.
							m_DefState = DEF_STATE.BATTLE_SET;

							// When the turn player already has CHARA_PLACE_MAX or more characters,
							// the card is moved up to y 75 and scaled to 0.6, and the confirm
							// window is offset by 250. The move tween's completion callback
							// restores BATTLE_SET.
							if(is_turn_player && current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX  ){
								Field.Instance.m_FieldUI.SetConfirmWindowPos(250.0f);

								m_SelectCard.SetMoveTween( new Vector3(0.0f, 75.0f, -300.0f), 0.5f, 0, true, 
								() => m_DefState = DEF_STATE.BATTLE_SET														 
								);
								m_SelectCard.SetRotateTween( new Vector3(0.0f, 0.0f,  0.0f), 0.5f);
								m_SelectCard.SetScaleTween( new Vector3(0.6f, 0.6f,  1.0f), 0.5f);
								m_DefState = DEF_STATE.TWEEN_WAIT;
							}
						} else {//条件内に入らなかった場合
							// Reject path: the log is written only by the side that owns it. The
							// card goes back through TailAddCard with CONTROL cleared and MOVE
							// set, so END waits for it to settle. The deck counter is then
							// refreshed.
							if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
								PlayLog.Instance.AddLog( PlayLogInfo );
							}

							current_player.Deck.TailAddCard( m_SelectCard.Info );
							m_SelectCard.Info.SetState( CardInfo.STATE.CONTROL, false );
							m_SelectCard.Info.SetState( CardInfo.STATE.MOVE, true );
							Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(true), Info.PlayerType );
							m_DefState = DEF_STATE.END;
						}
					}
					break;
				case DEF_STATE.BATTLE_SET:
					// UpdateFlow returns true when placement is done. The log then records -1, or
					// the first drop index if a card was discarded; this is what the replaying
					// side reads back.
					if( m_AddCardToBattle.UpdateFlow( phase, StateInfo, m_SelectCard.Info, current_player, target_player ) ){
						if(PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
							PlayLogInfo.Param[(int)SKILL_PARAM_COMBO_PLACE.SELECT_DROP_INDEX_1] = -1;
							if( m_AddCardToBattle.GetDropNum() > 0 ){
								PlayLogInfo.Param[(int)SKILL_PARAM_COMBO_PLACE.SELECT_DROP_INDEX_1] =  m_AddCardToBattle.m_DropIndex[0];
							}
							PlayLog.Instance.AddLog( PlayLogInfo );
						}
						m_SelectCard.SetLayer(LayerMask.NameToLayer("Default") );
						// Collected for GetPlaceCardNum and GetPlaceCard; only Start and Stop
						// clear the list.
						m_SelectCards.Add( m_SelectCard );
						m_DefState = DEF_STATE.END;
					}
					break;
				case DEF_STATE.CONNECT_WAITING:
					// Outside PvP, each Update in this state adds a SKILL log for the current
					// player with drop index -1.
					if(!Setting.Instance.m_IsPvp ){
						PlayLogInfo work_info = new PlayLogInfo( StateInfo.Clone() );
						work_info.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						work_info.LogType = PlayLogInfo.TYPE.SKILL;
						work_info.Param[(int)SKILL_PARAM_COMBO_PLACE.SELECT_DROP_INDEX_1] = -1;
						PlayLog.Instance.AddLog( work_info );
					}

					if(ChessClock.Instance.IsStop() ){
						ChessClock.Instance.CountStart( Info.PlayerType );
					}

					// Any log stops the clock. A SKILL log becomes this skill's log and restarts
					// at DRAW; any other log goes to the phase's common handler and the wait
					// continues.
					PlayLogInfo select_log = PlayLog.Instance.GetLog();
					if( select_log != null ) {
						ChessClock.Instance.StopTime();
						if(select_log.LogType == PlayLogInfo.TYPE.SKILL ){//スキル
							PlayLogInfo = select_log;
							m_DefState = DEF_STATE.DRAW;
						}else{//相手
							phase.CommonPlayLogSetting( select_log );
						}
					}
					break;
				case DEF_STATE.END:
					// Completion is reported only once the selected card no longer has the MOVE
					// state.
					if( m_SelectCard.Info.IsState( CardInfo.STATE.MOVE ) ) {
					} else {
						ret = true;
					}
					break;
			}
			return ret;
		}

		/// <summary>スキル停止</summary>
		public override void Stop() {
			// Returns to idle and forgets the placed cards; m_SelectCard keeps its last value.
			m_DefState = DEF_STATE.NONE;
			m_SelectCards.Clear();
		}

		/// <summary>戦闘シーンスキルのリセット処理</summary>
		public override void Reset() {
			Stop();
		}

		/// <summary>スキル発動待機状態化の問い合わせ</summary>
		public bool IsActiveWait() {
			return( m_DefState == DEF_STATE.NONE );
		}

		/// <summary>置いたカードの数を取得</summary>
		public int GetPlaceCardNum() {
			return m_SelectCards.Count;
		}

		/// <summary>置いたカードを取得</summary>
		public CardInfo GetPlaceCard( int index ) {
			// An out-of-range index, including any index when nothing was placed, gives null.
			if( index >= 0 && index < m_SelectCards.Count ) {
				return m_SelectCards[index].Info;
			}
			return null;
		}
	}
}
