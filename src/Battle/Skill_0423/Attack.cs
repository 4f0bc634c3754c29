/*
 * Runs an attack skill that draws one card to hand through a DeckDrawToHand flow, then counts the
 * owner's character cards that CardTable.IsFeatureMogina accepts and, when at least two match,
 * draws a second card and raises field power by m_UpParam. IsExecute gates the first run and
 * stores the player and state info, and Start primes the first draw. Update is then polled to step
 * through DRAW, UP and UP_WAITING, or straight to END. Stop lowers any raise and returns to NONE,
 * the state every check treats as idle.
 */
namespace Battle.Skill_0423
{
	public class Attack : SkillBase
	{
		protected enum STATE
		{
			NONE,
			DRAW,
			DRAW_ENERGY,
			MOVE_WAIT,
			UP,
			UP_WAITING,
			END,
		}

		protected enum TARGET_TYPE
		{
			NONE,
			LEADER,
			BATTLE,
		}

		protected enum DRAW_TYPE
		{
			HAND,
			ENERGY,
		}

		protected struct DrawParam
		{
			public int m_Card;
			public DRAW_TYPE m_Type;

			public DrawParam(int card, DRAW_TYPE type)
			{
				m_Card = card;
				m_Type = type;
			}
		}

		/// <summary>
		/// Set on the first completed draw so the feature count and the second draw happen once;
		/// the next completed draw then leads to UP.
		/// </summary>
		private bool m_CheckBattleArea;
		protected System.Collections.Generic.List<DrawParam> m_DrawParamList = new System.Collections.Generic.List<DrawParam>();
		protected System.Collections.Generic.Queue<DrawParam> m_DrawParamQueue = new System.Collections.Generic.Queue<DrawParam>();
		protected STATE m_State;
		protected DrawParam m_DrawParam;
		protected int m_UpParam;
		protected int m_EnergyBorder;
		protected TARGET_TYPE m_TargetType;
		protected Player m_CurrentPlayer;
		protected StateInfo m_StateInfo;
		protected DeckDrawToEnergy m_DeckDrawToEnergy = new DeckDrawToEnergy();
		private DeckDrawToHand m_DeckDrawToHand = new DeckDrawToHand();
		protected bool m_UpFlag;
		private const int DRAW_PARAM = 1;
		private const int BORDER_TARGET_NUM = 2;
		private const int POWER_UP_PARAM = 10000;

		public static SkillBase Create()
		{
			Attack self = new Attack();
			// Draws 1, raises by 10000, checks for a leader attack, uses no energy border and
			// draws to hand.
			self.SetParam(DRAW_PARAM, POWER_UP_PARAM, TARGET_TYPE.LEADER, 0, DRAW_TYPE.HAND);
			return self;
		}

		protected int m_DrawCard
		{
			get
			{
				return m_DrawParam.m_Card;
			}
			set
			{
				m_DrawParam.m_Card = value;
			}
		}
		protected void SetParam(int draw_card, int up_param, TARGET_TYPE type, int energy_border = 0, DRAW_TYPE draw_type = DRAW_TYPE.HAND)
		{
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = draw_type;
			m_UpParam = up_param;
			m_TargetType = type;
			m_EnergyBorder = energy_border;
		}

		protected void SetParam(System.Collections.Generic.List<DrawParam> draw_param, int up_param, TARGET_TYPE type, int energy_border = 0)
		{
			// Copies the list, so later edits by the caller do not change this skill's draw list.
			m_DrawParamList = new System.Collections.Generic.List<DrawParam>(draw_param);
			m_UpParam = up_param;
			m_TargetType = type;
			m_EnergyBorder = energy_border;
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}

		public override bool IsPlayEffect()
		{
			return m_State == STATE.DRAW;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play(EffectManager.EFFECT.SKILL_EXEC, this.Card.gameObject, this.Card.GetCardEffectRot(), 0.0f);
		}

		public override bool IsRunning(Player current_player, Player target_player)
		{
			if (m_State != STATE.NONE)
			{
				return true;
			}
			return false;
		}

		public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
		{
			if (m_State == STATE.NONE)
			{
				if (!IsExecuteAttackSkill(state_info, current_player))
				{
					return false;
				}
				if (!IsEnableSkill(current_player, target_player))
				{
					return false;
				}
				// TARGET_TYPE.NONE matches neither case, so no attack-target check is made for it.
				switch (m_TargetType)
				{
					case TARGET_TYPE.LEADER:
						if (!IsLeaderAttack(current_player, target_player))
						{
							return false;
						}
						break;

					case TARGET_TYPE.BATTLE:
						if (!IsBattleAttack(current_player, target_player))
						{
							return false;
						}
						break;
				}
				// Kept for the run; Start sets m_CurrentPlayer again from its own argument.
				m_StateInfo = state_info;
				m_CurrentPlayer = current_player;
				return true;
			}
			else
			{
				// Once running, the skill stays executable only while the current battle phase
				// holds for this player.
				if (!IsCurrentBattlePhase(state_info, current_player, null))
				{
					return false;
				}
				return true;
			}
		}

		public override bool Start(Player current_player, Player target_player, PlayLogInfo log)
		{
			m_CurrentPlayer = current_player;
			if (m_State == STATE.NONE)
			{
				m_CheckBattleArea = false;
				m_DrawParamQueue = new System.Collections.Generic.Queue<DrawParam>(m_DrawParamList);
				// The first draw is DRAW_PARAM, one card, and entering DRAW makes IsPlayEffect
				// true.
				m_DeckDrawToHand.StartFlow(DRAW_PARAM);
				m_State = STATE.DRAW;
				return true;
			}
			// Start on a skill that is already running resets it through Stop, lowering any raise,
			// and reports failure.
			Stop();
			return false;
		}

		public override bool Update(PhaseBase phase, Player current_player, Player target_player)
		{
			bool result = false;
			switch (m_State)
			{
				case STATE.DRAW:
				if (m_DeckDrawToHand.UpdateFlow(phase, current_player, target_player))
				{
					if (!m_CheckBattleArea)
					{
						m_CheckBattleArea = true;
						int targetNum = 0;
						for (int i = 0; i < current_player.CharacterCard.Count; i++)
						{
							if (CardTable.IsFeatureMogina(current_player.CharacterCard[i].FeatureID))
							{
								targetNum++;
							}
						}
						// Example: characters A, B and C with A and C matching give targetNum 2,
						// so the flag is set and one more card is drawn; with only one match the
						// skill ends after the single draw.
						m_UpFlag = targetNum >= BORDER_TARGET_NUM;

						if (m_UpFlag)
						{
							// Restarts the flow and stays in DRAW, so IsPlayEffect is true again
							// during the second draw.
							m_DeckDrawToHand.StartFlow(DRAW_PARAM);
							m_State = STATE.DRAW;
						}
						else
						{
							m_State = STATE.END;
						}
					}
					else
					{
						m_State = STATE.UP;
					}
				}
				break;

				case STATE.UP:
					// Stop repeats both checks, so the matching power-down happens only after this
					// raise.
					if (m_UpParam > 0 && m_UpFlag)
					{
						CommonFieldPowerUp(m_CurrentPlayer, m_UpParam);
					}
					m_State = STATE.UP_WAITING;
					break;

				// Both states report completion on every poll; the skill stays non-NONE until
				// Stop.
				case STATE.UP_WAITING:
				case STATE.END:
					result = true;
					break;
			}
			return result;
		}

		public override void Stop()
		{
			// Reverses the raise from STATE.UP only once that state has run, so power is only
			// lowered when it was raised.
			if (m_UpParam > 0 && m_UpFlag && m_State == STATE.UP_WAITING)
			{
				CommonFieldPowerDown(m_CurrentPlayer, m_UpParam);
			}
			m_UpFlag = false;
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			// NONE is the lowest enum value, so any running state is stopped.
			if (m_State >= STATE.DRAW)
			{
				Stop();
			}
		}
	}
}
