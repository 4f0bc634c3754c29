/*
 * Runs a place-triggered skill as a state machine that destroys one opposing character card.
 * IsExecute arms it only when the place-skill check passes and the current player's hero card has
 * Color "3", Start moves it to FADE, and each Update call advances one step. In FADE, opposing
 * character cards with Power at or below POWER_BORDER are raised to the BattleTop layer and the
 * rest are dimmed; if none qualify, the skill goes straight to END. The acting player picks the
 * target through TargetCharaToDrop and logs the choice, while the other side waits in
 * CHARA_DROP_WAITING for that log and replays the same flow from it. END restores layers and dim
 * state once the fade has finished.
 */
using UnityEngine;

namespace Battle.Skill_0059
{
	// 場に出たときに発動
	// ヒーローカードが３属性のとき発動する。
	// 相手のパワー６０００以下のキャラカードを１枚選択し、破壊する。
	public class Place : DefaultPlace
	{
		// 対象にできるパワーの上限
		private const int POWER_BORDER = 6000;

		/// <summary>
		/// Number of opposing characters chosen and destroyed, passed as the count to each
		/// TargetCharaToDrop.StartFlow call.
		/// </summary>
		private const int DROP_NUM = 1;

		// ステート
		enum STATE
		{
			NONE	= 0,
			PLACE,
			PLACE_EXEC,
			FADE,
			CHARA_DROP,
			CHARA_DROP_WAITING,
			END,
		}

		/// <summary>
		/// Slot in PlayLogInfo.Param that carries the chosen character index, so both sides apply
		/// the same target.
		/// </summary>
		public enum SKILL_PARAM_0059
		{
			SELECT_CHARACTER_INDEX = 3,		//キャラの選択結果ID
		};

		// ステート
		private STATE			m_State = STATE.NONE;

		// 発動したターン
		private int				m_ExecTurn = 0;

		/// <summary>
		/// Set by Start and read by IsSkillExecute; it stays null until Start has run once.
		/// </summary>
		private Player m_CurrentPlayer	= null;

		private StateInfo			m_StateInfo;

		private HandToEnergy		m_HandToEnergy		= new HandToEnergy();

		private TargetCharaToDrop	m_TargetCharaToDrop	= new TargetCharaToDrop();

		public Place()
		{

		}

		public static SkillBase Create()
		{
			return new Place();
		}

		/// <summary>
		/// Checks the same two conditions as IsExecute, but uses the stored StateInfo and the
		/// player captured in Start instead of arguments.
		/// </summary>
		protected override bool IsSkillExecute()
		{
			//BattleField以外では発動しない
			if(!this.IsPlaceSkill(this.StateInfo))
			{
				return false;
			}

			//３属性
			if(m_CurrentPlayer.HeroCard.Color != "3")
			{
				return false;
			}
			
			return true;
		}

		protected override bool IsPlayEffectState()
		{
			return (true);
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0f);
		}

		public override bool IsExecute(
			StateInfo	state_info,
			Player		current_player,
			Player		target_player
		)
		{
			// The trigger is only evaluated from NONE. Once armed as PLACE_EXEC, the skill keeps
			// returning true until Start consumes it, and every other state returns false.
			if( m_State == STATE.NONE )
			{
				//BattleField以外では発動しない
				if( !this.IsPlaceSkill( state_info ) )
				{
					return false;
				}

				//遷移発動型スキル
				m_State = STATE.PLACE;

				//３属性
				if( current_player.HeroCard.Color != "3" )
				{
					// Moving to END instead of staying in NONE means a failed colour check is not
					// evaluated again until Stop or Reset returns the state to NONE.
					m_State = STATE.END;
					return false;
				}

				m_StateInfo		= state_info;
				m_ExecTurn		= state_info.Turn;
				m_State			= STATE.PLACE_EXEC;

				return true;

			}else if( m_State == STATE.PLACE_EXEC )
			{
				return true;
			}

			return false;
		}

		public override bool Start(
			Player			current_player,
			Player			target_player,
			PlayLogInfo		log
		)
		{
			m_CurrentPlayer = current_player;

			// Start only proceeds after IsExecute has armed the skill; otherwise it returns false
			// and leaves the state unchanged.
			if( m_State == STATE.PLACE_EXEC )
			{
				m_State = STATE.FADE;
				return true;
			}

			return false;
		}

		public override bool Update(
			PhaseBase	phase,
			Player		current_player,
			Player		target_player
		)
		{
			bool isFinish = false;

			switch(m_State)
			{
				case STATE.FADE :
				
					// Counts the selectable targets. For example, opposing powers 5000, 6000 and
					// 7000 give nTop 2; the 7000 card is dimmed because the check includes 6000
					// itself.
					int nTop = 0;

					//相手のパワー６０００以下のキャラカードにレイヤーを設定する
					for(int i=0; i<target_player.CharacterCard.Count; i++)
					{
						if( target_player.CharacterCard[i].Power <= POWER_BORDER )
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));

							++nTop;
						}else
						{
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,	true);
						}
					}

					// ログ
					if(m_StateInfo.PlayPlayerID == current_player.Info.ID)
					{
						this.PlayLogInfo = new PlayLogInfo(m_StateInfo);
						this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
					}

					if(nTop > 0)
					{
						// The acting side opens the selection UI, and the other side waits for the
						// choice to arrive through the log.
						if(m_StateInfo.PlayPlayerID == current_player.Info.ID)
						{
							Field.Instance.m_FieldUI.FadeIn(0.4f);

							//カードの対象を選択する
							m_TargetCharaToDrop.StartFlow(true, DROP_NUM, false, this.StateInfo.IsBattleChange);
							m_State = STATE.CHARA_DROP;
						}else
						{
							m_State = STATE.CHARA_DROP_WAITING;
						}

					}else
					{
						m_State = STATE.END;
					}

					break;

				case STATE.CHARA_DROP_WAITING:

					PlayLogInfo selectEndPlayLog;

					// When m_IsPvp is false, a SKILL log that selects index 0 is added here, so
					// the log read below has an entry to find.
					if(Setting.Instance.m_IsPvp == false)
					{
						selectEndPlayLog = new PlayLogInfo(m_StateInfo.Clone());
						selectEndPlayLog.LogStateInfo.PlayPlayerID = current_player.Info.ID;
						selectEndPlayLog.LogType = PlayLogInfo.TYPE.SKILL;
						selectEndPlayLog.Param[(int)SKILL_PARAM_0059.SELECT_CHARACTER_INDEX] = 0;
						PlayLog.Instance.AddLog(selectEndPlayLog);
					}

					//チェスクロックが動いていない時は動かす
					if(ChessClock.Instance.IsStop() == true)
					{
						ChessClock.Instance.CountStart(Info.PlayerType);
					}

					//ターゲット選択終了
					selectEndPlayLog = PlayLog.Instance.GetLog();

					// A null result means no log has arrived yet, so the state stays
					// CHARA_DROP_WAITING and the next Update polls again. A non-SKILL log is
					// handed to the phase's common handling instead.
					if(selectEndPlayLog != null)
					{
						// とめる
						ChessClock.Instance.StopTime();

						if(selectEndPlayLog.LogType == PlayLogInfo.TYPE.SKILL)
						{
							this.PlayLogInfo = selectEndPlayLog;

							// The received index is copied into the drop helper before
							// StartFlow(false, ...), so the helper replays that selection instead
							// of asking for input.
							m_TargetCharaToDrop.m_SelectCharaIndex[0]	= this.PlayLogInfo.Param[(int)SKILL_PARAM_0059.SELECT_CHARACTER_INDEX];

							m_TargetCharaToDrop.StartFlow(false, DROP_NUM, false, this.StateInfo.IsBattleChange);
							m_State = STATE.CHARA_DROP;
						}else
						{
							phase.CommonPlayLogSetting( selectEndPlayLog );
						}
					}

					break;

				case STATE.CHARA_DROP :
					
					if( m_TargetCharaToDrop.UpdateFlow(
						Info,
						current_player,
						target_player
						) == true
					)
					{
						// Only the acting side writes the final selection back into the log and
						// sends it.
						if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) )
						{
							this.PlayLogInfo.Param[(int)SKILL_PARAM_0059.SELECT_CHARACTER_INDEX]	= m_TargetCharaToDrop.m_SelectCharaIndex[0];

							//ログ
							PlayLog.Instance.AddLog( this.PlayLogInfo );
						}

						Field.Instance.m_FieldUI.FadeOut(
							delegate
							{
								//レイヤーを戻す
								if(m_TargetCharaToDrop.m_SelectCharaIndex[0] != -1)
								{
									for(int i=0;i<target_player.DropCard.Count;i++)
									{
										target_player.DropCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
									}
								}
							}							
							);

						m_State = STATE.END;

					}
					break;


				case STATE.END:
					
					// Waits for the fade-out started in CHARA_DROP to finish, then restores every
					// opposing character's layer and clears DIM. Update keeps returning false
					// until then.
					if(Field.Instance.m_FieldUI.IsFadeActive() == false)
					{
						//相手のキャラカードのレイヤーと状態を戻す
						for(int i=0; i<target_player.CharacterCard.Count; i++)
						{
							target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("Default"));
							target_player.CharacterCard[i].SetState(CardInfo.STATE.DIM,	false);
						}


						isFinish = true;
					}
					return (isFinish);
			}

			return isFinish;
		}

		//スキル終了
		public override void Stop()
		{
			// Returning to NONE lets IsExecute evaluate the trigger again.
			m_State = STATE.NONE;
		}

		//スキルをリセット
		public override void Reset()
		{
			Stop();
		}

		public override void AlreadyDone()
		{
			// Jumps straight to END, so the next Update only restores layers and finishes.
			m_State = STATE.END;
		}
	}
}
