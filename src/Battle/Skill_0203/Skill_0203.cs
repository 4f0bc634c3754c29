/*
 * Defines three skills for one card: an attack skill, a persistent power skill and an evolution
 * skill. The persistent skill tracks each Oozaru character on the player's field in ExecutedList,
 * giving every new one +5000 power during the player's turn. It withdraws the bonus from cards
 * that leave the character position, and clears everything at the end of the turn or when the card
 * evolves. IsExecute registers cards and reports pending work. Start removes departed cards and
 * queues new ones, and Update powers up the queued cards one at a time. The attack and evolution
 * skills only pass constants to their default bases.
 */
using Battle;
using UnityEngine;
using System.Collections.Generic;

namespace Battle.Skill_0203
{
	//=============================================================================
	//--アタック：１枚ドロー、パワー+5000。
	//--永続：自分のターン中、自分の場の特徴[大猿]のキャラのパワー+5000。
	//--進化：残りライフ条件４。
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
	// 永続スキル
	//=============================================================================
	public class Eternity : SkillBase
	{
		private enum EXE_STATE
		{
			/// <summary>
			/// Per-card entry states in ExecutedList: UP_PARAM marks a newly registered card, EXEC
			/// a card queued by Start, RUN a card already powered up, and DELETE a card to be
			/// removed.
			/// </summary>
			NONE = 0,
			UP_PARAM,		// 攻撃力アップ
			EXEC,
			RUN,
			END,
			DELETE
		}
		//---------------------------------------------------------------
		private enum STATE
		{
			/// <summary>
			/// Drives Update. CHECK picks the next queued card, UP_PARAM powers it up, and NONE
			/// reports completion.
			/// </summary>
			NONE = 0,

			CHECK,
			UP_PARAM,
		};
		//---------------------------------------------------------------
		private const int UP_PARAM = 5000;
		//---------------------------------------------------------------
		private STATE m_State;
		private Player m_CurrentPlayer;
		private Player m_TargetPlayer;
		private CardInfo m_TargetCard;
		/// <summary>
		/// Set when Start queues work and cleared only by Stop, so IsRunning stays true after
		/// Update finishes.
		/// </summary>
		private bool m_IsExecute;
		private bool m_IsPlayEffect;
		private StateInfo m_StateInfo;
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
		public override bool IsPlayEffect()		{ return m_IsPlayEffect; }
		public override void PlaySkillEffect()
		{
			// Plays the execution effect on the card with a zero vector in place of the card's
			// effect rotation.
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3(0, 0, 0));
		}
		//=========================================================================
		// スキル実行中？
		//-------------------------------------------------------------------------
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return m_IsExecute;
		}

		//=========================================================================
		// スキル発動できる？
		//-------------------------------------------------------------------------
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			m_StateInfo = state_info;
			// The effect flag is cleared on every check and set again only by Start when new cards
			// are queued.
			m_IsPlayEffect = false;

			// カレントプレイヤーのみ実行
			if (!IsCurrentTurn(state_info, current_player))
			{
			    return false;
			}

			// 終了ターン？
			if (IsEndTurn(state_info))
			{
				// 終了ターンだった時、発動中なら終了（効果は１ターンのみ）
				if (m_IsExecute)
				{
					// At the end of the turn, an active bonus is removed from every powered card
					// and the list is cleared, so the bonus lasts one turn.
					Stop();
					m_IsExecute = false;

					return false;
				}
				else
				{
					return false;
				}
			}


			if (Card.IsEvolution())
			{
				if (m_IsExecute)
				{
					// Once the card has evolved, an active bonus is withdrawn the same way.
					Stop();
					m_IsExecute = false;
					return false;
				}
			}

			// このスキルが使えるプレイヤー？
			if (!IsEnableSkill(current_player, target_player))
			{
				return false;
			}
			//--------------------------------------------------------
			// 自分ならば場のキャラをチェックする
			bool append = false;
			for (int i = 0; i < current_player.CharacterCard.Count; ++i)
			{
				// Each Oozaru character not yet listed is added in UP_PARAM. Any addition makes
				// the skill ready.
				if (CheckExecutedList(current_player.CharacterCard[i], (int)EXE_STATE.UP_PARAM))
				{
					append = true;
				}
			}
			if (append)
			{
				return true;
			}
			//--------------------------------------------------------
			// 状態チェック
			for (int i = 0; i < ExecutedList.Count; i++)
			{
				// Ready if an entry is still pending, or if a powered entry's card has left the
				// character position and must be powered down in Start.
				switch (ExecutedList[i].State)
				{
					// 攻撃力アップ状態？
				case (int)EXE_STATE.UP_PARAM:
					// 実行待ち
				case (int)EXE_STATE.EXEC:
					return true;
					// 実行中
				case (int)EXE_STATE.RUN:
					// キャラじゃない？
					if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
					{
						return true;
					}
					break;
				}
			}

			return false;
		}

		//=========================================================================
		// スキル発動開始
		//-------------------------------------------------------------------------
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			m_TargetPlayer = target_player;

			//--------------------------------------------------------------
			// 場から離れたキャラのパワーアップを解除する。
			for (int i = 0; i < ExecutedList.Count; i++)
			{
				// 処理実行中？
				if (ExecutedList[i].State == (int)EXE_STATE.RUN)
				{
					// Cards no longer in the character position lose the bonus and are marked
					// DELETE. In this branch is_leave is always true.
					bool is_leave = false;
					// キャラでなければ
					if (ExecutedList[i].CardInfo.Position != CardInfo.POSITION.CHARACTER)
					{
						is_leave = true;
					}

					if (is_leave)
					{
						//--------------------------------------------------------------
						// とりあえずターンプレイヤー側で処理する
						BattleFieldPowerDown(m_StateInfo, current_player, target_player, UP_PARAM, ExecutedList[i].CardInfo.Card);
						// 削除
						ExecutedList[i].State = is_leave ? (int)EXE_STATE.DELETE : (int)EXE_STATE.END;
					}
				}
			}
			//--------------------------------------------------------------
			// 新規追加分を実行待ちにする
			bool is_exec = false;
			for (int i = 0; i < ExecutedList.Count; i++)
			{
				// パワーアップ時？
				if (ExecutedList[i].State == (int)EXE_STATE.UP_PARAM)
				{
					// Newly registered cards are queued for Update.
					ExecutedList[i].State = (int)EXE_STATE.EXEC;
					is_exec = true;
				}
			}

			//--------------------------------------------------------------
			// 実行？
			if (is_exec)
			{
				m_IsExecute = true;
				m_IsPlayEffect = true;
				// Start succeeds only when something was queued. Otherwise it returns false after
				// any cleanup.
				m_State = STATE.CHECK;
			}

			//--------------------------------------------------------------
			// 削除対象は削除する。
			for (int i = ExecutedList.Count - 1; i >= 0 ; i--)
			{
				if (ExecutedList[i].State == (int)EXE_STATE.DELETE)
				{
					ExecutedList.Remove(ExecutedList[i]);
				}
			}

			return m_State == STATE.CHECK;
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
			case STATE.CHECK:
				//--------------------------------------------------------------
				// 処理対象数分実行
				m_TargetCard = null;
				for (int i = 0; i < ExecutedList.Count; i++)
				{
					// 実行対象？
					if (ExecutedList[i].State == (int)EXE_STATE.EXEC)
					{
						// Takes only the first queued card per call. With two new Oozaru, Update
						// returns true on the sixth call: pick A, power A, pick B, power B, find
						// none, report the end.
						ExecutedList[i].State = (int)EXE_STATE.RUN;
						m_TargetCard = ExecutedList[i].CardInfo;
						break;
					}
				}

				m_State = (m_TargetCard != null) ? STATE.UP_PARAM : STATE.NONE;
				break;
			//--------------------------------------------------------------
			// 攻撃力アップ？
			case STATE.UP_PARAM:
				// とりあえずターンプレイヤー側で処理する
				BattleFieldPowerUp(m_StateInfo, current_player, target_player, UP_PARAM, m_TargetCard.Card);
				// Returns to CHECK so the next queued card is picked on the following call.
				m_State = STATE.CHECK;
				break;
			//--------------------------------------------------------------
			 case STATE.NONE:
					// 終了状態
					is_end = true;
				break;
			}

			return is_end;
		}

		//=========================================================================
		// スキル発動中断
		//-------------------------------------------------------------------------
		public override void Stop()
		{
			//--------------------------------------------------------------
			// 全パワーダウン
			for (int i = 0; i < ExecutedList.Count; i++)
			{
				// 実行中のみ
				if (ExecutedList[i].State == (int)EXE_STATE.RUN)
				{
					// Only RUN entries received the bonus, so only they are powered down. The list
					// is then cleared, and cards on the field are registered again on a later
					// check.
					BattleFieldPowerDown(m_StateInfo, m_CurrentPlayer, m_TargetPlayer, UP_PARAM, ExecutedList[i].CardInfo.Card);
				}
			}

			ExecutedList.Clear();

			m_State = STATE.NONE;
			m_IsExecute = false;
		}

		//----------------------
		// 場の特徴[大猿]のキャラを未登録なら登録する。
		//----------------------
		private bool CheckExecutedList(CardInfo info, int exe_state)
		{
			// Registers only Oozaru cards in the character position, matched by UID so no card is
			// listed twice.
			if (CardTable.IsFeatureOozaru(info.FeatureID) && info.Position == CardInfo.POSITION.CHARACTER)
			{
				// 登録済み？
				bool is_find = false;
				for (int i = 0; i < ExecutedList.Count; i++)
				{
					if (info.UID == ExecutedList[i].CardInfo.UID)
					{
						is_find = true;
						break;
					}
				}

				// 追加したら
				if (!is_find)
				{
					ExecutedInfo add = new ExecutedInfo();
					add.State = exe_state;
					add.CardInfo = info;
					ExecutedList.Add(add);

					return true;
				}
			}

			return false;
		}

		//--------------------------------------------------------------------------
		// パワーアップ対象？
		//--------------------------------------------------------------------------
		public override bool IsPowerUpTarget(CardInfo info)
		{
			// 実行中のカードが存在する時
			return IsExecutedListTarget(info, (int)EXE_STATE.RUN);
		}
	}

	//====================================================================================================
	// 進化スキル
	//====================================================================================================
	public class Evolution : DefaultEvolution
	{
		private const int DRAW_NUM = 0;			// 何枚引くの？
		private const int LIFE_BORDER = 4;			// 残りライフ条件

		//=========================================================================
		// コンストラクタ
		//=========================================================================
		public static SkillBase Create()
		{
			Evolution skill = new Evolution();
			// Life condition 4, 0 cards drawn, with the hand type.
			skill.SetParam(LIFE_BORDER, DRAW_NUM, DefaultEvolution.TYPE.HAND);

			return skill;
		}
	}
}
