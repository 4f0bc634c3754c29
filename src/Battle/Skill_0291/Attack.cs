/*
 * Runs an attack-triggered skill in which the playing player picks one qualifying card from their
 * drop pile, confirms, pays energy, and places that card in the character area. IsExecute checks
 * whether the skill may fire, moves m_State to ATTACK_EXEC and stores the StateInfo. Start then
 * sends the local playing side to FADE and the other side to CONNECT_WAITING, where it rebuilds
 * the same choices from a received PlayLogInfo. Update runs as a per-frame state machine: target
 * list, confirm window, energy payment, an optional character drop when the area is full,
 * placement, and then moving the paid energy to the drop pile. Every choice is written into
 * PlayLogInfo.Param so the remote side can repeat it. Update returns true only in END, and Stop
 * puts the machine back to NONE.
 */
using UnityEngine;

namespace Battle.Skill_0291
{
	public class Attack : SkillBase
	{
		/// <summary>
		/// IsExecute refuses to fire when the player already holds more than 3 character cards. For
		/// example, 4 cards on the field makes it return false.
		/// </summary>
		private const int BATTLE_ARIA_BORDER = 3;
		/// <summary>
		/// Upper limit for NeedNum. With 3 eligible drop cards, Min(3, 1) gives 1.
		/// </summary>
		private const int SELECT_NUM = 1;
		/// <summary>
		/// Stored in Param[SELECT_CONFIRM]. On the replaying side, only YES leads on to the energy
		/// payment.
		/// </summary>
		private enum SELECT_TYPE : int
		{
			NO = 0,
			YES,
		};
		/// <summary>
		/// Indices into PlayLogInfo.Param. The sending side writes them and CONNECT_WAITING and
		/// ENERGY_SELECT read them, so both sides must use the same positions.
		/// </summary>
		public enum SKILL_PARAM_0291 : int
		{
			SELECT_CONFIRM = 0,		// 解決コンファームの選択結果
			SELECT_CHARACTER_NUM,	// 選ばれたキャラ数
			SELECT_CHARACTER_INDEX,	// 選ばれたキャラの場所
			SELECT_DROP_NUM,		// バトル場から落ちたキャラ数
			SELECT_DROP_INDEX,		// ドロップになって数
		};

		/// <summary>
		/// Progress of the Update state machine. NONE means idle, and IsRunning reports true for
		/// every other value.
		/// </summary>
		enum STATE
		{
			NONE = 0,		// なし

			ATTACK,			// アタック
			ATTACK_EXEC,	// アタック実行
			FADE,			// フェード
			
			CONFIRM_FADE,	//コンファームフェード
			CONFIRM,		//コンファーム
			CONFIRM_WAIT,	//コンファーム待ち
			
			TARGET_IN,		// ターゲットイン
			TARGET_SELECT,	// ターゲット選択
			TARGET_OUT,		// ターゲットアウト
			
			ENERGY_IN,			// エネルギー支払いイン
			ENERGY_SELECT,		// エネルギー支払い選択
			ENERGY_SELECT_OUT,	// エネルギー支払いアウト

			CHARA_SET,			// キャラセット

			CHARA_DROP_WINDOW,	// キャラドロップウィンドウ表示
			CHARA_DROP_SELECT,	// キャラドロップ選択
			CHARA_DROP,			// キャラドロップ
			CHARA_DROP_MOVE,	// キャラドロップ移動

			MOVE_WAIT,		// 移動待ち

			CONNECT_WAITING,	// 対戦待ち

			CLOSE,			// 解決コンファーム閉じる

			END,		// 終了
		}

		/*------------------------------------------------------------------------*/
		// メンバ変数
		/*------------------------------------------------------------------------*/
		STATE m_State;				// 状態
		/// <summary>
		/// Captured in IsExecute. Start, ENERGY_IN and later states call IsPlayPlayer on it to
		/// choose between driving the UI locally and replaying from the log.
		/// </summary>
		StateInfo m_StateInfo;		// ステート情報
		/// <summary>
		/// Number of cards chosen, taken either from the list flow or from the received log. A
		/// value of 0 ends the skill without placing anything.
		/// </summary>
		int m_SelectNum;			// 選択数
		/// <summary>
		/// The drop-pile card that will be placed. It is set in the TARGET_SELECT Out callback or
		/// from the logged drop-pile index.
		/// </summary>
		CardInfo m_SelectCard;		// 選択したカード
		/// <summary>
		/// The character card that will leave a full field. While in CHARA_DROP_SELECT, null means
		/// nothing has been picked yet.
		/// </summary>
		Card m_DropCard;			// ドロップカード
		/// <summary>
		/// Kept for the whole run. It is initialised in ENERGY_IN, updated each frame in
		/// ENERGY_SELECT until it reports COMPLETE, and updated once more with true in CHARA_SET.
		/// </summary>
		PhaseBase.EnergyPayFlow m_EnergyPayFlow = new PhaseBase.EnergyPayFlow();

		/*------------------------------------------------------------------------*/
		// メンバ関数
		/*------------------------------------------------------------------------*/
		public Attack()
		{
		}

		/*------------------------------------------------------------------------*/
		// 生成
		/*------------------------------------------------------------------------*/
		public static SkillBase Create()
		{
			Attack instance = new Attack();

			return instance;
		}

		/*------------------------------------------------------------------------*/
		// スキルタイプを取得
		/*------------------------------------------------------------------------*/
		public override SKILL_TYPE GetSkillType()
		{
			return SKILL_TYPE.ATTACK;
		}

		/*------------------------------------------------------------------------*/
		// エフェクト再生中か
		/*------------------------------------------------------------------------*/
		public override bool IsPlayEffect()
		{
			// Reports an effect as playing only while waiting in FADE or CONNECT_WAITING.
			if( m_State == STATE.FADE )
				return true;

			if( m_State == STATE.CONNECT_WAITING )
				return true;

			return false;
		}

		/*------------------------------------------------------------------------*/
		// エフェクト再生
		/*------------------------------------------------------------------------*/
		public override void PlaySkillEffect()
		{
			EffectManager.Instance.Play( EffectManager.EFFECT.SKILL_EXEC, Card.gameObject, Card.GetCardEffectRot() );
		}

		/*------------------------------------------------------------------------*/
		// 実行中か
		/*------------------------------------------------------------------------*/
		public override bool IsRunning( Player current_player, Player target_player )
		{
			if( m_State != STATE.NONE )
				return true;

			return false;
		}

		/*------------------------------------------------------------------------*/
		// 発動するか
		/*------------------------------------------------------------------------*/
		public override bool IsExecute( StateInfo state_info, Player current_player, Player target_player )
		{
			// When idle, the skill fires only if every check passes: attack-skill conditions, the
			// skill being enabled, at most 3 characters, and at least one eligible drop card.
			if( m_State == STATE.NONE ) {
				// アタックスキル発動可能か
				if( !IsExecuteAttackSkill( state_info, current_player ) )
					return false;
				m_State = STATE.ATTACK;

				// 自分自身のスキル発動可能か
				if( !IsEnableSkill( current_player, target_player ) )
					return false;

				// アリアのチェック
				if( current_player.CharacterCard.Count > BATTLE_ARIA_BORDER )
					return false;

				// 選択可能数
				if( GetSelectAbleNum( current_player ) <= 0 )
					return false;

				// Kept for Start and Update, which use it to decide whether this side is the
				// playing player.
				m_State = STATE.ATTACK_EXEC;
				m_StateInfo = state_info;

				return true;
			}
			else if( m_State == STATE.ATTACK_EXEC ) {
				// Already armed and waiting for Start to consume the ATTACK_EXEC state.
				return true;
			}
			else {
				// 現在アタックフェイズか
				if( !IsCurrentBattlePhase( state_info, current_player, null ) )
					return false;
			}

			// In any later state the skill stays valid only while IsCurrentBattlePhase holds.
			return true;
		}

		/*------------------------------------------------------------------------*/
		// スタート
		/*------------------------------------------------------------------------*/
		public override bool Start( Player current_player, Player target_player, PlayLogInfo log )
		{
			if( m_State == STATE.ATTACK_EXEC ) {
				// The playing player drives the UI starting from FADE. The other side waits for
				// that player's log.
				m_State = ( m_StateInfo.IsPlayPlayer() ) ? STATE.FADE : STATE.CONNECT_WAITING;
				return true;
			}

			// 強制的にストップ
			Stop();

			// Any other state is forced back to NONE, and the skill declines to start.
			return false;
		}

		/*------------------------------------------------------------------------*/
		// 更新
		/*------------------------------------------------------------------------*/
		public override bool Update( PhaseBase phase, Player current_player, Player target_player )
		{
			// Stays false until the machine reaches END.
			bool is_ret = false;

			switch( m_State ) {
			// バトルフェード
			case STATE.FADE:
				// Creates a new log whose SELECT_CONFIRM starts as NO, so any path that adds the
				// log before confirmation records a refusal.
				PlayLogInfo = new PlayLogInfo( m_StateInfo );
				PlayLogInfo.LogType = PlayLogInfo.TYPE.SKILL;
				PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;

				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Select_Target" ) );
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

				// リストタイプ
				Field.Instance.m_SelectCardListFlow.TypeClear();
				// Sets the filters for the selection list. The values they use are set below: need
				// count, feature ID, and level border.
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.NUM_NEED );
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_FEATURE );
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_IS_NOSKILL );
				Field.Instance.m_SelectCardListFlow.SetSelectType( Battle.SelectCardList.TYPE.TARGET_LEVEL );

				// IsExecute required at least one eligible card, so NeedNum is normally 1.
				Field.Instance.m_SelectCardListFlow.NeedNum = System.Math.Min( GetSelectAbleNum( current_player ), SELECT_NUM );
				Field.Instance.m_SelectCardListFlow.AddTargetFeatureID( "ギニュー特戦隊" );
				// The level border is the current energy count, which is the same number
				// GetSelectAbleNum compares card cost against.
				Field.Instance.m_SelectCardListFlow.TargetLevelBorder = current_player.EnergyCard.Count;
				// Opens the list over the current player's cards in the DROP position.
				Field.Instance.m_SelectCardListFlow.In( phase, current_player, current_player.HeroCard.PlayerType, CardInfo.POSITION.DROP );

				m_State = STATE.TARGET_SELECT;
				break;
			// ターゲット選択
			case STATE.TARGET_SELECT:
				// 通信結果待ち
				if( ChessClock.Instance.IsStop() ) {
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				if( Field.Instance.m_SelectCardListFlow.Update() == true ) {
					ChessClock.Instance.StopTime();
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					// Out runs this callback after the list closes. Until then the state is
					// TARGET_OUT, which has no case here, so Update does nothing and returns
					// false.
					Field.Instance.m_SelectCardListFlow.Out( () => {
							m_SelectNum = Field.Instance.m_SelectCardListFlow.GetSelectNum();
							PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CHARACTER_NUM ] = m_SelectNum;
							if ( 0 < m_SelectNum )
							{
								m_SelectCard = Field.Instance.m_SelectCardListFlow.GetSelectCard(0).Info;
								// Records the card's PosIndex so the replaying side can look it up
								// in its own DropCard list.
								PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CHARACTER_INDEX ] = m_SelectCard.PosIndex;

								m_State = STATE.CONFIRM_FADE;
							}
							else
							{
								// With nothing chosen, the log is added only if PlayLog treats it
								// as the playing player's log, and the skill ends.
								if( PlayLog.Instance.IsPlayPlayerLog( this.PlayLogInfo ) ) {
									PlayLog.Instance.AddLog( this.PlayLogInfo );
								}

								m_State = STATE.END;
							}
						} );
					m_State = STATE.TARGET_OUT;
				}
				break;

			// コネクト待ち
			case STATE.CONNECT_WAITING:
				// テストプレイならログを追加
				if( !Setting.Instance.m_IsPvp ) {
					// Outside PvP, builds a log under the current player's ID that records a
					// declined confirm, and adds it to PlayLog.
					PlayLogInfo log = new PlayLogInfo( m_StateInfo.Clone() );
					log.LogStateInfo.PlayPlayerID 	= current_player.Info.ID;
					log.LogType 					= PlayLogInfo.TYPE.SKILL;
					log.Param[ (int)SKILL_PARAM_0291.SELECT_CONFIRM ] 		= (int)SELECT_TYPE.NO;
					PlayLog.Instance.AddLog( log );
				}
				
				// 通信結果待ち
				if( ChessClock.Instance.IsStop() ) {
					ChessClock.Instance.CountStart( Info.PlayerType );
				}
				
				// コネクト完了
				PlayLogInfo connectLog = PlayLog.Instance.GetLog();
				// A null result means nothing has arrived yet, so the state stays the same and
				// polls again next frame.
				if( connectLog != null ) {
					ChessClock.Instance.StopTime();
					
					// 自分があたっくスキル
					if( connectLog.LogType == PlayLogInfo.TYPE.SKILL ) {
						PlayLogInfo = connectLog;
						// Only a YES log with a positive count and an in-range index moves on to
						// ENERGY_IN. For example, index 2 with 2 drop cards goes to END.
						if( (int)SELECT_TYPE.YES == PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CONFIRM ] ) {
							m_SelectNum = PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CHARACTER_NUM ];
							if ( 0 < m_SelectNum )
							{
								int nSelectIndex = PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CHARACTER_INDEX ];
								if( nSelectIndex >= 0 && nSelectIndex < current_player.DropCard.Count ) {
									m_SelectCard = current_player.DropCard[nSelectIndex];
									m_State = STATE.ENERGY_IN;
								}
								else {
									m_State = STATE.END;
								}
							}
							else
							{
								m_State = STATE.END;
							}
						}
						else {
							m_State = STATE.END;
						}
					}
					// その他共通処理
					else {
						// A log that is not a SKILL log is handed to the phase's common handling,
						// and waiting continues.
						phase.CommonPlayLogSetting( connectLog );
					}
				}
				break;

			// 解決コンファームフェード
			case STATE.CONFIRM_FADE:
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.INVALID );
				// Fades the field in over 0.4 seconds behind the confirm window.
				Field.Instance.m_FieldUI.FadeIn( 0.4f );

				m_State = STATE.CONFIRM;
				break;
			// 解決コンファーム
			case STATE.CONFIRM:
				// After registering both button callbacks, the state becomes CONFIRM_WAIT. That
				// state has no case, so Update idles until a callback sets CLOSE or ENERGY_IN.
				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Energy_Pay" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( true );

				// 通信結果待ち
				if( ChessClock.Instance.IsStop() ) {
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// YES
				Field.Instance.m_FieldUI.SetConfirmButtonRedCallBack( () => {
						ChessClock.Instance.StopTime();
						PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CONFIRM ] = (int)SELECT_TYPE.NO;
						PlayLog.Instance.AddLog( PlayLogInfo );
						m_State = STATE.CLOSE;
					} );
				// NO
				Field.Instance.m_FieldUI.SetConfirmButtonBlueCallBack( () => {
						ChessClock.Instance.StopTime();

						Field.Instance.m_FieldUI.FadeOut( null );
						PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_CONFIRM ] = (int)SELECT_TYPE.YES;
						
						m_State = STATE.ENERGY_IN;
					} );
				m_State = STATE.CONFIRM_WAIT;
				break;

			// エネルギー支払いイン
			case STATE.ENERGY_IN:
				// The local side hides the confirm UI. The replaying side passes the received log
				// to Init instead.
				if( m_StateInfo.IsPlayPlayer() ) {
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					Field.Instance.m_FieldUI.SetConfirmButtonActive( false );

					m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true );
				} else {
					m_EnergyPayFlow.Init( phase, current_player, current_player.HeroCard.PlayerType, m_SelectCard, m_SelectCard.Card, true, PlayLogInfo );
				}
				m_State = STATE.ENERGY_SELECT;
				break;

			// エネルギー支払い
			case STATE.ENERGY_SELECT:
				// 通信結果待ち
				if( ChessClock.Instance.IsStop() ) {
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Forwards this frame's next-button click to the payment flow.
				bool is_next = Field.Instance.m_IsNextClick;
				PhaseBase.EnergyPayFlow.ENERGY_PAY energy = m_EnergyPayFlow.Update( is_next );
				if( energy == PhaseBase.EnergyPayFlow.ENERGY_PAY.COMPLETE ) {
					ChessClock.Instance.StopTime();

					if( m_StateInfo.IsPlayPlayer() ) {
						// 使ったカードの位置をログに保存
						for( int i = 0; i < current_player.EnergyCard.Count; i++ ) {
							if( current_player.EnergyCard[i].Position == CardInfo.POSITION.DROP ) {
								PlayLogInfo.SetFlag( i, true );
							}
						}
					}

					// When the character area is already at CHARA_PLACE_MAX, a card must leave
					// first. The local side chooses one through a window. The replaying side reads
					// SELECT_DROP_INDEX, and an out-of-range index ends the skill.
					if( current_player.CharacterCard.Count >= Defines.CHARA_PLACE_MAX ) {
						if( m_StateInfo.IsPlayPlayer() ) {
							m_State = STATE.CHARA_DROP_WINDOW;
						}
						else {
							int nSelectIndex = PlayLogInfo.Param[(int)SKILL_PARAM_0291.SELECT_DROP_INDEX];
							if( nSelectIndex >= 0 && nSelectIndex < current_player.CharacterCard.Count ) {
								m_DropCard = current_player.CharacterCard[nSelectIndex].Card;
								m_State = STATE.CHARA_DROP;
							}
							else {
								m_State = STATE.END;
							}
						}
					}
					else {
						m_State = STATE.CHARA_SET;
					}
				}
				break;
				
			// キャラドロップウィンドウ表示
			case STATE.CHARA_DROP_WINDOW:
				// Lifts and shrinks the chosen card so it stays in view while the player picks a
				// card to drop.
				m_SelectCard.SetState( CardInfo.STATE.SELECT, false );
				m_SelectCard.Card.SetMoveTween( new Vector3( 0f, 75f, -250f ), 0.3f );
				m_SelectCard.Card.SetScaleTween( new Vector3( 0.7f, 0.7f, 0.7f ), 0.3f );

				Field.Instance.m_FieldUI.FadeIn( 0.4f );

				Field.Instance.m_FieldUI.SetConfirmText( StringTable.Instance.GetText( "Battle_Confirm_Drop_Battle" ) );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( true );
				Field.Instance.m_FieldUI.SetNextButtonType( FieldUI.NEXT_TYPE.DECIDE );

				for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
					// Moves the character cards onto the "BattleTop" layer. CHARA_DROP_MOVE puts
					// them back on "Default".
					current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "BattleTop" ) );
				}

				// Cleared so the decide step below cannot proceed until a card has been touched.
				m_DropCard = null;
				
				m_State = STATE.CHARA_DROP_SELECT;
				break;
				
			// キャラドロップ選択
			case STATE.CHARA_DROP_SELECT:
				// 通信結果待ち
				if( ChessClock.Instance.IsStop() ) {
					ChessClock.Instance.CountStart( Info.PlayerType );
				}

				// Only an Ended state on touch 0 changes the selection.
				TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo( 0 );
				TouchScreen.TouchState state = touch.state;
				switch( state ) {
				case TouchScreen.TouchState.Ended:
					Card touchCard = GetTouchCard( touch.pos );
					if( touchCard != null ) {
						for( int cardIndex = 0; cardIndex < current_player.CharacterCard.Count; cardIndex++ ){
							if( touchCard.Info.UID == current_player.CharacterCard[cardIndex].UID ) {

								// Touching a different character card selects it. Touching the
								// card that is already selected clears the selection.
								Card selectCard = ( m_DropCard == null || m_DropCard.Info.UID != touchCard.Info.UID ) ? touchCard : null;

								if( selectCard != null ) {
									// 前のカード
									if( m_DropCard != null ) {
										SetSelectFrame( false, m_DropCard );
									}

									SetSelectFrame( true, selectCard );
									m_DropCard = selectCard;
								}
								else {
									SetSelectFrame( false, m_DropCard );
									m_DropCard = selectCard;
								}
								break;
							}
						}

						// The next button offers DECIDE only while a drop card is selected.
						Field.Instance.m_FieldUI.SetNextButtonType( ( m_DropCard != null ) ? FieldUI.NEXT_TYPE.DECIDE : FieldUI.NEXT_TYPE.INVALID );
					}
					break;
				}
				
				// 次へ
				if( Field.Instance.m_IsNextClick && m_DropCard != null ) {
					Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
					SetSelectFrame( false, m_DropCard );

					Field.Instance.m_FieldUI.FadeOut( null );
					ChessClock.Instance.StopTime();
					m_State = STATE.CHARA_DROP;
				}
				break;
			// キャラドロップ
			case STATE.CHARA_DROP:
				// Sends the card to the end of the drop pile. For example, with 5 drop cards it
				// gets PosIndex 5 and PosNum 6.
				m_DropCard.Info.SetState( CardInfo.STATE.CONTROL, false );
				m_DropCard.Info.Position = CardInfo.POSITION.DROP;
				m_DropCard.Info.PosIndex = current_player.DropCard.Count;
				m_DropCard.Info.PosNum = current_player.DropCard.Count + 1;
				m_DropCard.Info.SetState( CardInfo.STATE.SELECT, false );
				m_DropCard.Info.SetState( CardInfo.STATE.REST, false );
				m_DropCard.Info.SetState( CardInfo.STATE.MOVE, true );
				{
					// Renumbers the cards still in CHARACTER from 0, using Count - 1 because one
					// card is leaving. For example, 4 cards with one dropped get indices 0 to 2
					// and PosNum 3.
					int attackIndex = 0;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
						if( current_player.CharacterCard[i].Position == CardInfo.POSITION.CHARACTER ) {
							current_player.CharacterCard[i].PosIndex = attackIndex++;
							current_player.CharacterCard[i].PosNum = current_player.CharacterCard.Count - 1;
							current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
						}
					}
				}
				m_State = STATE.CHARA_DROP_MOVE;
				break;
			// キャラドロップ移動
			case STATE.CHARA_DROP_MOVE:
				{
					// Waits until no character card is still moving.
					bool isMove = false;
					for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
						if( current_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) ) {
							isMove = true;
							break;
						}
					}

					if( !isMove ) {
						for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
							current_player.CharacterCard[i].Card.SetLayer( LayerMask.NameToLayer( "Default" ) );
						}
						PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_DROP_NUM ] = current_player.CharacterCard.Count + m_SelectNum - 4;

						// Logs the dropped card's index before TrimList removes it. This matches
						// the index the replaying side looks up in ENERGY_SELECT.
						for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
							if( current_player.CharacterCard[i].Position == CardInfo.POSITION.DROP ) {
								PlayLogInfo.Param[ (int)SKILL_PARAM_0291.SELECT_DROP_INDEX ] = i;
								break;
							}
						}

						// The dropped card is appended to DropCard before CharacterCard is
						// trimmed, so it is never missing from both lists.
						current_player.AppendList( current_player.DropCard, current_player.CharacterCard, CardInfo.POSITION.DROP );
						Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
						
						current_player.TrimList( current_player.CharacterCard, CardInfo.POSITION.CHARACTER );
						m_DropCard = null;
						m_State = STATE.CHARA_SET;
					}
				}
				break;

			// キャラセット
			case STATE.CHARA_SET:
				// カードの状態を制御に戻して状態を変更
				PhaseBase.EnergyPayFlow.ENERGY_PAY energyState = m_EnergyPayFlow.Update( true );
				// Gives the payment flow a final update, then records the placement action and
				// releases control. The card is then set to the CHARACTER position with its skills
				// reset.
				m_SelectCard.AddActionLog( Info, CardInfo.ACT_TYPE.PLACE_BATTLE );
				m_SelectCard.SetState( CardInfo.STATE.CONTROL, false );
				m_SelectCard.Position = CardInfo.POSITION.CHARACTER;
				m_SelectCard.SkillReset();
				// The new card is appended and every character is set to MOVE. DropCard is then
				// trimmed so the placed card no longer remains there.
				current_player.AppendList( current_player.CharacterCard, m_SelectCard );
				for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
					current_player.CharacterCard[i].SetState( CardInfo.STATE.MOVE, true );
				}
				current_player.TrimList( current_player.DropCard, CardInfo.POSITION.DROP );
				Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );

				// The local side sends the finished log here. It carries YES, the selection, the
				// energy flags, and any drop index.
				if( m_StateInfo.IsPlayPlayer() ) {
					PlayLog.Instance.AddLog( PlayLogInfo );
				}
				
				m_State = STATE.MOVE_WAIT;
				break;
				
			// 移動待ち
			case STATE.MOVE_WAIT:
			{
				// Waits for the placement animation to finish before touching the energy cards.
				bool isMove = false;
				for( int i = 0; i < current_player.CharacterCard.Count; i++ ){
					if( current_player.CharacterCard[i].IsState( CardInfo.STATE.MOVE ) ) {
						isMove = true;
						break;
					}
				}
					
				if( !isMove ) {
					// エナジーをドロップに移動
					current_player.AppendList( current_player.DropCard, current_player.EnergyCard, CardInfo.POSITION.DROP );
					Field.Instance.DropParamUpdate( current_player.DropCard.Count, Info.PlayerType );
					current_player.TrimList( current_player.EnergyCard, CardInfo.POSITION.ENERGY );
					Field.Instance.m_FieldUI.SetEnergyNumber( current_player.EnergyCard.Count, Info.PlayerType );
					for( int i = 0; i < current_player.DropCard.Count; i++ ){
						current_player.DropCard[i].SetState( CardInfo.STATE.MOVE, true );
					}

					// Plays the aura effect and set sound on the placed card, then finishes.
					EffectManager.Instance.Play( EffectManager.EFFECT.AURA_BATTLE, m_SelectCard.Card.gameObject, m_SelectCard.Card.GetCardEffectRot() );
					DSM.Play( "SE", "18_cardset" );
					m_State = STATE.END;
				}
			}
			break;
					
			// 解決コンファームを閉じる
			case STATE.CLOSE:
				// Cleanup after a refusal: fades out over 0.2 seconds and hides the confirm UI.
				Field.Instance.m_FieldUI.FadeOut( null, 0.2f );
				Field.Instance.m_FieldUI.SetConfirmButtonActive( false );
				Field.Instance.m_FieldUI.SetConfirmWindowActive( false );
				m_State = STATE.END;
				break;
				
			// 終了
			case STATE.END:
				is_ret = true;
				break;
			}
			
			return is_ret;
		}

		/*------------------------------------------------------------------------*/
		// ストップ
		/*------------------------------------------------------------------------*/
		public override void Stop()
		{
			// Resets only m_State. The other fields keep their values until a later run overwrites
			// them.
			m_State = STATE.NONE;
		}

		/*------------------------------------------------------------------------*/
		// リセット
		/*------------------------------------------------------------------------*/
		public override void Reset()
		{
			// 実行中だったら
			Stop();
		}

		// 選択可能数を取得
		private int GetSelectAbleNum( Player current_player )
		{
			// Counts drop cards whose cost is at most the energy count, that pass IsNonSkill, and
			// that match the feature check. For example, with 3 energy a cost-4 card is not
			// counted.
			int nSelectAbleNum = 0;
			
			int nEnergyCost = current_player.EnergyCard.Count;
			for( int i = 0; i < current_player.DropCard.Count; i++ ){
				if( current_player.DropCard[i].Cost >  nEnergyCost)
				{
					continue;
				}
				if(!IsNonSkill( current_player.DropCard[i] ) )
				{
					continue;
				}
				if(!CardTable.IsFeatureGinyu( current_player.DropCard[i].FeatureID ))
				{
					continue;
				}
				
				nSelectAbleNum++;
			}
						
			return nSelectAbleNum;
		}
	}
}
