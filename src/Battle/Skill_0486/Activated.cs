/*
 * Main-phase activated skill: the owner discards one hand card. Then, only if the hero's CharaID
 * contains TARGET_CARD_CHARAID, one opposing character with Cost at most LEVEL_BORDER is broken
 * into energy, and up to SELECT_NUM drop cards with the required feature may return to hand.
 * IsExecute gates activation, Start resets the skill and enters FADE, and Update walks the STATE
 * sequence. Each sub-flow (HandToDrop, TargetCharaToBreak, SelectCardList) is either driven on
 * screen or replayed from PlayLogInfo.Param, depending on IsPlayPlayerLog. Returned cards are
 * animated one at a time, indexed by m_MoveIndex.
 */
using UnityEngine;

namespace Battle
{
	namespace Skill_0486
	{
		// 起動メイン 手札1枚をドロップへ送る。ヒーローがクウラならば、相手キャラ1枚を自壊させ、ドロップにあるカードを1枚まで手札に戻す
		// 自分のメインフェイズ中、このカードが自分のバトルエリアにいる場合
		public class Activated : SkillBase
		{
			/// <summary>
			/// Param layout: 3 is the discarded hand index, 4 the broken character, 5 the number of
			/// drop cards returned, and 6 onward one drop PosIndex per returned card (only 6 while
			/// SELECT_NUM is 1).
			/// </summary>
			public enum SKILL_PARAM_0486
			{
				SELECT_HAND_INDEX = 3,	// 選択した手札インデックス
				SELECT_CHARACTER_INDEX,
				SELECT_DROP_NUM,						// 手札へと戻す枚数
				SELECT_DROP_INDEX,						// 戻すドロップカードインデックス
			}

			private enum STATE
			{
				NONE,
				FADE,
				HAND_DROP,		// 手札1枚をドロップへ送る
				CHARA_BREAK,	// 自壊
				DROP_SELECT_IN,
				DROP_SELECT,
				DROP_SELECT_OUT,
				FOCUS_UP,
				FOCUS_WAIT,
				HAND_MOVE,
				HAND_MOVE_WAIT,
				CONNECT_MOVE,
				EXEC,		// 実行
			}
			
			private const string TARGET_CARD_CHARAID	= "クウラ";	// 条件になるカードID
			/// <summary>
			/// Compared with Cost inclusively: Cost 3 can be targeted, Cost 4 is dimmed.
			/// </summary>
			private const int LEVEL_BORDER			= 3;		// 条件になるレベル
			private const int BREAK_NUM				= 1;		// 自壊する数
			private const int SELECT_NUM			= 1;		// ドロップから手札へ戻せる数

			private STATE m_State				= STATE.NONE;
			private int m_ExecTurn				= 0;		// 発動中のターン
			/// <summary>
			/// Number of drop cards chosen to return, from 0 to SELECT_NUM; m_MoveIndex is the one
			/// currently being animated.
			/// </summary>
			private int m_SelectNum				= 0;
			private int m_MoveIndex				= 0;
			/// <summary>
			/// Sized by SELECT_NUM; both the selection callback and CONNECT_MOVE write into it up
			/// to m_SelectNum entries.
			/// </summary>
			private Card[] m_SelectCard			= new Card[SELECT_NUM];
			
			private HandToDrop		m_HandToDrop		= new HandToDrop();		// 手札から捨てる
			private TargetCharaToBreak m_TargetCharaToBreak = new TargetCharaToBreak();	// 自壊

			
			public Activated()
			{
			}

			public static new SkillBase Create()
			{
				return new Activated();
			}

			public override SKILL_TYPE GetSkillType()
			{
				return SKILL_TYPE.ACTIVATED_MAIN;
			}
			public override void PlaySkillEffect()
			{
				EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() ) ;
			}
			public override bool IsPlayEffect()
			{
				return false;
			}
			public override bool IsRunning( Player current_player, Player target_player )
			{
				if( m_State != STATE.NONE )
				{
					return true ;
				}
				return false ;
			}
			/// <summary>
			/// While idle, readiness needs the main phase, the owner's turn, this card in the
			/// character position and at least one hand card, and each outcome goes through
			/// SetReady. While running, the same turn reports not ready, and a later turn returns
			/// true so that Start reaches its Stop branch.
			/// </summary>
			public override bool IsExecute(StateInfo state_info, Player current_player, Player target_player)
			{
				if (m_State == STATE.NONE)
				{
					if( state_info.Phase != StateInfo.PHASE.MAIN)
					{
						return SetReady(false) ;
					}
					if( !IsCurrentTurn( state_info, current_player ) )
					{
						return SetReady(false) ;
					}
					if (Info.Position != CardInfo.POSITION.CHARACTER){
						return SetReady(false);
					}

					// 手札が一枚以上あるなら発動可能
					if (current_player.HandCard.Count > 0) {
						m_ExecTurn = state_info.Turn;
						return SetReady(true);
					}
					return SetReady(false);
				}
				else
				{
					if( m_ExecTurn == state_info.Turn )
					{
						return SetReady(false);
					}

					return true;
				}
			}
			public override bool Start( Player current_player, Player target_player, PlayLogInfo log ) 
			{
				if (m_State == STATE.NONE)
				{
					// Restarts the return animation at the first selected card.
					m_MoveIndex = 0;

					// For a run that isn't the local player's, this log carries the choices that
					// Update replays.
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
				bool is_fin				= false;
				
				// 演出を行わないかどうかのフラグ
				bool is_play			= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

				switch (m_State) {
				case STATE.FADE:
					Field.Instance.m_FieldUI.FadeIn(0.4f);

					// 演出を行わないならば
					if( !is_play )
					{
						m_HandToDrop.m_SelectHandIndex		= PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_HAND_INDEX];
					}
					// NONE here, rather than the CHARA name filter, so the discard is not limited
					// to named characters.
					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					m_HandToDrop.StartFlow( is_play );
					m_State				= STATE.HAND_DROP;
					break;
				case STATE.HAND_DROP:
					// 手札から捨てる
					if( m_HandToDrop.UpdateFlow( Info, current_player ) )
					{
						// ログを残す
						if( is_play )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_HAND_INDEX]		= m_HandToDrop.m_SelectHandIndex;
						}

						// ヒーローが条件キャラと違う場合は終了
						if (!CardTable.IsContainChar(current_player.HeroCard.CharaID, TARGET_CARD_CHARAID)) {
							Field.Instance.m_FieldUI.FadeOut(null, 0f);
							if (is_play) {
								PlayLog.Instance.AddLog(PlayLogInfo);
							}
							m_State = STATE.EXEC;
						}
						// ヒーローが条件キャラならば、レベル3以下のキャラ自壊フローに移る
						else {
							// ターゲットになるかどうか
							int target_count			= 0;
							for( int i = 0; i < target_player.CharacterCard.Count; i ++ )
							{
								// Eligible characters are raised above the fade and the rest are
								// dimmed; DROP_SELECT_IN undoes both for every character.
								if( target_player.CharacterCard[ i ].Cost <= LEVEL_BORDER )
								{
									target_player.CharacterCard[i].Card.SetLayer(LayerMask.NameToLayer("BattleTop"));
									target_count ++;
								}
								else {
									target_player.CharacterCard [i].SetState (CardInfo.STATE.DIM, true);
								}
							} // for

							// 対象キャラがいるなら、キャラ選択へ
							if (target_count > 0) {
								// 演出しないならば
								if( !is_play)
								{
									m_TargetCharaToBreak.m_SelectCharaIndex[0]		= PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_CHARACTER_INDEX];
								}
								m_TargetCharaToBreak.StartFlow( is_play, BREAK_NUM, false, StateInfo.IsBattleChange, -1, CardInfo.POSITION.ENERGY);
								m_State = STATE.CHARA_BREAK;
							}
							// 対象キャラがいないならば、ドロップ選択へ
							else {
								// With no eligible character the break is skipped, but the
								// drop-return step still runs.
								m_State = STATE.DROP_SELECT_IN;
							}
						}
					}
					break;
				case STATE.CHARA_BREAK:
					// キャラクター選択
					if( m_TargetCharaToBreak.UpdateFlow( Info, current_player, target_player ) )
					{
						// ログを残す
						if( is_play )
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_CHARACTER_INDEX]		= m_TargetCharaToBreak.m_SelectCharaIndex[0];
						}
						m_State = STATE.DROP_SELECT_IN;
					}
					break;
				case STATE.DROP_SELECT_IN:
					// ターゲットになるレイヤーを戻す
					Field.Instance.m_FieldUI.FadeOut (null, 0f);
					for (int i = 0; i < target_player.CharacterCard.Count; i++) {
						target_player.CharacterCard [i].Card.SetLayer (LayerMask.NameToLayer ("Default"));
						target_player.CharacterCard [i].SetState (CardInfo.STATE.DIM, false);
					}

					// プレイヤーの場合は選択し
					if( is_play )
					{
						Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Confirm_Select_Target"));
						Field.Instance.m_FieldUI.SetConfirmWindowActive(true);

						Field.Instance.m_SelectCardListFlow.TypeClear();
						// Minimum 0 and maximum SELECT_NUM let the player confirm with nothing
						// selected; the list is limited to drop cards with the given feature ID
						// and the TARGET_IS_NOSKILL filter.
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.NUM_MIN_MAX);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_FEATURE);
						Field.Instance.m_SelectCardListFlow.SetSelectType(SelectCardList.TYPE.TARGET_IS_NOSKILL);
						Field.Instance.m_SelectCardListFlow.MaxNum		= SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum		= 0;
						Field.Instance.m_SelectCardListFlow.AddTargetFeatureID("クウラ機甲戦隊");

						Field.Instance.m_HandScrollList.End();

						Field.Instance.m_FieldUI.SetNextButtonType (FieldUI.NEXT_TYPE.DECIDE, false);
						Field.Instance.m_SelectCardListFlow.In (phase, current_player, Info.PlayerType, CardInfo.POSITION.DROP);

						m_State = STATE.DROP_SELECT;
					}
					else
					{
						// Replaying runs skip the UI and read the returned cards from the log.
						m_State		= STATE.CONNECT_MOVE;
					}
					break;
				case STATE.DROP_SELECT:
					if (SingletonMonoBehaviour<ChessClock>.Instance.IsStop()) {
						SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
					}
					// カード選択
					if( Field.Instance.m_SelectCardListFlow.Update() )
					{
						SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
						Field.Instance.m_FieldUI.SetConfirmWindowActive(false);
						// The callback runs after the list closes. Until then the state sits in
						// DROP_SELECT_OUT, which has no case, so Update returns false each frame.
						// The callback sets the log values and moves to FOCUS_UP.
						Field.Instance.m_SelectCardListFlow.Out( delegate { 
							PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_NUM]	= 0;
							PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_INDEX]	= -1;
							
							m_SelectNum		= Field.Instance.m_SelectCardListFlow.GetSelectNum();

							PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_NUM]	= m_SelectNum;
							
							for( int i = 0; i < m_SelectNum; i ++ )
							{
								m_SelectCard[ i ]					= Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
								// The card's PosIndex in the drop area is logged, which is what
								// CONNECT_MOVE later uses to index DropCard.
								PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_INDEX + i ] = m_SelectCard[i].Info.PosIndex;
							}
							// ログを残す
							if( is_play )
							{
								PlayLog.Instance.AddLog(PlayLogInfo);
							}

							m_State				= STATE.FOCUS_UP;
						});
						m_State				= STATE.DROP_SELECT_OUT;
					}
					break;
				case STATE.CONNECT_MOVE:
					// With a logged count of 0, replay ends at EXEC without touching the drop
					// area.
					m_SelectNum							= PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_NUM];
					if( m_SelectNum > 0 )
					{
						for( int i = 0; i < m_SelectNum; i ++ )
						{
							int index					= PlayLogInfo.Param[(int)SKILL_PARAM_0486.SELECT_DROP_INDEX + i ];
							m_SelectCard[ i ]			= current_player.DropCard[ index ].Card;
						}
						m_State				= STATE.FOCUS_UP;
					}
					else
					{
						m_State				= STATE.EXEC;
					}
					break;
				case STATE.FOCUS_UP:
					if( m_SelectNum > 0 )
					{		
						// Skill効果のリセット
						m_SelectCard[ m_MoveIndex ].Info.SkillReset ();
						
						m_SelectCard[ m_MoveIndex ].Info.Position = CardInfo.POSITION.HAND;
						m_SelectCard[ m_MoveIndex ].Info.SetState( CardInfo.STATE.CONTROL, true );
						m_SelectCard[ m_MoveIndex ].SetMoveTween( new Vector3( 0f, 0f, -300f ), 0.5f, 0f, true, delegate{
							m_State					= STATE.HAND_MOVE;
						} );
						m_SelectCard[ m_MoveIndex ].SetRotateTween( new Vector3( 1f, 1f, 1f ), 0.5f, 0f );
						m_SelectCard[ m_MoveIndex ].SetScaleTween( new Vector3( 1f, 1f, 1f ), 0.5f, 0f, null );
						
						m_State				= STATE.FOCUS_WAIT;
					}
					else
					{
						m_State				= STATE.EXEC;
					}
					break;
				case STATE.HAND_MOVE:
					// The card joins the hand list, and every hand card is renumbered so PosIndex
					// and PosNum match the new count and MOVE is set. The drop list is then
					// trimmed against POSITION.DROP, which the card left in FOCUS_UP.
					current_player.AppendList( current_player.HandCard, m_SelectCard[ m_MoveIndex ].Info );

					for( int i = 0; i < current_player.HandCard.Count; i ++ )
					{			
						current_player.HandCard[ i ].PosIndex		= i;
						current_player.HandCard[ i ].PosNum			= current_player.HandCard.Count;
						current_player.HandCard[ i ].SetState( CardInfo.STATE.CONTROL, false );
						current_player.HandCard[ i ].SetState( CardInfo.STATE.MOVE, true );
						
						current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );
						Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType);

						m_State				= STATE.HAND_MOVE_WAIT;
					}
					break;
				case STATE.HAND_MOVE_WAIT:
					bool is_move			= false;
					// Waits until no hand card still has MOVE set before handling the next
					// selected card.
					for( int i = 0; i < current_player.HandCard.Count; i ++ )
					{
						if( current_player.HandCard[ i ].IsState( CardInfo.STATE.MOVE ) )
						{
							is_move			= true;
							break;
						}
					}
					if( !is_move )
					{
						// 次のインデックスへ
						m_MoveIndex			++;

						// 移動を終えたら
						if( m_MoveIndex >= m_SelectNum )
						{
							m_State			= STATE.EXEC;
						}
						else
						{
							// すべて移動し終えるまでループ
							m_State			= STATE.FOCUS_UP;
						}
					}
					break;
				case STATE.EXEC:
					// m_State stays EXEC until Stop or Reset, so IsRunning keeps reporting true
					// until then.
					is_fin						= true;
					break;
				}

				return is_fin;
			}
			public override void Stop()
			{
				m_State		= STATE.NONE;
			}
			public override void Reset ()
			{
				Stop ();
			}
		}
	}
}
