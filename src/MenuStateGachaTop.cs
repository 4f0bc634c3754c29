/*
 * Runs the gacha selection screen. It fetches the gacha list from the server, builds one banner
 * button for each entry, and waits until every banner image is flagged as loaded. It then slides
 * in and waits for a banner tap. Lists with three or more entries use the event banner prefab,
 * spaced 370 apart, with scrolling and arrows only from four entries up. Shorter lists use the
 * plain prefab, spaced 550 apart, with no scrolling. A tap writes the gacha's index and type into
 * the parent scene before it moves to the pay-select state, which reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/**
 * メニュー画面のガチャ選択画面.
 */
public class MenuStateGachaTop : MenuStateBase
{
	/// <summary>
	/// In CONNECT the request is sent and the phase moves straight to CONNECT_WAIT, which has no
	/// case, so the request goes out once and the phase waits for its callback.
	/// </summary>
	private enum PHASE
	{
		CONNECT = 0,
		CONNECT_WAIT,
		INIT,
		LOAD_WAIT,
		IN,
		UPDATE,
		OUT,
		EXIT,
	}

	[SerializeField]
	private RectTransform m_ContentRect;
	[SerializeField]
	private GachaSelectButton m_GachaStartPrefabs;
	[SerializeField]
	private GachaSelectButtonEvent m_GachaStartEventPrefabs;
	[SerializeField]
	private GameObject m_MenuButtonTipsPrefab;
	[SerializeField]
	private EventButton m_ArrowBtnLeft;
	[SerializeField]
	private EventButton m_ArrowBtnRight;
	/// <summary>
	/// Keys are the banners' position names "0", "1" and so on, which are also set as their
	/// GameObject names.
	/// </summary>
	private Dictionary<string, GachaSelectButton> m_GachaBtnDic;

	private List<GachaSelectButton> m_BunnerList;
	/// <summary>
	/// The array is indexed by banner position, which SetBunnerImage recovers by parsing the banner
	/// name. LOAD_WAIT waits until every entry is true.
	/// </summary>
	private bool[] m_BunnerLoadFlagArray;

	private void Start()
	{
		// リスト初期化
		m_BunnerList = new List<GachaSelectButton> ();

		// フェードが完了していたらフェードイン開始.
		if( m_ParentScene.IsMenuFadeOutEnded() == true ){
			m_ParentScene.MenuFadeIn( 0.2f );
		}

		// ボタンを有効化（デバッグ時はトップに戻るボタンだけでもOK）
		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetStateChangeButtonVisible( true );
		m_ParentScene.SetUserStatusVisible( true );

		// 初期ステート
		SetPhase( (int)PHASE.CONNECT );
	}

	protected override void UpdateProc()
	{
		PHASE phase = (PHASE)GetPhase ();
		switch( phase ){
		case PHASE.CONNECT://通信ステージ
			new ConnectGetGachaList(
				(ConnectBase connect, ResponseData response ) => {
					if(response.result == true)
					{
						// 各ガチャのバナー
						SetPhase( (int)PHASE.INIT );
						// On success INIT is queued; on failure the error dialog leads back to
						// Home, with no retry.
						m_ParentScene.UpdateStateBtnNum();
					}else
					{//失敗してたら、エラー出力
						setErrorDialog(response.error);
					}
				}
			);
			SetPhase( (int)PHASE.CONNECT_WAIT);
		break;
		
		case PHASE.INIT://初期化ステージ
			// The list count is read again after the server reply, and the flag array gets exactly
			// that length, which LOAD_WAIT relies on.
			int count = GashaListDataManager.Get ().Count;
			// リスト数を設定.
			m_BunnerLoadFlagArray = new bool[count];

			// ガチャ選択ボタンの表示
			if ( count >= 3)
			{//3つ以上の場合はスクロールリストで表示する
				// With exactly three entries the event layout is used, but scrolling and the
				// arrows stay off.
				bool isScroll = count >= 4;
				bool isIgnoreLoad = true; // 現在はリソースにあるのを読み込むようにしているため、ロード処理は無視する
				CustomScrollRect scrollRect = this.GetComponent<CustomScrollRect>();
				for (int cnt = 0; cnt < count; cnt++) {//新しいガチャを配列の先頭におきたいので、数お反転させて上から置かれていくように調整
					// Positions are filled in reverse index order; for example, with a count of 4,
					// cnt 0 shows index 3 and cnt 3 shows index 0.
					int banner_index = count - 1 - cnt;
					T_gasha_data gashaData = GashaListDataManager.GetFromIdx (banner_index);

					// This centres the row: a count of 4 gives a start of 3 / -2.0 = -1.5, so the
					// offsets are -1.5, -0.5, 0.5 and 1.5, or -555, -185, 185 and 555 after
					// multiplying by 370.
					float scroll_pos_offset = (float)((count - 1) / -2.0f) + cnt;
					GachaSelectButton banner = GameObject.Instantiate (m_GachaStartEventPrefabs);
					// The position number becomes the banner's name, which serves as both the
					// dictionary key and the index into the load-flag array.
					banner.name = cnt.ToString ();
					banner.transform.SetParent (scrollRect.content.transform, false);
					banner.transform.localPosition = Vector3.right * (scroll_pos_offset * 370);
					banner.transform.localScale = new Vector3 (1, 1, 1); 

					//ボタンのインスタンスにガチャのインデックスを埋め込んでおく(遷移シーンで埋めるため)
					banner.m_GachaIndex = banner_index;

					// リストに追加
					m_BunnerList.Add( banner );

					//ガチャのバナーデータを埋め込む
					m_BunnerLoadFlagArray [cnt] = false;
					// Passing true here makes SetBunnerImage load from the menu_gasha folder.
					SetBunnerImage(banner, gashaData, isIgnoreLoad);

					// GachaSelectButtonEventの場合のみ、追加対応.
					GachaSelectButtonEvent banner_event = (GachaSelectButtonEvent)banner;
					if (banner_event != null) {
						// Only "limited" gachas show a period: the Unix start and end times are
						// converted and shifted by GetUtcOffset seconds before formatting.
						if (gashaData.type == "limited") {
							//UTC
							long unixtime_offset = UtilityFunc.GetUtcOffset ();
							System.DateTime startTime = UtilityFunc.ConvertUnixTimeToDateTime (gashaData.start_at).AddSeconds (unixtime_offset);
							System.DateTime endTime = UtilityFunc.ConvertUnixTimeToDateTime (gashaData.end_at).AddSeconds (unixtime_offset);

							//表記は"2019/07/15/16:00-9999/01/15/16:00"
							string openingDate = string.Format (StringTable.Instance.GetText ("menu_showngasha_opening_date"), startTime.ToString ("yyyy/MM/dd/ HH:mm"), endTime.ToString ("yyyy/MM/dd/ HH:mm"));

							banner_event.SetTextEventTime (openingDate);
						} else {
							banner_event.SetActiveEventTime (false);
						}

					}

					// 描き順ソートされるように、最後に生成
					{
						GameObject prefab = GameObject.Instantiate (m_MenuButtonTipsPrefab);
						MenuButtonTips buttonTips = prefab.GetComponent<MenuButtonTips> ();
						buttonTips.m_BgRect.SetParent (banner.transform, false);
						// In the scroll layout the tips use OFFSET[1] and LARGE width, and only
						// this layout shows the limited-gacha text.
						buttonTips.SetOffset (new Vector2 (0.0f, buttonTips.OFFSET [1]));//y方向にだけ調整したいので
						buttonTips.SetWidth (MenuButtonTips.WIDTH_TYPE.LARGE);
						if (gashaData.type == "rare") {//レアガチャ
							buttonTips.SetTipsText (MenuButtonTips.TEXT.RARE_GASHA);
						} else if (gashaData.type == "limited") {//期間限定
							buttonTips.SetTipsText (MenuButtonTips.TEXT.LIMITED_GASHA);
						} else {
							buttonTips.SetTipsText (MenuButtonTips.TEXT.NORMAL_GASHA);
						}
					}

					// 各ガチャのボタン
					if (banner != null) {
						if( m_GachaBtnDic == null ) m_GachaBtnDic = new Dictionary<string, GachaSelectButton> ();

						m_GachaBtnDic [banner.name] = banner;
						banner.SetGachaBunnerClickEvent (TouchClickGachaBunner);
					}
				}

				scrollRect.enabled = isScroll;
				scrollRect.horizontalScrollbar.gameObject.SetActive (isScroll);
				// The content width matches the spacing; for example, 4 banners give a width of
				// 370 * 4 = 1480.
				float x = 370 * count;
				scrollRect.content.sizeDelta = new Vector2 (x, scrollRect.content.sizeDelta.y);
				m_ArrowBtnLeft.gameObject.SetActive (isScroll);
				m_ArrowBtnRight.gameObject.SetActive (isScroll);
				if (isScroll) {
					// Arrow taps are ignored outside UPDATE, just like banner taps.
					m_ArrowBtnLeft.SetPointerClickProc (() => {
						// 遷移可能以外の場合は早期リターン
						PHASE current_phase = (PHASE)GetPhase ();
						if (current_phase != PHASE.UPDATE) {
							return;
						}

						scrollRect.StartAutoScrollLeft ();
					});
					m_ArrowBtnRight.SetPointerClickProc (() => {
						// 遷移可能以外の場合は早期リターン
						PHASE current_phase = (PHASE)GetPhase ();
						if (current_phase != PHASE.UPDATE) {
							return;
						}

						scrollRect.StartAutoScrollRight ();
					});
				}
			} else {//2つの場合は、スクロールリストではなく、単に２つのボタンを引き伸ばして表示
				// This branch also handles one or zero entries. Since count is below 3 here,
				// isScroll is false, and the scrollbar and arrows are turned off.
				m_ContentRect.anchoredPosition = new Vector2 (0.0f, 4.0f);

				bool isScroll = count >= 3;
				bool isIgnoreLoad = false;
				CustomScrollRect scrollRect = this.GetComponent<CustomScrollRect>();
				for (int cnt = 0; cnt < count; cnt++) {
					int banner_index = count - 1 - cnt;
					T_gasha_data gashaData = GashaListDataManager.GetFromIdx (banner_index);

					// With a count of 2 the offsets are -0.5 and 0.5, which put the banners at
					// -275 and 275.
					float scroll_pos_offset = (float)((count - 1) / -2.0f) + cnt;
					GachaSelectButton banner = GameObject.Instantiate (m_GachaStartPrefabs);
					banner.name = cnt.ToString ();
					banner.transform.SetParent (scrollRect.content.transform, false);
					banner.transform.localPosition = Vector3.right * (scroll_pos_offset * 550);
					banner.transform.localScale = new Vector3 (1, 1, 1);

					//ボタンのインスタンスにガチャのインデックスを埋め込んでおく(遷移シーンで埋めるため)
					banner.m_GachaIndex = banner_index;

					// リストに追加
					m_BunnerList.Add (banner);

					//ガチャのバナーデータを埋め込む
					SetBunnerImage(banner,gashaData,isIgnoreLoad);

					// 描き順ソートされるように、最後に生成
					{
						GameObject prefab = GameObject.Instantiate (m_MenuButtonTipsPrefab);
						MenuButtonTips buttonTips = prefab.GetComponent<MenuButtonTips> ();
						buttonTips.m_BgRect.SetParent (banner.transform, false);
						// This layout uses OFFSET[0] and MORE_LARGE width, and it labels only rare
						// or normal gachas.
						buttonTips.SetOffset (new Vector2 (0.0f, buttonTips.OFFSET [0]));//y方向にだけ調整したいので
						buttonTips.SetWidth (MenuButtonTips.WIDTH_TYPE.MORE_LARGE);
						if (gashaData.type == "rare") {//レアガチャ
							buttonTips.SetTipsText (MenuButtonTips.TEXT.RARE_GASHA);
						} else {
							buttonTips.SetTipsText (MenuButtonTips.TEXT.NORMAL_GASHA);
						}
					}

					// 各ガチャのボタン
					if (banner != null) {
						if( m_GachaBtnDic == null ) m_GachaBtnDic = new Dictionary<string, GachaSelectButton> ();

						m_GachaBtnDic [banner.name] = banner;
						banner.SetGachaBunnerClickEvent (TouchClickGachaBunner);
					}
				}

				scrollRect.enabled = isScroll;
				scrollRect.horizontalScrollbar.gameObject.SetActive (isScroll);
				float x = 550 * count;
				scrollRect.content.sizeDelta = new Vector2 (x, scrollRect.content.sizeDelta.y);
				m_ArrowBtnLeft.gameObject.SetActive (isScroll);
				m_ArrowBtnRight.gameObject.SetActive (isScroll);
				if (isScroll) {
					m_ArrowBtnLeft.SetPointerClickProc (() => {
						// 遷移可能以外の場合は早期リターン
						PHASE current_phase = (PHASE)GetPhase ();
						if (current_phase != PHASE.UPDATE) {
							return;
						}

						scrollRect.StartAutoScrollLeft ();
					});
					m_ArrowBtnRight.SetPointerClickProc (() => {
						// 遷移可能以外の場合は早期リターン
						PHASE current_phase = (PHASE)GetPhase ();
						if (current_phase != PHASE.UPDATE) {
							return;
						}

						scrollRect.StartAutoScrollRight ();
					});
				}
			}

			// The slide-in is prepared now but started only in LOAD_WAIT, once every image flag is
			// true.
			SlideInReady (null);

			SetPhase ((int)PHASE.LOAD_WAIT);
			break;

		case PHASE.LOAD_WAIT:
			// ロード待ち.
			bool isLoadCompleteAll = true;
			int listCount = GashaListDataManager.Get ().Count;
			// With an empty list the loop finds nothing unloaded, so the screen slides in at once.
			for (int i = 0; i < listCount; i++) {
				if( m_BunnerLoadFlagArray[i] == false ){
					isLoadCompleteAll = false;
					break;
				}
			}

			if (isLoadCompleteAll == true) {
				SlideIn (null);

				// スライド.
				// 演出インステージへ.
				SetPhase( (int)PHASE.IN );
			}
			break;

		case PHASE.IN://演出インステージ
			// Unlike the pay-select screen, this state waits only for the slide, not for the menu
			// fade.
			if( m_IsSlide == false ){
				// ボタンを有効化.
				m_ParentScene.SetUIBtnEnable( true );

				// 更新ステージへ.
				SetPhase( (int)PHASE.UPDATE );
			}
			break;

		case PHASE.UPDATE://更新ステージ

			break;
		case PHASE.OUT://退場ステージ
			if( IsPhaseInit() ){
				SlideOut( null );	
			}
			if( m_IsSlide == false ){
				SetPhase( (int)PHASE.EXIT );	
			}
			break;
		case PHASE.EXIT://終了ステージ
			if( IsPhaseInit() ){
				SetFinishState( true );
			}
			break;
		}
	}

	//---------------------------------------
	// コールバック受取
	//--------------------------------------- 
	public override void StateOut()
	{
		m_ParentScene.SetUIBtnEnable( false );
		SetPhase( (int)PHASE.OUT );
	}

	//タップされた時の反応をしない(ハードキー戻るボタンは効かない)
	public override void ProcReturnBtn()
	{
				
	}

	private void setErrorDialog( string message ){
		UnityEngine.GameObject canvasDialog = Instantiate( m_ParentScene.m_CanvasDialogPrefab );
		canvasDialog.transform.SetParent( this.transform, false );
		CanvasDialog canvasDialogScript = canvasDialog.GetComponent< CanvasDialog >();
		canvasDialogScript.SetSortingLayer( "GUI" );
		// Pressing OK here does not close the dialog; it sends the player to Home and leaves this
		// state.
		canvasDialogScript.SetOrderInLayer( 25 );
		canvasDialogScript.Init( message, CanvasDialog.BTN_TYPE.OK , CanvasDialog.SIZE_TYPE.MIDIUM);
		canvasDialogScript.AddFade();
		canvasDialogScript.Open();
		canvasDialogScript.SetOnClickProc (
			() => {
				ReqChangeState(MenuSceneMain.MenuState.Home);
				StateOut();
			}
		);
	}


	// ガチャ選択(ガチャを選ぶ):ステージ１へ移る
	public void TouchClickGachaBunner( GameObject btn_obj, PointerEventData event_data )
	{
		// 遷移可能以外の場合は早期リターン
		PHASE phase = (PHASE)GetPhase ();
		if (phase != PHASE.UPDATE) {
			return;
		}

		// The click comes from a child of the banner, so the banner is found through the parent's
		// name.
		if( m_GachaBtnDic != null && m_GachaBtnDic.ContainsKey( btn_obj.transform.parent.name ) ){
			GachaSelectButton btn = m_GachaBtnDic[ btn_obj.transform.parent.name ];
			int gachaIndex = btn.m_GachaIndex;
			m_ParentScene.m_GachaIndex = gachaIndex;

			// ガチャの種類によって、ガチャシーンの切り替えを行う。
			if (GashaListDataManager.GetFromIdx (gachaIndex).type == "rare") {
				m_ParentScene.m_GachaType = GameDefine.GACHA_TYPE.RARE;
			} else if (GashaListDataManager.GetFromIdx (gachaIndex).type == "limited") {
				m_ParentScene.m_GachaType = GameDefine.GACHA_TYPE.EVENT;
			} else {
				m_ParentScene.m_GachaType = GameDefine.GACHA_TYPE.NORMAL;
			}

			// ガチャ選択に遷移する際は、ガチャシーンの参照と、通常・レアどちらのガチャなのかを渡してあげる。
			ReqChangeState( MenuSceneMain.MenuState.GachaPaySelectNormal );
			StateOut();
		}
	}

	//ガチャバナーの画像をロード
	//isAssetBundleはロケーション情報をファイルから取得するかどうか
	private void SetBunnerImage(GachaSelectButton bunner, T_gasha_data info, bool is_asset_bundle = false){
		// Only the folder depends on the flag. Both paths go through GetBuiltInFilePath and load
		// synchronously with Resources.Load, and the flag is set right after the load call.
		if (is_asset_bundle) {
			string path = "image/menu_gasha/"+info.banner_image_id;
			path = StringTable.Instance.GetBuiltInFilePath (path);

			bunner.m_CustomImage.sprite = Resources.Load<Sprite> (path);

			//ロードを完了したので真にしておく
			int banner_index = int.Parse (bunner.name);
			m_BunnerLoadFlagArray [banner_index] = true;
		} else {
			string path = "image/Gasha/" + info.banner_image_id;
			path = StringTable.Instance.GetBuiltInFilePath (path);

			Sprite bunnerSprite = Resources.Load<Sprite> (path);
			bunner.m_CustomImage.sprite = bunnerSprite;

			//ロードを完了したので真にしておく
			int banner_index = int.Parse (bunner.name);
			m_BunnerLoadFlagArray [banner_index] = true;
		}
	}

	//--------------------------
	// Mono
	//--------------------------
	void OnDestory()
	{
		//バナーの画像を解放しておく(1シーン1画像)
		foreach (var bunner in m_BunnerList) {
			// Banners with no sprite are skipped; for the others, both the texture and the sprite
			// asset are unloaded.
			if (bunner.m_CustomImage.sprite != null) {
				Resources.UnloadAsset(bunner.m_CustomImage.sprite.texture);
				Resources.UnloadAsset(bunner.m_CustomImage.sprite);
			}
		}
	}
}
