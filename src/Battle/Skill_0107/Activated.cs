/*
 * A battle-time skill for a card in the hero position. It runs a hand-drop selection and then
 * raises battlefield power by 5000, and it later removes that raise. Start saves both players and
 * starts the selection: the local player chooses, and otherwise the saved hand index is replayed
 * from the log. Update then goes through FADE, HAND_DROP, UP_PARAM and UP_WAITING. PowerReset
 * removes the raise and sets END. IsExecute calls it once the current player's battle phase comes
 * again, and Reset calls it too. At turn end IsExecute reports true, and Start then calls Stop,
 * which turns END back into NONE.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0107
	{
		public class Activated : SkillBase
		{
			/// <summary>
			/// The same amount goes to BattleFieldPowerUp and BattleFieldPowerDown, so the raise
			/// and its removal cancel exactly.
			/// </summary>
			private const int POWER_UP_PARAM = 5000;
			public enum SKILL_PARAM_0107
			{
				/// <summary>
				/// Slot in PlayLogInfo.Param for the chosen hand index. Update writes it for
				/// locally played turns, and Start reads it back when the turn is replayed.
				/// </summary>
				SELECT_HAND_INDEX = 3,
			}
			/// <summary>
			/// The values follow the order Update moves through. NONE is idle, and IsRunning counts
			/// every other value as running.
			/// </summary>
			private enum STATE
			{
				NONE = 0,
				FADE,
				HAND_DROP,
				UP_PARAM,
				UP_WAITING,
				END,
			}

			private STATE m_State;
			private StateInfo m_StateInfo;
			private int m_ExecTurn = 0;
			private Player m_CurrentPlayer;
			private Player m_TargetPlayer;

			/// <summary>
			/// Drives the hand selection and drop. StartFlow is called in Start, and Update polls
			/// UpdateFlow until it reports the flow done.
			/// </summary>
			private HandToDrop m_HandToDrop = new HandToDrop();

			//---------------------------------------------------------------
			public Activated()
			{
			}

			//---------------------------------------------------------------
			public static new SkillBase Create() { return new Activated(); }

			//---------------------------------------------------------------
			public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_BATTLE; }
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}
			public override bool IsPlayEffect() { return false; }

			//---------------------------------------------------------------
			public override bool IsRunning(Player current_player, Player target_player)
			{
				if (m_State != STATE.NONE)
					return true;
				return false;
			}
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				// Kept so that the power change can be made and removed later, outside this call.
				m_StateInfo = state_info;
				if (m_State == STATE.NONE)
				{
					//明示型スキル
					if (!IsEnableSkill(current_player, target_player))
						return SetReady(false);

					//バトルとダメージが鍵
					if (state_info.Phase != StateInfo.PHASE.BATTLE && state_info.Phase != StateInfo.PHASE.DEFENSE)
						return SetReady(false);

					//バトルはオフェンス側、ダメージはディフェンス側
					if (state_info.Phase != StateInfo.PHASE.DEFENSE)
					{
						// In the battle phase the acting side must be current_player's turn. In
						// the defense phase it must be target_player's turn.
						if (!IsCurrentTurn(state_info, current_player))
							return SetReady(false);
					}
					else
					{
						if (!IsCurrentTurn(state_info, target_player))
							return SetReady(false);
					}

					if (Info.Position != CardInfo.POSITION.HERO)
						return SetReady(false);

					//手札がある時(キャプテンは必ず手札が増えるはず)
					if (current_player.HandCard.Count > 0)
					{
						//ターンのチェックだけ行う
						m_ExecTurn = state_info.Turn;
						return SetReady(true);
					}

					return SetReady(false);
				}
				else
				{
					// Once the current player's battle phase comes again, the raise applied
					// earlier is removed and the state moves from UP_WAITING to END.
					if (IsCurrentBattlePhase(state_info, current_player, null))
					{
						PowerReset();
					}

					//ターン終了時にUPしていたパラメータを戻す
					if (m_State == STATE.END)
					{
						// Only this path returns true without SetReady. The engine then calls
						// Start again, whose non-NONE branch calls Stop to put the skill back to
						// NONE.
						if (IsEndTurn(state_info))
						{
							//終了時である。
							return true;
						}
					}

					// Every other running state reports not ready, so the skill is not offered
					// again in the middle of its flow.
					return SetReady(false);
				}
			}
			public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
			{
				m_CurrentPlayer = current_player;
				m_TargetPlayer = target_player;

				if (m_State == STATE.NONE)
				{
					PlayLogInfo = log;

					// False means the selection comes from the log rather than from the local
					// player.
					bool is_player = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if (!is_player)
					{
						//オートの時は保存されてるログからデータを読み取る
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0107.SELECT_HAND_INDEX];
					}

					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow(is_player);

					m_State = STATE.FADE;

					// Clears the ready flag for the whole run.
					SetReady(false);

					return true;
				}

				// Reached only when the skill is already running. Stop acts only in END, so
				// calling it mid-flow leaves the pending power removal in place.
				Stop();

				return false;
			}
			public override bool Update(PhaseBase phase, Player current_player, Player target_player)
			{
				bool ret = false;

				switch (m_State)
				{
					case STATE.FADE:
						Field.Instance.m_FieldUI.FadeIn();
						m_State = STATE.HAND_DROP;
						break;
					case STATE.HAND_DROP:
						// Polled on every call. It returns true once the hand card has been chosen
						// and dropped, and only then is the index known for the log.
						if (m_HandToDrop.UpdateFlow(Info, current_player))
						{
							Field.Instance.m_FieldUI.FadeOut();
							if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
							{
								//ログに追加するスキルごとの追加情報
								PlayLogInfo.Param[(int)SKILL_PARAM_0107.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							m_State = STATE.UP_PARAM;
						}
						break;
					case STATE.UP_PARAM:
						// Uses the players saved in Start, not Update's arguments, so PowerReset
						// later removes the raise from the same pair.
						BattleFieldPowerUp(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM);
						m_State = STATE.UP_WAITING;
						break;
					// Both states report the step as done, while the raise stays in place until
					// PowerReset runs.
					case STATE.UP_WAITING:
					case STATE.END:
						ret = true;
						break;

				}

				return ret;
			}
			public override void Stop()
			{
				switch (m_State)
				{
					case STATE.END:
						m_State = STATE.NONE;
						break;
				}
			}
			
			//---------------------------------------------------------------
			public override void Reset()
			{
				// The order matters. PowerReset only acts in UP_WAITING, so clearing the state to
				// NONE first would leave the 5000 applied.
				PowerReset();
				m_State = STATE.NONE;
			}

			private void PowerReset()
			{
				// After the first call the state is END, so the power is lowered only once.
				if (m_State == STATE.UP_WAITING)
				{
					BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, POWER_UP_PARAM, null, false);
					m_State = STATE.END;
				}
			}
		}
	}
}
