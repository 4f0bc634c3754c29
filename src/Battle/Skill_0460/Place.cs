/*
 * Runs a placement-triggered skill that lets the playing player move cards from the energy zone
 * into the character zone, and drops characters when that zone would overflow. IsExecute arms the
 * skill and Start clears the per-run lists. The host then calls Update every frame until it
 * returns true, and each call advances m_State by one step. The local player picks cards and drop
 * targets through the shared selection UI, and those choices are written into PlayLogInfo.Param.
 * The other side rebuilds the same choices from that log. Both paths meet at BATTLE_DROP_CHECK and
 * share the move and finish steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battle;


namespace Battle
{
	namespace Skill_0460
	{
		public class Place : DefaultPlace
		{
			/// <summary>
			/// Slots in PlayLogInfo.Param used by this skill. Chosen card positions are written
			/// from SELECT_CHARA_INDEX onward, one per card. Drop positions follow at
			/// SELECT_DROP_INDEX plus the chosen count, so with 2 chosen the cards use slots 5 and
			/// 6 and the first drop goes to slot 8.
			/// </summary>
			protected enum SKILL_PARAM_0460
			{
				SELECT_CHARA_NUM   = 3,
				SELECT_DROP_NUM    = 4,
				SELECT_CHARA_INDEX = 5,
				SELECT_DROP_INDEX = 6,
			}

			/// <summary>
			/// Steps of the Update state machine. ENERGY_SELECT_OUT has no case in Update; it only
			/// waits for the selection list's close callback to move on to BATTLE_DROP_CHECK.
			/// </summary>
			private enum STATE
			{
				NONE				,
				PLACE			,
				PLACE_EXEC				,
				CONNECT_WAITING		,
				ENERGY_SELECT		,
				ENERGY_SELECT_WAIT	,
				ENERGY_SELECT_OUT	,
				ENERGY_CONNECT_WAITING	,
				ENERGY_CONNECT_MOVE		,
				BATTLE_DROP_CHECK		,
				BATTLE_DROP				,
				ENERGY_MOVE			,
				EXEC						,
			}

			private const int m_SELECT_NUM					= 1;
			private const int m_TARGET_LEVEL_BORDER			= 3;
			
			private STATE						m_State			= STATE.NONE;
			private Player						m_CurrentPlayer;
			private int							m_SelectNum		= 0;
			private int							m_DropNum		= 0;
			private int							m_DropCnt		= 0;
			/// <summary>
			/// Level limit passed to the selection list. Start restores it to
			/// m_TARGET_LEVEL_BORDER, and ENERGY_MOVE lowers it by each placed card's cost.
			/// </summary>
			private int							m_LevelBorder	= m_TARGET_LEVEL_BORDER;
			/// <summary>
			/// One flag per chosen card, set once that card's arrival effect and sound have played
			/// in EXEC, so they fire only once per card.
			/// </summary>
			private List<bool>					m_MoveEnd		= new List<bool>();
			private List<Card>					m_SelectCard	= new List<Card>();
			/// <summary>
			/// Drop-area positions read back from the log on the non-playing side, consumed in
			/// order through m_DropCnt.
			/// </summary>
			private List<int>					m_DropIndex		= new List<int>();
			private StateInfo					m_StateInfo				= null;

			/// <summary>
			/// Runs one drop choice at a time, either interactively or from a logged index.
			/// </summary>
			BattleToDrop						m_BattleToDrop = new BattleToDrop();

		
			public Place()
			{

			}
		
			public static SkillBase Create()
			{
				return new Place();
			}

			//-------------------------------------------------------------------------
			// 　スキルチェック
			//-------------------------------------------------------------------------
			protected override bool IsSkillExecute()
			{
				// Uses m_CurrentPlayer, which is only assigned in Start, so this check needs Start
				// to have run first.
				if( !IsPlaceSkill( StateInfo ) ) return false;
				if( !CardTable.IsFeatureOozaru( m_CurrentPlayer.HeroCard.FeatureID ) ) return false;
				return true;
			}
		
			protected override bool IsPlayEffectState()
			{
				// True only while the skill is armed and Update has not yet advanced it.
				return m_State == STATE.PLACE_EXEC;
			}
			
			public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
			{
				// From NONE, the skill arms only for a placement event whose current player's hero
				// card passes IsFeatureOozaru. Once armed, later calls keep returning true.
				if( m_State == STATE.NONE )
				{
					if( !IsPlaceSkill( state_info ) ) return false;
					// The state moves to PLACE before the hero check. If that check fails, the
					// skill stays out of NONE and returns false on every call until Stop or Reset
					// puts it back.
					m_State = STATE.PLACE;

					if( !CardTable.IsFeatureOozaru( current_player.HeroCard.FeatureID ) ) return false;

					m_StateInfo	= state_info;
					m_State		= STATE.PLACE_EXEC;
					return true;
				}
				else if( m_State == STATE.PLACE_EXEC )
				{
					return true;
				}

				return false;
			}
		
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
			{
				m_CurrentPlayer = current_player;

				// Per-run lists and counters are cleared only when the skill is armed; otherwise
				// Start refuses and the skill does not run.
				if( m_State == STATE.PLACE_EXEC )
				{
					m_MoveEnd.Clear();
					m_SelectCard.Clear();
					m_DropIndex.Clear();
					m_SelectNum		= 0;
					m_DropCnt		= 0;
					m_LevelBorder	= m_TARGET_LEVEL_BORDER;
					return true;
				}

				return false;
			}
		
			public override bool Update( PhaseBase phase, Player current_player, Player target_player )
			{
				bool				ret	= false;
				bool				l_stateinfo_is_play_player = m_StateInfo.IsPlayPlayer();

				switch( m_State )
				{
				case STATE.PLACE_EXEC:
					// The player named in the triggering state info makes the choices, and the
					// other side waits for that player's log.
					m_State = m_StateInfo.PlayPlayerID == current_player.Info.ID ? STATE.ENERGY_SELECT : STATE.ENERGY_CONNECT_WAITING;
					break;

				case STATE.ENERGY_SELECT:
					// Each run starts a new SKILL log entry built from the skill's state info.
					this.PlayLogInfo = new PlayLogInfo( this.StateInfo );
					this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;

					// With an empty energy zone there is nothing to choose. The playing side logs
					// zero cards with invalid indices, and the skill jumps to EXEC, which finishes
					// at once because m_SelectNum is 0.
					if( current_player.EnergyCard.Count > 0 )
					{
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

						Field.Instance.m_SelectCardListFlow.TypeClear();
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_FEATURE );
						// Selection is limited to energy cards carrying the given feature ID. Both
						// the level border and the total cost come from m_TARGET_LEVEL_BORDER, and
						// MaxNum is set to 50.
						Field.Instance.m_SelectCardListFlow.TargetLevelBorder		= m_LevelBorder;
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_TOTAL_COST );
						Field.Instance.m_SelectCardListFlow.TotalCost				= m_TARGET_LEVEL_BORDER;
						Field.Instance.m_SelectCardListFlow.MaxNum					= 50;
						Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "大猿" );
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.ENERGY, null );
						Field.Instance.m_HandScrollList.End();

						m_State = STATE.ENERGY_SELECT_WAIT;
					}
					else
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_NUM	]	= 0;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_INDEX ]	= CardInfo.INDEX_INVALID;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_NUM ]	= 0;
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_INDEX	]	= CardInfo.INDEX_INVALID;
							PlayLog.Instance.AddLog( PlayLogInfo );
						}

						m_State = STATE.EXEC;
					}
					break;

				case STATE.ENERGY_SELECT_WAIT:
					// The chess clock runs for this player while the choice is open, and stops as
					// soon as the list reports completion.
					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{	// 時計を動かす
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

						// The rest runs in the close callback; until it fires, Update sits in
						// ENERGY_SELECT_OUT and returns false.
						Field.Instance.m_SelectCardListFlow.Out( () =>
						{
							if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
							{
								PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_NUM	]	= 0;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_INDEX ]	= CardInfo.INDEX_INVALID;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_NUM ]	= 0;
								PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_INDEX	]	= CardInfo.INDEX_INVALID;

								m_SelectNum									= Field.Instance.m_SelectCardListFlow.GetSelectNum();
								PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_NUM ]	= m_SelectNum;

								// Capacity is only a size hint; the lists were emptied in Start
								// and are filled with Add below.
								m_MoveEnd.Capacity							= m_SelectNum;
								m_SelectCard.Capacity						= m_SelectNum;
								
								// 初期化
								for( int i=0; i<m_SelectNum; i++ )
								{
									m_MoveEnd.Add( false );
								}

								// 選択したカードのオブジェクトを保存
								for( int i=0; i<m_SelectNum; i++ )
								{
									m_SelectCard.Add( Field.Instance.m_SelectCardListFlow.GetSelectCard( i ) );
									// PosIndex is the card's index in the energy zone, which the
									// other side uses to find the same card again.
									PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_INDEX + i ]	= m_SelectCard[ i ].Info.PosIndex;
								}

								// 超過枚数
								if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
								{
									PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_NUM ]	= m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
								}
							}

							m_State = STATE.BATTLE_DROP_CHECK;
						} );

						m_State = STATE.ENERGY_SELECT_OUT;
					}
					break;

				case STATE.ENERGY_CONNECT_WAITING:
					// Without PvP, the waiting side writes its own SKILL log under the current
					// player's ID, with zero cards chosen.
					if( !Setting.Instance.m_IsPvp )
					{	// オフライン
						PlayLogInfo log			= new PlayLogInfo( this.StateInfo.Clone() );
						log.LogStateInfo.PlayPlayerID	= current_player.Info.ID;
						log.LogType				= PlayLogInfo.TYPE.SKILL;

						log.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_NUM ]	= 0;
						log.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_INDEX ]	= CardInfo.INDEX_INVALID;
						PlayLog.Instance.AddLog( log );
					}

					if( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{	// 時計を動かす
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart( Info.PlayerType );
					}

					PlayLogInfo	get_log		= PlayLog.Instance.GetLog();
					// Polling continues each frame until a log arrives. A non-SKILL entry is
					// handed to the phase's common handler, and waiting goes on.
					if( get_log != null )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();	// 時計止める

						if( get_log.LogType == PlayLogInfo.TYPE.SKILL )
						{
							PlayLogInfo		= get_log;

							// Logged values are bounded before use. The count is clamped to the
							// energy zone size, and any index outside the zone or naming a card
							// already taken is skipped, so m_SelectNum can end up below the logged
							// count.
							int		log_select_num						= Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_NUM ], 0, current_player.EnergyCard.Count );

							m_MoveEnd.Capacity							= log_select_num;
							m_SelectCard.Capacity						= log_select_num;

							// 選択したカードのオブジェクトを保存
							for( int i=0; i<log_select_num; i++ )
							{
								int		input		= PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_CHARA_INDEX + i ];
								if( input < 0 || input >= current_player.EnergyCard.Count ) continue;
								Card	card		= current_player.EnergyCard[ input ].Card;
								if( m_SelectCard.Contains( card ) ) continue;
								m_SelectCard.Add(	card );
							}

							m_SelectNum									= m_SelectCard.Count;

							for( int i=0; i<m_SelectNum; i++ )
							{
								m_MoveEnd.Add( false );
							}

							// The drop count is clamped to characters plus chosen cards. Its
							// indices start after log_select_num card slots, matching the layout
							// the playing side wrote.
							int		drop_num							= Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_NUM ], 0, current_player.CharacterCard.Count + m_SelectNum );
							m_DropIndex.Capacity						= drop_num;

							// 選択したドロップエリアのデータを保存
							for( int i=0; i<drop_num; i++ )
							{
								m_DropIndex.Add( PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_INDEX + log_select_num + i ] );
							}

							m_DropCnt	= 0;

							m_State = STATE.BATTLE_DROP_CHECK;
						}
						else
						{
							phase.CommonPlayLogSetting( get_log );
						}
					}
					break;

				case STATE.BATTLE_DROP_CHECK:
					// Re-evaluated after every drop. The playing side keeps starting interactive
					// drops while chosen cards plus characters still exceed the limit. The other
					// side replays logged indices in order and moves on once they are used up.
					if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX )
					{
						m_DropNum	= m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange );
						}
						else
						{
							if( m_DropCnt >= m_DropIndex.Count )
							{
								m_State = STATE.ENERGY_MOVE;
								break;
							}
							m_BattleToDrop.StartFlow( false, m_DropIndex[ m_DropCnt ], StateInfo.IsBattleChange );
						}

						m_State = STATE.BATTLE_DROP;
					}
					else
					{
						m_State = STATE.ENERGY_MOVE;
					}
					break;

				case STATE.BATTLE_DROP:
					if( m_BattleToDrop.UpdateFlow( Info, current_player ) )
					{
						if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
						{
							// Stores the chosen drop position after the card slots, so the other
							// side reads it back at the same offset.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0460.SELECT_DROP_INDEX + m_SelectNum + m_DropCnt ]	= m_BattleToDrop.m_DropIndex;
						}
						m_DropCnt++;
						m_State = STATE.BATTLE_DROP_CHECK;
					}
					break;

				case STATE.ENERGY_MOVE:
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );

					// The playing side's log is sent only now, once all drop choices are in it.
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						PlayLog.Instance.AddLog( PlayLogInfo );
					}

					// The base count is read once, so the new cards take consecutive positions
					// after the existing characters. With 4 characters and 2 chosen, they get
					// PosIndex 4 and 5, and each gets PosNum 6.
					int		l_base_count	= current_player.CharacterCard.Count;
					for( int i=0; i<m_SelectNum; i++ )
					{
						m_SelectCard[ i ].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );	
						m_SelectCard[ i ].Info.SetState( CardInfo.STATE.CONTROL, false );
						m_SelectCard[ i ].Info.SetState( CardInfo.STATE.HIDE, false );
						m_SelectCard[ i ].Info.SetState( CardInfo.STATE.MOVE, true );

						m_SelectCard[ i ].Info.Position			= CardInfo.POSITION.CHARACTER;
						m_SelectCard[ i ].Info.PosIndex			= l_base_count + i;
						m_SelectCard[ i ].Info.PosNum			= l_base_count + m_SelectNum;
						m_SelectCard[ i ].Info.SkillReset();

						{	// キャラ配置エフェクト
							// Half-second stagger per card, so the second card's placement effect
							// starts 0.5 s after the first.
							float		num		= i * 0.5f;
							m_SelectCard[ i ].SetDelay( num );
						}

						current_player.AppendList( current_player.CharacterCard, m_SelectCard[ i ].Info, null );
						m_LevelBorder	-= m_SelectCard[ i ].Info.Cost;
					}

					// TrimList runs after every chosen card's Position has been set to CHARACTER.
					// The energy counter is then refreshed from the trimmed list.
					current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );

					m_State = STATE.EXEC;
					break;

				case STATE.EXEC:
					{	// 選択したカードの移動終了チェック
						// Finishes only when no chosen card is still in MOVE. Each card's aura
						// effect and sound play on the first frame that card is seen stopped.
						bool	is_move_wait	= false;

						for( int i=0; i<m_SelectNum; i++ )
						{
							if( m_SelectCard[ i ].Info.IsState( CardInfo.STATE.MOVE ) )
							{	// ムーブ中
								is_move_wait	= true;
							}
							else
							{
								if( m_MoveEnd[ i ] == false )
								{	// 移動終了
									EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[ i ].gameObject, m_SelectCard[ i ].GetCardEffectRot() );
									DSM.Play( "SE", "18_cardset" );

									m_MoveEnd[ i ]	= true;
								}
							}
						}

						if( is_move_wait == false )
						{
							ret	= true;
						}
					}
					break;
				}

				return ret;
			}

			public override void Stop()
			{
				m_State	= STATE.NONE;
			}
			
			public override void Reset()
			{
				Stop();
			}

			public override void AlreadyDone()
			{
				// Skips to EXEC, where Update only waits for any chosen cards to finish moving.
				m_State	= STATE.EXEC;
			}
		}
	}
}
