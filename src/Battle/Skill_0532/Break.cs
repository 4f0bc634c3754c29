/*
 * Runs a break-triggered skill as a per-frame state machine driven by Update: after IsExecute and
 * Start, the acting player confirms, this card and one hand card are dropped, a deck card whose ID
 * matches TARGET_CARD_ID may be chosen and placed into the character area, and battle cards are
 * dropped first if that would exceed Defines.CHARA_PLACE_MAX. Every choice is written into
 * PlayLogInfo.Param at the SKILL_PARAM_0532 slots, and the other side replays the same steps from
 * the received log, entering through CONNECT_WAITING instead of FADE. States CONFIRM_WAIT and
 * DECK_SELECT_OUT have no case, so Update idles there until a UI callback changes m_State. Update
 * returns true only from END, once every placed card has stopped moving.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Battle.Skill_0532
{
	/// <summary>
	/// ブレイク時
	/// このカードと手札1枚を捨てる。
	/// あなたの場のヒーローのカラーが条件に合うなら、
	/// デッキから対象のカード1枚を戦闘エリアに置く。
	/// </summary>
	public class Break : SkillBase
	{
		/// <summary>
		/// モード切替
		/// </summary>
		enum STATE
		{
			NONE,			///< 停止
			FADE,			///< 画面を暗くする
			CONFIRM,		///< スキル発動の確認
			CONFIRM_WAIT,	///< スキル発動の確認待ち
			IN,				///< このカードを削除セットする
			THIS_DROP,		///< このカードの待機
			HAND_DROP,		///< 手札を選択して待機
			DECK_SELECT_IN,	///< デッキ確認
			DECK_SELECT,	///< デッキ確認中
			DECK_SELECT_OUT,///< デッキ確認終了
			BATTLE_DROP_CHECK,	///< 戦闘から削除するカードがあるかチェック
			BATTLE_DROP,	///< 戦闘から削除するカード選択
			DECK_MOVE,		///< 戦闘へ置く
			CONNECT_MOVE,	///< 通信時、戦闘へ置く
			CONNECT_WAITING,///< 通信待ち
			CLOSE,			///< 終了処理
			END,			///< 終了
		};

		/// <summary>
		/// スキル発動確認時の選択状態
		/// </summary>
		enum SELECT_TYPE
		{
			NO	= 0,	///< スキルを発動しない
			YES	= 1,	///< スキルを発動する
		};

		/// <summary>
		/// スキル発生時、ログに残すパラメータ
		/// </summary>
		public enum SKILL_PARAM_0532
		{
			/// <summary>
			/// Values index PlayLogInfo.Param. SELECT_DECK_INDEX and SELECT_DROP_INDEX are read and
			/// written as base + i, so each list has room for one entry before it reaches the next
			/// slot; with SELECT_NUM above 1, SELECT_DECK_INDEX + 1 would land on SELECT_DROP_NUM.
			/// </summary>
			SELECT_CONFIRM	= 3,	///< スキル発動確認の時、選択したもの
			SELECT_HAND_INDEX = 4,	///< 手札から捨てるカード番号
			SELECT_DECK_NUM	= 5,	///< 選択したデッキ番号
			SELECT_DECK_INDEX = 6,	///< 選択したデッキポジション
			SELECT_DROP_NUM = 7,	///< 戦闘から捨てたカード数
			SELECT_DROP_INDEX = 8,	///< 戦闘から捨てたカードポジション
		};

		const int HAND_SELECT_NUM = 1;
		const int SELECT_NUM = 1;

		/// <summary>
		/// NONE means idle and is the only state in which IsExecute and Start accept a new
		/// activation.
		/// </summary>
		STATE m_State = STATE.NONE;
		int m_ExecTurn = 0;
		/// <summary>
		/// Number of deck cards actually chosen, 0 or 1; DECK_MOVE and END loop over this many
		/// entries of m_SelectCard.
		/// </summary>
		int m_SelectNum = 0;
		int m_DropNum = 0;
		/// <summary>
		/// Counts battle drops already done and indexes both m_DropIndex and the SELECT_DROP_INDEX
		/// slots.
		/// </summary>
		int m_DropCnt = 0;
		readonly string TARGET_CARD_ID	= "517";

		Card[] m_SelectCard	= new Card[SELECT_NUM];
		/// <summary>
		/// Lets END play the placement effect and sound once per card, not on every frame.
		/// </summary>
		bool[] m_MoveEnd	= new bool[SELECT_NUM];
		/// <summary>
		/// Drop positions taken from a received log, replayed in order by BATTLE_DROP_CHECK.
		/// </summary>
		int[] m_DropIndex	= new int[SELECT_NUM];

		/// <summary>
		/// Each flow is started with StartFlow and polled with UpdateFlow until it returns true;
		/// m_ThisToDrop handles this card, m_HandToDrop the hand discard, m_BattleToDrop the cards
		/// removed to make room.
		/// </summary>
		BattleToDrop m_ThisToDrop;
		HandToDrop m_HandToDrop;
		BattleToDrop m_BattleToDrop;

		public Break()
		{
			m_ThisToDrop = new BattleToDrop();
			m_HandToDrop = new HandToDrop();
			m_BattleToDrop = new BattleToDrop();
		}

		public static SkillBase Create()
		{
			return new Break();
		}

		/// <summary>
		/// スキルの種類を得る
		/// </summary>
		/// <returns>スキルの種類</returns>
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.BREAK;
		}

		/// <summary>
		/// エフェクトを再生するか
		/// </summary>
		/// <returns>[true]エフェクト再生</returns>
		public override bool IsPlayEffect()
		{
			// True on the first step of either path, FADE for the acting player and
			// CONNECT_WAITING for the other side, so the activation effect shows on both.
			return (m_State == STATE.FADE) || (m_State == STATE.CONNECT_WAITING);
		}

		/// <summary>
		/// スキルのエフェクトを再生する
		/// </summary>
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject );
		}

		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// 共通処理でスキルが起動しているかチェック
			if ( m_State == STATE.NONE ) {

				// ブレイクしていない
				if ( !IsAttackBreakSkill( state_info, current_player, target_player, null ) ) {
					return	false;
				}

				// 手札に捨てられるカードが無い
				if ( current_player.HandCard.Count <= 0 ) {
					return false;
				}

				// ヒーローカードのカラーが違う
				if ( current_player.HeroCard.Color != "4" ) {
					return false;
				}

				StateInfo = state_info;
				m_ExecTurn = state_info.Turn;

				return true;
			}
			return false;
		}

		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Clears the per-run move flags and selection count, then picks the path: FADE with UI
			// for the acting player, CONNECT_WAITING to wait for a log otherwise.
			if ( m_State == STATE.NONE ) {
				for ( int i = 0; i < SELECT_NUM; i++ ) {
					m_MoveEnd[i] = false;
				}
				m_SelectNum = 0;
				if ( StateInfo.IsPlayPlayer() ) {
					m_State = STATE.FADE;
				}
				else {
					m_State = STATE.CONNECT_WAITING;
				}

				return true;
			}
			return false;
		}

		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool ret = false;

			switch( m_State ) {
			// 画面を覆う
			case STATE.FADE:
				// The next button is disabled for the whole skill; DECK_SELECT_IN later switches
				// it to DECIDE.
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );
				Field.Instance.m_FieldUI.FadeIn();
				
				// A new PlayLogInfo per activation holds this run's choices in Param.
				PlayLogInfo = new PlayLogInfo(StateInfo);
				PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				m_State = STATE.CONFIRM;
				break;

			// 確認
			case STATE.CONFIRM:
				Field.Instance.m_FieldUI.SetConfirmText(StringTable.Instance.GetText("Battle_Skill_Confirm"));
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

				// 時間停止中だった場合
				if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				// 赤ボタンクリック
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack(() =>
				{
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					// Declining logs NO right away because no further steps run, then CLOSE
					// removes the fade and confirm UI.
					PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_CONFIRM] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog(PlayLogInfo);
					m_State = STATE.CLOSE;
				});
				// 青ボタンクリック
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () => {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();

					// Accepting only records YES; the log is sent later from DECK_MOVE once all
					// other choices are in Param.
					PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_CONFIRM] = (int)SELECT_TYPE.YES;
					m_State = STATE.IN;
				});

				// No case handles CONFIRM_WAIT, so Update does nothing until one of the callbacks
				// above replaces the state.
				m_State = STATE.CONFIRM_WAIT;
				break;

			case STATE.IN:
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				// Starts removing this card from its index in the character list; THIS_DROP polls
				// the flow until it finishes.
				m_ThisToDrop.StartFlow( false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, true , false);

				m_State = STATE.THIS_DROP;
				break;

				/// このカードを削除セット
			case STATE.THIS_DROP:
				if ( m_ThisToDrop.UpdateFlow( Info, current_player ) ) {

					// Once this card is gone the hand discard begins, interactive for the acting
					// player or preset with the hand index from the received log.
					m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
					if ( StateInfo.IsPlayPlayer() ) {
						m_HandToDrop.StartFlow( true );
					}
					else {
						// ログから捨てる手札の番号を受け取る
						m_HandToDrop.m_SelectHandIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_HAND_INDEX];
						m_HandToDrop.StartFlow(false);
					}
					m_State = STATE.HAND_DROP;
				}
				break;

				/// 手札から捨てるカードを選択
			case STATE.HAND_DROP:
				if ( m_HandToDrop.UpdateFlow(Info, current_player) ) {
					Field.Instance.m_FieldUI.FadeOut();

					// The acting side records the picked hand index and goes on to deck selection;
					// the other side skips the UI and rebuilds the deck and drop choices from the
					// log in CONNECT_MOVE.
					if ( StateInfo.IsPlayPlayer() ) {
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_HAND_INDEX] = m_HandToDrop.m_SelectHandIndex;
						m_State = STATE.DECK_SELECT_IN;
					}
					else {
						m_State = STATE.CONNECT_MOVE;
					}
				}
				break;


				/// 画面が暗転が上がったらデッキを見せる
			case STATE.DECK_SELECT_IN:
				// Waits for the fade-out started in HAND_DROP to finish before opening the deck
				// list.
				if ( Field.Instance.m_FieldUI.IsFadeActive() ) {
					break;
				}
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText("Battle_Confirm_Select_Target") );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );

				// 選択するカードを制限
				Field.Instance.m_SelectCardListFlow.TypeClear();
				// Selection is limited to deck cards matching TARGET_CARD_ID, from 0 up to
				// SELECT_NUM of them, so the player may confirm with nothing chosen.
				Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
				Field.Instance.m_SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
				Field.Instance.m_SelectCardListFlow.MaxNum = SELECT_NUM;
				Field.Instance.m_SelectCardListFlow.MinNum = 0;
				Field.Instance.m_SelectCardListFlow.AddTargetID( TARGET_CARD_ID );

				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE, false );
				Field.Instance.m_SelectCardListFlow.In(phase, current_player, Info.PlayerType, CardInfo.POSITION.DECK );
				m_State = STATE.DECK_SELECT;
				break;

				/// デッキを確認
			case STATE.DECK_SELECT:
				// 時間停止中だった場合
				if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				// 選択が終わったらチェック
				if ( Field.Instance.m_SelectCardListFlow.Update() ) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_SelectCardListFlow.Out( () =>
					{
						// Defaults are written first, so choosing nothing leaves count 0 and index
						// -1 in the log.
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DECK_NUM] = 0;
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DECK_INDEX]	= -1;
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_NUM]	= 0;
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_INDEX]	= -1;

						m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DECK_NUM] = m_SelectNum;
						for ( int i = 0; i < m_SelectNum; i++ ) {
							m_SelectCard[i]	= Field.Instance.m_SelectCardListFlow.GetSelectCard(i);
							PlayLogInfo.Param[(int)( SKILL_PARAM_0532.SELECT_DECK_INDEX ) + i] = m_SelectCard[i].Info.PosIndex;
						}
						// Overflow for the log: with one card chosen and the character area
						// already holding CHARA_PLACE_MAX cards, 1 + max - max gives 1 card to
						// drop.
						if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
						{
							PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_NUM] = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;
						}
						
						m_DropCnt = 0;
						m_State = STATE.BATTLE_DROP_CHECK;
					});
					m_State = STATE.DECK_SELECT_OUT;
				}
				break;

			// 戦闘へ置く
			case STATE.CONNECT_MOVE:
				// The logged count is clamped to 0..SELECT_NUM and any index outside the current
				// deck list is skipped, so m_SelectNum ends as the number of valid cards; a count
				// of 1 with index -1 gives 0 and nothing is placed.
				m_SelectNum = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DECK_NUM], 0, SELECT_NUM );
				List<CardInfo> cardInfos = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				int select_count = 0;
				for ( int i = 0; i < m_SelectNum; i++ ) {
					int select_index = PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DECK_INDEX + i ];
					if ( select_index < 0 || select_index >= cardInfos.Count ) {
						continue;
					}
					m_SelectCard[select_count] = cardInfos[select_index].Card;
					select_count++;
				}
				m_SelectNum = select_count;

				// The logged drop count is clamped to the capacity of m_DropIndex before positions
				// are copied.
				int drop_num = Mathf.Clamp( PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_NUM], 0, m_DropIndex.Length );
				for ( int i = 0; i < drop_num; i++ ) {
					m_DropIndex[i] = PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_INDEX + i];
				}

				m_DropCnt = 0;
				m_State = STATE.BATTLE_DROP_CHECK;
				break;

				/// 戦闘の数が4人を超えないかチェック
			case STATE.BATTLE_DROP_CHECK:
			    // Re-evaluated after every BATTLE_DROP, so drops repeat while the chosen cards
			    // still would not fit; with nothing chosen or enough space it goes straight to
			    // DECK_MOVE.
			    if (m_SelectNum + current_player.CharacterCard.Count > Defines.CHARA_PLACE_MAX)
			    {
			        m_DropNum = m_SelectNum + current_player.CharacterCard.Count - Defines.CHARA_PLACE_MAX;

			        // The acting side picks interactively; a replay removes the next logged
			        // position, m_DropIndex[m_DropCnt].
			        if (PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo))
			        {
			            m_BattleToDrop.StartFlow(true, 0, StateInfo.IsBattleChange, false, false);
			        }
			        else
			        {
			            m_BattleToDrop.StartFlow(false, m_DropIndex[m_DropCnt], StateInfo.IsBattleChange, false,
			                false);
			        }

			        m_State = STATE.BATTLE_DROP;
			    }
			    else
			    {
			        m_State = STATE.DECK_MOVE;
			    }
			    break;

				/// 戦闘から捨てる
			case STATE.BATTLE_DROP:
				if ( m_BattleToDrop.UpdateFlow(Info, current_player) ) {
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) ) {
						// The acting side stores each pick in the next drop slot so the sent log
						// can replay it.
						PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_DROP_INDEX + m_DropCnt] = m_BattleToDrop.m_DropIndex;
					}
					m_DropCnt++;
					m_State = STATE.BATTLE_DROP_CHECK;
				}
				break;

				/// 戦闘へ置く
			case STATE.DECK_MOVE:
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				// 通信用ログに
				if ( PlayLog.Instance.IsPlayPlayerLog(PlayLogInfo) ) {
					PlayLog.Instance.AddLog( PlayLogInfo );
				}
				
				// Each chosen card is appended after the current character cards: with n already
				// in place, the single card gets PosIndex n, PosNum n + 1 and delay 0; further
				// cards would be staggered by 0.5 each.
				for ( int i = 0; i < m_SelectNum; i++ ) {
					m_SelectCard[i].Info.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.CONTROL, false );
					m_SelectCard[i].Info.SetState( CardInfo.STATE.MOVE, true );
					m_SelectCard[i].Info.Position = CardInfo.POSITION.CHARACTER;
					m_SelectCard[i].Info.PosIndex = current_player.CharacterCard.Count + i;
					m_SelectCard[i].Info.PosNum	= current_player.CharacterCard.Count + m_SelectNum;
					float delay = i * 0.5f;
					m_SelectCard[i].SetDelay( delay );
					
					current_player.AppendList( current_player.CharacterCard, m_SelectCard[i].Info );
				}
				// The deck-out check runs only when a card actually left the deck.
				if ( m_SelectNum > 0 ) {
					phase.CheckDeckOut(current_player, target_player);
				}


				// シャッフルして正規化
				current_player.Deck.Shuffle();

				// After the shuffle every remaining deck card is renumbered 0 to Count - 1 with
				// PosNum equal to Count and flagged as moving, and the deck counter display is
				// refreshed.
				List<CardInfo> deckList = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
				int index = 0;
				foreach( CardInfo info in deckList )
				{
					info.PosIndex = index;
					info.PosNum = deckList.Count;
					info.SetState(CardInfo.STATE.MOVE, true);
					info.SetState(CardInfo.STATE.CONTROL, false);
					index++;
				}
				Field.Instance.DeckParamUpdate( current_player.Deck.GetRestNum(), Info.PlayerType );

				m_State = STATE.END;
				break;

				/// 通信待ち
			case STATE.CONNECT_WAITING:
				// 通信用のログ設定
				if ( !Setting.Instance.m_IsPvp ) {
					PlayLogInfo log = new PlayLogInfo(StateInfo.Clone());
					log.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					log.LogType = PlayLogInfo.TYPE.SKILL;
					SetAILog( current_player, target_player, log );
					PlayLog.Instance.AddLog( log );
				}

				// 時間停止中だった場合
				if ( SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
				{
					SingletonMonoBehaviour<ChessClock>.Instance.CountStart(Info.PlayerType);
				}

				// キューが来た
				PlayLogInfo queue = PlayLog.Instance.GetLog();
				if ( queue != null ) {
					SingletonMonoBehaviour<ChessClock>.Instance.StopTime();
					if ( queue.LogType == PlayLogInfo.TYPE.SKILL ) {
						PlayLogInfo = queue;

						if ( PlayLogInfo.Param[(int)SKILL_PARAM_0532.SELECT_CONFIRM] == (int)SELECT_TYPE.YES ) {
							m_ThisToDrop.StartFlow(false, current_player.CharacterCard.IndexOf(Info), StateInfo.IsBattleChange, false, false);

							m_State = STATE.IN;
						}
						else {
							m_State = STATE.END;
						}
					}
					else {
						phase.CommonPlayLogSetting( queue );
					}
				}
				break;
			case STATE.CLOSE:
				// Undoes the fade and confirm UI opened in FADE and CONFIRM.
				Field.Instance.m_FieldUI.FadeOut();
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				m_State = STATE.END;
				break;
			case STATE.END:
				bool move_end = false;
				// Finishes only when no placed card still has MOVE set; as each card stops, the
				// aura effect and card-set sound play once. With nothing placed it returns true at
				// once.
				for ( int i = 0; i < m_SelectNum; i++ ) {
					if ( m_SelectCard[i].Info.IsState( CardInfo.STATE.MOVE ) ) {
						move_end = true;
					}
					else {
						if ( !m_MoveEnd[i] ) {
							EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard[i].gameObject, m_SelectCard[i].GetCardEffectRot() );
							DSM.Play("SE", "18_cardset" );
							m_MoveEnd[i] = true;
						}
					}
				}

				if ( !move_end ) {
					m_State = STATE.NONE;
					ret = true;
				}
				break;
			}

			return ret;
		}

		public override void Stop()
		{
			// Returns to idle so IsExecute and Start can accept a new activation.
			m_State = STATE.NONE;
		}

		public override void Reset()
		{
			Stop();
		}

		/// <summary>
		/// AIの場合、通信ログ登録時にそれぞれの値を入れておく
		/// パラメータ
		/// 通信ログ用なので、歯抜けになっているとこに分岐で値を入れている
		/// </summary>
		/// <param name="log">登録する通信ログ</param>
		void SetAILog( Player current_player, Player target_player, PlayLogInfo log )
		{
			// Fills the log only when it belongs to the current player and that player is AI. It
			// takes the first deck card with SysID TARGET_CARD_ID and the first hand card whose
			// IsUse is false; if either is missing it logs NO, otherwise YES with one deck card
			// and one drop position equal to this card's PosIndex, which BATTLE_DROP_CHECK uses
			// only when the character area overflows.
			if ( log.LogStateInfo.PlayPlayerID == current_player.Info.ID ) {
				if ( current_player.IsAI() ) {
					// デッキから選択した戦闘入りカード
					int select_deck = -1;
					List<CardInfo> card_list = current_player.Deck.GetCard( CardInfo.POSITION.DECK );
					foreach( CardInfo info in card_list ){
						if ( info.SysID == TARGET_CARD_ID ) {
							select_deck = info.PosIndex;
							break;
						}
					}

					// 手札から捨てるカード
					int select_hand = -1;
					for ( int i = 0; i < current_player.HandCard.Count; i ++ ) {
						if ( !current_player.HandCard[i].IsUse() ) {
							select_hand = current_player.HandCard[i].PosIndex;
							break;
						}
					}

					// 戦闘から捨てるカード
					if (select_hand == -1 || select_deck == -1)
					{
					    log.Param[(int) SKILL_PARAM_0532.SELECT_CONFIRM] = (int) SELECT_TYPE.NO;
					}
					else
					{
					    log.Param[(int) SKILL_PARAM_0532.SELECT_CONFIRM] = (int) SELECT_TYPE.YES;
					    log.Param[(int) SKILL_PARAM_0532.SELECT_HAND_INDEX] = select_hand;
					    log.Param[(int) SKILL_PARAM_0532.SELECT_DECK_NUM] = 1;
					    log.Param[(int) SKILL_PARAM_0532.SELECT_DECK_INDEX] = select_deck;
					    log.Param[(int) SKILL_PARAM_0532.SELECT_DROP_NUM] = 1;
					    log.Param[(int) SKILL_PARAM_0532.SELECT_DROP_INDEX] = Info.PosIndex;
					}
				}
			}
		}
	}
}
