/*
 * Defines three skills for one card: an attack skill, a persistent power skill and an activated
 * discard-and-draw skill. The persistent skill applies +10000 to the player's field while it is
 * their turn and their drop zone holds at least 10 Saiyan cards. It removes the bonus through Stop
 * when the turn ends or the count falls short. The activated skill is a per-frame state machine:
 * fade, discard one hand card through HandToDrop, log the index, draw one card, then wait for the
 * hand to finish moving. All skills are driven by the caller through IsExecute, Start and repeated
 * Update calls.
 */
using Battle;
using UnityEngine;

namespace Battle.Skill_0202
{
	//=============================================================================
	//--(1)自分の控え室に特徴[サイヤ人]のカードが10枚以上ある時、
	//--自分のターン中、自分の場のパワーを+10000する。
	//--(2)自分のメインフェイズ中、手札１枚を捨てて１枚ドローする。
	//=============================================================================

	//=============================================================================
	// メイン攻撃スキル
	//=============================================================================
	public class Attack : DefaultAttack
	{
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 0;
		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Attack skill = new Attack();
			// Draws 1 card and adds no power, targeting the leader.
			skill.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);

			return skill;
		}
	}

	//=============================================================================
	// 永続スキル
	//=============================================================================
	public class Eternity : SkillBase
	{
		//---------------------------------------------------------------
		public enum STATE
		{
			/// <summary>
			/// NONE means no bonus is applied. UP_PARAM waits for Update to apply it, and
			/// UP_WAITING means it is applied.
			/// </summary>
			NONE = 0,

			UP_PARAM,
			UP_WAITING,
		};
		//---------------------------------------------------------------
		private const int DROP_BORDER_NUM = 10;
		/// <summary>
		/// Added to the field by Update and removed by the same amount in Stop.
		/// </summary>
		private const int UP_PARAM = 10000;
		//---------------------------------------------------------------
		private STATE m_State;
		/// <summary>
		/// Set in Start and used by both the power-up and the power-down, so both target the same
		/// player.
		/// </summary>
		private Player m_CurrentPlayer;
		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Eternity skill = new Eternity();

			return skill;
		}
		//=========================================================================
		// スキルタイプ取得
		//-------------------------------------------------------------------------
		public override SKILL_TYPE GetSkillType() { return SKILL_TYPE.ETERNITY; }

		//=========================================================================
		// スキルの再生をしたかフェイズに報告(スキルの成否判定の後に再生処理とかするならbool返す)
		//-------------------------------------------------------------------------
		public override bool IsPlayEffect()		{ return m_State == STATE.UP_PARAM; }
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
		}
		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			//--------------------------------------------------------------
			// 初期状態
			if (m_State == STATE.NONE)
			{
				// このスキルを発動できるプレイヤー？
				if (!IsEnableSkill(current_player, target_player))
				{
					// When idle, returns true only if the player is enabled, it is their turn, it
					// is not the end turn, and the drop zone passes the Saiyan border.
					return false;
				}

				// 自分のターン？
				if (!IsCurrentTurn(state_info, current_player))
				{
					return false;
				}

				// 終了ターン？
				if (IsEndTurn(state_info))
				{
					return false;
				}

				// 条件チェック
				if (!IsDropFeatureBorder(current_player, DROP_BORDER_NUM))
				{
					return false;
				}

				return true;
			}
			//--------------------------------------------------------------
			// 実行時
			else
			{
				// 終了ターン？
				// 条件(特徴)未達成？
				if (IsEndTurn(state_info) || !IsDropFeatureBorder(current_player, DROP_BORDER_NUM))
				{
					// While active, the end of the turn or too few Saiyan cards removes the bonus
					// through Stop. This branch always returns false, so the bonus is never
					// re-applied while active.
					Stop();
				}
			}

			return false;
		}

		//=========================================================================
		// スキル発動開始
		//-------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log = null)
		{
			m_CurrentPlayer = current_player;

			if (m_State == STATE.NONE)
			{
				// Only an idle skill starts. Otherwise Start returns false and only the stored
				// player changes.
				m_State = STATE.UP_PARAM;

				return true;
			}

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
			//--------------------------------------------------------------
			case STATE.UP_PARAM:
				// The bonus is applied once, and the state moves on so the next Update reports
				// completion.
				CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM);
				m_State = STATE.UP_WAITING;
				break;
			//--------------------------------------------------------------
			case STATE.UP_WAITING:
				// 終了状態
				is_end = true;
				// Update keeps returning true in UP_WAITING, and the state stays there until Stop
				// or Reset.
				break;
			}

			return is_end;
		}
		//=========================================================================
		// 条件判定
		//-------------------------------------------------------------------------
		private bool IsDropFeatureBorder(Player current_player, int border)
		{
			// Counts Saiyan cards and returns as soon as the count reaches the border. With a
			// border of 10, the tenth matching card returns true, and 9 matches return false. A
			// border of zero still needs one matching card.
			int num = 0;

			// 捨て場のカードが特徴[サイヤ人]の時
			for (int i = 0; i < current_player.DropCard.Count; i++)
			{
				if (CardTable.IsFeatureSaiyajin(current_player.DropCard[i].FeatureID))
				{
					num++;

					if (num >= border)
					{
						return true;
					}
				}
			}
			return false;
		}

		//=========================================================================
		// スキル発動中断
		//-------------------------------------------------------------------------
		public override void Stop()
		{
			// The power-down is applied without checking the state.
			CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM);
			m_State = STATE.NONE;
		}
		//=========================================================================
		// リセット
		//-------------------------------------------------------------------------
		public override void Reset()
		{
			// Only UP_WAITING has the bonus applied, so only then does Reset remove it before
			// going idle.
			if (m_State == STATE.UP_WAITING)
			{
				Stop();
			}
			m_State = STATE.NONE;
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
			/// Start moves NONE to FADE. Update advances one step per call through HAND_DROP and
			/// DRAW to EXEC, and Stop returns to NONE.
			/// </summary>
			NONE = 0,
			FADE,			// フェードスタート
			HAND_DROP,		// 手札を捨てる
			DRAW,			// 1枚ドロー
			EXEC,			// 強制飛ばし
		};
		//---------------------------------------------------------------
		public enum SKILL_PARAM_0202
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param for the discarded hand index, written by the acting side
			/// and read by the other side in Start.
			/// </summary>
			SELECT_HAND_INDEX = 3,
		}
		//---------------------------------------------------------------
		private const int SELECT_NUM = 1;
		private const int DRAW_NUM = 1;
		//---------------------------------------------------------------
		private STATE m_State;
		/// <summary>
		/// Turn at which readiness was last granted. While running, IsExecute compares it with the
		/// current turn.
		/// </summary>
		private int m_ExecTurn;
		private StateInfo m_StateInfo;
		//---------------------------------------------------------------
		private HandToDrop m_HandToDrop = new HandToDrop();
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
			// True from Start until Stop resets the state to NONE.
			return m_State != STATE.NONE;
		}

		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			// When idle, readiness needs an enabled player, the main phase, the player's own turn
			// and at least one hand card. Each outcome passes through SetReady, and only success
			// records the turn.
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
				// While running, the same turn yields SetReady(false); a different turn returns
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
				// The log decides whether the discard is chosen locally or replayed from slot 3.
				PlayLogInfo = log;

				//--------------------------------------------------------------
				bool is_select = PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo);
				if (!is_select)
				{
					// 相手のとき
					m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0202.SELECT_HAND_INDEX];
				}
				m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow(is_select);

				m_State = STATE.FADE;
				//--------------------------------------------------------------
				SetReady(false);
				return true;
			}

			// Starting while already running stops the skill and returns false.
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
				// One Update of fade-in with an argument of 0.4 before the discard flow runs.
				Field.Instance.m_FieldUI.FadeIn(0.4f);
				m_State = STATE.HAND_DROP;
				break;
			case STATE.HAND_DROP:
				if (m_HandToDrop.UpdateFlow(Info, current_player))
				{
					// ※※必ずいる※※
					if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
					{
						// Only the owner of the log records and posts the chosen index, so the
						// other side can replay it.
						PlayLogInfo.Param[(int)SKILL_PARAM_0202.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						PlayLog.Instance.AddLog(PlayLogInfo);
					}

					// フェイドアウト
					Field.Instance.m_FieldUI.FadeOut();

					m_State = STATE.DRAW;
				}
				break;
			//--------------------------------------------------------
			case STATE.DRAW:
				// Draws one card, then re-indexes the whole hand with its new size and sets every
				// card moving without control.
				current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
				for (int i = 0; i < current_player.HandCard.Count; ++i)
				{
					current_player.HandCard[i].PosIndex = i;
					current_player.HandCard[i].PosNum = current_player.HandCard.Count;
					current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
					current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
				}
				Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(), current_player.HeroCard.PlayerType);
				// Deck-out is checked immediately after the draw.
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
						// is_end comes from idle cards seen before the first card still in MOVE. A
						// moving first card keeps the skill running.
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
			// Returning to NONE makes IsRunning false and lets IsExecute start over.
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
}
