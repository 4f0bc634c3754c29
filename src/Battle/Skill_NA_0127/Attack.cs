/*
 * On attack, lets the player pick one rested energy card and make it active again, run as a state
 * machine that Update advances once per call. Start arms the machine at ENERGY_SELECT and sets
 * m_DefState to DRAW. Update then walks ENERGY_SELECT, ENERGY_SELECT_WAIT, ENERGY_SELECT_OUT,
 * ENERGY_MOVE and EXEC, and returns true only at EXEC. The picker is the shared
 * Field.Instance.m_SelectCardListFlow, and its Out callback stores the choice and moves the
 * machine to ENERGY_MOVE. Stop puts the machine back to NONE so a later attack can start it again.
 */
using UnityEngine;

namespace Battle.Skill_NA_0127
{
	// アタック時、自分の疲労状態のエネルギー1枚を選び、活性状態にする。

	public class Attack : DefaultAttack
	{
		private enum STATE
		{
			NONE,

			ENERGY_SELECT,
			ENERGY_SELECT_WAIT,		// 選択待ち
			/// <summary>
			/// Update has no case for this state, so the machine idles here until the Out callback
			/// sets ENERGY_MOVE.
			/// </summary>
			ENERGY_SELECT_OUT,
			ENERGY_MOVE,

			EXEC,
		};
		// パラメータインデックス[0始まり]
		protected enum SKILL_PARAM_0460 : int
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param that holds the chosen card's PosIndex, or -1 when no card
			/// was chosen.
			/// </summary>
			SELECT_INDEX		= 3,
		};
		// --------------------------------------------------
		private const int SELECT_NUM = 1;

		// ステート
		private STATE m_State;
		private Player m_CurrentPlayer;
		/// <summary>
		/// m_SelectNum and m_SelectCard are set only inside the Out callback, and only when the log
		/// belongs to the playing player; ENERGY_MOVE reads them.
		/// </summary>
		private int m_SelectNum = 0;
		private Card m_SelectCard = null;
		// --------------------------------------------------

		// コンストラクタ
		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack inst = new Attack();
			inst.SetParam(0,0, TARGET_TYPE.NONE, 0, DefaultAttack.DRAW_TYPE.HAND);
			return inst;
		}

		// 攻撃ができるか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// Once the skill is running it stays executable unless both the phase check and the
			// position check fail; before it runs, the decision goes to the base class with
			// m_DefState reset.
			if( m_State != STATE.NONE)
			{
				if(!IsCurrentBattlePhase(state_info,current_player)	// フェイズのチェック
				&&!IsEffectExitPos(Info))							// 残りぺージがスキルのポジションにあるかどうか
				{
					return false;
				}
			}else{
				// アタック実行前
				m_DefState = DefaultAttack.DEF_STATE.NONE;
				return base.IsExecute(state_info,current_player,target_player);
			}
			return true;
		}

		// スキルの発動
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			// Start arms only from NONE; a call in any other state stops the skill and reports
			// false.
			if(m_State == STATE.NONE){
				m_State = STATE.ENERGY_SELECT;
				m_DefState = DEF_STATE.DRAW;
				return true;
			}else{
				Stop();
				return false;
			}
		}

		// 更新
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			bool is_play_player = m_StateInfo.IsPlayPlayer();
			switch( m_State ){
			case STATE.ENERGY_SELECT:	// 表示
				{
					PlayLogInfo = new PlayLogInfo(StateInfo);
					PlayLogInfo.LogType	= PlayLogInfo.TYPE.SKILL;

					// エネルギー
					int rest_num = 0;
					// Clears both dim flags on every energy card so the list can show them, counts
					// the rested ones and flags each card for a display refresh.
					for(int i=0;i<current_player.EnergyCard.Count;i++){
						current_player.EnergyCard[i].SetState(CardInfo.STATE.DIM,false);
						current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM,false);
						if(current_player.EnergyCard[i].IsState(CardInfo.STATE.REST)){
							rest_num++;
						}
						current_player.EnergyCard[i].IsUpdateParam = true;		// パラメータ更新フラグ
					}
					// The picker opens only if at least one energy card is rested. For example,
					// with three energy cards all active, rest_num stays 0, the log gets -1 and
					// the machine goes straight to EXEC.
					if(rest_num > 0){
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// At most one card can be picked.
						Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_ENERGY_REST);// 選ぶカード
						Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.DECIDE);
						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY );
						
						Field.Instance.m_HandScrollList.End();					// スクロールバー無効
				
						m_State = STATE.ENERGY_SELECT_WAIT;
					}else{
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_INDEX ] = -1;
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						m_State = STATE.EXEC;
					}
				}
				break;
			case STATE.ENERGY_SELECT_WAIT:
				{
					// While waiting, the chess clock runs for the skill owner and is restarted if
					// it has stopped.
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
									// The index is reset to -1 before reading, so a confirm with
									// zero picks logs -1.
									PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_INDEX ] = -1;
									m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
									if(m_SelectNum >0){
										m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);
										// ログ格納
										PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_INDEX ] = m_SelectCard.Info.PosIndex;
									}
								}
								m_State = STATE.ENERGY_MOVE;
							}
						);
			
						// This is set right after Out is called, and the callback later overwrites
						// it with ENERGY_MOVE.
						m_State = STATE.ENERGY_SELECT_OUT;
					}
				}
				break;
			case STATE.ENERGY_MOVE:
				{
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
			
					// The log is added here, after the callback has filled in the index.
					if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo)){
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					// フラグを切り替え
					if(m_SelectNum > 0){
						m_SelectCard.Info.SetState(CardInfo.STATE.REST,false);
						m_SelectCard.Info.SetState(CardInfo.STATE.MOVE,true);
						m_SelectCard.Info.SkillReset();
					}
					Field.Instance.m_FieldUI.SetEnergyNumber(current_player.EnergyCard, Info.PlayerType );
					m_State  = STATE.EXEC;
				}
				break;
			case STATE.EXEC:			// 最後
				is_end = true;
				break;
			}
			return is_end;
		}

		public override void Stop()
		{
			base.Stop();
			// Returning to NONE lets IsExecute and Start treat the next attack as a fresh run.
			m_State = STATE.NONE;
		}
	}
}
