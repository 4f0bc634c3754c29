/*
 * Implements an automatic skill: when a matching character on the owner's side attacks, the owner
 * may break one opposing character whose cost is at most TARGET_LEVEL_BORDER. IsExecute is polled
 * while the state is NONE. It checks the card's position, the placement turn, whether the skill is
 * enabled, the current attack and the attacker's character ID before Start moves the state to
 * BREAK_IN. Update then marks eligible targets. The selecting player runs TargetCharaToBreak
 * locally and logs the choice, while the other side waits for that log through PlayLog and replays
 * it. EXEC restores layers and dimming, and Reset returns the skill to NONE.
 */
using UnityEngine;

namespace Battle.Skill_0703
{
	//自動
	//ブロリーが攻撃した時、相手のコスト3以下のキャラを1体ブレイクする。
	public class Automatic : SkillBase
	{
		/// <summary>
		/// Slot 3 of PlayLogInfo.Param carries the chosen target index from the selecting side to
		/// the waiting side.
		/// </summary>
		public enum SKILL_PARAM_0703
		{
			SELECT_CHARACTER_INDEX		= 3,	//選んだカードのインデックス
		}

		/// <summary>
		/// NONE waits for a trigger and AFTER_PLACE blocks triggering until IsCurrentBattlePhase
		/// reports true. BREAK_IN marks targets, CHARA_BREAK runs the selection flow,
		/// CHARA_BREAK_WAIT waits for a remote choice, and EXEC cleans up.
		/// </summary>
		protected enum STATE
		{
			NONE,
			AFTER_PLACE,
			BREAK_IN,
			CHARA_BREAK,
			CHARA_BREAK_WAIT,
			EXEC,
		}

		private STATE					m_State			= STATE.NONE;

		/// <summary>
		/// Cached on every IsExecute call and read in Update to decide which player selects and to
		/// build the log.
		/// </summary>
		private StateInfo				m_StateInfo;

		private int						m_ExecTurn		= 0;
		/// <summary>
		/// 0 means the placement turn has not been recorded yet; it is set on the first poll after
		/// the card reaches the character position.
		/// </summary>
		private int						m_PlaceTurn		= 0;

		private bool					m_IsBattleCancel;

		private string[] TARGET_CARD_CHARAID = new string[]
		{
			//ブロリー
			"ブロリー",
		};

		private int BREAK_NUM = 1;

		/// <summary>
		/// Inclusive limit: a cost of 3 qualifies and a cost of 4 does not.
		/// </summary>
		private int TARGET_LEVEL_BORDER = 3;


		private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();


		//コンストラクタ
		public Automatic()
		{
		}

		//クリエイト
		public new static SkillBase Create()
		{
			return (new Automatic());
		}

		//スキルのタイプを返す
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		//エフェクトを再生するか
		public override bool IsPlayEffect()
		{
			// The effect plays while targets are being marked or while the remote choice is
			// awaited.
			return (m_State == STATE.BREAK_IN || m_State == STATE.CHARA_BREAK_WAIT);
		}
		//エフェクトの再生
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, new Vector3(0.0f,0.0f,0.0f));
		}

		//実行可能か(継承用)
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{

			// Stored before any early return, so Update sees the latest state info.
			m_StateInfo = state_info;

			//待機中
			if ( m_State == STATE.NONE)
			{

				//配置時以外無視
				if (Info.Position != CardInfo.POSITION.CHARACTER)
				{
					return false;
				}

				// On the first poll after placement, an attack already in progress sends the skill
				// to AFTER_PLACE instead of triggering it.
				if ( 0 == m_PlaceTurn )
				{
					m_PlaceTurn = state_info.Turn;
					if ( null != current_player.AttackCard )
					{
						m_State = STATE.AFTER_PLACE;
						return false;
					}
				}

				if (false == IsEnableSkill(current_player, target_player))
				{
					return false;
				}

				if (false == IsAttack(current_player, current_player.AttackCard))
				{
					return false;
				}
				if (false == IsTargetCharacter(current_player.AttackCard, this.TARGET_CARD_CHARAID))
				{
					return false;
				}

				m_ExecTurn = state_info.Turn;
				return true;
			}

			//同一バトル中判定
			else if ( m_State == STATE.AFTER_PLACE )
			{
				// Returns to NONE once IsCurrentBattlePhase is true; attacks after that point can
				// trigger the skill.
				if( IsCurrentBattlePhase(state_info, current_player, null) )
				{
					m_State = STATE.NONE;
					return false;
				}
			}

			//必ずターンを跨ぐとスキル発動中断
			else
			{
				//ターンが切り替わったので、中断処理を行う
				if(IsEndTurn(state_info))
				{
					// A skill left in BREAK_IN or a later state is dropped when the turn ends, so
					// an unfinished break never carries over.
					m_State = STATE.NONE;
					return false;
				}
			}

			return false;

		}

		//実行開始(継承用)
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Only a skill in NONE can start; Start keeps the supplied log as the current one.
			if (m_State == STATE.NONE)
			{
				this.PlayLogInfo = log;

				m_State = STATE.BREAK_IN;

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
			case STATE.BREAK_IN:

				int count = 0;
				for (int i = 0; i < target_player.CharacterCard.Count; ++i)
				{
					// Negative costs are clamped to 0 before comparison, so a cost of -1 is
					// treated as 0 and qualifies.
					int work_cost = Mathf.Max(0, target_player.CharacterCard[i].Cost);
					if ( this.TARGET_LEVEL_BORDER >= work_cost)
					{
						//行動選択状態にする
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
						++count;
					}
					else
					{
						//暗転させる
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM);
					}
				}

				// With no eligible target, selection is skipped and EXEC only restores the
				// display.
				if (count > 0)
				{
					//カウント動いているプレイヤーに対象キャラを代入する
					if (m_StateInfo.PlayPlayerID == current_player.Info.ID)
					{
						// Only the player whose ID equals the cached PlayPlayerID selects locally;
						// the other side goes to CHARA_BREAK_WAIT.
						Field.Instance.m_FieldUI.FadeIn(0.4f);

						this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

						// The local flow starts with true as its first argument, while the replay
						// in CHARA_BREAK_WAIT passes false after loading the received index.
						m_TargetCharaToBreak.StartFlow( true, this.BREAK_NUM, false, this.StateInfo.IsBattleChange );

						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						m_State = STATE.CHARA_BREAK_WAIT;
					}

					
				}
				else
				{
					m_State = STATE.EXEC;
				}

				break;

			case STATE.CHARA_BREAK_WAIT:
				//通信中の場合は通信のタイムリミットカウント開始
				if (!Setting.Instance.m_IsPvp)
				{
					//非通信の場合は今の状態を保存
					PlayLogInfo work_log = new PlayLogInfo(m_StateInfo.Clone());
					work_log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					work_log.LogType = PlayLogInfo.TYPE.SKILL;
					// Outside PvP, a SKILL log choosing index 0 is queued on the waiting side's
					// behalf.
					work_log.Param[(int)SKILL_PARAM_0703.SELECT_CHARACTER_INDEX] = 0;
					PlayLog.Instance.AddLog(work_log);
				}

				// The owner's clock is started only when it is stopped, so repeated frames in this
				// state do not restart it.
				if (ChessClock.Instance.IsStop())
				{
					ChessClock.Instance.CountStart(this.Info.PlayerType);
				}

				//ログが届いた時の処理
				PlayLogInfo log = PlayLog.Instance.GetLog();
				// A null log means nothing has arrived yet; the state stays and polling continues
				// on the next Update.
				if (log != null)
				{
					ChessClock.Instance.StopTime();

					//こちらの操作が来たら、状態をCHARA_BREAKに移行させる
					if (log.LogType == PlayLogInfo.TYPE.SKILL)
					{
						this.PlayLogInfo = log;

						m_TargetCharaToBreak.m_SelectCharaIndex[0] = this.PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_CHARACTER_INDEX];
						m_TargetCharaToBreak.StartFlow( false, this.BREAK_NUM, false, this.StateInfo.IsBattleChange );

						m_State = STATE.CHARA_BREAK;
					}
					else
					{
						// Logs that are not of type SKILL go to the phase's common handling, and
						// waiting continues.
						phase.CommonPlayLogSetting(log);
					}
				}

				break;
			case STATE.CHARA_BREAK:

				if (m_TargetCharaToBreak.UpdateFlow(this.Info, current_player, target_player))
				{
					// Only the selecting side records its log, with the chosen index written into
					// slot 3 first, so the other side can replay it.
					if( PlayLog.Instance.IsPlayPlayerLog(this.PlayLogInfo) )
					{
						this.PlayLogInfo.Param[(int)SKILL_PARAM_0703.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
						PlayLog.Instance.AddLog(this.PlayLogInfo);
					}
					Field.Instance.m_FieldUI.FadeOut();

					//状態ステップを進める
					m_State = STATE.EXEC;
				}
				break;

			//スキル実行処理
			case STATE.EXEC:

				//ボタンが押されてからResetが呼ばれて正常Exitになるのを遅らせたテンポ調整用
				if ( ! Field.Instance.m_FieldUI.IsFadeActive() )
				{
					//レイヤーを戻す
					for (int i = 0; i < target_player.CharacterCard.Count; ++i)
					{
						// Runs only after the field fade has finished. Every opposing character
						// gets the Default layer and loses the DIM state, and only then does
						// Update return true.
						target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
						target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
					}

					//正常終了
					ret = true;
				}
				break;
			}

			return ret;
		}

		//リセット(継承用)
		public override void Reset()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// True if CardTable.IsContainChar matches the card's CharaID against any listed name; an
		/// empty list yields false.
		/// </summary>
		private bool IsTargetCharacter(CardInfo card, string[] char_name)
		{
			for (int i = 0; i < char_name.Length; ++i)
			{
				bool work = CardTable.IsContainChar(card.CharaID, char_name[i]);
				if (work)
				{
					return true;
				}
			}
			return false;
		}
	}
}
