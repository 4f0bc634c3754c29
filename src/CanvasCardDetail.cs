/*
 * Shows an enlarged card panel with one card's artwork and stats, and animates it open and closed
 * with LeanTween scale and fade tweens. SetCard or SetCardID loads the front artwork, and the back
 * artwork when the card has a linked before- or after-card, then SetCardParam fills every text and
 * icon field from the card record and the string table. For leader cards a switch button flips the
 * card in two rotation halves, and the shown parameters swap to the linked card at the midpoint;
 * m_CardRotateState blocks a new flip until the current one ends. Buttons added with AddButton
 * report clicks through the callbacks set by SetOnClickProc, using a number parsed from each
 * button's name. Sprites go back to CardSpriteManager when they are replaced and when the object
 * is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasCardDetail : MonoBehaviour
{
    /// <summary>
    /// OPEN and CLOSE hold while the scale tween runs; OPENED and CLOSED are set from that tween's
    /// completion callback. NONE is the default before the first Open or Close, and IsClosed treats
    /// it as closed.
    /// </summary>
    public enum VIEW_STATE
    {
        NONE,
        OPEN,
        OPENED,
        CLOSE,
        CLOSED,
    }

    public enum HOW_GET_TYPE
    {
        NONE,        //ページで切り替わるので表記を指定しない場合こちら
        GASHA,       //ガシャ
        SCAN,        //スキャン
        TIME_LIMITED,//期間限定
    };

    /// <summary>
    /// Derived in SetCardParam from the linked ids: AFTER when the card has a before-card, BEFORE
    /// when it only has an after-card, and NONE when both ids are "0".
    /// </summary>
    private enum EVOLUTION_TYPE
    {
        NONE,
        BEFORE,
        AFTER,
    }

    public enum CARD_ROTATE_STATE
    {
        DEFAULT,    //通常
        FIRST_HALF, //表から裏
        SECOND_HALF,//裏から表
    }

    [SerializeField]
    private Canvas m_Canvas = null;

    [SerializeField]
    private CanvasGroup m_CanvasGroup = null;

    [SerializeField]
    private RectTransform m_FadeRectTrans = null;

    [SerializeField]
    private RectTransform m_DetailRoot = null;

    [SerializeField]
    private Text m_DetailText = null;

    //切り替えボタン画像
    [SerializeField]
    private Sprite m_CardSwtichToBackSprite = null;
    [SerializeField]
    private Sprite m_CardSwtichToFrontSprite = null;

    [SerializeField]
    private CanvasButton m_CardSwitchBtn = null;

    [SerializeField]
    private CanvasGroup m_SwitchBtnCanvasGroup = null;

    /// <summary>
    /// Duration in seconds of both the open/close scale tween and the background fade tween.
    /// </summary>
    private const float SCALE_TIME = 0.12f;
    /// <summary>
    /// Each flip is two tweens of this length, so a full flip takes 0.4 seconds.
    /// </summary>
    private const float SWITCH_TIME_HALF = 0.2f;
    /// <summary>
    /// Name prefix for added buttons; OnPointerClick ignores clicks whose object name lacks it and
    /// parses the rest of the name as the button number.
    /// </summary>
    private const string BTN_NAME = "DetailButton";

    /// <summary>
    /// Written by Open and Close and by their tween completions; only IsClosed reads it.
    /// </summary>
    private CanvasCardDetail.VIEW_STATE m_ViewState;
    /// <summary>
    /// Toggled on each flip and reset to true by SetCard; it chooses the rotation targets of both
    /// flip tweens.
    /// </summary>
    private bool m_IsFrontSide = true;
    /// <summary>
    /// Background target color for Open; Close fades to the same RGB with alpha 0. A change made
    /// through SetFadeColor takes effect on the next Open or Close.
    /// </summary>
    private Color m_FadeColor = new Color(0, 0, 0, 0.8f);

    /// <summary>
    /// Whether the skill text is taller than its area, computed in SetCardParam. Vertical scrolling
    /// is turned off during the open tween and set back to this value on completion and after a
    /// flip.
    /// </summary>
    private bool m_SkillTextScrollEnable = false;

    //カード
    [SerializeField]
    private RectTransform m_CardMaskRect = null;
    [SerializeField]
    private CanvasCard m_CanvasCard = null;
    [SerializeField]
    private CanvasCard m_CanvasCardBack = null;

    /// <summary>
    /// Record currently shown. CardSwitch reads its linked ids, and SetCardParam replaces it with
    /// the linked card, so repeated flips alternate between the two records.
    /// </summary>
    private M_card m_CurrentCard = null;
    /// <summary>
    /// Guard for the flip: any state other than DEFAULT makes OnCardSwitchPointerClick return at
    /// once.
    /// </summary>
    private CARD_ROTATE_STATE m_CardRotateState = CARD_ROTATE_STATE.DEFAULT;
    private EVOLUTION_TYPE m_EvolutionType = EVOLUTION_TYPE.NONE;

    /// <summary>
    /// May be filled in the Inspector, in which case Awake wires the entries, or grown by
    /// AddButton; GetButton addresses entries by list index.
    /// </summary>
    [SerializeField]
    private List<CanvasButton> m_CanvasButtonList = null;

    [SerializeField]
    private GameObject m_CanvasButtonPrefab = null;

    [SerializeField]
    private Sprite m_LeaderCardTextSprite = null;
    [SerializeField]
    private Sprite m_BattleCardTextSprite = null;
    [SerializeField]
    private Sprite m_ExtraCardTextSprite = null;

    [SerializeField]
    private Image m_CardTypeImage = null;
    [SerializeField]
    private RectTransform m_CardTypeRect = null;

    //入手方法
    [SerializeField]
    private Sprite m_ScanedGetSprite = null;
    [SerializeField]
    private Sprite m_TimeLimitedGetSprite = null;

    [SerializeField]
    private CustomImage m_HowGetImage = null;
    [SerializeField]
    private RectTransform m_HowGetImageRect = null;

    [SerializeField]
    private Text m_HowGetText = null;
    [SerializeField]
    private RectTransform m_HowGetTextRect = null;

    //カード属性アイコン
    [SerializeField]
    private Sprite m_ColorIconRed;
    [SerializeField]
    private Sprite m_ColorIconGreen;
    [SerializeField]
    private Sprite m_ColorIconBlue;
    [SerializeField]
    private Sprite m_ColorIconYellow;
    [SerializeField]
    private Sprite m_ColorIconRedGreen;
    [SerializeField]
    private Image m_ColorIcon;

    //パワー背景色
    [SerializeField]
    private Sprite m_PowerBgColorRed;
    [SerializeField]
    private Sprite m_PowerBgColorBlue;
    [SerializeField]
    private Sprite m_PowerBgColorGreen;
    [SerializeField]
    private Sprite m_PowerBgColorYellow;
    [SerializeField]
    private Sprite m_PowerBgColorBlack;
    [SerializeField]
    private Image m_PowerBg;

    //効果テキスト
    [SerializeField]
    private ContentSizeFitter m_SkillTextSizeFitter = null;
    [SerializeField]
    private RectTransform m_SkillTextRect = null;
    [SerializeField]
    private RectTransform m_SkillAreaRect = null;
    [SerializeField]
    private Scrollbar m_SkillTextScrollbar = null;
    [SerializeField]
    private ScrollRect m_SkillTextScroll = null;
    //レベル
    [SerializeField]
    private Text m_TextLevelIcon = null;
    [SerializeField]
    private Text m_TextLevelNum = null;

    //名称
    [SerializeField]
    private Text m_TextCardName = null;

    //カード番号
    [SerializeField]
    private Text m_TextCardNo = null;

    //レアリティ
    [SerializeField]
    private Text m_TextRarity = null;

    //パワートピック
    [SerializeField]
    private Text m_TextPowerTopic = null;
    //パワー値
    [SerializeField]
    private Text m_TextPowerNum = null;

    //キャラクタートピック
    [SerializeField]
    private Text m_TextCharTopic = null;
    //キャラクター名
    [SerializeField]
    private Text m_TextCharName = null;

    //特徴トピック
    [SerializeField]
    private Text m_TextFeatureTopic = null;
    //特徴
    [SerializeField]
    private Text m_TextFeatureName = null;
    [SerializeField]
    private LetterSpacing m_TextFeatureSpacing = null;

    //年齢トピック
    [SerializeField]
    private Text m_TextAgeTopic = null;
    //年齢
    [SerializeField]
    private Text m_TextAgeName = null;

    //エネルギートピック
    [SerializeField]
    private Text m_TextEnergyTopic = null;
    //エネルギー
    [SerializeField]
    private Text m_TextEnergy = null;
    [SerializeField]
    private Text m_TextEnergyCircle = null;

    //Wコンボエネルギートピック
    [SerializeField]
    private Text m_TextComboEnergyTopic = null;
    //Wコンボエネルギー
    [SerializeField]
    private Text m_TextComboEnergy = null;
    //Wコンボパワートピック
    [SerializeField]
    private Text m_TextComboPowerTopic = null;
    //Wコンボパワー
    [SerializeField]
    private Text m_TextComboPower = null;

    //シリーズトピック
    [SerializeField]
    private Text m_TextSeriesTopic = null;
    //シリーズ名
    [SerializeField]
    private Text m_TextSeries = null;

    //スキルトピック
    [SerializeField]
    private Text m_TextSkillTopic = null;
    //効果テキスト
    [SerializeField]
    private HyphenationJpn m_TextSkillText = null;

    /// <summary>
    /// Placeholder shown on a card image from the moment a load is requested until the async load
    /// calls back.
    /// </summary>
    [SerializeField]
    private Sprite m_CardLoadingSprite = null;

    /// <summary>
    /// Looks up the record by id and hands it to SetCard; a failed lookup reaches SetCard's null
    /// branch, which only logs a warning.
    /// </summary>
    public void SetCardID(string card_system_id)
    {
        var card = CardTable.Get(card_system_id);
        SetCard(card);
    }
    /// <summary>
    /// Swaps the front artwork, and the back artwork when the card is linked, to the loading
    /// placeholder while the real sprites load asynchronously, then fills the text fields. A null
    /// card only logs a warning and changes nothing.
    /// </summary>
    public void SetCard(M_card card)
    {
        if (card != null)
        {
            //表から設定
            m_IsFrontSide = true;
            // Clears the flip mask's rotation so a new card always starts face up, even if the
            // previous card was left turned.
            m_CardMaskRect.localRotation = Quaternion.Euler(Vector3.zero);

            // The old sprite is released before the placeholder replaces it, so each loaded sprite
            // is handed back once.
            if (m_CanvasCard.m_CardImage.sprite != null)
            {
                CardSpriteManager.Release2(m_CanvasCard.m_CardImage.sprite);
            }
            m_CanvasCard.m_CardImage.sprite = m_CardLoadingSprite;
            // The callback may run after this object is destroyed; Unity's overloaded bool check
            // on the component and image skips the assignment in that case.
            CardSpriteManager.LoadAsyncWithCache(card.id, delegate (Sprite sprite) {
                if (m_CanvasCard && m_CanvasCard.m_CardImage)
                {
                    m_CanvasCard.m_CardImage.sprite = sprite;
                }
            });

            //裏をセット
            string linked_card_id = (card.before_card_id != "0") ? card.before_card_id : card.after_card_id;
            if (linked_card_id != "0")
            {
                //リンクカードあり。

                if (m_CanvasCardBack.m_CardImage.sprite != null)
                {
                    CardSpriteManager.Release2(m_CanvasCardBack.m_CardImage.sprite);
                }
                m_CanvasCardBack.m_CardImage.sprite = m_CardLoadingSprite;
                CardSpriteManager.LoadAsyncWithCache(linked_card_id, delegate (Sprite sprite) {
                    if (m_CanvasCardBack && m_CanvasCardBack.m_CardImage)
                    {
                        m_CanvasCardBack.m_CardImage.sprite = sprite;
                    }
                });
            }

            // Text fields are filled right away, even though the artwork may still be loading.
            SetCardParam(card);
        }
        else
        {
            Debug.LogWarning("Failed SetCard !!!!!");
        }
    }

    /// <summary>
    /// Reads the first entry of m_UniqueData. The type is time-limited when m_IsTimeLimited is set
    /// and that entry's start is not -1, which also writes the date text. Otherwise it is scanned
    /// when m_IsScanedCard is set, and NONE in every other case, including a null info or an empty
    /// list.
    /// </summary>
    public void SetHowGet(CardSystemInfo info)
    {
        HOW_GET_TYPE how = HOW_GET_TYPE.NONE;
        if ((info != null) && (info.m_UniqueData != null) && (info.m_UniqueData.Count > 0))
        {
            if (info.m_IsTimeLimited && (info.m_UniqueData[0].m_StartAt != -1))
            {
                how = HOW_GET_TYPE.TIME_LIMITED;
                SetTimeLimitedDate(info.m_UniqueData[0].m_StartAt, info.m_UniqueData[0].m_EndAt);
            }
            else if (info.m_IsScanedCard)
            {
                how = HOW_GET_TYPE.SCAN;
            }
        }

        SetHowGet(how);
    }

    public void SetHowGet(HOW_GET_TYPE how)
    {
    }

    /// <summary>
    /// Converts both Unix times to DateTime and shifts each by the offset in seconds from
    /// UtilityFunc.GetUtcOffset. Only the month and day of the start and end go into the localized
    /// "menu_card_detail_time_limit" string, so years and times of day are not shown.
    /// </summary>
    public void SetTimeLimitedDate(int start_at, int end_at)
    {
        long time_zone_sec = UtilityFunc.GetUtcOffset();

        var start_date = UtilityFunc.ConvertUnixTimeToDateTime(start_at).AddSeconds(time_zone_sec);
        var end_date = UtilityFunc.ConvertUnixTimeToDateTime(end_at).AddSeconds(time_zone_sec);

        m_HowGetText.text = StringTable.Instance.GetFormat("menu_card_detail_time_limit", new object[]{start_date.Month, start_date.Day, end_date.Month, end_date.Day});
    }

    public void SetFadeColor(Color color)
    {
        m_FadeColor = color;
    }


    //カードめくり操作終了時のコールバック
    private Action m_OnPointerClick = null;
    /// <summary>
    /// Three independent callbacks fired from OnPointerClick; any combination may be set, and each
    /// one is skipped while it is null.
    /// </summary>
    private Action<bool> m_OnPointerClickIsYes = null;
    private Action<int> m_OnPointerClickIdx = null;

    /// <summary>
    /// Makes the panel interactive and visible at once, then grows m_DetailRoot from its current
    /// scale to one and fades the background to m_FadeColor.
    /// </summary>
    public void Open()
    {
        m_ViewState = CanvasCardDetail.VIEW_STATE.OPEN;

        m_CanvasGroup.interactable = true;
        m_CanvasGroup.blocksRaycasts = true;
        m_CanvasGroup.alpha = 1.0f;

        //表示時にスクロールを先頭に戻す
        m_SkillTextRect.anchoredPosition = new Vector2(m_SkillTextRect.anchoredPosition.x, 0f);
        // Scrolling is off while the panel scales, so the scroll rect does not react to the
        // changing layout; the completion callback turns it back on.
        m_SkillTextScroll.vertical = false;

        // Cancelling a running scale, such as one started by Close, stops it from completing later
        // and marking the panel CLOSED and hidden after this Open.
        if (LeanTween.isTweening(m_DetailRoot.gameObject))
        {
            LeanTween.cancel(m_DetailRoot.gameObject);
        }
        //詳細表示スケールアニメーション
        LeanTween.scale(m_DetailRoot, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeInQuad).setOnComplete(
            delegate () {
                m_ViewState = CanvasCardDetail.VIEW_STATE.OPENED;

                // Clears any leftover inertia before scrolling is re-enabled, and enables it only
                // when the skill text overflows its area.
                m_SkillTextScroll.velocity = Vector2.zero;
                m_SkillTextScroll.vertical = m_SkillTextScrollEnable;
            });

        // Cancelled so that only this fade drives the background color.
        if (LeanTween.isTweening(m_FadeRectTrans.gameObject))
        {
            LeanTween.cancel(m_FadeRectTrans.gameObject);
        }
        //背景アニメーション
        LeanTween.color(m_FadeRectTrans, m_FadeColor, SCALE_TIME);
    }

    /// <summary>
    /// Shrinks m_DetailRoot to zero in x and y and fades the background to transparent. The panel
    /// stops blocking raycasts and hides only once the scale tween completes, and on_complete runs
    /// after that. If an Open cancels this tween first, neither happens.
    /// </summary>
    public void Close(Action on_complete = null)
    {
        m_ViewState = CanvasCardDetail.VIEW_STATE.CLOSE;

        if (LeanTween.isTweening(m_DetailRoot.gameObject))
        {
            LeanTween.cancel(m_DetailRoot.gameObject);
        }
        // z stays 1 to match the collapsed scale set in Awake.
        LeanTween.scale(m_DetailRoot, new Vector3(0.0f, 0.0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutQuad).setOnComplete(
            delegate () {
                m_ViewState = CanvasCardDetail.VIEW_STATE.CLOSED;

                m_CanvasGroup.interactable = false;
                m_CanvasGroup.blocksRaycasts = false;
                m_CanvasGroup.alpha = 0.0f;

                if (on_complete != null)
                {
                    on_complete();
                }
            });

        if (LeanTween.isTweening(m_FadeRectTrans.gameObject))
        {
            LeanTween.cancel(m_FadeRectTrans.gameObject);
        }
        LeanTween.color(m_FadeRectTrans, new Color(m_FadeColor.r, m_FadeColor.g, m_FadeColor.b, 0.0f), SCALE_TIME);
    }

    /// <summary>
    /// Picks the button sprite from m_EvolutionType: the to-back sprite while a BEFORE card is
    /// shown, and the to-front sprite otherwise.
    /// </summary>
    private void UpdateSwitchBtnText()
    {
        m_CardSwitchBtn.SetButtonSprite((m_EvolutionType == EVOLUTION_TYPE.BEFORE) ? m_CardSwtichToBackSprite : m_CardSwtichToFrontSprite);
    }

    public void SetSortingLayerName(string sorting_layer_name)
    {
        // overrideSorting is set so the canvas uses its own sorting layer and order instead of
        // inheriting them from a parent canvas.
        m_Canvas.overrideSorting = true;
        m_Canvas.sortingLayerName = sorting_layer_name;
    }
    public void SetOrderInLayer(int order_in_layer)
    {
        m_Canvas.overrideSorting = true;
        m_Canvas.sortingOrder = order_in_layer;
    }

    /// <summary>
    /// True between the end of a close tween and the next Open, and before either has been called;
    /// false while opening, open, or closing.
    /// </summary>
    public bool IsClosed()
    {
        return m_ViewState == CanvasCardDetail.VIEW_STATE.CLOSED || m_ViewState == CanvasCardDetail.VIEW_STATE.NONE;
    }

    /// <summary>
    /// Instantiates the button prefab under this object at pos, names it with a 1-based number and
    /// returns its 0-based list index. Example: with two buttons already listed, the new one is
    /// named "DetailButton3" and 2 is returned; its click passes 3 to the Action&lt;int&gt;
    /// callback.
    /// </summary>
    public int AddButton(string btn_text, Vector3 pos)
    {
        var new_obj = Instantiate(m_CanvasButtonPrefab);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position when reparenting.
        new_obj.transform.SetParent(this.transform, false);
        new_obj.transform.localPosition = pos;
        var canvas_btn = new_obj.GetComponent<CanvasButton>();
        canvas_btn.m_EventBtn.SetPointerClickProc(delegate(GameObject obj, PointerEventData event_data) {
            OnPointerClick(obj, event_data);
        });

        if (m_CanvasButtonList == null)
        {
            m_CanvasButtonList = new List<CanvasButton>();
        }
        // The number is put in the name because OnPointerClick recovers it from the name, not from
        // the list.
        new_obj.name = BTN_NAME + (m_CanvasButtonList.Count + 1);
        m_CanvasButtonList.Add(canvas_btn);

        return (m_CanvasButtonList.Count - 1);
    }

    /// <summary>
    /// Returns null with a warning when the list is missing, idx is past the end, or the slot is
    /// empty.
    /// </summary>
    public CanvasButton GetButton(int idx)
    {
        if ((m_CanvasButtonList != null) && (idx < m_CanvasButtonList.Count) && (m_CanvasButtonList[idx] != null))
        {
            return m_CanvasButtonList[idx];
        }

        Debug.LogWarning("Failed GetButton !!!!! buttons:" + m_CanvasButtonList + " idx:" + idx);

        return null;
    }

    public void SetOnClickProc(Action proc)
    {
        m_OnPointerClick = proc;
    }

    public void SetOnClickProc(Action<bool> proc)
    {
        m_OnPointerClickIsYes = proc;
    }

    public void SetOnClickProc(Action<int> proc)
    {
        m_OnPointerClickIdx = proc;
    }

    /// <summary>
    /// Fires the parameterless callback for any object whose name contains BTN_NAME, then parses
    /// the rest of the name as the button number. The bool callback gets true only for number 1, so
    /// the first added button acts as yes; the int callback gets the 1-based number. A name such as
    /// "DetailButtonX" fires only the parameterless callback and logs a warning.
    /// </summary>
    private void OnPointerClick(GameObject obj, BaseEventData event_data)
    {
        if (obj.name.IndexOf(BTN_NAME) != -1)
        {
            if (m_OnPointerClick != null)
            {
                m_OnPointerClick();
            }

            int idx;
            if (int.TryParse(obj.name.Replace(BTN_NAME, string.Empty), out idx))
            {
                if (m_OnPointerClickIsYes != null)
                {
                    m_OnPointerClickIsYes(idx == 1);
                }

                if (m_OnPointerClickIdx != null)
                {
                    m_OnPointerClickIdx(idx);
                }
            }
            else
            {
                Debug.LogWarning("OnPointerClick name:" + obj.name);
            }
        }
        else
        {
            Debug.LogWarning("OnPointerClick name:" + obj.name);
        }
    }

    /// <summary>
    /// Starts the first half of a flip: toggles the side, disables the switch button, and turns the
    /// mask to 90 degrees when going to the back or 270 when returning to the front. At those
    /// angles the card is edge-on, and CardSwitch runs from there.
    /// </summary>
    private void OnCardSwitchPointerClick(GameObject obj, BaseEventData event_data)
    {
        if (m_CardRotateState != CARD_ROTATE_STATE.DEFAULT)
        {
            return;
        }

        m_CardRotateState = CARD_ROTATE_STATE.FIRST_HALF;
        m_CardSwitchBtn.m_EventBtn.interactable = false;

        //半周目
        m_IsFrontSide = !m_IsFrontSide;
        // Called before CardSwitch changes m_EvolutionType, so the sprite is chosen for the card
        // still shown; for leaders, SetCardParam updates it again.
        UpdateSwitchBtnText();

        float rotate_y = m_IsFrontSide ? 270.0f : 90.0f;

        LeanTween.rotateLocal(m_CardMaskRect.gameObject, new Vector3( 0.0f, rotate_y, 0.0f), SWITCH_TIME_HALF).setOnComplete(
            delegate () {
                CardSwitch();
        });
    }

    /// <summary>
    /// Replaces the shown parameters with the linked card while the card is edge-on, then rotates
    /// on to 180 degrees on the back or 0 on the front. For a NONE card the parameters stay as they
    /// are and only the rotation continues. The switch button and the DEFAULT state come back only
    /// when this second tween completes.
    /// </summary>
    private void CardSwitch()
    {
        switch (m_EvolutionType)
        {
        case EVOLUTION_TYPE.BEFORE:
            {
                // If CardTable.Get returns null, SetCardParam only logs a warning and the current
                // card stays shown.
                SetCardParam(CardTable.Get(m_CurrentCard.after_card_id));
            }break;
        case EVOLUTION_TYPE.AFTER:
            {
                SetCardParam(CardTable.Get(m_CurrentCard.before_card_id));
            }break;
        }

        // Scrolling is set again because SetCardParam recomputed whether the new skill text
        // overflows.
        m_SkillTextScroll.vertical = m_SkillTextScrollEnable;

        m_CardRotateState = CARD_ROTATE_STATE.SECOND_HALF;
        float rotate_y = m_IsFrontSide ? 0.0f : 180.0f;
        LeanTween.rotateLocal(m_CardMaskRect.gameObject, new Vector3(0.0f, rotate_y, 0.0f), SWITCH_TIME_HALF).setOnComplete(
            delegate () {
                m_CardSwitchBtn.m_EventBtn.interactable = true;
                m_CardRotateState = CARD_ROTATE_STATE.DEFAULT;
            });
    }

    /// <summary>
    /// Starts the panel collapsed so that Open grows it from nothing, and routes clicks from
    /// Inspector-assigned buttons and the switch button to their handlers.
    /// </summary>
    private void Awake()
    {
        m_DetailRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        if (m_CanvasButtonList != null)
        {
            for (int i = 0, imax = m_CanvasButtonList.Count; i < imax; ++i)
            {
                m_CanvasButtonList[i].m_EventBtn.SetPointerClickProc(delegate(GameObject obj, PointerEventData event_data) {
                    OnPointerClick(obj, event_data);
                });
            }
        }

        if (m_CardSwitchBtn != null)
        {
            m_CardSwitchBtn.m_EventBtn.SetPointerClickProc(delegate(GameObject obj, PointerEventData event_data) {
                OnCardSwitchPointerClick(obj, event_data);
            });

        }
    }

    /// <summary>
    /// Releases the sprites held by both card images when the panel is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (m_CanvasCard != null && m_CanvasCard.m_CardImage != null)
        {
            CardSpriteManager.Release2(m_CanvasCard.m_CardImage.sprite);
        }
        if (m_CanvasCardBack != null && m_CanvasCardBack.m_CardImage != null)
        {
            CardSpriteManager.Release2(m_CanvasCardBack.m_CardImage.sprite);
        }
    }


    /// <summary>
    /// Fills every field from one card record and makes it m_CurrentCard; both SetCard and
    /// CardSwitch use it, so a flip rewrites all the text for the linked card.
    /// </summary>
    private void SetCardParam(M_card card)
    {
        if (card != null)
        {
            // card_type_id "1" is the leader type. Only leaders show the switch button, and
            // leaders show "-" for energy, combo energy and combo power.
            bool is_leader = (card.card_type_id == "1");

            m_CurrentCard = card;

            if (card.before_card_id != "0")
            {
                m_EvolutionType = EVOLUTION_TYPE.AFTER;
            }
            else if (card.after_card_id != "0")
            {
                m_EvolutionType = EVOLUTION_TYPE.BEFORE;
            }
            else
            {
                m_EvolutionType = EVOLUTION_TYPE.NONE;
            }

            // Alpha hides the switch button, and the raycast and interactable flags also stop it
            // taking input, so non-leader cards cannot start a flip.
            m_SwitchBtnCanvasGroup.alpha = (is_leader) ? 1 : 0;
            m_SwitchBtnCanvasGroup.blocksRaycasts = is_leader;
            m_SwitchBtnCanvasGroup.interactable = is_leader;

            // An id outside "1" to "3" leaves the previous sprite in place.
            switch (card.card_type_id) {
            case "1"://リーダー
                {
                    m_CardTypeImage.sprite = m_LeaderCardTextSprite;
                }break;
            case "2"://バトル
                {
                    m_CardTypeImage.sprite = m_BattleCardTextSprite;
                }break;
            case "3"://エクストラ
                {
                    m_CardTypeImage.sprite = m_ExtraCardTextSprite;
                }
                break;
            }
            // Sets the type label's width to the chosen sprite's pixel width and keeps its height.
            m_CardTypeRect.sizeDelta = new Vector2(
                m_CardTypeImage.sprite.rect.width,
                m_CardTypeRect.sizeDelta.y
                );

            //結合
            Sprite colorIcon;
            Sprite powerBg;
            // One switch picks both the attribute icon and the power background. Unknown color ids
            // fall back to the red pair, and id "5" pairs the red-green icon with the black
            // background.
            switch (card.color_id)
            {
            case "1"://赤
                colorIcon = m_ColorIconRed;
                powerBg = m_PowerBgColorRed;
                break;
            case "3"://緑
                colorIcon = m_ColorIconGreen;
                powerBg = m_PowerBgColorGreen;
                break;
            case "2"://青
                colorIcon = m_ColorIconBlue;
                powerBg = m_PowerBgColorBlue;
                break;
            case "4"://黄
                colorIcon = m_ColorIconYellow;
                powerBg = m_PowerBgColorYellow;
                break;
            case "5"://赤緑
                colorIcon = m_ColorIconRedGreen;
                powerBg = m_PowerBgColorBlack;
                break;
            default:
                colorIcon = m_ColorIconRed;
                powerBg = m_PowerBgColorRed;
                break;
            }
            m_ColorIcon.sprite = colorIcon;
            m_PowerBg.sprite = powerBg;

            //文字数フィット
            m_TextCardName.text = StringTable.Instance.GetText(card.name_text_id);
            // Font size by name length: 26 under 21 characters, 21 for 21 to 44 characters, and 19
            // for 45 or more. Example: a 30-character name gets 21.
            m_TextCardName.fontSize = 26;
            if (m_TextCardName.text.Length >= 21)
            {
                m_TextCardName.fontSize = 21;
            }
            if (m_TextCardName.text.Length >= 45)
            {
                m_TextCardName.fontSize  = 19;
            }

            m_TextCardNo.text = card.dictionary_number;
            m_TextRarity.text = CardTable.GetRarityText(card.rarity_id);
            m_TextPowerTopic.text = StringTable.Instance.GetText("word_power");
            // A value of -1 in power, char_id, feature_id, age_id or strike marks a missing value
            // and is shown as "-".
            if (card.power == -1)
            {
                m_TextPowerNum.text = "-";
            }
            else
            {
                m_TextPowerNum.text = card.power.ToString();
            }
            m_TextCharTopic.text = StringTable.Instance.GetText("word_character");
            if (card.char_id == "-1")
            {
                m_TextCharName.text = "-";
            }
            else
            {
                m_TextCharName.text = CardTable.GetCharText(card.char_id);
            }

            //協力
            var is_cooperation = ((!is_leader) && (card.cooperation == "true"));
            var feature_name = CardTable.GetFeatureText(card.feature_id);
            m_TextFeatureTopic.text = StringTable.Instance.GetText("word_feature");
            if (card.feature_id == "-1")
            {
                m_TextFeatureName.text = "-";
            }
            else
            {
                m_TextFeatureName.text = (is_cooperation) ? "<color=#FFF500>" + feature_name + "</color>" : feature_name;
            }
            // One exact feature name gets its letter spacing tightened to -2. Every other name
            // resets it to 0, so the setting does not carry over from one card to the next.
            if (m_TextFeatureSpacing)
            {
                if (m_TextFeatureName.text == "Commando Ginyu/Armée de Freezer")
                {
                    m_TextFeatureSpacing.spacing = -2f;
                }
                else
                {
                    m_TextFeatureSpacing.spacing = 0f;
                }
            }
            

            m_TextAgeTopic.text = StringTable.Instance.GetText("word_age");
            // The age shows "-" when strike is -1 or age_id is "-1".
            if (card.strike == -1 || card.age_id == "-1")
            {
                m_TextAgeName.text = "-";
            }
            else
            {
                m_TextAgeName.text = CardTable.GetAgeText(card.age_id);
            }

            m_TextEnergyTopic.text = StringTable.Instance.GetText("word_energy_topic");

            string energy = string.Empty;

            string energy_circle = string.Empty;
            // energy stays empty for non-leaders, and the next check uses that to take the numeric
            // cost and build the circle row.
            switch (card.card_type_id)
            {
            case "1":
                energy = "-";
                break;
            default:
                break;
            }

            if (energy == string.Empty)
            {
                energy = card.cost.ToString();

                int color_energy_num = 0;
                string color_oden_tag = string.Empty;
                // For any color except "5", only the first positive cost among red, blue, green
                // and yellow, in that order, is drawn: one ● per point inside a color tag, all in
                // parentheses. Example: cost_red 0 and cost_blue 2 give "(" + blue tag +
                // "●●</color>)". With all four at 0 the circle text stays empty.
                if (card.color_id != "5")//burgundy
                {
                    if (card.cost_red > 0)
                    {
                        color_energy_num = card.cost_red;
                        color_oden_tag = "<color=" + UtilityFunc.GetColorString(new Color32(193, 0, 0, 0)) + ">";
                    }
                    else if (card.cost_blue > 0)
                    {
                        color_energy_num = card.cost_blue;
                        color_oden_tag = "<color=" + UtilityFunc.GetColorString(new Color32(0, 51, 255, 0)) + ">";
                    }
                    else if (card.cost_green > 0)
                    {
                        color_energy_num = card.cost_green;
                        color_oden_tag = "<color=" + UtilityFunc.GetColorString(new Color32(0, 255, 51, 0)) + ">";
                    }
                    else if (card.cost_yellow > 0)
                    {
                        color_energy_num = card.cost_yellow;
                        color_oden_tag = "<color=" + UtilityFunc.GetColorString(new Color32(255, 204, 0, 0)) + ">";
                    }

                    if (color_energy_num > 0)
                    {
                        string energy_circle_color = string.Empty;

                        if (color_oden_tag != string.Empty)
                        {
                            energy_circle_color += color_oden_tag;
                        }
                        for (int i = 0; i < color_energy_num; ++i)
                        {
                            energy_circle_color += "●";
                        }
                        if (color_oden_tag != string.Empty)
                        {
                            energy_circle_color += "</color>";
                        }

                        energy_circle += "(" + energy_circle_color + ")";
                    }
                }
                else
                {
                    // For color "5", red points are drawn first and then green points, each ● in
                    // its own color tag. Example: cost_red 1 and cost_green 2 give one red ●
                    // followed by two green ●, all inside one pair of parentheses. With both at 0
                    // the result is "()".
                    int color_energy_num_all = 0;
                    int color_red = 0;
                    int color_green = 0;
                    string color_oden_tag_green = string.Empty;

					if (card.cost_red > 0)//burgundy
                    {
                        color_energy_num_all += card.cost_red;
                        color_red = card.cost_red;
                        color_oden_tag = "<color=" + UtilityFunc.GetColorString(new Color32(193, 0, 0, 0)) + ">";
                    }
                    if (card.cost_green > 0)
                    {
                        color_energy_num_all += card.cost_green;
                        color_green = card.cost_green;
                        color_oden_tag_green = "<color=" + UtilityFunc.GetColorString(new Color32(0, 255, 51, 0)) + ">";
                    }

                    string energy_circle_color = string.Empty;

                    for (int i = 0; i < color_energy_num_all; ++i)
                    {
                        if ((color_oden_tag != string.Empty) && (color_red > 0))
                        {
                            energy_circle_color += color_oden_tag;
                            color_red--;
                        }
                        else if ((color_oden_tag_green != string.Empty) && (color_green > 0))
                        {
                            energy_circle_color += color_oden_tag_green;
                            color_green--;
                        }
                        energy_circle_color += "●";
                        if ((color_oden_tag != string.Empty) || (color_oden_tag_green != string.Empty))
                        {
                            energy_circle_color += "</color>";
                        }
                    }

                    energy_circle += "(" + energy_circle_color + ")";
                }
           }

            m_TextEnergy.text = energy;
            m_TextEnergyCircle.text = energy_circle;


            m_TextComboEnergyTopic.text = StringTable.Instance.GetText("word_combo_energy_topic");
            string combo_energy = string.Empty;
            // Leader ("1") and extra ("3") cards show "-" for combo energy; all other types show
            // combo_cost.
            switch (card.card_type_id)
            {
            case "1":
            case "3":
                combo_energy = "-";
                break;
            default:
                break;
            }
            if (combo_energy == string.Empty)
            {
                combo_energy = card.combo_cost.ToString();
            }
            m_TextComboEnergy.text = combo_energy;

            m_TextComboPowerTopic.text = StringTable.Instance.GetText("word_combo_power_topic");
            string combo_power = string.Empty;
            // Combo power follows the same rule, showing combo_power for types other than "1" and
            // "3".
            switch (card.card_type_id)
            {
            case "1":
            case "3":
                combo_power = "-";
                break;
            default:
                break;
            }
            if (combo_power == string.Empty)            
            {
                combo_power = card.combo_power.ToString();
            }
            m_TextComboPower.text = combo_power;

            m_TextSeriesTopic.text = StringTable.Instance.GetText("word_series_topic");
            // The series text key is "series_" followed by the card's series value.
            m_TextSeries.text = StringTable.Instance.GetText("series_" + card.series);

            m_TextSkillTopic.text = StringTable.Instance.GetText("word_skill");

            // Linear search of all skill records for the card's skill_id; when nothing matches,
            // the skill text is cleared.
            var card_skill = Array.Find(ParameterM_skill.Get(), delegate (M_skill skill) {
                return skill.id == card.skill_id;
            });
            if (card_skill != null)
            {
                StringTable str_table = StringTable.Instance;

                string skill_detail_text = string.Empty;
                // Skill lines are stored under numbered keys starting at 1. The loop reads them
                // until the first missing key and joins them with newlines. Example: with "<id>_1"
                // and "<id>_2" present and "<id>_3" missing, the text has two lines.
                string key_text = card_skill.detail_text_id + "_";
                int line = 1;
                for (; ; )
                {
                    string target_text = string.Empty;
                    if (str_table.GetText(key_text + line, ref target_text))
                    {
                        if (line != 1)
                        {
                            skill_detail_text += "\n";
                        }
                        skill_detail_text += target_text;
                    }
                    else
                    {
                        break;
                    }
                    line++;
                }

                m_TextSkillText.SetText(skill_detail_text);
            }
            else
            {
                m_TextSkillText.SetText(string.Empty);
            }

            // Forces the size fitter to recompute height now, so the comparison below uses the new
            // text's height and not the previous card's.
            m_SkillTextSizeFitter.SetLayoutVertical();
            // Scrolling and the scrollbar are enabled only when the text is taller than its
            // visible area.
            m_SkillTextScrollEnable = (m_SkillTextRect.rect.height > m_SkillAreaRect.rect.height);
            m_SkillTextScrollbar.gameObject.SetActive(m_SkillTextScrollEnable);

            //リセット
            m_SkillTextRect.anchoredPosition = new Vector2(m_SkillTextRect.anchoredPosition.x, 0f);

            // Updates the switch button sprite for the evolution type just set; non-leaders skip
            // it because their button is hidden.
            if (is_leader)
            {
                UpdateSwitchBtnText();
            }

        }
        else
        {
            Debug.LogWarning("Failed SetCard !!!!!");
        }
    }
}
