/*
 * Runs a break skill that triggers when the break condition holds, the owner has at least one hand
 * card and the leader is red. The acting side confirms, then drops this card, discards one hand
 * card and runs a deck-to-field pick limited to one target ID. The active turn player gets a
 * confirm window whose button callbacks change m_State. The other side waits in CONNECT_WAITING
 * for a SKILL play log and follows its yes/no answer. Both paths meet at IN, and the later steps
 * either read PlayLogInfo.Param (replay) or fill it (live). EXEC returns the state to NONE so the
 * skill can trigger again.
 */
using UnityEngine;

namespace Battle.Skill_0603
{
	public class Break : SkillBase
	{
		//----------------------------------
		// プロトタイプ形式
		//----------------------------------
		//\Prototype\決定（ブレイク）を押して実行しますか？
		//【決定(ブレイク)】：相手のリーダーがブレイで、コストが２以下の
		//　　　　　　　　　　赤の別のキャラが場にいる場合、
		//　　　　　　　　　　手札を１枚捨て札に置いて、
		//　　　　　　　　　　コストが３の赤のキャラを自分のターン開始時まで
		//　　　　　　　　　　コントロールを取らずに場に出せます。
		//
		//【タイムラグ】:場に出したキャラが、１ターンに１度のみ攻撃できる
		//
		//[条件].....対戦相手のリーダーのColorがデッキとは違う色の時に発動する
		//
		//----------------------------------
		// [0]INFO_INDEX
		public enum SKILL_PARAM_0603
		{
			/// <summary>
			/// Slot 3 holds the answer as a SELECT_TYPE value. The deck and drop lists each store a
			/// count followed by their indices, so one deck index fits at slot 6 before the drop
			/// count at slot 7.
			/// </summary>
			SELECT_CONFIRM	= 3,
			SELECT_HAND_INDEX	= 4,
			SELECT_DECK_NUM		= 5,
			SELECT_DECK_INDEX	= 6,
			SELECT_DROP_NUM		= 7,
			SELECT_DROP_INDEX	= 8,
		}

		/// <summary>
		/// Logged as int values: NO is 0, YES is 1.
		/// </summary>
		enum SELECT_TYPE
		{
			NO,
			YES,
		}


		
		enum STATE
		{
			NONE,
			FADE,			//フェード待機
			CONFIRM,		//選んでいい？
			CONFIRM_WAIT,	//選んでいい？
			IN,				//表示状態にする
			THIS_DROP,		//効果対象を捨てる
			HAND_DROP,		//捨て札選択
			FADE_WAIT,		//カード選択(フェード待機)
			DECK_TO_BATTLE,	//カード選択
			CONNECT_WAITING,//通信待ち
			CLOSE,			//閉じる
			EXEC,			//効果使用
		}
		private STATE m_State = STATE.NONE;

		private const int SELECT_NUM = 1;
		private const string TARGET_SYS_ID = "604";
		int m_ExecTurn;
		private BattleToDrop m_ThisToDrop = new BattleToDrop();
		HandToDrop m_HandToDrop = new HandToDrop();
		DeckToBattle m_DeckToBattle = new DeckToBattle();


		public Break()
		{
		}
		
		public static SkillBase Create()
		{
			return new Skill_0603.Break();
		}
		
		public override SKILL_TYPE GetSkillType()	{	return SKILL_TYPE.BREAK;	}
		
		
		/// <summary>
		/// Checks start conditions only in NONE; during a run it returns false, so the skill is not
		/// offered again before EXEC resets the state.
		/// </summary>
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			if ( m_State == STATE.NONE )
			{
				//ブレイクスキルか
				if ( !IsAttackBreakSkill( state_info, current_player, target_player, null ) )
				{
					return false;
				}

				//捨て札があるか
				if ( current_player.HandCard.Count <= 0 )
				{
					return false;
				}

				//赤単色か
				if ( current_player.HeroCard.Color != GameDefine.CARD_COLOR_RED )
				{
					return false;
				}
				
				m_ExecTurn = state_info.Turn;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Reports the effect state only right after Start: FADE on the acting side,
		/// CONNECT_WAITING on the waiting side.
		/// </summary>
		public override bool IsPlayEffect()
		{
			return (m_State == STATE.FADE || m_State == STATE.CONNECT_WAITING);
		}

		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, new Vector3( 0.0f, 0.0f, 0.0f ), 0.0f );
		}
		
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			// The active turn player is asked to confirm; the other side waits for the resulting
			// log instead.
			if ( m_State == STATE.NONE )
			{
				//操作者によってステートを分ける
				m_State = IsActiveTurnPlayer( StateInfo, current_player ) ? STATE.FADE : STATE.CONNECT_WAITING; 
				return true;
			}
			return false;
		}
		
		
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			bool is_end = false;
			
			switch( m_State )
			{
			case STATE.FADE:
				//誤動作防止でカード選択不可にしておく
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID, false );

				Field.Instance.m_FieldUI.FadeIn( 0.4f );
				
				// A new SKILL log for the live path; on the waiting side PlayLogInfo is replaced
				// by the received log.
				this.PlayLogInfo = new PlayLogInfo( this.StateInfo );
				this.PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				
				//キーパラメータ
				//[1]	コントロールをとってる側
				//[2]	カード使ったほう
				//[3]	実行するか
				
				m_State = STATE.CONFIRM;
				break;

			case STATE.CONFIRM:
				// The window is shown and both callbacks are registered once; CONFIRM_WAIT has no
				// case, so Update idles until a button callback changes m_State.
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Skill_Confirm" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

				//時間カウンタ開始
				if ( ChessClock.Instance.IsStop() )		ChessClock.Instance.CountStart( Info.PlayerType );

				//ボタンコールバック
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( delegate() {
					
					//時間カウンタ終了
					ChessClock.Instance.StopTime();

					//入出力フラグ
					PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
					
					//ログ
					PlayLog.Instance.AddLog( PlayLogInfo );
					// NO is logged right away because the CLOSE path never reaches a later AddLog.
					m_State = STATE.CLOSE;
				} );

				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( delegate() {
					
					//時間カウンタ終了
					ChessClock.Instance.StopTime();

					//入出力フラグ
					PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_CONFIRM ] = (int)SELECT_TYPE.YES;
					
					// YES is not logged yet; it goes out together with the hand and deck choices
					// after DECK_TO_BATTLE.
					m_State = STATE.IN;
				} );

				m_State = STATE.CONFIRM_WAIT;
				break;
			
			//ウィンドウ表示待機
			case STATE.IN:
				//ボタンが動いた時に不正入力になるので、タッチを少し後に設定
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

				//効果対象を捨て札に置く
				m_ThisToDrop.StartFlow( false, current_player.CharacterCard.IndexOf( Info ), StateInfo.IsBattleChange, true, false );
				m_State = STATE.THIS_DROP;
				break;

			case STATE.THIS_DROP:
				if ( m_ThisToDrop.UpdateFlow( Info, current_player ) )
				{
					//プレイヤー入力分か
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow( true );
					}
					else
					{
						//プレイログ
						m_HandToDrop.m_SelectHandIndex	= PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_HAND_INDEX ];

						// On replay the logged hand index is preset and the flow starts without
						// input.
						m_HandToDrop.TargetType = HandToDrop.TARGET.NONE;
						m_HandToDrop.StartFlow( false );
					}

					m_State = STATE.HAND_DROP;
				}
				break;

			case STATE.HAND_DROP:
				if ( m_HandToDrop.UpdateFlow( this.Info, current_player ) )
				{
					//フェードアウト
					Field.Instance.m_FieldUI.FadeOut( null, 0.2f );

					bool	isPlayerLog	= PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo );

					// The hand index is stored now but logged only after the deck step.
					if ( isPlayerLog )
					{
						//プレイログ
						PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_HAND_INDEX ]    = m_HandToDrop.m_SelectHandIndex;
					}

					//色が赤の時に効果を使用
					//手札を使うのは赤の為
					//カードを指定する
					m_DeckToBattle.TypeClear();

					// Live input may choose 0 to SELECT_NUM cards matching TARGET_SYS_ID.
					if ( isPlayerLog )
					{
						//プレイヤー動作
						m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.NUM_MIN_MAX );
						m_DeckToBattle.SelectCardListFlow.SetSelectType( SelectCardList.TYPE.TARGET_ID );
						m_DeckToBattle.SelectCardListFlow.MinNum	= 0;
						m_DeckToBattle.SelectCardListFlow.MaxNum	= SELECT_NUM;
						m_DeckToBattle.SelectCardListFlow.AddTargetID( TARGET_SYS_ID );
					}
					else
					{
						//ログ
						int	aSelectNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DECK_NUM ];
						m_DeckToBattle.m_SelectNum	= aSelectNum;
						for ( int i = 0; i < aSelectNum; ++i )
						{
							m_DeckToBattle.AddSelectIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DECK_INDEX + i ] );
						}
						int	aDropNum	= PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DROP_NUM ];
						for ( int i = 0; i < aDropNum; ++i )
						{
							m_DeckToBattle.AddDropIndex( PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DROP_INDEX + i ] );
						}
					}

					m_DeckToBattle.StartFlow( isPlayerLog, current_player, target_player );
					// The deck flow is already started, but FADE_WAIT holds off its updates until
					// the 0.2 s fade-out ends.
					m_State = STATE.FADE_WAIT;
				}
				break;

			case STATE.FADE_WAIT:
				if ( !Field.Instance.m_FieldUI.IsFadeActive() )
				{
					m_State = STATE.DECK_TO_BATTLE;
				}
				break;

			case STATE.DECK_TO_BATTLE:
				if ( m_DeckToBattle.UpdateFlow( phase, StateInfo, Info ) )
				{
					//プレイログ
					if ( PlayLog.Instance.IsPlayPlayerLog( PlayLogInfo ) )
					{
						// A single AddLog writes the YES answer together with the hand, deck and
						// drop selections.
						int	aSelectNum	= m_DeckToBattle.m_SelectNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DECK_NUM ] = aSelectNum;
						for ( int i = 0; i < aSelectNum; ++i )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DECK_INDEX + i ] = m_DeckToBattle.m_SelectIndex[i];
						}
						int	aDropNum	= m_DeckToBattle.m_DropNum;
						PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DROP_NUM ] = aDropNum;
						for ( int i = 0; i < aDropNum; ++i )
						{
							PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_DROP_INDEX + i ] = m_DeckToBattle.m_DropIndex[i];
						}
						PlayLog.Instance.AddLog( PlayLogInfo );
					}
					
					m_State = STATE.EXEC;
				}
				break;


			case STATE.CONNECT_WAITING:
				//追加入力待ち
				if ( !Setting.Instance.m_IsPvp )
				{
					// Outside PvP, this side adds a SKILL log answering NO under current_player's
					// ID.
					PlayLogInfo aCPU = new PlayLogInfo( StateInfo.Clone() );
					aCPU.LogStateInfo.PlayPlayerID = current_player.Info.ID;
					aCPU.LogType = PlayLogInfo.TYPE.SKILL;

					aCPU.Param[ (int)SKILL_PARAM_0603.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( aCPU );
				}

				//時間カウンタ開始
				if ( ChessClock.Instance.IsStop() )		ChessClock.Instance.CountStart( Info.PlayerType );

				// Polled every frame. A SKILL log leads to IN on YES and to EXEC on any other
				// value; a log of another type is handed to the phase, and waiting continues.
				PlayLogInfo skillLog = PlayLog.Instance.GetLog();
				if ( skillLog != null )
				{
					ChessClock.Instance.StopTime();
					if ( skillLog.LogType == PlayLogInfo.TYPE.SKILL )
					{
						PlayLogInfo = skillLog;

						//プレイログよりスキルの結果を受け取る
						if ( PlayLogInfo.Param[ (int)SKILL_PARAM_0603.SELECT_CONFIRM ] == (int)SELECT_TYPE.YES )
						{
							m_State = STATE.IN;
						}
						else
						{
							m_State = STATE.EXEC;
						}
					}
					else
					{
						//強制で次の入力へ送る
						phase.CommonPlayLogSetting( skillLog );
					}
				}
				break;


			//ウィンドウクローズ
			case STATE.CLOSE:
				// After a NO this fades out and hides the confirm window before finishing.
				Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				m_State = STATE.EXEC;
				break;

			case STATE.EXEC:
				// Resetting to NONE lets IsExecute consider the skill again.
				m_State = STATE.NONE;
				is_end = true;
				break;
			}
			
			return is_end;
		}
		
		/// <summary>
		/// Only m_State is cleared; an open confirm window, fade or clock is not touched here.
		/// </summary>
		public override void Reset()
		{
			m_State = STATE.NONE;
		}
	}
}
