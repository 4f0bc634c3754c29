/*
 * Holds four skills of one card. Attack and Evolution only pass their numbers to their base
 * classes through SetParam. Strike lets the active-turn player look at the top two deck cards,
 * move up to two containing either listed name to hand and put the rest on the deck bottom,
 * logging every choice. The other player waits in CONNECT_WAITING for that log and replays it
 * through the same DECK_TO_HAND and DECK_TO_TAIL states with interactive selection turned off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battle;

namespace Battle
{
	namespace Skill_0646
	{
		public class Attack : DefaultAttack
		{
			// ドロー1枚、パワーアップ5000のアタックスキル。

			private const int DRAW_PARAM = 1;	// ドロー枚数
			private const int POWER_UP_PARAM = 5000;	// パワーアップ値

			// コンストラクタ
			public Attack()
			{
			}

			// 自身の生成
			public static SkillBase Create()
			{
				Attack skill = new Attack();
				// One card to hand and 5000 power, with no target.
				skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
				return skill;
			}
		}

		public class Strike : DefaultStrike
		{
			// @ 自分の山札の上から2枚を見て、その中から「孫悟空」「ベジータ」を含むカードを2枚まで手札に加え、
			// 残りのカードは自分の山札の下に置く。

			private enum STATE
			{
				NONE,
				RESULT_CHECK,
				EXEC_WAIT,
				IN,
				DECK_TO_HAND,
				DECK_TO_TAIL,
				CONNECT_WAITING,
				END,
			};
			private STATE m_State = STATE.NONE;

			// 選択するID
			private readonly string[] TARGET_CHARA_ID = new string[]{
				"孫悟空",
				"ベジータ"
			};
			private const int HEAD_DRAW_NUM = 2;		// 山札から見る枚数
			private const int SELECT_MAX_NUM = 2;	// 手札に加える最大枚数
			private const int DRAW_NUM = 1;			// ドロー枚数

			private enum SKILL_PARAM_0646
			{
				/// <summary>
				/// These reuse the shared log slots; writes go to INDEX_1 + i and INDEX_3 + i, so
				/// the second pick of each pair relies on INDEX_2 and INDEX_4 following directly.
				/// </summary>
				SELECT_DECK_NUM = PlayLogInfo.SKILL_PARAM.NUM,				// 手札に加えた枚数
				SELECT_DECK_INDEX_1 = PlayLogInfo.SKILL_PARAM.INDEX_1,		// デッキから選択したカード番号
				SELECT_DECK_INDEX_2 = PlayLogInfo.SKILL_PARAM.INDEX_2,		// デッキから選択したカード番号
				SELECT_OTHER_INDEX_1 = PlayLogInfo.SKILL_PARAM.INDEX_3,	// 山札の下に置いたカード番号
				SELECT_OTHER_INDEX_2 = PlayLogInfo.SKILL_PARAM.INDEX_4,	// 山札の下に置いたカード番号
			};

			// フロー系
			private DeckToHand m_DeckToHand = new DeckToHand();
			private DeckToDeck m_DeckToDeck = new DeckToDeck ();

			// コンストラクタ
			public Strike()
			{
			}

			// 自身の生成
			public static SkillBase Create()
			{
				return new Strike();
			}

			// エフェクト再生判定
			public override bool IsPlayEffect()
			{
				return m_State == STATE.IN || m_State == STATE.CONNECT_WAITING;
			}

			// 直列実行か
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// The first call after the strike condition holds moves to EXEC_WAIT; EXEC_WAIT
				// keeps answering true until Start.
				if (m_State == STATE.NONE) {
					if(!IsEnableSkill(current_player, target_player)){
						return false;
					}
					// アタック中でなければ無効
					if( !IsExecuteStrikeSkill( state_info, current_player, target_player ) ){
						return false;
					}
					m_State = STATE.EXEC_WAIT;
					return true;
				}else if(m_State == STATE.EXEC_WAIT){
					return true;
				}else{
					// 自分のアタックカードかどうか判定
					if( current_player.AttackCard != null && current_player.AttackCard.UID == Info.UID ){
						// While a run is in progress, this card being the current attack card
						// reports false.
						return false;
					}
					if(m_State == STATE.RESULT_CHECK){
						Stop();
						return false;
					}
				}
				return true;
			}

			// スキルの実行
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log )
			{
				if( m_State == STATE.EXEC_WAIT ){
					// The active-turn player makes the choices; the other side waits for the log.
					m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.IN : STATE.CONNECT_WAITING;
					return true;
				}
				// Start from any other state drops back to NONE.
				Stop();
				return false;
			}
			// スキル効果更新処理
			public override bool Update(PhaseBase phase,  Player current_player, Player target_player )
			{
				bool is_end = false;
				switch (m_State) {
				case STATE.IN:
					// A fresh log is built for this run and filled in when the flows finish.
					PlayLogInfo = new PlayLogInfo (StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					m_DeckToHand.TypeClear ();
					m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
					m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
					m_DeckToHand.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_CHARA);
					// Zero is allowed, so both looked-at cards can go to the bottom.
					m_DeckToHand.SelectCardListFlow.MinNum = 0; // 0枚も可
					m_DeckToHand.SelectCardListFlow.MaxNum = SELECT_MAX_NUM;
					m_DeckToHand.SelectCardListFlow.HeadDrawNum = HEAD_DRAW_NUM;
					// 対象キャラを追加
					for (int i = 0; i < TARGET_CHARA_ID.Length; ++i) {
						m_DeckToHand.SelectCardListFlow.AddTargetCharaID (TARGET_CHARA_ID [i]);
					}
					m_DeckToHand.m_IsShuffle = false;

					// 処理開始
					m_DeckToHand.StartFlow (true, current_player, target_player);
					m_State = STATE.DECK_TO_HAND;
					break;
				case STATE.DECK_TO_HAND:
					// Reached both after local selection and after the replayed selection from
					// CONNECT_WAITING; is_play decides whether indices are written or read.
					if (m_DeckToHand.UpdateFlow (phase, StateInfo, Card.Info)) {
						// デッキから手札へ加えるカード
						bool is_play = PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo);
						int select_num = m_DeckToHand.m_SelectNum;
						if (is_play) {
							PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_DECK_NUM] = select_num;
							for (int i = 0; i < select_num; ++i) {
								PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_DECK_INDEX_1 + i] = m_DeckToHand.m_SelectIndex[i];
							}
						}
						// 残りのカードを下に置くカードの枚数
						int rest = current_player.Deck.GetRestNum (false);
						int select = (rest < HEAD_DRAW_NUM) ? rest : HEAD_DRAW_NUM;
						int to_tail_card_num = select - select_num;
						if (to_tail_card_num > 0) {
							m_DeckToDeck.TypeClear ();
							m_DeckToDeck.m_IsShuffle = false;
							// With two cards left the local player selects them through a NUM_NEED
							// flow on the top cards; on replay the indices come from the
							// SELECT_OTHER slots.
							if (to_tail_card_num > 1) {
								if(is_play){
									m_DeckToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_NEED);
									m_DeckToDeck.SelectCardListFlow.SetSelectType(SelectCardList.TYPE.HEAD_DRAW);
									m_DeckToDeck.SelectCardListFlow.NeedNum = to_tail_card_num;
									m_DeckToDeck.SelectCardListFlow.HeadDrawNum = to_tail_card_num;
								}else{
									m_DeckToDeck.m_SelectNum = to_tail_card_num;
									for (int i = 0; i < to_tail_card_num; ++i) {
										m_DeckToDeck.AddSelectIndex(PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_OTHER_INDEX_1 + i]);
									}
								}
								string msg = StringTable.Instance.GetText ("Battle_Confirm_Select_Insert_Tail");
								m_DeckToDeck.StartFlow (is_play, current_player, target_player, msg);
							} else {
								// 山札の先頭が確定なら見せずに消す
								List<CardInfo> deck_list = current_player.Deck.GetCard (CardInfo.POSITION.DECK);
								// With one card left the index is taken from the first deck entry
								// and the flow runs non-interactively with an empty message.
								if (deck_list.Count > 0) {
									m_DeckToDeck.m_SelectNum = to_tail_card_num;
									for (int i = 0; i < to_tail_card_num; ++i) {
										m_DeckToDeck.AddSelectIndex(deck_list.IndexOf(deck_list[0]));
									}
									m_DeckToDeck.StartFlow (false, current_player, target_player, string.Empty);
								} else {
									if (is_play) {
										PlayLog.Instance.AddLog (PlayLogInfo);
									}
									m_State = STATE.END;
								}
							}
							m_State = STATE.DECK_TO_TAIL;
						} else {
							if (is_play) {
								PlayLog.Instance.AddLog (PlayLogInfo);
							}
							m_State = STATE.END;
						}
					}
					break;
				case STATE.DECK_TO_TAIL:
					// Completion writes the tail indices after the hand indices and adds the
					// single log for this run.
					if (m_DeckToDeck.UpdateFlow (phase, StateInfo, Card.Info, false)) {
						bool is_play = PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo);
						int select_num = m_DeckToDeck.m_SelectNum;
						if (is_play) {
							for (int i = 0; i < select_num; ++i) {
								PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_OTHER_INDEX_1 + i] = m_DeckToDeck.m_SelectIndex [i];
							}
							PlayLog.Instance.AddLog (PlayLogInfo);
						}
						m_State = STATE.END;
					}
					break;
				case STATE.CONNECT_WAITING:
					// Outside PvP a skill log with NUM 0 is added on each pass before polling.
					if(!Setting.Instance.m_IsPvp){
						PlayLogInfo log_wait = new PlayLogInfo (StateInfo.Clone ());
						log_wait.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log_wait.LogType = PlayLogInfo.TYPE.SKILL;
						log_wait.Param [(int)PlayLogInfo.SKILL_PARAM.NUM] = 0; // ドロー枚数は0で初期化
						PlayLog.Instance.AddLog (log_wait);
					}
					// 待機
					if( ChessClock.Instance.IsStop() ){
						ChessClock.Instance.CountStart( Info.PlayerType );
					}
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if( log != null ){
						// ログ情報の設定
						ChessClock.Instance.StopTime();
						if( log.LogType == PlayLogInfo.TYPE.SKILL ){
							PlayLogInfo = log;
							m_DeckToHand.TypeClear ();
							// デッキから手札へ加えるカード
							int select_num = PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_DECK_NUM];
							// Rebuilds the hand selection from the received log, so DECK_TO_HAND
							// then also replays the tail step from the same log.
							m_DeckToHand.m_SelectNum = select_num;
							for (int i = 0; i < select_num; ++i) {
								m_DeckToHand.AddSelectIndex(PlayLogInfo.Param [(int)SKILL_PARAM_0646.SELECT_DECK_INDEX_1 + i]);
							}
							m_DeckToHand.m_IsShuffle = false;

							// 処理開始
							m_DeckToHand.StartFlow (false, current_player, target_player);
							m_State = STATE.DECK_TO_HAND;
						}else{
							// Other log types go to the phase and the wait continues.
							phase.CommonPlayLogSetting( log );
						}
					}
					break;
				case STATE.END:
					is_end = true;
					break;
				}
				return is_end;
			}

			// スキルの終了
			public override void Stop()
			{
				// No effect persists, so stopping only returns the state to NONE.
				m_State = STATE.NONE;
			}

			// スキルのリセット
			public override void Reset()
			{
				Stop();
			}
		}

		public class Evolution : DefaultEvolution
		{
			// ライフが2枚以下なら、山札から1枚を手札に加える。

			private const int DRAW_PARAM = 1;	// ドロー枚数
			private const int LIFE_BORDER = 2;	// ライフ境目

			// コンストラクタ
			public Evolution()
			{
			}

			// 自身の生成
			public static SkillBase Create()
			{
				Evolution skill = new Evolution();
				// Life border 2 and one card to hand, passed in that order to DefaultEvolution.
				skill.SetParam(LIFE_BORDER, DRAW_PARAM, TYPE.HAND);
				return skill;
			}
		}
	}
}
