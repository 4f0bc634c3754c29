/*
 * Gives this card a field-wide power boost of UP_PARAM after IsBattleBreak or IsSkillBreak detects
 * a break, and removes that boost at the end turn. IsExecute decides when to act. Start moves
 * m_State from NONE to UP_PARAM, or calls Stop once the effect is live. Update applies the boost
 * once and then reports completion from UP_WAITING. Stop lowers power by the same amount and
 * returns to NONE, so each boost is paired with one reduction.
 */
using UnityEngine;

using Battle;


namespace Battle.Skill_0482
{
	//共通フィールド魔法2：パワー１万アップ
	public class Automatic : SkillBase
	{
		private const int UP_PARAM = 10000;
		
		protected enum STATE : int
		{
			NONE = 0,
			UP_PARAM,
			UP_WAITING,
		}

		STATE		m_State;
		int			m_ExecTurn;			//カードをプレイした時のターン数
		Player		m_CurrentPlayer;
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
			// The effect plays only while UP_PARAM is pending, that is, between Start and the
			// Update that applies the boost.
			return (m_State == STATE.UP_PARAM);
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
			// NONE means no boost is active. In any other state the boost is applied or about to
			// be, and only the end-turn check below matters.
			if(m_State == STATE.NONE)
			{
				//スキル実行可能な状態か
				if(!IsEnableSkill(current_player, target_player))
				{
					return false;
				}
				if(Info.Position != CardInfo.POSITION.HERO)
				{
					return false;
				}
				// Either kind of break is enough to trigger. With neither, nothing happens.
				if(!IsBattleBreak(state_info, current_player, target_player) && !IsSkillBreak(current_player, target_player))
				{
					return false;
				}
				m_ExecTurn = state_info.Turn;
				return true;
			}

			//フィールド効果終了
			if(IsEndTurn(state_info))
			{
				// Once the boost is active, reaching the end turn makes this true. Start then sees
				// a non-NONE state and calls Stop, which removes the boost.
				return true;
			}

			return false;
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			if(m_State == STATE.NONE)
			{
				m_State = STATE.UP_PARAM;
				return true;
			}

			Stop();
			return false;
		}

		public override bool Update (PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;

			switch(m_State)
			{
				case STATE.UP_PARAM:
					//パワー１万アップ
					CommonFieldPowerUp(m_CurrentPlayer, UP_PARAM);
					// Moving to UP_WAITING right after the call stops the boost from being applied
					// again on later Updates. The next Update returns true.
					m_State = STATE.UP_WAITING;
					break;
				case STATE.UP_WAITING:
					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			// Lowers power by the same UP_PARAM, on the m_CurrentPlayer saved in Start, which
			// undoes the boost from Update.
			CommonFieldPowerDown(m_CurrentPlayer, UP_PARAM);
			m_State = STATE.NONE;
		}
		#endregion

		#region プライベート関数
		//ブレイクスキルで破壊
		private bool IsBattleBreak(StateInfo state_info, Player current_player, Player target_player)
		{
			//ダメージ
			if(!IsAttackBreakSkill(state_info, current_player, target_player, current_player.AttackCard))
			{
				return false;
			}
			// The attacker must still be in the character area. An attack break by a card anywhere
			// else does not count.
			if(current_player.AttackCard.Position != CardInfo.POSITION.CHARACTER)
			{
				return false;
			}
			return true;
		}

		//エナジーゾーンにあり即時破壊で破壊
		private bool IsSkillBreak(Player current_player, Player target_player)
		{
			// Scans the opponent's energy zone for a card that got there by being broken by a
			// character of the current player's side.
			for(int i = 0; i < target_player.EnergyCard.Count; i++)
			{
				//ブレイク
				CardInfo breaking = target_player.EnergyCard[i].IsAction(CardInfo.ACT_TYPE.BREAK);
				// IsAction returns the card recorded for the BREAK action, or null. Only breaks by
				// a card whose PlayerType matches the current hero's count.
				if(breaking != null && breaking.PlayerType == current_player.HeroCard.PlayerType)
				{
					// The broken card must have come from the character area, not from some other
					// zone.
					if(target_player.EnergyCard[i].PrePosition != CardInfo.POSITION.CHARACTER)
					{
						continue;
					}

					//ブレイクされる側のスキル
					if(breaking.IsAction(CardInfo.ACT_TYPE.BREAKING) == null)
					{
						continue;
					}

					//自分は対象外
					if(breaking.UID == Info.UID)
					{
						continue;
					}
					if(breaking.Position != CardInfo.POSITION.CHARACTER)
					{
						continue;
					}
					// The first energy card that passes every check is enough to return true.
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
