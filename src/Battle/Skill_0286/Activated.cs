/*
 * Implements a main-phase activated skill on the hero card. It discards a hand card, then offers
 * up to SELECT_NUM deck cards filtered by feature, level and skill, and places the pick in the
 * character area. If that would exceed CHARA_PLACE_MAX, battle characters are dropped first. When
 * IsPlayPlayerLog is true, choices come from UI flows and are stored in PlayLogInfo.Param.
 * Otherwise HAND_DROP jumps to CONNECT_MOVE, which rebuilds the choices from those slots. Both
 * paths meet at BATTLE_DROP_CHECK, loop through BATTLE_DROP per excess card, then reach DECK_MOVE
 * and EXEC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Skill_0286
{
	public class Activated : SkillBase
	{
		private readonly string TARGET_FEATURE_ID = "フリーザ軍";
		
		/// <summary>
		/// Consecutive slots 3 to 9. There are two index slots each for deck and drop, although
		/// only m_SelectCard.Length entries are read.
		/// </summary>
		public enum SKILL_PARAM_0286
		{
			SELECT_HAND_INDEX = 3,
			SELECT_DECK_NUM,
			SELECT_DECK_INDEX_1,
			SELECT_DECK_INDEX_2,
			SELECT_DROP_NUM,
			SELECT_DROP_INDEX_1,
			SELECT_DROP_INDEX_2,
		};

		/// <summary>
		/// Sizes m_SelectCard, m_MoveEnd and m_DropIndex, and is also the selection maximum.
		/// </summary>
		private const int SELECT_NUM = 1;
		
		private enum STATE
		{
			NONE = 0,
			FADE,
			HAND_DROP,
			DECK_SELECT,
			DECK_SELECT_OUT,
			BATTLE_DROP_CHECK,
			BATTLE_DROP,
			DECK_MOVE,
			CONNECT_MOVE,
			EXEC,
		};

		private STATE				m_State;
		/// <summary>
		/// Turn recorded when readiness was granted; while running, IsExecute clears readiness
		/// during that turn and returns true in any other turn.
		/// </summary>
		private int					m_ExecTurn;
		private StateInfo			m_StateInfo;

		private Card[]				m_SelectCard		= new Card[SELECT_NUM];
		private bool[]				m_MoveEnd			= new bool[SELECT_NUM];
		/// <summary>
		/// Number of deck cards actually chosen; every loop over m_SelectCard is bounded by it.
		/// </summary>
		private int					m_SelectNum;
		private int					m_DropNum;
		/// <summary>
		/// Counts completed battle drops and picks which drop slot is read or written next.
		/// </summary>
		private int					m_DropCnt;
		private int[]				m_DropIndex			= new int[SELECT_NUM];

		private BattleToDrop		m_BattleToDrop		= new BattleToDrop();
		private HandToDrop			m_HandToDrop		= new HandToDrop();

		public Activated()
		{
		}

		public static SkillBase Create()
		{
			return new Activated();
		}

		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ACTIVATED_MAIN;
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		public override bool IsPlayEffect()
		{
			return false;
		}

		public override bool IsRunning( Player current_player, Player target_player )
		{
			if ( m_State != STATE.NONE )
				return true;

			return false;
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				// Unlike the other checks, a disabled skill returns false without clearing
				// readiness.
				if ( IsEnableSkill( current_player, target_player ) == false )
					return false;
				
				if ( state_info.Phase != StateInfo.PHASE.MAIN )
					return SetReady( false );
				
				if ( IsCurrentTurn( state_info, current_player ) == false )
					return SetReady( false );

				if ( Info.Position != CardInfo.POSITION.HERO )
					return SetReady( false );
				
				// At least one hand card is required, because the flow starts by discarding one.
				if ( current_player.HandCard.Count > 0 )
				{
					m_ExecTurn = state_info.Turn;
					m_StateInfo = state_info;

					return SetReady( true );
				}

				return SetReady( false );
			}
			else
			{
				if ( m_ExecTurn == state_info.Turn )
					return SetReady( false );

				return true;
			}
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if ( m_State == STATE.NONE )
			{
				// Arrival flags are cleared so EXEC plays the effect and sound again for this
				// activation.
				for ( int i = 0; i < SELECT_NUM; i++ )
				{
					m_MoveEnd[i] = false;
				}

				PlayLogInfo = log;
				m_State = STATE.FADE;
				SetReady( false );

				return true;
			}
			else
			{
				Stop();
				return false;
			}
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool result = false;
			switch ( m_State )
			{
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn( 0.4f );		// 画面の色を変える

					bool is_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
					if ( is_play_log == false )
					{
						// When not logging, the logged hand index is preloaded for the discard
						// flow.
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_HAND_INDEX];
					}

					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow( is_play_log );
					m_State = STATE.HAND_DROP;
					break;
					
				case STATE.HAND_DROP:
					if ( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						Field.Instance.m_FieldUI.FadeOut();
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_HAND_INDEX] 
								= m_HandToDrop.m_SelectHandIndex;
						
						
							Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
							Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
							Field.Instance.m_SelectCardListFlow.TypeClear();
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
							Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
							Field.Instance.m_SelectCardListFlow.TargetLevelBorder = 1;		// BP1以下
							Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;		// 1枚だけ選択可能
							// A minimum of 0 lets the player confirm without picking any card.
							Field.Instance.m_SelectCardListFlow.MinNum = 0;
							Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( TARGET_FEATURE_ID );

							Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
							Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
							m_State = STATE.DECK_SELECT;
						}
						else
						{
							m_State = STATE.CONNECT_MOVE;
						}
					}
					break;
				
				case STATE.DECK_SELECT:
					// Restarts the clock if it is stopped, so selection time counts for this
					// card's player.
					if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}
					if ( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						// No case handles DECK_SELECT_OUT, so Update returns false in that state
						// until this callback sets BATTLE_DROP_CHECK.
						Field.Instance.m_SelectCardListFlow.Out( () =>
						{
							// Every selection slot is reset to an empty default before the real
							// values are written.
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_INDEX_1] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_INDEX_2] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_NUM] = 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_INDEX_1] = -1;
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_INDEX_2] = -1;

							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_NUM] = m_SelectNum;
							for ( int i = 0; i < m_SelectNum; i++ )
							{
								m_SelectCard[i] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_INDEX_1 + i] = m_SelectCard[i].Info.PosIndex;
							}
							
							// Example: if the area already holds CHARA_PLACE_MAX characters and
							// one card is picked, a drop count of 1 is logged.
							if ( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
							{
								PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_NUM] = (m_SelectNum + current_player.CharacterCard.Count)-Defines.CHARA_PLACE_MAX;
							}
							
							m_DropCnt = 0;
							m_State = STATE.BATTLE_DROP_CHECK;
						});
						m_State = STATE.DECK_SELECT_OUT;
					}
					break;

				case STATE.CONNECT_MOVE:
				
					// The logged count is clamped to 0 through m_SelectCard.Length, so
					// out-of-range values cannot overrun the array.
					m_SelectNum = Math.Min( Math.Max( 0, PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_NUM] ), m_SelectCard.Length );

					List<CardInfo> deck_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );

					for ( int i = 0; i < m_SelectNum; i++ )
					{
						int s_index = PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DECK_INDEX_1 + i];
						// An index outside the current deck list cuts the selection short at that
						// position.
						if ( s_index < 0 || s_index >= deck_list.Count )
						{
							m_SelectNum = i;
							break;
						}
						m_SelectCard[i] = deck_list[s_index].Card;
					}

					int drop_num = Math.Min( Math.Max( 0, PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_NUM] ), m_DropIndex.Length );
					for ( int i = 0; i < drop_num; i++ )
					{
						m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_INDEX_1 + i];
					}
					
					m_DropCnt = 0;			
					m_State = STATE.BATTLE_DROP_CHECK;
					break;
					
				
				case STATE.BATTLE_DROP_CHECK:
					
					// This check runs again after every drop, and the loop ends once the selection
					// fits beside the existing characters.
					if ( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					{
						m_DropNum = (m_SelectNum + current_player.CharacterCard.Count)-Defines.CHARA_PLACE_MAX;
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
						}
						else
						{
							// When m_DropCnt is past the logged slots, index 0 is used.
							int drop_index = ( m_DropCnt < m_DropIndex.Length ) ? m_DropIndex[m_DropCnt] : 0;
							m_BattleToDrop.StartFlow( false, drop_index, StateInfo.IsBattleChange );
						}
						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.DECK_MOVE;
					}
					break;
					
				case STATE.BATTLE_DROP:
					if ( m_BattleToDrop.UpdateFlow( Info, current_player ) )
					{
						// Example: on the second drop m_DropCnt is 1, so the index goes to slot 8
						// + 1 = 9, SELECT_DROP_INDEX_2.
						if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							PlayLogInfo.Param[(int)SKILL_PARAM_0286.SELECT_DROP_INDEX_1 + m_DropCnt] = m_BattleToDrop.m_DropIndex;
						
						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					break;

				case STATE.DECK_MOVE:
					
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The log is written only now, after all hand, deck and drop choices are
					// filled in.
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) PlayLog.Instance.AddLog( PlayLogInfo );

					for ( int i = 0; i < m_SelectNum; i++ )
					{
						m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );

						// デッキから場に移動
						m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
						m_SelectCard[i].Info.Position	= CardInfo.POSITION.CHARACTER;
						// Example: with 3 characters and one pick, the card gets PosIndex 3 and
						// PosNum 4.
						m_SelectCard[i].Info.PosIndex	= current_player.CharacterCard.Count+i;
						m_SelectCard[i].Info.PosNum		= current_player.CharacterCard.Count+m_SelectNum;
						// Each card starts 0.5 seconds after the previous one, so the cards arrive
						// one at a time.
						float delay = i*0.5f;
						m_SelectCard[i].SetDelay( delay );
						current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
					}

					if ( m_SelectNum > 0 )
					{
					//キャラ使用後
						phase.CheckDeckOut( current_player, target_player);
					}
					// デッキ位置修正
					current_player.Deck.Shuffle();
					List<CardInfo> list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					for ( int i = 0; i < list.Count; i++ )
					{
						list[i].PosIndex	= i;
						list[i].PosNum		= list.Count;
						list[i].SetState( CardInfo.STATE.MOVE, true );
						list[i].SetState( CardInfo.STATE.CONTROL, false );
					}

					Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), Info.PlayerType );
					m_State = STATE.EXEC;
					break;
					
				case STATE.EXEC:

					bool is_move		= false;
					// The effect and sound play once per card when it stops moving, guarded by
					// m_MoveEnd. The state returns true when no card is moving, and at once if
					// m_SelectNum is 0.
					for ( int i = 0; i < m_SelectNum; i++ )
					{
						// 移動中
						if ( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) )
						{
							is_move = true;
						}
						else if ( m_MoveEnd[i] == false )
						{
							// 移動終了
							EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );
							DSM.Play( "SE", "18_cardset");
							m_MoveEnd[i] = true;
						}
					}

					if ( is_move == false )
					{
						result = true;
					}
					
					break;
			}
			
			return result;
		}

		public override void Stop()
		{
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			// Unlike Skill_0285, this stops unconditionally and leaves readiness untouched.
			Stop();
		}
	};
}	// namespace Battle.Skill_0286
