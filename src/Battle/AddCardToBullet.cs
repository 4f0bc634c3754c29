/*
 * Moves the selected cards into the current player's bullet area and adds each card's power to a
 * parameter: the current player's attack outside the defense phase, otherwise the target player's.
 * UpdateFlow is called until it returns true. It updates positions and parameters in one step,
 * then waits for the cards to stop moving before appending them to BulletCard. Finally it runs the
 * list update and the completion callback.
 */
using UnityEngine;

namespace Battle
{
	public class AddCardToBullet : Battle.AddSelectCardToList
	{
		/** 加算ステート */
		private enum STATE
		{
			NONE = 0,
			
			//出現
			BULLET_MOVE,

			//パラメーター更新
			PARAM_UPDATE,

			//実行処理
			EXEC,

			//終了
			END,
		}

		/** 現在のステート */
		private STATE m_State;

		public void StartFlow( CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos )
		{
			base.BaseStartFlow( info, is_play, select_num, card_list, target_pos );
			m_State = STATE.BULLET_MOVE;
		}

		public override bool UpdateFlow( PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State ) {
			case STATE.BULLET_MOVE:
				for( int i=0; i<m_SelectNum; ++i ) {
					//魔法系特殊復帰判定
					if( IsSkillReset( m_SelectCard[i].Info.Position ) ) {
						m_SelectCard[i].Info.SkillReset();
					}
					//カードの情報を更新
					m_SelectCard[i].Info.Position = CardInfo.POSITION.BULLET;
					// BulletCard is appended to only after movement ends, so its count is still
					// the base here: 3 bullets and 2 selected give PosIndex 3 and 4 and PosNum 5.
					m_SelectCard[i].Info.PosIndex = current_player.BulletCard.Count + i;
					m_SelectCard[i].Info.PosNum = current_player.BulletCard.Count + m_SelectNum;
					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.HIDE, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );

					//攻撃力を更新
					if( state_info.Phase != StateInfo.PHASE.DEFENSE ) {
						UpAttackParam( current_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info );
					} else {
						UpTargetParam( target_player, m_SelectCard[i].Info.Power, m_SelectCard[i].Info );
					}
				}
				m_State = STATE.PARAM_UPDATE;
				break;
			case STATE.PARAM_UPDATE:
			{
				//移動完了チェック
				int finish_cnt = 0;
				for( int i=0; i<m_SelectNum; ++i ) {
					if( !m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) ) {
						finish_cnt ++;
					}
				}
				// Stays in this state, returning false, until every selected card has stopped
				// moving.
				if( finish_cnt < m_SelectNum ) break;

				//バレットにカードを追加
				for( int i=0; i<m_SelectNum; ++i ) {
					current_player.AppendList( current_player.BulletCard, m_SelectCard[i].Info );
				}

				//リスト更新処理
				m_ListUpdateProc( phase, state_info, current_player, target_player );
				m_State = STATE.EXEC;
				break;
			}
			case STATE.EXEC:
				if( !IsCardMove( current_player ) ) {
					//カード移動が終了したタイミングで完了処理を呼ぶ
					if( m_MoveComplete != null ) {
						ret = m_MoveComplete( phase, current_player, target_player );
					}
					m_State = STATE.END;
				}
				break;
			case STATE.END:
				if( !IsCardMove( current_player ) ) {
					ret = true;
				}
				break;
			}
			return ret;
		}
	}
}
