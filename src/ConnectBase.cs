/*
 * Base class for server requests: a derived connection calls Connect, which adds the shared
 * parameters, builds the URL, shows the connecting icon and starts CreateResponse as a coroutine
 * on DontDestroyManager. When the response string is ready, ResponseCallBack (or DummyConnect)
 * wraps it in a ResponseData and passes it through ProcResult, then hands it to the caller's
 * Callback. ProcResult spreads each known JSON section to its data manager and then stores any new
 * request id and encryption key. The static m_is_failded_save flag is shared by every connection:
 * once a parse or save fails, all later responses skip processing until the user confirms the
 * failure dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public abstract class ConnectBase
{
	/// <summary>
	/// Sorting layer, sorting order and m_Layer are passed to ConnectingIcon.Disp on each Connect,
	/// so changing these statics affects every later request.
	/// </summary>
	public static string m_SortingLayer = "Top";
	public static int m_SortingOrder = GameDefine.SORT_ORDER_SYSTEM;

	/// <summary>
	/// Called after ProcResult, with the connection that made the request and the parsed response,
	/// whether or not it succeeded.
	/// </summary>
	public delegate void Callback(ConnectBase connect, ResponseData response);

	protected Dictionary<string, string> m_request;

	protected string m_url = string.Empty;
	protected string m_response = string.Empty;
	protected string m_error = string.Empty;

	public static string m_last_request;
	public static string m_last_request_decode;
	public static string m_last_response;
	public static string m_last_response_decode;

	protected bool m_is_response_json = true;
	protected bool m_do_encryption = true; //基本暗号化する
	/// <summary>
	/// One-shot switch set by SetHideConnectingOnce: the next Connect skips the connecting icon and
	/// clears the flag again.
	/// </summary>
	private static bool m_HideConnectingOnce;
	public static int m_Layer;

	public static string s_error_code = string.Empty;

	/// <summary>
	/// Shared across all connections; set when a manager's ParseJson or save returns false, and
	/// cleared only by the OK button of the dialog that FaildedSave opens.
	/// </summary>
	public static bool m_is_failded_save;
	/// <summary>
	/// Stops FaildedSave from opening a second dialog while one is already showing.
	/// </summary>
	public static bool m_is_failded_save_dialog;

	protected Callback m_CallbackProc;

	protected bool m_isGetConnect;
	protected bool m_isNoUseCommonParam;

	public ConnectBase() { }
	public static bool IsFaildedSave() { return m_is_failded_save; }
	public static string GetErrorCode() { return s_error_code; }
	public static void ResetErrorCode() { s_error_code = string.Empty; }

	~ConnectBase() { }

	/// <summary>
	/// Adds the common parameters to the caller's dictionary itself, so the same dictionary can't
	/// be passed twice unless m_isNoUseCommonParam is set, because Dictionary.Add throws on a
	/// repeated key.
	/// </summary>
	protected virtual void Connect(string controller, Dictionary<string, string> request, Callback proc)
	{
		if( !m_isNoUseCommonParam ) SetCommonParam(request);
		m_CallbackProc = proc;
		// The URL ends with "?" so query parameters can be appended after the controller path.
		m_url = ConnectDefine.GetURL() + controller + "?";
		m_request = request;
		if(!m_HideConnectingOnce) ConnectingIcon.Disp(m_Layer, m_SortingLayer, m_SortingOrder);
		else m_HideConnectingOnce = false;
		// ConnectBase is not a MonoBehaviour, so its coroutines run on the persistent
		// DontDestroyManager instance.
		DontDestroyManager.Instance.StartCoroutine( CreateResponse() );
	}

	/// <summary>
	/// Handles a response without any network round trip: it parses whatever is already in
	/// m_response and runs the same result handling and callback as a real response.
	/// </summary>
	protected virtual void DummyConnect()
	{
		ResponseData response = new ResponseData(m_response);
		ProcResult(response);

		if (m_CallbackProc != null) m_CallbackProc(this, response);
	}

	/// <summary>
	/// Default implementation waits one frame and then delivers m_response unchanged; derived
	/// classes override this to do the real request and fill m_response first.
	/// </summary>
	protected virtual IEnumerator CreateResponse()
	{
		yield return null;
		DontDestroyManager.Instance.StartCoroutine( ResponseCallBack() );
	}

	protected IEnumerator ResponseCallBack(bool result = false)
	{
		ResponseData response = new ResponseData(m_response);
		// Passing true forces result to true even when the parsed response reported failure, so
		// ProcResult takes the success branch.
		if(result) response.result = true;
		ProcResult(response);

		if (m_CallbackProc != null) m_CallbackProc(this, response);
		yield return null;
	}

	void ErrorConnect()
	{
		// A null body gives a ResponseData that reaches the callback as the error case.
		ResponseData response = new ResponseData(null);
		ProcResult(response);

		if (m_CallbackProc != null) m_CallbackProc(this, response);
	}

	protected virtual void ProcResult(ResponseData response)
	{
		// While a save failure is pending, this returns before hiding the icon, applying data or
		// updating the session key; callers still invoke their callback afterwards.
		if( m_is_failded_save ) return;

		ConnectingIcon.Hide();

		// Each section below is optional and applied only when its field is present. Sections
		// whose parser returns false mark the save as failed, but processing continues so the
		// remaining sections are still applied.
		if (response.result)
		{
			JsonData data = response.dataJson;
			if (data != null && data.GetJsonType() != JsonType.None)
			{
				JsonData registerData = data.GetField("RegisterData");
				if (registerData != null)
				{
					Debug.Log("RegisterData:" + registerData.ToJson());
					foreach (string key in registerData.Keys)
					{
						JsonData json = registerData[key];
						Debug.Log("key:" + key + " val:" + json);
						// Every RegisterData entry is stored in PlayerPrefs under its own key as a
						// string, then saved once after the loop.
						PlayerPrefs.SetString(key, json.ToString());
					}
					PlayerPrefs.Save();
				}

				JsonData sessionData = data.GetField("SessionData");
				if (sessionData != null)
				{
					Debug.Log("SessionData:" + sessionData.ToJson());
					JsonData session_id = sessionData.GetField("session_id");
					JsonData session_key = sessionData.GetField("session_key");
					SessionDataManager.Set(session_id.ToString(), session_key.ToString());
				}

				JsonData userStatusData = data.GetField("UserStatusData");
				if (userStatusData != null)
				{
					// Both the user status parse and the friend name save can set the failure
					// flag, and the status view is flagged for refresh either way.
					if(!UserStatusManager.ParseJson(userStatusData)) m_is_failded_save = true;
					if(!FriendNameManager.Save()) m_is_failded_save = true;
					UserStatusView.status_update = true;
				}

				JsonData commonData = data.GetField("CommonData");
				if (commonData != null)
				{
					Debug.Log("CommonData:" + commonData.ToJson());
					bool jump_to_title = commonData.GetStringBool("jump_to_title");
					SessionDataManager.SetCommonData(jump_to_title);

					UserStatusManager.SetFixingInfo();
					UserStatusManager.data.friend_req_new = commonData.GetStringBool("exists_new_friend_request");
					UserStatusManager.data.have_tournament_auth = commonData.GetStringBool("have_tournament_auth");
					UserStatusManager.data.is_ranked_battle = commonData.GetStringBool("is_ranked_battle");
				}

				//カードバインダー
				JsonData cardBinderData = data.GetField("CardBinderData");
				if (cardBinderData != null) if(!UserCardDataManager.ParseJson(cardBinderData)) m_is_failded_save = true;

				//デッキセット
				JsonData deckData = data.GetField("DeckData");
				if (deckData != null) if(!DeckManager.Instance.ParseJson(deckData)) m_is_failded_save = true;

				//リミテッドデッキセット
				JsonData limitedDeckData = data.GetField("LimitedDeckData");
				if (limitedDeckData != null)
				{
					Debug.Log("LimitedDeckData:" + limitedDeckData.ToJson());
					DeckManager.Instance.ParseJsonLimited(limitedDeckData);
				}

				//ガシャ一覧
				JsonData gashaData = data.GetField("GashaListData");
				if (gashaData != null)
				{
					Debug.Log("GashaData:" + gashaData.ToJson());
					GashaListDataManager.ParseJson(gashaData);
				}

				//報酬ガシャ一覧
				JsonData gashaShownRewardData = data.GetField("ShownGashaRewardListData");
				if (gashaShownRewardData != null)
				{
					Debug.Log("GashaShownRewardData:" + gashaShownRewardData.ToJson());
					GashaListDataManager.ParseJsonReward(gashaShownRewardData);
				}

				//戦場背景
				JsonData battleBgData = data.GetField("BattleBGData");
				if (battleBgData != null)
				{
					Debug.Log("BattleBGData:" + battleBgData.ToJson());
					if(!DigitalItemBattleBgManager.ParseJson(battleBgData)) m_is_failded_save = true;
				}

				//戦場エフェクト
				JsonData battleEffectData = data.GetField("BattleEffectData");
				if (battleEffectData != null)
				{
					Debug.Log("BattleEffectData:" + battleEffectData.ToJson());
					if(!DigitalItemBattleEffectManager.ParseJson(battleEffectData)) m_is_failded_save = true;
				}

				//メニューキャラ
				JsonData menuCharData = data.GetField("MenuCharData");
				if (menuCharData != null)
				{
					Debug.Log("MenuCharData:" + menuCharData.ToJson());
					if(!DigitalItemMenuCharManager.ParseJson(menuCharData)) m_is_failded_save = true;
				}

				//マッチングメッセージ
				JsonData matchingMessageData = data.GetField("MatchingMessageData");
				if (matchingMessageData != null)
				{
					Debug.Log("MatchingMessageData:" + matchingMessageData.ToJson());
					if(!DigitalItemMatchingMessageManager.ParseJson(matchingMessageData)) m_is_failded_save = true;
				}

				//カードスリーブ
				JsonData cardSleeveData = data.GetField("CardSleeveData");
				if (cardSleeveData != null)
				{
					Debug.Log("CardSleeveData:" + cardSleeveData.ToJson());
					if(!DigitalItemCardSleeveManager.ParseJson(cardSleeveData)) m_is_failded_save = true;
				}

				//デッキスロット
				JsonData deckSlotData = data.GetField("DeckSlotData");
				if (deckSlotData != null)
				{
					Debug.Log("DeckSlotData:" + deckSlotData.ToJson());
					if(!DigitalItemDeckSlotManager.ParseJson(deckSlotData)) m_is_failded_save = true;
				}

				//ドラゴンボール
				JsonData dragonBallData = data.GetField("DragonBallData");
				if (dragonBallData != null)
				{
					Debug.Log("DragonBallData:" + dragonBallData.ToJson());
					DragonBallManager.ParseJson(dragonBallData);
				}

				// ドラゴンレーダー
				JsonData dragonradarData = data.GetField("DragonRadarData");
				if (dragonradarData != null)
				{
					Debug.Log("DragonRadarData:" + dragonradarData.ToJson());
					DragonRadarManager.ParseJson(dragonradarData);
				}

				// ミッション
				JsonData missionData = response.dataJson.GetField("MissionData");
				if (missionData != null)
				{
					Debug.Log("MissionData:" + missionData.ToJson());
					MissionDataManager.ParseJson(missionData);
				}

				JsonData soloAdventureData = response.dataJson.GetField("SoloAdventureData");
				if (soloAdventureData != null)
				{
					Debug.Log("SoloAdventureData:" + soloAdventureData.ToJson());
					SoloAdventureManager.ParseJson(soloAdventureData);
                }

				JsonData soloAdventureRewardData = response.dataJson.GetField("SoloAdventureRewardData");
				if (soloAdventureRewardData != null)
				{
					Debug.Log("SoloAdventureRewardData:" + soloAdventureRewardData.ToJson());
					SoloAdventureManager.ParseJsonReward(response.dataJson);
				}

				JsonData cardScanBonusData = response.dataJson.GetField("CardScanBonusData");
				if (cardScanBonusData != null)
				{
					Debug.Log("CardScanBonusData:" + cardScanBonusData.ToJson());
					CardScanBonusDataManager.ParseJson(cardScanBonusData);
				}

				JsonData gashaCountData = response.dataJson.GetField("GashaCountData");
				if (gashaCountData != null)
				{
					Debug.Log("GashaCountData:" + gashaCountData.ToJson());
					GashaCountDataManager.ParseJson(gashaCountData);
				}

				//大会データ一式
				JsonData TournamentSheetData = data.GetField("TournamentSheetData");
				if (TournamentSheetData != null)
				{
					TournamentSheetDataManager.ParseJson(TournamentSheetData);
				}
				JsonData TournamentUserData = data.GetField("TournamentUserData");
				if (TournamentUserData != null)
				{
					TournamentUserDataManager.ParseJson(TournamentUserData);
				}
				JsonData TournamentListData = data.GetField("TournamentListData");
				if (TournamentListData != null)
				{
					Debug.Log("TournamentListData" + TournamentListData.ToJson());
					TournamentListDataManager.ParseJson(TournamentListData);
				}
				JsonData TournamentData = data.GetField("TournamentData");
				if (TournamentData != null)
				{
					TournamentDataManager.ParseJson(TournamentData);
				}
				JsonData TournamentOpenTimeData = data.GetField("TournamentOpenTimeData");
				if (TournamentOpenTimeData != null)
				{
					Debug.Log("TournamentOpenTimeData" + TournamentOpenTimeData.ToJson());
					TournamentOpenTimeDataManager.ParseJson(TournamentOpenTimeData);
				}
				JsonData TournamentNoticeData = data.GetField("TournamentNoticeData");
				if (TournamentNoticeData != null)
				{
					TournamentNoticeDataManager.ParseJson(TournamentNoticeData);
				}
			}

			// FaildedSave runs once, after all sections, so one failure in any section wipes all
			// the local data listed there.
			if(m_is_failded_save) FaildedSave();
		}
		else if(response.error != null)
		{
			Debug.Log("error:" + response.error_code);
		}

		// Runs for failed responses too: a new request id and key/iv pair is stored only when all
		// three values are non-empty, and it is used to encrypt the next request.
		if (!string.IsNullOrEmpty(response.request_id) && !string.IsNullOrEmpty(response.key) && !string.IsNullOrEmpty(response.iv))
		{
			SessionDataManager.SetConnectRequestID(response.request_id);
			SessionDataManager.SetEncryptionKey(response.key, response.iv);
		}
	}

	/// <summary>
	/// Turns the four hex digits captured in the "code" group into one UTF-16 char; for example
	/// "0041" is 65 and becomes "A".
	/// </summary>
	static string Replace(Match m)
	{
		int code = System.Convert.ToInt32(m.Groups["code"].Value, 16);
		return "" + (char)code;
	}
	public static string ReplaceUTF16(string text)
	{
		// Replaces each backslash-u escape with four hex digits by the character it encodes; text
		// without escapes comes back unchanged.
		return Regex.Replace(text, @"\\u(?<code>[0-9a-fA-F]{4})", Replace);
	}

	public void SetCommonParam(Dictionary<string,string> param)
	{
		// Every request carries the revision number and the platform name unless the connection
		// opts out through m_isNoUseCommonParam.
		param.Add("revision", 1323.ToString());
		param.Add("platform", ConnectDefine.PLATFORM);
	}

	// リクエストを暗号化する
	// 日本語はUTF16
	public static bool CreateCodedParamString(Dictionary<string,string> param, out string result)
	{
		// パラメータをJson化
		string serialized = UtilityFunc.Serialize(param);

		// 現在の暗号鍵を取得
		string key, iv;
		// When no key is available the plain JSON is returned in result and false tells the caller
		// that it is not encrypted.
		if( !SessionDataManager.GetEncryptionKey(out key, out iv) )
		{
			result = serialized;
			return false;
		}

		// 暗号化してBase64コーディング
		result = System.Convert.ToBase64String( StringEncrypter.EncryptString(serialized, key, iv, true) );

		// Swapping '+' for '-' and '/' for '_' gives the URL-safe Base64 alphabet, so the value
		// can go into a query string; '=' padding is kept.
		result = result.Replace("+", "-");
		result = result.Replace("/", "_");

		return true;
	}

	/// <summary>
	/// Joins the items' ToString values with commas and no trailing comma; for example the list 1,
	/// 2, 3 gives "1,2,3", and an empty list gives an empty string.
	/// </summary>
	protected string ReplaceListString<T>( List<T> list )
	{
		string tmp = string.Empty;
		if( list.Count > 0 )
		{
			for (int i = 0; i < list.Count; i++)
			{
				tmp += list[i].ToString();
				if( i + 1 < list.Count ) tmp += ",";
			}
		}
		return tmp;
	}

	public static string GetJsonParam( JsonData obj )
	{
		// Returns null for a JsonData that holds no value, so callers can tell a missing field
		// from an empty string.
		if( obj.GetJsonType() != JsonType.None ) return obj.ToString();
		else return null;
	}

	/// <summary>
	/// Affects only the next Connect call; calling it with false cancels a pending hide.
	/// </summary>
	public static void SetHideConnectingOnce(bool hide = true){ m_HideConnectingOnce = hide; }

	/// <summary>
	/// Builds a full-screen overlay dialog from the built-in prefab and adds a CanvasScaler that
	/// scales to the game's reference resolution.
	/// </summary>
	void InstantiateJumpToTitleOrUrlDialog(ResponseData response)
	{
		Debug.Log("<color=#ffff00>jump_to_title or jump_to_url connect_name:" + GetType().Name + "</color>");

		string filePath = StringTable.Instance.GetBuiltInFilePath("prefab/common/CanvasDialogPrefab");
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(filePath)) as GameObject;
		CanvasScaler scaler = obj.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
		scaler.referenceResolution = new Vector2(GameDefine.SCREEN_W, GameDefine.SCREEN_H);
		scaler.referencePixelsPerUnit = 1;

		// A URL jump needs both a target URL and a button label.
		bool is_jump_to_url = !string.IsNullOrEmpty(response.jump_to_url) && !string.IsNullOrEmpty(response.button_msg);
		// A YES_NO dialog is used only when the title flag and a complete URL jump are both
		// present; otherwise there is a single OK button.
		bool is_jump_to_title = response.jump_to_title && is_jump_to_url;

		CanvasDialog.BTN_TYPE type = is_jump_to_title ? CanvasDialog.BTN_TYPE.YES_NO : CanvasDialog.BTN_TYPE.OK;

		CanvasDialog dialog = obj.GetComponent<CanvasDialog>();
		dialog.m_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;

		dialog.AddFade(new Color(0f, 0f, 0f, 1f));

		dialog.Open();

		dialog.VisibleClosedEnable( true );

		System.Action proc_jump_to_title = () =>
		{
			dialog.Close(null);
			// The scene load waits until the dialog has finished closing, or has been destroyed,
			// before MenuScene is loaded.
			DontDestroyManager.Instance.StartCoroutine( WaitCallbackCoroutine(() => dialog != null && dialog.GetViewState() != CanvasDialog.VIEW_STATE.CLOSED, () =>
			{
				Application.LoadLevel("MenuScene");
			}) );
		};

		System.Action proc_jump_to_url = () =>
		{
			Application.OpenURL(response.jump_to_url);
		};

		if (is_jump_to_title)
		{
			dialog.Init(response.error, type, CanvasDialog.SIZE_TYPE.LARGE);
			dialog.StretchDialogHeight( 0 );

			CanvasButton btn;
			// Button 0 is the yes side and returns to the title; button 1 shows the server's label
			// and opens the URL.
			btn = dialog.GetButton(0);
			btn.SetButtonSprite(CanvasButton.SPRITE.NORMAL);
			btn.SetTextFromStringTable("word_ok");
			btn = dialog.GetButton(1);
			btn.SetButtonSprite(CanvasButton.SPRITE.NORMAL);
			btn.SetText(response.button_msg);

			dialog.SetOnClickProc((bool is_yes) =>
			{
				if( is_yes ) proc_jump_to_title();
				else proc_jump_to_url();
			});
		}
		else
		{
			dialog.Init(response.error, type, CanvasDialog.SIZE_TYPE.LARGE);
			dialog.StretchDialogHeight( 0 );

			// With one button, OK opens the URL when a complete URL jump is given and returns to
			// the title otherwise.
			if( is_jump_to_url )
			{
				dialog.GetButton(0).SetText(response.button_msg);
				dialog.SetOnClickProc(() =>
				{
					proc_jump_to_url();
				});
			}
			else
			{
				dialog.SetOnClickProc(() =>
				{
					proc_jump_to_title();
				});
			}
		}
	}

	/// <summary>
	/// Deletes the locally held data of the user, deck, card and item managers, then shows one
	/// failure dialog that sends the player back to MenuScene.
	/// </summary>
	void FaildedSave()
	{
		UserStatusManager.DataDelete();
		DeckManager.DataDelete();
		UserCardDataManager.DataDelete();
		DigitalItemBattleBgManager.DataDelete();
		DigitalItemBattleEffectManager.DataDelete();
		DigitalItemCardSleeveManager.DataDelete();
		DigitalItemDeckSlotManager.DataDelete();
		DigitalItemMatchingMessageManager.DataDelete();
		DigitalItemMenuCharManager.DataDelete();
		FriendNameManager.DataDelete();
		MissionDataManager.DataDelete();

		// The data is deleted on every failure, but only the first failure opens a dialog until
		// that dialog is confirmed.
		if( m_is_failded_save_dialog ) return;

		string filePath = StringTable.Instance.GetBuiltInFilePath("prefab/common/CanvasDialogPrefab");
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(filePath)) as GameObject;
		CanvasScaler scaler = obj.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
		scaler.referenceResolution = new Vector2(GameDefine.SCREEN_W, GameDefine.SCREEN_H);
		scaler.referencePixelsPerUnit = 1;

		CanvasDialog.BTN_TYPE type = CanvasDialog.BTN_TYPE.OK;

		CanvasDialog dialog = obj.GetComponent<CanvasDialog>();
		dialog.m_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;

		dialog.AddFade(new Color(0f, 0f, 0f, 1f));

		dialog.Open();

		dialog.VisibleClosedEnable( true );

		System.Action proc_jump_to_title = () =>
		{
			dialog.Close(null);
			DontDestroyManager.Instance.StartCoroutine( WaitCallbackCoroutine(() => dialog != null && dialog.GetViewState() != CanvasDialog.VIEW_STATE.CLOSED, () =>
			{
				Application.LoadLevel("MenuScene");
			}) );
		};

		dialog.Init(StringTable.Instance.GetText("ERRSTR_FAILDED_SAVE"), type, CanvasDialog.SIZE_TYPE.LARGE);
		dialog.StretchDialogHeight( 0 );

		dialog.SetOnClickProc(() =>
		{
			// Clearing both flags before leaving lets ProcResult handle responses again after the
			// return to the title.
			m_is_failded_save = false;
			m_is_failded_save_dialog = false;
			proc_jump_to_title();
		});

		// Set after the dialog is built, so a second failure before confirmation only deletes data
		// again.
		m_is_failded_save_dialog = true;
	}

	/// <summary>
	/// Checks wait_proc once per frame and runs finish_proc on the first frame it returns false; if
	/// it is false at the start, finish_proc runs at once.
	/// </summary>
	IEnumerator WaitCallbackCoroutine(System.Func<bool> wait_proc, System.Action finish_proc)
	{
		while( wait_proc() ) yield return null;

		finish_proc();
	}
}
