/*
 * Sets up an attack that draws 1 and gives 3000 to the leader, plus a strike with its own state
 * machine. When a strike check passes, the strike draws 1 card from deck to hand, renumbers the
 * hand and checks for deck-out. It waits until no hand card is still moving, then runs
 * DeckDrawToEnergy for 1 card before reporting completion.
 */
using UnityEngine;

namespace Battle.Skill_0029
{
	//「水影魚（ミカゲウオ）!!」のスキル処理
	public class Attack : DefaultAttack
	{
		//上昇するパワー値
		private const int DRAW_PARAM = 1;
		private const int POWER_UP_PARAM = 3000;
		public Attack(){}

		public static SkillBase Create()
		{
			Attack attack = new Attack();
			attack.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return attack;
		}
	}

	//「スクールイルカダイバー!!」のスキル処理
	public class Strike : DefaultStrike
	{
		//ドローする枚数
		private const int DRAW_NUM = 1;

		private STATE m_State = STATE.NONE;

		//一時依存用クラス
		private DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();

		public Strike(){}

		public static SkillBase Create()
		{
			return new Strike();
		}
		
		public override bool IsPlayEffect()
		{
			// True only in DRAW, the first Update state after Start.
			return (m_State == STATE.DRAW);
		}

		
		//処理に入る条件を満たしているか
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//パンチ判定の場合
				if(IsExecuteStrikeSkill(state_info, current_player, target_player) == false){ return false; }
				// Arms on a passing strike check. Start then moves from EXEC_WAIT to DRAW.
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
			// Reached after Start while this card is not the attacker, so the draw states carry
			// on.
			return true;
		}

		//初回処理
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			if(m_State == STATE.EXEC_WAIT)
			{
				m_State = STATE.DRAW;
				return true;
			}
			else
			{
				// Any state other than EXEC_WAIT resets to NONE and does not start.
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
				case STATE.DRAW:
					//ドロー（ターンプレイヤーが対象）
					current_player.Deck.Draw(current_player.HandCard, DRAW_NUM);
					//ハンドの整理
					for(int i = 0; i < current_player.HandCard.Count; ++i)
					{
						// Renumbers the hand 0..n-1 after the draw. Each card gets the new count
						// as PosNum and is set to MOVE.
						current_player.HandCard[i].PosIndex = i;
						current_player.HandCard[i].PosNum = current_player.HandCard.Count;
						current_player.HandCard[i].SetState(CardInfo.STATE.CONTROL, false);
						current_player.HandCard[i].SetState(CardInfo.STATE.MOVE, true);
					}
					//再描画
					Field.Instance.DeckParamUpdate(current_player.Deck.GetRestNum(false), current_player.HeroCard.PlayerType);
					//カードが増えた後に山札切れのチェック
					phase.CheckDeckOut(current_player, target_player);
					// DRAW runs once, and the following Updates wait in DRAW_WAIT.
					m_State = STATE.DRAW_WAIT;
					break;
					
				case STATE.DRAW_WAIT:
					// Stays in DRAW_WAIT while any hand card is still set to MOVE, so the energy
					// draw starts only after the hand animation ends.
					bool is_draw_anim = false;
					for(int i = 0; i < current_player.HandCard.Count; ++i)
					{
						if(current_player.HandCard[i].IsState(CardInfo.STATE.MOVE) == true)
						{
							is_draw_anim = true;
							break;
						}
					}

					//演出が終わってから
					if(is_draw_anim == false)
					{
						// Starts the energy draw with a count of 1.
						m_DeckDrawToEnergy.StartFlow(1);
						m_State = STATE.DRAW_ENERGY;
					}
					break;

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
			DRAW					,
			DRAW_WAIT				,
			DRAW_ENERGY				,
			END						,
		}
	}
}
