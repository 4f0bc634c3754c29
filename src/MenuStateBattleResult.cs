/*
 * Runs the battle result screen as a phase machine advanced once per update. Start reads the
 * finished battle's type and stats, sets up labels and buttons, and enters IN. From there
 * UpdateProc steps through the win-count count-up, the mission and daily-bonus reward dialogs, the
 * rank change animation and the rank reward dialogs, then settles in UPDATE, where the buttons
 * unlock. Most steps open a dialog or start an animation and move on only when its click or
 * completion callback calls SetPhase. Rank matches also run a nested ANIM_PHASE machine that
 * shares m_RankerClass and its stored home position and scale with the tween helpers, and leaving
 * always goes through OUT.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuStateBattleResult : MenuStateBase
{
	//-------------------------------------------------------
	// シリアライズ変数
	//-------------------------------------------------------

	// 状態表示テキスト
	[SerializeField]
	Text m_StateTitleText;
	// 勝利数テキスト
	[SerializeField]
	Text m_WinNumText;
	// カウントスキップのボタン
	[SerializeField]
	CanvasNonGraphic m_CountupSkip;
	// 対戦終了ボタンテキスト
	[SerializeField]
	Text m_BattleEndBtnText;
	// 次の対戦ボタンテキスト
	[SerializeField]
	Text m_NextMatchBtnText;
	// フレンド申請ボタンテキスト
	[SerializeField]
	Text m_FriendRequestBtnText;
	//受け取れるものが無くなるのでフレンド申請できないよのテキスト
	[SerializeField]
	Text m_FriendNoCountupWarningText;
	// 表示する数値テキスト
	[SerializeField]
	Text m_NumTextWinNum;
	// ボタングループのCanvasGroup
	[SerializeField]
	CanvasGroup m_BtnGroup;

	[SerializeField]
	private GameObject m_RankerClassPrefab;

	[SerializeField]
	private SsAnimation m_SsAnimRankUpText;

	[SerializeField]
	private SsAnimation m_SsAnimRankDownText;
	//-------------------------------------------------------
	
	// リザルトデータ
	ResultParameter m_ResultParam;
	// 現在表示中のパラメータ種類
	PARAMETER m_ViewParam;

	/// <summary>
	/// Format string from the string table; SetFormatedParamText passes the counted value to it
	/// through string.Format.
	/// </summary>
	string m_BattleNumFormat;
	
	// カウントスキップフラグ
	bool m_SkipCountup = false;

	private float m_RematchCnt;
	private const float LEAVE_ROOM_TIMEOUT_TIME = 10.0f;
	
	/// <summary>
	/// Created once in Start and reused by CONNECT_FRIEND_REQUEST through Init and Open, so unlike
	/// the dialogs from disposableDialog it is never destroyed here.
	/// </summary>
	private CanvasDialog m_CanvasDialog = null;

	/// <summary>
	/// The battle type switch in Start sets at most one of these three flags.
	/// </summary>
	private bool m_IsFriendBattle;
	private bool m_IsRankMatch;
	private bool m_IsSoloMission;

	private RankerClass				m_RankerClass;
	/// <summary>
	/// Sleeve IDs that setRewardDialog takes out of rank rewards; RANK_GET_SLEEVE reads them once
	/// all rank rewards have been shown.
	/// </summary>
	private List<int>				m_GetSleeveID;


	//-------------------------------------------------------
	// UnityFunction
	//-------------------------------------------------------
	// 初期化
	void Start()
	{
		MenuSceneMain.SetStartState(MenuSceneMain.MenuState.Title);

		// The IN phase waits until this 0.2 second fade has ended.
		m_ParentScene.MenuFadeIn(0.2f);

		// Return, status and state-change controls stay off for the whole screen, which is why
		// ProcReturnBtn can be empty.
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(false);
		m_ParentScene.SetStateChangeButtonVisible(false);
		m_ParentScene.SetUIBtnEnable(false);

		m_ResultParam = new ResultParameter();
		// Default shown value is the overall win count capped at BATTLE_COUNT_VIEW_MAX; rank
		// matches and solo missions overwrite it below with their own capped counts.
		m_ResultParam.m_WinNum = Mathf.Min(UserStatusManager.data.win_count,GameDefine.BATTLE_COUNT_VIEW_MAX);
		m_BattleNumFormat = StringTable.Instance.GetText("menu_battle_result_score_unit");

		if(m_StateTitleText != null)
		{
			m_StateTitleText.text = StringTable.Instance.GetText("menu_battle_result_state_name");
		}
		if(m_WinNumText != null)
		{
			m_WinNumText.text = StringTable.Instance.GetText("menu_battle_result_win_num");
		}
		if(m_BattleEndBtnText != null)
		{
			m_BattleEndBtnText.text = StringTable.Instance.GetText("menu_battle_result_battle_finish");
		}
		if(m_NextMatchBtnText != null)
		{
			m_NextMatchBtnText.text = StringTable.Instance.GetText("menu_battle_result_next_match");
		}
		if(m_FriendRequestBtnText != null)
		{
			m_FriendRequestBtnText.text = StringTable.Instance.GetText("menu_battle_result_name_add");
		}
		if(m_NumTextWinNum != null)
		{
			m_NumTextWinNum.text = string.Empty;
		}
		// m_BtnGroup and m_FriendNoCountupWarningText are used without null checks, so both must
		// be assigned; the buttons stay locked until the UPDATE phase.
		m_BtnGroup.interactable = false;

		// ダイアログ生成
		GameObject dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		// Shared dialog for the friend request result, on the GUI layer at order 76, the same
		// order disposableDialog uses.
		dialog.transform.SetParent(transform, false);
		m_CanvasDialog = dialog.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("GUI");
		m_CanvasDialog.SetOrderInLayer(76);
		m_CanvasDialog.AddFade();
		
		// 勝利数
		m_ViewParam = PARAMETER.WIN_NUM;

		//対戦タイプ
		switch (Battle.Setting.Instance.m_BattleType)
		{
			case GameDefine.BATTLE_TYPE.RANK:
				m_IsRankMatch = true;
				break;
			case GameDefine.BATTLE_TYPE.MISSION:
				m_IsSoloMission = true;
				break;
			default:
				// Friend battle is only detected for types other than RANK and MISSION, from the
				// matching type kept by the matching state; FriendWait and FriendJoin both count.
				m_IsFriendBattle = (MenuStateBattleMatching.s_MatchingType == MenuStateBattleMatching.MATCHING_TYPE.FriendWait) ||
								   (MenuStateBattleMatching.s_MatchingType == MenuStateBattleMatching.MATCHING_TYPE.FriendJoin);
				break;
		}

		// The child lookups below go by name, so renaming BtnGroup, NEXT_MATCH or
		// ButtonEffectImage in the prefab makes Find return null and the next line throw.
		if(m_IsFriendBattle)
		{
			//フレンドバトルに入った場合の処置
			//なんか受け取れるものが無いよのテキスト表示しておいて
			m_FriendNoCountupWarningText.enabled = true;
			m_FriendNoCountupWarningText.text = StringTable.Instance.GetText("menu_battle_result_friend_battle_warning");

			Transform btn_group = transform.Find("BtnGroup");
			Transform next_match = btn_group.transform.Find("NEXT_MATCH");
			EventButton next_button = next_match.GetComponent<EventButton>();
			next_button.interactable = false;
			Transform effectTransform = next_match.transform.Find("ButtonEffectImage");
			CustomImageBlink effect = effectTransform.GetComponent<CustomImageBlink>();
			effect.enabled = false;
		}
		else
		{
			m_FriendNoCountupWarningText.enabled = false;
		}

		m_GetSleeveID = new List<int>();
		m_GetSleeveID.Clear();
		// Rank matches create the rank display and show the pre-battle rank and stars, which
		// UpdateRankAnim later animates to the current ones.
		if (m_IsRankMatch)
		{
			if (m_RankerClass == null)
			{
				instantiateRankerClass();
			}

			int befoeRankId = Battle.Setting.Instance.m_BeforeBattleRankData.before_battle_rank_id;
			int beforeStar = Battle.Setting.Instance.m_BeforeBattleRankData.before_star;

			m_RankerClass.SetView(RankerTable.Get(befoeRankId.ToString()), beforeStar);

			m_ResultParam.m_WinNum = Mathf.Min(UserStatusManager.data.ranked_match_win_count,GameDefine.BATTLE_COUNT_VIEW_MAX);
		}
		// Solo missions lock the friend request button the same way as friend battles lock next
		// match, and the counted value becomes the mission's cleared count, capped like the
		// others.
		if (m_IsSoloMission)
		{
			//フレンド申請できないようにしておこう
			Transform btn_group = transform.Find("BtnGroup");
			Transform friend_request = btn_group.transform.Find("FRIEND_REQUEST");
			EventButton friend_button = friend_request.GetComponent<EventButton>();
			friend_button.interactable = false;
			Transform effectTransform = friend_request.transform.Find("ButtonEffectImage");
			CustomImageBlink effect = effectTransform.GetComponent<CustomImageBlink>();
			effect.enabled = false;
			
			//ソロミッションの結果は座布団の数になる
			m_ResultParam.m_WinNum = Mathf.Min(Battle.Setting.Instance.m_SoloAdventureFinishData.m_data.cleared_count, GameDefine.BATTLE_COUNT_VIEW_MAX);
		}

		// 各演出開始
		SetPhase(PHASE.IN);
	}

	// 更新
	protected override void UpdateProc()
	{
		// Each case either runs a one-time setup guarded by IsPhaseInit and then waits for a
		// callback, or checks a condition every update; phases with no case, such as LEAVE_ROOM,
		// just idle.
		switch((PHASE)GetPhase())
		{
		case PHASE.IN:
			if(!m_ParentScene.IsMenuFade())
			{
				SetPhase(PHASE.SCORE_VIEW);
			}
			break;
		
		// Setup loads the counter for m_ViewParam; in a friend battle every parameter is written
		// at once, the skip button stops taking raycasts, and the break leaves the switch before
		// the count-up code runs.
		case PHASE.SCORE_VIEW:
			if(IsPhaseInit())
			{
				if(!m_IsFriendBattle)
				{
					m_SkipCountup = false;
					m_ResultParam.SetCountupParameter(m_ViewParam);
				}
				else
				{
					m_CountupSkip.SetRaycastEnable(false);
					//カウントアップ無しの場合にはパラメータはここで入れる
					for(int i = 0; i < (int)PARAMETER.END ; i++)
					{
						m_ResultParam.SetCountupParameter((PARAMETER)i);
						SetFormatedParamText((PARAMETER)i ,m_ResultParam.GetCountupedValue());
					}
					SetPhase(PHASE.DAILY_BONUS_CHECK);
					break;
				}
			}

			// Example: a target of 7 climbs by 0.5 per update, showing 0, 1, 1, 2 and so on, and
			// reaches 7 on the fourteenth update; with the skip flag set the target is shown at
			// once.
			int countupValue = m_ResultParam.Countup();
			if(m_SkipCountup)
			{
				// スキップの場合は強制的に終端値にする
				countupValue = m_ResultParam.GetCountupedValue();
			}
			SetFormatedParamText(m_ViewParam, countupValue);
			
			// 終端値に達してたら次へ
			if(m_ResultParam.IsCountupFinish() || m_SkipCountup)
			{
				PHASE nextPhase = PHASE.SCORE_VIEW;
				
				// Re-entering SCORE_VIEW makes IsPhaseInit true again, so the next parameter is
				// loaded; with only WIN_NUM before END, one finished count-up goes straight to
				// DAILY_BONUS_CHECK.
				m_ViewParam++;
				
				// ENDの場合はスコア加算演出がすべて終了したこと
				if(m_ViewParam == PARAMETER.END)
				{
					m_CountupSkip.SetRaycastEnable(false);
					nextPhase = PHASE.DAILY_BONUS_CHECK;
				}
				SetPhase(nextPhase);
			}
			break;

		case PHASE.DAILY_BONUS_CHECK:
			if(IsPhaseInit())
			{
                // A non-empty cleared mission ID sends the reward request once; on failure the
                // error dialog, once closed, re-enters this phase, which sends the request again.
                if(!string.IsNullOrEmpty(Battle.Setting.Instance.m_ClearMissionId))
				{
                    new ConnectReceiveMissionReward(
                        Battle.Setting.Instance.m_ClearMissionId, 
						(connect, response) =>
                        {
                            if (response.result)
							{
								SetPhase(PHASE.DAILY_BONUS_GET);
							}
							else
							{
								CanvasDialog canvas_dialog = disposableDialog(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
								canvas_dialog.SetOnClickProc(
									() =>
									{
										canvas_dialog.Close(
											() =>
											{
												Destroy(canvas_dialog.gameObject);
												SetPhase(PHASE.DAILY_BONUS_CHECK);
											});
									});
							}
						});
				}
				else
				{
					SetPhase(PHASE.BATTLE_REWARD);
				}
			}
			break;

		// Loads the daily bonus dialog prefab from Resources and continues to BATTLE_REWARD when
		// its close callback fires.
		case PHASE.DAILY_BONUS_GET:
			if(IsPhaseInit())
			{
				// ダイアログ生成
				string path = StringTable.Instance.GetBuiltInFilePath("prefab/menu/DailyBonusGetDialogPrefab");
				GameObject dialog = Instantiate(Resources.Load(path)) as GameObject;
				dialog.transform.SetParent(transform, false);
				dialog.GetComponent<DailyBonusGetDialog>().SetMissionID(Battle.Setting.Instance.m_ClearMissionId);
				dialog.GetComponent<DailyBonusGetDialog>().Open(null, () =>
				{
					SetPhase(PHASE.BATTLE_REWARD);
				});
			}
			break;

		// Passes straight to MISSION_CLEAR_REWARD on the same update.
		case PHASE.BATTLE_REWARD:
			SetPhase(PHASE.MISSION_CLEAR_REWARD);
			break;

		// Runs for every battle type; an empty solo reward list moves on to RANK_UP_ACT at once.
		case PHASE.MISSION_CLEAR_REWARD:
			if(IsPhaseInit())
			{
				setRewardDialog(PHASE.MISSION_CLEAR_REWARD, PHASE.RANK_UP_ACT, ref Battle.Setting.Instance.m_SoloAdventureRewardData.RewardDataList);
			}
			break;

		// Non-rank battles jump to UPDATE, skipping RANK_GET_REWARD and RANK_GET_SLEEVE; rank
		// matches restart the animation machine at INIT and drive it every update until it sets
		// RANK_GET_REWARD.
		case PHASE.RANK_UP_ACT:
			//星の移動・増減
			//場合によってはランク増減
			//場合によっては新たにロード
			if (!m_IsRankMatch)
			{
				SetPhase(PHASE.UPDATE);
			}
			else
			{
				if (IsPhaseInit())
				{
					SetAnimPhase(ANIM_PHASE.INIT);
				}
				UpdateRankAnim();
			}
			break;

		// Shows rank-up rewards one by one, collecting their sleeve IDs into m_GetSleeveID, then
		// moves on to RANK_GET_SLEEVE.
		case PHASE.RANK_GET_REWARD:
			if(IsPhaseInit())
			{
				setRewardDialog(PHASE.RANK_GET_REWARD, PHASE.RANK_GET_SLEEVE, ref Battle.Setting.Instance.m_RankUpRewardData.RewardDataList);
			}
			break;

		case PHASE.RANK_GET_SLEEVE:
			//返ってきたスリーブを使えるか確認
			//使えるなら OK押しを促す
			//使えないなら通る
			bool hasPlace = false;
			// Any id other than -1 counts as a sleeve that was returned. The dialog closes itself on
			// click, and the phase moves on to UPDATE in the same frame.
			foreach(int i in m_GetSleeveID)
			{
				if (i != -1)
				{
					hasPlace = true;
				}
			}

			if (hasPlace)
			{
				// Both buttons are relabelled from the string table, and the click handler only
				// closes and destroys the dialog.
				CanvasDialog canvas_dialog = disposableDialog(StringTable.Instance.GetText("menu_battle_result_sleeve_get_dialog"), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.LARGE);

				CanvasButton buttonOk = canvas_dialog.GetButton(0);
				buttonOk.SetButtonSprite(CanvasButton.SPRITE.NORMAL);
				buttonOk.SetTextFromStringTable("word_ok", true);

				CanvasButton buttonCancel = canvas_dialog.GetButton(1);
				buttonCancel.SetButtonSprite(CanvasButton.SPRITE.NORMAL);
				buttonCancel.SetTextFromStringTable("word_return", true);

				DSM.Play("SE", "85_Tenkaichi30Star");
				canvas_dialog.SetOnClickProc(
					() =>
					{
						canvas_dialog.Close(
							() =>
							{
								Destroy(canvas_dialog.gameObject);
							});
					});
			}
			SetPhase(PHASE.UPDATE);
			break;

		case PHASE.UPDATE:
			//対戦ボタン押せる
			if(IsPhaseInit())
			{
				// The only place the buttons are re-enabled; every friend dialog path and the
				// error dialog return here.
				m_BtnGroup.interactable = true;
			}
			break;

		case PHASE.FRIEND_CONFIRM:
			if(IsPhaseInit())
			{
				// Buttons are locked while the dialog is up so a second click cannot start another
				// flow.
				m_BtnGroup.interactable = false;

				// Names already in the local friend name list get a notice instead of the yes/no
				// confirmation.
				if(FriendNameManager.data.Contains(Battle.Setting.Instance.m_EnemyData.name) == false)
				{
					CanvasDialog canvas_dialog = disposableDialog(StringTable.Instance.GetFormat("menu_battle_result_name_confirm",Battle.Setting.Instance.m_EnemyData.name), CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
					canvas_dialog.SetOnClickProc(
						(isYes) =>
						{
							// SetPhase runs before Close starts, so the next phase's setup can run
							// while this dialog is still fading out.
							if(isYes == true)
							{
								SetPhase(PHASE.FRIEND_REQUEST);
							}
							else
							{
								SetPhase(PHASE.UPDATE);
							}
							
							canvas_dialog.Close(
								() =>
								{
									Destroy(canvas_dialog.gameObject);
								});
						});
				}
				else
				{
					CanvasDialog canvas_dialog = disposableDialog(StringTable.Instance.GetText("menu_friend_code_input_name_exist"), CanvasDialog.BTN_TYPE.OK);
					canvas_dialog.SetOnClickProc(
								() =>
								{
									SetPhase(PHASE.UPDATE);
									
									canvas_dialog.Close(
										() =>
										{
											Destroy(canvas_dialog.gameObject);
										});
								});
				}
			}
			break;
		case PHASE.FRIEND_REQUEST:
			if(IsPhaseInit())
			{
				m_BtnGroup.interactable = false;

				string dialgText = null;

				// Add returning false picks the list-full message; the list is saved only when the
				// add succeeds.
				if(FriendNameManager.Add(Battle.Setting.Instance.m_EnemyData.name))
				{
					FriendNameManager.Save();
					
					dialgText = "menu_friend_code_input_add_name";
				}
				else
				{
					dialgText = "menu_friend_code_input_name_max";
				}

				CanvasDialog canvas_dialog = disposableDialog(StringTable.Instance.GetText(dialgText), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.SetOnClickProc(
							() =>
							{
								SetPhase(PHASE.UPDATE);
								
								canvas_dialog.Close(
						() =>
						{
							Destroy(canvas_dialog.gameObject);
						});
							});
			}
			break;
		// Sends a friend request for the opponent's displayed user ID; either result is shown in
		// the shared m_CanvasDialog, and UPDATE is set only after its close finishes.
		case PHASE.CONNECT_FRIEND_REQUEST:
			if(IsPhaseInit())
			{
				new ConnectFriendRequest(Battle.Setting.Instance.m_EnemyData.disp_user_id,
				(connect, response) => 
				{
					if(response.result)
					{
						//開くと読み込み
						m_CanvasDialog.Init(StringTable.Instance.GetText("menu_friendcode_send_complate"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						m_CanvasDialog.Open();
						//閉じると読み込み
						m_CanvasDialog.SetOnClickProc(() =>
						{
							m_CanvasDialog.Close(() =>
							{
								//閉じ終わったら更新に変更
								SetPhase(PHASE.UPDATE);
							});
						});
					}
					else
					{
						//開くと読み込み
						m_CanvasDialog.Init(response.error, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
						m_CanvasDialog.Open();
						//閉じると読み込み
						m_CanvasDialog.SetOnClickProc(() =>
						{
							m_CanvasDialog.Close(() =>
							{
								//閉じ終わったら更新に変更
								SetPhase(PHASE.UPDATE);
							});
						});
					}
				});
			}
			break;
		// Shows a fixed message in a disposable dialog and returns to UPDATE on click.
		case PHASE.ERROR:
			if(IsPhaseInit())
			{
				string errorMessage = "再戦できませんでした";

				CanvasDialog canvas_dialog = disposableDialog(errorMessage,CanvasDialog.BTN_TYPE.OK,CanvasDialog.SIZE_TYPE.MIDIUM);
				canvas_dialog.SetOnClickProc(() =>
				{
					SetPhase(PHASE.UPDATE);

					canvas_dialog.Close(() =>
					{
						Destroy(canvas_dialog.gameObject);
					});
				});
			}
			break;
		// Fades out over 0.2 seconds, then finishes the state if another menu state was requested,
		// otherwise loads BattleScene.
		case PHASE.OUT:
			if(IsPhaseInit())
			{
				m_ParentScene.MenuFadeOut(0.2f);
			}
			if(!m_ParentScene.IsMenuFade())
			{
				if(IsReqChangeState())
				{
					SetPhase(PHASE.EXIT);
				}
				else
				{
					//戦闘に飛ぶ
					Application.LoadLevel("BattleScene");
				}
			}
			break;

		// SetFinishState is called once, on setup.
		case PHASE.EXIT:
			if(IsPhaseInit())
			{
				SetFinishState(true);
			}
			break;
		}
	}


	//-------------------------------------------------------
	// Virtual-Function
	//-------------------------------------------------------
	public override void StateOut()
	{
		// ClickBattleEnd and ClickNextMatch call this right after requesting the next state, which
		// OUT then checks through IsReqChangeState.
		SetPhase(PHASE.OUT);
	}
	/// <summary>
	/// Does nothing; Start disables the return button.
	/// </summary>
	public override void ProcReturnBtn()
	{
	}

	/// <summary>
	/// Steps of the rank animation; what follows INIT, STAR_ANIM or SCALE_OUT is chosen by
	/// RankerClass.GetNext in ChangeAnimPhase, while SCALE_IN, CLASS_ANIM and SCALE_OUT always run
	/// in that order.
	/// </summary>
	private enum ANIM_PHASE
	{
		INIT,
		STAR_ANIM,
		SCALE_IN,
		CLASS_ANIM,
		SCALE_OUT,
		FINISH
	}

	/// <summary>
	/// Called every update in RANK_UP_ACT; each step's setup runs once through IsAnimPhaseInit and
	/// the step then waits for animation or tween callbacks to advance.
	/// </summary>
	private void UpdateRankAnim()
	{
		if (m_RankerClass == null)
		{
			return;
		}
		switch (m_AnimPhase)
		{
			case ANIM_PHASE.INIT:
				//ランクアニメーションの初期セットアップ
				if (IsAnimPhaseInit())
				{
					// Gives the display the pre-battle rank and stars and the current ones, so
					// GetNext can report which animation comes next.
					string befoeRankId = Battle.Setting.Instance.m_BeforeBattleRankData.before_battle_rank_id.ToString();
					int beforeStar = Battle.Setting.Instance.m_BeforeBattleRankData.before_star;
					string afterRankId = UserStatusManager.data.battle_rank_id;
					int afterStar = UserStatusManager.data.star;

					m_RankerClass.SetViewChangeData(RankerTable.Get(befoeRankId), beforeStar, RankerTable.Get(afterRankId), afterStar);
					ChangeAnimPhase();
				}
				break;

			case ANIM_PHASE.STAR_ANIM:
				//星が動く
				if (IsAnimPhaseInit())
				{
					m_RankerClass.PlayAnim(() =>
					{
						ChangeAnimPhase();
					});
				}
				break;

			case ANIM_PHASE.SCALE_IN:
				//星を中心へ移動
				//拡大
				if (IsAnimPhaseInit())
				{
					// The dim backdrop is built once: stretched over the whole parent with zero
					// size delta, black at 40 percent alpha, and the rank display moved to the
					// last sibling so it draws above it.
					if (m_AnimBgRect == null)
					{
						GameObject animBg = new GameObject("AnimBg");
						m_AnimBgRect = animBg.AddComponent<RectTransform>();
						m_AnimBgRect.SetParent(transform, false);

						m_AnimBgRect.anchorMin = Vector2.zero;
						m_AnimBgRect.anchorMax = Vector2.one;
						m_AnimBgRect.sizeDelta = Vector2.zero;

						CustomImage image = m_AnimBgRect.gameObject.AddComponent<CustomImage>();
						image.color = new Color(0.0f, 0.0f, 0.0f, 0.4f);

						m_RankerClass.transform.SetAsLastSibling();
					}
					m_AnimBgRect.gameObject.SetActive(true);
					
					// Centers and enlarges the rank display, about one second in total, before the
					// class animation.
					moveRankerPrefab(() =>
					{
						//アニメ
						SetAnimPhase(ANIM_PHASE.CLASS_ANIM);
					});
				}
				break;

			case ANIM_PHASE.CLASS_ANIM:
				//星の演出と合わせてクラスランクとテキスト演出
				if (IsAnimPhaseInit())
				{
					// Two animations end independently here, the rank display's and the text
					// sprite's; FinishProc ignores the first call and moves to SCALE_OUT on the
					// second, whichever comes first.
					bool anim_finish = false;
					System.Action FinishProc = () =>
					{
						if (!anim_finish)
						{
							anim_finish = true;
						}
						else
						{
							SetAnimPhase(ANIM_PHASE.SCALE_OUT);
						}
					};
					m_RankerClass.PlayAnim(() =>
					{
						FinishProc();
					});
					
					// The rank change text sprite is created once, 124 units above the center, at
					// GUI order 75, just below the dialogs at 76.
					if (m_MenuSpriteRankChangeText == null)
					{
						var menuSprite = MenuCommon.InstantiateMenuSsSprite();
						menuSprite.transform.SetParent(transform, false);
						//テキスト表示位置はめんどいので直打ち
						menuSprite.transform.localPosition = new Vector3(0.0f, 124.0f);
						m_MenuSpriteRankChangeText = menuSprite.GetComponent<MenuSprite>();

						var sortingLayer = menuSprite.AddComponent<SortingLayer>();
						sortingLayer.SetAllChildren = true;
						sortingLayer.LayerName = "GUI";
						sortingLayer.OrderInLayer = 75;

					}
					if (!m_MenuSpriteRankChangeText.gameObject.activeSelf)
					{
						m_MenuSpriteRankChangeText.gameObject.SetActive(true);
					}
					// The rank-up or rank-down text animation is chosen from RankerClass.IsRankUp.
					m_MenuSpriteRankChangeText.ChangeAnime(m_RankerClass.IsRankUp() ? m_SsAnimRankUpText : m_SsAnimRankDownText, false);
					m_MenuSpriteRankChangeText.SetPlayCallbackStartCoroutine(null, (sprite) =>
					{
						FinishProc();
					});
					m_MenuSpriteRankChangeText.Stop(0);
					m_MenuSpriteRankChangeText.Play(0, 79, false);
				}
				break;

			case MenuStateBattleResult.ANIM_PHASE.SCALE_OUT:
				//演出終わったから縮小
				if (IsAnimPhaseInit())
				{
					// Hides the text and tweens the display home; the backdrop is hidden only
					// after both return tweens complete, then GetNext decides whether more star or
					// rank animation follows.
					m_MenuSpriteRankChangeText.gameObject.SetActive(false);
					returnRankerPrefab(()=>
						{
							m_AnimBgRect.gameObject.SetActive(false);
							ChangeAnimPhase();
						});
				}
				break;

			// ChangeAnimPhase also sets RANK_GET_REWARD when GetNext reports ALL_FINISH, so the
			// outer phase moves on by either path.
			case MenuStateBattleResult.ANIM_PHASE.FINISH:
				SetPhase(PHASE.RANK_GET_REWARD);
				break;
		}
	}

	/// <summary>
	/// ALL_FINISH ends the rank sequence, STAR_ANIM plays the stars in place, and RANK_ANIM goes
	/// through the enlarged class animation.
	/// </summary>
	private void ChangeAnimPhase()
	{
		switch(m_RankerClass.GetNext())
		{
			case RankerClass.NEXT_ANIM.ALL_FINISH:
				//このまま終わる
				SetAnimPhase(ANIM_PHASE.FINISH);
				SetPhase(MenuStateBattleResult.PHASE.RANK_GET_REWARD);
				break;

			case RankerClass.NEXT_ANIM.STAR_ANIM:
				//星ランクアニメ
				SetAnimPhase(ANIM_PHASE.STAR_ANIM);
				break;

			case RankerClass.NEXT_ANIM.RANK_ANIM:
				//デカくしてクラスランクアニメ
				SetAnimPhase(ANIM_PHASE.SCALE_IN);
				break;
		}
	}

	/// <summary>
	/// Created on the first SCALE_IN and only toggled active afterwards.
	/// </summary>
	private RectTransform			m_AnimBgRect;
	private ANIM_PHASE				m_AnimPhase;
	private bool					m_AnimPhaseInit;

	/// <summary>
	/// One-shot init flag: after SetAnimPhase, the first IsAnimPhaseInit call returns true and
	/// clears it, so each step's setup runs once even if the same step is set again.
	/// </summary>
	private void SetAnimPhase(ANIM_PHASE phase)
	{
		m_AnimPhaseInit = true;
		m_AnimPhase = phase;
	}

	private bool IsAnimPhaseInit()
	{
		bool result = m_AnimPhaseInit;
		m_AnimPhaseInit = false;

		return result;
	}


	private MenuSprite				m_MenuSpriteRankChangeText;

	/// <summary>
	/// Home position and scale of the rank display, recorded in instantiateRankerClass and restored
	/// by returnRankerPrefab.
	/// </summary>
	private Vector2					m_PrevTrans;
	private Vector3					m_PrevScale;

	//	-------------------------------------------------------
	// イベント
	//-------------------------------------------------------
	// カウントスキップボタンクリック
	public void ClickCountupSkip()
	{
		// Works only during the count-up; the flag is reset at each SCORE_VIEW setup outside
		// friend battles, and while set the next update shows the final value and ends the
		// count-up.
		if(GetPhase() != (int)PHASE.SCORE_VIEW)
		{
			return;
		}
		m_SkipCountup = true;
	}

	public void ClickBattleEnd()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}
		// LEAVE_ROOM makes a repeated click fail the UPDATE check; StateOut then replaces it with
		// OUT straight away.
		SetPhase(PHASE.LEAVE_ROOM);
		
		System.Action endAction = () =>
			{
				if(!m_IsSoloMission)
				{
					ReqChangeState(MenuSceneMain.MenuState.BattleTop);
				}
				else
				{
					ReqChangeState(MenuSceneMain.MenuState.BattleTop);
				}
				StateOut();
			};
		endAction();

	}

	public void ClickNextMatch()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}
		SetPhase(PHASE.LEAVE_ROOM);

		System.Action endAction = () =>
			{
				// Copies the finished battle's type to the parent scene before any state change.
				m_ParentScene.m_BattleType = Battle.Setting.Instance.m_BattleType;

				// A closed mission shows a notice and returns to BattleTop after OK; an open one
				// stores its ID on the parent scene and goes to mission matching.
				if (m_IsSoloMission)
				{
					//いけるかどうかはこのページで判定してしまう
					T_solo_adventure_data soloData = SoloAdventureManager.Get(Battle.Setting.Instance.m_MissionID);
					if (!SoloAdventureManager.IsOpenAdventure(soloData))
					{
						GameObject dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
						dialog.transform.SetParent(transform, false);

						CanvasDialog closeDialog = dialog.GetComponent<CanvasDialog>();
						closeDialog.SetSortingLayer("GUI");
						closeDialog.SetOrderInLayer(76);
						closeDialog.Init(StringTable.Instance.GetText("menu_battle_mission_is_closed"),CanvasDialog.BTN_TYPE.OK,CanvasDialog.SIZE_TYPE.MIDIUM);
						closeDialog.AddFade();
						closeDialog.Open();

						closeDialog.SetOnClickProc(
						() =>
						{
							ReqChangeState(MenuSceneMain.MenuState.BattleTop);
							StateOut();
						});

					}
					else
					{
						m_ParentScene.m_SoloAdventureId = Battle.Setting.Instance.m_MissionID;
						ReqChangeState(MenuSceneMain.MenuState.BattleMissionMatching);
						StateOut();
					}
				}
				else
				{
					// All other battle types go back to BattleMatching.
					ReqChangeState(MenuSceneMain.MenuState.BattleMatching);
					StateOut();
				}

				
			};
		endAction();

	}
	
	//フレンド申請!!
	public void ClickFrendRequest()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}


		// Only starts the confirmation; the name is added in FRIEND_REQUEST.
		SetPhase(PHASE.FRIEND_CONFIRM);
	}

	public void ClickRematch()
	{
		if(GetPhase() != (int)PHASE.UPDATE)
		{
			return;
		}
	}

	//-------------------------------------------------------
	// Private-Function
	//-------------------------------------------------------
	void SetFormatedParamText(PARAMETER type, int value)
	{
		// Only WIN_NUM has a text field; any other type only logs a warning.
		switch(type)
		{
		case PARAMETER.WIN_NUM:
			m_NumTextWinNum.text = string.Format(m_BattleNumFormat, value);
			break;
		
		default:
			Debug.LogWarning("Failed GetFormatedParamText !!!!! type:" + type);
			break;
		}
	}

	/// <summary>
	/// Creates a fresh dialog each call on GUI order 76 with a fade and opens it; callers close it
	/// and then Destroy its GameObject in the close callback.
	/// </summary>
	private CanvasDialog disposableDialog(string dialog_message, CanvasDialog.BTN_TYPE btn_type = CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE size_type = CanvasDialog.SIZE_TYPE.MIDIUM)
	{
		// ダイアログ生成
		GameObject dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		dialog.transform.SetParent(transform, false);
		CanvasDialog canvas_dialog = dialog.GetComponent<CanvasDialog>();
		canvas_dialog.SetSortingLayer("GUI");
		canvas_dialog.SetOrderInLayer(76);
		canvas_dialog.Init(dialog_message, btn_type, size_type);
		canvas_dialog.AddFade();
		canvas_dialog.Open();

		return canvas_dialog;
	}

	/// <summary>
	/// Two chained tweens: 0.2 seconds to (0, 0) with easeInOutExpo, then 0.8 seconds to scale 1.8
	/// with easeOutBounce; proc runs after the scale tween, if not null.
	/// </summary>
	private void moveRankerPrefab(System.Action proc)
	{
		LeanTween.move(m_RankerClass.m_Rect,
				new Vector2(0, 0),
				0.2f)
				.setEase(LeanTweenType.easeInOutExpo)
				.setOnComplete(() =>
				{
					LeanTween.scale(m_RankerClass.m_Rect,
							new Vector3(1.8f, 1.8f, 1.8f),
							0.8f)
							.setEase(LeanTweenType.easeOutBounce)
							.setOnComplete(() =>
							{
								if (proc != null)
								{
									proc();
								}
							});
				});
	}

	/// <summary>
	/// Runs the scale and move tweens together, both 0.2 seconds, back to m_PrevScale and
	/// m_PrevTrans; CompleteProc counts completions and calls proc only on the second.
	/// </summary>
	private void returnRankerPrefab(System.Action proc)
	{
		bool complete = false;
		System.Action CompleteProc = () =>
			{
				if (!complete)
				{
					complete = true;
				}
				else
				{
					if (proc != null)
					{
						proc();
					}
				}
			};

		LeanTween.scale(m_RankerClass.m_Rect,
				new Vector3(m_PrevScale.x, m_PrevScale.y, m_PrevScale.z),
				0.2f)
				.setEase(LeanTweenType.easeInOutExpo)
				.setOnComplete(() =>
						{
							CompleteProc();
						});
		LeanTween.move(m_RankerClass.m_Rect,
				new Vector2(m_PrevTrans.x, m_PrevTrans.y),
				0.2f)
				.setEase(LeanTweenType.easeInOutExpo)
				.setOnComplete(() =>
						{
							CompleteProc();
						});
	}

	/// <summary>
	/// Places the display at (8, 156) with scale 1.3 and stores these as its home values, so
	/// changing them here also changes where returnRankerPrefab sends it back.
	/// </summary>
	private void instantiateRankerClass()
	{
		GameObject rankerClass = Instantiate(m_RankerClassPrefab);
		rankerClass.transform.SetParent(transform, false);
		m_RankerClass = rankerClass.GetComponent<RankerClass>();
		RectTransform rt = m_RankerClass.GetComponent<RectTransform>();
		rt.localPosition = new Vector2(8.0f, 156.0f);
		rt.localScale = new Vector3(1.3f, 1.3f, 1.3f);

		m_PrevTrans = new Vector2(rt.localPosition.x, rt.localPosition.y);
		m_PrevScale = new Vector3(rt.localScale.x, rt.localScale.y, rt.localScale.z);
	}

	/// <summary>
	/// Handles one reward per call: the first entry is shown, and on click it is removed and the
	/// same phase set again so the setup runs for the next entry; an empty list moves to
	/// next_phase.
	/// </summary>
	void setRewardDialog(PHASE now_phase, PHASE next_phase, ref List<RewardDataBase.RewardData> list_org)
	{
		// The local variable refers to the same list object, so RemoveAt shortens the shared
		// reward list.
		List<RewardDataBase.RewardData> list = list_org;
		if(list.Count <= 0)
		{
			SetPhase(next_phase);
			return;
		}

		RewardDataBase.RewardData data = list[0];
		//スリーブの演出は消す
		if (now_phase == PHASE.RANK_GET_REWARD)
		{
			// int.Parse throws if card_sleeve_id is not an integer string; the ID is recorded and
			// replaced with "-1" before the existence check.
			m_GetSleeveID.Add(int.Parse(data.card_sleeve_id));
			data.card_sleeve_id = "-1";
		}
		// Entries with no data are dropped without a dialog, and the phase is set again to handle
		// the next one.
		if(!data.IsExistData())
		{
			list.RemoveAt(0);
			SetPhase(now_phase);
			return;
		}

		string dialogText = string.Empty;
		CanvasDialog.BTN_TYPE btnType = CanvasDialog.BTN_TYPE.OK;
		CanvasDialog.SIZE_TYPE size = CanvasDialog.SIZE_TYPE.MIDIUM;

		// 各フェーズに応じた報酬確認ダイアログ
		switch(now_phase)
		{
			// Mission rewards use the larger dialog and a format taking the mission's enemy name
			// and the reward text; other phases append the acquisition word on a new line.
			case PHASE.MISSION_CLEAR_REWARD:
				dialogText = string.Format(StringTable.Instance.GetText("menu_battle_result_mission_clear_dialog"), SoloAdventureTable.GetEnemyUserName(Battle.Setting.Instance.m_MissionID),data.GetReceiveText(false));
				size = CanvasDialog.SIZE_TYPE.LARGE;
				break;
			default:
				dialogText = data.GetReceiveText(false);
				dialogText = dialogText + "\n" + StringTable.Instance.GetText("word_acquisition");
				break;
		}

		CanvasDialog canvas_dialog = disposableDialog(dialogText,btnType,size);
		// The sound handle is kept so the click handler can stop it.
		int voiceHandle = DSM.Play("SE", "91_MissionReward");
		canvas_dialog.SetOnClickProc(
		() =>
		{
			DSM.Stop(voiceHandle);

			canvas_dialog.Close(
				() =>
				{
					Destroy(canvas_dialog.gameObject);
				});
			// Removal and SetPhase happen on click, while Close is still fading.
			list.RemoveAt(0);
			SetPhase(now_phase);
		});
	}

	//-------------------------------------------------------
	// ENUM
	//-------------------------------------------------------
	// ボタン種類
	public enum BTN
	{
		NONE,
		REMATCH,
		END_BATTLE,
		NEXT_MATCH
	}

	// パラメータ種類
	enum PARAMETER
	{
		WIN_NUM = 0,	// 勝利数
		/// <summary>
		/// END is the number of parameters and the stop value for the friend battle loop and for
		/// m_ViewParam.
		/// </summary>
		END,
	}

	// フェーズ
	enum PHASE
	{
		/// <summary>
		/// The Click handlers compare these values as ints against GetPhase.
		/// </summary>
		IN = 0,
		SCORE_VIEW = 1,
		DAILY_BONUS_CHECK = 2,
		DAILY_BONUS_GET = 3,
		BATTLE_REWARD = 4,			// バトル報酬受取
		MISSION_CLEAR_REWARD = 5,	// ミッション報酬受取
		RANK_UP_ACT = 6,			// ランク昇格演出
		RANK_GET_REWARD = 7,		// ランク昇格報酬
		RANK_GET_SLEEVE = 8,
		UPDATE = 9,
		FRIEND_CONFIRM = 10,
		FRIEND_REQUEST = 11,
		CONNECT_FRIEND_REQUEST = 12,
		ERROR = 13,
		OUT = 14,
		LEAVE_ROOM = 15,
		EXIT,
	}

	//-------------------------------------------------------
	// Class ResultParameter
	//-------------------------------------------------------
	private class ResultParameter
	{
		/// <summary>
		/// ResultParameter holds the values to show and a float counter that climbs toward one of
		/// them on each Countup call.
		/// </summary>
		public int m_WinNum;	// 勝利数

		PARAMETER m_ParamType;	// 現在セットしているパラメータ種類
		
		int m_Target;	// 目標値
		float m_Value;	// 現在の加算値
		float m_Speed;	// 加算速度

		public ResultParameter()
		{
		}
		
		// 加算データセット
		public void SetCountupParameter(PARAMETER param)
		{
			// END or beyond is rejected with a warning and keeps the previous target.
			if(param >= PARAMETER.END)
			{
				Debug.LogWarning("Failed SetCountupParameter !!!! type:" + param);
				return;
			}
			
			m_Value = 0f;
			m_ParamType = param;
			
			switch(m_ParamType)
			{
			case PARAMETER.WIN_NUM:
				m_Target = m_WinNum;
				break;
			}
			
			// 0なら速度使わない
			if(m_Target <= 0)
			{
				// With no speed, IsCountupFinish is true at once, because 0 is at least any target
				// of 0 or less.
				m_Speed = 0;
				return;
			}

			// 上昇速度調整
			int numLength = (int)Mathf.Log10(m_Target) + 1;
			if(numLength <= 2)
			{
				m_Speed = 0.5f;
			}
			else if(numLength <= 3)
			{
				m_Speed = m_Target / 50f;
			}
			else
			{
				m_Speed = m_Target / 100f;
			}
		}
		
		// 加算値更新
		public int Countup()
		{
			// Returns the target once reached, so overshoot from a fractional speed is never
			// shown.
			m_Value += m_Speed;
			
			// 終端値で止める
			if(IsCountupFinish())
			{
				return m_Target;
			}
			return (int)m_Value;
		}
		
		// 加算終了してるのなら確認
		public bool IsCountupFinish()
		{
			return (int)m_Value >= m_Target;
		}
		
		/// <summary>
		/// The full target, which the skip and the friend battle path display directly.
		/// </summary>
		public int GetCountupedValue()
		{
			return m_Target;
		}
	}
}
