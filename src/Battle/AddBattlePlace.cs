/*
 * Places the selected cards onto the current player's battle area, which is capped at four cards.
 * UpdateFlow is a state machine called until it returns true. While the selected count plus the
 * cards already there exceeds four, it drops a battle card through BattleToDrop and checks again.
 * It then positions and appends the new cards, plays a placement effect as each one stops moving,
 * and calls the completion callback. StartFlow must run first, because it resets the drop counter
 * and the per-card move flags.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class AddBattlePlace : Battle.AddSelectCardToList
	{
		/** 加算ステート */
		private enum STATE
		{
			NONE = 0,
			
			//バトル場満員チェック
			BATTLE_DROP_CHECK,

			//バトルからドロップ ドロップしたらループ
			BATTLE_DROP,

			//出現
			CARD_MOVE,

			//実行処理
			EXEC,

			//終了
			END,
		}

		/** 現在のステート */
		private STATE m_State;

		/** ドロップ対象数（バトル満員チェック用） */
		public int m_DropNum;

		/** ドロップカウント */
		private int m_DropCnt;

		/** バトルのドロップインデックス（バトル満員チェック用） */
		public List< int > m_DropIndex = new List<int>();

		/** 配置完了チェック用 */
		private List< bool > m_MoveEnd = new List<bool>();

		/** バトルからドロップ */
		private BattleToDrop m_BattleToDrop = new BattleToDrop();

		/** 内部初期化 */
		public override void Clear()
		{
			// Resets the drop count and the recorded indices; m_DropCnt and m_MoveEnd are reset by
			// StartFlow instead.
			m_DropNum = 0;
			m_DropIndex.Clear();
		}

		public void StartFlow( CardInfo info, bool is_play, int select_num, Card[] card_list, CardInfo.POSITION target_pos )
		{
			base.BaseStartFlow( info, is_play, select_num, card_list, target_pos );

		   m_DropCnt = 0;
			m_MoveEnd.Clear();
			for( int i=0; i<m_SelectNum; ++i ) {
				m_MoveEnd.Add( false );
			}

			m_State = STATE.BATTLE_DROP_CHECK;
		}

		public override bool UpdateFlow( PhaseBase phase, StateInfo state_info, CardInfo info, Player current_player, Player target_player )
		{
			bool ret = false;
			switch( m_State ) {
			case STATE.BATTLE_DROP_CHECK:
				//満員になるかどうか
				int player_num = m_SelectNum + current_player.CharacterCard.Count;

				// Example: 2 selected cards plus 3 already in battle gives 5 > 4, so one card is
				// dropped; BATTLE_DROP returns here afterwards, so the check runs again after each
				// drop.
				int max_num = 4;
				if( player_num > max_num ) {
					//ドロップ枚数を算出
					if( m_DropNum == 0 ) {
						// Set only while still zero, so the first overflow fixes the drop count
						// until Clear is called.
						m_DropNum = player_num - max_num;
					}

					//バトルからドロップへ
					if( m_IsPlay ) {
						//効果で追加なので人数がオーバーしたら切る
						m_BattleToDrop.StartFlow( true, 0, state_info.IsBattleChange, false, false );
					} else {
						// Outside play, the drop target is read from m_DropIndex, with m_DropCnt
						// choosing the entry for this round.
						m_BattleToDrop.StartFlow( false, m_DropIndex[m_DropCnt], state_info.IsBattleChange, false, false );
					}
					m_State = STATE.BATTLE_DROP;
				} else {
					m_State = STATE.CARD_MOVE;
				}
				break;
			case STATE.BATTLE_DROP:
				if( m_BattleToDrop.UpdateFlow( info, current_player ) ) {
					//ドロップインデックスを記憶しておく
					if( m_IsPlay ) {
						// In play, the index chosen by BattleToDrop is stored in the same list
						// that the non-play branch reads and that GetDropIndex returns.
						AddDropIndex( m_BattleToDrop.m_DropIndex );
					}
					m_DropCnt ++;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;
			case STATE.CARD_MOVE:
				//バトルドロップの選択UIを終了
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

				// Count taken before appending: with 2 cards in battle and 2 selected, the new
				// cards get PosIndex 2 and 3 and PosNum 4.
				int base_count = current_player.CharacterCard.Count;
				for( int i=0; i<m_SelectCard.Count; ++i ) {
					//魔法系特殊復帰判定
					if( IsSkillReset( m_SelectCard[i].Info.Position ) ) {
						m_SelectCard[i].Info.SkillReset();
					}
					//バトルスペースに配置するログを記憶（エネルギーカバー　出現）
					m_SelectCard[i].Info.AddActionLog( info, CardInfo.ACT_TYPE.PLACE_BATTLE );
					//カードの情報を更新
					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.HIDE, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.REST, m_IsRest );
					//この配置のすぐあとにセットして貰うためここでは置換行動はセットしない
					m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
					m_SelectCard[i].Info.PosIndex = base_count + i;
					m_SelectCard[i].Info.PosNum = base_count + m_SelectNum;

					//ディレイ
					float delay = i*0.5f;
					m_SelectCard[i].SetDelay( delay );
					current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
				}

				//移動中のカードを設置する
				for( int i=0; i<current_player.CharacterCard.Count; ++i ) {
					current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
				//リスト更新処理
				m_ListUpdateProc( phase, state_info, current_player, target_player );
				m_State = STATE.EXEC;
				break;
			case STATE.EXEC:
				//移動=! 演出完了になるので移動時間以下が存在する場合は適用外
				bool is_move = false;
				for( int i=0; i<m_SelectNum; ++i ) {
					// is_move stays true while any selected card is still moving; a card that has
					// stopped gets its effect and sound once, guarded by m_MoveEnd.
					if( m_SelectCard[i].Info.IsState(CardInfo.STATE.MOVE) ) {
						is_move = true;
					}
					else if( !m_MoveEnd[i] ) {
						//移動が終わったカードに配置エフェクト表示
						EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );
						DSM.Play( "SE", "18_cardset" );
						m_MoveEnd[i] = true;
					}
				}

				if( !is_move ) {
					//カード移動が終了したタイミングで完了処理を呼ぶ
					if( m_MoveComplete != null ) {
						// The callback's result becomes this frame's return value; END then waits
						// until no card of the player is moving before returning true.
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
			m_DropIndex.Add( drop_index );
		}
	}
}
