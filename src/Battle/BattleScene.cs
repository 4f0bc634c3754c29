/*
 * Runs one battle scene as a state machine that advances each frame. Awake sets up cameras,
 * canvases, sound banks and the Field. Update then moves through resource preload, deck building,
 * card and item loading, BGM and cut-ins, the fade-in, the Field's own loop, the fade-out and the
 * scene change. Decks come from a mission file, a fixed tutorial list per stage, the saved deck or
 * a fixed default list; every card UID comes from the shared m_CardUID counter before AddPlayer.
 * LateUpdate and the safe-area check keep layouts matched to the screen, and the network error
 * path reports the result to the server before leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GameDefine;
using Battle;

namespace Battle
{
	using TutorialStage = TutorialApplication.TutorialStage;
	using FreeBattleDeck = TutorialApplication.FreeBattleDeck;

	/// <summary>
	/// Owns the Field for one battle and passes itself to the Field's constructor. m_State changes
	/// only inside Update, inside NetworkError and inside the callbacks that Update starts, so
	/// every step of the scene can be traced from the switch in Update.
	/// </summary>
	public class BattleScene : MonoBehaviour 
	{
		/// <summary>
		/// Aspect bucket chosen by UpdateScreenSizeType and passed to every UpdateLayout call.
		/// WIDTH_LONG covers screens at least as wide as 16:9, STRETCH covers those up to roughly
		/// 4:3, and HEIGHT_LONG covers anything taller than that.
		/// </summary>
		public enum SCREEN_SIZE_TYPE {
	        WIDTH_LONG,
			STRETCH,
			HEIGHT_LONG
		};
		
		/// <summary>
		/// Declaration order matters: Update compares the integer values, so every state declared
		/// up to and including IN counts as before the battle starts and keeps the fade canvas
		/// enlarged. A new state inserted before IN joins that range.
		/// </summary>
		enum STATE {
			LOAD_WAIT,
            MISSION_LOAD_WAIT,
			INIT_MASTER,
			INIT_OTHER,
			DECK_SYNC,
			DECK_SYNC_WAIT,
			SLEEVE_SYNC,
			SLEEVE_SYNC_WAIT,
			EFFECT_SYNC,
			EFFECT_SYNC_WAIT,
			CARD_LOAD,
			ITEM_LOAD,
			BGM_WAIT,
			CUTIN_WAIT,
			IN,
			MAIN,
			LEAVE_ROOM,
			OUT,
			
			/// <summary>
			/// The error states come after OUT, so Update's integer comparison treats them as past
			/// the pre-battle range and no longer resets the fade canvas scale while they run.
			/// </summary>
			NETWORK_ERROR,
			NETWORK_ERROR_CONNECT,
			NETWORK_ERROR_CONNECT_WAIT,
		};
		
		/// <summary>
		/// Selects the result string sent in NETWORK_ERROR_CONNECT. PLAYER_DISCONNECT and the
		/// default NONE both report "lose", and OTHER_DISCONNECT reports "win".
		/// </summary>
		private enum NETWORK_ERROR_TYPE {
			NONE,
			PLAYER_DISCONNECT,	
			OTHER_DISCONNECT,	
		};
		
		[SerializeField]
		public GameObject m_CanvasDialogPrefab;
		
		/// <summary>
		/// Current step of the Update state machine; Awake sets it to LOAD_WAIT as its last action,
		/// so the first Update already polls the preload.
		/// </summary>
		STATE m_State;

		Field			m_Field;
		/// <summary>
		/// Filled from Field.Update while in MAIN, or set to ERROR by NetworkError; OUT reads it to
		/// choose which scene to load and which menu state to start in.
		/// </summary>
		Field.END_STATE	m_EndState;

		/// <summary>
		/// Running UID counter shared by both players. It starts at 1 in Awake and each AddCardList
		/// copy or stamped deck card takes the next value, so whichever player is built second gets
		/// UIDs that follow the first one's.
		/// </summary>
		int		m_CardUID;
		/// <summary>
		/// The two player IDs are fixed to 1 and 2 for every battle and are written into each
		/// card's PlayerID by the deck builders.
		/// </summary>
		int		m_PlayerID;
		int		m_EnemyID;

		bool	m_isPvp;
		/// <summary>
		/// Snapshot of m_State taken by NetworkError at the moment the error path was entered.
		/// </summary>
		STATE m_ErrState;
		/// <summary>
		/// Left at NONE unless set elsewhere; the failed-request callback in NETWORK_ERROR_CONNECT
		/// sets PLAYER_DISCONNECT when m_IsDisconnected is true, which makes the retry report a
		/// loss.
		/// </summary>
		NETWORK_ERROR_TYPE m_NetworkErrorType;
		bool m_IsResumeOut;
		GameObject m_TopCanvas;
		bool m_IsResume;
		/// <summary>
		/// m_ResumeStartTime marks where a pause window began and m_ResumeTime when the app last
		/// came back. IsSyncTimeOut subtracts their difference so time spent paused does not count
		/// toward a sync timeout.
		/// </summary>
		float m_ResumeTime;
		float m_ResumeStartTime;
		/// <summary>
		/// Stamped with realtimeSinceStartup when DECK_SYNC or EFFECT_SYNC starts; it is the
		/// start_time that IsSyncTimeOut measures elapsed time from.
		/// </summary>
		float m_SyncStartTime;
		/// <summary>
		/// Set by completeLeaveRoom; while the state is LEAVE_ROOM, Update turns it into a
		/// NetworkError(true) call.
		/// </summary>
		bool m_IsLeaveRoom;
		float m_ReconnectStartTime;
		/// <summary>
		/// Reset to zero at the start of each sync step and subtracted from elapsed time in
		/// IsSyncTimeOut, so it acts as extra allowance for time spent reconnecting.
		/// </summary>
		float m_ReconnectTime;
		bool m_IsReconnectCount;
		/// <summary>
		/// Read only inside the failed ConnectBattleFinish callback, where it forces the next
		/// attempt to report a loss.
		/// </summary>
		bool m_IsDisconnected;
		
		/// <summary>
		/// Created in LOAD_WAIT by InstantiateFill, so it is null before preload finishes;
		/// ScreenSizeUpdate checks for null before laying it out.
		/// </summary>
		FillCanvas m_FillCanvas;

		public static int s_PvpEnemyId;
		bool m_PvpForceWin;
		/// <summary>
		/// Cached in Awake so Update can rescale the fade canvas every frame without a GetComponent
		/// call.
		/// </summary>
		RectTransform m_CanvasFadeRectTransform;

		/// <summary>
		/// Handed to the Field constructor in Awake and loaded by a coroutine in LOAD_WAIT only
		/// when a mission ID is set; MISSION_LOAD_WAIT polls its IsLoadFinish.
		/// </summary>
		public MissionData m_MissionData = new MissionData();

        /// <summary>
        /// Starts as an empty rect, so the first Update sees a difference from any real safe area
        /// and calls ApplySafeArea.
        /// </summary>
        private Rect lastSafeArea = new Rect(0, 0, 0, 0);

		/// <summary>
		/// Builds what Update needs before the first frame. Camera control is recreated and
		/// searched first because both the fade canvas and TopCanvas look up "TopCamera". The Field
		/// is constructed before the canvases so that later safe-area and layout code can reach it.
		/// The method ends with the state at LOAD_WAIT and the preload running.
		/// </summary>
		void Awake()
		{
			m_isPvp = Setting.Instance.m_IsPvp;
			// UIDs restart at 1 on every scene load, including the BattleScene reload that OUT
			// performs for TUTORIAL_NEXT.
			m_CardUID = 1;
            PlayLog.CreateInstance();

			// DeleteInstance followed by Instance gives SearchCamera a new control object, so it
			// looks up the cameras that exist in this scene.
			CCameraControl.DeleteInstance();
			CCameraControl.Instance.SearchCamera();
			ChessClock.Instance.SetLimitless();

            m_Field = new Field(this, m_MissionData);

			m_PlayerID = 1;
			m_EnemyID = 2;

			// Static defaults for ConnectBase. The "Top" layer is the same one OpenErrorDialog
			// applies to its dialogs.
			ConnectBase.m_Layer				= LayerMask.NameToLayer("Top");
			ConnectBase.m_SortingLayer		= "GUI";
			ConnectBase.m_SortingOrder		= 0;
			
			DontDestroyManager.CreateInstance();
			DontDestroyManager.m_CanvasFade.GetCanvas().worldCamera = CCameraControl.Instance.GetCamera("TopCamera");
            // StartFade(false) is the same call OUT makes before leaving; BGM_WAIT's later
            // StartFade(true, 0.2f) is the fade that IN waits on before entering MAIN.
            DontDestroyManager.m_CanvasFade.StartFade(false);
			m_CanvasFadeRectTransform = DontDestroyManager.m_CanvasFade.GetComponent<RectTransform>();
			// Scaled by 2; Update reapplies the same scale on every frame until the state passes
			// IN.
			m_CanvasFadeRectTransform.localScale = new Vector3(2.0f,2.0f,2.0f);
			
			// TopCanvas is parented to this object and rendered by TopCamera; OpenErrorDialog
			// places its dialogs under it, so it must exist before any error dialog can open. Its
			// sizeDelta is set once to the screen size in pixels.
			string filepath = StringTable.Instance.GetBuiltInFilePath("prefab/battle/TopCanvas");
			m_TopCanvas =  Instantiate(Resources.Load(filepath)) as GameObject;
			m_TopCanvas.transform.SetParent(gameObject.transform, false);
			m_TopCanvas.GetComponent<Canvas>().worldCamera = CCameraControl.Instance.GetCamera("TopCamera").GetComponent<Camera>();
			m_TopCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width,Screen.height);
			
			// Both banks are cleared again in OnDestroy; BGM_WAIT waits for DSM.IsReady before it
			// plays anything from them.
			DSM.SetBank("BGM");
			DSM.SetBank("SE");

			// Only starts the preload; LOAD_WAIT polls IsPreLoadFinish on every frame until it
			// completes.
			BattleResource.Instance.PreLoadStart();
            // Seeding m_ScreenSizeOld with the current size keeps LateUpdate from treating the
            // first frame as a resize, and UpdateScreenSizeType gives m_ScreenSizeType a value
            // before LOAD_WAIT passes it to UpdateLayout.
            m_ScreenSizeOld = new Vector2(Screen.width, Screen.height);
            UpdateScreenSizeType();
			m_State = STATE.LOAD_WAIT;
		}

		void Update()
		{
			// The cast relies on the STATE declaration order: LOAD_WAIT through IN all have values
			// no greater than IN, so the fade canvas keeps its doubled scale during loading and
			// the fade-in, but not once MAIN starts.
			if ( ( (int)m_State <= (int)STATE.IN ) )
			{
				m_CanvasFadeRectTransform.localScale = new Vector3(2.0f,2.0f,2.0f);
			}
            
            // Compared each frame so ApplySafeArea runs only when the safe area changes, for
            // example after a rotation. ApplySafeArea itself records the new value in
            // lastSafeArea.
            Rect newSafeArea = SafeArea.GetSafeArea();
            if(newSafeArea != lastSafeArea) {
                ApplySafeArea(newSafeArea);
            }
			
			switch(m_State)
			{
				// Runs once the preload is done. It builds the field UI and the fill canvas, lays
				// both out for the current aspect bucket, and then takes one of three deck
				// sources: the mission file, the fixed tutorial lists, or the saved or default
				// deck.
				case STATE.LOAD_WAIT:
					if(BattleResource.Instance.IsPreLoadFinish())
					{
						m_Field.InitUI();

                        // Called directly instead of waiting for the change check above.
                        // lastSafeArea already holds this area from earlier frames, so the check
                        // would not fire again for the UI that InitUI has just built.
                        ApplySafeArea(SafeArea.GetSafeArea());
						m_Field.m_FieldUI.UpdateLayout (m_ScreenSizeType);
						InstantiateFill();
						m_Field.m_FieldUI.SetFill(m_FillCanvas);
						m_FillCanvas.SetCamera (CCameraControl.Instance.GetCamera("TopCamera"));
						m_FillCanvas.UpdateLayout (m_ScreenSizeType);

                        // With a mission set, decks cannot be built until the mission file loads,
                        // so the coroutine is started and the deck work moves to
                        // MISSION_LOAD_WAIT.
                        if(Setting.Instance.m_MissionID != string.Empty) {
                            string dataFileName = SoloAdventureTable.GetMissionDataFileName(Setting.Instance.m_MissionID);
                            StartCoroutine(m_MissionData.Load(dataFileName));

                            // ミッションデータロード待ちへ
                            m_State = STATE.MISSION_LOAD_WAIT;
                        } else {
						// Tutorial decks come from the fixed lists in CreateTutorialDeck, keyed by
						// stage. The player is built and added first, so the player's cards take
						// the lower UIDs from m_CardUID.
						if(Setting.Instance.m_IsTutorial)
						{
								CreateTutorialDeck(ref Setting.Instance.m_PlayerDeck, 
							        	           ref Setting.Instance.m_PlayerHero,
									               m_PlayerID, 
									               Defines.PLAYER.PLAY);
								
							PlayerInfo Player_A = new PlayerInfo(m_PlayerID, UserStatusManager.data.name, UserStatusManager.data.win_count, false);
							m_Field.AddPlayer(Player_A, new Deck(ref Setting.Instance.m_PlayerHero,
								                                     ref Setting.Instance.m_PlayerDeck));
								
							CreateTutorialDeck(ref Setting.Instance.m_EnemyDeck, 
								        	   ref Setting.Instance.m_EnemyHero,
							                   m_EnemyID, 
								               Defines.PLAYER.ENEMY_1);
								
							PlayerInfo Player_B = new PlayerInfo(m_EnemyID, Setting.Instance.m_EnemyData.name, Setting.Instance.m_EnemyData.win_count, true);
							m_Field.AddPlayer(Player_B, new Deck(ref Setting.Instance.m_EnemyHero,
								                                     ref Setting.Instance.m_EnemyDeck));
						} else {
							// CreateDeck uses the saved player deck when it holds cards and
							// otherwise substitutes its fixed default list.
							CreateDeck(ref Setting.Instance.m_PlayerDeck, 
									   ref Setting.Instance.m_PlayerHero,
						               m_PlayerID, 
							           Defines.PLAYER.PLAY);
						
							PlayerInfo Player_A = new PlayerInfo(m_PlayerID, UserStatusManager.data.name, UserStatusManager.data.win_count, false);
							m_Field.AddPlayer(Player_A, new Deck(ref Setting.Instance.m_PlayerHero,
								                                     ref Setting.Instance.m_PlayerDeck));
						
							// In PvP only the local player is added here; DECK_SYNC then expects
							// the field to hold exactly one player.
							if(m_isPvp == false || Setting.Instance.m_IsTutorial)
							{
								CreateDeck(ref Setting.Instance.m_EnemyDeck, 
						        	       ref Setting.Instance.m_EnemyHero,
						                   m_EnemyID, 
							               Defines.PLAYER.ENEMY_1);
							
								PlayerInfo Player_B = new PlayerInfo(m_EnemyID, Setting.Instance.m_EnemyData.name, Setting.Instance.m_EnemyData.win_count, true);
								m_Field.AddPlayer(Player_B, new Deck(ref Setting.Instance.m_EnemyHero,
							                                         ref Setting.Instance.m_EnemyDeck));
							}
						}
						
						// PvP goes to the deck sync states. Every other battle starts the card
						// preload and waits in CARD_LOAD.
						if(m_isPvp)
						{
							m_State = STATE.DECK_SYNC;
						}
						else
						{
							BattleResource.Instance.PreCardLoadStart();
							m_State = STATE.CARD_LOAD;
						}
                        }
					}
					break;
                // Polled until the coroutine started in LOAD_WAIT sets IsLoadFinish. Both sides'
                // decks come from the mission file's two card lists, player first, and the flow
                // then joins the non-PvP path at CARD_LOAD.
                case STATE.MISSION_LOAD_WAIT:
                    if(m_MissionData.IsLoadFinish) {
                        MissionCreateDeck( ref Setting.Instance.m_PlayerDeck, 
                                   ref Setting.Instance.m_PlayerHero,
                                   m_PlayerID, 
                                   Defines.PLAYER.PLAY,
                                   m_MissionData.Player_CardScoreDataList);
                                   
                        PlayerInfo Player_A = new PlayerInfo(m_PlayerID, UserStatusManager.data.name, UserStatusManager.data.win_count, false);
                        m_Field.AddPlayer(Player_A, new Deck(ref Setting.Instance.m_PlayerHero,
                                                             ref Setting.Instance.m_PlayerDeck));
                        
                        MissionCreateDeck( ref Setting.Instance.m_EnemyDeck, 
                                   ref Setting.Instance.m_EnemyHero,
                                   m_EnemyID, 
                                   Defines.PLAYER.ENEMY_1,
                                   m_MissionData.AI_CardScoreDataList);
                                   
                        PlayerInfo Player_B = new PlayerInfo(m_EnemyID, Setting.Instance.m_EnemyData.name, Setting.Instance.m_EnemyData.win_count, true);
                        m_Field.AddPlayer(Player_B, new Deck(ref Setting.Instance.m_EnemyHero,
                                                             ref Setting.Instance.m_EnemyDeck));

						BattleResource.Instance.PreCardLoadStart();
						m_State = STATE.CARD_LOAD;
                    }
                    break;
                
				// Flattens the single local player's deck cards and then its heroes into UID and
				// SysID pairs, the same deck-first, heroes-after layout that the five-argument
				// CreateDeck reads. Any other player count is logged, and the state still advances
				// to the wait step.
				case STATE.DECK_SYNC:
					List<NetworkCardInfo> playerNetworkCardList = new List<NetworkCardInfo>();

					List<Player> playerList = m_Field.GetPlayer();
					if(playerList.Count == 1)
					{
						Player player = playerList[0];
						foreach(CardInfo card_info in player.Deck.GetCard(CardInfo.POSITION.DECK))
						{
							playerNetworkCardList.Add(new NetworkCardInfo(card_info.UID, card_info.SysID));
						}
						
						foreach(CardInfo card_info in player.Deck.GetHero())
						{
							playerNetworkCardList.Add(new NetworkCardInfo(card_info.UID, card_info.SysID));
						}
					}
					else
					{
						Debug.LogError("invalid playerList count : " + playerList.Count);
					}
					// Clears the reconnect allowance and stamps the sync start before the wait
					// state, so IsSyncTimeOut measures from this moment.
					m_ReconnectTime = 0.0f;
					m_SyncStartTime = Time.realtimeSinceStartup;
					m_State = STATE.DECK_SYNC_WAIT;
					break;
				case STATE.DECK_SYNC_WAIT:
					break;
				case STATE.SLEEVE_SYNC:
					break;
				case STATE.SLEEVE_SYNC_WAIT:
					break;
				case STATE.EFFECT_SYNC:
					// Same timing setup as DECK_SYNC: reset the reconnect allowance and stamp
					// m_SyncStartTime before entering the wait state.
					m_ReconnectTime = 0.0f;
					m_SyncStartTime = Time.realtimeSinceStartup;
					m_State = STATE.EFFECT_SYNC_WAIT;
					break;
				case STATE.EFFECT_SYNC_WAIT:
					break;
				case STATE.CARD_LOAD:
					// The item preload starts only after the card preload reports finished, so the
					// two loads run one after the other, never at the same time.
					if(BattleResource.Instance.IsPreCardLoadFinish())
					{
						BattleResource.Instance.PreItemLoadStart();
						m_State = STATE.ITEM_LOAD;
					}
					break;
				case STATE.ITEM_LOAD:
					// Field.Init runs only after both cards and items are loaded. From this point
					// ScreenSizeUpdate also relayouts the Field, but only once
					// m_Field.isInitilized is true.
					if(BattleResource.Instance.IsPreItemLoadFinish())
					{
						m_Field.Init(null);
						m_Field.UpdateLayout (m_ScreenSizeType);
						m_State = STATE.BGM_WAIT;
					}
					break;
				case STATE.BGM_WAIT:
					// Waits for the sound manager to report ready before any BGM is played. The
					// play ID is stored in Setting.Instance.m_BattleBgmPlayID.
					if(DSM.IsReady())
					{
						if(Setting.Instance.m_IsTutorial)
						{
							// These three tutorial stages start with the evolution BGM and call
							// SetEvolutionAfterAnim on the Field. m_IsEvolutionBgm records that
							// this track is playing; every other battle plays the normal battle
							// track.
							if(Setting.Instance.m_TutorialStage == TutorialStage.Beginner2 ||
							   Setting.Instance.m_TutorialStage == TutorialStage.Intermediate1 ||
							   Setting.Instance.m_TutorialStage == TutorialStage.Intermediate2)
							{
								Field.Instance.SetEvolutionAfterAnim();
								Setting.Instance.m_BattleBgmPlayID = DSM.Play("BGM", "48_kakuseiBGM");
								Setting.Instance.m_IsEvolutionBgm = true;
							}
							else
							{
								Setting.Instance.m_BattleBgmPlayID = DSM.Play("BGM", "01_battle01");
							}
						}
						else
						{
						Setting.Instance.m_BattleBgmPlayID = DSM.Play("BGM", "01_battle01");
						}

						// Setting CUTIN_WAIT before starting the coroutines stops BGM_WAIT from
						// running again on the next frame. The player's cut-in loads first, its
						// callback starts the enemy's, and only the enemy's callback starts the
						// fade and moves to IN.
						m_State = STATE.CUTIN_WAIT;
						StartCoroutine(CutInLoad(Defines.PLAYER.PLAY, ()=>{
							m_State = STATE.CUTIN_WAIT;
							StartCoroutine(CutInLoad(Defines.PLAYER.ENEMY_1, ()=>{
								DontDestroyManager.m_CanvasFade.StartFade(true, 0.2f);
								m_State = STATE.IN;
							}));
						}));
					}
					break;
				case STATE.IN:
					// MAIN begins only after the fade started in the cut-in callback has finished.
					if(DontDestroyManager.m_CanvasFade.IsFade()==false)
					{
						m_State = STATE.MAIN;
					}
					break;
				case STATE.MAIN:
					// Field.Update drives the whole battle and returns NONE while it continues.
					// Any other end state starts a 0.2 second fade and moves to OUT, where the
					// value picks the next scene.
					m_EndState = m_Field.Update();
					if(m_EndState != Field.END_STATE.NONE)
					{
						DontDestroyManager.m_CanvasFade.StartFade(false, 0.2f);
						m_State = STATE.OUT;
					}
					break;
				case STATE.LEAVE_ROOM:
					// Stays in LEAVE_ROOM until completeLeaveRoom sets m_IsLeaveRoom, then enters
					// the error path with is_resume_out set.
					if(m_IsLeaveRoom)
					{
						NetworkError(true);
						break;
					}
					break;
				case STATE.NETWORK_ERROR_CONNECT:
					// With no battle type there is nothing to report, so the scene leaves directly
					// through OUT.
					if(Setting.Instance.m_BattleType == GameDefine.BATTLE_TYPE.NONE)
					{
						m_State = STATE.OUT;
						break;
					}
					// Defaults to "lose", so NONE and PLAYER_DISCONNECT both report a loss; only
					// OTHER_DISCONNECT reports "win".
					string result_str = "lose";
					switch(m_NetworkErrorType)
					{
						case NETWORK_ERROR_TYPE.PLAYER_DISCONNECT:
							result_str = "lose";
							break;
						case NETWORK_ERROR_TYPE.OTHER_DISCONNECT:
							result_str = "win";
							break;
						default:
							break;
					}
					
					// Any order type other than the two listed is sent as "unknown".
					string order_type = "unknown";
					switch(m_Field.GetOrderType())
					{
						case Field.ORDER_TYPE.PLAY_FIRST:
							order_type = "play_first";
							break;
						case Field.ORDER_TYPE.DRAW_FIRST:
							order_type = "draw_first";
							break;
					}
					
					// Whole seconds since the battle started, rounded half away from zero: 12.5
					// seconds becomes 13, and 12.4 becomes 12.
					int battle_time = (int)System.Math.Round((Time.realtimeSinceStartup - Setting.Instance.m_StartBattleTime), System.MidpointRounding.AwayFromZero);
					
					//それぞれの戦績とバトル続行回数更新
					Dictionary<string, string> param = ConnectBattleFinish.CreateRequest(Setting.Instance.m_BattleID[0],
						                                                                  Setting.Instance.m_BattleID[1],
					                                                                      result_str, 
											                                             	  battle_time,
					                                                                      (result_str == "lose" ? "disconnect" : "disconnect_draw"),
											                                                  m_Field.GetNowTurn().ToString(),
											                                                  Setting.Instance.m_PauseCount.ToString(),
											                                                  order_type);
					
					// The reason string pairs with the result: "lose" is sent as "disconnect" and
					// "win" as "disconnect_draw". The turn number, the pause count from
					// OnApplicationPause and the order type go with it as strings.
					new ConnectBattleFinish(Setting.Instance.m_BattleType, param, (connect, response)=>{
						if(response.result)
						{
							// On success a win is recorded first, then the same response JSON is
							// parsed into the four result objects in Setting, each cleared before
							// parsing. The error sound plays and the scene moves to OUT, where
							// m_EndState is ERROR whenever NetworkError started this path.
							if(result_str == "win")
							{
								Defines.WinPlayerSet();
							}
							
							Setting.Instance.m_FinishRewardData.Clear();
	                        Setting.Instance.m_FinishRewardData.ParseJson(response.dataJson);
							
							Setting.Instance.m_RankUpRewardData.Clear();
							Setting.Instance.m_RankUpRewardData.ParseJson(response.dataJson);
							
							Setting.Instance.m_BeforeBattleRankData.Clear();
							Setting.Instance.m_BeforeBattleRankData.ParseJson(response.dataJson);	
							
							Setting.Instance.m_TournamentFinishData.Clear ();
							Setting.Instance.m_TournamentFinishData.ParseJson (response.dataJson);
							DSM.Play("SE", "19_error");
							m_State = STATE.OUT;
						}
						else
						{
							// On failure an error dialog opens. Pressing OK sets the state back to
							// NETWORK_ERROR_CONNECT, so the whole request is rebuilt and sent
							// again; if m_IsDisconnected is true, the retry reports a loss.
							Debug.LogWarning("ConnectBattleFinish error:" + response.error);
							Field.Instance.m_Parent.OpenErrorDialog(response.error, ()=>{
								if(m_IsDisconnected)
								{
									m_NetworkErrorType = NETWORK_ERROR_TYPE.PLAYER_DISCONNECT;
								}
								m_State = STATE.NETWORK_ERROR_CONNECT;
							});
						}
					});
					// Moved to the wait state at once, so only one request is in flight per entry;
					// only the callback above moves the state on.
					m_State = STATE.NETWORK_ERROR_CONNECT_WAIT;
					break;

				case STATE.NETWORK_ERROR:
                    break;
				case STATE.OUT:
					// Waits for any running fade to finish, then releases battle resources and
					// stops all audio before a scene load tears this object down.
					if(DontDestroyManager.m_CanvasFade.IsFade()==false)
					{
						BattleResource.Instance.Destroy();
						DSM.StopAll();
						// Each end state maps to a scene and, for the menu, a starting state. An
						// end state with no case here loads nothing and leaves the scene sitting
						// in OUT.
						switch(m_EndState)
						{
							case Field.END_STATE.TOURNAMENT:
								MenuSceneMain.SetStartState(MenuSceneMain.MenuState.TournamentTop);
								Application.LoadLevel("MenuScene");
								break;
							case Field.END_STATE.TUTORIAL:
								TutorialApplication.OnExitTutorialProc();
								MenuSceneMain.SetStartState(MenuSceneMain.MenuState.BattleTop);
								Application.LoadLevel("MenuScene");
								break;
							case Field.END_STATE.TUTORIAL_CLEAR:
								TutorialApplication.OnClearTutorialProc();
								MenuSceneMain.SetStartState(MenuSceneMain.MenuState.BattleTop);
								Application.LoadLevel("MenuScene");
								break;
							case Field.END_STATE.TUTORIAL_NEXT:
								// Raising the chapter before reloading BattleScene is what makes
								// CreateTutorialDeck pick the non-zero-chapter lists on the next
								// load for the Intermediate stages.
								Setting.Instance.m_TutorialChapter++;
								TutorialApplication.OnNextTutorialProc();
								Application.LoadLevel("BattleScene");
								break;
							case Field.END_STATE.RESULT:
								MenuSceneMain.SetStartState(MenuSceneMain.MenuState.BattleResult);
								Application.LoadLevel("MenuScene");
								break;
							case Field.END_STATE.ERROR:
								// Error exits go back to the tournament top for tournament battles
								// and to the battle result screen for all others.
								if(Setting.Instance.m_BattleType == BATTLE_TYPE.TOURNAMENT)
								{
									MenuSceneMain.SetStartState(MenuSceneMain.MenuState.TournamentTop);
								}
								else
								{
									MenuSceneMain.SetStartState(MenuSceneMain.MenuState.BattleResult);
								}
								Application.LoadLevel("MenuScene");
								break;
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// Runs after every Update, so a resize made during this frame is laid out before it is
		/// rendered.
		/// </summary>
		void LateUpdate()
		{
			ScreenSizeUpdate();
		}
			
		private Vector2 m_ScreenSizeOld;
		private SCREEN_SIZE_TYPE m_ScreenSizeType;
		/// <summary>
		/// Acts only when the pixel size changed since the last check. It recomputes the aspect
		/// bucket and then relayouts the field UI and fill canvas when they exist, and the Field
		/// itself only after Field.Init has run.
		/// </summary>
		void ScreenSizeUpdate()
		{
			if(m_ScreenSizeOld.x != Screen.width ||
			   m_ScreenSizeOld.y != Screen.height)
			{
				m_ScreenSizeOld = new Vector2(Screen.width, Screen.height);
				UpdateScreenSizeType();
				if(m_Field != null && m_Field.m_FieldUI != null) {
					m_Field.m_FieldUI.UpdateLayout(m_ScreenSizeType);
				}
				if(m_FillCanvas != null) {
					m_FillCanvas.UpdateLayout(m_ScreenSizeType);
				}
				if(m_Field.isInitilized)
				{
					m_Field.UpdateLayout(m_ScreenSizeType);
				}
			}
		}
		
		/// <summary>
		/// Refreshes the chess clock and then decides whether an error dialog may be shown. It
		/// returns false while Setting.m_IsJudege is set, and false in non-PvP battles once the
		/// player's clock or the Field reports a timeout. Otherwise, and whenever no Field exists,
		/// it returns true.
		/// </summary>
		bool IsEnableErrorDialog()
		{
			if(m_Field != null)
			{
				ChessClock.Instance.ClockUpdate();
				if(Setting.Instance.m_IsJudege)
				{
					return false;
				}
				if(ChessClock.Instance.IsTimeOut(Defines.PLAYER.PLAY) ||
					m_Field.GetTimeoutType() != Field.TIMEOUT_TYPE.NONE)
				{
					if(m_isPvp == false)
					{
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Enters the error path from any state. The current state is kept in m_ErrState,
		/// m_EndState is set to ERROR so that OUT routes to the error scenes, and the next Update
		/// sends the finish request.
		/// </summary>
		void NetworkError(bool is_resume_out = false)
		{
			m_ErrState = m_State;
			m_IsResumeOut = is_resume_out;
			m_EndState = Field.END_STATE.ERROR;
			m_State = STATE.NETWORK_ERROR_CONNECT;
		}

		void ForceWinPvp()
		{
		}
		
		int GetForceWinner()
		{
			return -1;
		}

		/// <summary>
		/// Undoes Awake's sound setup: audio is stopped before the Field is destroyed, and both
		/// banks loaded in Awake are then cleared.
		/// </summary>
		void OnDestroy()
		{
			DSM.StopAll();			
			m_Field.Destroy();
			DSM.ClearBank("SE");
			DSM.ClearBank("BGM");
			Debug.Log("OnDestroy");
		}

        /// <summary>
        /// Opens a modal OK dialog under TopCanvas at the system sort order. comp_func, if given,
        /// runs before the dialog closes, and the dialog object is destroyed only after its close
        /// finishes.
        /// </summary>
        public void OpenErrorDialog(string text, System.Action comp_func) {

            GameObject go = GameObject.Instantiate(m_CanvasDialogPrefab);
            go.transform.SetParent(m_TopCanvas.transform, false);
			CanvasDialog canvas_dialog = go.GetComponent<CanvasDialog>();
			canvas_dialog.SetSortingLayer("Top");
			canvas_dialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);
			canvas_dialog.Init(text, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.LARGE);
			canvas_dialog.AddFade();
			canvas_dialog.Open();
			// The callback runs first, so state changes it makes, such as the retry in
			// NETWORK_ERROR_CONNECT, take effect while the close is still running.
			canvas_dialog.SetOnClickProc(()=>{
				if(comp_func != null)
				{
					comp_func();
				}
				canvas_dialog.Close(()=>{
					Destroy(canvas_dialog.gameObject);
				});
			});
			// Puts the dialog and all its children on the "Top" layer that the TopCanvas setup
			// uses.
			UtilityFunc.SetLayerRecursively(canvas_dialog.gameObject, LayerMask.NameToLayer("Top"));
		}

		/// <summary>
		/// Rebuilds a deck from a flat network list laid out as Defines.DECK_NUM deck entries
		/// followed by the heroes. Only SysIDs are copied here; the four-argument CreateDeck then
		/// stamps fresh local UIDs. The list must hold at least DECK_NUM plus hero_card.Length
		/// entries.
		/// </summary>
		void CreateDeck(ref List<CardInfo> card_list, ref CardInfo[] hero_card, int _playerId, Defines.PLAYER _playerType, List<NetworkCardInfo> network_cardList)
		{
			card_list.Clear();
			for(int i=0; i<Defines.DECK_NUM; ++i)
			{
				CardInfo card_info = new CardInfo();
				card_info.SysID = network_cardList[i].SysID;
				card_list.Add(card_info);
			}

			for(int i=0; i<hero_card.Length; ++i)
			{
				CardInfo card_info = new CardInfo();
				// Heroes start right after the deck block: with a two-slot hero array they come
				// from indices DECK_NUM and DECK_NUM + 1.
				card_info.SysID = network_cardList[i+Defines.DECK_NUM].SysID;
				hero_card[i] = card_info;
			}
			
			CreateDeck(ref card_list, ref hero_card, _playerId, _playerType);
		}

        /// <summary>
        /// Builds a deck from mission data for the AI side. Each entry is expanded num times into
        /// card_list, but only for cards CardTable marks as deck cards. CreateDeck then assigns
        /// UIDs and positions. If no entry passes IsDeckCard, card_list stays empty and CreateDeck
        /// replaces both the deck and the heroes with its fixed default list.
        /// </summary>
        void MissionCreateDeck( ref List<CardInfo> card_list, ref CardInfo[] hero_card, int _playerId, Defines.PLAYER _playerType, List<AICardScoreData> mission_cardList )
        {
            card_list.Clear();
            for(int card_i=0; card_i<mission_cardList.Count; card_i++) {
                // An entry with num 3 for a deck card adds three separate CardInfo objects with
                // the same SysID, which later get three distinct UIDs.
                for(int num_i=0; num_i<mission_cardList[card_i].num; num_i++) {
                    CardInfo card_info = new CardInfo();
                    card_info.SysID = mission_cardList[card_i].sys_id;
                    M_card card = CardTable.Get( card_info.SysID );
                    if(CardTable.IsDeckCard( card ) ) {
                        card_list.Add(card_info);
                    }
                }
            }
            // Heroes are the entries whose card_type_id is "1", placed in list order. Each such
            // entry fills one slot however large its num is, so the mission must not list more of
            // them than hero_card has slots.
            int iHeroIndex = 0;
            for(int i=0; i<mission_cardList.Count; i++) {
                CardInfo card_info = new CardInfo();
                card_info.SysID = mission_cardList[i].sys_id;
                M_card card = CardTable.Get( card_info.SysID );
                if(card.card_type_id == "1") {
	                hero_card[iHeroIndex++] = card_info;
                }
            }
            
            CreateDeck( ref card_list,ref hero_card, _playerId, _playerType );
        }

        /// <summary>
        /// Same steps as the overload above, applied to the player's score data type instead of the
        /// AI's.
        /// </summary>
        void MissionCreateDeck( ref List<CardInfo> card_list, ref CardInfo[] hero_card, int _playerId, Defines.PLAYER _playerType, List<PlayerCardScoreData> mission_cardList )
        {
            card_list.Clear();
            for(int card_i=0; card_i<mission_cardList.Count; card_i++) {
                for(int num_i=0; num_i<mission_cardList[card_i].num; num_i++) {
                    CardInfo card_info = new CardInfo();
                    card_info.SysID = mission_cardList[card_i].sys_id;
                    M_card card = CardTable.Get( card_info.SysID );
                    if(CardTable.IsDeckCard( card ) ) {
                        card_list.Add(card_info);
                    }
                }
            }
            int iHeroIndex = 0;
            for(int i=0; i<mission_cardList.Count; i++) {
                CardInfo card_info = new CardInfo();
                card_info.SysID = mission_cardList[i].sys_id;
                M_card card = CardTable.Get( card_info.SysID );
                if(card.card_type_id == "1") {
	                hero_card[iHeroIndex++] = card_info;
                }
            }
            
            CreateDeck( ref card_list,ref hero_card, _playerId, _playerType );
        }

		/// <summary>
		/// Finishes a deck whose entries hold only SysIDs. Deck cards get consecutive UIDs and
		/// PosIndex values, and all hero slots share a single UID. An empty list is replaced by the
		/// fixed default deck instead.
		/// </summary>
		void CreateDeck(ref List<CardInfo> card_list, ref CardInfo[] hero_card, int _playerId, Defines.PLAYER _playerType)
		{
			if(card_list.Count > 0)
			{
				int pos_index = 0;
				for(int i=0; i<card_list.Count; ++i)
				{
					CardInfo card = card_list[i];
					M_card m_card = CardTable.Get(card.SysID);
					if(CardTable.IsDeckCard(m_card))
					{
						// Entries that fail IsDeckCard stay in the list with their fields
						// untouched and use neither a UID nor a PosIndex. Example: with m_CardUID
						// at 1 and three deck cards, the UIDs are 1, 2 and 3 and the PosIndex
						// values 0, 1 and 2.
						card.UID = m_CardUID++;
						card.Position = CardInfo.POSITION.DECK;
						card.PosIndex = pos_index++;
						card.PlayerType = _playerType;
						card.PlayerID = _playerId;
						card.ParamReset();
					    SkillList.CreateSkillList(ref card);
					}
				}

				// Every hero slot takes the same current m_CardUID, and the counter moves on only
				// once after the loop. Continuing the example, both heroes get UID 4 and the
				// counter ends at 5.
				for(int i=0; i<hero_card.Length; ++i)
				{
					CardInfo card = hero_card[i];
					card.UID = m_CardUID;
					card.Position = CardInfo.POSITION.HERO;
					card.PlayerType = _playerType;
					card.PlayerID = _playerId;
					card.ParamReset();
					SkillList.CreateSkillList(ref card);
				}
				++m_CardUID;

			}
			else
			{
				// Fixed fallback deck. AddCardList numbers each copy from m_CardUID in listing
				// order, and CreateDefaultDeck keeps the first Defines.DECK_NUM deck entries and
				// the hero entries.
				List<NetworkCardInfo> deckCardInfoList = new List<NetworkCardInfo>();
				List<NetworkCardInfo> heroCardInfoList = new List<NetworkCardInfo>();

				AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 3);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 4);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);
				AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 4);
				AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);
				AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);

				CreateDefaultDeck (_playerId, _playerType, ref card_list, ref hero_card, ref deckCardInfoList, ref heroCardInfoList);
				Debug.Log("Set Default DeckList");
			}
		}

		/// <summary>
		/// Builds one side's tutorial deck from fixed lists chosen by tutorial stage, by chapter
		/// for the Intermediate stages, and by the selected deck or stage in free battle. It also
		/// sets that side's effect ID in Setting. The player side writes m_EffectID[0] and the
		/// enemy side m_EffectID[1], and CreateDefaultDeck turns the lists into CardInfo objects.
		/// </summary>
		void CreateTutorialDeck(ref List<CardInfo> card_list, ref CardInfo[] hero_card, int _playerId, Defines.PLAYER _playerType)
		{
			List<NetworkCardInfo> deckCardInfoList = new List<NetworkCardInfo>();
			List<NetworkCardInfo> heroCardInfoList = new List<NetworkCardInfo>();
			
			// The deck list is cleared and the hero slots nulled first, so nothing from a previous
			// battle's Setting data survives; CreateDefaultDeck fills the hero slots again.
			card_list.Clear();
			for(int i=0; i<hero_card.Length; ++i)
			{
				hero_card[i] = null;
			}
			
			if(_playerType == Defines.PLAYER.PLAY)
			{
				// Default effect for the player side; some stages below overwrite it after this
				// line.
				Setting.Instance.m_EffectID[0] = "1";
				switch(Setting.Instance.m_TutorialStage)
				{
				    case TutorialStage.Beginner1:
					{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//傷
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 4);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 1);	//破★ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//破★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 1);	//集中Ⅲ ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 1);	//★超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 1);	//集中Ⅰ 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//羽化 ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//羽化ロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 4);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 4);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);	//★はピッコロ仲間世界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 3);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 4);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 3);	//★はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 3);	//★勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 3);	//は怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 2);	//はお茶メンバー界
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
					} break;
						
					case TutorialStage.Beginner2:
					{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 1);	//羽化 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//★勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 1);	//破★ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//破★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//検集中Ⅳきる作 ン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//破★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//★ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 1);	//羽化 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//★はピッコロ
						
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 3);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 3);	//★はピッコロ界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 2);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 3);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 2);	//★はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 3);	//★勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 3);	//は怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 4);	//はお茶メンバー界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 2);	//集中Ⅰ 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
					} break;
						
					case TutorialStage.Beginner3:
					{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//傷勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 1);	//★超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 1);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//☆集中Ⅳきる能円書 ンン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//★勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//<ブロリー★ギネス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 1);	//集中Ⅰ 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//円書かない
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//メンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//破★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 1);	//は超サイヤ人形状3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//人同じ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 1);	//集中Ⅲ ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 1);	//形状超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//僕勇
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 1);	//集中Ⅲ ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//は界 ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 1);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 1);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 3);	//はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 3);	//落★ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//偉ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//傷
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 4);	//★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 4);	//はお茶メンバー世界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 2);	//集中Ⅰ 悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
					} break;
						
					case TutorialStage.Intermediate1:
					{
						// Chapter 0 and later chapters use different lists; m_TutorialChapter goes
						// up when OUT handles TUTORIAL_NEXT and reloads this scene.
						if(Setting.Instance.m_TutorialChapter == 0)
						{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 1);	//王セ世界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//は人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 1);	//界 ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//集中Ⅳきる ししンン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 1);	//破★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 4);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);	//は人ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 3);	//はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 3);	//孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);	//破★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);	//★はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 3);	//★怒ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 3);	//界メンバー 世界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);	//集中Ⅰ 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						}
						else
						{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 1);	//王ピッコロ界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 1);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//集中Ⅳきる ししンン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//破★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 2);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 2);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 2);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);	//破★ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);	//破★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);	//★はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 2);	//★は孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 3);	//王界仲間界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);	//集中Ⅰ 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						}
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);		//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);		//ヒーロー孫悟飯
					} break;
					
					case TutorialStage.Intermediate2:
					{
						if(Setting.Instance.m_TutorialChapter == 0)
						{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//人ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 1);	//界 世界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//<ブロリー★ギネス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 1);	//僕はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//検集中Ⅳきる作 ン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//破★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 3);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 3);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 2);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 3);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 3);	//★はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 2);	//は孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 3);	//▼界仲間界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);	//羽化 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						}
						else
						{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//★ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//破★孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//形状超サイヤ人形状3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//メンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 1);	//王界仲間界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//円★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//円★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 1);	//羽化 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//は人ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 1);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//★超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 2);	//で人ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//★はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 4);	//★は孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//は人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 3);	//▼界仲間界
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 3);	//羽化 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 1);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//☆集中Ⅳきる能円書 ンン
						}
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
					} break;
					
					// These three stages share one player list, and it matches the free-battle
					// default deck further down.
					case TutorialStage.Advanced:
					case TutorialStage.Additional_Mission1:
					case TutorialStage.Additional_Mission3:
					{
						AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);	//集中Ⅰ 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);	//集中Ⅱ ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//☆集中Ⅳきる能円書 ンン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 4);	//はメンバー 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//形状超サイヤ人2 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);	//は人ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 3);	//はピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);	//はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);	//はブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);	//★ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);	//★はベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 4);	//怒つ拳 孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//はサイ人ブロリー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 4);	//▼界仲間世界
						AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
					} break;

					// Heroes are added before the deck cards here, so they take the lowest UIDs.
					// With m_CardUID at 1 the heroes use 1 and 2 and the deck starts at 3, and
					// CreateDefaultDeck then gives both hero slots UID 1.
					case TutorialStage.Additional_Mission2:
					{
						Setting.Instance.m_EffectID[0] = "9";
						AddCardList(ref heroCardInfoList, ref m_CardUID, "134", 1);	//UGヒーロー 孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID,"135", 1);	//UGヒーロー ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "136", 1);	//0-178　G　スーパー操作代理　ゴジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "137", 1);	//０－１２８　AAA　スーパー操作代理　ゴテンクス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "138", 2);	//０－５９　スペシャル　悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "139", 2);	//０－６３　スペシャル　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "140", 2);	//０－６７　スペシャル　トンクス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "141", 2);	//０－５６　スペシャル　ゴジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "142", 2);	//０－３１　フレンズ　孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "143", 2);	//０－３８　フレンズ　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "144", 2);	//T-207　W　ドラゴンボールZ　No.3　強敵たち
						AddCardList(ref deckCardInfoList, ref m_CardUID, "145", 2);	//B30-168　G　ドラゴンボールZ　決意は感動のかなた
						AddCardList(ref deckCardInfoList, ref m_CardUID, "123", 4);	//0-157　フレンズ　クリリンT
						AddCardList(ref deckCardInfoList, ref m_CardUID, "125", 4);  //0-167　フレンド　ヤムチャ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "146", 4);	//B30-060　イベント　孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "147", 4);	//B30-066　イベント　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "148", 4);	//B30-044　フレンド　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "149", 4);	//B30-091　三年後！フリーザ軍、襲来！の巻　決闘　悟飯
						AddCardList(ref deckCardInfoList, ref m_CardUID, "150", 4);	//ブルマ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "151", 4);	//ドラゴンボール
					} break;
					case TutorialStage.Additional_FreeBattle:
					{
						// Any deck selection not listed falls through to the same list as
						// FreeBattleDeck.Goku.
						switch(TutorialApplication.SelectDeck)
						{
							default:
							case FreeBattleDeck.Goku:
							{
								AddCardList(ref deckCardInfoList, ref m_CardUID, "129", 4);	//集中Ⅰ 悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "130", 2);	//集中Ⅱ ピッコロ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "131", 2);	//集中Ⅲ ブロリー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "132", 1);	//集中Ⅳ ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "133", 1);	//☆集中Ⅳきる能円書 ンン
								AddCardList(ref deckCardInfoList, ref m_CardUID, "41", 4);	//はメンバー 悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 2);	//形状超サイヤ人2 悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "43", 3);	//は超サイヤ人3 悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 4);	//は人ピッコロ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 3);	//はピッコロ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "48", 4);	//はベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 2);	//はブロリー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 4);	//★ブロリー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "54", 4);	//★はベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 4);	//怒つ拳 孫悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "62", 2);	//はサイ人ブロリー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "63", 4);	//▼界仲間世界
								AddCardList(ref heroCardInfoList, ref m_CardUID, "127", 1);	//ヒーロー孫悟空
								AddCardList(ref heroCardInfoList, ref m_CardUID, "128", 1);	//ヒーロー孫悟飯
							} break;
							case FreeBattleDeck.Blory:
							{
								Setting.Instance.m_EffectID[0] = "9";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "134", 1);	//UGヒーロー 孫悟空
								AddCardList(ref heroCardInfoList, ref m_CardUID,"135", 1);	//UGヒーロー ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "136", 1);	//0-178　G　スーパー操作代理　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "137", 1);	//０－１２８　AAA　スーパー操作代理　ゴテンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "138", 2);	//０－５９　スペシャル　悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "139", 2);	//０－６３　スペシャル　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "140", 2);	//０－６７　スペシャル　トンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "141", 2);	//０－５６　スペシャル　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "142", 2);	//０－３１　フレンズ　孫悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "143", 2);	//０－３８　フレンズ　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "144", 2);	//T-207　W　ドラゴンボールZ　No.3　強敵たち
								AddCardList(ref deckCardInfoList, ref m_CardUID, "145", 2);	//B30-168　G　ドラゴンボールZ　決意は感動のかなた
								AddCardList(ref deckCardInfoList, ref m_CardUID, "123", 4);	//0-157　フレンズ　クリリンT
								AddCardList(ref deckCardInfoList, ref m_CardUID, "125", 4);  //0-167　フレンド　ヤムチャ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "146", 4);	//B30-060　イベント　孫悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "147", 4);	//B30-066　イベント　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "148", 4);	//B30-044　フレンド　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "149", 4);	//B30-091　三年後！フリーザ軍、襲来！の巻　決闘　悟飯
								AddCardList(ref deckCardInfoList, ref m_CardUID, "150", 4);	//ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "151", 4);	//ドラゴンボール
							} break;
							case FreeBattleDeck.KingVegeta:
							{
								Setting.Instance.m_EffectID[0] = "11";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "168", 1);	//RVUGヒーロー 孫悟空
								AddCardList(ref heroCardInfoList, ref m_CardUID, "169", 1);	//RVUGヒーロー ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 4);	//はフレンズ ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "164", 4);	//ベジータチェンジャー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "170", 2);	//スペシャル　悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "171", 2);	//スペシャル　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "172", 1);	//スペシャル　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "173", 1);	//スペシャル　ゴテンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "174", 2);	//フレンズ　ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "175", 4);	//ゆでたまご
								AddCardList(ref deckCardInfoList, ref m_CardUID, "176", 4);
								AddCardList(ref deckCardInfoList, ref m_CardUID, "177", 4);
								AddCardList(ref deckCardInfoList, ref m_CardUID, "178", 2);	//ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "179", 4);	//わあ！ブルマだ！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "180", 4);	//キ、キミは！？
								AddCardList(ref deckCardInfoList, ref m_CardUID, "181", 4);	//結婚！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "182", 4);	//心が通い合う
								AddCardList(ref deckCardInfoList, ref m_CardUID, "183", 4);	//ドラゴンボール
							} break;
						}
					} break;
				}
			}
			else
			{
				// Default effect for the enemy side; some stages below overwrite it.
				Setting.Instance.m_EffectID[1] = "1";
				switch(Setting.Instance.m_TutorialStage)
				{
				    case TutorialStage.Beginner1:
					{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "1", 1);	//孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "2", 1);	//孫悟飯
						AddCardList(ref deckCardInfoList, ref m_CardUID, "16", 1);	//舞空術
						AddCardList(ref deckCardInfoList, ref m_CardUID, "25", 3);	//進化後が始まるよズノト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "20", 1);	//努力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 1);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "22", 1);	//父と子の超パーム
						// CreateDefaultDeck keeps only the first Defines.DECK_NUM deck entries in
						// list order, so entries near the top are the ones certain to be used, and
						// a large trailing count matters only up to that size.
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 41);	//ワンタイトル獲得
					} break;
					
					case TutorialStage.Beginner2:
					{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "34", 1);	//ベジータ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "35", 1);	//ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "46", 1);	//勇気
						AddCardList(ref deckCardInfoList, ref m_CardUID, "51", 1);	//気合砲
						AddCardList(ref deckCardInfoList, ref m_CardUID, "57", 1);	//サターンボンバー2
						AddCardList(ref deckCardInfoList, ref m_CardUID, "47", 1);	//決意の勇者
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//必殺技
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 1);	//ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "45", 1);	//1Dの全感覚
						AddCardList(ref deckCardInfoList, ref m_CardUID, "57", 1);	//サターンボンバー2
						AddCardList(ref deckCardInfoList, ref m_CardUID, "52", 42);	//ベジータ
					} break;
						
					case TutorialStage.Beginner3:
					{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "5", 1);	//フリーザ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "6", 1);	//セル
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "16", 1);	//舞空術
						AddCardList(ref deckCardInfoList, ref m_CardUID, "16", 1);	//舞空術
						AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 1);	//神の宣告
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 1);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "23", 1);	//戻ったな悟空ピクト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "25", 1);	//進化後が始まるよズノト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "25", 1);	//進化後が始まるよズノト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "20", 1);	//努力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 1);	//間注目期待アロサン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "20", 1);	//努力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 1);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "22", 1);	//父と子の超パーム
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "17", 1);	//スカウター
						AddCardList(ref deckCardInfoList, ref m_CardUID, "17", 1);	//スカウター
						AddCardList(ref deckCardInfoList, ref m_CardUID, "14", 1);	//友
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 2);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "12", 4);	//かめはめ波
						AddCardList(ref deckCardInfoList, ref m_CardUID, "14", 1);	//友
						AddCardList(ref deckCardInfoList, ref m_CardUID, "16", 2);	//舞空術
						AddCardList(ref deckCardInfoList, ref m_CardUID, "17", 2);	//スカウター
						AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 2);	//神の宣告
						AddCardList(ref deckCardInfoList, ref m_CardUID, "20", 2);	//努力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "21", 4);	//華麗なる脱出
						AddCardList(ref deckCardInfoList, ref m_CardUID, "22", 3);	//父と子の超パーム
						AddCardList(ref deckCardInfoList, ref m_CardUID, "23", 3);	//戻ったな悟空ピクト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "25", 2);	//進化後が始まるよズノト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 2);	//ワンタイトル獲得
					} break;
					
					case TutorialStage.Intermediate1:
					{
						if(Setting.Instance.m_TutorialChapter == 0)
						{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "66", 1);	//悟空＆ベジータ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "67", 1);	//ピッコロ＆悪の魔術師ミュウ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "71", 1);	//オルブレイザー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "71", 1);	//オルブレイザー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "87", 1);	//マシンの起動
						AddCardList(ref deckCardInfoList, ref m_CardUID, "42", 1);	//超サイヤ人2
						AddCardList(ref deckCardInfoList, ref m_CardUID, "71", 1);	//オルブレイザー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "71", 45);	//オルブレイザー
						}
						else
						{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "1", 1);	//孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "2", 1);	//孫悟飯
						AddCardList(ref deckCardInfoList, ref m_CardUID, "14", 1);	//友
						AddCardList(ref deckCardInfoList, ref m_CardUID, "17", 1);	//スカウター
						AddCardList(ref deckCardInfoList, ref m_CardUID, "20", 1);	//努力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "23", 1);	//戻ったな悟空ピクト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "25", 1);	//進化後が始まるよズノト
						AddCardList(ref deckCardInfoList, ref m_CardUID, "26", 1);	//試合開始
						AddCardList(ref deckCardInfoList, ref m_CardUID, "24", 1);	//人造人間計画
						AddCardList(ref deckCardInfoList, ref m_CardUID, "14", 1);	//友
						AddCardList(ref deckCardInfoList, ref m_CardUID, "17", 1);	//スカウター
						AddCardList(ref deckCardInfoList, ref m_CardUID, "22", 1);	//父と子の超パーム
						AddCardList(ref deckCardInfoList, ref m_CardUID, "12", 1);	//かめはめ波
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 37);	//ワンタイトル獲得
						}
					} break;
						
					case TutorialStage.Intermediate2:
					{
						if(Setting.Instance.m_TutorialChapter == 0)
						{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "34", 1);	//ベジータ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "35", 1);	//ピッコロ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "30", 1);	//ガッツポーズ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 1);	//ワンタイトル獲得
						AddCardList(ref deckCardInfoList, ref m_CardUID, "58", 1);	//孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "46", 1);	//勇気
						AddCardList(ref deckCardInfoList, ref m_CardUID, "50", 1);	//必殺技
						AddCardList(ref deckCardInfoList, ref m_CardUID, "51", 1);	//気合砲
						AddCardList(ref deckCardInfoList, ref m_CardUID, "51", 1);	//気合砲
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 1);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "9", 1);	//超サイヤ人
						AddCardList(ref deckCardInfoList, ref m_CardUID, "27", 40);	//ワンタイトル獲得
						}
						else
						{
						AddCardList(ref heroCardInfoList, ref m_CardUID, "66", 1);	//悟空＆ベジータ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "67", 1);	//ピッコロ＆悪の魔術師ミュウ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "89", 1);	//リターンマッチⅡ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "84", 1);	//アメリカンドリーム
						AddCardList(ref deckCardInfoList, ref m_CardUID, "89", 1);	//リターンマッチⅡ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "89", 1);	//リターンマッチⅡ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "89", 1);	//リターンマッチⅡ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "85", 1);	//ソウルトライアム
						AddCardList(ref deckCardInfoList, ref m_CardUID, "86", 1);	//無の洗礼
						AddCardList(ref deckCardInfoList, ref m_CardUID, "87", 1);	//マシンの起動
						AddCardList(ref deckCardInfoList, ref m_CardUID, "73", 1);	//力の修行
						AddCardList(ref deckCardInfoList, ref m_CardUID, "71", 41);	//オルブレイザー
						}
					} break;
					
					case TutorialStage.Advanced:
					{
						Setting.Instance.m_EffectID[1] = "5";
						AddCardList(ref heroCardInfoList, ref m_CardUID, "95", 1);	//ピッコロ＆独おっ△ー
						AddCardList(ref heroCardInfoList, ref m_CardUID, "96", 1);	//悟空＆ベジータ＆バーダック
						AddCardList(ref deckCardInfoList, ref m_CardUID, "103", 4);	//気のたまり
						AddCardList(ref deckCardInfoList, ref m_CardUID, "105", 4);	//魔人とは何か
						AddCardList(ref deckCardInfoList, ref m_CardUID, "108", 4);	//キュイの汗
						AddCardList(ref deckCardInfoList, ref m_CardUID, "109", 4);	//リベンジャー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "110", 4);	//セーフティーレバー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "111", 4);	//巨大な力
						AddCardList(ref deckCardInfoList, ref m_CardUID, "112", 4);	//マーチ・オン
						AddCardList(ref deckCardInfoList, ref m_CardUID, "113", 4);	//ずるい
						AddCardList(ref deckCardInfoList, ref m_CardUID, "118", 4);	//爆発
						AddCardList(ref deckCardInfoList, ref m_CardUID, "119", 4);	//は破壊的なパワー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "120", 4);	//精神エネルギー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "121", 4);	//ものごと
						AddCardList(ref deckCardInfoList, ref m_CardUID, "122", 2);	//力の消失
					} break;
					
					case TutorialStage.Additional_Mission1:
					{
						Setting.Instance.m_EffectID[1] = "9";
						AddCardList(ref heroCardInfoList, ref m_CardUID, "134", 1);	//UGヒーロー 孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID,"135", 1);	//UGヒーロー ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "136", 1);	//0-178　G　スーパー操作代理　ゴジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "137", 1);	//０－１２８　AAA　スーパー操作代理　ゴテンクス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "138", 2);	//０－５９　スペシャル　悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "139", 2);	//０－６３　スペシャル　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "140", 2);	//０－６７　スペシャル　トンクス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "141", 2);	//０－５６　スペシャル　ゴジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "142", 2);	//０－３１　フレンズ　孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "143", 2);	//０－３８　フレンズ　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "144", 2);	//T-207　W　ドラゴンボールZ　No.3　強敵たち
						AddCardList(ref deckCardInfoList, ref m_CardUID, "145", 2);	//B30-168　G　ドラゴンボールZ　決意は感動のかなた
						AddCardList(ref deckCardInfoList, ref m_CardUID, "123", 4);	//0-157　フレンズ　クリリンT
						AddCardList(ref deckCardInfoList, ref m_CardUID, "125", 4);  //0-167　フレンド　ヤムチャ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "146", 4);	//B30-060　イベント　孫悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "147", 4);	//B30-066　イベント　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "148", 4);	//B30-044　フレンド　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "149", 4);	//B30-091　三年後！フリーザ軍、襲来！の巻　決闘　悟飯
						AddCardList(ref deckCardInfoList, ref m_CardUID, "150", 4);	//ブルマ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "151", 4);	//ドラゴンボール
					} break;
					
					case TutorialStage.Additional_Mission2:
					{
						Setting.Instance.m_EffectID[1] = "10";
						AddCardList(ref heroCardInfoList, ref m_CardUID, "152", 1);	//RVフレンズ ヤムチャ
						AddCardList(ref heroCardInfoList, ref m_CardUID, "153", 1);	//RVフレンズ 天津飯
						AddCardList(ref deckCardInfoList, ref m_CardUID, "167", 4);	//娘同士
						AddCardList(ref deckCardInfoList, ref m_CardUID, "164", 4);	//ベジータチェンジャー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "166", 4);	//無人島
						AddCardList(ref deckCardInfoList, ref m_CardUID, "154", 1);	//キャラコレクション
						AddCardList(ref deckCardInfoList, ref m_CardUID, "155", 4);	//160	本物のドラゴンボール
						AddCardList(ref deckCardInfoList, ref m_CardUID, "156", 4);	//B30-158　C　ドラゴンボールZ　霊魂の戦士達
						AddCardList(ref deckCardInfoList, ref m_CardUID, "157", 1);	//№.18
						AddCardList(ref deckCardInfoList, ref m_CardUID, "158", 4);	//N-301　3!!　新ORESADVANCED　カストン星の機械人間
						AddCardList(ref deckCardInfoList, ref m_CardUID, "159", 4);	//ZTune!　漲るパワー　亀仙人の教え
						AddCardList(ref deckCardInfoList, ref m_CardUID, "160", 4);	//Survivor　生き残る全方位フラグ　34Style！
						AddCardList(ref deckCardInfoList, ref m_CardUID, "161", 4);	//Survivor　ゴールはどこか、もう一歩踏み出して！
						AddCardList(ref deckCardInfoList, ref m_CardUID, "162", 4);	//ドラゴンボール
						AddCardList(ref deckCardInfoList, ref m_CardUID, "163", 4);	//ドラゴンボール
						AddCardList(ref deckCardInfoList, ref m_CardUID, "165", 4);	//ドラゴンボール
					} break;
					
					case TutorialStage.Additional_Mission3:
					{
						Setting.Instance.m_EffectID[1] = "11";
						AddCardList(ref heroCardInfoList, ref m_CardUID, "168", 1);	//RVUGヒーロー 孫悟空
						AddCardList(ref heroCardInfoList, ref m_CardUID, "169", 1);	//RVUGヒーロー ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 4);	//はフレンズ ブルマ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "164", 4);	//ベジータチェンジャー
						AddCardList(ref deckCardInfoList, ref m_CardUID, "170", 2);	//スペシャル　悟空
						AddCardList(ref deckCardInfoList, ref m_CardUID, "171", 2);	//スペシャル　ベジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "172", 1);	//スペシャル　ゴジータ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "173", 1);	//スペシャル　ゴテンクス
						AddCardList(ref deckCardInfoList, ref m_CardUID, "174", 2);	//フレンズ　ブルマ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "175", 4);	//ゆでたまご
						AddCardList(ref deckCardInfoList, ref m_CardUID, "176", 4);
						AddCardList(ref deckCardInfoList, ref m_CardUID, "177", 4);
						AddCardList(ref deckCardInfoList, ref m_CardUID, "178", 2);	//ブルマ
						AddCardList(ref deckCardInfoList, ref m_CardUID, "179", 4);	//わあ！ブルマだ！
						AddCardList(ref deckCardInfoList, ref m_CardUID, "180", 4);	//キ、キミは！？
						AddCardList(ref deckCardInfoList, ref m_CardUID, "181", 4);	//結婚！
						AddCardList(ref deckCardInfoList, ref m_CardUID, "182", 4);	//心が通い合う
						AddCardList(ref deckCardInfoList, ref m_CardUID, "183", 4);	//ドラゴンボール
					} break;
					
					case TutorialStage.Additional_FreeBattle:
					{
						// The free-battle enemy is chosen by the selected stage rather than the
						// current one, reusing the lists of the Advanced and Additional_Mission
						// stages.
						switch(TutorialApplication.SelectedFreeBattleStage)
						{
							case TutorialStage.Advanced:
							{
								Setting.Instance.m_EffectID[1] = "5";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "95", 1);	//ピッコロ＆独おっ△ー
								AddCardList(ref heroCardInfoList, ref m_CardUID, "96", 1);	//悟空＆ベジータ＆バーダック
								AddCardList(ref deckCardInfoList, ref m_CardUID, "103", 4);	//気のたまり
								AddCardList(ref deckCardInfoList, ref m_CardUID, "105", 4);	//魔人とは何か
								AddCardList(ref deckCardInfoList, ref m_CardUID, "108", 4);	//キュイの汗
								AddCardList(ref deckCardInfoList, ref m_CardUID, "109", 4);	//リベンジャー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "110", 4);	//セーフティーレバー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "111", 4);	//巨大な力
								AddCardList(ref deckCardInfoList, ref m_CardUID, "112", 4);	//マーチ・オン
								AddCardList(ref deckCardInfoList, ref m_CardUID, "113", 4);	//ずるい
								AddCardList(ref deckCardInfoList, ref m_CardUID, "118", 4);	//爆発
								AddCardList(ref deckCardInfoList, ref m_CardUID, "119", 4);	//は破壊的なパワー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "120", 4);	//精神エネルギー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "121", 4);	//ものごと
								AddCardList(ref deckCardInfoList, ref m_CardUID, "122", 2);	//力の消失
							} break;
							case TutorialStage.Additional_Mission1:
							{
								Setting.Instance.m_EffectID[1] = "9";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "134", 1);	//UGヒーロー 孫悟空
								AddCardList(ref heroCardInfoList, ref m_CardUID,"135", 1);	//UGヒーロー ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "136", 1);	//0-178　G　スーパー操作代理　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "137", 1);	//０－１２８　AAA　スーパー操作代理　ゴテンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "138", 2);	//０－５９　スペシャル　悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "139", 2);	//０－６３　スペシャル　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "140", 2);	//０－６７　スペシャル　トンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "141", 2);	//０－５６　スペシャル　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "142", 2);	//０－３１　フレンズ　孫悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "143", 2);	//０－３８　フレンズ　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "144", 2);	//T-207　W　ドラゴンボールZ　No.3　強敵たち
								AddCardList(ref deckCardInfoList, ref m_CardUID, "145", 2);	//B30-168　G　ドラゴンボールZ　決意は感動のかなた
								AddCardList(ref deckCardInfoList, ref m_CardUID, "123", 4);	//0-157　フレンズ　クリリンT
								AddCardList(ref deckCardInfoList, ref m_CardUID, "125", 4);  //0-167　フレンド　ヤムチャ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "146", 4);	//B30-060　イベント　孫悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "147", 4);	//B30-066　イベント　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "148", 4);	//B30-044　フレンド　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "149", 4);	//B30-091　三年後！フリーザ軍、襲来！の巻　決闘　悟飯
								AddCardList(ref deckCardInfoList, ref m_CardUID, "150", 4);	//ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "151", 4);	//ドラゴンボール
							} break;
							case TutorialStage.Additional_Mission2:
							{
								Setting.Instance.m_EffectID[1] = "10";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "152", 1);	//RVフレンズ ヤムチャ
								AddCardList(ref heroCardInfoList, ref m_CardUID, "153", 1);	//RVフレンズ 天津飯
								AddCardList(ref deckCardInfoList, ref m_CardUID, "167", 4);	//娘同士
								AddCardList(ref deckCardInfoList, ref m_CardUID, "164", 4);	//ベジータチェンジャー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "166", 4);	//無人島
								AddCardList(ref deckCardInfoList, ref m_CardUID, "154", 1);	//キャラコレクション
								AddCardList(ref deckCardInfoList, ref m_CardUID, "155", 4);	//160	本物のドラゴンボール
								AddCardList(ref deckCardInfoList, ref m_CardUID, "156", 4);	//B30-158　C　ドラゴンボールZ　霊魂の戦士達
								AddCardList(ref deckCardInfoList, ref m_CardUID, "157", 1);	//№.18
								AddCardList(ref deckCardInfoList, ref m_CardUID, "158", 4);	//N-301　3!!　新ORESADVANCED　カストン星の機械人間
								AddCardList(ref deckCardInfoList, ref m_CardUID, "159", 4);	//ZTune!　漲るパワー　亀仙人の教え
								AddCardList(ref deckCardInfoList, ref m_CardUID, "160", 4);	//Survivor　生き残る全方位フラグ　34Style！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "161", 4);	//Survivor　ゴールはどこか、もう一歩踏み出して！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "162", 4);	//ドラゴンボール
								AddCardList(ref deckCardInfoList, ref m_CardUID, "163", 4);	//ドラゴンボール
								AddCardList(ref deckCardInfoList, ref m_CardUID, "165", 4);	//ドラゴンボール
							} break;
							case TutorialStage.Additional_Mission3:
							{
								Setting.Instance.m_EffectID[1] = "11";
								AddCardList(ref heroCardInfoList, ref m_CardUID, "168", 1);	//RVUGヒーロー 孫悟空
								AddCardList(ref heroCardInfoList, ref m_CardUID, "169", 1);	//RVUGヒーロー ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "18", 4);	//はフレンズ ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "164", 4);	//ベジータチェンジャー
								AddCardList(ref deckCardInfoList, ref m_CardUID, "170", 2);	//スペシャル　悟空
								AddCardList(ref deckCardInfoList, ref m_CardUID, "171", 2);	//スペシャル　ベジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "172", 1);	//スペシャル　ゴジータ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "173", 1);	//スペシャル　ゴテンクス
								AddCardList(ref deckCardInfoList, ref m_CardUID, "174", 2);	//フレンズ　ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "175", 4);	//ゆでたまご
								AddCardList(ref deckCardInfoList, ref m_CardUID, "176", 4);
								AddCardList(ref deckCardInfoList, ref m_CardUID, "177", 4);
								AddCardList(ref deckCardInfoList, ref m_CardUID, "178", 2);	//ブルマ
								AddCardList(ref deckCardInfoList, ref m_CardUID, "179", 4);	//わあ！ブルマだ！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "180", 4);	//キ、キミは！？
								AddCardList(ref deckCardInfoList, ref m_CardUID, "181", 4);	//結婚！
								AddCardList(ref deckCardInfoList, ref m_CardUID, "182", 4);	//心が通い合う
								AddCardList(ref deckCardInfoList, ref m_CardUID, "183", 4);	//ドラゴンボール
							} break;
						}
					} break;
				}
			}

			CreateDefaultDeck (_playerId, _playerType, ref card_list, ref hero_card, ref deckCardInfoList, ref heroCardInfoList);
		}

		/// <summary>
		/// Appends num copies of one card ID, giving each copy the next value of card_uid. Example:
		/// card_uid at 5 with num 4 gives UIDs 5 to 8 and leaves card_uid at 9. When CardTable has
		/// no card for the ID, nothing is added and the counter does not move.
		/// </summary>
		void AddCardList(ref List<NetworkCardInfo> card_list, ref int card_uid, string id, int num)
		{
			for(int i=0;i<num;++i)
			{
				M_card m_card = CardTable.Get(id);
				if(m_card != null)
				{
					NetworkCardInfo c = new NetworkCardInfo (card_uid++, id);
					card_list.Add(c);
				}
			}
		}

		/// <summary>
		/// Turns network lists into fully initialised CardInfo objects, appending the deck cards to
		/// card_list and overwriting hero_card. The deck list needs at least Defines.DECK_NUM
		/// entries and the hero list at least hero_card.Length entries; extra entries are ignored.
		/// </summary>
		void CreateDefaultDeck(int _playerId, Defines.PLAYER _playerType, ref List<CardInfo> card_list, ref CardInfo[] hero_card, ref List<NetworkCardInfo> network_cardList
			, ref List<NetworkCardInfo> network_heroList)
		{						
			int player_pos_index = 0;
			// Only the first DECK_NUM deck entries are used, with PosIndex counting from 0 in list
			// order and the UID taken from the network entry.
			for(int i=0; i<Defines.DECK_NUM; ++i)
			{
				CardInfo card_info = new CardInfo();
				card_info.UID = network_cardList[i].UID;
				card_info.SysID = network_cardList[i].SysID;
				card_info.Position = CardInfo.POSITION.DECK;
				card_info.PosIndex = player_pos_index++;
				card_info.PlayerType = _playerType;
				card_info.PlayerID = _playerId;
				card_info.ParamReset();
				SkillList.CreateSkillList(ref card_info);
				// Cards with these two SysIDs start in the FIELD state as soon as the deck is
				// built.
				if(card_info.SysID == "150" || card_info.SysID == "174")
				{
					card_info.SetState(CardInfo.STATE.FIELD, true);
				}
				card_list.Add(card_info);
			}
			
			for(int i=0; i<hero_card.Length; ++i)
			{
				CardInfo card_info = new CardInfo();
				// Every hero slot takes the first hero entry's UID while its SysID comes from its
				// own entry. Heroes listed as UIDs 10 and 11 therefore both end up with UID 10.
				card_info.UID = network_heroList[0].UID;
				card_info.SysID = network_heroList[i].SysID;
				card_info.Position = CardInfo.POSITION.HERO;
				card_info.PlayerType = _playerType;
				card_info.PlayerID = _playerId;
				card_info.ParamReset();
				SkillList.CreateSkillList(ref card_info);
				hero_card[i] = card_info;
			}
		}

		/// <summary>
		/// Loads the fill canvas prefab under this object and keeps its FillCanvas component;
		/// LOAD_WAIT gives it to the field UI and to TopCamera right after.
		/// </summary>
		void InstantiateFill()
		{
			string filepath = StringTable.Instance.GetBuiltInFilePath("prefab/battle/FillCanvas");
			GameObject go =  Instantiate(Resources.Load(filepath)) as GameObject;
			go.transform.SetParent(gameObject.transform, false);
			m_FillCanvas = go.GetComponent<FillCanvas>();
		}

		/// <summary>
		/// Buckets the screen by height divided by width. The 16:9 limit is about 0.5625 and the
		/// 4:3 limit is 0.75 plus 0.001 of tolerance.
		/// </summary>
		void UpdateScreenSizeType()
		{
			// Examples: 1920x1080 gives 0.5625 and WIDTH_LONG; 2436x1125 gives about 0.462 and
			// WIDTH_LONG; 1024x768 gives 0.75 and STRETCH; 1536x2048 gives about 1.333 and
			// HEIGHT_LONG.
			float aspect = (float)Screen.height / Screen.width;
			float widthAspect = 1.0f/1.7777777f;
			
			if(aspect <= widthAspect)
			{
				m_ScreenSizeType = SCREEN_SIZE_TYPE.WIDTH_LONG;
			}
			else
			{
				// The 0.001 margin keeps a screen whose float ratio lands a hair above 0.75 in
				// STRETCH instead of HEIGHT_LONG.
				float heightAspect = 0.75f;
				heightAspect += 0.001f;
				if(aspect <= heightAspect)
				{
					m_ScreenSizeType = SCREEN_SIZE_TYPE.STRETCH;
				}
				else
				{
					m_ScreenSizeType = SCREEN_SIZE_TYPE.HEIGHT_LONG;
				}
			}
		}

		/// <summary>
		/// Runs function after delay_time seconds of scaled game time through a coroutine on this
		/// object; the call is dropped if the object is destroyed first.
		/// </summary>
		public void SetDelayTimeFunc( float delay_time, System.Action function )
		{
			StartCoroutine ( DelayMethod ( delay_time, function ) );
		}

		IEnumerator DelayMethod ( float waitTime, System.Action action )
		{
			yield return new WaitForSeconds ( waitTime );
			action ();
		}
		/// <summary>
		/// Loads the cooperation cut-in sprites for one side into the Field's sprite table, indexed
		/// by the enum value of player_type, and then runs action. A side without a cooperation
		/// hero skips loading, and action still runs.
		/// </summary>
		IEnumerator CutInLoad(Defines.PLAYER player_type, System.Action action)
		{
			List<Player> playerList = m_Field.GetPlayer();
			// The player list is indexed by the integer value of the enum, so this lookup depends
			// on the players having been added in that order.
			if((playerList[(int)player_type].HeroCard.m_EvertInfo == CardInfo.EVERT_INFO.COOPERATION))
			{
				HeroCard hero_card = (HeroCard)playerList[(int)player_type].HeroCard.Card;
				string image_id = hero_card.GetEvertCardInfo().ImageID;
				// Removing "_P" from the image ID gives the base name of the cut-in resources; the
				// right and left sprites then go into slots 0 and 1.
				image_id = image_id.Replace("_P", string.Empty);
				bool is_load_error = false;
				
				string filePath = StringTable.Instance.GetBuiltInFilePath("image/cutin/Cutin_" + image_id + "_R");
				// Resources.Load is synchronous, so a missing sprite stays null. That sets the
				// error flag so the wait loop ends at once.
				m_Field.m_CooperationCutInSprite[(int)player_type,0] = Resources.Load<Sprite>(filePath);
				is_load_error = m_Field.m_CooperationCutInSprite[(int)player_type,0] == null;
				while(m_Field.m_CooperationCutInSprite[(int)player_type,0] == null && is_load_error == false)
				{
					yield return null;
				}

				// Resetting the flag is not needed for the logic, since the next line reassigns it
				// from the load result.
				is_load_error = false;
				filePath = StringTable.Instance.GetBuiltInFilePath("image/cutin/Cutin_" + image_id + "_L");
				m_Field.m_CooperationCutInSprite[(int)player_type,1] = Resources.Load<Sprite>(filePath);
				is_load_error = m_Field.m_CooperationCutInSprite[(int)player_type,1] == null;
				while(m_Field.m_CooperationCutInSprite[(int)player_type,1] == null && is_load_error == false)
				{
					yield return null;
				}

				// Only this image ID has a third, centre sprite, which goes in slot 2; every other
				// hero uses two slots.
				if(image_id == "BT5-042B"){
					filePath = StringTable.Instance.GetBuiltInFilePath("image/cutin/Cutin_" + image_id + "_C");
					m_Field.m_CooperationCutInSprite[(int)player_type,2] = Resources.Load<Sprite>(filePath);
					is_load_error = m_Field.m_CooperationCutInSprite[(int)player_type,2] == null;
					while(m_Field.m_CooperationCutInSprite[(int)player_type,2] == null && is_load_error == false)
					{
						yield return null;
					}
				}
			}
			// Runs even when a sprite failed to load, so BGM_WAIT's callback chain always
			// continues to the enemy cut-in and the fade.
			action ();
		}
		/// <summary>
		/// Counts pauses for the finish report and tracks pause windows for IsSyncTimeOut. A resume
		/// stamps m_ResumeTime; a pause starts a new window only if none has started yet or the
		/// last resume was more than 5 seconds ago.
		/// </summary>
		void OnApplicationPause(bool pauseStatus)
		{
			if(pauseStatus == true)
			{
				Setting.Instance.m_PauseCount++;

				// Example: pause at 50 starts a window at 50 and a resume at 60 follows. A second
				// pause at 62 is only 2 seconds after that resume, so the window still starts at
				// 50, and a resume at 80 makes the paused span 30. Had the second pause come at
				// 70, the window would restart there and the span would be 10.
				if(m_ResumeStartTime == 0.0f || Time.realtimeSinceStartup - m_ResumeTime > 5.0f)
				{
					m_ResumeStartTime = Time.realtimeSinceStartup;
				}
			}
			else
			{
				//ゲーム再開
				m_IsResume = true;
				m_ResumeTime = Time.realtimeSinceStartup;
			}
		}

		/// <summary>
		/// Callback that lets LEAVE_ROOM proceed; Update picks up the flag on its next frame.
		/// </summary>
		void completeLeaveRoom()
		{
			m_IsLeaveRoom = true;
		}

		void UpdateReconnetTime ()
		{
		}

		/// <summary>
		/// True when the sync time since start_time, minus the paused span and the reconnect
		/// allowance, exceeds Defines.TIMEOUT_TIME. Example: start 100, now 170, pause window from
		/// 110 to 130 and reconnect 5 give 170 - 100 - 20 - 5 = 45 seconds counted.
		/// </summary>
		bool IsSyncTimeOut(float start_time)
		{
			float resumeTime = m_ResumeTime - m_ResumeStartTime;
			if(Time.realtimeSinceStartup - start_time - resumeTime - m_ReconnectTime  > Defines.TIMEOUT_TIME)
			{
				return true;
			}
			return false;
		}

        // safe area の値をクライアントスクリプトで反映
        void ApplySafeArea(Rect area) {
            // 可変のパーセント値を計算
            Vector2 newAreaMin = area.position;
            Vector2 newAreaMax = area.position + area.size;
            // Safe-area pixels become fractions of the screen. For a 2436x1125 screen with a safe
            // area at (132, 63) sized 2172x1062, min is about (0.054, 0.056) and max about (0.946,
            // 1.0).
            newAreaMin.x /= Screen.width;
            newAreaMin.y /= Screen.height;
            newAreaMax.x /= Screen.width;
            newAreaMax.y /= Screen.height;

            // 各BoundsPanelにnotchの値を反映
            if(m_Field.m_BattleBoundsPanel != null) {
            
                // Horizontal scale removes the left inset from both sides and vertical scale
                // removes only the bottom inset. With the numbers above, scale is about (0.892,
                // 0.944, 1) and the panel moves up by about 0.028 of SCREEN_H.
                Vector3 boundsPanelScale = new Vector3(1 - (newAreaMin.x * 2), 1 - newAreaMin.y, 1);
                Vector3 boundsPanelPoistion = new Vector3(0, (GameDefine.SCREEN_H * newAreaMin.y) * 0.5f, 0);
                m_Field.m_BattleBoundsPanelRectTrans.localScale = boundsPanelScale;
                m_Field.m_BattleBoundsPanelRectTrans.localPosition = boundsPanelPoistion;
            
                // The UI bounds panel is fitted with anchors instead of scale, so it stretches
                // exactly between the normalised min and max corners.
                m_Field.m_FieldUI.m_UIBoundsPanelRectTrans.anchorMin = newAreaMin;
                m_Field.m_FieldUI.m_UIBoundsPanelRectTrans.anchorMax = newAreaMax;
                m_Field.m_TutorialDialog.m_BoundsPanelRectTrans.localScale = boundsPanelScale;
                m_Field.m_TutorialDialog.m_BoundsPanelRectTrans.localPosition = boundsPanelPoistion;
            }
            // Stored even when the bounds panels were missing and skipped, so Update's change
            // check will not call this again for the same area.
            lastSafeArea = area;
        }

        void CheckToDebugScene() {
        }
	}
}
