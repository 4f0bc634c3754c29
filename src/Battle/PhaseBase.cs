/*
 * Shared base for battle phases: it holds the players, field UI and state info a phase works on,
 * and runs a per-frame BaseUpdate that serves a common overlay state before the phase's own
 * Update. The overlay states cover the give-up confirm, card detail, card list, player info and
 * tutorial dialogs. Setting that state to DECKOUT, LIFELESS, GIVEUP or a tutorial end makes the
 * next BaseUpdate point m_NextPhase at JUDGE. Touch input is resolved by raycasts from the main
 * camera: a long press opens a card's detail, and a tap on your own deck opens the give-up
 * confirm. A caller is expected to call SetInfo and both player setters before BaseInit, because
 * Init reads both players. The static fields are shared by every phase instance, so a choice or
 * previous state set in one phase is still visible in the next.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace Battle
{
	//! フェイズ管理基底クラス
	public partial class PhaseBase
	{
		protected const float	AI_THINKING_TIME = 1.0f;

		/// <summary>
		/// Root object that LeanTween value tweens are attached to in the bullet move helpers.
		/// </summary>
		protected GameObject	m_Root;
		protected Camera		m_MainCamera;
		protected StateInfo		m_StateInfo;
		protected FieldUI		m_FieldUI;
		protected Player 		m_CurrentPlayer;
		protected Defines.PLAYER m_CurrentPlayerType;
		protected Player 		m_TargetPlayer;
		protected Defines.PLAYER m_TargetPlayerType;
		protected StateInfo.PHASE m_NextPhase;
		/// <summary>
		/// Screen position where the current long-press measurement started; CardDetailCheck resets
		/// it whenever the finger drifts too far.
		/// </summary>
		protected Vector2		m_TouchStart;
		/// <summary>
		/// Time.time at which the current long-press measurement started.
		/// </summary>
		protected float			m_TouchTime;
		/// <summary>
		/// Card under the finger when the touch began; a detail view opens only if the long press
		/// ends up on this same card.
		/// </summary>
		protected Card			m_DetailCard;
		/// <summary>
		/// SetInfo replaces this with the caller's list, so both sides share one list object.
		/// </summary>
		protected List<Card>	m_CardList = new List<Card>(); // カード情報
		protected float			m_AIWaitTime;
		protected bool			m_TelopText;
		protected string		m_NowTelopText;

		protected bool			m_IsTouch;
		protected Vector3		m_StartTouchPos;
		protected Vector3		m_DragStartPos;
		protected Card			m_DragCard;
		/// <summary>
		/// While true, CheckCardDetail does not start or track a long press.
		/// </summary>
		protected bool			m_IsDragCard;

		public	bool			IsUpdateTargetArraw;

		/// <summary>
		/// Static, so the state saved before opening a detail view survives across phase instances;
		/// the DETAIL_VIEW case restores it and then resets it to NONE.
		/// </summary>
		public static COMMON_STATE	m_PrevCommonState;
		/// <summary>
		/// Static: Clear and SetActiveChoice(false) reset it for every phase at once.
		/// </summary>
		public static Card	m_ChoiceCard;		//! ダブルクリック対策にビュー表示には使用しない
		public static bool m_IsEvertFlow;
		/// <summary>
		/// Together with m_IsEvertFlow, blocks the tap-on-deck give-up check in BaseUpdate while
		/// true.
		/// </summary>
		public static bool m_IsOutsideFlow;

		/// <summary>
		/// Overlay states that BaseUpdate handles before the phase's own Update. NONE means no
		/// overlay. INFO_VIEW, LIST_VIEW and TUTORIAL_DIALOG always return false from BaseUpdate,
		/// which skips Update while they last. GIVEUP, DECKOUT, LIFELESS, TUTORIAL_FINISH and
		/// TUTORIAL_DEFEATED set m_NextPhase to JUDGE and return true. MAX has no case and is
		/// handled like NONE.
		/// </summary>
		public enum COMMON_STATE
		{
			NONE,
			GIVEUP_VIEW,
			GIVEUP,
			DECKOUT,
			LIFELESS,
			DETAIL_VIEW,
			LIST_VIEW,
			TUTORIAL_DIALOG,
			TUTORIAL_FINISH,
			TUTORIAL_DEFEATED,
			INFO_VIEW,
			MAX
		}



		//! コンストラクタ
		public PhaseBase()
		{
			// カメラ取得
			m_MainCamera		= CCameraControl.Instance.GetCamera( "MainCamera" );
		}


		/// <summary>
		/// The caller's card list is stored by reference, not copied; enemy_num is not stored.
		/// </summary>
		public void SetInfo( GameObject root, FieldUI field_ui, StateInfo state, int enemy_num, List<Card> card_list )
		{
			m_Root		= root;
			m_FieldUI	= field_ui;
			m_StateInfo	= state;
			m_CardList	= card_list;
		}

		//! プレイヤー変更
		public void SetCurrentPlayer( Player player )
		{
			m_CurrentPlayer = player;
		}

		public void SetTargetPlayer( Player player )
		{
			m_TargetPlayer = player;
		}

		public virtual bool IsPlayerTurn()
		{
			return false;
		}

		public COMMON_STATE GetCommonState()
		{
			return m_CommonState;
		}

		/// <summary>
		/// Derived phases return their inner step here; BaseUpdate passes it to the tutorial step
		/// and dialog checks, and -1 is the base value.
		/// </summary>
		public virtual int GetPhaseState()
        {
            return -1;
        }

        /// <summary>
        /// Thin public entry that forwards to the virtual Init.
        /// </summary>
        public bool BaseInit( bool is_play_player )
        {
            return Init( is_play_player );
        }

		//! 初期化
		public virtual bool Init( bool is_play_player )
		{
            // Requires SetCurrentPlayer and SetTargetPlayer to have been called, since both
            // players' hero cards are read here to cache their sides.
            m_CurrentPlayerType = m_CurrentPlayer.HeroCard.PlayerType;
			m_TargetPlayerType = m_TargetPlayer.HeroCard.PlayerType;
			return false;
		}

        bool IsDefenseTimeOut()
        {
            return false;
        }

        /// <summary>
        /// Only the START phase can time out here; the ChessClock is asked about the current
        /// player's side when the state info reports the play player's turn, and about the target
        /// side otherwise.
        /// </summary>
        bool IsPrepareTimeOut()
        {
            if( m_StateInfo.Phase == StateInfo.PHASE.START )
            {
                if( SingletonMonoBehaviour<ChessClock>.Instance.IsTimeOut( m_StateInfo.IsPlayPlayer() ? m_CurrentPlayerType : m_TargetPlayerType ) )
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual bool IsDetailDialogClose()
        {
            return false;
        }

        /// <summary>
        /// Per-frame driver. The first switch handles the overlay state and may return early,
        /// either false to keep the phase waiting or true after routing to JUDGE. If it does not
        /// return, the hand scroll list is updated, then touch input is checked during active
        /// phases, and finally the phase's own Update(next) gives the result.
        /// </summary>
        public bool BaseUpdate( bool next = false )
		{
            CheckGiveUpWinner();

            // Read once per frame so the give-up, detail and input checks below all see the same
            // value.
            bool detail_flg = IsDetailDialogClose();

            switch ( m_CommonState )
            {
                // While the give-up confirm is open, a detail-close signal closes it. Confirming
                // gives the win to the enemy ID and moves to GIVEUP, which the next frame handles.
                // If the dialog was simply closed, the state returns to NONE.
                case COMMON_STATE.GIVEUP_VIEW:
                    {
                        if( IsDefenseTimeOut() || detail_flg )
                        {
                            Field.Instance.m_GiveupConfirm.CloseAll();
                            m_CommonState = COMMON_STATE.NONE;
                        }
                        else if( Field.Instance.m_GiveupConfirm.IsGiveup() )
                        {
                            // 投了フラグON
                            m_StateInfo.WinPlayerID = m_StateInfo.EnemyPlayerID;
                            m_CommonState = COMMON_STATE.GIVEUP;
                        }
                        else if( Field.Instance.m_GiveupConfirm.IsClosed() )
                        {
                            m_CommonState = COMMON_STATE.NONE;
                        }

                        // The phase keeps running underneath only while the chess clock is
                        // counting for someone and this is not a tutorial; otherwise the phase
                        // Update is skipped.
                        if( SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer() == Defines.PLAYER.NONE || Setting.Instance.m_IsTutorial )
                        {
                            return false;
                        }
                    }
                    break;
                // 投了エフェクト終了
                case COMMON_STATE.GIVEUP:
                    {
                        // The GIVEUP, DECKOUT and LIFELESS cases differ only in JudgeType. Each
                        // closes any open give-up or detail UI so that the JUDGE phase starts with
                        // no leftover dialog.
                        m_NextPhase = StateInfo.PHASE.JUDGE;
                        m_StateInfo.JudgeType = StateInfo.JUDGE.GIVEUP;
                        m_CommonState = COMMON_STATE.NONE;
                        if( !Field.Instance.m_GiveupConfirm.IsClosed() )
                        {
                            Field.Instance.m_GiveupConfirm.CloseAll();
                        }
                        if( !Field.Instance.m_CanvasCardDetail.IsClosed() )
                        {
                            Field.Instance.m_CanvasCardDetail.Close();
                        }
                    }
                    return true;

                case COMMON_STATE.DECKOUT:
                    {
                        m_NextPhase = StateInfo.PHASE.JUDGE;
                        m_StateInfo.JudgeType = StateInfo.JUDGE.DECKOUT;
                        m_CommonState = COMMON_STATE.NONE;
                        if( !Field.Instance.m_GiveupConfirm.IsClosed() )
                        {
                            Field.Instance.m_GiveupConfirm.CloseAll();
                        }
                        if( !Field.Instance.m_CanvasCardDetail.IsClosed() )
                        {
                            Field.Instance.m_CanvasCardDetail.Close();
                        }
                    }
                    return true;

                case COMMON_STATE.LIFELESS:
                    {
                        m_NextPhase = StateInfo.PHASE.JUDGE;
                        m_StateInfo.JudgeType = StateInfo.JUDGE.LIFELESS;
                        m_CommonState = COMMON_STATE.NONE;
                        if( !Field.Instance.m_GiveupConfirm.IsClosed() )
                        {
                            Field.Instance.m_GiveupConfirm.CloseAll();
                        }
                        if( !Field.Instance.m_CanvasCardDetail.IsClosed() )
                        {
                            Field.Instance.m_CanvasCardDetail.Close();
                        }
                    }
                    return true;

                // While the player info view is open, the phase Update is skipped every frame; the
                // state returns to NONE once the view reports closed.
                case COMMON_STATE.INFO_VIEW:
                    {
                        if( IsDefenseTimeOut() )
                        {
                            m_FieldUI.PalyerInfoView.Close();
                            m_CommonState = COMMON_STATE.NONE;
                        }
                        else if( m_FieldUI.PalyerInfoView.IsClosed() )
                        {
                            m_CommonState = COMMON_STATE.NONE;
                        }
                    }
                    return false;

                // 詳細ビュー中
                case COMMON_STATE.DETAIL_VIEW:
                    {
                        // Whichever way the detail view ends, the overlay that was active before
                        // it opened is restored from the static previous state. If the scrolling
                        // card list is showing, its selection is also reset.
                        if( IsDefenseTimeOut() || IsPrepareTimeOut() || detail_flg )
                        {
                            Field.Instance.m_CanvasCardDetail.Close();
                            m_CommonState = m_PrevCommonState;
                            m_PrevCommonState = COMMON_STATE.NONE;
                        }
                        else if( Field.Instance.m_CanvasCardDetail.IsClosed() )
                        {
                            if( Field.Instance.m_ScrollCardList.IsView() )
                            {
                                Field.Instance.m_ScrollCardList.SelectReset();
                            }
                            m_CommonState = m_PrevCommonState;
                            m_PrevCommonState = COMMON_STATE.NONE;
                        }

                        // As with the give-up view, the phase runs underneath a detail view only
                        // in a counted, non-tutorial game outside START.
                        if( m_StateInfo.Phase == StateInfo.PHASE.START || SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer() == Defines.PLAYER.NONE || Setting.Instance.m_IsTutorial )
                        {
                            return false;
                        }
                    }
                    break;

				// The list view is ticked here and can itself start a long-press detail check;
				// leaving the view returns to NONE.
				case COMMON_STATE.LIST_VIEW:
					{
						CheckCardDetail();
						CardListView card_view = Field.Instance.m_CardListView;
						card_view.Update();

						if( IsDefenseTimeOut() )
						{
							card_view.Out();
							m_CommonState = COMMON_STATE.NONE;
						}
                        else if( !card_view.IsView() )
						{
							m_CommonState = COMMON_STATE.NONE;
						}
					}
					return false;

                case COMMON_STATE.TUTORIAL_DIALOG:
                    {
                        if( Field.Instance.m_TutorialDialog.IsClosed() )
                        {
                            m_CommonState = COMMON_STATE.NONE;
                        }
                    }
                    return false;
                // Both tutorial endings use JudgeType TUTORIAL_FINISH and differ only in the
                // winner: the play player ID for finish, the enemy ID for defeat.
                case COMMON_STATE.TUTORIAL_FINISH:
                    {
                        m_NextPhase = StateInfo.PHASE.JUDGE;
                        m_StateInfo.JudgeType = StateInfo.JUDGE.TUTORIAL_FINISH;
                        m_StateInfo.WinPlayerID = m_StateInfo.PlayPlayerID;
                        m_CommonState = COMMON_STATE.NONE;
                    }
                    return true;
                case COMMON_STATE.TUTORIAL_DEFEATED:
                    {
                        m_NextPhase = StateInfo.PHASE.JUDGE;
                        m_StateInfo.JudgeType = StateInfo.JUDGE.TUTORIAL_FINISH;
                        m_StateInfo.WinPlayerID = m_StateInfo.EnemyPlayerID;
                        m_CommonState = COMMON_STATE.NONE;
                    }
                    return true;

                default:
                    // In a tutorial with no overlay, the step hooks run first. Each of the dialog,
                    // finish and defeat checks sets its own overlay state when it fires, so
                    // returning false here lets the next frame's case handle it.
                    if( Setting.Instance.m_IsTutorial )
                    {
                        ProcessTutorialStep( m_StateInfo.Phase, GetPhaseState() );

                        if( IsTutorialDialog( m_StateInfo.Phase, GetPhaseState() ) )
                        {
                            return false;
                        }
                        if( IsTutorialFinish() )
                        {
                            return false;
                        }
                        if( IsTutorialDefeated() )
                        {
                            return false;
                        }
                    }
                    break;
            }
            
            Field.Instance.m_HandScrollList.Update();

            switch ( m_StateInfo.Phase )
			{
				case StateInfo.PHASE.DRAW:
				case StateInfo.PHASE.CHARGE:
				case StateInfo.PHASE.MAIN:
				case StateInfo.PHASE.BATTLE:
				case StateInfo.PHASE.DEFENSE:
				case StateInfo.PHASE.RESULT:
					// A stopped clock with no counting player freezes touch input; a pending
					// detail close does the same.
					if( SingletonMonoBehaviour<ChessClock>.Instance.GetCountPlayer() == Defines.PLAYER.NONE
						&& SingletonMonoBehaviour<ChessClock>.Instance.IsStop() )
					{
						break;
					}
					if( detail_flg )
					{
						break;
					}

					TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo( 0 );

					// A completed tap on one of the play player's own deck cards opens the give-up
					// confirm. This happens only when no flow is active, the hand is not being
					// dragged, the scroll list is not animating and the card list view is hidden.
					if( !m_IsEvertFlow && !Field.Instance.m_HandScrollList.IsDrag() && !m_IsOutsideFlow )
					{
						if( touch.state == TouchScreen.TouchState.Ended )
						{
							Card card = GetTouchCard( touch.pos );

							if( card != null )
							{
								CardInfo info = card.GetCardInfo();

								if( info.PlayerID == m_StateInfo.PlayPlayerID &&
									info.Position == CardInfo.POSITION.DECK &&
									!Field.Instance.m_ScrollCardList.IsAnim() &&
									!Field.Instance.m_CardListView.IsView() )
								{
                                    Field.Instance.m_GiveupConfirm.Open();
									m_CommonState = COMMON_STATE.GIVEUP_VIEW;
								}
							}
						}
					}

					// Runs the long-press detail check each frame once the tap check above has had
					// its chance.
					CheckCardDetail();
					break;
            }

			return Update( next );
		}

		public virtual bool Update( bool next = false )
		{
			return true;
		}

        /// <summary>
        /// Called at the start of every BaseUpdate.
        /// </summary>
        void CheckGiveUpWinner()
        {
		}

		//! 終了
		public virtual StateInfo.PHASE End()
		{
			return StateInfo.PHASE.END;
		}

		//! クリア
		public virtual void Clear()
		{
            // 内部クリア
            m_ChoiceCard = null;
			m_CurrentPlayer = null;
            m_TargetPlayer = null;
        }

		//! 効果チェック
		public virtual void CheckSkil()
		{
		}

		// 手番プレイヤーかどうか
		public virtual bool IsPlayPlayer()
		{
			return m_StateInfo.IsPlayPlayer();
		}

		// カードを取得する
		protected Card	GetTouchCard( Vector2 touch_pos )
		{
			// Returns the Card component on the first collider that Physics.Raycast hits, or null
			// if that collider has no Card. A Card farther behind a non-card collider is not
			// found.
			Ray ray = m_MainCamera.ScreenPointToRay( touch_pos );
			RaycastHit hitInfo = new RaycastHit();

			if( Physics.Raycast( ray, out hitInfo ) )
			{
				Card	obj = hitInfo.collider.gameObject.GetComponent<Card>();
				if( obj != null )
				{
					return obj;
				}
			}

			return null;
		}

		// オブジェクトを取得する
		protected GameObject	GetTouchObject( Vector2 touch_pos, string name )
		{
			// With a non-empty name, hits are filtered by collider name; otherwise the first hit
			// in the array is returned. RaycastAll does not sort hits by distance, so "first" is
			// array order.
			Ray		ray		= m_MainCamera.ScreenPointToRay( touch_pos );
			RaycastHit[] hits	= Physics.RaycastAll( ray );

			// 検査
			if( hits == null )
			{
				return null;
			}

			for( int i = 0; i < hits.Length; i++ )
			{
				if( name != String.Empty )
				{
					// オブジェクト名が違う
					if( hits[i].collider.name != name )
					{
						continue;
					}
				}

				return hits[i].collider.gameObject;
			}

			return null;
		}

		// 戦闘エリアにカードをドラッグしているか
		protected bool IsOverBattleArea( Defines.PLAYER player, Vector2 touch_pos )
		{
			// Asks for a hit whose collider name equals the player's battle area name, then checks
			// identity. If another collider with the same name comes first in the hit array, the
			// result is false.
			GameObject obj = GetTouchObject( touch_pos, Field.Instance.m_BattleArea[(int)player].name );
			if( obj != null )
			{
				if( Field.Instance.m_BattleArea[(int)player] == obj )
				{
					return true;
				}
			}

			return false;
		}

        // 戦闘エリアにカードをドラッグしているか
        protected Card IsOverBattleAreaCard( Defines.PLAYER player, Vector2 touch_pos, Card ignore_card = null )
		{
			// Scans every raycast hit and returns the first Card that sits in the CHARACTER
			// position and is not ignore_card, for example the card being dragged; null if none
			// qualifies.
			Ray		ray		= m_MainCamera.ScreenPointToRay( touch_pos );
			RaycastHit[] hits	= Physics.RaycastAll( ray );

			// 検査
			if( hits == null )
			{
                return null;
			}

			for( int i = 0; i < hits.Length; i++ )
			{
				Card card = hits[i].collider.gameObject.GetComponent<Card>();

				if( card != null )
				{
                    Card ignore = ignore_card;

                    if( ignore == null || card != ignore )
                    {
				        if( card.GetCardInfo().Position == CardInfo.POSITION.CHARACTER )
				        {
					        return card;
				        }
                    }
				}
			}

			return null;
		}


		/// <summary>
		/// True if any card in the list is moving and not under control; an empty list gives false.
		/// </summary>
		protected bool IsCardMove( List<CardInfo> list )
		{
			for( int i = 0; i < list.Count; i++ )
			{
				if( list[i].IsState( CardInfo.STATE.CONTROL ) || !list[i].IsState( CardInfo.STATE.MOVE ) )
				{
					continue;
				}
				return true;
			}

			return false;
		}

		protected bool IsOpenCard( CardInfo info )
		{
            return IsOpenCard( info, m_CurrentPlayer );
        }

		/// <summary>
		/// Visibility rule for the given player. Their own LIFE cards are hidden. Their own DECK
		/// cards show only while the select-card list flow is showing the deck and contains that
		/// card. Every other position of their own is shown. For the other side, DECK, HAND and
		/// LIFE are hidden and every other position is shown.
		/// </summary>
		protected bool IsOpenCard( CardInfo info, Player player )
		{
			if( info.PlayerID == player.Info.ID )
			{
				switch( info.Position )
				{
					case CardInfo.POSITION.DECK:
                        if( Field.Instance.m_SelectCardListFlow.IsView() &&
                            Field.Instance.m_SelectCardListFlow.Position == CardInfo.POSITION.DECK &&
                            Field.Instance.m_SelectCardListFlow.IsListInCard( info ) )
                        {
                            return true;
                        }
                        return false;

                    case CardInfo.POSITION.LIFE:
						return false;
				}
				return true;
			}
			switch( info.Position )
			{
				case CardInfo.POSITION.DECK:
				case CardInfo.POSITION.HAND:
				case CardInfo.POSITION.LIFE:
					return false;
			}
			return true;
		}

		// カード詳細チェック
		void CheckCardDetail()
		{
			// A long press is tracked only when no detail view is active or open and neither the
			// hand list nor a card is being dragged. Began records the start; Moved checks the
			// hold for whichever player the current player reports as the play player.
			if( m_CommonState != COMMON_STATE.DETAIL_VIEW )
			{
				if( Field.Instance.m_CanvasCardDetail.IsClosed() )
				{
					if( !Field.Instance.m_HandScrollList.IsDrag() && !m_IsDragCard )
					{
						TouchScreen.TouchInfo touch = TouchScreen.Instance.GetTouchInfo( 0 );

						switch( touch.state )
						{
							case TouchScreen.TouchState.Began:
								CardDetailInit( touch );
								break;

							case TouchScreen.TouchState.Moved:
								CardDetailCheck( touch, m_CurrentPlayer.IsPlayPlayer() ? m_CurrentPlayer : m_TargetPlayer );
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts the long-press timer and remembers the card under the finger.
		/// </summary>
		protected void CardDetailInit( TouchScreen.TouchInfo touch_info )
		{
			m_TouchTime		= Time.time;
			m_TouchStart	= touch_info.pos;
			m_DetailCard	= GetTouchCard( touch_info.pos );
		}

		// 詳細カードビュー
		protected bool CardDetailCheck( TouchScreen.TouchInfo touch_info, Player player )
		{
			if( m_CommonState != COMMON_STATE.DETAIL_VIEW )
			{
				if( !Field.Instance.m_HandScrollList.IsDrag() )
				{
					// 指で入力された座標からのズレ
					float dist = Vector2.Distance( m_TouchStart, touch_info.pos );

					// Moving at least DETAIL_TOUCH_MOVE restarts the timer from the new point, so
					// only a steady hold counts.
					if( dist >= Defines.DETAIL_TOUCH_MOVE )
					{
						m_TouchStart	= touch_info.pos;
						m_TouchTime		= Time.time;
					}
					else
					{
						// After a hold longer than DETAIL_TOUCH_TIME, the card under the finger is
						// checked. It must be the card from the touch start (same UID) and visible
						// to the player under IsOpenCard.
						if( Time.time - m_TouchTime > Defines.DETAIL_TOUCH_TIME )
						{
							Card info_card = GetTouchCard( touch_info.pos );

							if( info_card != null )
							{
								CardInfo info = info_card.GetCardInfo();

								if( m_DetailCard != null )
								{
									if( IsOpenCard( info, player ) )
									{
										if( m_DetailCard.Info.UID == info.UID )
										{
											Field.Instance.m_CanvasCardDetail.SetCardID( info_card.GetCardInfo().SysID.ToString() );
                                            Field.Instance.m_CanvasCardDetail.Open();
                                            // The current overlay is saved so that the DETAIL_VIEW
                                            // case in BaseUpdate can return to it, for example
                                            // LIST_VIEW.
                                            m_PrevCommonState = m_CommonState;
											m_CommonState	= COMMON_STATE.DETAIL_VIEW;
										}
									}
								}
							}

							// The timer restarts after every expired hold, whether or not a view
							// opened, so a failed check is not retried every frame.
							m_TouchStart	= touch_info.pos;
							m_TouchTime		= Time.time;
						}
					}
				}
			}

			return m_CommonState == COMMON_STATE.DETAIL_VIEW;
		}

		// 選択オブジェクトセット
		public void SetChoice( Card card, bool is_list = false )
		{
			// Hidden cards cannot be chosen and leave the current choice untouched.
			if( card.Info.IsState( CardInfo.STATE.HIDE ) )
			{
				return;
			}

			// リスト図柄の場合は使用しない
			if( !is_list &&
				( card.Info.Position == CardInfo.POSITION.CHARACTER ||
				  card.Info.Position == CardInfo.POSITION.HERO ) )
			{
				// The choice frame is reparented onto field cards (CHARACTER or HERO) with
				// worldPositionStays false, keeping its local offset. It copies the card's sorting
				// layer and layer so that it draws with the card.
				Field.Instance.m_ChoiceFrame.transform.SetParent( card.transform, false );

				// レイヤーソート
				Field.Instance.m_ChoiceFrame.SetSortingLayer( card.m_SortingLayer );
				Field.Instance.m_ChoiceFrame.SetLayer( card.gameObject.layer );

				// 表示
				SetActiveChoice( true );
			}
			else
			{
				// Hiding the frame also nulls m_ChoiceCard, so in list mode the choice is cleared;
				// outside list mode, a hand card gets it set again below.
				SetActiveChoice( false );
			}

			m_FieldUI.SetSkillButtonActive( false );
			m_FieldUI.SetEvolutionButtonActive( false );
			m_FieldUI.SetCooperationButtonActive( false );

			// リスト図柄の場合は使用しない
			if( !is_list )
			{
				CardInfo info = card.GetCardInfo();

				// Only the play player's own cards can light the skill, evolution and cooperation
				// buttons. Each ready skill enables the button for its type. The sound plays once
				// if any button was lit, and the card becomes the static choice.
				if( info.PlayerType == Defines.PLAYER.PLAY )
				{
					m_FieldUI.SetSkillButtonActive( false );

					bool	is_se = false;
					for( int i = 0; i < info.SkillList.Count; i++ )
					{
						if( info.SkillList[i].IsReady )
						{
							if( info.SkillList[i].GetSkillType() == SKILL_TYPE.ACTIVATED_MAIN || info.SkillList[i].GetSkillType() == SKILL_TYPE.ACTIVATED_BATTLE )
							{
								m_FieldUI.SetSkillButtonActive( true );
								is_se = true;
							}
							else if( info.SkillList[i].GetSkillType() == SKILL_TYPE.EVOLUTION )
							{
								m_FieldUI.SetEvolutionButtonActive( true );
								is_se = true;
							}
							else if( info.SkillList[i].GetSkillType() == SKILL_TYPE.COOPERATION )
							{
								m_FieldUI.SetCooperationButtonActive( true );
								is_se = true;
							}
						}
					}

					if( is_se )
					{
						DSM.Play( "SE", "54_KakuseiButton" );
					}

					m_ChoiceCard = card;
				}
				else
				{
					m_FieldUI.SetEvolutionButtonActive( false );
					m_FieldUI.SetSkillButtonActive( false );
					m_FieldUI.SetCooperationButtonActive( false );
					m_ChoiceCard = null;
				}
			}
		}

		// 選択オブジェクトの表示をアクティブ
		public void SetActiveChoice( bool active )
		{
			// Deactivating also clears the static choice and all three action buttons.
			Field.Instance.m_ChoiceFrame.gameObject.SetActive( active );

			if( !active )
			{
				m_ChoiceCard = null;

				m_FieldUI.SetEvolutionButtonActive( false );
				m_FieldUI.SetSkillButtonActive( false );
				m_FieldUI.SetCooperationButtonActive( false );
			}
		}

		//! 通常のプレイログ取得
		public void CommonPlayLogSetting( PlayLogInfo log )
		{
		}

        // デッキアウトチェック
        public bool CheckDeckOut( Player player, Player target )
        {
            // A rest count of zero or less gives the win to target and sets DECKOUT; the next
            // BaseUpdate then moves to JUDGE.
            if( player.Deck.GetRestNum( true ) <= 0 )
            {
                m_StateInfo.WinPlayerID = target.Info.ID;
                m_CommonState = COMMON_STATE.DECKOUT;
                return true;
            }
            return false;
        }

        public void CheckLifeLess( Player player, Player target )
        {
            // Same as the deck-out check but for an empty life card list; nothing is returned.
            if( player.LifeCard.Count <= 0 )
            {
                m_StateInfo.WinPlayerID = target.Info.ID;
                m_CommonState = COMMON_STATE.LIFELESS;
            }
        }

        /// <summary>
        /// First loop: every bullet card is marked CONTROL, moved to ENERGY and deselected before
        /// any animation starts.
        /// </summary>
        protected void MoveBulletEnergy( Player player, Action comp_func )
		{
			for( int i = 0; i < player.BulletCard.Count; i++ )
			{
				// 操製中
				player.BulletCard[i].SetState( CardInfo.STATE.CONTROL, true );
				// エネルギーへ
				player.BulletCard[i].Position = CardInfo.POSITION.ENERGY;
				player.BulletCard[i].SetState( CardInfo.STATE.SELECT, false );
			}

			Vector3 energy_pos = m_FieldUI.GetEnergyPos( player.HeroCard.PlayerType );
			for( int i = 0; i < player.BulletCard.Count; i++ )
			{
				CardInfo card = player.BulletCard[i];
				// Card i starts 0.1 s later than card i-1. It moves for 0.2 s, then shrinks to
				// zero over 0.2 s. With three bullets, card 2 moves from 0.2 to 0.4 s and shrinks
				// from 0.4 to 0.6 s.
				float delay_time = i * 0.1f;
				LeanTween.move( player.BulletCard[i].Card.gameObject, new Vector3( energy_pos.x, energy_pos.y, 0.0f ), 0.2f ).setDelay( delay_time ).setEase( LeanTweenType.easeOutQuad );
				LeanTween.scale( player.BulletCard[i].Card.gameObject, new Vector3( 0.0f, 0.0f ), 0.2f ).setDelay( 0.2f + delay_time ).setEase( LeanTweenType.easeOutQuad ).setOnCompleteParam(i).setOnComplete((index)=>
				{
                    // On shrink completion, the card is released from CONTROL, hidden, put back on
                    // the Default layer and appended to EnergyCard. The completion reads
                    // BulletCard by index, so that list must stay unchanged until all tweens
                    // finish.
                    int last = player.EnergyCard.Count;

                    player.BulletCard[(int)index].SetState( CardInfo.STATE.CONTROL, false );
					player.BulletCard[(int)index].SetState( CardInfo.STATE.HIDE, true );
					player.BulletCard[(int)index].Card.SetLayer( LayerMask.NameToLayer("Default") );
                    player.EnergyCard.Add( player.BulletCard[(int)index] );

                    // The counter tween runs from the old energy count to the new one. Its update
                    // redraws from the EnergyCard list and does not use the tweened value.
                    LTDescr desc = LeanTween.value( m_Root, last, player.EnergyCard.Count, 0.1f );
                    desc.setDelay( delay_time );
                    desc.setOnUpdate( (float value ) =>
                    {
                        m_FieldUI.SetEnergyNumber( player.EnergyCard, player.HeroCard.PlayerType );
                    } );

					// Only the last bullet's counter tween calls comp_func, since that card starts
					// last and ends last. With no bullets, comp_func is never called.
					if( (int)index == player.BulletCard.Count - 1 )
					{
                        desc.setOnComplete( () =>
						{
							if( comp_func != null )
							{
								comp_func();
							}
						} );
					}
				} );
				// Set on the BattleTop layer while animating; the completion puts the card back on
				// the Default layer.
				player.BulletCard[i].Card.SetLayer( LayerMask.NameToLayer("BattleTop") );
			}
		}

		protected void MoveBulletDrop( Player player, Action comp_func )
		{
			// Drop count before the move, used as the tween start. With two drop cards and one
			// bullet that has one upgrade base, the drop list grows to four, PosNum becomes 4 and
			// PosIndex runs 0 to 3.
			int count = player.DropCard.Count;

			for( int i = 0; i < player.BulletCard.Count; i++ )
			{
				MoveDrop( player, player.BulletCard[i] );
			}

			for( int i = 0; i < player.DropCard.Count; i++ )
			{
				player.DropCard[i].PosIndex	= i;
				player.DropCard[i].PosNum	= player.DropCard.Count;
			}

			// This tween runs even when there are no bullets (from count to the same count), so
			// comp_func is still called after 0.3 s.
			LTDescr desc = LeanTween.value( m_Root, count, player.DropCard.Count, 0.3f );
			desc.setOnUpdate( Field.Instance.DropParamUpdate );
			desc.setOnUpdateParam( player.HeroCard.PlayerType );
			desc.setOnComplete( () =>
			{
				if( comp_func != null )
				{
					comp_func();
				}
			} );
		}

		private void MoveDrop( Player player, CardInfo info )
		{
			// Clears the upgrade, select and rest states, marks the card as moving and reparents
			// it under the owning player's root.
			info.Position = CardInfo.POSITION.DROP;
			info.SetState( CardInfo.STATE.UPGRADE, false );
			info.SetState( CardInfo.STATE.UPGRADE_ROOT, false );
			info.SetState( CardInfo.STATE.SELECT, false );
			info.SetState( CardInfo.STATE.REST, false );
			info.SetState( CardInfo.STATE.MOVE, true );
			info.Card.gameObject.transform.parent = Field.Instance.m_PlayerRoot[(int)player.HeroCard.PlayerType].transform;

			player.DropCard.Add( info );

			// Recurses down the upgrade chain so that every base card under an evolved card is
			// dropped as well.
			if( info.UpgradeBaseCard != null )
			{
				MoveDrop( player, info.UpgradeBaseCard );
			}
		}

		/// <summary>
		/// Side buttons act only with no overlay state, both players set, the card list view
		/// neither shown nor animating and the hand not being dragged.
		/// </summary>
		private bool CommonUICheck()
		{
			// カードリストビュー中じゃない
			return  !Field.Instance.m_CardListView.IsView() &&
                    !Field.Instance.m_CardListView.IsAnim() &&
				    m_CurrentPlayer != null &&
                    m_TargetPlayer != null &&
					m_CommonState == COMMON_STATE.NONE &&
                    !Field.Instance.m_HandScrollList.IsDrag();
		}

        public virtual void BaseEnergyClick( GameObject btn_obj, PointerEventData event_data )
        {
            if( CommonUICheck() )
            {
                EnergyClick( btn_obj, event_data );
            }
            else if( m_CommonState == COMMON_STATE.LIST_VIEW && !Field.Instance.m_CardListView.IsAnim() )
            {
				Field.Instance.m_CardListView.Out( () =>
				{
					m_CommonState = PhaseBase.COMMON_STATE.NONE;
				} );
            }
        }

        public void BaseLifeClick( GameObject btn_obj, PointerEventData event_data )
        {
            if( CommonUICheck() )
            {
                LifeClick( btn_obj, event_data );
            }
        }

        public void BaseSkillClick( GameObject btn_obj, PointerEventData event_data )
        {
            if( CommonUICheck() )
            {
                SkillClick( btn_obj, event_data );
            }
        }

        public void BaseEvolutionClick( GameObject btn_obj, PointerEventData event_data )
        {
            if( CommonUICheck() )
            {
                EvolutionClick( btn_obj, event_data );
            }
        }

        public virtual void EnergyClick( GameObject btn_obj, PointerEventData event_data )
		{
		}

		public virtual void LifeClick( GameObject btn_obj, PointerEventData event_data )
		{
		}

		public virtual void SkillClick( GameObject btn_obj, PointerEventData event_data )
		{
		}

		public virtual void EvolutionClick( GameObject btn_obj, PointerEventData event_data )
		{
		}

        public virtual void CooperationClick( GameObject btn_obj, PointerEventData event_data )
        {
        }

        protected bool IsTutorialDialog( int step = -1 )
        {
            if( Setting.Instance.m_IsTutorial && CheckTutorialDialog( step ) )
            {
                m_CommonState = COMMON_STATE.TUTORIAL_DIALOG;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets TUTORIAL_DIALOG when a tutorial dialog was set up for this phase and step;
        /// BaseUpdate waits in that state until the dialog closes.
        /// </summary>
        protected bool IsTutorialDialog( StateInfo.PHASE phase, int phase_state )
        {
            if( Setting.Instance.m_IsTutorial && CheckTutorialDialog( phase, phase_state ) )
            {
                m_CommonState = COMMON_STATE.TUTORIAL_DIALOG;
                return true;
            }
            return false;
        }
        protected virtual bool CheckTutorialDialog( int step )
        {
            return false;
        }
        protected virtual bool CheckTutorialDialog( StateInfo.PHASE phase, int phase_state )
        {
            // The current player is asked first; the target is asked only if the current player
            // set up no dialog.
            if( Field.Instance.m_ThinkingRoutineManager.SetUpCommonTutorialDialog( m_CurrentPlayer, phase, phase_state ) )
            {
                return true;
            }

            if( Field.Instance.m_ThinkingRoutineManager.SetUpCommonTutorialDialog( m_TargetPlayer, phase, phase_state ) )
            {
                return true;
            }

            return false;
        }

        protected bool ProcessTutorialStep( StateInfo.PHASE phase, int phase_state )
        {
            if( Setting.Instance.m_IsTutorial )
            {
                CheckTutorialStep( phase, phase_state );
                return true;
            }
            return false;
        }

        protected virtual bool CheckTutorialStep( StateInfo.PHASE phase, int phase_state )
        {
            // Unlike the dialog check, both players are always processed.
            Field.Instance.m_ThinkingRoutineManager.SetUpCommonTutorialStep( m_CurrentPlayer, phase, phase_state );
            Field.Instance.m_ThinkingRoutineManager.SetUpCommonTutorialStep( m_TargetPlayer, phase, phase_state );
            return true;
        }

        protected bool IsTutorialFinish()
        {
            // The JUDGE phase is excluded, so a finish does not fire again once judging has begun.
            if( Setting.Instance.m_IsTutorial && m_StateInfo.Phase != StateInfo.PHASE.JUDGE && CheckTutorialFinish() )
            {
                m_CommonState = COMMON_STATE.TUTORIAL_FINISH;
                return true;
            }
            return false;
        }
        protected virtual bool CheckTutorialFinish()
        {
            bool ret = false;
            // |= evaluates both calls, so both players are always queried; either one reporting
            // finished is enough.
            ret |= Field.Instance.m_ThinkingRoutineManager.IsTutorialFinish( m_CurrentPlayer );
            ret |= Field.Instance.m_ThinkingRoutineManager.IsTutorialFinish( m_TargetPlayer );
            return ret;
        }

        protected bool IsTutorialDefeated()
        {
            if( Setting.Instance.m_IsTutorial && m_StateInfo.Phase != StateInfo.PHASE.JUDGE && CheckTutorialDefeated() )
            {
                m_CommonState = COMMON_STATE.TUTORIAL_DEFEATED;
                return true;
            }
            return false;
        }
        protected virtual bool CheckTutorialDefeated()
        {
            bool ret = false;
            ret |= Field.Instance.m_ThinkingRoutineManager.IsTutorialDefeated( m_CurrentPlayer );
            ret |= Field.Instance.m_ThinkingRoutineManager.IsTutorialDefeated( m_TargetPlayer );
            return ret;
        }
            
        protected void EnergyListView( GameObject btn_obj )
        {
            // The button named "P_Button" shows the play side; any other button shows ENEMY_1, and
            // that enum value indexes the field's player array.
            Defines.PLAYER player = ( btn_obj.name == "P_Button" ) ? Defines.PLAYER.PLAY : Defines.PLAYER.ENEMY_1;

            Player info_player = Field.Instance.GetPlayer()[(int)player];

            // Only a successful In hides the choice and enters LIST_VIEW; BaseUpdate ticks that
            // view until it closes.
            if( Field.Instance.m_CardListView.In( this, info_player, player, CardInfo.POSITION.ENERGY ) )
            {
                SetActiveChoice( false );
                m_CommonState = COMMON_STATE.LIST_VIEW;
            }
        }

        protected void PlayerInfoView( GameObject btn_obj )
        {
            Defines.PLAYER player;
            PlayerInfo p_info;

			if( btn_obj.name == "P_Button" )
			{
	            player = Defines.PLAYER.PLAY;
	            // The button side is mapped to whichever of the two players has, or lacks, the
	            // play player's ID, so this works whoever's turn it is.
	            p_info = ( m_CurrentPlayer.Info.ID == m_StateInfo.PlayPlayerID ) ? m_CurrentPlayer.Info : m_TargetPlayer.Info;
			}
			else
			{
				player = Defines.PLAYER.ENEMY_1;
				p_info = ( m_CurrentPlayer.Info.ID != m_StateInfo.PlayPlayerID ) ? m_CurrentPlayer.Info : m_TargetPlayer.Info;
			}

            m_FieldUI.PalyerInfoView.SetTextName( p_info.Name );
            m_FieldUI.PalyerInfoView.SetWinNum( p_info.WinNum );
            m_FieldUI.PalyerInfoView.Open();
            // BaseUpdate keeps the phase waiting in INFO_VIEW until the view reports closed.
            m_CommonState = COMMON_STATE.INFO_VIEW;
        }

    }
}
