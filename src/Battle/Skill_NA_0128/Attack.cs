/*
 * On attack, draws one card and then lets the player pick up to two rested energy cards and make
 * them active. Start arms the machine at DRAW. Update first runs the DeckDrawToHand flow, then
 * opens the shared card picker, and the picker's Out callback records the picks and moves the
 * machine on to ENERGY_MOVE. The machine returns true only at EXEC, and Stop puts it back to NONE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_NA_0128
{
	// アタック時、カードを1枚引き、自分の疲労状態のエネルギーを2枚まで選び、活性状態にする。
	public class Attack : DefaultAttack
	{
		private enum STATE
		{
			NONE,

			DRAW,
			DRAW_WAIT,
	
			ENERGY_SELECT,
			ENERGY_SELECT_WAIT,		// 選択待ち
			/// <summary>
			/// Update has no case for this state; it idles until the Out callback sets ENERGY_MOVE.
			/// </summary>
			ENERGY_SELECT_OUT,
			ENERGY_MOVE,

			EXEC,
		};
		// パラメータインデックス[0始まり]
		protected enum SKILL_PARAM_0128 : int
		{
			/// <summary>
			/// Param slot holding how many cards were picked.
			/// </summary>
			SELECT_NUM	 		= 3,
			/// <summary>
			/// First of the consecutive index slots, one per pick: with two picks their PosIndex
			/// values go into slots 4 and 5.
			/// </summary>
			SELECT_INDEX_1		= 4,
		};

		// --------------------------------------------------
		private const int SELECT_NUM = 2;
		private const int DRAW_NUM = 1;
		// ステート
		private STATE m_State = STATE.NONE;	// ステート
		private Player m_CurrentPlayer;
		private int m_SelectNum = 0;
		/// <summary>
		/// The list is cleared and refilled in the Out callback, so it only ever holds the latest
		/// picks.
		/// </summary>
		private List<Card> m_SelectCard = new List<Card>();
		// --------------------------------------------------
		// ドロー
		private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		// --------------------------------------------------

		// コンストラクタ
		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack inst = new Attack();
			inst.SetParam(0,0,TARGET_TYPE.NONE, 0, DefaultAttack.DRAW_TYPE.HAND);
			return inst;
		}

		// スキルの発動
		public override bool Start(Player current_player,Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			if(m_State == STATE.NONE){
				m_State = STATE.DRAW;
				// The draw runs before the energy selection.
				m_DefState = DEF_STATE.DRAW;	// 活性化前にドローを行います
				return true;
			}else{
				Stop();
				return false;
			}
		}

		// 各スキルの発動
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			bool is_play_player = m_StateInfo.IsPlayPlayer();
			switch( m_State ){
			case STATE.DRAW:
				// Starts a flow that draws DRAW_NUM (1) card; the next state polls it until it
				// finishes.
				m_DeckDrawToHand.StartFlow(DRAW_NUM);
				m_State = STATE.DRAW_WAIT;
				break;
			case STATE.DRAW_WAIT:
				// UpdateFlow returns true when the draw is done, and only then does the machine
				// move on to the energy picker.
				if(m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player)){	// 処理が終わったら
					m_State = STATE.ENERGY_SELECT;	//その後処理して終了
				}
				break;
			// ------------------------------------------------------
			case STATE.ENERGY_SELECT:	// 表示
				{
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

					// エネルギー
					int rest_num = 0;
					// Clears both dim flags on every energy card, counts the rested ones and flags
					// each for a display refresh.
					for(int i=0;i<current_player.EnergyCard.Count;i++){
						current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM,false);
						current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM,false);
						if(current_player.EnergyCard[i].IsState(CardInfo.STATE.REST)){
							rest_num++;
						}
						current_player.EnergyCard[i].IsUpdateParam = true;		// パラメータ更新フラグ
					}
					// With no rested energy the picker is skipped, and the log records a count of
					// 0 with index -1.
					if(rest_num > 0){

						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// Up to two cards can be picked; fewer, including zero, can be confirmed.
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);// 選ぶカード
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
						
						Field.Instance.m_HandScrollList.End();					// スクロールバー無効
						m_State = STATE.ENERGY_SELECT_WAIT;
					}else{
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
							PlayLogInfo.Param[ (int)SKILL_PARAM_0128.SELECT_NUM ] = 0;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0128.SELECT_INDEX_1 ] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.ENERGY_SELECT_WAIT:
				{
					// Restarts the owner's chess clock if it has stopped while the choice is
					// pending.
					if(SingletonMonoBehaviour<ChessClock>.Instance.IsStop()){
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					// 入力待ち
					if(Field.Instance.m_SelectCardListFlow.Update()){
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						Field.Instance.m_SelectCardListFlow.Out(
							()=>{
								if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
									// ログ格納
									m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
									PlayLogInfo.Param[ (int)SKILL_PARAM_0128.SELECT_NUM ] = m_SelectNum;
									m_SelectCard.Clear();
									for(int i=0;i<m_SelectNum;i++){
										m_SelectCard.Add(Field.Instance.m_SelectCardListFlow.GetSelectCard(i));
										// Each pick i writes its PosIndex into slot SELECT_INDEX_1
										// + i.
										PlayLogInfo.Param[ (int)SKILL_PARAM_0128.SELECT_INDEX_1 + i ] = m_SelectCard[i].Info.PosIndex;
									}
								}
								m_State = STATE.ENERGY_MOVE;
							}
						);

						// The callback later replaces this with ENERGY_MOVE.
						m_State = STATE.ENERGY_SELECT_OUT;
					}
				}
				break;
			case STATE.ENERGY_MOVE:
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);

					// The log is added after the callback has filled in the count and indices.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					// フラグを切り替え
					if(m_SelectNum > 0){
						// Each picked card loses REST, gains MOVE and has its skills reset.
						foreach(Card card in m_SelectCard){
							card.Info.SetState(CardInfo.STATE.REST, false);
							card.Info.SetState(CardInfo.STATE.MOVE, true);
							card.Info.SkillReset();
						}
					}
					// Refreshes the energy counter shown for the owner.
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, Info.PlayerType );
							m_State = STATE.EXEC;
				}
				break;
			// --------------------------------------------------
			case STATE.EXEC:			// 最後
				is_end = true;
				break;
			}
			return is_end;
		}

		// スキル終了
		public override void Stop()
		{
			base.Stop();
			m_State = STATE.NONE;
		}
	}
}
