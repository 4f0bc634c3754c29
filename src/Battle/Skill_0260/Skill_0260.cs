/*
 * Three skills for one card. Activated runs a per-frame state machine in the main phase: it
 * discards a hand card through HandToDrop, lets the owner pick matching character cards from the
 * drop zone, animates them and appends them to the hand. Attack only configures DefaultAttack
 * through SetParam. Evolution inserts a drop-zone pick of up to the draw count before handing
 * control to the DefaultEvolution flow. In both pickers the owning side writes its choices into
 * PlayLogInfo.Param, and the other side rebuilds the same cards from those indices in
 * CONNECT_WAITING.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	namespace Skill_0260
	{
		/*
		 * 手札を1枚捨て、
		 * ドロップゾーンにある対象キャラのカードを1枚手札に加える。
		 */
		public class Activated : SkillBase
		{
			//====================================================
			//【定数】
			//スクリプトパラメータ
			private enum SKILL_PARAM_0260
			{
				/// <summary>
				/// Indices into PlayLogInfo.Param: the discard index, the pick count and each
				/// picked card's drop-zone position are written here by the owning side and read
				/// back by the other side.
				/// </summary>
				SELECT_HAND_INDEX = 3,
				SELECT_NUM        = 4,
				/// <summary>
				/// Picked card i is stored at this index plus i, so more than one pick would also
				/// use the following slots.
				/// </summary>
				SELECT_CHARACTER_INDEX = 5,
			};

			/// <summary>
			/// Names matched with CardTable.IsContainChar against drop-zone cards to decide which
			/// cards may be picked.
			/// </summary>
			readonly string[] TARGET_CHARA_NAME = {"ベジータ"};
			private const int DROP_NUM = 1;
			private const int SELECT_NUM = 1;

			//実行状態
			private enum STATE
			{
				NONE,
				FADE,
				HAND_DROP,
				SELECT,
				SELECT_OUT,
				CONNECT_WAITING,
				FOCUS_UP,
				FOCUS_WAIT,
				HAND_MOVE,
				MOVE_WAIT,
				EXEC,
			};

			//スキル内部状態
			STATE m_State;
			StateInfo m_StateInfo;	//スキル開始時の状態
			int m_ExecTurn;			//スキル条件成立時のターン

			/// <summary>
			/// Sized by DROP_NUM, while the picked count indexes into it, so the number of picks
			/// must fit this length.
			/// </summary>
			Card[] m_SelectCard = new Card[DROP_NUM];	//選択カード
			int m_SelectNum;				//選択枚数

			/// <summary>
			/// Drives the discard step; it is started in FADE and polled in HAND_DROP.
			/// </summary>
			HandToDrop m_HandToDrop = new HandToDrop ();
			
			/*
			 * コンストラクタ
			 */
			public Activated() : base()
			{
			}

			public static SkillBase Create()
			{
				return new Activated ();
			}

			/*
			 * 効果発動条件
			 */
			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}

			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play (EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f);
			}

			public override bool IsPlayEffect()
			{
				return false;
			}

			//現在動作中のスキル
			public override bool IsRunning(Player current_player, Player target_player)
			{
				// Any state other than NONE counts as running, including the FOCUS_WAIT pause.
				if (m_State != STATE.NONE) {
					return true;
				}

				return false;
			}

			//スキルの発動判定
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				//ステート情報記録
				m_StateInfo = state_info;

				//メインフェイズ時、発動出来るか
				if (m_State == STATE.NONE) {
					//メインフェイズ
					if (state_info.Phase != StateInfo.PHASE.MAIN) {
						// The skill is ready only in the owner's main phase, with the card in the
						// HERO position and at least DROP_NUM hand cards. Every failing check
						// clears readiness through SetReady(false).
						return SetReady (false);
					}
					//カレントターン判定
					if (!IsCurrentTurn (state_info, current_player)) {
						return SetReady (false);
					}
					//発動可能判定
					if (!IsEnableSkill (current_player, target_player)) {
						return SetReady (false);
					}
					//ヒーローにいること
					if (Info.Position != CardInfo.POSITION.HERO) {
						return SetReady (false);
					}
					//...手札1枚以上
					if (current_player.HandCard.Count >= DROP_NUM) {
						//記録
						m_ExecTurn = state_info.Turn;
						// The turn is stored so the running branch below can compare it.
						m_StateInfo = state_info;
						//発動可能!
						return SetReady (true);
					}
				}
				else {
					// While a state is active, a call on a turn other than the recorded one
					// returns true without touching readiness. On the same turn it falls through
					// and clears readiness.
					if (m_ExecTurn != state_info.Turn) {
						//発動中
						return true;
					}
				}

				//発動失敗
				return SetReady (false);
			}

			/*
			 * スキルの演出を開始
			 */
			public override bool Start (Player current_player, Player target_player, PlayLogInfo log)
			{
				// Only a fresh start is accepted; calling Start while already running stops the
				// skill and returns false.
				if (m_State == STATE.NONE) {
					this.PlayLogInfo = log;
					m_State = STATE.FADE;
					// Readiness is cleared at once so the skill is not offered again while its
					// flow runs.
					SetReady (false);
					return true;
				}
				//中断
				else {
					Stop ();
				}

				return false;
			}

			//更新
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool result = false;

				switch(m_State){
					//カード選択前のフェード
				case STATE.FADE:
					//ログ
					bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					// When this side replays the other player's action, the discarded hand index
					// comes from the log instead of player input.
					if(!is_play_player_log){
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_HAND_INDEX];
					}
					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					Field.Instance.m_FieldUI.FadeIn (0.4f);
					// The log flag tells HandToDrop whether to take local input or use the preset
					// index.
					m_HandToDrop.StartFlow (is_play_player_log);
					m_State = STATE.HAND_DROP;
					break;

					//カード選択
				case STATE.HAND_DROP:
					//制御
					if (m_HandToDrop.UpdateFlow (Info, current_player)) {
						Field.Instance.m_FieldUI.FadeOut (null, 0.0f);

						//発動したプレイヤー側
						if (PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo)) {
							//対象枚数チェック
							int target_card_num = 0;
							// Counts how many target names have at least one card in the drop
							// zone, each name counting once. For example, one name with three
							// matching drop cards gives 1.
							for (int j = 0; j < TARGET_CHARA_NAME.Length; ++j) {
								int count = 0;
								for (int i = 0; i < current_player.DropCard.Count; ++i) {
									if (CardTable.IsContainChar (current_player.DropCard [i].CharaID, TARGET_CHARA_NAME [j], null)) {
										//1種指定なので
										++count;
										break;
									}
								}
								target_card_num += System.Math.Min (0x01, count);
							}

							//ログ
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;

							//条件固定
							Field.Instance.m_FieldUI.SetConfirmText (StringTable.Instance.GetText ("Battle_Confirm_Select_Target"));
							Field.Instance.m_FieldUI.SetConfirmWindowActive (true);

							//ドロップゾーン選択
							Field.Instance.m_SelectCardListFlow.TypeClear ();
							Field.Instance.m_SelectCardListFlow.SetSelectType (Battle.SelectCardList.TYPE.TARGET_CHARA);
							Field.Instance.m_SelectCardListFlow.SetSelectType (Battle.SelectCardList.TYPE.NUM_NEED);
							// Each name is added as a target. NeedNum below is the smaller of the
							// matching-name count and SELECT_NUM, so it is 0 when no matching card
							// is in the drop zone.
							for (int i = 0; i < TARGET_CHARA_NAME.Length; ++i) {
								Field.Instance.m_SelectCardListFlow.AddTargetCharaID (TARGET_CHARA_NAME [i], SELECT_NUM);
							}
							//選択数ぴったり
							Field.Instance.m_SelectCardListFlow.NeedNum = System.Math.Min (target_card_num, SELECT_NUM);
							Field.Instance.m_HandScrollList.End ();
							Field.Instance.m_FieldUI.SetNextButtonType (FieldUI.NEXT_TYPE.DECIDE);
							Field.Instance.m_SelectCardListFlow.In (phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP);
							m_State = STATE.SELECT;
						} else {
							// The non-owning side skips input and waits for the logged selection.
							m_State = STATE.CONNECT_WAITING;
						}
					}
					break;

					//ドロップゾーン
				case STATE.SELECT:
					//制御
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop ()) {
						// The chess clock runs for the owner only while the selection list is
						// open, and is stopped once the list reports it is done.
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart (Info.PlayerType);
					}
					if (Field.Instance.m_SelectCardListFlow.Update ()) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime ();
						Field.Instance.m_FieldUI.SetConfirmWindowActive (false);
						// The results are read in the Out callback, so the state stays SELECT
						// until the list has finished closing.
						Field.Instance.m_SelectCardListFlow.Out (() => {
							// Both slots are reset first, leaving -1 as the character index when
							// nothing is picked.
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX] = -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum ();
							PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_NUM] = m_SelectNum;
							for (int i = 0; i < m_SelectNum; ++i) {
								m_SelectCard [i] = Field.Instance.m_SelectCardListFlow.GetSelectCard (i);
								PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i] = m_SelectCard [i].Info.PosIndex;
							}
							if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
								// Only the owning side sends the log; the other side reads it in
								// CONNECT_WAITING.
								PlayLog.Instance.AddLog (PlayLogInfo);
							}
							m_State = STATE.FOCUS_UP;
						});
					}
					break;

					//対戦相手の移動 
				case STATE.CONNECT_WAITING:
					// Rebuilds the picks from the logged drop-zone positions. With a count of 0 it
					// goes straight to MOVE_WAIT and then EXEC.
					m_SelectNum = PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_NUM];
					if (m_SelectNum > 0) {
						for (int i = 0; i < m_SelectNum; ++i) {
							int drop_index = PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i];
							// Only positions are sent, so this relies on the drop zone having the
							// same order on both sides.
							m_SelectCard [i] = current_player.DropCard [drop_index].Card;
						}
						//演出
						m_State = STATE.FOCUS_UP;
					} else {
						m_State = STATE.MOVE_WAIT;
					}
					break;

					//フォーカス
				case STATE.FOCUS_UP:
					// Each picked card is reset, marked as a hand card under control and tweened
					// to the front.
					if (m_SelectNum > 0) {
						for (int i = 0; i < m_SelectNum; ++i) {
							m_SelectCard [i].Info.SkillReset ();
							m_SelectCard [i].Info.Position = CardInfo.POSITION.HAND;
							m_SelectCard [i].Info.SetState (CardInfo.STATE.CONTROL, true);
							// The move tween's callback sets HAND_MOVE. Until then the state is
							// FOCUS_WAIT, which has no case, so Update keeps returning false.
							m_SelectCard [i].SetMoveTween (new Vector3 (0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true, () => {
								m_State = STATE.HAND_MOVE;
							});
							m_SelectCard [i].SetRotateTween (new Vector3 (0.0f, 0.0f, 0.0f), 0.5f, 0.0f, false);
							m_SelectCard [i].SetScaleTween (new Vector3 (1.0f, 1.0f, 1.0f), 0.5f, 0.0f);
						}
						//待機
						m_State = STATE.FOCUS_WAIT;
					} else {
						// With no picks there is nothing to animate, so the skill finishes
						// directly.
						m_State = STATE.EXEC;
					}
					break;

					//手札移動 
				case STATE.HAND_MOVE:
					for (int i = 0; i < m_SelectNum; ++i) {
						m_SelectCard [i].Info.Position = CardInfo.POSITION.HAND;
						// Picked cards are appended to the hand, and every hand card is then
						// switched to MOVE so the hand layout animates to include them.
						current_player.AppendList (current_player.HandCard, m_SelectCard [i].Info);
					}
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						current_player.HandCard [i].SetState (CardInfo.STATE.CONTROL, false);
						current_player.HandCard [i].SetState (CardInfo.STATE.MOVE, true);
						current_player.HandCard [i].IsUpdateParam = true;
					}
					// The drop list is trimmed by the DROP position after the picked cards were
					// set to HAND, and the drop count shown is refreshed.
					current_player.TrimList (current_player.DropCard, CardInfo.POSITION.DROP);
					Field.Instance.DropParamUpdate (current_player.DropCard.Count, Info.PlayerType);
					m_State = STATE.MOVE_WAIT;
					break;

					//待機
				case STATE.MOVE_WAIT:
					{
						// Waits until no hand card is still in the MOVE state before finishing.
						bool move_stop = false;
						for (int i = 0; i < current_player.HandCard.Count; ++i) {
							if (current_player.HandCard [i].IsState (CardInfo.STATE.MOVE)) {
								move_stop = true;
								break;
							}
						}
						//全部の動作が停止したら次へ
						if (!move_stop) {
							m_State = STATE.EXEC;
						}
					}
					break;

					//終了
				case STATE.EXEC:
					// Update returns true only from here; Stop or Reset returns the state to NONE.
					result = true;
					break;
				}

				return result;
			}

			//スキルの演出を停止
			public override void Stop ()
			{
				//演出終了
				m_State = STATE.NONE;
			}

			//初期化
			public override void Reset ()
			{
				Stop ();
			}
		}


		/*
		 * 【T2-040 アタック　基本スキル】
		 * このターン、このカードのパワー値＋5000。
		 */
		public class Attack : DefaultAttack
		{
			private const int DRAW_PARAM = 1;		//カードを引く枚数
			private const int POWER_UP_PARAM = 5000;	//パワー値

			public Attack () : base ()
			{
			}

			public static SkillBase Create ()
			{
				Attack skill = new Attack ();

				// All behaviour comes from DefaultAttack configured with DRAW_PARAM,
				// POWER_UP_PARAM, the LEADER target type, 0 and the HAND draw type.
				skill.SetParam (
					DRAW_PARAM,
					POWER_UP_PARAM,
					DefaultAttack.TARGET_TYPE.LEADER, 
					0, 
					DefaultAttack.DRAW_TYPE.HAND);

				return skill;
			}
		}


		/*
		 * 【T2-040 進化　基本スキル】
		 * ドロップゾーンのカードを1枚まで選び、手札に加える。
		 */
		public class Evolution : DefaultEvolution
		{
			//====================================================
			//【定数】
			//スクリプトパラメータ
			private enum SKILL_PARAM_0260
			{
				/// <summary>
				/// Log slots for this skill start at 3, one lower than in Activated, with no
				/// discard-index slot.
				/// </summary>
				SELECT_NUM        = 3,
				SELECT_CHARACTER_INDEX = 4,
			};

			/// <summary>
			/// Sizes m_SelectCard and is passed to SetParam as the draw count.
			/// </summary>
			private const int DRAW_NUM = 1;
			private const int LIFE_BORDER = 3;

			protected enum SUB_STATE
			{
				DRAW,
				SELECT_DROP,
				CONNECT_WAITING,
				FOCUS_UP,
				FOCUS_WAIT,
				HAND_MOVE,
				MOVE_WAIT,
				EVOLUTION,
				EVOLUTION_WAIT,
			};


			SUB_STATE m_SubState;
			int m_SelectNum;				//選択枚数
			Card[] m_SelectCard = new Card[DRAW_NUM];	//選択カード
			/// <summary>
			/// Index of the picked card being animated. Picks move one at a time, looping through
			/// FOCUS_UP, HAND_MOVE and MOVE_WAIT until this reaches m_SelectNum.
			/// </summary>
			int m_MoveIndex;

			/*
			 * コンストラクタ
			 */
			public Evolution () : base ()
			{
			}

			public static SkillBase Create ()
			{
				Evolution skill = new Evolution ();

				skill.SetParam (
					LIFE_BORDER,
					DRAW_NUM,
					DefaultEvolution.TYPE.HAND
				);

				return skill;
			}

			//現在動作中のスキル
			public override bool IsRunning (Player current_player, Player target_player)
			{
				// Running while this class's sub-state has left DRAW or the base DefaultEvolution
				// state is not NONE.
				if ((m_SubState != SUB_STATE.DRAW) ||
				  (m_State != DefaultEvolution.STATE.NONE)) {
					return true;
				}

				return false;
			}

			/*
			 * スキルの演出を開始
			 */
			public override bool Start (Player current_player, Player target_player, PlayLogInfo log)
			{
				if (m_State == DefaultEvolution.STATE.NONE) {
					// Each start builds a new EvolutionFlow and a fresh queue copied from
					// m_DrawParamList, and resets m_MoveIndex so the card loop begins at the first
					// pick.
					m_EvolutionFlow = new PhaseBase.EvolutionFlow ();
					m_DrawParamQueue = new Queue<DefaultEvolution.DrawParam > (m_DrawParamList);
					PlayLogInfo = log;
					IsReady = false;
					m_MoveIndex = 0;
					m_State = DefaultEvolution.STATE.DRAW;
					return true;
				}

				return false;
			}

			//更新
			public override bool Update (PhaseBase phase, Player current_player, Player target_player)
			{
				switch(m_SubState){
				// The base state is held at NONE while the sub-states run. It is set to EVOLUTION
				// only later, to hand control to the base flow.
				case SUB_STATE.DRAW:
					{
						//ドロー
						m_State = DefaultEvolution.STATE.NONE;
						if(m_DrawParamQueue.Count > 0){
							// If the queue is empty, the previous m_DrawParam is kept.
							m_DrawParam = m_DrawParamQueue.Dequeue ();
						}

						//強制ドロー
						phase.SetActiveChoice(false);

						//ドロー枚数0なら行わない
						if(m_DrawParam.m_Card > 0){
							// An m_Card of 0 skips the pick. An empty drop zone also skips it, but
							// the owning side still logs a count of 0 and an index of -1.
							if(current_player.DropCard.Count > 0){
								//ドロップゾーン選択
								if (PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo)) {
									//プレイヤー入力
									Field.Instance.m_FieldUI.SetConfirmText (StringTable.Instance.GetText ("Battle_Confirm_Select_Target"));
									Field.Instance.m_FieldUI.SetConfirmWindowActive (true);
									Field.Instance.m_SelectCardListFlow.TypeClear ();
									Field.Instance.m_SelectCardListFlow.SetSelectType (Battle.SelectCardList.TYPE.NUM_MIN_MAX);
									// The owner may pick from 0 up to m_Card cards.
									Field.Instance.m_SelectCardListFlow.MaxNum = m_DrawParam.m_Card;
									Field.Instance.m_SelectCardListFlow.MinNum = 0;
									Field.Instance.m_HandScrollList.End ();
									Field.Instance.m_FieldUI.SetNextButtonType (FieldUI.NEXT_TYPE.DECIDE);
									Field.Instance.m_SelectCardListFlow.In (phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP);
									//選択中
									m_SubState = SUB_STATE.SELECT_DROP;
								}else{
									//相手の入力
									m_SubState = SUB_STATE.CONNECT_WAITING;
								}

							}else{
								//ドロップゾーン0枚の場合選択処理スキップ
								if (PlayLog.Instance.IsPlayPlayerLog (PlayLogInfo)) {
									//ログ
									PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_NUM] = 0;
									PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX] = -1;
								}
								m_SubState = SUB_STATE.EVOLUTION;
							}
						}else{
							//ドロー枚数0の時はスキップ
							m_SubState = SUB_STATE.MOVE_WAIT;
						}
					}
					break;

				case SUB_STATE.SELECT_DROP:
					//制御
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop ()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart (Info.PlayerType);
					}

					if (Field.Instance.m_SelectCardListFlow.Update ()) {
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime ();
						Field.Instance.m_FieldUI.SetConfirmWindowActive (false);
						Field.Instance.m_SelectCardListFlow.Out (() => {
							//ログ
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX] = -1;
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum ();
							PlayLogInfo.Param[(int)SKILL_PARAM_0260.SELECT_NUM] = m_SelectNum;
							for (int i = 0; i < m_SelectNum; ++i) {
								m_SelectCard [i] = Field.Instance.m_SelectCardListFlow.GetSelectCard (i);
								PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i] = m_SelectCard [i].Info.PosIndex;
							}
							m_SubState = SUB_STATE.FOCUS_UP;
						});
					}
					break;

					//対戦相手の移動 
				case SUB_STATE.CONNECT_WAITING:
					// The other player's picks are rebuilt from the logged drop-zone positions.
					// With a count of 0 it goes to MOVE_WAIT, where m_MoveIndex becomes 1, which
					// is not below 0, so it moves on to EVOLUTION.
					m_SelectNum = PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_NUM];
					if (m_SelectNum > 0) {
						for (int i = 0; i < m_SelectNum; ++i) {
							int drop_index = PlayLogInfo.Param [(int)SKILL_PARAM_0260.SELECT_CHARACTER_INDEX + i];
							m_SelectCard [i] = current_player.DropCard [drop_index].Card;
						}
						//演出
						m_SubState = SUB_STATE.FOCUS_UP;
					} else {
						m_SubState = SUB_STATE.MOVE_WAIT;
					}
					break;

					//フォーカス
				case SUB_STATE.FOCUS_UP:
					// Only the card at m_MoveIndex is animated. Its tween callback moves on to
					// HAND_MOVE, while FOCUS_WAIT, which has no case, waits.
					if (m_SelectNum > 0) {
						m_SelectCard [m_MoveIndex].Info.SkillReset ();
						m_SelectCard [m_MoveIndex].Info.SetState (CardInfo.STATE.CONTROL, true);
						m_SelectCard [m_MoveIndex].Info.Position = CardInfo.POSITION.HAND;
						m_SelectCard [m_MoveIndex].SetMoveTween (new Vector3 (0.0f, 0.0f, -300.0f), 0.5f, 0.0f, true, () => {
							m_SubState = SUB_STATE.HAND_MOVE;
						});
						m_SelectCard [m_MoveIndex].SetRotateTween (new Vector3 (0.0f, 0.0f, 0.0f), 0.5f, 0.0f, false);
						m_SelectCard [m_MoveIndex].SetScaleTween (new Vector3 (1.0f, 1.0f, 1.0f), 0.5f, 0.0f);

						//待機
						m_SubState = SUB_STATE.FOCUS_WAIT;
					} else {
						m_SubState = SUB_STATE.EVOLUTION;
					}
					break;

					//手札移動 
				case SUB_STATE.HAND_MOVE:
					current_player.AppendList (current_player.HandCard, m_SelectCard [m_MoveIndex].Info);
					for (int i = 0; i < current_player.HandCard.Count; ++i) {
						// Every hand card gets its new position and the new hand size, so the
						// layout accounts for the added card.
						current_player.HandCard [i].PosIndex = i;
						current_player.HandCard [i].PosNum = current_player.HandCard.Count;

						//移動中に追加
						current_player.HandCard [i].SetState (CardInfo.STATE.CONTROL, false);
						current_player.HandCard [i].SetState (CardInfo.STATE.MOVE, true);
					}
					current_player.TrimList (current_player.DropCard, CardInfo.POSITION.DROP);
					Field.Instance.DropParamUpdate (current_player.DropCard.Count, Info.PlayerType);
					m_SubState = SUB_STATE.MOVE_WAIT;
					break;

					//待機
				case SUB_STATE.MOVE_WAIT:
					{
						bool move_stop = false;
						for (int i = 0; i < current_player.HandCard.Count; ++i) {
							if (current_player.HandCard [i].IsState (CardInfo.STATE.MOVE)) {
								move_stop = true;
								break;
							}
						}
						//全部の動作が停止したら次へ
						if (!move_stop) {
							// Example with two picks: after index 0 finishes it becomes 1 and
							// loops to FOCUS_UP. After the second card it becomes 2, which reaches
							// m_SelectNum and moves on to EVOLUTION.
							++m_MoveIndex;
							if (m_MoveIndex >= m_SelectNum) {
								m_SubState = SUB_STATE.EVOLUTION;
							} else {
								m_SubState = SUB_STATE.FOCUS_UP;
							}
						}
					}
					break;

				case SUB_STATE.EVOLUTION:
					{
						//デフォルトの進化処理へ
						m_State = DefaultEvolution.STATE.EVOLUTION;
						// From here the base DefaultEvolution flow runs. EVOLUTION_WAIT has no
						// case, so this class does nothing more.
						m_SubState = SUB_STATE.EVOLUTION_WAIT;
					}
					break;
				}

				// The base Update is called every frame whatever the sub-state, and its result is
				// what this method returns.
				return base.Update (phase, current_player, target_player);
			}
		}
	}
}
