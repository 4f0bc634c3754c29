/*
 * Places the first selected card onto the battle area after its energy cost is paid. UpdateFlow is
 * called until it returns true. It runs an EnergyPayFlow for that card. If four cards are already
 * in battle, the turn player picks one to drop, while for the other player the card is taken from
 * m_DropIndex. It then places the card, waits for movement to end, and moves the energy marked
 * DROP to the drop pile. The log given to StartFlow is flagged with the turn player's dropped
 * energy and is handed to the pay flow for the other player.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class AddEnergyPayToBattle : Battle.AddSelectCardToList
	{
		/** 加算ステート */
		private enum STATE
		{
			NONE = 0,
			
			//エネルギー報酬
			ENERGY_IN,
			ENERGY_SELECT,

			//満員ドロップUI表示
			CHARA_DROP_WINDOW,
			//満員ドロップ選択
			CHARA_DROP_SELECT,
			//満員ドロップ
			CHARA_DROP,
			//ドロップ移動
			CHARA_DROP_MOVE,

			//バトルにキャラセット
			CHARA_SET,

			//移動完了待ち
			MOVE_WAIT,

			//終了
			END,
		}

		/** 現在のステート */
		private STATE m_State;

		/** ドロップ対象数（バトル満員チェック用） */
		public int m_DropNum;

		/** 選択中のドロップキャラカード */
		private Card m_DropCard;

		/** バトルのドロップインデックス（バトル満員チェック用） */
		public List< int > m_DropIndex = new List<int>();

		/** 配置完了チェック用 */
		private List< bool > m_MoveEnd = new List<bool>();

		/** エネルギーコスト処理 */
		private PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();

		/** 内部初期化 */
		public override void Clear()
		{
			// Clears the drop selection; m_MoveEnd is rebuilt by StartFlow instead.
			m_DropNum = 0;
			m_DropIndex.Clear();
			m_DropCard = null;
		}

		public void StartFlow( CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos, PlayLogInfo log )
		{
			base.BaseStartFlow( info, is_play, select_num, card_list, target_pos );
			this.PlayLogInfo = log;
			m_MoveEnd.Clear();
			for( int i=0; i<m_SelectNum; ++i ) {
				m_MoveEnd.Add( false );
			}
			m_State = STATE.ENERGY_IN;
		}

		public override bool UpdateFlow( PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State ) {
			case STATE.ENERGY_IN:
				// With no selected card there is nothing to pay for, so the flow ends at once.
				if( m_SelectNum > 0 ) {	//エネルギー配置があるかどうか
					if( IsActiveTurnPlayer( state_info, current_player ) ) {
						//↑の関数ではログの例に使えないため分岐通過をさせる
						m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard[0].Info, m_SelectCard[0], true );
					} else {
						//相手はログをセットするので、エネルギーの移動ログの情報を渡してエネルギーが移動履歴をセットする
						m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard[0].Info, m_SelectCard[0], true, this.PlayLogInfo );
					}
					m_State = STATE.ENERGY_SELECT;
				} else {
					m_State = STATE.END;
				}
				break;
			case STATE.ENERGY_SELECT:
				//効果対象が自分ならクロック操作あり
				if( SingletonMonoBehaviour< ChessClock >.Instance.IsStop() ) {
					SingletonMonoBehaviour< ChessClock >.Instance.CountStart( Info.PlayerType );
				}

				//エネルギー配置の選択中
				bool is_next = Field.Instance.m_IsNextClick;
				// The pay flow advances on the Next click; the clock is stopped once it reports
				// COMPLETE.
				PhaseBase.EnergyPayFlow.ENERGY_PAY res = m_EnergyPayFlow.Update( is_next, false );
				if( res == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE ) {
					SingletonMonoBehaviour< ChessClock >.Instance.StopTime();

					//下に送られたエネルギー計算
					//赤　燃える　ドロップは敵に見えて大事になので先に記録しておく（選択させるカードが敵のところ送られてしまうので先に確定しておかないとドロップじゃなくなる）
					//移動時に履歴を持たないようにしたのは見えないリバースのバグが発生したため
					if( IsActiveTurnPlayer( state_info, current_player ) ) {
					// Flags each energy slot, by its index in EnergyCard, whose card now has
					// position DROP; this happens before MOVE_WAIT moves those cards.
					for( int i=0; i<current_player.EnergyCard.Count; ++i ) {
							if( current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP ) {
								this.PlayLogInfo.SetFlag( i, true );
							}
						}
					}

					//バトルスペースが満員かどうか
					int player_num = current_player.CharacterCard.Count;
					// Four or more battle cards means one must be dropped first; with fewer, the
					// card is placed directly.
					if( player_num >= 4 ) {
						if( IsActiveTurnPlayer( state_info, current_player ) ) {
							m_State = STATE.CHARA_DROP_WINDOW;
						} else {
							//情報より送られたものを処理してあげる（4体なので配列は0番目で固定）
							m_DropCard = current_player.CharacterCard[m_DropIndex[0]].Card;
							m_State = STATE.CHARA_DROP;
						}
					} else {
						m_State = STATE.CHARA_SET;
					}
				}
				break;
			//ここから先はターンプレイヤーのみ処理すればよい
			case STATE.CHARA_DROP_WINDOW:
				//選択状態解除
				m_SelectCard[0].Info.SetState( CardInfo.STATE.SELECT, false );

				//カード拡大
				m_SelectCard[0].SetMoveTween( new Vector3(0f, 75f, -250f), 0.3f, 0f, false, null );
				m_SelectCard[0].SetScaleTween( new Vector3(0.7f, 0.7f, 0.7f), 0.3f, 0f, null );

				//コンファームウィンドウ表示
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Drop_Battle") );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );

				//選択可能にする
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					// Battle cards sit on the BattleTop layer while a drop is chosen;
					// CHARA_DROP_MOVE returns them to Default.
					current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
				}
				m_State = STATE.CHARA_DROP_SELECT;
				break;
			case STATE.CHARA_DROP_SELECT:
				if( SingletonMonoBehaviour< ChessClock >.Instance.IsStop() ) {
					SingletonMonoBehaviour< ChessClock >.Instance.CountStart( Info.PlayerType );
				}

				TouchScreen.TouchInfo touch_info = TouchScreen.Instance.GetTouchInfo( 0 );
				TouchScreen.TouchState touch_state = touch_info.state;
				// A touch counts only when it ends, and only if it hits one of the current
				// player's battle cards.
				if( touch_state == TouchScreen.TouchState.Ended ) {
					//カードの検索
					Card card = GetTouchCard( touch_info.pos );
					if( card != null ) {
						//選択状態の解除（対象だけ）
						for( int p=0; p<current_player.CharacterCard.Count; ++p ) {
							if( card.Info.UID == current_player.CharacterCard[p].UID ) {
								//まえに押していたものと違ったら解除する
								Card frame_card = ( m_DropCard == null || m_DropCard.Info.UID == card.Info.UID ) ? card : null;
								
								if( frame_card != null ) {
									//解除
									if( m_DropCard != null ) {
									SetSelectFrame( false, m_DropCard );
									}
									SetSelectFrame( true, frame_card );
									m_DropCard = frame_card;
								} else {
									//解除
									SetSelectFrame( false, m_DropCard );
									m_DropCard = null;
								}
								break;
							}
						}

						//フレームの有無で次へボタンの表示更新
						Field.Instance.m_FieldUI.SetNextButtonType( m_DropCard != null ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID, false );
						}
				}

				//決定ボタンを押したら
				if( Field.Instance.m_IsNextClick && m_DropCard != null ) {
					//コンファームウィンドウを閉じる
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					//選択状態解除（対象だけ）
					SetSelectFrame( false, m_DropCard );
					//暗転解除
					Field.Instance.m_FieldUI.FadeOut();

					//ここでタイマーを停止させて時間を確定させる
					SingletonMonoBehaviour< ChessClock >.Instance.StopTime();
					// Reached only after the Next click with a card chosen; the non-turn player
					// skips the window and comes here straight from ENERGY_SELECT.
					m_State = STATE.CHARA_DROP;
					}
				break;
			case STATE.CHARA_DROP:
				//ドロップ移動
				m_DropCard.Info.SetState( CardInfo.STATE.CONTROL, false );

				//ドロップのインデックス計算
				m_DropCard.Info.Position = CardInfo.POSITION.DROP;
				// The dropped card goes to the end of the drop pile: with 6 cards there, it gets
				// PosIndex 6 and PosNum 7.
				m_DropCard.Info.PosIndex = current_player.DropCard.Count;
				m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;

				//遷移先での状態更新
				m_DropCard.Info.SetState( CardInfo.STATE.SELECT, false );
				m_DropCard.Info.SetState( CardInfo.STATE.REST, false );
				m_DropCard.Info.SetState( CardInfo.STATE.MOVE, true );
				//自動リペアしないように先に一枚減算しておく
				int index = 0;
				// Remaining battle cards are renumbered without the dropped one, which is still in
				// CharacterCard but now has position DROP: from 4 cards, the other 3 get PosIndex
				// 0 to 2 and PosNum 3.
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					if( current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER ) {
						current_player.CharacterCard[i].PosIndex = index ++;
						current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
						current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
					}
				}
				
				//移動完了待ち
				m_State = STATE.CHARA_DROP_MOVE;
				break;
			case STATE.CHARA_DROP_MOVE:
				//移動完了チェック
				//移動待ち状態が終わらないと→エラーが発生する（コストを支払っていないため支払いエラー等）

				bool is_move = false;
				// Waits until no battle card, including the one being dropped, is still moving.
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE) ) {
						is_move = true;
						break;
					}
				}
				//移動完了
				if( !is_move ) {
					//選択可能なレイヤーを戻す
					for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
						current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
					}

					// The dropped card is transferred only after movement ends; the call pair is
					// given DROP and then CHARACTER, matching the positions set in CHARA_DROP.
					current_player.AppendList( current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP );
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
					current_player.TrimList( current_player.CharacterCard, CardInfo.POSITION.CHARACTER );

					//選択済みカードをクリア
					m_DropCard = null;

					//やっとキャラクター配置
					m_State = STATE.CHARA_SET;
				}
				break;
			case STATE.CHARA_SET:
				//エネルギーが移動した状態を確定させる
				PhaseBase.EnergyPayFlow.ENERGY_PAY flow = m_EnergyPayFlow.Update( true, false );

				//その他のカードは出現させる
				m_SelectCard[0].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
				//魔法系特殊復帰判定
				if( IsSkillReset( m_SelectCard[0].Info.Position ) ) {
					m_SelectCard[0].Info.SkillReset();
				}

				//カードの情報を更新
				m_SelectCard[0].Info.SetState( CardInfo.STATE.CONTROL, false );
				m_SelectCard[0].Info.Position = CardInfo.POSITION.CHARACTER;
				// Appended only after any dropped card has been moved out of CharacterCard in
				// CHARA_DROP_MOVE.
				current_player.AppendList( current_player.CharacterCard, m_SelectCard[0].Info );

				//移動中のカードを設置する
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					// All battle cards are marked moving; MOVE_WAIT waits on them before the
					// energy is paid out.
					current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
				//リスト更新処理
				m_ListUpdateProc( phase, state_info, current_player, target_player );
				m_State = STATE.MOVE_WAIT;
				break;
			case STATE.MOVE_WAIT:
				//移動完了チェック
				bool is_move_wait = false;
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					if( current_player.CharacterCard[i].IsState(CardInfo.STATE.MOVE) ) {
						is_move_wait = true;
						break;
					}
				}
				//移動完了
				if( !is_move_wait ) {
					//コスト分はドロップへ移動
					current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
					// Energy cards whose position was DROP after payment are sent to the drop pile
					// only once the new battle card has settled; the drop count and the energy
					// display are then refreshed.
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
					current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard, Info.PlayerType );

					//移動中のカードを設置する（わざわざコスト分だけを移動状態にしなくていい）
					for( int i=0; i<current_player.DropCard.Count; ++i ) {
						// Every drop card is marked moving, not only the ones just added.
						current_player.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[0].gameObject, m_SelectCard[0].GetCardEffectRot() );
					DSM.Play( "SE", "18_cardset" );

					//終了
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				// Returns true at once; this flow neither waits on IsCardMove nor calls
				// m_MoveComplete.
				ret = true;
				break;
			}
			return ret;
		}

		/** ドロップ枚数を取得 */
		public int GetDropNum()
		{
			return m_DropNum;
		}
		/** ドロップインデックスを取得 */
		public List< int > GetDropIndex()
		{
			return m_DropIndex;
		}
		/** ドロップカウントを加算 */
		public void AddDropIndex( int drop_index )
		{
			// Entry 0 is what ENERGY_SELECT uses for the non-turn player's drop.
			m_DropIndex.Add( drop_index );
		}
	}
}
