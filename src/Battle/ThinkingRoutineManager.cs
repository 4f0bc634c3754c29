/*
 * Keeps one AI decision routine per AI-controlled player and forwards each battle-phase request to
 * the routine whose AIPlayerID matches the current player. Init must run first to store the
 * StateInfo; AddThinkingRoutine then attaches a routine component to this GameObject, picking a
 * mission routine or a tutorial routine from the global Setting singleton. Each Thinking* method
 * is polled repeatedly, and once the routine reports completion a shared one-second delay must
 * also pass before its PlayLogInfo is returned; until then the result is null. The other public
 * members pass setup and tutorial queries through, returning a fixed default when no routine
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// Thinking routine manager.
	/// </summary>
	public class ThinkingRoutineManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds that must pass between the first poll that finds a decision complete and the
		/// poll that returns it; compared against Time.time in IsThinkingTimeComplete.
		/// </summary>
		private const float THINKING_TIME = 1.0f;

		// ステート情報.
		private StateInfo m_StateInfo = null;
		// 考える時間.
		private float m_ThinkingTime = 0.0f;
		// AIの考えルーチンリスト.
		private List<ThinkingRoutineBase> m_ThinkingRoutineList = new List<ThinkingRoutineBase>();
		
		#region メソッド.
		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init(StateInfo state_info)
		{
			// Kept so AddThinkingRoutine can hand it to each routine's BaseInit, so Init has to
			// run before any routine is added.
			this.m_StateInfo = state_info;
			// Zero marks the delay timer as idle, so the next completed decision starts a fresh
			// one-second wait.
			m_ThinkingTime = 0.0f;
			// This only reserves room. Routines already in the list are not removed, so routines
			// added before a repeated Init call stay and are still matched.
			this.m_ThinkingRoutineList.Capacity = 2;
		}

		/// <summary>
		/// 思考ルーチンの追加.
		/// </summary>
		public void AddThinkingRoutine(Player ai_player, Player target_player, bool is_tutorial)
		{
			// Stays null only in the free-battle branch when SelectedFreeBattleStage is not one of
			// its four listed stages. BaseInit below is called without a null check, so that stage
			// must be one of the four.
			ThinkingRoutineBase thinking = null;

			// ミッションバトルはミッションデータの評価で考える
			if(Setting.Instance.m_MissionID != string.Empty && !is_tutorial){
				// A non-empty mission ID outside a tutorial means a mission battle. It gets a
				// ThinkingRoutineMission and returns early, so the tutorial settings are never
				// read.
				thinking = this.gameObject.AddComponent<ThinkingRoutineMission>();
				thinking.BaseInit(m_StateInfo, ai_player, target_player);
				this.m_ThinkingRoutineList.Add(thinking);
				return;
			}
			
			// Otherwise the routine is chosen from the global tutorial settings, not from the
			// arguments. Stages with no case fall back to the generic ThinkingRoutineTutorial.
			switch(Setting.Instance.m_TutorialStage){
				case TutorialApplication.TutorialStage.Beginner1:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Beginner1>();
					break;
				case TutorialApplication.TutorialStage.Beginner2:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Beginner2>();
					break;
				case TutorialApplication.TutorialStage.Beginner3:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Beginner3>();
					break;
				case TutorialApplication.TutorialStage.Intermediate1:
					// Chapter 0 selects the A variant. Any other chapter value, including negative
					// ones, selects B.
					if(Setting.Instance.m_TutorialChapter == 0){
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Intermediate1A>();
					}else{
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Intermediate1B>();
					}
					break;
				case TutorialApplication.TutorialStage.Intermediate2:
					if(Setting.Instance.m_TutorialChapter == 0){
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Intermediate2A>();
					}else{
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Intermediate2B>();
					}
					break;
				case TutorialApplication.TutorialStage.Advanced:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Advanced>();
					break;
				case TutorialApplication.TutorialStage.Additional_Mission1:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission1>();
					break;
				case TutorialApplication.TutorialStage.Additional_Mission2:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission2>();
					break;
				case TutorialApplication.TutorialStage.Additional_Mission3:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission3>();
					break;

				// Free battle reuses the routine types of the direct cases above, chosen by the
				// stage stored in TutorialApplication.SelectedFreeBattleStage rather than by
				// m_TutorialStage.
				case TutorialApplication.TutorialStage.Additional_FreeBattle:
					switch(TutorialApplication.SelectedFreeBattleStage){
					case TutorialApplication.TutorialStage.Advanced:
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Advanced>();
						break;
					case TutorialApplication.TutorialStage.Additional_Mission1:
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission1>();
						break;
					case TutorialApplication.TutorialStage.Additional_Mission2:
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission2>();
						break;
					case TutorialApplication.TutorialStage.Additional_Mission3:
						thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial_Additional_Mission3>();
						break;
					}
					break;

				default:
					thinking = this.gameObject.AddComponent<ThinkingRoutineTutorial>();
					break;
			}
			
			// Every branch adds the routine as a component on this same GameObject. BaseInit
			// receives the stored StateInfo and both players, and the list keeps the routine so
			// GetCurrentThinkingRoutine can find it later by AIPlayerID.
			thinking.BaseInit(m_StateInfo, ai_player, target_player);
			this.m_ThinkingRoutineList.Add(thinking);
		}

		/// <summary>
		/// 準備フェイズの思考.
		/// </summary>
		public PlayLogInfo ThinkingPrepare(Player current_player)
		{
			// Two gates apply. The routine's ThinkingPrepare runs on every poll, and only once it
			// returns true does the delay start. For example, if it first returns true at
			// Time.time 10.0, the timer records 10.0 and this returns null until a poll at 11.0 or
			// later. The && skips the routine call when no routine matches.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingPrepare() == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					// The timer is cleared before returning so the next decision, in any phase and
					// for any routine, waits its own full second.
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			// Null covers three cases: no routine for this player, the routine not finished yet,
			// or the delay still running. Callers cannot tell these apart.
			return null;
		}
		
		/// <summary>
		/// チャージフェイズの思考.
		/// </summary>
		public PlayLogInfo ThinkingCharge(Player current_player)
		{
			// Same gate as ThinkingPrepare, using the routine's charge-phase decision.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingCharge() == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// メインフェイズの思考.
		/// </summary>
		public PlayLogInfo ThinkingMain(Player current_player, SkillFlow skill_flow)
		{
			// skill_flow is passed to the routine unchanged; the completion and delay gate is the
			// same as in ThinkingPrepare.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingMain(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// バトルフェイズの思考.
		/// </summary>
		public PlayLogInfo ThinkingBattle(Player current_player, SkillFlow skill_flow)
		{
			// Battle-phase decision; the gate and timer reset are the same as in the other
			// Thinking* methods.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingBattle(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// バレットフェイズの思考.
		/// </summary>
		public PlayLogInfo ThinkingBullet(Player current_player, SkillFlow skill_flow)
		{
			// Bullet-phase decision; it shares the single delay timer with every other phase.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingBullet(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// デフェンス用の思考.
		/// </summary>
		public PlayLogInfo ThinkingDefense(Player current_player, SkillFlow skill_flow)
		{
			// Defense decision, gated and reset like the other phases.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingDefense(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// カウンター攻撃用の思考.
		/// </summary>
		public PlayLogInfo ThinkingCounterAttack(Player current_player, SkillFlow skill_flow)
		{
			// Counter-attack decision, gated and reset like the other phases.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingCounterAttack(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// カウンター設置用の思考.
		/// </summary>
		public PlayLogInfo ThinkingCounterPlace(Player current_player, SkillFlow skill_flow)
		{
			// Counter-placement decision, gated and reset like the other phases.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingCounterPlace(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// ブロッカーのスキル用の思考.
		/// </summary>
		public PlayLogInfo ThinkingBlockerSkill(Player current_player, SkillFlow skill_flow)
		{
			// Blocker-skill decision, gated and reset like the other phases.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingBlockerSkill(skill_flow) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// 対象外スキル用思考.
		/// </summary>
		public PlayLogInfo ThinkingOtherSkill(Player current_player, SkillBase skill)
		{
			// This one takes a single SkillBase instead of a SkillFlow; otherwise it follows the
			// same gate.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null && thinking.ThinkingOtherSkill(skill) == true){
				// 思考完了した.
				if(IsThinkingTimeComplete() == true){
					m_ThinkingTime = 0.0f;
					thinking.ThinkingReset();
					return thinking.AIPlayLogInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// 自分が先攻か.
		/// </summary>
		/// <returns><c>true</c>, if player first was ised, <c>false</c> otherwise.</returns>
		public bool IsPlayerFirst(Player current_player)
		{
			// Unlike the Thinking* methods, the query and setup pass-throughs below call the
			// routine directly, with no delay timer.
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.IsPlayerFirst();
			}
			
			return false;
		}

		public StateInfo.PHASE GetStartPhase(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.GetStartPhase();
			}
			
			// DRAW is the start phase when no routine matches the player.
			return StateInfo.PHASE.DRAW;
		}

		public void SetUpPrepare(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				thinking.SetUpPrepare();
			}
		}

		/// <summary>
		/// False when no routine matches the player.
		/// </summary>
		public bool IsPlayerCharge(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.IsPlayerCharge();
			}
			
			return false;
		}

		/// <summary>
		/// With no matching routine, this and the two tutorial queries below return false.
		/// </summary>
		public bool IsTutorialFinish(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.IsTutorialFinish();
			}
			
			return false;
		}
		
		public bool IsTutorialDefeated(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.IsTutorialDefeated();
			}
			
			return false;
		}
		
		public bool HasNextTutorial(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.HasNextTutorial();
			}
			
			return false;
		}

		public int SetUpMain(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpMain();
			}
			
			// 0 is returned when no routine matches the player.
			return 0;
		}

		public void SetUpMainStep(Player current_player, int step)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				thinking.SetUpMainStep(step);
			}
		}

		#region チュートリアルのセットアップ関連処理.
		/// <summary>
		/// Each tutorial setup pass-through returns false when no routine matches, the same value a
		/// routine may return, so the two cases cannot be told apart.
		/// </summary>
		public bool SetUpCommonTutorialStep(Player current_player, StateInfo.PHASE phase, int phase_state)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpCommonTutorialStep(phase, phase_state);
			}
			
			return false;
		}

		public bool SetUpPrepareTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpPrepareTutorialDialog();
			}

			return false;
		}

		public bool SetUpChargeTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpChargeTutorialDialog();
			}

			return false;
		}

		public bool SetUpMainTutorialDialog(Player current_player, int step)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpMainTutorialDialog(step);
			}

			return false;
		}

		public bool SetUpBattleTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpBattleTutorialDialog();
			}

			return false;
		}

		public bool SetUpBulletTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpBulletTutorialDialog();
			}

			return false;
		}

		public bool SetUpDefenseTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpDefenseTutorialDialog();
			}

			return false;
		}

		public bool SetUpResultTutorialDialog(Player current_player)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpResultTutorialDialog();
			}

			return false;
		}

		public bool SetUpCommonTutorialDialog(Player current_player, StateInfo.PHASE phase, int phase_state)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.SetUpCommonTutorialDialog(phase, phase_state);
			}

			return false;
		}
		#endregion

		/// <summary>
		/// False when no routine matches, so a missing routine reads as an unfinished step.
		/// </summary>
		public bool IsCompleteMainStep(Player current_player, int step)
		{
			ThinkingRoutineBase thinking = GetCurrentThinkingRoutine(current_player);
			if(thinking != null){
				return thinking.IsCompleteMainStep(step);
			}
			
			return false;
		}

		/// <summary>
		/// 思考完了したかどうか.
		/// </summary>
		/// <returns></returns>
		private bool IsThinkingTimeComplete()
		{
			// Zero is the idle marker. The first call records Time.time and returns false, so a
			// decision is never released on the same poll that completed it. If Time.time is
			// exactly 0 on that call, the marker stays zero and the next poll starts the wait
			// instead.
			if(this.m_ThinkingTime == 0.0f){
				this.m_ThinkingTime = Time.time;
			
			}else{
				// With a start of 10.0, a poll at 10.5 gives false and one at 11.0 gives true.
				// This method never clears the timer; the calling Thinking* method does that
				// before returning.
				if(Time.time >= this.m_ThinkingTime + THINKING_TIME){
					return true;
				}
			}
			
			return false;
		}

		private ThinkingRoutineBase GetCurrentThinkingRoutine(Player current_player)
		{
			// A linear search that returns the first match, so a later routine with a duplicate
			// AIPlayerID is never reached. current_player must not be null, because its Info.ID is
			// read without a check.
			for(int i = 0; i < m_ThinkingRoutineList.Count; i++){
				if(m_ThinkingRoutineList[i].AIPlayerID == current_player.Info.ID){
					return m_ThinkingRoutineList[i];
				}
			}
			
			return null;
		}

		#endregion
	}
}
