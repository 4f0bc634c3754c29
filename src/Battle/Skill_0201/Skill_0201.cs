/*
 * Defines three skills for one card: an attack skill, an activated main-phase skill and an
 * evolution skill. The attack and evolution skills only pass constants to DefaultAttack and
 * DefaultEvolution. The activated skill is a per-frame state machine that fades the field, runs a
 * HandToDrop flow to discard one hand card, and logs the chosen index for the other side. It then
 * draws one card, re-lays out the hand and waits for the hand cards to stop moving.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0201
{
	//=============================================================================
	//--アタック：１枚ドロー、パワー+5000。
	//--起動：自分のメインフェイズ中、手札１枚を捨てて１枚ドローする。
	//--進化：手札に１枚加える。
	//=============================================================================
	//====================================================================================================
	// アタックスキル
	//====================================================================================================
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;

		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Attack skill = new Attack();
			// Draws 1 card and adds 5000 power, targeting the leader.
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);

			return skill;
		}
	}

	//=============================================================================
	// 起動スキル
	//=============================================================================
	public class Activated : SkillBase
	{
		//---------------------------------------------------------------
		private enum STATE
		{
			/// <summary>
			/// Start moves NONE to FADE. Update then steps through HAND_DROP and DRAW to EXEC, one
			/// step per call, and Stop returns to NONE.
			/// </summary>
			NONE = 0,
			FADE,				// フェードスタート
			HAND_DROP,			// 手札を捨てる
			DRAW,				// 1枚ドロー
			EXEC,				// 強制飛ばし
		};
		//---------------------------------------------------------------
		private const int SELECT_NUM = 1;
		private const int DRAW_NUM = 1;
		//---------------------------------------------------------------
		private STATE m_State;
		/// <summary>
		/// Turn at which the skill was last confirmed ready. While running, IsExecute compares it
		/// with the current turn.
		/// </summary>
		private int m_ExecTurn;
		private StateInfo m_StateInfo;
		//---------------------------------------------------------------
		private HandToDrop m_HandToDrop = new HandToDrop();
		//---------------------------------------------------------------
		public enum SKILL_PARAM_0201
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param holding the discarded hand index. The acting side writes
			/// it, and the other side reads it in Start.
			/// </summary>
			SELECT_HAND_INDEX = 3,
		}
		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Activated skill = new Activated();

			return skill;
		}

		//=========================================================================
		// スキルタイプ取得
		//-------------------------------------------------------------------------
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ACTIVATED_MAIN; }
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		//=========================================================================
		// スキルの再生をしたかフェイズに報告(スキルの成否判定の後に再生処理とかするならbool返す)
		//-------------------------------------------------------------------------
		public override bool IsPlayEffect()		{ return false; }

		//=========================================================================
		// スキル実行中？
		//-------------------------------------------------------------------------
		public override bool IsRunning(Player current_player, Player target_player)
		{
			// Running covers every state from FADE to EXEC, until Stop resets to NONE.
			return m_State != STATE.NONE;
		}

		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// When idle, readiness needs four things: an enabled player, the main phase, the
			// player's own turn and at least one hand card. Each result goes through SetReady, and
			// only the passing path records the turn.
			if (m_State == STATE.NONE)
			{
				// このスキルを発動できるプレイヤー？
				if (!IsEnableSkill(current_player, target_player))
				{
					return SetReady(false);
				}

				// メインフェイズ中のみ？
				if (state_info.Phase != StateInfo.PHASE.MAIN)
				{
					return SetReady(false);
				}

				// 自分のターン？
				if (!IsCurrentTurn(state_info, current_player))
				{
					return SetReady(false);
				}

				// 手札が0枚以上？
				if (current_player.HandCard.Count > 0)
				{
					// 発動場所の保存
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;
					return SetReady(true);
				}
				else
				{
					return SetReady(false);
				}
			}
			//--------------------------------------------------------------
			// 実行時
			// 同じターン？
			else if(m_ExecTurn == state_info.Turn)
			{
				// While running, the same turn returns SetReady(false); a different turn returns
				// true.
				return SetReady(false);
			}

			return true;
		}

		//=========================================================================
		// スキル発動開始
		//-------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
		{
			if (m_State == STATE.NONE)
			{
				// The given log decides the side: for the player's own log the selection is made
				// locally, otherwise the index is read from slot 3.
				PlayLogInfo = log;

				//--------------------------------------------------------------
				bool is_select = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				if (!is_select)
				{
					// 相手のとき
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0201.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow(is_select);

				m_State = STATE.FADE;
				//--------------------------------------------------------------
				SetReady(false);
				return true;
			}

			// Starting while already running stops the skill and reports failure.
			Stop();
			return false;
		}

		//=========================================================================
		// スキル発動中
		//-------------------------------------------------------------------------
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_end = false;

			switch (m_State)
			{
			//--------------------------------------------------------
			case STATE.FADE:
				// The fade takes 0.4 as its argument and lasts one Update before the discard
				// begins.
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				m_State = STATE.HAND_DROP;
				break;
			case STATE.HAND_DROP:
				if (m_HandToDrop.UpdateFlow(Info, current_player))
				{
					// ※※必ずいる※※
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Only the owner of the log writes the chosen index and posts it, so the
						// other side can replay it in Start.
						PlayLogInfo.Param[(int)SKILL_PARAM_0201.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					// フェイドアウト
					Field.Instance.m_FieldUI.FadeOut();

					m_State = STATE.DRAW;
				}
				break;
			//--------------------------------------------------------
			case STATE.DRAW:
				// After drawing, every hand card gets its index and the new hand size, loses
				// control and is set moving so the hand re-lays out.
				current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
				for (int i = 0; i < current_player.HandCard.Count; ++i)
				{
					current_player.HandCard[i].PosIndex = i;
					current_player.HandCard[i].PosNum = current_player.HandCard.Count;
					current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
					current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
				}
				Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);
				// Deck-out is checked right after the draw, before waiting on movement.
				phase.CheckDeckOut(current_player, target_player);
				m_State = STATE.EXEC;
				break;
			//--------------------------------------------------------
			case STATE.EXEC:
				{
					bool is_run = false;

					// 移動中かどうか
					for (int i = 0; i < current_player.HandCard.Count; ++i)
					{
						// Polls each frame. is_end is set by idle cards checked before the first
						// card still in MOVE, and stays false while the first card is moving.
						if (current_player.HandCard[i].IsState(CardInfo.STATE.MOVE))
						{
							is_run = true;
							break;
						}
						// 移動中でなければ終了
						else if (!is_run)
						{
							is_end = true;
						}
					}
				}
				break;
			}

			return is_end;
		}

		//=========================================================================
		// スキル発動中断
		//-------------------------------------------------------------------------
		public override void Stop()
		{
			// Stop and Reset both return to NONE, which also makes IsRunning false.
			m_State = STATE.NONE;
		}

		//=========================================================================
		// リセット
		//-------------------------------------------------------------------------
		public override void Reset()
		{
			Stop();
		}
	}

	//====================================================================================================
	// 進化スキル
	//====================================================================================================
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 1;			// 何枚引くの？
		private const int LIFE_BORDER = 3;			// 残りライフいくつより上にいるとき？

		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			// Life border 3 and 1 card drawn, added to the hand.
			skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);

			return skill;
		}
	}
}
