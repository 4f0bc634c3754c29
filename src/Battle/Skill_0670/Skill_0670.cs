/*
 * Defines three skills for one card: an attack skill and an evolution skill that only hand
 * constants to their base classes, and an activated main-phase skill that runs as a state machine
 * advanced by Update. The activated skill is offered in its owner's main phase when either player
 * has a character that IsPlayerSkillBreak accepts and whose Cost is 1 or less. Start moves it from
 * NONE to FADE. Each Update call then fades the field, runs the break flow, records or replays the
 * choice through the play log, fades back and moves one deck card to energy. Stop and Reset put it
 * back to NONE, which IsRunning treats as idle.
 */
using UnityEngine;

namespace Battle.Skill_0670
{
	/// <summary>
	/// スキル実装クラス(自動:戦闘に与えるダメージ+5000&ドロップから手札に加える)
	/// </summary>
	public class Attack : DefaultAttack
	{
		/// <summary>
		/// Given to DefaultAttack.SetParam as the first argument, with POWER_UP_PARAM as the
		/// second; what each one drives is decided by DefaultAttack.
		/// </summary>
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Attack();
			// TARGET_TYPE.NONE, 0 and DRAW_TYPE.HAND complete the settings; the attack behaviour
			// itself comes from DefaultAttack.
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.NONE, 0, DRAW_TYPE.HAND);
			return skill;
		}
	}

	/// <summary>
	/// スキル実装クラス(発動:戦闘ブレイク&デッキから1枚エナジーに置く)
	/// </summary>
	public class Activated : SkillBase
	{
		/// <summary>
		/// Used twice: as the count handed to the break flow in FADE and as the number of cards
		/// StartFlow moves from deck to energy in DRAW_ENERGY_IN.
		/// </summary>
		private const int DRAW_PARAM = 1;				//ドロップ枚数
		/// <summary>
		/// IsAbleBreak requires Cost at or below this, so with 1 a cost-1 character can be broken
		/// while a cost-2 one stays dimmed.
		/// </summary>
		private const int TARGET_LEVEL_BORDER = 1;      //ブレイクできるモンスターのレベル境界線

		/// <summary>
		/// Slots 3 and 4 of PlayLogInfo.Param, where the picking side stores which player was hit
		/// and which character index was chosen.
		/// </summary>
		public enum SKILL_PARAM_0670						//スキルパラメータ
		{
			SELECT_PLAYER = 3,      //攻撃を選んだプレイヤー
			SELECT_INDEX  = 4		//選んだカードのインデックス
		}

		/// <summary>
		/// 処理状態
		/// </summary>
		private enum STATE
		{
			/// <summary>
			/// Update walks these in order FADE, BATTLE_BREAK, DRAW_ENERGY_IN, DRAW_ENERGY, END;
			/// NONE is the idle state that IsRunning and IsExecute test.
			/// </summary>
			NONE,
			FADE,
            BATTLE_BREAK,
			DRAW_ENERGY_IN,
			DRAW_ENERGY,
			END
		}

		/// <summary>
		/// 選択したプレイヤー
		/// </summary>
		private enum SELECT_PLAYER
		{
			/// <summary>
			/// The log stores this number rather than a player, so a replay maps 0 back to
			/// current_player and 1 to target_player from its own point of view.
			/// </summary>
			CURRENT = 0,
			TARGET
		};

		private STATE m_State = STATE.NONE;				//状態
		private int m_ExecTurn = 0;						//実行したターン数
		/// <summary>
		/// Shared by FADE and BATTLE_BREAK; on the replaying side its break player and first
		/// selected index are filled from the log before StartFlow runs.
		/// </summary>
		private BothCharaToBreak m_BothCharaToBreak = new BothCharaToBreak();
		/// <summary>
		/// Started only after the fade-out has finished, moving DRAW_PARAM cards from deck to
		/// energy.
		/// </summary>
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Activated();
			return skill;
		}

		/// <summary>
		/// スキルタイプ取得
		/// </summary>
		/// <returns></returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		/// <summary>
		/// スキル演出再生
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		/// <summary>
		/// スキル実行中
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Every state other than NONE counts as running, including END until Stop or Reset
			// clears it.
			return (m_State != STATE.NONE);
		}

		/// <summary>
		/// スキル実行条件を満たしているかどうか
		/// </summary>
		/// <param name="state_info"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// While idle, each failed check clears readiness with SetReady(false) and returns its
			// result, and only passing every check sets readiness to true.
			if (m_State == STATE.NONE)
			{
				if (!IsEnableSkill(current_player, target_player))
				{
					return SetReady(false);
				}

				if (state_info.Phase != StateInfo.PHASE.MAIN)
				{
					return SetReady(false);
				}

				if (!IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}

				// The break may target either side, so one breakable character on either player is
				// enough to offer the skill.
				bool is_active = (IsExistBreakCard(current_player) || IsExistBreakCard(target_player));

				if (!is_active)
				{
					return SetReady(false);
				}

				return SetReady(true);
			}
			else
			{
				// While running, true is returned only at the end of the turn; on any other call
				// readiness is cleared.
				if (!IsEndTurn(state_info))
				{
					return SetReady(false);
				}

				return true;
			}
		}

		/// <summary>
		/// スキル開始
		/// </summary>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <param name="log"></param>
		/// <returns>成功すればtrue、失敗したらfalse</returns>
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			// Start only succeeds from NONE; calling it while running calls Stop, which drops the
			// skill back to idle, and returns false.
			if (m_State == STATE.NONE)
			{
				m_State = STATE.FADE;
				PlayLogInfo = log;
				IsReady = false;
				Info.IsUpdateParam = true;
				return true;
			}

			Stop();
			return false;
		}

		/// <summary>
		/// スキル実行
		/// </summary>
		/// <param name="phase"></param>
		/// <param name="current_player"></param>
		/// <param name="target_player"></param>
		/// <returns></returns>
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch(m_State)
			{
				case STATE.FADE:
					// Fading in and dimming run once, in the first Update after Start, before the
					// state moves on to BATTLE_BREAK.
					Field.Instance.m_FieldUI.FadeIn(0.4f);
					SetDimCard(current_player);
					SetDimCard(target_player);
					// On the side that is not choosing, the earlier choice is read back from the
					// log so the break flow can run with no input.
					bool is_play_player_log = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
					if (!is_play_player_log)
					{
						SELECT_PLAYER select_player = (SELECT_PLAYER)PlayLogInfo.Param[(int)SKILL_PARAM_0670.SELECT_PLAYER];
						// Example: Param[3] of 0 gives current_player and 1 gives target_player,
						// and Param[4] becomes the first selected character index.
						m_BothCharaToBreak.m_BreakPlayer = (select_player == SELECT_PLAYER.CURRENT) ? current_player : target_player;
						m_BothCharaToBreak.m_SelectCharaIndex[0] = PlayLogInfo.Param[(int)SKILL_PARAM_0670.SELECT_INDEX];
					}
					m_BothCharaToBreak.StartFlow(is_play_player_log, DRAW_PARAM, false, StateInfo.IsBattleChange, -1, true);
					Field.Instance.m_HandScrollList.End();
					m_State = STATE.BATTLE_BREAK;
					break;

				case STATE.BATTLE_BREAK:
					// UpdateFlow returns true once the break has finished; until then the state
					// stays in BATTLE_BREAK.
					if (m_BothCharaToBreak.UpdateFlow(Info, current_player, target_player))
					{
						if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
						{
							// Only the choosing side writes the log; it turns the broken player
							// back into 0 or 1 by comparing player IDs, so the other side's FADE
							// step picks the same card.
							PlayLogInfo.Param[(int)SKILL_PARAM_0670.SELECT_PLAYER] = (m_BothCharaToBreak.m_BreakPlayer.Info.ID == current_player.Info.ID) ? (int)SELECT_PLAYER.CURRENT : (int)SELECT_PLAYER.TARGET;
							PlayLogInfo.Param[(int)SKILL_PARAM_0670.SELECT_INDEX]  = m_BothCharaToBreak.m_SelectCharaIndex[0];
							PlayLog.Instance.AddLog(PlayLogInfo);
						}
						// The fade must be over before energy is drawn, which DRAW_ENERGY_IN
						// checks every frame through IsFadeActive.
						Field.Instance.m_FieldUI.FadeOut(null, 0f);
						m_State = STATE.DRAW_ENERGY_IN;
					}
					break;

				case STATE.DRAW_ENERGY_IN:
					if (!Field.Instance.m_FieldUI.IsFadeActive())
					{
						// Undoes the BattleTop layer that SetDimCard gave to breakable characters.
						SetLayerDefault(current_player);
						SetLayerDefault(target_player);
						m_DeckDrawToEnergy.StartFlow(DRAW_PARAM);
						m_State = STATE.DRAW_ENERGY;
					}
					break;

				case STATE.DRAW_ENERGY:
					if (m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
					{
						m_State = STATE.END;
					}
					break;

				case STATE.END:
					is_end = true;
					break;
			}

			return is_end;
		}

		/// <summary>
		/// スキルを止める
		/// </summary>
		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		/// <summary>
		/// リセット
		/// </summary>
		public override void Reset()
		{
			Stop();
		}

		//======================================================================
		// 内部
		//======================================================================
		private bool IsAbleBreak(Player player, CardInfo info)
		{
            // Both conditions must hold: the player-side break check, and Cost no higher than
            // TARGET_LEVEL_BORDER.
            return IsPlayerSkillBreak(player, info) && info.Cost <= TARGET_LEVEL_BORDER;
		}

		//ブレイクできるモンスターがいるかどうか
		private bool IsExistBreakCard(Player player)
		{
			// Returns on the first breakable character, so an empty character list gives false.
			for(int i = 0; i < player.CharacterCard.Count; ++i)
			{
				if (IsAbleBreak(player, player.CharacterCard[i]))
				{
					return true;
				}
			}
			return false;
		}

		//ブレイクできない対象は暗くしておく
		private void SetDimCard(Player player)
		{
			for(int i = 0; i < player.CharacterCard.Count; ++i)
			{
				// Breakable characters move to the BattleTop layer so they show above the fade,
				// and all others are set to DIM.
				if (IsAbleBreak(player, player.CharacterCard[i]))
				{
					player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop"));
				}
				else
				{
					player.CharacterCard[i].SetState(CardInfo.STATE.DIM, true);
				}
			}
		}

		private void SetLayerDefault(Player player)
		{
			for(int i = 0; i < player.CharacterCard.Count; ++i)
			{
				// Every character goes back to Default, whether or not SetDimCard raised it.
				player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer("Default"));
			}
		}
	}

	/// <summary>
	/// スキル実装クラス(進化:ライフが3以下の場合&手札に1枚加える)
	/// </summary>
	public class Evolution : DefaultEvolution
	{
		/// <summary>
		/// Given to SetParam second, after the life border and before the HAND destination.
		/// </summary>
		private const int DRAW_PARAM = 1;		//カードを加えるドロップの数
		private const int LIFE_BORDER = 3;		//ライフの境界値

		/// <summary>
		/// 生成
		/// </summary>
		/// <returns></returns>
		public static SkillBase Create()
		{
			var skill = new Evolution();
			// Argument order is life border, card count, then destination type.
			skill.SetParam( LIFE_BORDER, DRAW_PARAM, TYPE.HAND );
			return skill;
		}
	}
}
