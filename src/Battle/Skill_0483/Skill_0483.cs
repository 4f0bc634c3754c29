/*
 * Defines three skills for one card. An attack skill and an evolution skill are configured through
 * SetParam. The automatic skill tracks each of the current player's characters in ExecutedList: an
 * entry starts as UP_PARAM when its character already has two or more strikes, and as END
 * otherwise. IsExecute asks for a run whenever an entry needs work. Start advances the entries and
 * picks one UP_PARAM entry as m_TargetCard. Update boosts that card, then lets the acting player
 * choose one low-cost opponent character to break. The choice travels through the play log so both
 * sides replay the same break.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Battle;


namespace Battle.Skill_0483
{
	//バトル：手札１枚ドローしパワー5000アップ（アタック後）
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		public Attack()
		{
		}

		public static SkillBase Create()
		{
			Attack create = new Attack();
			// Passes the draw count and power amount, together with the LEADER target and HAND
			// draw type, into DefaultAttack's settings.
			create.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return create;
		}
	}

	//常時：２ストライク以上のキャラのパワー5000アップし、相手のレベル１以下のキャラを１体破壊
	public class Automatic : SkillBase
	{
		private const int STRIKE_BORDER = 2;
		private const int UP_PARAM = 5000;

		public enum SKILL_PARAM_0483 {
			/// <summary>
			/// This is the slot of PlayLogInfo.Param that carries the selected character index from
			/// the choosing side to the waiting side.
			/// </summary>
			SELECT_CHARACTER_INDEX = 3,
		};

		/// <summary>
		/// Per-character progress stored in ExecutedInfo.State. UP_PARAM waits for its boost, RUN
		/// is boosted, END is unboosted or finished, and DELETE entries are dropped at the end of
		/// Start.
		/// </summary>
		enum EXE_STATE : int
		{
			NONE = 0,
			UP_PARAM,			//パワー増加
			RUN,				//実行中
			END,				//終了条件待ち
			DELETE,				//削除
		}
		
		/// <summary>
		/// Progress of the single Update sequence, which boosts m_TargetCard and then runs the
		/// break selection.
		/// </summary>
		enum STATE : int
		{
			NONE = 0,
			UP_PARAM,			//パワー増加
			BREAK_IN,			//ブレイク状態へ移行
			CHARA_BREAK,		//キャラブレイク中
			CHARA_BREAK_WAIT,	//キャラブレイク通信待ち.
			EXEC,				//実行中
		}

		STATE		m_State;
		int			m_PlaceTurn;			//バトルエリアに置いたターン
		Player		m_CurrentPlayer;
		CardInfo	m_TargetCard;
		/// <summary>
		/// IsExecute sets this when the skill is disabled, entries exist and the end turn is
		/// reached. Start then lowers every RUN entry, empties the list and clears the flag.
		/// </summary>
		bool		m_IsClear;
		/// <summary>
		/// Saved from the last IsExecute because Start and Update receive no StateInfo. Start reads
		/// the phase from it, and BREAK_IN and CHARA_BREAK_WAIT read the acting player from it.
		/// </summary>
		StateInfo	m_StateInfo;

		private int BREAK_NUM = 1;
		private int	TARGET_LEVEL_BORDER = 1;
		private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();

		#region メンバー変数
		#endregion

		public Automatic()
		{
		}

		public static SkillBase Create()
		{
			return new Automatic();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.AUTOMATIC;
		}

		#region アクセサ
		#endregion
		
		#region パブリック関数
		public override bool IsPlayEffect()
		{
			return (m_State == STATE.UP_PARAM || m_State == STATE.BREAK_IN || m_State == STATE.CHARA_BREAK_WAIT); 
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0f, 0f, 0f), 0f);
		}

		//-----------------------------------------------------------
		// 説明	:	スキルを実行できるかを判断
		// 引数	:	state_info	状態遷移情報
		//			current_player	現在のプレイヤー 
		//			target_player	対象プレイヤー
		// 戻り値:	trueで実行できる
		//-----------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			m_StateInfo = state_info;
			// Even when disabled, the skill returns true for pending entries, so Start can still
			// remove boosts from characters that left or when the phase ends.
			if(!IsEnableSkill(current_player, target_player))
			{
				//終了ターンを作っておく
				m_IsClear = ((0 < ExecutedList.Count) && IsEndTurn(StateInfo));
				for(int i = 0; i < ExecutedList.Count; i++)
				{
					switch(ExecutedList[i].State)
					{
						case (int)EXE_STATE.UP_PARAM:
							//パワーをあげる
							return true;

						case (int)EXE_STATE.RUN:
							//3ストライク以下のキャラクターが存在または１枚もない
							if(state_info.Phase == StateInfo.PHASE.END)
							{
								//フェイズ終了
								return true;
							}

							//キャラクター以外
							if((ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER) &&
							   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
							   )
							{
								//戻された
								return true;
							}
							break;

						case (int)EXE_STATE.END:
							//３ストライク以下のキャラクターが存在または１枚もない
							if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
							   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
							   )
							{
								//戻された
								return true;
							}
							break;
					}
				}
				return m_IsClear;
			}

			//スキル実行状態かの判定
			if(Info.Position == CardInfo.POSITION.HERO)
			{
				// At most one unseen character is registered per call, and the call returns true
				// at once. Three new characters therefore take three rounds of IsExecute and
				// Start.
				for(int i = 0; i < current_player.CharacterCard.Count; i++)
				{
					bool is_exec = false;
					for(int j = 0; j < ExecutedList.Count; j++)
					{
						if(current_player.CharacterCard[i].UID == ExecutedList[j].CardInfo.UID)
						{
							is_exec = true;
							break;
						}
					}
					if(!is_exec)
					{
						SkillBase.ExecutedInfo info = new SkillBase.ExecutedInfo();
						//２ストライク以上のキャラクターは既にパワーが上がっているのでパワー増加している状態からにする
						info.State = (current_player.CharacterCard[i].Strike >= STRIKE_BORDER)
												? (int)EXE_STATE.UP_PARAM
												: (int)EXE_STATE.END;
						info.CardInfo = current_player.CharacterCard[i];
						ExecutedList.Add(info);
						return true;
					}
				}
			}

			// A Start is requested for any UP_PARAM entry, for a RUN entry once the phase is END,
			// and for a RUN or END entry whose card is no longer in the character or bullet area.
			for(int i = 0; i < ExecutedList.Count; i++)
			{
				switch(ExecutedList[i].State)
				{
					case (int)EXE_STATE.UP_PARAM:
						//パワーをあげる
						return true;
					
					case (int)EXE_STATE.RUN:
						//3ストライク以下のキャラクターが存在または１枚もない
						if(state_info.Phase == StateInfo.PHASE.END)
						{
							//フェイズ終了
							return true;
						}

						//キャラクター以外
						if((ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER) &&
						   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
						   )
						{
							//戻された
							return true;
						}
						break;
					
					case (int)EXE_STATE.END:
						//３ストライク以下のキャラクターが存在または１枚もない
						if(ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER &&
						   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
						   )
						{
							//戻された
							return true;
						}
						break;
				}
			}
			return false;
        }

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			// Entries are closed first. A RUN entry loses its boost when its card left, when the
			// phase is END, or when a clear is pending. It becomes DELETE if the card left and END
			// otherwise, so that character is never boosted twice.
			for(int i = 0; i < ExecutedList.Count; i++)
			{
				if(ExecutedList[i].State == (int)EXE_STATE.RUN)
				{
					bool is_delete = false;
					if((ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER) &&
					   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
					   )
					{
						//戻された
						is_delete = true;
					}

					if(is_delete || m_StateInfo.Phase == StateInfo.PHASE.END || m_IsClear)
					{
						//パワーをもどす.
						CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM, ExecutedList[i].CardInfo.Card, false);
						ExecutedList[i].State = (is_delete) ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
					}
				}
				else if(ExecutedList[i].State == (int)EXE_STATE.END)
				{
					bool is_delete = false;
					if((ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER) &&
					   (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.BULLET)
					   )
					{
						is_delete = true;
					}

					if(is_delete)
					{
						ExecutedList[i].State = (int)EXE_STATE.DELETE;
					}
				}
			}

			// A pending clear overrides everything else. The list is emptied after the boosts
			// above are removed, and no new boost starts.
			if(m_IsClear)
			{
				ExecutedList.Clear();
				m_IsClear = false;
				return false;
			}

			for(int i = 0; i < ExecutedList.Count; i++)
			{
				// Only the first UP_PARAM entry is promoted per Start. Any others wait for later
				// rounds of IsExecute and Start.
				if(ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
				{
					ExecutedList[i].State = (int)EXE_STATE.RUN;
					m_State = STATE.UP_PARAM;

					//パワーアップ対象のカード
					m_TargetCard = ExecutedList[i].CardInfo;
					break;
				}
			}

			// Walking backwards keeps the indices of entries not yet checked valid while entries
			// are removed.
			for(int i = ExecutedList.Count - 1; 0 <= i; i--)
			{
				if(ExecutedList[i].State == (int)EXE_STATE.DELETE)
				{
					ExecutedList.Remove(ExecutedList[i]);
				}
			}
			// True when m_State is UP_PARAM, which the promotion loop sets on finding a target.
			// Update then runs the boost and break sequence.
			return (m_State == STATE.UP_PARAM);
		}

		public override bool Update (PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State)
			{
				case STATE.UP_PARAM:
					// Only m_TargetCard is boosted. Its entry is already RUN, so IsPowerUpTarget
					// reports that card.
					CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM, m_TargetCard.Card);
					m_State = STATE.BREAK_IN;
					break;
				
				case STATE.NONE:
					result = true;
					break;

				case STATE.BREAK_IN:
					int charaNum = 0;
					for(int i = 0; i < target_player.CharacterCard.Count; i++)
					{
						// Negative costs count as 0. A cost of -1 or 1 is eligible and is lifted
						// to the BattleTop layer for selection, while a cost of 2 is dimmed.
						if(Math.Max(0, target_player.CharacterCard[i].Cost) <= TARGET_LEVEL_BORDER)
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
							charaNum += 1;
						}
						else
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
						}
					}
					// With no eligible card the break is skipped, and EXEC only restores the
					// display.
					if(charaNum > 0)
					{
						// Only the acting side fades in and runs the selection interactively,
						// under a fresh SKILL log that will carry its choice. The other side waits
						// for that log.
						if(m_StateInfo.PlayPlayerID == current_player.Info.ID)
						{
							Field.Instance.m_FieldUI.FadeIn(0.4f);
							this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
							PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
							m_TargetCharaToBreak.StartFlow(true, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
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
					// Outside PvP no remote side sends a log, so a SKILL log with -1 in the
					// selection slot is queued for the poll below to read.
					if(!Setting.Instance.m_IsPvp)
					{
						PlayLogInfo log = new PlayLogInfo(m_StateInfo.Clone());
						log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						log.LogType = PlayLogInfo.TYPE.SKILL;
						log.Param[(int)SKILL_PARAM_0483.SELECT_CHARACTER_INDEX] = -1;
						PlayLog.Instance.AddLog(log);
					}

					//自分の手番でない場合は、時計を動かしておく.
					if(ChessClock.Instance.IsStop())
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					// Polls on each Update until a log arrives. A SKILL log supplies the break
					// index and starts the flow non-interactively. Any other log is handed to the
					// phase.
					PlayLogInfo wait_log = PlayLog.Instance.GetLog();
					if(wait_log != null)
					{
						ChessClock.Instance.StopTime();

						if(wait_log.LogType == PlayLogInfo.TYPE.SKILL)
						{
							PlayLogInfo = wait_log;
							m_TargetCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0483.SELECT_CHARACTER_INDEX];
							m_TargetCharaToBreak.StartFlow(false, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
							m_State = STATE.CHARA_BREAK;
						}
						else
						{
							phase.CommonPlayLogSetting(wait_log);
						}
					}
					break;

				case STATE.CHARA_BREAK:
					if(m_TargetCharaToBreak.UpdateFlow(Info, current_player, target_player))
					{
						// Only the side that made the choice writes the index into the log and
						// sends it, which is what the waiting side receives in CHARA_BREAK_WAIT.
						if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0483.SELECT_CHARACTER_INDEX] = m_TargetCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}

						Field.Instance.m_FieldUI.FadeOut(null, 0.0f);
						m_State = STATE.EXEC;
					}
					break;
				
				case STATE.EXEC:
					// Waits for the fade-out started in CHARA_BREAK to finish. Then it restores
					// the Default layer and undims every opponent character before reporting
					// completion.
					if(!Field.Instance.m_FieldUI.IsFadeActive())
					{
						for(int i = 0; i < target_player.CharacterCard.Count; i++)
						{
							target_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default") );
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM, false);
						}

						result = true;
					}
				break;
			}
			return result;
		}

		/// <summary>
		/// Only cards whose entry is RUN count as boosted. Entries still in UP_PARAM or END do not.
		/// </summary>
		public override bool IsPowerUpTarget(CardInfo info)
		{
			//実行中か?
			return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
		}
		#endregion
	}

	//リアタック能力を持つ
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 0;
		private const int LIFE_BORDER = 4;

		public Evolution()
		{
		}

		public static SkillBase Create()
		{
			Evolution create = new Evolution();
			// Gives DefaultEvolution a LIFE_BORDER of 4, a draw count of 0 and the HAND type.
			create.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
			return create;
		}
	}
}
