/*
 * Sets up an attack, a strike and an evolution. BaseStrike holds the strike logic: when a strike
 * check passes it arms, Start runs DeckDrawToEnergy for m_DrawCard cards, and Update reports
 * completion once that flow ends. Strike only sets the count to 1, and the evolution draws 0 at
 * life 4.
 */
using UnityEngine;

namespace Battle.Skill_0028
{
	//「ゴーハート!!」のスキル処理
	public class Attack : DefaultAttack
	{
		//上昇するパワー値
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 5000;
		public Attack(){}

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return attack;
		}
	}

	//「パーフェクトアンバランス!!」のスキル処理
	public class Strike : BaseStrike
	{
		//ドロー数
		private const int DRAW_NUM = 1;
		public Strike(){}

		public static SkillBase Create()
		{
			Strike strike = new Strike();
			// The count is stored in m_DrawCard and read by Start when the flow begins.
			strike.SetParam(DRAW_NUM);
			return strike;
		}
	}

	public class BaseStrike : DefaultStrike
	{
		//処理用引数
		private STATE m_State = STATE.NONE;

		//登録用
		protected int m_DrawCard = 0;

		//一時依存用クラス
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		public BaseStrike(){}

		protected void SetParam(int draw_card)
		{
			m_DrawCard = draw_card;
		}
		
		public override bool IsPlayEffect()
		{
			// True only while the energy draw flow is running.
			return (m_State == STATE.DRAW_ENERGY);
		}

		//処理に入る条件を満たしているか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//パンチ判定の場合
				if(IsExecuteStrikeSkill(state_info, current_player, target_player) == false){ return false; }
				// Arms on a passing strike check and answers true until Start runs.
				m_State = STATE.EXEC_WAIT;
				return true;
			}
			else if(m_State == STATE.EXEC_WAIT){ return true; }
			//攻撃完了してたら処理をもとに戻す
			else if(current_player.AttackCard != null && current_player.AttackCard.UID == Info.UID){ return false; }
			else if(m_State == STATE.RESULT_CHECK)
			{
				Stop();
				return false;
			}
			// Reached after Start while this card is not the attacker, so the running flow carries
			// on.
			return true;
		}

		//初回処理
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.EXEC_WAIT)
			{
				// Runs the draw-to-energy flow with the stored count.
				m_DeckDrawToEnergy.StartFlow(m_DrawCard);
				m_State = STATE.DRAW_ENERGY;
				return true;
			}
			else
			{
				// Any state other than EXEC_WAIT resets to NONE and refuses to start.
				Stop();
				return false;
			}
		}

		//更新
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool is_next = false;
			switch(m_State)
			{
				case STATE.DRAW_ENERGY:
					if(m_DeckDrawToEnergy.UpdateFlow(phase, current_player, target_player))
					{
						m_State = STATE.END;
					}
					break;
					
				case STATE.END:
					is_next = true;
					break;
			}
			return is_next;
		}

		//終了
		public override void Stop()
		{
			// Going back to NONE lets a later strike check arm the skill again.
			m_State = STATE.NONE;
		}

		//リセット処理
		public override void Reset()
		{
			Stop();
		}

		//ストライク処理の引数
		private enum STATE
		{
			NONE					= 0,
			RESULT_CHECK			,
			EXEC_WAIT				,
			DRAW_ENERGY				,
			END						,
		}
	}

	//「俺の戦士の紋章がそう輝いてる!!」のスキル処理
	public class Evolution : DefaultEvolution
	{
		//進化で引くカード数
		private const int DRAW_NUM = 0;
		//発動するライフ値
		private const int LIFE_BORDER = 4;
		public Evolution(){}

		public static SkillBase Create()
		{
			Evolution evolution = new Evolution();
			// DRAW_NUM is 0, so this evolution triggers at life 4 but draws nothing to hand.
			evolution.SetParam(LIFE_BORDER, DRAW_NUM, TYPE.HAND);
			return evolution;
		}
	}
}
