/*
 * Main-phase activated skill, ready on the current player's turn when this card is in the
 * character area and the hand is not empty. Start drops one life card, then Update steps through a
 * state machine: fade in, drop one hand card, pick up to two matching deck cards, drop excess
 * battle characters one at a time, place the picks, shuffle and renumber the deck, and wait for
 * the placed cards to finish moving. On the player's own play log the choices come from the UI and
 * are written to Param slots 3 to 9; on any other log CONNECT_MOVE rebuilds them from those slots.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle;

// Leisure Wear (10)
// Cost (5)
// 【起】 このカードが場にある場合、自身の手札が1枚以上あれば発動できる。
//        自身のライフ1枚と、自身の手札からカード１枚を捨て山へ置く。
//        その後、自身のデッキから「東の界王神」か「キビト」を２枚まで選び、バトル場へ出す。
//        自身のキャラが４枚を超える場合、超えた枚数をバトル場から捨て山へ置く。
namespace Battle.Skill_0042
{
public class Activated : SkillBase
{
	/// <summary>
	/// Param slots for this skill; each deck and drop index pair is addressed as its first slot
	/// plus i, so the two slots of a pair must stay consecutive.
	/// </summary>
	public enum SKILL_PARAM_0042{
		SELECT_HAND_INDEX = 3,
		SELECT_DECK_NUM	= 4,
		SELECT_DECK_INDEX_1 = 5,
		SELECT_DECK_INDEX_2 = 6,
		SELECT_DROP_NUM	= 7,
		SELECT_DROP_INDEX_1 = 8,
		SELECT_DROP_INDEX_2 = 9,
	}

	/// <summary>
	/// Caps the deck picks at two and sizes m_SelectCard, m_DropIndex and m_MoveEnd.
	/// </summary>
	const int			SELECT_NUM	= 2;
	const string		TARGET_CHARA_ID_1 = "東の界王神";
	const string		TARGET_CHARA_ID_2 = "キビト";

	private STATE		m_State = STATE.NONE;

	/// <summary>
	/// Turn in which readiness was last found; while running, IsExecute on that turn clears
	/// readiness and on a later turn returns true.
	/// </summary>
	private int			m_ExecTurn;
	private StateInfo	m_StateInfo;
	
	private int					m_SelectNum = 0;
	private Card[]				m_SelectCard = new Card[ SELECT_NUM ];
	
	private int					m_DropNum = 0;
	private int					m_DropCnt = 0;

	/// <summary>
	/// Drop positions read back from the log on the CONNECT_MOVE path, used in order through
	/// m_DropCnt.
	/// </summary>
	private int[]				m_DropIndex = new int[ SELECT_NUM ];

	/// <summary>
	/// For each picked card, whether its arrival effect and sound have already played in EXEC.
	/// </summary>
	private bool[]				m_MoveEnd = new bool[ SELECT_NUM ];

	private BattleToDrop 		m_BattleToDrop = new BattleToDrop();
	private LifeToDrop 			m_LifeToDrop = new LifeToDrop();
	private HandToDrop			m_HandToDrop = new HandToDrop();

	public static SkillBase Create()
	{
		return new Activated();
	}

	// 特殊な呼び出し条件判定
	public override SKILL_TYPE GetSkillType()
	{
		return SKILL_TYPE.ACTIVATED_MAIN;
	}

	public override void PlaySkillEffect()
	{
		EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
	}

	//--------------------------------------------------------------------------------------
	// エフェクトを再生中か
	//--------------------------------------------------------------------------------------
	public override bool IsPlayEffect()
	{
		return false;
	}

	//--------------------------------------------------------------------------------------
	// スキル実行中か
	//--------------------------------------------------------------------------------------
	public override bool IsRunning( Player current_player, Player target_player )
	{
		if( m_State != STATE.NONE ){
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------------------------------
	// スキルの発動タイプの取得
	//--------------------------------------------------------------------------------------
	public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
	{
		if( m_State == STATE.NONE ){
			// スタートフェイズでは発動なし
			if( state_info.Phase != StateInfo.PHASE.MAIN ){
				return SetReady( false );
			}
			// 先攻のプレイヤーの最初であれば発動なし
			if( IsCurrentTurn( state_info, current_player ) == false ){
				return SetReady( false );
			}
			// キャラで場にいなければ発動できない
			if( Info.Position != CardInfo.POSITION.CHARACTER ){
				return SetReady( false );
			}
			// 手札に１枚もない場合は実行不可能
			if( current_player.HandCard.Count > 0 ){
				m_ExecTurn = state_info.Turn;
				m_StateInfo = state_info;
				return SetReady( true );
			}
			return SetReady( false );
		}
		else if( m_ExecTurn == state_info.Turn ){
			return SetReady( false );
		}

		return true;
	}
	
	//--------------------------------------------------------------------------------------
	// 実質的な処理開始
	//--------------------------------------------------------------------------------------
	public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
	{
		if( m_State == STATE.NONE ){
			// Cleared on each activation so the arrival effects play again.
			for( int i = 0; i < SELECT_NUM; i ++ ){
				m_MoveEnd[ i ] = false;
			}
			PlayLogInfo = log;
			// ライフが1枚の場合は選択なしのログを追加
			if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) && current_player.LifeCard.Count == 1 ){
				// With exactly one life card on the player's own log, the log is written at once
				// with a no-pick result: hand index 0, zero deck picks and both deck indices -1;
				// the flow then continues as usual.
				PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_HAND_INDEX ] = 0;
				PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_NUM ] = 0;
				PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_1 ] = -1;
				PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_2 ] = -1;
				PlayLog.Instance.AddLog( PlayLogInfo );
			}
			// One life card is dropped first; the rest of the flow starts only after LifeToDrop
			// reports done.
			m_LifeToDrop.StartFlow( 1 );
			m_State = STATE.LIFE_DROP;
			SetReady( false );
			return true;
		}
		Stop();
		return false;
	}
	
	//--------------------------------------------------------------------------------------
	// 実質的な処理
	//--------------------------------------------------------------------------------------
	public override bool Update( PhaseBase phase, Player current_player, Player target_player )
	{	
		bool	is_end = false;

		switch( m_State ){
			case STATE.LIFE_DROP:
				if( m_LifeToDrop.UpdateFlow( phase, current_player, target_player ) ){
					m_State = STATE.FADE;
				}
				break;
			case STATE.FADE:
				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				bool	is_hand_play_log = PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );
				// On a log that is not the player's own, the hand choice comes from slot 3 before
				// the drop flow starts.
				if( is_hand_play_log == false ){
					m_HandToDrop.m_SelectHandIndex 	= PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_HAND_INDEX ];
				}
				m_HandToDrop.TargetType 		= HandToDrop.TARGET.NONE;
				m_HandToDrop.StartFlow( is_hand_play_log );
				m_State = STATE.HAND_DROP;
				break;
			case STATE.HAND_DROP:
				// After the hand drop the field fades back out; the player's own log opens the
				// deck picker, while any other log goes straight to CONNECT_MOVE to replay the
				// logged choices.
				if( m_HandToDrop.UpdateFlow( Info, current_player ) ){
					Field.Instance.m_FieldUI.FadeOut( null, 0 );
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){						
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_HAND_INDEX ] = m_HandToDrop.m_SelectHandIndex;
						// 対象のセレクトボックス
						Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
						Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
	
						Field.Instance.m_SelectCardListFlow.TypeClear();
						// The picker accepts from 0 to SELECT_NUM deck cards, limited to the two
						// target character IDs and the level and skill filters set below.
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_CHARA );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_LEVEL );
						Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_IS_NOSKILL );
						Field.Instance.m_SelectCardListFlow.TargetLevelBorder	= 1;
						Field.Instance.m_SelectCardListFlow.MaxNum				= SELECT_NUM;
						Field.Instance.m_SelectCardListFlow.MinNum				= 0;
						Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID_1, 1 );
						Field.Instance.m_SelectCardListFlow.AddTargetCharaID( TARGET_CHARA_ID_2, 1 );						
						Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

						Field.Instance.m_SelectCardListFlow.In( phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
						m_State = STATE.DECK_SELECT;
					}
					else{
						m_State = STATE.CONNECT_MOVE;
					}
				}break;
			case STATE.DECK_SELECT:
				// The chess clock runs for this card's owner while the picker is open and is
				// stopped once the choice is made.
				if( ChessClock.Instance.IsStop() ){
					ChessClock.Instance.CountStart( Info.PlayerType );
				}
				if( Field.Instance.m_SelectCardListFlow.Update() ){
					// 時間を止める
					ChessClock.Instance.StopTime();
					// ネクストボタン、普通セレクト終了
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_SelectCardListFlow.Out( () => {
						// All result slots are reset first, so unused ones read 0 or -1; e.g. a
						// single pick leaves the second deck index at -1.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_NUM ]		= 0;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_1 ]	= -1;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_2 ]	= -1;						
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_NUM ]		= 0;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_INDEX_1 ]	= -1;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_INDEX_2 ]	= -1;

						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_NUM ]		= m_SelectNum;
						for( int i = 0; i < m_SelectNum; i ++ ){
							m_SelectCard[ i ] = Field.Instance.m_SelectCardListFlow.GetSelectCard( i );
							// Picks land in slots 5 and 6; MaxNum of 2 keeps i within range.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_1 + i ] = m_SelectCard[ i ].Info.PosIndex;
						}
						// ドロップ枚数を計算
						if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX ){
							// Logs how many characters must be dropped: e.g. two picks with one
							// free character slot give 2 + (max − 1) − max = 1.
							PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_NUM ] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						}
						m_DropCnt = 0;
						m_State = STATE.BATTLE_DROP_CHECK;
					});
					// DECK_SELECT_OUT has no case in Update, so only the Out callback moves the
					// state on to BATTLE_DROP_CHECK.
					m_State = STATE.DECK_SELECT_OUT;
				}break;
			case STATE.CONNECT_MOVE:
				// 公開枚数
				m_SelectNum 	= Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_NUM ], 0, SELECT_NUM );
				List<CardInfo> card_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				for( int i = 0; i < m_SelectNum; i ++ ){
					int select_card_index = PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DECK_INDEX_1 + i ];					
					// An out-of-range index cuts the selection short: if the second index is -1,
					// m_SelectNum becomes 1 and only the first card is placed.
					if( select_card_index < 0 || select_card_index >= card_list.Count ){
						m_SelectNum = i;
						break;
					}
					m_SelectCard[ i ] = card_list[ select_card_index ].Card;
				}
				// ドロップ枚数
				int drop_log_num = Mathf.Clamp( PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_NUM ], 0, SELECT_NUM );
				for( int i = 0; i < drop_log_num; i ++ ){
					m_DropIndex[ i ]  = PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_INDEX_1 + i ];
				}
				m_DropCnt = 0;
				m_State = STATE.BATTLE_DROP_CHECK;
				break;
			case STATE.BATTLE_DROP_CHECK:
				// Checked again after each drop: every finished BattleToDrop advances m_DropCnt
				// and returns here, comparing against the current character count.
				if( m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX ){
					m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						// The player's own log chooses the drop through the flow; any other log
						// replays the logged position for this round.
						m_BattleToDrop.StartFlow( true, 0, StateInfo.IsBattleChange, false, false );
					}
					else{
						m_BattleToDrop.StartFlow( false, m_DropIndex[ m_DropCnt ], StateInfo.IsBattleChange, false, false );
					}
					m_State = STATE.BATTLE_DROP;
				}
				else{
					m_State = STATE.DECK_MOVE;
				}
				break;
			case STATE.BATTLE_DROP:
				if( m_BattleToDrop.UpdateFlow( Info, current_player ) ){
					if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
						// The chosen position goes to slot 8 plus m_DropCnt, so the first drop
						// lands in slot 8 and the second in slot 9.
						PlayLogInfo.Param[ (int)SKILL_PARAM_0042.SELECT_DROP_INDEX_1 + m_DropCnt ] = m_BattleToDrop.m_DropIndex;
					}
					m_DropCnt ++;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;
			case STATE.DECK_MOVE:
				// 処理を止める
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				// The player's own log is added only here, after the hand, deck and drop choices
				// have all been written.
				if( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ){
					PlayLog.Instance.AddLog( PlayLogInfo );
				}
				// 場に出す
				int chara_count = current_player.CharacterCard.Count;
				for( int i = 0; i < m_SelectNum; i ++ ){
					m_SelectCard[ i ].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
					m_SelectCard[ i ].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[ i ].Info.SetState( CardInfo.STATE.MOVE, true );
					m_SelectCard[ i ].Info.Position		= CardInfo.POSITION.CHARACTER;
					m_SelectCard[ i ].Info.PosIndex		= chara_count + i;
					m_SelectCard[ i ].Info.PosNum		= chara_count + m_SelectNum;
					float delay = i * 0.5f;
					m_SelectCard[ i ].SetDelay( delay );
					current_player.AppendList( current_player.CharacterCard, m_SelectCard[ i ].Info, null );
				}
				// The deck-out check runs only when at least one card left the deck.
				if( m_SelectNum > 0 ){
					phase.CheckDeckOut( current_player, target_player );
				}
				// 山札を戻す
				current_player.Deck.Shuffle();
				// After the shuffle every remaining deck card is renumbered from 0 to count − 1
				// and flagged to move into its new place.
				List<CardInfo> deck_card = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				for( int i = 0; i < deck_card.Count; i ++ ){
					deck_card[ i ].PosIndex = i;
					deck_card[ i ].PosNum = deck_card.Count;
					deck_card[ i ].SetState( CardInfo.STATE.MOVE, true );
					deck_card[ i ].SetState( CardInfo.STATE.CONTROL, false );
				}
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum( true ), Info.PlayerType );
				m_State = STATE.EXEC;
				break;
			case STATE.EXEC:
				bool	is_wait = false;
				// Each picked card that is still moving keeps the skill waiting; when a card
				// stops, its aura effect and sound play once, guarded by m_MoveEnd. With zero
				// picks the skill ends on its first EXEC call.
				for( int i = 0; i < m_SelectNum; i ++ ){
					if( m_SelectCard[ i ].Info.IsState( CardInfo.STATE.MOVE ) ){
						is_wait = true;
					}else if( m_MoveEnd[ i ] == false ){
						EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[ i ].gameObject, m_SelectCard[ i ].GetCardEffectRot() );
						DSM.Play( "SE", "18_cardset" );
						m_MoveEnd[ i ] = true;
					}
				}
				if( is_wait == false ){
					is_end = true;
				}
				break;
		}
		return is_end; 
	}
	//--------------------------------------------------------------------------------------
	// クリア
	//--------------------------------------------------------------------------------------
	public override void Stop()
	{
		m_State = STATE.NONE;
	}
	//--------------------------------------------------------------------------------------
	// クリア
	//--------------------------------------------------------------------------------------
	public override void Reset()
	{
		Stop();
	}

	// ステート
	enum STATE{
		NONE,
		LIFE_DROP,
		FADE,
		HAND_DROP,
		DECK_SELECT,
		DECK_SELECT_OUT,
		BATTLE_DROP_CHECK,
		BATTLE_DROP,
		DECK_MOVE,
		CONNECT_MOVE,
		EXEC,
	}
}
}
