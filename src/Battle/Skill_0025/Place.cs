/*
 * Runs a placement skill. After the owner confirms, it draws one card from life into hand, then
 * adds 1 Strike to the card and a 5000 field power boost. IsExecute arms it on placement and
 * becomes true again while it is in EXEC once the turn ends or the card leaves its effect
 * position; Start then calls Stop, which removes both bonuses. From PLACE, Start goes to FADE for
 * the playing player and to CONNECT_WAITING for the other side. The other side follows the logged
 * SELECT_CONFIRM choice.
 */
using UnityEngine;

namespace Battle.Skill_0025
{
	//「ゲームの"朝飯"はいつもオレンジだからな……」のスキル処理
	public class Place : DefaultPlace
	{
		//上昇するパワー値
		private const int POWER_UP_PARAM = 5000;
		//上昇するストライク値
		private const int STRIKE_UP_PARAM = 1;

		//処理用引数
		private STATE m_State = STATE.NONE;

		//ローカル変数
		private Player m_CurrentPlayer = null;

		//一時依存用変数
		private StateInfo m_StateInfo = null;
		/// <summary>
		/// The life draw is started in LIFE_DRAW and polled in UP_PARAM until it finishes.
		/// </summary>
		private LifeDrawToHand m_LifeDrawToHand = new LifeDrawToHand();

		public Place(){}

		public static SkillBase Create()
		{
			return new Place();
		}

		//スキルを実行できるか
		protected override bool IsSkillExecute()
		{
			//メイン配置じゃなかった場合
			if(IsPlaceSkill(StateInfo) == false){ return false; }
			return true;
		}

		//演出再生中か
		protected override bool IsPlayEffectState()
		{
			// True only in FADE and CONNECT_WAITING, the first Update state on each path.
			return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
		}

		//処理に入る条件を満たしているか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				if(IsPlaceSkill(state_info) == false){ return false; }
				m_State = STATE.PLACE;
				// The context is saved only when the skill arms. FADE and CONNECT_WAITING build
				// their logs from it.
				m_StateInfo = state_info;
				return true;
			}
			else if(m_State == STATE.PLACE){ return true; }
			else if(m_State == STATE.EXEC)
			{
				//ターンが終わったら失敗
				if(IsEndTurn(state_info) == true || IsEffectExitPos(Info) == true)
				{
					// While EXEC, the skill is entered again only at turn end or when the card
					// leaves its effect position, so that Start can undo the bonuses.
					return true;
				}
			}
			return false;
		}

		//初回処理
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			if(m_State == STATE.PLACE)
			{
				//飛ばす
				m_State = (m_StateInfo.IsPlayPlayer()) ? STATE.FADE : STATE.CONNECT_WAITING;
				return true;
			}
			else if(m_State == STATE.EXEC)
			{
				// Because the state is EXEC, Stop takes away the Strike and power that were added,
				// then sets END.
				Stop();
				return false;
			}
			return false;
		}

		//更新
		public override bool Update(PhaseBase phase,Player current_player, Player target_player)
		{
			bool is_next = false;
			switch(m_State)
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.SetNextButtonType(FieldUI.NEXT_TYPE.INVALID);
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					// A fresh skill log built from the saved context. LIFE_DRAW or CANCEL
					// completes it.
					PlayLogInfo = new PlayLogInfo(m_StateInfo);
					PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					m_State = STATE.CONFIRM;
					break;
				
				case STATE.CONFIRM:
					//OKの場合
					Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
					Field.Instance.m_FieldUI.SetConfirmWindowActive(true);
					Field.Instance.m_FieldUI.SetConfirmButtonActive(true);
					if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(Info.PlayerType); }
					Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(
						()=>
						{
							ChessClock.Instance.StopTime();
							Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
							m_State = STATE.CANCEL;
						}
					);
					Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack(
						()=>
						{
							//これ以外の状態なら確認ボタンを無効にする
							ChessClock.Instance.StopTime();
							// Acts only while the state is still before LIFE_DRAW. For example,
							// CONFIRM_WAIT passes, but a later press while in UP_PARAM does
							// nothing, so the draw cannot start twice.
							if(m_State < STATE.LIFE_DRAW)
							{
								Field.Instance.m_FieldUI.FadeOut(null, 0.2f);
								m_State = STATE.LIFE_DRAW;
							}
						}
					);

					m_State = STATE.CONFIRM_WAIT;
					break;

				case STATE.LIFE_DRAW:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					// Only the playing player logs YES. The other side reaches LIFE_DRAW from its
					// log and does not log again.
					if(m_StateInfo.IsPlayPlayer() == true)
					{
						PlayLogInfo.Param[(int)SKILL_PARAM_0025.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
						PlayLog.Instance.AddLog(PlayLogInfo);
					}
					//ライフからドロー
					m_LifeDrawToHand.StartFlow(1);
					m_State = STATE.UP_PARAM;
					break;

				case STATE.UP_PARAM:
					// The bonuses are applied only after the draw flow finishes. The state then
					// stays EXEC, so Stop knows there is something to undo.
					if(m_LifeDrawToHand.UpdateFlow(phase, current_player, target_player))
					{
						//ストライク値
						Info.Strike += STRIKE_UP_PARAM;
						CommonFieldPowerUp(current_player, POWER_UP_PARAM);
						m_State = STATE.EXEC;
					}
					break;

				case STATE.CANCEL:
					Field.Instance.m_FieldUI.SetConfirmButtonActive(false);
					Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
					//すでにPlayLogは決まってる
					PlayLogInfo.Param[(int)SKILL_PARAM_0025.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog(PlayLogInfo);
					m_State = STATE.END;
					break;

				case STATE.CONNECT_WAITING:
					//敵処理
					//オンラインはサーバーから受け取る
					if(Setting.Instance.m_IsPvp == false)
					{
						PlayLogInfo new_log = new PlayLogInfo(m_StateInfo.Clone());
						new_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						new_log.LogType = PlayLogInfo.TYPE.SKILL;
						//確認に答えない場合
						new_log.Param[(int)SKILL_PARAM_0025.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog(new_log);
					}
					if(ChessClock.Instance.IsStop()){ ChessClock.Instance.CountStart(Info.PlayerType); }
					PlayLogInfo log = PlayLog.Instance.GetLog();
					if(log != null)
					{
						ChessClock.Instance.StopTime();
						//スキルの場合
						if(log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							// YES repeats the draw and the bonuses on this side. Anything else
							// ends the skill.
							if(log.Param[(int)SKILL_PARAM_0025.SELECT_CONFIRM] == (int)SELECT_TYPE.YES)
							{
								m_State = STATE.LIFE_DRAW;
							}
							else{ m_State = STATE.END; }
						}
						else{ phase.CommonPlayLogSetting(log); }
					}
					break;

				case STATE.EXEC:
				case STATE.END:
					// EXEC also reports completion but keeps the state at EXEC, so IsExecute can
					// keep watching for the end conditions.
					is_next = true;
					break;
			}
			return is_next;
		}

		//停止処理
		public override void Stop()
		{
			//すでに実行済みの場合
			if(m_State == STATE.EXEC)
			{
				// Takes away exactly the amounts UP_PARAM added, only when they were added. The
				// state then becomes END in every case.
				Info.Strike -= STRIKE_UP_PARAM;
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM);
			}
			m_State = STATE.END;
		}
		//リセット処理
		public override void Reset()
		{
			//解除しておく
			Stop();
			// Stop runs first so an active bonus is removed before the state goes back to NONE.
			m_State = STATE.NONE;
		}
	
		//実行済みの場合の汎用処理
		public override void AlreadyDone()
		{
			// EXEC is kept, so an active bonus can still be removed later by Stop.
			if(m_State != STATE.EXEC)
			{
				m_State = STATE.END;
			}
		}

		//スキル選択
		private enum SELECT_TYPE
		{
			NO		= 0,
			YES		= 1,
		}

		//スキル関連のパラメータ
		public enum SKILL_PARAM_0025
		{
			//Confirm選択
			SELECT_CONFIRM	= 3,
		}

		//処理用引数
		private enum STATE
		{
			NONE			= 0,
			PLACE			,
			FADE			,
			CONFIRM			,
			CONFIRM_WAIT	,
			LIFE_DRAW		,
			UP_PARAM		,
			//解除処理
			CANCEL			,
			CANCEL_WAIT		,
			//効果が継続した場合
			EXEC			,
			//オンラインの場合の解釈待ち
			CONNECT_WAITING	,
			END				,
		}
	}
}
