/*
 * Implements an extra skill, used from hand or the extra zone, that drops one opposing character.
 * It works in the battle phase of the owner's turn or in the defense phase of the opponent's turn.
 * Start moves to IN, where Update marks targets. Every opposing character qualifies if the owner's
 * hero SysID equals TARGET_SYSID; otherwise only those with cost at most TARGET_COST do. The
 * selecting player runs TargetCharaToDrop locally and logs the indexes, and the other side waits
 * for that log and replays it. END restores the display, notifies the matching hero's
 * Skill_0693.Automatic2 through NoticeExecute, and finishes.
 */
using UnityEngine;

namespace Battle.Skill_0711
{
	//エキストラ
	//戦闘フェイズで相手のコスト2以下のキャラを1体ドロップさせる。
	//対象ヒーローならコストを問わず選択可能
	public class ExtraActivated : SkillBase
	{
		public enum SKILL_PARAM_0711
		{
			/// <summary>
			/// The selected indexes fill DROP_NUM consecutive Param slots starting at slot 3.
			/// </summary>
			SELECT_CHARACTER_INDEX		= 3,		//選んだカードのインデックス
		}

		private enum STATE
		{
			NONE,
			IN,
			CHARA_DROP,
			CONNECT_WAITING,
			END,			// 終了
		}

		private const int DROP_NUM = 1;	//ドロップさせる選択数
		/// <summary>
		/// Inclusive limit and not clamped: a cost of 2 or any negative cost qualifies, and a cost
		/// of 3 does not.
		/// </summary>
		private const int TARGET_COST = 2;	//対象となるコストの指定値

		private STATE						m_State				= STATE.NONE;

		/// <summary>
		/// Compared with the owner's hero SysID, both to lift the cost limit in IN and to decide
		/// whether NoticeExecute calls anything.
		/// </summary>
		private readonly string TARGET_SYSID = "693";

		private TargetCharaToDrop m_TargetCharaToDrop = new TargetCharaToDrop();
		
		public static SkillBase Create()
		{
			return (new ExtraActivated());
		}

		//スキルのタイプを返す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.EXTRA;
		}
		//エフェクトの再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject,this.Card.GetCardEffectRot());
		}

		//エフェクトを再生するか
		public override bool IsPlayEffect()
		{
			return true;
		}


		public override bool IsRunning(Player current_player, Player target_player)
		{
			//CutInステップ以降発動中扱い
			if( m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{

			//待機中
			if( m_State == STATE.NONE)
			{
				//カウント中でない場合はスキルが使えない
				if (false == IsEnableSkill(current_player, target_player))
				{
					return SetReady(false);
				}

				//戦闘フェイズのみでないなら何もしない
				if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
				{
					return SetReady(false);
				}
				
				//こちらの手番でなく、防御フェイズでもないなら何もしない
				if (StateInfo.PHASE.DEFENSE != state_info.Phase)
				{
					// In BATTLE the owner must hold the current turn; in DEFENSE the opponent
					// must, so the skill is used while defending.
					if (false == IsCurrentTurn(state_info, current_player))
					{
						return SetReady(false);
					}
				}
				else if (false == IsCurrentTurn(state_info, target_player))
				{
					return SetReady(false);
				}

				//手札に入っていること
				if ( CardInfo.POSITION.HAND != Info.Position && CardInfo.POSITION.EXTRA != Info.Position)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}

			return SetReady(false);
		}
		
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if( m_State == STATE.NONE )
			{
				this.PlayLogInfo = log;
				SetReady(false);
				m_State = STATE.IN;

				return true;
			}
			// Calling Start in any state other than NONE stops the skill and refuses to start it.
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			switch( m_State )
			{
			case STATE.IN:
			{
				int count = 0;

				//対象ヒーローならコスト指定無し
				if (current_player.HeroCard.SysID == this.TARGET_SYSID)
				{
					//相手キャラ全て
					for (int i = 0; i < target_player.CharacterCard.Count; ++i)
					{
						//行動選択状態にする
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));

						//対象数を加算
						count++;
					}
				}
				else
				{
					for(int i = 0;i < target_player.CharacterCard.Count;++i)
					{
						//行動選択状態にする
						if( target_player.CharacterCard[i].Cost <= TARGET_COST)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));

							//対象数を加算
							count++;
						}
						//対象外は暗転させる
						else
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM);
						}
					}
				}

				// With no target the state goes to END, which still restores layers and sends the
				// notice.
				if(count > 0)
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

						// Local selection starts with true as its first argument; the replay below
						// passes false after loading the received indexes.
						m_TargetCharaToDrop.StartFlow(true, DROP_NUM, false, this.StateInfo.IsBattleChange, false);

						m_State = STATE.CHARA_DROP;
					}
					else
					{
						m_State = STATE.CONNECT_WAITING;
					}
				}
				else
				{
					m_State = STATE.END;
				}
				break;
			}
			case STATE.CHARA_DROP:
				if( m_TargetCharaToDrop.UpdateFlow(this.Card.Info,current_player,target_player) )
				{
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) )
					{
						for (int i = 0; i < DROP_NUM; i++)
						{
							// Only the selecting player's log carries the indexes, written into
							// slots 3 to 3 + DROP_NUM - 1.
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0711.SELECT_CHARACTER_INDEX + i] = m_TargetCharaToDrop.m_SelectCharaIndex[i];
						}
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					Field.Instance.m_FieldUI.FadeOut();

					//レイヤーを戻す
					for (int i = 0; i < DROP_NUM; i++)
					{
						// Slots whose index is -1 have no card, so their layer is not touched.
						if (m_TargetCharaToDrop.m_SelectCharaIndex[i] != -1)
						{
							m_TargetCharaToDrop.m_SelectCard[i].SetLayer(LayerMask.NameToLayer("Default"));
						}
					}

					m_State = STATE.END;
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
					// index slots are left as constructed.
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
						for (int i = 0; i < DROP_NUM; i++)
						{
							// The received indexes are loaded into the flow before it is started
							// in replay mode.
							m_TargetCharaToDrop.m_SelectCharaIndex[i] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0711.SELECT_CHARACTER_INDEX + i];

						}

						m_TargetCharaToDrop.StartFlow(false, DROP_NUM, false, this.StateInfo.IsBattleChange, false);
						m_State = STATE.CHARA_DROP;
					}
					else
					{
						phase.CommonPlayLogSetting(log);
					}
				}
			}
				break;
			case STATE.END:
				//全て元のレイヤーに戻す
				for( int i = 0;i < target_player.CharacterCard.Count;++i )
				{
					//レイヤーを戻す
					target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
					target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,false);
					// Each opposing character is undimmed and flagged with IsUpdateParam, whether
					// or not it was a target.
					target_player.CharacterCard[i].IsUpdateParam = true;
				}

				//対象ヒーローのスキルに通知
				NoticeExecute(current_player);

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
		public override void Reset()
		{
			this.Stop();
		}

		/// <summary>
		/// Only when the hero's SysID matches does this call ExtraKameExecute on every
		/// Skill_0693.Automatic2 in the hero's skill list; other heroes get no call.
		/// </summary>
		private void NoticeExecute(Player player)
		{
			// 対象ヒーローカードのスキルに通知
			if (player.HeroCard.SysID == this.TARGET_SYSID)
			{
				for (int i = 0; i < player.HeroCard.SkillList.Count; i++)
				{
					SkillBase work_skill = player.HeroCard.SkillList[i];
					if (work_skill is Skill_0693.Automatic2)
					{
						Skill_0693.Automatic2 skill = work_skill as Skill_0693.Automatic2;
						skill.ExtraKameExecute();
					}
				}
			}
		}
	}
}
