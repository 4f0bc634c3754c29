/*
 * One energy card goes to the drop zone, and then at most one drop-zone card goes to the battle
 * zone: a card with Cost at most 1, no skills and the フリーザ軍 feature. If the battle zone would go
 * over Defines.CHARA_PLACE_MAX, characters are dropped first. The skill can only start in the
 * owner's main phase, with this card in the hero area and at least one energy card. Local play
 * runs ENERGY_IN → ENERGY_SELECT → DROP_IN → DROP_SELECT → BATTLE_DROP_CHECK ⇄ BATTLE_DROP → PLACE
 * → EXEC and writes each choice into PlayLogInfo.Param. Replay runs CONNECT_WAITING → CONNECT_MOVE
 * → BATTLE_DROP_CHECK and reads the same slots back. The *_SELECT_OUT states have no case in
 * Update, so the selection-list callbacks must move the state on.
 */
using UnityEngine;
using System;
using Battle;

//--------------------------------------------------------------------------------------
// ＜スキル概要＞
//  起動Ｍ：エナジーゾーンのカード１枚をドロップし、ドロップゾーンのレベル１以下でスキルなしの
//  「フリーザ軍」１枚をバトルゾーンに置く
//--------------------------------------------------------------------------------------
/* ※CardTable.xlsのスキル仕様にコメントがあるのでそちらを参照すること！
   カードIDや所有プレイヤなどを特定しなくても動くように作られているため、
   しがみなどで別のカードを動かした時も、きちんと動くように参照するカードを
   現在のステートから毎回取得する必要あり
*/
namespace Battle.Skill_0287
{
    //--------------------------------------------------------------------------------------
    //  ＜Activated_Mainクラス＞ ：特定カードのスキル１種類分を実装
    //--------------------------------------------------------------------------------------
    public class Activated_Main : SkillBase
    {
		//  スキルパラメータ
		public enum SKILL_PARAM_0287 : int
		{
			/// <summary>
			/// Slot indices in PlayLogInfo.Param; the local run writes them and replay reads them,
			/// so both sides depend on these values.
			/// </summary>
			SELECT_ENERGY_INDEX             = 3,    // 選択した要素カードのエナジーゾーンでのインデックス
			SELECT_NUM						= 4,	// 選択した対象カードの枚数
			SELECT_CHARACTER_INDEX			= 5,	// 選択した対象カードのインデックス
			/// <summary>
			/// Holds how many battle-zone characters exceed CHARA_PLACE_MAX once the chosen card is
			/// added.
			/// </summary>
			SELECT_DROP_NUM					= 6,	// ドロップ必要数	
			SELECT_DROP_INDEX				= 7,	// ドロップ選択カードのインデックス
		}

        // 定数
		private const int DROP_NUM		= 1;		// ドロップ枚数
		/// <summary>
		/// Caps the drop-zone pick: NeedNum is the smaller of this and the eligible count, so 3
		/// eligible cards give 1 and none give 0.
		/// </summary>
		private const int SELECT_NUM	= 1;		// 拮抗させられるカードの枚数
		/// <summary>
		/// Compared with Cost using &lt;=, and also given to the selection list as
		/// TargetLevelBorder.
		/// </summary>
		private const int LEVEL_BORDER	= 1; // ドロップカードのレベルボーダー

        //  ステート遷移
        private enum STATE
        {
            /// <summary>
            /// IsRunning treats every value other than NONE as running; EXEC keeps that state after
            /// finishing until Stop.
            /// </summary>
            NONE = 0,
			CONNECT_WAITING,
			CONNECT_MOVE,
			ENERGY_IN,
			ENERGY_SELECT,
			ENERGY_SELECT_OUT,
			DROP_IN,
			DROP_SELECT,
			DROP_SELECT_OUT,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			PLACE,			// 対象カードをバトルゾーンに置く
            EXEC,           // 起動メイン効果
        }

        //  メンバ変数
        private STATE           m_State;        // 現在のステート
        private int             m_ExecTurn;     // 効果発動時のターン数
		private StateInfo		m_StateInfo;	// ステートインフォ
		/// <summary>
		/// The energy card moving to the drop zone during replay.
		/// </summary>
		private Card			m_SelectCardEtoD;
		/// <summary>
		/// During local energy selection this briefly holds the energy card, then the drop-zone
		/// selection overwrites it with the card to place.
		/// </summary>
		private Card			m_SelectCard;
		/// <summary>
		/// 0 or 1; 0 means PLACE and EXEC place nothing.
		/// </summary>
		private int				m_SelectNum;
		private int				m_DropNum;		// ドロップ枚数
		/// <summary>
		/// Read only in replay, as the battle-zone drop index passed to BattleToDrop.
		/// </summary>
		private int				m_DropIndex = 0;	// 強制ドロップに選択されたカードのインデックス
		/// <summary>
		/// Set to the overflow in BATTLE_DROP_CHECK and increased after each finished drop; the
		/// loop itself re-checks the battle-zone count.
		/// </summary>
		private int				m_DropCnt;		// ドロップ枚数
		/// <summary>
		/// One flow object kept for the skill's lifetime and restarted for each drop.
		/// </summary>
		private BattleToDrop	m_BattleToDrop = new BattleToDrop();

        //--------------------------------------------------------------------------------------
        //  ＜Create＞ ：スキルクラス生成
        //  【戻り値】(SkillBase)           スキルクラスインスタンス
        //--------------------------------------------------------------------------------------
        public static SkillBase Create()
        {
            return new Activated_Main();
        }

		//--------------------------------------------------------------------------------------
		//  ＜IsPlayEffect＞ ：スキルエフェクト再生確認
		//  【戻り値】bool    再生確認(true=効果再生中, false=効果再生終了)
		//--------------------------------------------------------------------------------------
		public override bool IsPlayEffect()
		{
			// Only ENERGY_IN, the first state of local play, is reported as an effect still
			// playing.
			if( m_State == STATE.ENERGY_IN ) { return true; }

			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜GetSkillType＞ ：スキルタイプ取得
		//  【戻り値】(SKILL_TYPE)  スキルタイプ
		//--------------------------------------------------------------------------------------
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }

		//--------------------------------------------------------------------------------------
		//  ＜PlaySkillEffect＞ ：スキルオーラ再生
		//--------------------------------------------------------------------------------------
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}

		//--------------------------------------------------------------------------------------
		//  ＜IsRunning＞ ：スキル動作中取得
		//  【引　数】Player  current_player(自プレイヤ)
		//  【引　数】Player  target_player(対戦相手プレイヤ)
		//  【戻り値】bool    動作中確認(true=動作中, false=非動作中)
		//--------------------------------------------------------------------------------------
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ) { return true; }

			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜IsExecute＞ ：スキル発動確認
		//  【引　数】StateInfo  state_info(フェイズステート情報)
		//  【引　数】Player     current_player(自プレイヤ)
		//  【引　数】Player     target_player(対戦相手プレイヤ)
		//  【戻り値】bool       発動確認(true=発動する, false=発動しない)
		//--------------------------------------------------------------------------------------
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// Stored before the checks so it reflects the latest phase state.
			m_StateInfo = state_info;

			//  効果発動判定
			if( m_State == STATE.NONE )
			{
				//  効果発動条件
				if (!IsEnableSkill(current_player, target_player)) { return SetReady(false); }

				//  自分のターンで
				if (!IsCurrentTurn(state_info, current_player)) { return SetReady(false); }

				//  このカードがヒーローエリアにあり
				if (Info.Position != CardInfo.POSITION.HERO) { return SetReady(false); }

				//  メインフェイズで
				if (state_info.Phase != StateInfo.PHASE.MAIN) { return SetReady(false); }

				//  エナジーゾーンに、要素が置いてあり
				if ( current_player.EnergyCard.Count < 1 ) { return SetReady(false); }

				  // Recorded only when every activation condition holds.
				  m_ExecTurn = state_info.Turn;

				return SetReady(true);
			}
			//  スキル効果終了待ち
			else
			{
				// While running, the result comes from SetReady(false) until the turn ends; after
				// that it returns true.
				if (!IsEndTurn(state_info)) { return SetReady(false); }
			}

			return true;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Start＞ ：スキル効果発動
		//  【引　数】Player      current_player(自プレイヤ)
		//  【引　数】Player      target_player(対戦相手プレイヤ)
		//  【戻り値】bool        発動結果(true=発動, false=未発動)
		//--------------------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			//  効果発動開始
			if( m_State == STATE.NONE )
			{
				SetReady(false);

				// The log has to be set before IsPlayPlayerLog decides between the local path
				// (ENERGY_IN) and the replay path (CONNECT_WAITING).
				PlayLogInfo = log;	// プレイログデータ登録

				// 自分の操作ならエナジー選択へ、ログ再現ならログの内容で処理するステートへ
				m_State = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ? STATE.ENERGY_IN : STATE.CONNECT_WAITING;

				return true;
			}

			// A Start call while running stops the skill and reports that it did not start.
			Stop();

			return false;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Update＞ ：更新処理
		//  【引　数】PhaseBase   phase(フェイズステート基本クラス)
		//  【引　数】Player      current_player(自プレイヤ)
		//  【引　数】Player      target_player(対戦相手プレイヤ)
		//  【戻り値】bool        処理結果(true=動作終了, false=動作中)
		//--------------------------------------------------------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			//  更新処理
			bool is_fin = false;
			switch( m_State )
			{
				// ログの内容で処理する
				case STATE.CONNECT_WAITING:

					// 相手のレスポンス
					for (int i = 0; i < DROP_NUM; i++)
					{
						// Reads the logged energy index; if it is out of range, nothing is moved
						// and the skill jumps to EXEC with no card to place.
						int _ei = PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_ENERGY_INDEX + i];

						if( _ei < 0 || _ei >= current_player.EnergyCard.Count )
						{
							m_SelectNum = 0;
							m_State = STATE.EXEC;
							return is_fin;
						}

						m_SelectCardEtoD = current_player.EnergyCard[_ei].Card;

						m_SelectCardEtoD.Info.Position		= CardInfo.POSITION.DROP;
						// Placed after the existing drop cards; with 4 already there, the energy
						// card gets index 4.
						m_SelectCardEtoD.Info.PosIndex		= current_player.DropCard.Count + i;
						m_SelectCardEtoD.Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCardEtoD.Info.SetState(CardInfo.STATE.HIDE,    false);
						m_SelectCardEtoD.Info.SetState(CardInfo.STATE.MOVE,    true);
					}

					m_State = STATE.CONNECT_MOVE;
					break;

				// 排除カードドロップへの移動処理
				case STATE.CONNECT_MOVE:
					// 移動終わるまで
					if( m_SelectCardEtoD.Info.IsState(CardInfo.STATE.MOVE) ) { break; }

					// カードインフォのドロップへ移動
					current_player.AppendList(current_player.DropCard, m_SelectCardEtoD.Info);

					// フィールドのドロップ枚数を更新
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

					// Energy is trimmed only after the card is appended to the drop list, which
					// matches the local path.
					current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, current_player.HeroCard.PlayerType);

					// The logged index is the chosen card's PosIndex in the drop zone, so it is
					// checked against DropCard.Count; an invalid index places nothing.
					m_SelectNum = PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_NUM];

					if( m_SelectNum > 0 )
					{
						int _i = PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_CHARACTER_INDEX];

						if( _i >= 0 && _i < current_player.DropCard.Count )
						{
							m_SelectCard = current_player.DropCard[_i].Card;
						}
						else
						{
							m_SelectNum = 0;
						}
					}

					// m_DropIndex is loaded only when an overflow drop was logged; otherwise it
					// keeps its earlier value, starting at 0.
					int _n = PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_NUM];

					if( _n > 0 )
					{
																m_DropIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_INDEX];
					}

					// Reset before BATTLE_DROP_CHECK recomputes it.
					m_DropCnt		= 0;

					m_State = STATE.BATTLE_DROP_CHECK;
					break;


				//  ドロップゾーンのフリーザ軍カードを選択
				case STATE.DROP_IN:

					//  対象選択
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
					// Shows the target-selection prompt until DROP_SELECT finishes.
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

					int _num = 0;

					// Counts eligible drop cards with the same three filters the selection list
					// applies, so NeedNum never asks for more cards than exist.
					for( int i = 0; i < current_player.DropCard.Count; i ++ )
					{
						if( current_player.DropCard[i].Cost <= LEVEL_BORDER && IsNonSkill( current_player.DropCard[i] ) && CardTable.IsFeatureFurizaGun( current_player.DropCard[i].FeatureID ) )
						{
							_num ++;
						}
					}

					//  選択リスト初期化
					Field.Instance.m_SelectCardListFlow.TypeClear();

					//  選択タイプ
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					// These types, together with the feature and level settings below, restrict
					// the list to cards that are フリーザ軍, within the level border and without
					// skills.
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
					//  選択枚数
					Field.Instance.m_SelectCardListFlow.NeedNum = Math.Min(_num, SELECT_NUM);
					//  フィルター項目追加
					Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "フリーザ軍" );
					Field.Instance.m_SelectCardListFlow.TargetLevelBorder = LEVEL_BORDER;
					//  選択イン
					Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP, null );

					// Local play waits in DROP_SELECT for the player's choice.
					m_State = STATE.DROP_SELECT;
					break;

				//  ドロップ対象カードの選択待ち
				case STATE.DROP_SELECT:

					// The owner's clock runs while they choose and stops again once the selection
					// completes.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					//  ドロップ対象カードの選択待ち
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						//  対象選択枠OFF
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						//  選択アウト
						Field.Instance.m_SelectCardListFlow.Out( () => 
						{
							// The slots are cleared to 0 and -1 first, so a run with no pick or no
							// overflow still logs definite values.
							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_NUM]			= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_CHARACTER_INDEX]	= -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_INDEX]	= -1;


							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();

							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_NUM] = m_SelectNum;
							if( m_SelectNum > 0 )
							{
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);

								// The index logged is the card's drop-zone PosIndex, which replay
								// then uses as an index into DropCard.
								PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_CHARACTER_INDEX] = m_SelectCard.Info.PosIndex;
							}



							// The overflow is stored for the log; if the battle zone already holds
							// CHARA_PLACE_MAX characters and one card was picked, it is 1.
							if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_NUM] = ( m_SelectNum + current_player.CharacterCard.Count ) - Defines.CHARA_PLACE_MAX;
							}

							m_DropCnt		= 0;

							// DROP_SELECT_OUT, set below, has no case in Update, so progress
							// depends on this callback setting BATTLE_DROP_CHECK.
							m_State = STATE.BATTLE_DROP_CHECK;
						}
						);

						m_State = STATE.DROP_SELECT_OUT;
					}
					break;

				// Local play starts here with a selection of exactly DROP_NUM energy cards.
				case STATE.ENERGY_IN:

					//  ドロップ選択
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Drop"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

					//  選択リスト初期化
					Field.Instance.m_SelectCardListFlow.TypeClear();

					//  選択タイプ
					Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
					//  選択枚数
					Field.Instance.m_SelectCardListFlow.NeedNum = DROP_NUM;
					//  選択イン
					Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );

					// Closes the hand scroll list so it does not overlap the selection.
					Field.Instance.m_HandScrollList.End();

					m_State = STATE.ENERGY_SELECT;
					break;

				//  ドロップ対象カードの選択待ち
				case STATE.ENERGY_SELECT:

					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					//  カード対象選択
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

						//  選択枠OFF
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						//  選択アウト
						Field.Instance.m_SelectCardListFlow.OutDrop( () => 
						{
							// Takes the picked card and logs its energy-zone index in the single
							// SELECT_ENERGY_INDEX slot.
							for( int i = 0; i < DROP_NUM; i ++ )
							{
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
								PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_ENERGY_INDEX]	= Field.Instance.m_SelectCardListFlow.GetSelectCardIndex(i);
							}
							//  カードインフォのドロップへ移動。

							current_player.AppendList(current_player.DropCard, m_SelectCard.Info);

							// The drop count shown on the field is updated before the energy list
							// is trimmed.
							Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

							current_player.TrimList(current_player.EnergyCard, CardInfo.POSITION.ENERGY);

							Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard.Count, current_player.HeroCard.PlayerType);


							// Like DROP_SELECT_OUT, ENERGY_SELECT_OUT idles until this callback
							// moves on to DROP_IN.
							m_State = STATE.DROP_IN;
						} 
						);

						m_State = STATE.ENERGY_SELECT_OUT;
					}
					break;

				//  ドロップ対象カードの排除処理
				case STATE.BATTLE_DROP_CHECK:

					// Re-checked after each finished BATTLE_DROP, so drops repeat while the
					// selection plus the battle zone still exceeds CHARA_PLACE_MAX.
					if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					{
						m_DropCnt = ( m_SelectNum + current_player.CharacterCard.Count ) - Defines.CHARA_PLACE_MAX;

						//  自分の操作
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// Local play starts the flow with true and index 0, while replay
							// passes false and the logged m_DropIndex.
							m_BattleToDrop.StartFlow( true, 			0, 	StateInfo.IsBattleChange, false, false );
						}
						//  ログ再現
						else
						{
							m_BattleToDrop.StartFlow( false, 	m_DropIndex, 	StateInfo.IsBattleChange, false, false );
						}

						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.PLACE;
					}
					break;

				//  ドロップ対象カードの排除処理
				case STATE.BATTLE_DROP:

					if( m_BattleToDrop.UpdateFlow( Info, current_player ) == true )
					{
						//  選択したインデックスをログに記録
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// Only one slot exists, so the index of the latest drop is the one
							// logged.
							PlayLogInfo.Param[(int)SKILL_PARAM_0287.SELECT_DROP_INDEX]	= m_BattleToDrop.m_DropIndex;
						}

						m_DropCnt ++;

						m_State = STATE.BATTLE_DROP_CHECK;
					}

					break;

				case STATE.PLACE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// The log is added here, after the energy, target and drop indices are all in
					// Param.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					if( m_SelectNum > 0 )
					{
						// カード選択フラグをリセット カード移動中は選択されないように
						m_SelectCard.Info.AddActionLog(Info, CardInfo.ACT_TYPE.PLACE_BATTLE);
						// Control is turned off while the card moves, so it can't be selected
						// mid-move.
						m_SelectCard.Info.SetState(CardInfo.STATE.CONTROL, false);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,    true);
						m_SelectCard.Info.Position		= CardInfo.POSITION.CHARACTER;
						// The card takes the next battle-zone index, and PosNum counts it in; with
						// 2 characters, the new card gets index 2 and PosNum 3.
						m_SelectCard.Info.PosIndex		= current_player.CharacterCard.Count;
						m_SelectCard.Info.PosNum			= current_player.CharacterCard.Count + m_SelectNum;

						// The placed card's skills are reset as it enters the battle zone.
						m_SelectCard.Info.SkillReset();

						// カードインフォのキャラクターへ移動
						current_player.AppendList(current_player.CharacterCard, m_SelectCard.Info);
					}

					// フィールドのドロップ枚数を更新
					current_player.TrimList(current_player.DropCard, CardInfo.POSITION.DROP);
					// The drop list is trimmed and its count updated even when nothing was placed.
					Field.Instance.DropParamUpdate(current_player.DropCard.Count, current_player.HeroCard.PlayerType);

					m_State = STATE.EXEC;
					break;

				//  起動メイン効果実行
				case STATE.EXEC:
					if( m_SelectNum > 0 )
					{
						// Waits for the placed card to finish moving before the aura and sound
						// play.
						if( m_SelectCard.Info.IsState(CardInfo.STATE.MOVE) ) { break; }

						EffectManager.Instance.Play(EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.gameObject, m_SelectCard.GetCardEffectRot());
																			DSM.Play("SE", "18_cardset");

					}

					// Finishing leaves the state at EXEC; IsExecute then waits for the turn to
					// end.
					is_fin = true;
					break;
			}

            return is_fin;
        }

		//--------------------------------------------------------------------------------------
		//  ＜Stop＞ ：強制停止処理
		//--------------------------------------------------------------------------------------
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		//--------------------------------------------------------------------------------------
		//  ＜Reset＞ ：リセット処理
		//  このクラスの開放を行う際に必ず呼ばれます。
		//  スキル動作処理中にバッファや状態変化を投与した場合は、その処理も
		//  このタイミングで破棄してください。
		//--------------------------------------------------------------------------------------
        public override void Reset()
		{
			// No power or status change is applied, so resetting only returns the state to NONE.
			Stop();
		}

    }	// Activated_Mainクラス

} // Battle.Skill_0287
