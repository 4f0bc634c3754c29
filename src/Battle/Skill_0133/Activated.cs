/*
 * Runs a main-phase activated skill that needs at least 4 deck cards. It sends 4 of them to the
 * drop through a DeckDrawToDrop flow, then raises field power by 25000 until the skill is stopped.
 * Start logs the activation for the local player, starts the flow and enters DECK_TO_DROP. Update
 * moves to UP_PARAM when the flow reports done, applies the boost once, and reports finished from
 * then on. Stop removes the boost only if it was applied, using the player remembered in Start.
 */
namespace Battle.Skill_0133
{
	//デッキ４枚を捨てて攻撃２５０００上昇
	public class Activated : SkillBase
	{
		//デッキから捨てる枚数と攻撃上昇値
		private const int DRAW_PARAM = 4;
		private const int POWER_UP_PARAM = 25000;

		//状態
		enum STATE
		{
			NONE = 0,
			DECK_TO_DROP,	//デッキがドロップへ
			UP_PARAM,		//上昇開始
			UP_WAITING,		//上昇中
			END,			//終了
		}
		private STATE m_State;
		
		private DeckDrawToDrop m_DeckDrawToDrop = new DeckDrawToDrop();
		
		/// <summary>
		/// This is kept from Start because Stop receives no players but must remove the boost from
		/// the same player.
		/// </summary>
		private Player m_CurrentPlayer;

		//生成
		static public SkillBase Create()
		{
			return new Activated();
		}

		//スキルエフェクト
		public override bool IsPlayEffect()
		{
			return (m_State == STATE.DECK_TO_DROP);
		}
		
		//アクティブ
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}
		//----------------------------------------------
		//スキルエフェクト
		public override void PlaySkillEffect()
		{
			if(m_State == STATE.DECK_TO_DROP) 
			{
				EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot());
			}
		}
		
		//稼動中確認
		public override bool IsRunning(Player current_player, Player target_player)
		{
			return (m_State != STATE.NONE);
		}

		//発動条件
		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if(m_State == STATE.NONE)
			{
				//スキル封じなどの判定
				if (!IsEnableSkill(current_player, target_player)){ return SetReady(false); }
				
				//行動開始から
				if (state_info.Phase != StateInfo.PHASE.MAIN){ return SetReady(false); }
				if (!IsCurrentTurn(state_info, current_player)){ return SetReady(false); }
				// The card must be in the HERO position, and the deck must hold at least
				// DRAW_PARAM cards so the four-card discard can complete.
				if (Info.Position != CardInfo.POSITION.HERO) { return SetReady(false); }
				
				//デッキの枚数が足りているか
				if(current_player.Deck.GetRestNum() < DRAW_PARAM){ return SetReady(false); }
				
				return SetReady(true);
			}
			else
			{
				// While running, this stays true until the turn ends.
				if(!IsEndTurn(state_info)) { return SetReady(false); }
				return true;
			}
		}
		
		//発動
		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;

			//発動開始(最初のみ)
			if(m_State == STATE.NONE)
			{
				SetReady(false);	//score発動不能
				
				PlayLogInfo = log;
				
				//ログ取得
				if(PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
				{
					//ログ書き込み
					PlayLog.Instance.AddLog(PlayLogInfo);
				}

				//デッキがドロップへ
				m_DeckDrawToDrop.StartFlow(DRAW_PARAM);
				
				m_State = STATE.DECK_TO_DROP;
				return true;
			}
			Stop();
			return false;
		}
		
		//発動中
		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool ret = false;
			
			switch(m_State)
			{
			case STATE.DECK_TO_DROP:
				//デッキがドロップへ
				if(m_DeckDrawToDrop.UpdateFlow(phase, current_player, target_player))
				{
					m_State = STATE.UP_PARAM;
				}
				break;
				
			case STATE.UP_PARAM:
				//攻撃上昇開始
				CommonFieldPowerUp(m_CurrentPlayer, POWER_UP_PARAM);
				
				m_State = STATE.UP_WAITING;
				break;
			// From UP_WAITING on, every Update reports done, and the boost stays until Stop.
			case STATE.UP_WAITING:
			case STATE.END:

				ret = true;
				break;
			}
			return ret;
		}


		//発動停止
		public override void Stop()
		{
			//上昇停止
			PowerUpReset();
			m_State = STATE.NONE;
		}
		//リセット
		public override void Reset()
		{
			Stop();
		}

		//稼働停止
		private void PowerUpReset()
		{
			// Only UP_WAITING means the boost was applied, so the power-down never runs without a
			// prior power-up. END records that it has already been removed.
			if(m_State == STATE.UP_WAITING)
			{
				CommonFieldPowerDown(m_CurrentPlayer, POWER_UP_PARAM, null, false);
				m_State = STATE.END;
			}
		}
	}
}
