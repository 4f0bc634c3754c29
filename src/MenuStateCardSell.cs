/*
 * Runs the card-selling menu screen, which shows two horizontal card scrolls: the bag, holding
 * owned cards that are not in any deck, and the sell list. The player drags cards between them,
 * and each drop updates m_SellCardList, which the code treats as the one true record of what will
 * be sold. After every change, both displayed lists are rebuilt from m_AllCardList minus
 * m_SellCardList, with the current search and sort applied. A phase value, advanced in UpdateProc
 * and by dialog and tween callbacks, lets input through only in UPDATE. Selling first checks the
 * cards that would remain, then asks for confirmation, then CONNECT_CARD_SELL removes the sold
 * copies from the binder and credits money.
 */
using UnityEngine;	// Debug.Log ...
using UnityEngine.Events;	// UnityAction
using System;		// Action ...
using System.Collections;	// IEnumerator
using System.Collections.Generic;	// List ...
using UnityEngine.UI;		// Text, Image, Button, ScrollRect

public class MenuStateCardSell : MenuStateBase
{
//-------------------------------------------------
// variable
//-------------------------------------------------
	/* serialize */
	[SerializeField] private GameObject m_CardListPrefab;	// カードリスト表示用ScrollViewのPrefab
	[SerializeField] private GameObject m_MenuCardPrefab;	// リスト表示用カードひとまとめPrefab
	[SerializeField] private GameObject m_CanvasCardDetailPrefab;	// カードをタップした際に出るカード画像の大きいやつ(予定)
	[SerializeField] private GameObject m_CardSearchPrefab;		// カード検索ウィンドウ(予定)
	[SerializeField] private GameObject m_CardSortPrefab;		// カードソートウィンドウ
	[SerializeField] private List<Transform> m_LastSiblingTrans;	// SetAsLastSiblingするTransform

	[SerializeField] private EventButton m_SellArrowBtnLeft;	// 売却急行展開用左矢印ドラッグボタン

	[SerializeField] private EventButton m_SellArrowBtnRight;	// 売却急行展開用右矢印ドラッグボタン

	[SerializeField] private EventButton m_BagArrowBtnLeft;	// 売却急行展開用左矢印ドラッグボタン

	[SerializeField] private EventButton m_BagArrowBtnRight;	// 売却急行展開用右矢印ドラッグボタン

	/// <summary>
	/// These Text fields are filled once in Init from the string table; afterwards
	/// UpdateSellParamView and UpdateOwnNumView rewrite the count and money values.
	/// </summary>
	[SerializeField] private Text m_StateNameText;
	[SerializeField] private Text m_DigitalCardNumTopic;
	[SerializeField] private Text m_DigitalCardNumText;
	[SerializeField] private Text m_SellCardNumTopic;
	[SerializeField] private Text m_SellCardNumText;
	[SerializeField] private Text m_SellCardZennyText;
	[SerializeField] private Text m_SellAreaBigText;
	[SerializeField] private Text m_SellAreaSmallText;

	/// <summary>
	/// This class only sets the labels of these buttons in Init.
	/// </summary>
	[SerializeField] private CanvasDummyButton m_CardSearchButton;
	[SerializeField] private CanvasDummyButton m_CardSortButton;
	[SerializeField] private CanvasDummyButton m_SellButton;
	[SerializeField] private CanvasDummyButton m_PriceListButton;
	
	/* private */
	private enum PHASE {	// ステート内のフェーズ
		IN,		// フェードイン
		UPDATE,		// 更新処理
		DRAG_CARD,	// カードをドラッグ中
		CONNECT_CARD_SELL,		// カード売却通信中
		VIEW_DIALOG,	// カード詳細ダイアログ表示中
		SELL_LIST_CONFIRM,		// 売却リストを外すかどうかの警告表示中
		OUT,		// ステートアウト
		EXIT,		// ステートをアウトして終了する
	}

	/// <summary>
	/// Zenny credited per sold copy in CONNECT_CARD_SELL, picked by a switch on the card's
	/// rarity_id string.
	/// </summary>
	private enum SELL {
		// 売却する際の枚数によってボーナス金額を付与
		PRICE_PROMOTION	= 1,
		PRICE_COMMON	= 50,
		PRICE_RARE		= 500,
		PRICE_SUPER_RARE	= 1500,
		PRICE_LEGEND_RARE	= 15000,
		PRICE_SECRET	= 30000
	}

	/// <summary>
	/// Used as the menu fade duration, as the length of the drop and cancel card tweens, and
	/// doubled for centering the scroll on a dropped card.
	/// </summary>
	private const float CARD_MOVE_TWEEN_TIME = 0.2f;

	/// <summary>
	/// Upper limit on distinct entries (Count) in m_SellCardList; extra copies added to an existing
	/// entry do not count against it.
	/// </summary>
	private const float CARD_SELL_AREA_MAX = 10.0f;

	RectTransform	m_MyRect;			// RectTransform
	/// <summary>
	/// Upper scroll, created inside a masked root; its item drags point downward toward the bag.
	/// </summary>
	CardScroll		m_SellCardScroll;	// 売却用カード一覧
	/// <summary>
	/// Lower scroll, fed by GetBagCardList; its item drags point upward toward the sell area.
	/// </summary>
	CardScroll		m_BagCardScroll;	// 売却するための選択用カード一覧

	CanvasCardDetail	m_CanvasCardDetail;		// カードの詳細表示用ダイアログ
	CanvasFollowInput	m_CanvasFollowInput;	// ドラッグ中の位置
	CardSearch			m_CardSearch;			// カード検索
	CardSort			m_CardSort;				// カードソート
	CanvasDialog		m_CanvasDialog;			// ダイアログ

	/// <summary>
	/// Set by SellCardBeginDrag or BagCardBeginDrag. In CardEndDrag it decides whether a drop
	/// removes from or adds to m_SellCardList, and which vertical direction counts as a valid drop.
	/// </summary>
	bool					m_IsSellCardDrag;	// Selで始まったドラッグかどうか
	CanvasCardEvent			m_DragBaseCard;		// ドラッグの元カード
	/// <summary>
	/// World position of the dragged card's slot. CardCancelDrag flies the clone back to this
	/// point.
	/// </summary>
	Vector2					m_DragBasePosition;	// ドラッグの元カードのposition
	/// <summary>
	/// Added to the source card only when the last copy is dragged, so the empty slot turns
	/// invisible.
	/// </summary>
	CanvasGroup				m_DragBaseCanvasGroup;	// ドラッグ元を隠すのに利用するCanvasGroup
	/// <summary>
	/// Clone of the source card that follows the finger. It is destroyed when the drop or cancel
	/// tween completes, or when the next drag starts.
	/// </summary>
	GameObject				m_DragCardRoot;		// ドラッグで移動させるカードのルート
	CanvasCardEvent			m_DragCardEvent;	// ドラッグで移動させるカードのCanvasCardEvent
	Canvas					m_DragCardCanvas;	// ドラッグで移動させるカードのCanvas
	CanvasGroup				m_DragCardGroup;	// ドラッグで移動させるカードのCanvasGroup

	/// <summary>
	/// Unlike m_AllCardList it still includes deck cards and lend-setting cards; it is used for the
	/// deck-validity check in OnClickSell and for the owned count.
	/// </summary>
	List<CardSystemInfo> m_MyAllCardList;	// 未送信削除をしていない現在の所持カードデータから作ったAllCardList
	/// <summary>
	/// Deck cards are stripped from this list in RefreshAllCardList, so it holds only what the bag
	/// may offer.
	/// </summary>
	List<CardSystemInfo> m_AllCardList;		// （通信後サーバーから帰ってきた）現在の所持カードデータから作ったAllCardList
	/// <summary>
	/// One entry per card id and flag combination, and each entry's m_UniqueData holds the
	/// individual copies chosen for sale.
	/// </summary>
	List<CardSystemInfo> m_SellCardList;	// 売却リストに表示しているカードデータ
	List<CardSystemInfo> m_ScanedCardList;	// かざしカードリスト

	//-------------------------------------------------
	// MonoBehaviour methods
	//-------------------------------------------------
	void Start()
	{
		// メニューが使用するUIの編集可否を設定する
		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetUserStatusVisible(false);
		m_ParentScene.SetStateChangeButtonVisible(false);

		// One shared dialog instance serves every popup on this screen: price list, warnings,
		// confirmations and the sale result.
		GameObject clone_canvas_dialog = GameObject.Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		clone_canvas_dialog.transform.SetParent(this.transform, false);
		m_CanvasDialog = clone_canvas_dialog.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("Top");
		m_CanvasDialog.SetOrderInLayer(301);
		m_CanvasDialog.AddFade();
		m_MyRect = GetComponent<RectTransform>();
		// The base class calls m_ReturnProc, so the return button goes through the same
		// confirmation as OnClickReturn.
		m_ReturnProc = ProcReturnBtn;
		m_ParentScene.MenuFadeIn(CARD_MOVE_TWEEN_TIME);

		// Init builds both scrolls before the IN phase starts; their horizontal scrolling stays
		// off until the fade-in ends.
		Init();
		SetPhase(PHASE.IN);
	}

	protected override void UpdateProc()
	{
		// DRAG_CARD, VIEW_DIALOG and SELL_LIST_CONFIRM have no per-frame work; dialog-close and
		// tween-complete callbacks move them back to UPDATE.
		switch((PHASE)GetPhase()) {
		case PHASE.IN:
			// Scrolling was disabled in CreateCardScroll, so it is only enabled once the menu fade
			// finishes.
			if(!m_ParentScene.IsMenuFade()) {
				m_SellCardScroll.m_CustomScrollRect.horizontal = true;
				m_BagCardScroll.m_CustomScrollRect.horizontal = true;
				SetPhase(PHASE.UPDATE);
			}
			break;
		case PHASE.UPDATE:
			break;
		case PHASE.CONNECT_CARD_SELL:
			// The whole block runs once, because it switches the phase to VIEW_DIALOG before
			// returning.
			if(IsPhaseInit()) {
				string old_deck = String.Empty;
				int money = 0;

				// The sale is computed from a copy processed by SortOrderNewCard against
				// m_AllCardList, not from m_SellCardList directly.
				List<CardSystemInfo> order_new = SortOrderNewCard(m_SellCardList, m_AllCardList);
				for(int i = 0; i < order_new.Count; i++) {
					for(int j = 0; j < order_new[i].m_UniqueData.Count; j++) {
						// Each copy in m_UniqueData adds the price for its rarity, and a rarity_id
						// not listed adds nothing. Example: two copies with "2" and one with "1"
						// give 500 + 500 + 50 = 1050.
						switch(order_new[i].m_Card.rarity_id) {
						case "5":
							money += (int)SELL.PRICE_PROMOTION;
							break;
						case "1":
							money += (int)SELL.PRICE_COMMON;
							break;
						case "2":
							money += (int)SELL.PRICE_RARE;
							break;
						case "3":
							money += (int)SELL.PRICE_SUPER_RARE;
							break;
						case "4":
							money += (int)SELL.PRICE_LEGEND_RARE;
							break;
						case "7":
							money += (int)SELL.PRICE_SECRET;
							break;
						}

						// Every binder record whose user_has_card_id equals the copy's unique id
						// is removed. The loop walks backwards so removals do not shift indexes
						// that are still to be checked.
						List<T_card_binder_data> bind_copy = UserCardDataManager.Get();
						for(int k = bind_copy.Count - 1; k >= 0; k--) {
							if(bind_copy[k].user_has_card_id == order_new[i].m_UniqueData[j].m_UniqueId) {
								bind_copy.Remove(bind_copy[k]);
							}
						}
					}
				}
				// The binder is saved once, after all copies are processed.
				UserCardDataManager.Save();
				SetPhase(PHASE.VIEW_DIALOG);
				
				DSM.Play("SE", "79_CardSell");
				m_CanvasDialog.Init(StringTable.Instance.GetFormat("menu_card_sell_complete", money), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
				// Money is capped at GameDefine.ZENNY_MAX after the addition. The dialog still
				// reports the uncapped sale amount.
				UserStatusManager.data.money += money;
				if(UserStatusManager.data.money > GameDefine.ZENNY_MAX) {
					UserStatusManager.data.money = GameDefine.ZENNY_MAX;
				}
				UserStatusManager.Save();
				UserStatusView.status_update = true;
				m_CanvasDialog.Open();
				// Closing the result dialog is what returns the screen to UPDATE.
				m_CanvasDialog.SetOnClickProc(() => {
					m_CanvasDialog.Close(() => {
					SetPhase(PHASE.UPDATE);
					});
				});
				// The card lists are rebuilt from saved data first. Only then is the sell list
				// emptied and the sell scroll redrawn from the now empty list.
				RefreshAllCardList();

				m_SellCardList.Clear();
				List<CardSystemInfo> sell_list = GetSellCardList();
				m_SellCardScroll.SetDataNum(sell_list.Count);
				m_SellCardScroll.SetCardList(sell_list);
				m_SellCardScroll.ContentSizeStretch(true);
				m_SellCardScroll.RefreshCard();
				UpdateSellParamView();
				UpdateOwnNumView();
			}
			break;
		case PHASE.OUT:
			// The fade-out is started once, and the phase moves to EXIT on the first frame after
			// the fade ends.
			if(IsPhaseInit()) {
				m_ParentScene.MenuFadeOut(CARD_MOVE_TWEEN_TIME);
			}
			if(!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.EXIT);
			}
			break;
		case PHASE.EXIT:
			// The finish flag is raised once, on entry to EXIT.
			if(IsPhaseInit()) {
				SetFinishState(true);
			}
			break;
		}
	}

	//-------------------------------------------------
	// MenuStateBase methods
	//-------------------------------------------------
	public override void StateOut()
	{
		// Scrolling and the shared UI buttons are disabled before the fade-out so no input lands
		// during it.
		m_SellCardScroll.m_CustomScrollRect.horizontal = false;
		m_BagCardScroll.m_CustomScrollRect.horizontal = false;

		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	// Return Button Callback
	public override void ProcReturnBtn()
	{
		OnClickReturn();
	}

	//-------------------------------------------------
	// Scroll Callback
	//-------------------------------------------------
	public void OnCardClick(CanvasCard card)
	{
		// Clicks are ignored while dragging or while any dialog is open.
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		SetPhase(PHASE.VIEW_DIALOG);
		// The detail dialog is created lazily on first click and reused afterwards; its close
		// callback restores UPDATE.
		if(m_CanvasCardDetail == null) {
			GameObject clone_dialog = GameObject.Instantiate(m_CanvasCardDetailPrefab);
			clone_dialog.transform.SetParent(this.transform, false);
			m_CanvasCardDetail = clone_dialog.GetComponent<CanvasCardDetail>();
			m_CanvasCardDetail.SetSortingLayerName("GUI");
			m_CanvasCardDetail.SetOrderInLayer(75);
			m_CanvasCardDetail.SetOnClickProc(() => {
				m_CanvasCardDetail.Close(() => {
				SetPhase(PHASE.UPDATE);
				});
			});
		}
		m_CanvasCardDetail.SetHowGet(card.m_CardInfo);
		m_CanvasCardDetail.SetCardID(card.m_CardInfo.m_Card.id);
		m_CanvasCardDetail.Open();
	}

	//-------------------------------------------------
	// UI Click Callback
	//-------------------------------------------------
	public void OnClickReturn()
	{
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		// CalcSumAll gives the total copies selected; with none selected the screen leaves without
		// asking.
		int sell_num = CardSystemInfo.CalcSumAll(m_SellCardList);

		if(sell_num <= 0) {
			ReqChangeState(MenuSceneMain.MenuState.CardTop);
			StateOut();
			return;
		} else {
			SetPhase(PHASE.SELL_LIST_CONFIRM);

			string msg = StringTable.Instance.GetText("menu_card_sell_cancel_warning");
			m_CanvasDialog.Init(msg, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();
			// Yes leaves for CardTop and drops the selection. No returns to UPDATE. Both run only
			// after the dialog's close callback.
			m_CanvasDialog.SetOnClickProc((bool is_yes) => {
				Action next;
				if(is_yes) {
					next = () => {
						ReqChangeState(MenuSceneMain.MenuState.CardTop);
						StateOut();
					};
				} else {
					next = () => {
						SetPhase(PHASE.UPDATE);
					};
				}
				m_CanvasDialog.Close(next);
			});
		}
	}

	public void OnClickSell()
	{
		// Runs only in UPDATE, and the phase goes to VIEW_DIALOG at once so repeated taps are
		// ignored.
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		SetPhase(PHASE.VIEW_DIALOG);
		
		int sell_num = 0;
		int sell_money = 0;
		// sell_num and sell_money are filled by reference. sell_money is only shown in the
		// confirmation message, while the credited amount is computed later from the SELL table.
		CardSystemInfo.CalcSellParam(m_SellCardList, ref sell_num, ref sell_money);

		if(sell_num <= 0) {
			// 売却カードがない場合売却できません（売る前に確認してポップ）
			m_CanvasDialog.Init(StringTable.Instance.GetText("menu_card_sell_decide_warning"), CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.MIDIUM);
			m_CanvasDialog.Open();
			m_CanvasDialog.SetOnClickProc(() => {
				m_CanvasDialog.Close(() => {
				SetPhase(PHASE.UPDATE);
				});
			});
		} else {
			// デッキで使用されているカードを調べる
			List<CardSystemInfo> except_deck_set;
			// except_deck_set is what the player would still own after the sale, built from
			// m_MyAllCardList, so deck cards count.
			CardSystemInfo.DeepCopyList(out except_deck_set, m_MyAllCardList);
			CardSystemInfo.RemoveCard(ref except_deck_set, m_SellCardList);

			// ***リーダー判定***
			// 売却したカードリストを除いたカードリスト中にリーダーレアリティカードが1枚以上あるかどうか
			bool is_equip_leader = false;

			// ***戦闘カード判定***
			// デッキ配列をチェックして能力付きカードを50枚以上もっているか調べる
			// 売却したカードリストを除いたカードリスト中に50枚以上で売却禁止のカードはないかどうか
			Dictionary<string, int> except_deck_dic = new Dictionary<string, int>();
			int have_num = 0;
			// The loop stops early once a leader has been found and have_num has reached
			// Battle.Defines.DECK_NUM.
			if(except_deck_set != null && except_deck_set.Count > 0) {
				for(int i = 0, max = except_deck_set.Count; i < max && (!is_equip_leader || have_num < Battle.Defines.DECK_NUM); i++) {
					if(except_deck_set[i].m_Card.card_type_id == "1") {
						// リーダー
						is_equip_leader = true;
					} else {
						// リーダー以外
						string cardKey = except_deck_set[i].m_Card.id;
						if(!except_deck_dic.ContainsKey(cardKey)) {
							except_deck_dic[cardKey] = 0;
						}
						int prev_num = except_deck_dic[cardKey];
						// Copies count only up to the card's in_deck_num, summed across entries
						// with the same id. Example: with in_deck_num 3, a first entry of 2 copies
						// adds 2, and a second of 2 copies raises min(3, 4) = 3, adding 1.
						except_deck_dic[cardKey] = Mathf.Min(except_deck_set[i].m_Card.in_deck_num, except_deck_dic[cardKey] + except_deck_set[i].m_UniqueData.Count);
						if(prev_num != except_deck_dic[cardKey]) {
							have_num += (except_deck_dic[cardKey] - prev_num);
						}
                    }
				}
			}

			// If either check fails, only a warning is shown, and closing it returns to UPDATE
			// without selling.
			if(!is_equip_leader || have_num < Battle.Defines.DECK_NUM) {
				// リーダー、デッキ枚数が足りない
				string warning_msg = String.Empty;
				if(!is_equip_leader) {
					warning_msg += StringTable.Instance.GetText("menu_card_sell_leader_less");
				}
				// The shortfall message is built against the literal 50. Example: have_num 42
				// reports 8 more cards needed.
				if(have_num < 50) {
					if(warning_msg != String.Empty) {
						warning_msg += "\n\n";
					}
					int aditional_num = 50 - have_num;
					warning_msg += StringTable.Instance.GetFormat("menu_card_sell_battle_less", aditional_num);
				}
				// ポップで警告して売却処理を行わない
				m_CanvasDialog.Init(warning_msg, CanvasDialog.BTN_TYPE.OK, CanvasDialog.SIZE_TYPE.LARGE);
				m_CanvasDialog.Open();
				m_CanvasDialog.SetOnClickProc(() => {
					m_CanvasDialog.Close(() => {
					SetPhase(PHASE.UPDATE);
					});
				});
			} else {
				// The rarity flag becomes true as soon as any selected card has a rarity_id
				// outside this array, and the loop stops there.
				string[] sell_warning_rarity = { "0", "1" };	// ポップ
				bool is_sell_warning_rarity = false;
				bool is_sell_warning_0moeny = false;
				string confirm_msg = string.Empty;

				if(m_SellCardList != null && m_SellCardList.Count > 0) {
					for(int i = 0; i < m_SellCardList.Count && !is_sell_warning_rarity; i++) {
						is_sell_warning_rarity = !Array.Exists(sell_warning_rarity, (rare) => { return (rare == m_SellCardList[i].m_Card.rarity_id); });
					}
					// The zero-money flag becomes true if any selected card has sell_money of zero
					// or less.
					for(int i = 0, max = m_SellCardList.Count; i < max && !is_sell_warning_0moeny; i++) {
						is_sell_warning_0moeny = (m_SellCardList[i].m_Card.sell_money <= 0);
					}
				}

				if(is_sell_warning_rarity) {
					if(confirm_msg != String.Empty) {
						confirm_msg += "\n\n";
					}
					confirm_msg += StringTable.Instance.GetText("menu_card_sell_rare");
				}
				if(is_sell_warning_0moeny) {
					if(confirm_msg != String.Empty) {
						confirm_msg += "\n\n";
					}
					confirm_msg += StringTable.Instance.GetText("menu_card_sell_zero");
				}
				// Each optional warning is separated by a blank line, and the normal price line
				// always comes last.
				if(confirm_msg != string.Empty) {
					confirm_msg += "\n\n";
				}
				confirm_msg += StringTable.Instance.GetFormat("menu_card_sell_normal", sell_money);
				confirm_msg += "\n";

				m_CanvasDialog.Init(confirm_msg, CanvasDialog.BTN_TYPE.YES_NO, CanvasDialog.SIZE_TYPE.LARGE);
				m_CanvasDialog.Open();
				// Yes moves to CONNECT_CARD_SELL, where UpdateProc performs the sale once the
				// dialog has closed.
				m_CanvasDialog.SetOnClickProc((is_yes) => {
					PHASE next_phase;
					if(is_yes) {
						next_phase = PHASE.CONNECT_CARD_SELL;
					} else {
						next_phase = PHASE.UPDATE;	// いいえがクリックされた場合は売却処理を行わない
					}
					m_CanvasDialog.Close(() => {
					SetPhase(next_phase);
					});
				});
			}
		}
	}

	/// <summary>
	/// Shows a static price text; closing it restores UPDATE.
	/// </summary>
	public void OnClickPriceList()
	{
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		SetPhase(PHASE.VIEW_DIALOG);
		m_CanvasDialog.Init(StringTable.Instance.GetText("menu_card_sell_price_list_text"), CanvasDialog.BTN_TYPE.OK,  CanvasDialog.SIZE_TYPE.LARGE);
		m_CanvasDialog.Open();
		m_CanvasDialog.SetOnClickProc(() => {
			m_CanvasDialog.Close(() => {
			SetPhase(PHASE.UPDATE);
			});
		});
	}

	private void UpdateScrollEnable()
	{
		// ScrollBarが展開されているかどうか
		bool seel_view_bar = m_SellCardScroll.m_ContentRect.rect.width > m_SellCardScroll.m_MyRect.rect.width;

		m_SellCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(seel_view_bar);
		m_SellArrowBtnLeft.gameObject.SetActive(seel_view_bar);
		m_SellArrowBtnRight.gameObject.SetActive(seel_view_bar);
		if(seel_view_bar) {
			m_SellCardScroll.m_CustomScrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.Prelayout);
		}

		bool bag_view_scrollbar = m_BagCardScroll.m_ContentRect.rect.width > m_BagCardScroll.m_MyRect.rect.width;
		
		m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(bag_view_scrollbar);
		m_BagArrowBtnLeft.gameObject.SetActive(bag_view_scrollbar);
		m_BagArrowBtnRight.gameObject.SetActive(bag_view_scrollbar);
		if(bag_view_scrollbar) {
			m_BagCardScroll.m_CustomScrollRect.horizontalScrollbar.Rebuild(CanvasUpdate.Prelayout);
		}
	}

	//-------------------------------------------------
	// Card Drag
	//-------------------------------------------------
	private void SellCardBeginDrag(CanvasCardEvent card)
	{
		// 非表示・売却可能枚数0枚のカードはドラッグさせない
		if(!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0) {
			// Drags of hidden cards and of cards with no copies left are dropped before any phase
			// change.
			return;
		}
		// Marks the drag as coming from the sell scroll, so CardEndDrag treats a downward drop as
		// a removal.
		m_IsSellCardDrag = true;
		CardBeginDrag(card);
	}

	private void BagCardBeginDrag(CanvasCardEvent card)
	{
		// 非表示・売却可能枚数0枚のカードはドラッグさせない
		if(!card.gameObject.activeSelf || card.m_CardInfo.m_UniqueData.Count <= 0) {
			return;
		}
		// Marks the drag as coming from the bag, so an upward drop adds the card to the sale.
		m_IsSellCardDrag = false;
		CardBeginDrag(card);
	}

	private void CardBeginDrag(CanvasCardEvent card, bool use_card_size = true)
	{
		// Only one drag at a time: the phase becomes DRAG_CARD and stays so until the drop or
		// cancel tween completes.
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		SetPhase(PHASE.DRAG_CARD);

		m_DragBaseCard = card;

		// 移動元のアニメーションを止める
		if(m_DragBaseCanvasGroup != null) {
			// Leftovers from an earlier drag (hiding group, follow component, clone and its
			// tweens) are cleared so only one clone exists.
			UnityEngine.Object.Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}
		if(m_CanvasFollowInput != null) {
			Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}

		// 移動カードのアニメーションをキャンセルする
		if(m_DragCardRoot != null && LeanTween.isTweening(m_DragCardRoot)) {
			LeanTween.cancel(m_DragCardRoot, true);
		}

		// 移動カード作成
		if(m_DragCardRoot != null) {
			Destroy(m_DragCardRoot);
			m_DragCardRoot = null;
		}
		// The clone is parented to this state's RectTransform rather than the scroll, so it is not
		// clipped by the scroll's mask.
		m_DragCardRoot = GameObject.Instantiate(m_DragBaseCard.gameObject);
		m_DragCardRoot.transform.SetParent(m_MyRect, false);
		m_DragCardEvent = m_DragCardRoot.GetComponent<CanvasCardEvent>();
		RectTransform card_rect = m_DragCardRoot.GetComponent<RectTransform>();
		// Centered pivot and anchors make position and scale tweens act around the card's middle.
		card_rect.pivot = card_rect.anchorMin = card_rect.anchorMax = Vector2.one * 0.5f;
		// The clone grows to GameDefine.TOUCH_SCALE over 0.1 seconds to show it has been picked
		// up.
		LeanTween.scale(m_DragCardRoot, Vector3.one * GameDefine.TOUCH_SCALE, 0.1f).setEase(LeanTweenType.easeOutExpo);
		// CanvasFollowInput moves the clone with the finger for the rest of the drag.
		m_CanvasFollowInput = m_DragCardRoot.AddComponent<CanvasFollowInput>();
		m_CanvasFollowInput.m_MyRect = card_rect;
		m_CanvasFollowInput.m_ViewCanvas = m_ParentScene.m_MainCanvas;

		// 移動カードの位置をタッチ位置に合わせる
		Vector2 touch_pos = Vector2.zero;

		// The first touch's screen position is turned into world space through the main canvas
		// camera, to match m_CardRect.position.
		touch_pos = Input.GetTouch(0).position;
		touch_pos = m_ParentScene.m_MainCanvas.worldCamera.ScreenToWorldPoint(touch_pos);

		Vector2 card_pos = m_DragBaseCard.m_CardRect.position;

		if(use_card_size) {
			// With use_card_size, which both callers leave at its default of true, the reference
			// point shifts right by half the card width, scaled by the canvas x-scale.
			card_pos.x += m_DragBaseCard.m_CardRect.rect.size.x * 0.5f * m_ParentScene.m_MainCanvasTrans.localScale.x;
		}
		// The offset keeps the card where it was relative to the finger instead of snapping its
		// center onto the touch.
		Vector2 offset = card_pos - touch_pos;
		m_CanvasFollowInput.SetOffset(offset);
		// Calling Update once places the clone on this frame instead of the next.
		m_CanvasFollowInput.Update();

		// ドラッグ基点のポジションを保存しておく
		m_DragBasePosition = card_pos;

		// 移動カードをD&Dした順で手前に表示するようにする
		m_DragCardCanvas = m_DragCardRoot.AddComponent<Canvas>();
		// The clone gets its own canvas on the GUI layer at order 50 so it draws above both
		// scrolls.
		m_DragCardCanvas.overrideSorting = true;
		m_DragCardCanvas.sortingLayerName = "GUI";
		m_DragCardCanvas.sortingOrder = 50;

		// 移動カードの表示系を編集する
		m_DragCardEvent.FindCardDecoration();
		CanvasCardDecoration decoration = m_DragCardEvent.GetCardDecoration();
		decoration.FindCardDecorationComponent();
		decoration.SetLeaderIconVisible(false);
		decoration.SetCardNumVisible(false);

		// ドラッグ元を隠す処理
		int unique_num_except_base = m_DragBaseCard.m_CardInfo.m_UniqueData.Count - 1;

		// If the dragged copy is the last one, the source slot is made transparent. Otherwise its
		// count is shown one lower; for example 3 copies show 2.
		if(unique_num_except_base <= 0) {
			m_DragBaseCanvasGroup = m_DragBaseCard.gameObject.AddComponent<CanvasGroup>();
			m_DragBaseCanvasGroup.alpha = 0.0f;
		} else {
			int scanedCardNum = GetScanedCardNum(m_DragBaseCard.m_CardInfo);
			m_DragBaseCard.GetCardDecoration().SetSellCardNum(unique_num_except_base, scanedCardNum);
		}
	}

	private void CardEndDrag(CanvasCardEvent card)
	{
		// A drop without a clone only logs and returns to UPDATE, so the phase cannot stay stuck
		// in DRAG_CARD.
		if(m_DragCardRoot == null) {
			Debug.LogWarning("Failed CardEndDrag !!!!! id:" + (card != null ? card.m_CardInfo.m_Card.id : "null") + " name:" + (card != null ? card.name : "null"));
			SetPhase(PHASE.UPDATE);
			return;
		}

		// ドロップ先の特定
		CardScroll drag_scroll = null;
		CardScroll drop_scroll = null;

		// For a drag from the bag, drag_scroll is the sell scroll; it is the one later centered on
		// the new entry.
		if(m_IsSellCardDrag) {
			drag_scroll = m_BagCardScroll;
			drop_scroll = m_SellCardScroll;
		} else {
			drag_scroll = m_SellCardScroll;
			drop_scroll = m_BagCardScroll;
		}

		// The drop point is the clone's world position minus half the follow offset, with y
		// clamped to one side depending on the drag's origin.
		Vector2 end_pos = m_DragCardRoot.transform.position;
		Vector2 end_ofs = Vector2.zero;
		if(m_CanvasFollowInput != null) {
			// カードの指の位置は本来中心から35dpづつの位置にあるので微調整
			end_ofs = m_CanvasFollowInput.GetOffset() * 0.5f;
			// このままだとノッチに食い込んでしまい、横スクロール表示になってしまうので、
			if(m_IsSellCardDrag) {
				// プラス側のみだと一番下にあるカードのタップ座標が高くなってしまうため、マイナス側も編集する
				end_ofs.y = Mathf.Max(0.0f, end_ofs.y);
			} else {
				end_ofs.y = Mathf.Min(0.0f, end_ofs.y);
			}
		}
		end_pos -= end_ofs;
		// Dividing by the canvas scale turns world units into canvas units. The sign of y against
		// the canvas origin then tells which area the card was dropped toward.
		end_pos.x /= m_ParentScene.m_MainCanvasTrans.localScale.x;
		end_pos.y /= m_ParentScene.m_MainCanvasTrans.localScale.y;

		// ドラッグが売却リストの方向に入っているかどうか
		bool is_selected = (m_IsSellCardDrag && end_pos.y < 0.0f) || (!m_IsSellCardDrag &&  end_pos.y > 0.0f);
		// Index of the dragged card in the rebuilt sell scroll list, or -1 if there is none or the
		// drag came from the sell side.
		int set_idx = -1;

		// ***Drag先が一覧の場合***
		// CARD_SELL_AREA_MAX以上入っているかどうか
		if(!m_IsSellCardDrag && is_selected) {
			// The same id plus friend, scanned and time-limited flags identify a sell entry,
			// matching AddSellCard.
			int already_have_card_idx = m_SellCardList.FindIndex((info) =>{ return (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id &&
				info.m_IsFriendCard == m_DragBaseCard.m_CardInfo.m_IsFriendCard && info.m_IsScanedCard == m_DragBaseCard.m_CardInfo.m_IsScanedCard
				&& info.m_IsTimeLimited == m_DragBaseCard.m_CardInfo.m_IsTimeLimited); });
			bool is_max_card_type = (m_SellCardList.Count >= CARD_SELL_AREA_MAX);
			// With 10 entries already present, a new card kind is refused, while another copy of a
			// kind already listed is still accepted.
			if(is_max_card_type && already_have_card_idx < 0) {
				is_selected = false;
			}
		}

		// An accepted drop changes m_SellCardList first, then rebuilds both scrolls and the totals
		// from it.
		if(is_selected) {
			if(!m_IsSellCardDrag) {
				AddSellCard(m_DragBaseCard.m_CardInfo);
			} else {
				RemoveSellCard(m_DragBaseCard.m_CardInfo);
			}

			// リストを更新する
			List<CardSystemInfo> sell_list = GetSellCardList();
			m_SellCardScroll.SetDataNum(sell_list.Count);
			m_SellCardScroll.SetCardList(sell_list);
			m_SellCardScroll.ContentSizeStretch(true);
			m_SellCardScroll.RefreshCard();
			if(!m_IsSellCardDrag) {
				// The index is looked up in the scroll's sorted list, because sorting can move the
				// new entry away from its m_SellCardList position.
				set_idx = m_SellCardScroll.GetCardList().FindIndex((info) =>{ return (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id &&
					info.m_IsFriendCard == m_DragBaseCard.m_CardInfo.m_IsFriendCard && info.m_IsScanedCard == m_DragBaseCard.m_CardInfo.m_IsScanedCard
					&& info.m_IsTimeLimited == m_DragBaseCard.m_CardInfo.m_IsTimeLimited); });
			}
			List<CardSystemInfo> bag_list = GetBagCardList();
			m_BagCardScroll.SetDataNum(bag_list.Count);
			m_BagCardScroll.SetCardList(bag_list);
			m_BagCardScroll.ContentSizeStretch(true);
			m_BagCardScroll.RefreshCard();

			// ScrollViewのカードが入りきれないかどうか
			UpdateScrollEnable();
			// Text更新
			UpdateSellParamView();
			UpdateOwnNumView();
		}

		///////////////////////////
		// Drop「ドラッグをやめる」
		///////////////////////////
		// ドラッグした先にScrollViewの左端をスクロールして移動していく
		Vector2 target_content_pos = Vector2.zero;
		if(!m_IsSellCardDrag && set_idx != -1) {
			// offset_x is the drop x relative to the scroll's left edge in canvas units;
			// SetScrollCenter adds it so the new card ends up near where it was dropped.
			float offset_x = (end_pos.x - (drag_scroll.m_MyRect.position.x / m_ParentScene.m_MainCanvasTrans.localScale.x));
			SetScrollCenter(ref target_content_pos, drag_scroll, set_idx, offset_x);
		}

		///////////////////////////
		// Drop「売却先へ移動」
		///////////////////////////
		if(is_selected) {
			// Everything below only animates the clone; the data was already updated above.
			DSM.Play("SE", "15_cardmove");

			// ドラッグ中・・・・
			if(m_DragBaseCanvasGroup != null) {
				UnityEngine.Object.Destroy(m_DragBaseCanvasGroup);
				m_DragBaseCanvasGroup = null;
			}
			if(m_CanvasFollowInput != null) {
				Destroy(m_CanvasFollowInput);
				m_CanvasFollowInput = null;
			}

			if(m_DragCardRoot != null) {
				float move_time = CARD_MOVE_TWEEN_TIME;
				// A card added from the bag flies to its new slot in the sell scroll. A card
				// removed from the sell list just shrinks back to normal size where it was
				// dropped.
				if(!m_IsSellCardDrag) {
					// ドロップ位置カードを移動元カードの位置に
					Vector2 end_ofs2 = Vector2.zero;
					// The slot position is built in canvas units (rect x, item offset and target
					// content position), scaled to world on x, then offset by the scroll's world
					// position.
					end_ofs2.x += drag_scroll.m_MyRect.rect.position.x;
					end_ofs2.x += drag_scroll.GetItemOffsetX(set_idx);	// ここのオフセットを足すと端が見切れなくて済む
					end_ofs2 += target_content_pos;
					end_ofs2.x *= m_ParentScene.m_MainCanvasTrans.localScale.x;
					end_ofs2 += (Vector2)drag_scroll.m_MyRect.position;	// スクロールViewの位置を足す

					// Completing the tween is what returns the phase to UPDATE and destroys the
					// clone.
					LeanTween.move(m_DragCardRoot, end_ofs2, move_time).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() => {
						SetPhase(PHASE.UPDATE);
						GameObject.Destroy(m_DragCardRoot);
						m_DragCardRoot = null;
					});
				} else {
					LeanTween.scale(m_DragCardRoot, Vector3.one, move_time).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
						SetPhase(PHASE.UPDATE);
						GameObject.Destroy(m_DragCardRoot);
						m_DragCardRoot = null;
					});
				}
			}
		} else {
			////////////////////
			// ドロップしたけど売却先入らなかった。。。
			////////////////////
			CardCancelDrag();
		}
	}

	// ドラッグ動作のキャンセル処理
	private void CardCancelDrag()
	{
		// Plays the cancel sound and undoes the visual changes made in CardBeginDrag.
		DSM.Play("SE", "14_cancel");

		// グレーにしていたカードを所持数表示に戻す
		if(m_DragBaseCard != null) {
			int scanedCardNum = GetScanedCardNum(m_DragBaseCard.m_CardInfo);
			// Restores the full copy count on the source card, including the scanned-card count.
			m_DragBaseCard.GetCardDecoration().SetSellCardNum(m_DragBaseCard.m_CardInfo.m_UniqueData.Count, scanedCardNum);
		} else {
			Debug.LogWarning("CardCancelDrag DragBaseCard is null");
		}

		if(m_DragBaseCanvasGroup != null) {
			UnityEngine.Object.Destroy(m_DragBaseCanvasGroup);
			m_DragBaseCanvasGroup = null;
		}
		if(m_CanvasFollowInput != null) {
			Destroy(m_CanvasFollowInput);
			m_CanvasFollowInput = null;
		}
		if(m_DragCardRoot != null) {
			// Any running tween, including the pickup scale-up, is stopped so it does not fight
			// the return move.
			if(LeanTween.isTweening(m_DragCardRoot)) {
				LeanTween.cancel(m_DragCardRoot);
			}
			// The clone flies back to the position saved at drag start, and is destroyed when it
			// arrives.
			LeanTween.move(m_DragCardRoot, m_DragBasePosition, CARD_MOVE_TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
				SetPhase(PHASE.UPDATE);
				GameObject.Destroy(m_DragCardRoot);
				m_DragCardRoot = null;
			});
		} else {
			// Without a clone there is nothing to animate, so UPDATE is restored at once.
			SetPhase(PHASE.UPDATE);
		}
    }

	#region CardSearch
	public void OnClickCardSearchButton()
	{
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		// The search window is created on first use, searching only owned cards, with a toggle for
		// also filtering the sell list.
		if(m_CardSearch == null) {
			GameObject clone_search = GameObject.Instantiate(m_CardSearchPrefab);
			clone_search.transform.SetParent(this.transform, false);
			m_CardSearch = clone_search.GetComponent<CardSearch>();
			List<CardSystemInfo> sum_each = CardSystemInfo.GetSumEachCardList();
			m_CardSearch.SetSearchTargets(sum_each);		// 持ってるカードのみで検索
			m_CardSearch.Init();
			m_CardSearch.AddToggle(StringTable.Instance.GetText("card_search_include_sell"));
			m_CardSearch.SetOnClickSearchButton(OnCardSearch);
		}
		// The phase returns to UPDATE in OnCardSearch after the window closes.
		SetPhase(PHASE.VIEW_DIALOG);
		m_CardSearch.Open(null);
	}

	/// <summary>
	/// Called from the search window's search button: rebuilds both scrolls under the new
	/// conditions, then closes the window.
	/// </summary>
	private void OnCardSearch()
	{
		// 一覧
		List<CardSystemInfo> sell_list = GetSellCardList();
		m_SellCardScroll.SetDataNum(sell_list.Count);
		m_SellCardScroll.SetCardList(sell_list);
		// ContentSizeStretch(false) here, unlike the true used after drops and sales.
		m_SellCardScroll.ContentSizeStretch(false);
		m_SellCardScroll.RefreshCard();

		// 選択
		List<CardSystemInfo> bag_list = GetBagCardList();
		m_BagCardScroll.SetDataNum(bag_list.Count);
		m_BagCardScroll.SetCardList(bag_list);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();

		// ScrollViewのカードが入りきれないかどうか
		UpdateScrollEnable();

		m_CardSearch.Close(() => {
			SetPhase(PHASE.UPDATE);
		});
	}
	#endregion CardSearch

	#region CardSort
	public void OnClickCardSortButton()
	{
		if(GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		SetPhase(PHASE.VIEW_DIALOG);
		// m_CardSort exists from Init onward, so unlike search it needs no lazy creation.
		m_CardSort.Open(null);
	}

	/// <summary>
	/// Same rebuild as OnCardSearch, using the sort window's new compare list.
	/// </summary>
	private void OnCardSort()
	{
		// 一覧
		List<CardSystemInfo> sell_list = GetSellCardList();
		m_SellCardScroll.SetDataNum(sell_list.Count);
		m_SellCardScroll.SetCardList(sell_list);
		m_SellCardScroll.ContentSizeStretch(false);
		m_SellCardScroll.RefreshCard();

		// 選択
		List<CardSystemInfo> bag_list = GetBagCardList();
		m_BagCardScroll.SetDataNum(bag_list.Count);
		m_BagCardScroll.SetCardList(bag_list);
		m_BagCardScroll.ContentSizeStretch(false);
		m_BagCardScroll.RefreshCard();

		// ScrollViewのカードが入りきれないかどうか
		UpdateScrollEnable();

		m_CardSort.Close(() => {
			SetPhase(PHASE.UPDATE);
		});
	}
	#endregion CardSort
	

	//-------------------------------------------------
	// Sell update
	//-------------------------------------------------
	private void Init()
	{
		#region CardSort変数の初期化
		// The sort must exist before the scrolls, because GetSellCardList and GetBagCardList read
		// m_CardSort's compare list.
		GameObject cloneSort = GameObject.Instantiate(m_CardSortPrefab);
		cloneSort.transform.SetParent(this.transform, false);
		m_CardSort = cloneSort.GetComponent<CardSort>();
		m_CardSort.Init();
		// The initial order is LEVEL_ASC.
		m_CardSort.SetSortType(CardSort.SORT_BUTTON.LEVEL_ASC);
		m_CardSort.SetOnClickSortButton(OnCardSort);
		#endregion CardSort変数の初期化

		CardSystemInfo.DeepCopyList(out m_ScanedCardList, CardSystemInfo.GetSumEachCardListCore(false,true));

		// Only the player's own scanned cards are kept: not friend, not lend setting, not
		// time-limited. GetScanedCardNum reads their copy counts.
		m_ScanedCardList = m_ScanedCardList.FindAll((info) =>
		{
			return info.m_IsScanedCard && !info.m_IsFriendCard && !info.m_IsLendSetting && !info.m_IsTimeLimited;
		});
		
		// The sell scroll must come first: it creates the empty m_SellCardList that the bag
		// scroll's GetBagCardList subtracts.
		CreateCardScroll(true);
		CreateCardScroll(false);

		// Both scrolls get the scanned list again after creation, as in CreateCardScroll.
		m_SellCardScroll.SetScanedCardList(m_ScanedCardList);
		m_BagCardScroll.SetScanedCardList(m_ScanedCardList);

		// ScrollViewのカードが入りきれないかどうか
		UpdateScrollEnable();

		// Text更新
		UpdateSellParamView();
		UpdateOwnNumView();

		// The listed transforms are moved to the end of their sibling order so they draw above the
		// scrolls added during Init.
		if(m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0) {
			foreach(Transform last_sibling_trans in m_LastSiblingTrans) {
				last_sibling_trans.SetAsLastSibling();
			}
		}

		// All fixed labels come from the string table.
		m_DigitalCardNumTopic.text = StringTable.Instance.GetText("menu_card_sell_has_num");
		m_SellCardNumTopic.text = StringTable.Instance.GetText("menu_card_sell_sum_num");
		m_CardSearchButton.m_CanvasButton.SetTextFromStringTable("card_search", true);
		m_CardSortButton.m_CanvasButton.SetTextFromStringTable("card_sort", true);
		m_SellButton.m_CanvasButton.SetTextFromStringTable("menu_card_sell_decide", true);
		m_StateNameText.text = StringTable.Instance.GetText("menu_card_sell_title");
		m_SellAreaBigText.text = StringTable.Instance.GetText("menu_card_sell_area_big");
		m_SellAreaSmallText.text = StringTable.Instance.GetText("menu_card_sell_area_small");
		m_PriceListButton.m_CanvasButton.SetTextFromStringTable("menu_card_sell_price_list_button", true);
	}

	/// <summary>
	/// Builds one scroll from m_CardListPrefab; sell picks the upper sell list, otherwise the lower
	/// bag.
	/// </summary>
	private void CreateCardScroll(bool sell)
	{
		// カードスクロールリストを作成する
		GameObject clone_scroll = GameObject.Instantiate(m_CardListPrefab);
		CardScroll scroll = clone_scroll.GetComponent<CardScroll>();
		CanvasCard.SIZE_TYPE size_type;
		Vector2 scroll_outside_dir;
		List<CardSystemInfo> list_info;
		UnityAction<CanvasCardEvent> begin_drag_proc;

		if(sell) {
			m_SellCardScroll = scroll;
			m_SellCardScroll.SetScanedCardList(m_ScanedCardList);

			// 売却カードリストを編集
			m_SellCardScroll.m_MyRect.anchoredPosition3D = new Vector3(0.0f, 0.0f, -10.0f);
			// The sell scroll is fixed at 720 wide, and its scrollbar is sized to match.
			m_SellCardScroll.m_MyRect.sizeDelta = new Vector2(720.0f, m_SellCardScroll.m_MyRect.sizeDelta.y);
			m_SellCardScroll.m_ScrollbarRect.sizeDelta = new Vector2(720.0f, m_SellCardScroll.m_ScrollbarRect.sizeDelta.y);

			size_type = CanvasCard.SIZE_TYPE.LIST_SINGLE;
			scroll_outside_dir = Vector2.up * -1.0f;

			// RectMask2DがBottomTemplateVが設置されていると見えなくなる(Canvas変形を伴う親のせい？)のでここだけ逆順にした
			// マスク用ルートを作成
			GameObject mask_root = new GameObject("SellCardScrollMaskRoot");
			// The sell scroll sits under a new root with a Mask whose graphic is hidden, so cards
			// outside the root's rect are clipped.
			mask_root.transform.SetParent(this.transform, false);
			RectTransform mask_root_rect = mask_root.AddComponent<RectTransform>();
			// The mask is 20 units larger than the scroll in both directions.
			mask_root_rect.sizeDelta = m_SellCardScroll.m_MyRect.sizeDelta + Vector2.one * 20.0f;
			mask_root_rect.anchoredPosition3D = new Vector3(150.0f, 106.0f, -10.0f);
			m_SellCardScroll.m_MyRect.transform.SetParent(mask_root_rect, false);
			mask_root.AddComponent<CustomImage>();
			Mask mask = mask_root.AddComponent<Mask>();
			mask.showMaskGraphic = false;

			// データは空リストで初期化
			m_SellCardList = new List<CardSystemInfo>(); 
			// The sell scroll starts empty.
			list_info = m_SellCardList;

			begin_drag_proc = SellCardBeginDrag;

			// The arrow buttons start continuous auto-scrolling via AutoScroll, which refuses
			// while not in UPDATE.
			m_SellArrowBtnLeft.SetPointerClickProc(() => { AutoScroll(m_SellArrowBtnLeft, m_SellCardScroll, false); });
			m_SellArrowBtnRight.SetPointerClickProc(() => { AutoScroll(m_SellArrowBtnRight, m_SellCardScroll, true); });

		} else {
			m_BagCardScroll = scroll;
			m_BagCardScroll.SetScanedCardList(m_ScanedCardList);

			// 売却カードバッグリストを編集
			m_BagCardScroll.m_MyRect.anchoredPosition3D = new Vector3(0.0f, -134.0f, -5.0f);
			// The bag uses the double-row card size, and its drags point up, opposite to the sell
			// scroll.
			size_type = CanvasCard.SIZE_TYPE.LIST_DOUBLE;
			scroll_outside_dir = Vector2.up;
			// The card lists are filled here, so GetBagCardList has data on first build.
			RefreshAllCardList();

			list_info = GetBagCardList();

			begin_drag_proc = BagCardBeginDrag;

			m_BagArrowBtnLeft.SetPointerClickProc(() => { AutoScroll(m_BagArrowBtnLeft, m_BagCardScroll, false); });
			m_BagArrowBtnRight.SetPointerClickProc(() => { AutoScroll(m_BagArrowBtnRight, m_BagCardScroll, true); });

			// The bag scroll is parented directly to this state, with no mask root.
			clone_scroll.transform.SetParent(this.transform, false);
		}
		scroll.SetItemDragEnable(true);
		// Drags along scroll_outside_dir become item drags instead of scrolling, as set by the
		// sell and bag branches above.
		scroll.SetItemDragVec(scroll_outside_dir, CardScroll.DRAG_CHECK_EULER_HALF);
		scroll.SetLongPressEnable(false);
		// Both scrolls share CardEndDrag and OnCardClick; only the begin-drag handler differs.
		scroll.Init(list_info.Count, size_type);
		scroll.SetBeginDragProc(begin_drag_proc);
		scroll.SetEndDragProc(CardEndDrag);
		scroll.SetClickProc(OnCardClick);
		scroll.SetCardList(list_info);
		scroll.SetDecorationVisible(CardScroll.DECOLATION.SELL);
		scroll.RefreshCard();
		// The scrollbar shows only when the content is wider than the viewport, as in
		// UpdateScrollEnable.
		scroll.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(scroll.m_ContentRect.rect.width > scroll.m_MyRect.rect.width);

		// RefreshCardが全部落ちきって値が計算終わるのを待ってから場所を下に戻す
		Vector2 content_pos = scroll.m_CustomScrollRect.content.anchoredPosition;
		// After a forced post-layout rebuild, the content is reset to x = 0 with no velocity,
		// keeping its y.
		scroll.m_CustomScrollRect.Rebuild(CanvasUpdate.PostLayout);
		scroll.m_CustomScrollRect.content.anchoredPosition = new Vector2(0.0f, content_pos.y);
		scroll.m_CustomScrollRect.velocity = Vector2.zero;
		// Horizontal scrolling stays off until the IN phase ends in UpdateProc.
		scroll.m_CustomScrollRect.horizontal = false;
	}

	/// <summary>
	/// Rebuilds m_MyAllCardList and m_AllCardList from current data, then removes from
	/// m_AllCardList every copy used in any deck.
	/// </summary>
	private void RefreshAllCardList()
	{
		if(m_AllCardList != null) {
			m_AllCardList.Clear();	// ここだけ今までの方法にすると参照がそのままになり、消してしまう可能性があるため、Clear()を使用
		}

		// m_MyAllCardList keeps lend-setting cards and deck cards but drops friend, scanned and
		// time-limited ones.
		CardSystemInfo.DeepCopyList(out m_MyAllCardList, CardSystemInfo.GetSumEachCardList());
		m_MyAllCardList = m_MyAllCardList.FindAll((info) =>
		{
			return !info.m_IsFriendCard && !info.m_IsScanedCard && !info.m_IsTimeLimited;
		});

		// m_AllCardList also drops lend-setting cards, and deck copies are removed from it below.
		CardSystemInfo.DeepCopyList(out m_AllCardList, CardSystemInfo.GetSumEachCardListCore(false,true));

		m_AllCardList = m_AllCardList.FindAll((info) =>
		{
			return !info.m_IsScanedCard && !info.m_IsFriendCard && !info.m_IsLendSetting && !info.m_IsTimeLimited;
		});

		if(m_AllCardList == null) {
			m_AllCardList = new List<CardSystemInfo>();
		}

		// カードリストからデッキで使用しているカードを取り除く処理
		Dictionary<string, bool> deck_unique_id = new Dictionary<string, bool>();	// デッキに入っているカードのユニークID
		List<CardSystemInfo> copy_deck = new List<CardSystemInfo>();	// 処理中のみしか使用しない

		// Decks are requested by number starting at 1. The dictionary gathers each unique id once,
		// even if it appears in several decks.
		for(int i = 0, max = DeckManager.Instance.GetDeckNum(); i < max; i++) {
			List<CardSystemInfo> deck = DeckManager.Instance.GetDeck(i + 1);
			if(deck == null || deck.Count <= 0) {
				continue;
			}

			foreach(CardSystemInfo deck_card in deck) {
				foreach(CardSystemInfo.UniqueData deck_unique in deck_card.m_UniqueData) {
					if(!deck_unique_id.ContainsKey(deck_unique.m_UniqueId)) {
						deck_unique_id[deck_unique.m_UniqueId] = true;
					}
				}
			}
		}

		if(deck_unique_id != null && deck_unique_id.Count > 0) {
			foreach(string deck_unique_key in deck_unique_id.Keys) {
				int find_key = -1;
				int find_idx = -1;
				// For each deck unique id, the last entry holding it is found; find_idx is its
				// position in that entry's m_UniqueData.
				for(int i = m_AllCardList.Count - 1; i >= 0; i--) {
					find_idx = m_AllCardList[i].m_UniqueData.FindIndex((all_unique) => { return all_unique.m_UniqueId == deck_unique_key; });
					if(find_idx != -1) {
						find_key = i;
						break;
					}
				}
				// An id not found in the list leaves find_key at -1 and is skipped.
				if(find_key >= 0 && find_key < m_AllCardList.Count && find_idx >= 0 && find_idx < m_AllCardList[find_key].m_UniqueData.Count) {
					// Removing the only copy drops the whole entry. Otherwise just that copy goes;
					// for example [a, b] with a in a deck leaves [b].
					if(m_AllCardList[find_key].m_UniqueData.Count <= 1) {
						m_AllCardList.RemoveAt(find_key);
					} else {
						m_AllCardList[find_key].m_UniqueData.RemoveAt(find_idx);
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns a sorted copy of the sell list for display; m_SellCardList itself is never filtered.
	/// </summary>
	private List<CardSystemInfo> GetSellCardList()
	{
		List<CardSystemInfo> sell_copy;
		CardSystemInfo.DeepCopyList(out sell_copy, m_SellCardList);	// ScrollData
		// The search conditions apply to the sell list only while the search window's toggle is
		// on.
		if(m_CardSearch != null && m_CardSearch.GetToggle() != null && m_CardSearch.GetToggle().m_Toggle.isOn) {
			CardSearch.SearchCondtions(ref sell_copy, m_CardSearch.GetSearchConditions());
		}
		// Entries are regrouped by type, then sorted with the sort window's current compare list.
		sell_copy = CardSystemInfo.GetSumEachType(sell_copy);
		CardSystemInfo.CardSort(ref sell_copy, m_CardSort.GetSortCompareList());
		return sell_copy;
	}

	/// <summary>
	/// The bag is m_AllCardList minus the selected copies; search conditions always apply once a
	/// search window exists.
	/// </summary>
	private List<CardSystemInfo> GetBagCardList()
	{
		List<CardSystemInfo> bag_copy;
		CardSystemInfo.DeepCopyList(out bag_copy, m_AllCardList);
		int bag_test = bag_copy.Count;
		CardSystemInfo.RemoveCard(ref bag_copy, m_SellCardList);
		if(m_CardSearch != null) {
			CardSearch.SearchCondtions(ref bag_copy, m_CardSearch.GetSearchConditions());
		}
		bag_copy = CardSystemInfo.GetSumEachType(bag_copy);
		CardSystemInfo.CardSort(ref bag_copy, m_CardSort.GetSortCompareList());
		return bag_copy;
	}

	private void UpdateSellParamView()
	{
		int sell_num = 0;
		int sell_money = 0;
		CardSystemInfo.CalcSellParam(m_SellCardList, ref sell_num, ref sell_money);

		// 売却枚数と売却金額を表示
		m_SellCardNumText.text = StringTable.Instance.GetFormat("format_card_num", sell_num);
		// The money shown is capped at GameDefine.ZENNY_VIEW_MAX and formatted with thousand
		// separators.
		m_SellCardZennyText.text = string.Format("{0:#,0}", Mathf.Min(sell_money, GameDefine.ZENNY_VIEW_MAX)) + StringTable.Instance.GetText("menu_card_sell_zenny");
	}

	/// <summary>
	/// Shows how many cards would remain after the sale, counted from m_MyAllCardList, so deck
	/// cards are included.
	/// </summary>
	private void UpdateOwnNumView()
	{
		List<CardSystemInfo> remove_copy;
		CardSystemInfo.DeepCopyList(out remove_copy, m_MyAllCardList);	// ScrollData
		int custom_test = remove_copy.Count;
		CardSystemInfo.RemoveCard(ref remove_copy, m_SellCardList);
		remove_copy = CardSystemInfo.GetSumEachType(remove_copy);
		int remove_amount = CardSystemInfo.CalcSumAll(remove_copy);

		// 有料カードを除いた所持カード枚数を売却後の枚数表示
		m_DigitalCardNumText.text = StringTable.Instance.GetFormat("format_card_num", remove_amount);
	}

	/// <summary>
	/// Adds one copy of a card to m_SellCardList and returns the entry's index after any re-sort.
	/// </summary>
	private int AddSellCard(CardSystemInfo add)
	{
		Debug.Log("<color=#ffaf00>add sell id:" + add.m_Card.id + "</color>");

		// An entry matches on card id plus the friend, scanned and time-limited flags, so the same
		// card with different flags stays a separate entry.
		int set_idx = m_SellCardList.FindIndex((info) =>{ return (info.m_Card.id == add.m_Card.id &&
			info.m_IsFriendCard == add.m_IsFriendCard && info.m_IsScanedCard == add.m_IsScanedCard
			&& info.m_IsTimeLimited == add.m_IsTimeLimited); });

		if(set_idx != -1) {
			// すでに売却候補にカードがある場合
			bool is_equiped = !add.m_IsFriendCard;
			// For non-friend cards, the first copy of add that is not yet in the entry is
			// appended. Example: an entry holding [a, b] and add holding [a, b, c] appends c; if
			// all are present, nothing changes.
			if(is_equiped) {
				int already_have = 0;
				int already_idx = -1;
				for(int i = 0, max = add.m_UniqueData.Count; i < max; i++) {
					// A unique id of "-1" never counts as already present.
					already_have = m_SellCardList[set_idx].m_UniqueData.FindIndex((unique) => { return (unique.m_UniqueId == add.m_UniqueData[i].m_UniqueId && unique.m_UniqueId != "-1"); });
					if(already_have == -1) {
						already_idx = i;
						break;
					}
				}
				if(already_have == -1 && already_idx != -1) {
					// 重複がなかった場合追加
					m_SellCardList[set_idx].m_UniqueData.Add(new CardSystemInfo.UniqueData(add.m_UniqueData[already_idx]));
				}
			} else {
				// 非装備カードは所持枚数が1なので割り込むことはない
				m_SellCardList[set_idx].m_UniqueData.Add(new CardSystemInfo.UniqueData(add.m_UniqueData[0]));
			}
		} else {
			// 売却候補にカードがない場合
			CardSystemInfo add_info = new CardSystemInfo(add);
			// A new entry is a copy of add holding only its first unique copy.
			add_info.m_UniqueData = new List<CardSystemInfo.UniqueData> { new CardSystemInfo.UniqueData(add.m_UniqueData[0]) };
			m_SellCardList.Add(add_info);
			// Regrouping and default sorting may reorder the list, so the index is looked up
			// again.
			m_SellCardList = CardSystemInfo.GetSumEachType(m_SellCardList);
			m_SellCardList = CardSystemInfo.DefaultSort(m_SellCardList);
			set_idx = m_SellCardList.FindIndex((info) =>{ return (info.m_Card.id == add_info.m_Card.id &&
				info.m_IsFriendCard == add_info.m_IsFriendCard && info.m_IsScanedCard == add_info.m_IsScanedCard
				&& info.m_IsTimeLimited == add_info.m_IsTimeLimited); });
		}

		return set_idx;
	}

	/// <summary>
	/// Drops one copy from the sell entry that matches the card being dragged, keyed on
	/// m_DragBaseCard instead of the parameter.
	/// </summary>
	private void RemoveSellCard(CardSystemInfo remove)
	{
		Debug.Log("<color=#ffff00>remove sell id:" + remove.m_Card.id + "</color>");
		int remove_idx = m_SellCardList.FindIndex((info) =>{ return (info.m_Card.id == m_DragBaseCard.m_CardInfo.m_Card.id &&
			info.m_IsFriendCard == m_DragBaseCard.m_CardInfo.m_IsFriendCard && info.m_IsScanedCard == m_DragBaseCard.m_CardInfo.m_IsScanedCard
			&& info.m_IsTimeLimited == m_DragBaseCard.m_CardInfo.m_IsTimeLimited); });
		// When the dragged card shows at most one copy, the whole entry goes. Otherwise its first
		// copy is removed.
		if(m_DragBaseCard.m_CardInfo.m_UniqueData.Count <= 1) {
			m_SellCardList.RemoveAt(remove_idx);
			m_SellCardScroll.SetDataNum(m_SellCardList.Count);
		} else {
			m_SellCardList[remove_idx].m_UniqueData.RemoveAt(0);
		}
	}

	/// <summary>
	/// Works on a deep copy, passing each entry through ReplaceNewGetCard against all_list; the
	/// caller's list is untouched.
	/// </summary>
	private List<CardSystemInfo> SortOrderNewCard(List<CardSystemInfo> card_list, List<CardSystemInfo> all_list)
	{
		List<CardSystemInfo> return_list;
		CardSystemInfo.DeepCopyList(out return_list, card_list);
		for(int i = 0, max = return_list.Count; i < max; i++) {
			CardSystemInfo.ReplaceNewGetCard(return_list[i], all_list);
		}
		return return_list;
	}

	private void AutoScroll(EventButton button, CardScroll scroll, bool right)
	{
		// Outside UPDATE, or when the content is narrower than the viewport, no scrolling happens
		// and the button's one-shot sound is suppressed.
		if(GetPhase() != (int)PHASE.UPDATE || scroll.m_ContentRect.rect.width < scroll.m_MyRect.rect.width) {
			button.SetNotPlayOnceSE();
			return;
		}
		if(right) {
			scroll.m_CustomScrollRect.StartAutoScrollRight();
		} else {
			scroll.m_CustomScrollRect.StartAutoScrollLeft();
		}
    }

	/// <summary>
	/// Tweens the scroll content so item idx sits at the view center plus ofs_x, clamped to the
	/// scroll range.
	/// </summary>
	private void SetScrollCenter(ref Vector2 target_content_pos, CardScroll scroll, int idx, float ofs_x)
	{
		scroll.m_CustomScrollRect.StartAutoScrollOther();
		// target_content_pos is written through ref so CardEndDrag can aim the flying card at the
		// same content position.
		target_content_pos = scroll.GetCenterViewContentPos(idx);
		target_content_pos.x += ofs_x;
		target_content_pos.x = scroll.ClampScrollX(target_content_pos.x);

		// ドラッグ開始するときアニメーションも止めたので、ここでキャンセルする
		if(LeanTween.isTweening(scroll.m_ContentRect.gameObject)) {
			LeanTween.cancel(scroll.m_ContentRect.gameObject);
		}
		// The centering tween runs for twice CARD_MOVE_TWEEN_TIME, and scroll stop and auto-scroll
		// are cleared only when it completes.
		LeanTween.move(scroll.m_ContentRect, target_content_pos, CARD_MOVE_TWEEN_TIME * 2.0f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() => {
            scroll.m_CustomScrollRect.SetScrollStop(false);
			scroll.m_CustomScrollRect.ClearAutoScroll();
		});
	}

	/// <summary>
	/// Returns the copy count of the first scanned entry with the same card id, or 0 if there is
	/// none.
	/// </summary>
	private int GetScanedCardNum(CardSystemInfo card_info) {
		int scanedCardNum = 0;
		for(int i = 0; i < m_ScanedCardList.Count; i++) {
			if(m_ScanedCardList[i].m_Card.id == card_info.m_Card.id) {
				scanedCardNum = m_ScanedCardList[i].m_UniqueData.Count;
				break;
			}
		}
		return scanedCardNum;
	}
}
