/*
 * Runs an evolution skill as a per-frame state machine. Once the owner has at most LIFE_BORDER
 * life cards, it draws DRAW_NUM cards and optionally lets the player stand up one rested energy
 * card. It then drives PhaseBase.EvolutionFlow and repoints attack and target references to the
 * evolved card. Start picks DRAW for the operating player and CONNECT_WAITING otherwise; in
 * CONNECT_WAITING the opponent's or CPU's play log supplies the energy choice before the same DRAW
 * path is replayed. The choice travels between sides in PlayLogInfo.Param at
 * SELECT_ENERGY_INDEX_1, written by the selection callback or AIPlayLog and read back in
 * CONNECT_WAITING.
 */
using UnityEngine;

namespace Battle.Skill_NA_0152
{
	public class Evolution : SkillBase
	{
		// 試す回数
		private const int DRAW_NUM = 1;
		// 選択枚数
		private const int SELECT_NUM = 1;
		// LIFEの上限
		private const int LIFE_BORDER = 4;

		public enum SKILL_PARAM_SUB
		{
			/// <summary>
			/// Slot in PlayLogInfo.Param holding the chosen energy card's PosIndex, or -1 when no
			/// card was chosen.
			/// </summary>
			SELECT_ENERGY_INDEX_1 = 3 ,
		}

		protected enum STATE
		{
			NONE = 0 ,
			DRAW ,
			MOVE_WAIT ,
			ENERGY_SELECT ,
			ENERGY_SELECT_WAIT ,
			ENERGY_SELECT_OUT ,
			ENERGY_MOVE ,
			EVOLUTION ,
			EVOLUTION_WAIT ,
			CONNECT_WAITING,
		}

		private STATE m_State;
		private PhaseBase.EvolutionFlow m_EvolutionFlow;
		/// <summary>
		/// Set in the DRAW loop once per hand card, so it ends holding the last hand card's CONTROL
		/// flag, which EVOLUTION_WAIT then writes back to every hand card.
		/// </summary>
		private bool is_control;

		protected enum TYPE
		{
			HAND = 0 ,
			ENERGY = 1 ,
		}
		protected struct DrawParam
		{
			public int m_Card;
			public TYPE m_Type;

			public DrawParam( int card , TYPE type )
			{
				m_Card = card;
				m_Type = type;
			}
		}
		private DrawParam m_DrawParam;

		private int m_LifeBorder;
		private int m_SelectNum;
		private Card m_SelectCard;

		public static SkillBase Create()
		{
			Evolution skill_base = new Evolution();
			skill_base.SetParam( LIFE_BORDER , DRAW_NUM , TYPE.HAND );
			return	skill_base;
		}

		protected void SetParam( int life_border , int draw_card , TYPE type = TYPE.HAND )
		{
			m_LifeBorder = life_border;
			m_DrawParam.m_Card = draw_card;
			m_DrawParam.m_Type = type;
		}

		public override SKILL_TYPE GetSkillType()
		{
			return	SKILL_TYPE.EVOLUTION;
		}

		public override bool IsPlayEffect()
		{
			return	(m_State == STATE.DRAW);
		}

		public override bool IsRunning( Player current_player , Player target_player )
		{
			if( m_State != STATE.NONE )	{	return	true;	}

			return	false;
		}

		/// <summary>
		/// Returns false while the state machine is running. Otherwise the skill is ready only when
		/// it is enabled and the life count is at most m_LifeBorder: with the limit of 4, four life
		/// cards pass and five fail.
		/// </summary>
		public override bool IsExecute( StateInfo state_info , Player current_player , Player target_player )
		{
			if( m_State != STATE.NONE )	{	return	false;	}

			if( !IsEnableSkill( current_player , target_player ) )
			{
				return	SetReady( false );
			}

			if( current_player.LifeCard.Count > m_LifeBorder )
			{
				return	SetReady( false );
			}

			// 進化できる事を設定
			if( !IsReady )
			{
				// The flag is raised only on the transition into readiness, and EVOLUTION clears
				// it again.
				Card.SetEvolutionPossible( true );
			}

			return	SetReady( true );
		}

		public override bool Start( Player current_player , Player target_player , PlayLogInfo log )
		{
			if( m_State != STATE.NONE )	{	return	false;	}

			m_EvolutionFlow = new PhaseBase.EvolutionFlow();

			PlayLogInfo = log;
			IsReady = false;

			// The operating player runs the skill interactively; the other side waits for the play
			// log that carries the choice.
			if( IsOperationPlayer( StateInfo , current_player ) )
			{
				m_State = STATE.DRAW;
			}
			else
			{
				m_State = STATE.CONNECT_WAITING;
			}

			return	true;
		}

		public override bool Update( PhaseBase phase , Player current_player , Player target_player )
		{
			bool is_end = false;

			switch( m_State )
			{
			case STATE.DRAW :
				phase.SetActiveChoice(false);
				if( m_DrawParam.m_Card > 0 )
				{
					switch( m_DrawParam.m_Type )
					{
					case TYPE.HAND :
					{
						// Deck count before drawing, used as the start value of the counter
						// animation below.
						int rest_num = current_player.Deck.GetRestNum( false );

						current_player.Deck.Draw( current_player.HandCard , m_DrawParam.m_Card );
	
						// Every hand card is re-laid out against the new hand size and set moving,
						// and MOVE_WAIT waits for MOVE to clear. CONTROL stays off until
						// EVOLUTION_WAIT restores it.
						for( int i=0;i<current_player.HandCard.Count;i++ )
						{
							current_player.HandCard[i].PosIndex = i;
							current_player.HandCard[i].PosNum = current_player.HandCard.Count;
							current_player.HandCard[i].SetState( CardInfo.STATE.MOVE , true );
							is_control = current_player.HandCard[i].IsState(CardInfo.STATE.CONTROL);
							current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL , false );
						}

						// Tweens the shown deck count from the old to the new remaining number
						// over 0.1 seconds per drawn card, so one card takes 0.1 s.
						// DeckParamUpdate is called with this player's type on each step.
						LTDescr effect = LeanTween.value( Card.gameObject , rest_num , current_player.Deck.GetRestNum( false ) , 0.1f * m_DrawParam.m_Card );
						
						effect.setOnUpdate( Field.Instance.DeckParamUpdate );
						effect.setOnUpdateParam( Info.PlayerType );

						m_State = STATE.MOVE_WAIT;					
						break;
					}
					}

					// デッキアウト判定
					if( phase.CheckDeckOut( current_player , target_player ) && PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
				}
				else
				{
					m_State = STATE.MOVE_WAIT;
				}
			break;
			
			case STATE.MOVE_WAIT :
			{
				bool is_wait = false;

				if( m_DrawParam.m_Card > 0 )
				{
					for( int i=0;i<current_player.HandCard.Count;i++ )
					{
						if( current_player.HandCard[i].IsState( CardInfo.STATE.MOVE ) == true )
						{
							is_wait = true;
							break;
						}
					}
				}

				// 移動終了
				if( !is_wait )
				{
					// The side owning the log chooses interactively. A replayed log already set
					// m_SelectNum and m_SelectCard in CONNECT_WAITING, so it goes straight to
					// ENERGY_MOVE.
					m_State = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ? STATE.ENERGY_SELECT : STATE.ENERGY_MOVE;
				}
				break;
			}

			case STATE.ENERGY_SELECT :
			{
				int enable_num = 0;

				// Clears dimming on all energy cards and counts those in REST, the only ones this
				// selection targets (TARGET_ENERGY_REST).
				for( int i=0 ; i < current_player.EnergyCard.Count ; i++ )
				{
					current_player.EnergyCard[i].SetState( CardInfo.STATE.DIM , false );
					current_player.EnergyCard[i].SetState(CardInfo.STATE.LIST_DIM, false);
					if( current_player.EnergyCard[i].IsState( CardInfo.STATE.REST ) )
					{
						enable_num++;
					}
					current_player.EnergyCard[i].IsUpdateParam = true;
				}

				// With no rested energy the choice is skipped and evolution starts at once.
				if( enable_num > 0 ) 
				{
					PhaseBase.SelectCardListFlow select_card_list = Field.Instance.m_SelectCardListFlow;

					Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
					Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

					select_card_list.TypeClear();
					select_card_list.MinNum = 0;
					select_card_list.MaxNum = SELECT_NUM;
					select_card_list.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
					select_card_list.SetSelectType( SelectCardList.TYPE.TARGET_ENERGY_REST );
					Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );
					select_card_list.In( phase , current_player , Info.PlayerType , CardInfo.POSITION.ENERGY );
					Field.Instance.m_HandScrollList.End();

					m_State = STATE.ENERGY_SELECT_WAIT;
				}
				else
				{
					m_State = STATE.EVOLUTION;
				}
			}
			break;

			case STATE.ENERGY_SELECT_WAIT :
			{
				// 自分の時間を進める
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Update returns true once the selection is decided; this player's clock runs only
				// while waiting.
				if( Field.Instance.m_SelectCardListFlow.Update() )
				{
					// 自分の時間を止める
					ChessClock.Instance.StopTime();

					// 決定ボタンを非表示にする
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// State becomes ENERGY_SELECT_OUT, which has no case, so Update idles until
					// this close callback records the choice into the log and moves to
					// ENERGY_MOVE.
					Field.Instance.m_SelectCardListFlow.Out( () =>
					{
						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						// -1 is written first so a decision with no card picked is logged as no
						// choice.
						PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;
						if( m_SelectNum > 0 )
						{
							m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0);
							PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = m_SelectCard.Info.PosIndex;
						}

						m_State = STATE.ENERGY_MOVE;
						return;
					} );
					m_State = STATE.ENERGY_SELECT_OUT;
				}
				break;
			}

			case STATE.ENERGY_MOVE :
			{
				// 決定ボタンを非表示にする
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

				// The chosen energy card leaves REST, starts moving and has its skill state reset;
				// the energy counter is refreshed either way.
				if( m_SelectNum > 0 )
				{
					m_SelectCard.Info.SetState( CardInfo.STATE.REST , false );
					m_SelectCard.Info.SetState( CardInfo.STATE.MOVE , true );
					m_SelectCard.Info.SkillReset();
				}
				
				Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard , Info.PlayerType );

				m_State = STATE.EVOLUTION;
			}
			break;

			case STATE.CONNECT_WAITING:
				// Against the CPU, its thinking routine may queue a play log, which the read below
				// can pick up in the same frame.
				if(Setting.Instance.m_IsPvp == false)
				{
					// 進化できるかどうかをCPUに聞く
					PlayLogInfo cpu_log = Field.Instance.m_ThinkingRoutineManager.ThinkingOtherSkill(current_player, this);

					// 進化できるならするかもしれない
					if(cpu_log != null)
					{
						// CPUのプレイログを自分の中に記録
						PlayLog.Instance.AddLog(cpu_log);
					}

				}

				// 自分の時間を進める
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart(Info.PlayerType);
				}

				// Polled each frame until a log arrives; non-skill logs go to the phase's common
				// handling and the wait continues.
				PlayLogInfo log = PlayLog.Instance.GetLog();

				if(log != null)
				{
					// 自分の時間を止める
					ChessClock.Instance.StopTime();

					if( log.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = log;

						int selected_index = PlayLogInfo.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1];
						// An out-of-range index, including the -1 for no choice, means no energy
						// moves. For example, index 1 with two energy cards selects EnergyCard[1],
						// while -1 selects none.
						if (selected_index >= 0 && selected_index < current_player.EnergyCard.Count)
						{
							m_SelectNum = 1;
							m_SelectCard = current_player.EnergyCard[selected_index].Card;
						}
						else
						{
							m_SelectNum = 0;
							m_SelectCard = null;
						}
						m_State = STATE.DRAW;
					}
					else
					{
						phase.CommonPlayLogSetting(log);
					}
				}
				break;

			case STATE.EVOLUTION :
				// 自分の時間を進める
				if( ChessClock.Instance.IsStop() )
				{
					ChessClock.Instance.CountStart( Info.PlayerType );
				}


				// Cleared before the flow starts, undoing what IsExecute set when the skill became
				// ready.
				Card.SetEvolutionPossible( false );

				m_EvolutionFlow.Init( current_player , Info.PlayerType, Info );
				
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
		
				m_State = STATE.EVOLUTION_WAIT;
			break;

			case STATE.EVOLUTION_WAIT :	if( m_EvolutionFlow.Update() )
			{
				if( m_DrawParam.m_Card > 0 )
				{
					for( int i=0;i<current_player.HandCard.Count;i++ )
					{
						current_player.HandCard[i].SetState( CardInfo.STATE.CONTROL , is_control );
					}
				}

				// Any attack or target reference on either player that matches this card's
				// Info.UID is redirected to Card.Info.
				if( current_player.AttackCard != null )
				{
					if ( current_player.AttackCard.UID == Info.UID )
					{
						current_player.AttackCard = Card.Info;
					}
				}
				if( current_player.TargetCard != null )
				{
					if( current_player.TargetCard.UID == Info.UID )
					{
						current_player.TargetCard = Card.Info;
					}
				}

				if( target_player.AttackCard != null )
				{
					if ( target_player.AttackCard.UID == Info.UID )
					{
						target_player.AttackCard = Card.Info;
					}
				}
				if( target_player.TargetCard != null )
				{
					if( target_player.TargetCard.UID == Info.UID )
					{
						target_player.TargetCard = Card.Info;
					}
				}

				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
				{
					PlayLog.Instance.AddLog( PlayLogInfo );
				}

				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.NEXT );

				// 相手がIDチェックを持ってるな
				for(int i = 0; i < target_player.CharacterCard.Count; i++)
				{
					if(target_player.CharacterCard[i].SysID == "144" || target_player.CharacterCard[i].SysID == "182")
					{
						target_player.CharacterCard[i].SkillList[1].SetEvertInfo();
					}
					else if (target_player.CharacterCard[i].SysID == "165")
					{
						target_player.CharacterCard[i].SkillList[2].SetEvertInfo();
					}
				}
				

				is_end = true;
			}
			break;

			}

			return	is_end;
		}

		public override void Stop()
		{

		}

		// スキルAIを使った時のログを記録
		public override void AIPlayLog(PlayLogInfo ai_log, Player current_player, Player target_player)
		{
			// After the base record, stores the PosIndex of the first energy card whose
			// IsSelectableEnergy returns false, or -1 if there is none, for CONNECT_WAITING to
			// read.
			base.AIPlayLog(ai_log, current_player, target_player);

			// エナジーを持ってくる選択肢を記録
			ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = -1;

			for (int i = 0; i < current_player.EnergyCard.Count; i++)
			{
				if( current_player.EnergyCard[i].IsSelectableEnergy() == false)
				{
					// 選択する
					ai_log.Param[(int)SKILL_PARAM_SUB.SELECT_ENERGY_INDEX_1] = current_player.EnergyCard[i].PosIndex;
					break;
				}
			}
		}
	}
}
