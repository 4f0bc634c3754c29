/*
 * An automatic skill that draws one card from the deck to hand when a character containing a
 * target name joins the player's field after this card. ExecutedList holds one entry per such
 * character, with an EXE_STATE stored as int. IsExecute registers newcomers and reports pending
 * work, Start advances or deletes entries and picks one DRAW entry, and Update runs the
 * DeckDrawToHand flow.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

namespace Battle
{
	namespace Skill_0645
	{
		public class Automatic : SkillBase
		{
			// @ 自分のフィールドに「孫悟空」を含むキャラクターが場に出た時、
			// 自分の山札の上から1枚を手札に加える。
			// @ このカードが場に出た時点で既に場にあるキャラクターは対象外。

			private enum EXE_STATE
			{
				NONE,		// 未実行
				DRAW,		// ドローフロー中
				RUN,		// 実行中
				END,		// 処理済
				DELETE,		// 削除
			};

			private enum STATE
			{
				NONE,
				DRAW,
				DRAW_WAIT,
			};
			private STATE m_State = STATE.NONE;

			private readonly string TARGET_CHARA_ID = "孫悟空";
			private const int DRAW_NUM = 1;			// ドロー枚数
			// フロー
			private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();

			// パラメータ
			private int m_PlaceTurn = 0;	// 配置したターン
			private Player m_CurrentPlayer;
			private CardInfo m_TargetCard = null;
			/// <summary>
			/// Set by IsExecute and read by Start, so IsExecute must run first.
			/// </summary>
			private StateInfo m_StateInfo;

			// コンストラクタ
			public Automatic()
			{
			}

			// 自身の生成
			public static SkillBase Create(){
				return new Automatic();
			}

			// スキルの種類
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.AUTOMATIC;
			}

			// エフェクト再生判定
			public override bool IsPlayEffect(){
				// ドローで再生
				return m_State == STATE.DRAW;
			}

			// スキル発動エフェクト演出
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play ( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject );
			}

			// スキルの発動条件判定
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				m_StateInfo = state_info;
				if( !IsEnableSkill (current_player, target_player) ){
					return false;
				}
				// End of turn returns m_State to NONE, letting the next newcomer draw again.
				if (IsEndTurn (state_info)) {
					m_State = STATE.NONE;
				}
				// 場に出た時判定
				if (Info.Position == CardInfo.POSITION.CHARACTER) {
					// An m_PlaceTurn of 0 marks the first check after this card is in the
					// character position.
					if (m_PlaceTurn == 0) {
						m_PlaceTurn = state_info.Turn;
						// 既に場にあるカードは全実行済みとする
						for( int i = 0; i < current_player.CharacterCard.Count; ++i ){
							// Matching characters already present are recorded as END, so they
							// never cause a draw.
							if( IsNonSkill(current_player.CharacterCard[i]) // スキル不能でない
									&& CardTable.IsContainChar( current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID ) == true // 条件のキャラと一致
							  ){
								SkillBase.ExecutedInfo info = new SkillBase.ExecutedInfo();
								info.State = (int)EXE_STATE.END;
								info.CardInfo = current_player.CharacterCard[i];
								ExecutedList.Add( info );
							}
						}
						return false;
					}
					else {
						// 場に出たときの更新処理
						for( int i = 0; i < current_player.CharacterCard.Count; ++i ){
							if( IsNonSkill(current_player.CharacterCard[i]) // スキル不能でない
									&& CardTable.IsContainChar( current_player.CharacterCard[i].CharaID, TARGET_CHARA_ID ) == true // 条件のキャラと一致
							  ){
								// 登録済みかチェック
								bool is_add = false;
								// The UID comparison keeps the same card from being registered
								// twice.
								for( int j = 0; j < ExecutedList.Count; ++j ){
									if( current_player.CharacterCard[i].UID == ExecutedList[j].CardInfo.UID ){
										is_add = true;
										break;
									}
								}
								// 未登録なら登録
								if( !is_add ){
									SkillBase.ExecutedInfo info = new SkillBase.ExecutedInfo();
									// An entry gets DRAW only while m_State is NONE; once a draw
									// has started, m_State stays DRAW_WAIT after Update, and later
									// newcomers are stored as END until turn end resets it.
									info.State = m_State == STATE.NONE ? (int)EXE_STATE.DRAW : (int)EXE_STATE.END;
									info.CardInfo = current_player.CharacterCard[i];
									// Returns right after the first newcomer, so each call
									// registers at most one card.
									ExecutedList.Add( info );
									// 起動まで遅れるのでここで実行させる
									return true;
								}
							}
						}
					}
				}
				
				// 実行管理のチェック
				for( int i=0; i<ExecutedList.Count; ++i ){
                    // A DRAW entry, a RUN entry in the END phase or off the field, or an END entry
                    // off the field makes the skill run so Start can update it; off the field
                    // means neither CHARACTER nor BULLET.
                    switch( ExecutedList[i].State ){
                    case (int)EXE_STATE.DRAW:    return true;
                    case (int)EXE_STATE.RUN:
                        // ターンエンド時又はキャラ場外時
                        if(state_info.Phase == StateInfo.PHASE.END){
                            return true;
                        }else if( ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER // キャラから外れている
                                && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET ){ // バレットから外れている
                            return true;
                        }
                        break;
                    case (int)EXE_STATE.END:
                        // 場に出ていないキャラなら削除へ状態遷移
                        if( ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER // キャラから外れている
                                && ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET ){ // バレットから外れている
                            return true;
                        }
                        break;
                    }
                }

				return false;
			}

			// スキルの実行
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				// 実行中のスキルは状態を戻す
				for (int i = 0; i < ExecutedList.Count; ++i) {
					// RUN entries whose card left both CHARACTER and BULLET become DELETE; those
					// still present become END in the END phase.
					if (ExecutedList [i].State == (int)EXE_STATE.RUN) {
						bool stop = false;
						// 場に出ていないカードは終了
						if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER // キャラから外れている
							&& ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET ){ // バレットから外れている
							stop = true;
						}
						if (stop || m_StateInfo.Phase == StateInfo.PHASE.END) {
							ExecutedList [i].State = stop ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
						}
					}else if (ExecutedList [i].State == (int)EXE_STATE.END) {
						bool stop = false;
						// 場に出ていないカードは終了
						if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER // キャラから外れている
							&& ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET ){ // バレットから外れている
							stop = true;
						}
						if (stop) {
							// Once deleted, the card matches no entry, so if it comes back it is
							// registered as a newcomer.
							ExecutedList [i].State = (int)EXE_STATE.DELETE;
						}
					}
				}

				// 実行物の検索
				for( int i = 0; i < ExecutedList.Count; ++i ){
					// Only the first DRAW entry is taken per Start; others stay DRAW and IsExecute
					// reports them again.
					if (ExecutedList [i].State == (int)EXE_STATE.DRAW) {
						ExecutedList [i].State = (int)EXE_STATE.RUN;
						m_State = STATE.DRAW;
						m_TargetCard = ExecutedList [i].CardInfo;
						break;
					}
				}
				// 削除対象を消す
				for (int i = ExecutedList.Count - 1; i >= 0; i--) {
					// Walks backwards so removals do not shift entries not yet visited.
					if (ExecutedList [i].State == (int)EXE_STATE.DELETE) {
						ExecutedList.Remove (ExecutedList [i]);
					}
				}
				// True when a draw was selected, which also turns the effect on through
				// IsPlayEffect.
				return m_State == STATE.DRAW;
			}

			// スキル効果更新処理
			public override bool Update(PhaseBase phase,  Player current_player, Player target_player )
			{
				bool is_end = false;
				switch (m_State) {
				// The first pass starts the flow; later passes poll it until it reports done.
				case STATE.DRAW:
					m_DeckDrawToHand.StartFlow (DRAW_NUM);
					m_State = STATE.DRAW_WAIT;
					break;
				case STATE.DRAW_WAIT:
					if (m_DeckDrawToHand.UpdateFlow (phase, current_player, target_player)) {
						is_end = true;
					}
					break;
				}

				return is_end;
			}

			// リセット
			public override void Reset()
			{
				// Clearing m_PlaceTurn makes the next placement take a fresh snapshot of the
				// characters present.
				ExecutedList.Clear();
				m_PlaceTurn = 0;
				m_State = STATE.NONE;
			}
		}
	}
}
