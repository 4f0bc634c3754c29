/*
 * Defines two skills for one card. QuickPlace only passes COST_DOWN_PARAM to DefaultQuickPlace
 * through SetParam. Place runs when the card is placed: IsExecute moves NONE to PLACE and Start
 * moves PLACE to IN. Update then makes every own field character selectable. It either runs the
 * local drop flow in BattleToDrop or waits for the other side's choice via PlayLog, logs the
 * dropped index, and finally fades out and restores layers in EXEC. Stop and Reset return Place to
 * NONE.
 */
using UnityEngine;

namespace Battle.Skill_0704
{
	//配置
	public class QuickPlace : DefaultQuickPlace
	{
		private const int COST_DOWN_PARAM = 2;

		public new static SkillBase Create()
		{
			QuickPlace obj = new QuickPlace();
			obj.SetParam(COST_DOWN_PARAM);

			return (obj);
		}
	}

	//配置
	//このカードを配置した時、自分のキャラを選んでドロップさせる。
	public class Place : DefaultPlace
	{
		/// <summary>
		/// Slot 3 of PlayLogInfo.Param carries the dropped character's index.
		/// </summary>
		public enum SKILL_PARAM_0704
		{
			SELECT_CHARACTER_INDEX		= 3,	//選んだカードのインデックス
		}

		private enum STATE
		{
			NONE,
			PLACE,
			IN,
			CONNECT_WAITING,
			CHARA_DROP,
			EXEC,
		}

		private STATE		m_State			= STATE.NONE;


		private BattleToDrop m_BattleToDrop = new BattleToDrop();


		public new static SkillBase Create()
		{
			return (new Place());
		}

		//スキルを発動可能な状態か調べる
		protected override bool IsSkillExecute()
		{
			//カードが置かれた時のみ許可
			if (false == IsPlaceSkill(this.StateInfo))
			{
				return false;
			}
			return true;
		}
		//エフェクトを再生するか
		protected override bool IsPlayEffectState()
		{
			return (m_State == STATE.IN || m_State == STATE.CONNECT_WAITING);
		}

		//実行可能か(継承用)
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//待機中
			if (m_State == STATE.NONE)
			{
				//カードが置かれた時のみ許可
				if (false == IsPlaceSkill(state_info))
				{
					return false;
				}

				// Moving to PLACE makes later polls return true until Start advances the state.
				m_State = STATE.PLACE;

				return true;
			}

			//実行中は実行中のままなのでメインフェイズは何も処理を行わなくていい
			else if (m_State == STATE.PLACE)
			{
				return true;
			}

			return false;
		}

		//実行開始(継承用)
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			//待機中
			if (m_State == STATE.PLACE)
			{
				m_State = STATE.IN;

				return true;
			}

			return false;
		}

		//実行(継承用)
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;

			switch (m_State)
			{
			case STATE.IN:
			{
				int count = 0;
				// Every own character qualifies, so count equals the character count and is zero
				// only on an empty field.
				for (int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					//行動選択状態にする
					current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));

					//対象数を加算
					count++;
				}


				// Selection is skipped when IsBroryControll is set on the player; the Skill_0710
				// extra skill sets that flag in its Update.
				if (count > 0 && ! current_player.IsBroryControll )
				{
					//自分がカウント進行中
					bool is_moving = this.IsActiveTurnPlayer(this.StateInfo, current_player);

					//カウント動いているプレイヤーに対象キャラを代入する
					if (is_moving)
					{
						this.PlayLogInfo = new PlayLogInfo(this.StateInfo);
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						//演出に入ったらウィンドウ枠を表示
						Field.Instance.m_FieldUI.FadeIn(0.4f);
						// The local flow gets -1 as its index argument, while the replay in
						// CONNECT_WAITING passes the index received from the log.
						m_BattleToDrop.StartFlow(true,-1,this.StateInfo.IsBattleChange,true,true);	//SELECTもらい

						m_State = STATE.CHARA_DROP;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else
				{
					m_State = STATE.EXEC;
				}
				break;
			}
			case STATE.CHARA_DROP:
				if( m_BattleToDrop.UpdateFlow(this.Card.Info,current_player) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) )
					{
						// Only the player who made the choice logs it, with m_DropIndex in slot 3.
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0704.SELECT_CHARACTER_INDEX] = m_BattleToDrop.m_DropIndex;
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					m_State = STATE.EXEC;
				}
				break;
			case STATE.CONNECT_WAITING:
			{

				//通信中の場合は通信のタイムリミットカウント開始
				if (!Setting.Instance.m_IsPvp)
				{
					//非通信の場合は今の状態を保存
					PlayLogInfo work_log = new PlayLogInfo(this.StateInfo.Clone());
					// Outside PvP, a SKILL log is queued at once on the waiting side's behalf; its
					// slot 3 is left as constructed.
					work_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					work_log.LogType = PlayLogInfo.TYPE.SKILL;
					PlayLog.Instance.AddLog(work_log);
				}

				if (ChessClock.Instance.IsStop())
				{
					ChessClock.Instance.CountStart(this.Info.PlayerType);
				}

				//ログが届いた時の処理
				PlayLogInfo log = PlayLog.Instance.GetLog();
				if (log != null)
				{
					ChessClock.Instance.StopTime();

					//こちらの操作が来たら、状態をCHARA_DROPに移行させる
					if (log.LogType == PlayLogInfo.TYPE.SKILL)
					{
						this.PlayLogInfo = log;

						m_BattleToDrop.StartFlow(false,this.PlayLogInfo.Param[(int)SKILL_PARAM_0704.SELECT_CHARACTER_INDEX],this.StateInfo.IsBattleChange,true,true);
						m_State = STATE.CHARA_DROP;
					}
					else
					{
						phase.CommonPlayLogSetting(log);
					}
				}
				break;
			}
			//スキル実行処理
			case STATE.EXEC:
				// Runs on every path, including when no selection happened, so the fade-out and
				// layer reset always take place.
				Field.Instance.m_FieldUI.FadeOut();
				//配置解除
				for (int i = 0; i < current_player.CharacterCard.Count; ++i)
				{
					//レイヤーを戻す
					current_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
				}

				//正常終了
				ret = true;

				break;
			}

			return ret;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}
		//リセット(継承用)
		public override void Reset()
		{
			this.Stop();
		}
		/// <summary>
		/// Jumps straight to EXEC, so the next Update only fades out, restores layers and finishes.
		/// </summary>
		public override void AlreadyDone()
		{
			m_State = STATE.EXEC;
		}
	}
}
