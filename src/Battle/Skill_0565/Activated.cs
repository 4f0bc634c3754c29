/*
 * Runs a main-phase activated skill as a staged state machine: IsExecute arms it, Start enters
 * FADE, and each Update call moves one step until EXEC, where Update keeps returning true until
 * Stop. The stages discard this card from the character area and drop one energy card whose
 * CharaID contains TARGET_CHARA_ID. For a hero whose FeatureID passes
 * CardTable.IsFeatureJinzouningen, up to one TARGET_SYS_ID deck card then enters battle before one
 * card is drawn to hand. At each step, PlayLog.Instance.IsPlayPlayerLog chooses between a live
 * pick recorded into PlayLogInfo.Param and a replay read from it.
 */
using UnityEngine;

namespace Battle.Skill_0565
{
	public class Activated : SkillBase
	{
		/// <summary>
		/// Fixed Param positions are energy count 3 and index 4, deck count 5 and index 6, and drop
		/// count 7 with indices from 8. With one slot between counts, energy and deck picks hold
		/// one index each, which matches SELECT_ENERGY_NUM and SELECT_NUM.
		/// </summary>
		public enum SKILL_PARAM_0565
		{
			SELECT_ENERGY_NUM	= 3,
			SELECT_ENERGY_INDEX	= 4,
			SELECT_DECK_NUM		= 5,
			SELECT_DECK_INDEX	= 6,
			SELECT_DROP_NUM		= 7,
			SELECT_DROP_INDEX	= 8,
		}

		/// <summary>
		/// Used twice: as the minimum number of matching energy cards needed to arm the skill, and
		/// as the exact number to drop.
		/// </summary>
		private const int SELECT_ENERGY_NUM = 1;
		private const int SELECT_NUM = 1;
		private const int DRAW_NUM = 1;
		private const string TARGET_SYS_ID = "566";
		private readonly string TARGET_CHARA_ID = "人造人間18号";

		private enum STATE
		{
			NONE,
			FADE,
			THIS_DROP,
			ENERGY_TO_DROP,
			DECK_TO_BATTLE,
			DECK_DRAW,
			EXEC,
		}

		private STATE			m_State;
		/// <summary>
		/// Set when the skill is armed; IsExecute compares it with the current turn while the skill
		/// runs.
		/// </summary>
		private int				m_ExecTurn;
		private BattleToDrop	m_ThisToDrop		= new BattleToDrop();
		private EnergyToDrop	m_EnergyToDrop		= new EnergyToDrop();
		private DeckToBattle	m_DeckToBattle		= new DeckToBattle();
		private DeckDrawToHand	m_DeckDrawToHand	= new DeckDrawToHand();

		//=================================================================================
		public Activated(){}
		public static SkillBase Create(){ return new Activated(); }
		public override SKILL_TYPE GetSkillType(){ return SKILL_TYPE.ACTIVATED_MAIN; }

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot(), 0.0f );
		}

		public override bool IsPlayEffect(){ return false; }

		//=================================================================================
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE ){ return true; }
			return false;
		}

		//=================================================================================
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// The idle arming test requires the main phase, the player's own turn, a matching
			// energy card found through CardTable.IsContainChar, and this card in CHARACTER.
			// Failing any check clears readiness.
			if( m_State == STATE.NONE )
			{
				if( state_info.Phase != StateInfo.PHASE.MAIN ){ return SetReady( false ); }
				if( !IsCurrentTurn( state_info, current_player ) ){ return SetReady( false ); }

				int		num	= 0;
				for( int i = 0; i < current_player.EnergyCard.Count; i++ )
				{
					if( CardTable.IsContainChar( current_player.EnergyCard[i].CharaID, TARGET_CHARA_ID ) ){ num++; }
				}
				if( num < SELECT_ENERGY_NUM ){ return SetReady( false ); }

				if( Info.Position == CardInfo.POSITION.CHARACTER )
				{
					m_ExecTurn = state_info.Turn;
					return SetReady( true );
				}
				return SetReady( false );
			}

			if( m_ExecTurn == state_info.Turn ){ return SetReady( false ); }	//	プレイログに残っている場合、allmodeで同ターンに効果が重複する。animモードでは確実に重複する。
			return true;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// A second Start while running is treated as an abort: the state goes to NONE and
			// false is returned.
			if( m_State == STATE.NONE )
			{
				PlayLogInfo		= log;

				m_State			= STATE.FADE;
				SetReady( false );
				return true;
			}

			Stop();
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool	is_exec	= false;

			switch( m_State )
			{
			case STATE.FADE:
				// The card is located by IndexOf in CharacterCard at this moment, and this step
				// always advances to THIS_DROP on the same call.
				m_ThisToDrop.StartFlow( false, current_player.CharacterCard.IndexOf( Info ), StateInfo.IsBattleChange, true, false );
				m_State = STATE.THIS_DROP;
				break;

			case STATE.THIS_DROP:
				if( m_ThisToDrop.UpdateFlow( Info, current_player ) )
				{
					m_EnergyToDrop.TypeClear();

					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_log_set )
					{
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_NEED );
						m_EnergyToDrop.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
						m_EnergyToDrop.SelectCardListFlow.NeedNum = SELECT_ENERGY_NUM;
						m_EnergyToDrop.SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID, SELECT_ENERGY_NUM );
					}
					else
					{
						// Replay example: Param[3]=1 and Param[4]=0 make the energy flow preselect
						// energy index 0.
						int		num	= PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_ENERGY_NUM];
						m_EnergyToDrop.m_SelectNum	= num;
						for( int i = 0; i < num; i++ )
						{
							m_EnergyToDrop.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_ENERGY_INDEX+i] );
						}
					}

					m_EnergyToDrop.StartFlow( is_log_set, current_player, target_player, false );
					m_State = STATE.ENERGY_TO_DROP;
				}
				break;

			case STATE.ENERGY_TO_DROP:
				if( m_EnergyToDrop.UpdateFlow( phase, StateInfo, Info ) )
				{
					// Live picks are copied into Param here. The log itself is added later, either
					// after the deck step or immediately in the else branch.
					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_log_set )
					{
						int		num	= m_EnergyToDrop.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_ENERGY_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_ENERGY_INDEX+i] = m_EnergyToDrop.m_SelectIndex[i];
						}
					}

					if( CardTable.IsFeatureJinzouningen( current_player.HeroCard.FeatureID ) )
					{
						m_DeckToBattle.TypeClear();

						// Live: MinNum 0 lets the player take no card, and MaxNum caps the pick at
						// SELECT_NUM. Replay: the count in Param[5] sets m_SelectNum, while the
						// drop count in Param[7] only drives the AddDropIndex calls.
						if( is_log_set )
						{
							m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
							m_DeckToBattle.SelectCardListFlow.MinNum = 0;
							m_DeckToBattle.SelectCardListFlow.MaxNum = SELECT_NUM;
							m_DeckToBattle.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
						}
						else
						{
							int		num	= PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DECK_NUM];
							m_DeckToBattle.m_SelectNum	= num;
							for( int i = 0; i < num; i++ )
							{
								m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DECK_INDEX+i] );
							}
							num = PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DROP_NUM];
							for( int i = 0; i < num; i++ )
							{
								m_DeckToBattle.AddDropIndex( PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DROP_INDEX+i] );
							}
						}

						m_DeckToBattle.StartFlow( is_log_set, current_player, target_player );
						m_State = STATE.DECK_TO_BATTLE;
					}
					else
					{
						if( is_log_set ){ PlayLog.Instance.AddLog( PlayLogInfo ); }
						m_State = STATE.EXEC;
					}
				}
				break;

			case STATE.DECK_TO_BATTLE:
				if( m_DeckToBattle.UpdateFlow( phase, StateInfo, Info ) )
				{
					// The live side stores its deck and drop picks in Param[5..8+i], then commits
					// the whole log entry once.
					bool	is_log_set	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if( is_log_set )
					{
						int		num	= m_DeckToBattle.m_SelectNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DECK_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DECK_INDEX+i] = m_DeckToBattle.m_SelectIndex[i];
						}
						num	= m_DeckToBattle.m_DropNum;
						PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DROP_NUM] = num;
						for( int i = 0; i < num; i++ )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0565.SELECT_DROP_INDEX+i] = m_DeckToBattle.m_DropIndex[i];
						}

						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					m_DeckDrawToHand.StartFlow( DRAW_NUM );
					m_State = STATE.DECK_DRAW;
				}
				break;

			// The draw flow ends the sequence, and only then does Update start reporting
			// completion.
			case STATE.DECK_DRAW:
				if( m_DeckDrawToHand.UpdateFlow( phase, current_player, target_player ) )
				{
					m_State = STATE.EXEC;
				}
				break;

			case STATE.EXEC:
				is_exec	= true;
				break;
			}

			return is_exec;
		}

		public override void Stop()
		{
			// Resetting to NONE is what allows IsExecute to arm the skill again. The helper flows
			// are not cleared here.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}
	}
}
