/*
 * Shows a fixed row of opponent buttons and, when one is clicked, picks a tutorial stage for free
 * battle and moves on to deck selection for a random battle. Start builds one key and sprite list
 * per BTN value, creates the CanvasButtonList and chooses a scrolling or centred layout from the
 * item count. UpdateProc then drives the phases IN → UPDATE → OUT → EXIT once per frame. Clicks,
 * arrow scrolling and the return button act only in UPDATE, and StateOut both disables the
 * parent's UI buttons and starts the exit.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MenuStateFreeBattleSelectCpu : MenuStateBase
{


	/// <summary>
	/// Order matters: each value indexes the sprite arrays and is compared against the item index
	/// in OnUpdateItem. BTN_NUM is a count used for array sizes and as a "no button" marker, not a
	/// real button.
	/// </summary>
	private enum BTN
	{
		Frieza,
		Broly,
		Gogeta,
		KingVegeta,
		BTN_NUM,
	};

    [SerializeField]
    private GameObject m_BattleButtonListPrefab = null;
    [SerializeField]
    private GameObject m_BattleButtonListItemSlimPrefab = null;

    /// <summary>
    /// Indexed by (int)BTN, so the inspector order of sprites must match the enum order.
    /// </summary>
    [SerializeField]
    private Sprite[] m_SpriteList = new Sprite[(int)BTN.BTN_NUM];
    [SerializeField]
    private Sprite[] m_EffectSpriteList = new Sprite[(int)BTN.BTN_NUM];

	[SerializeField]
	private EventButton m_ArrowBtnLeft   = null;
	[SerializeField]
	private EventButton m_ArrowBtnRight   = null;

	/// <summary>
	/// Each transform is moved to the end of its sibling list at the end of Start, so it draws
	/// above the button list created there.
	/// </summary>
	[SerializeField]
	private List<Transform> m_LastSiblingTrans= null;

	private CanvasButtonList m_BattleButtonList = null;

    /// <summary>
    /// Cache keyed by item index modulo the button count; it keeps the first GameObject seen for
    /// each key.
    /// </summary>
    private Dictionary<int, BtnObj> m_BtnObjDic = new Dictionary<int, BtnObj>();
    private class BtnObj
    {
        public GameObject m_Obj = null;
        public CanvasButton m_CanvasButton = null;
    }

    private enum PHASE
    {
        IN,
        UPDATE,
        OUT,
        EXIT,
    };

	/// <summary>
	/// True when there are more than three items; it picks the layout, shows the arrows and
	/// scrollbar, and enables the scroll rect.
	/// </summary>
	private bool m_EnableScroll = false;
	/// <summary>
	/// When true, the OUT phase fades the menu out instead of sliding it out.
	/// </summary>
	private bool m_IsFadeOut    = false;

    // Use this for initialization
    private void Start()
    {
        // The menu fades in only if a fade-out has finished; the slide-in runs either way.
        if (m_ParentScene.IsMenuFadeOutEnded())
        {
            m_ParentScene.MenuFadeIn(0.2f);
        }
        SlideIn(null, false);

        m_ParentScene.SetReturnBtnEnable(true);
        m_ParentScene.SetStateChangeButtonVisible(true);
        m_ParentScene.SetUserStatusVisible(true);

        SetPhase((int)PHASE.IN);

        List<string> item_key_list = new List<string>();
        List<Sprite> item_sprite_list = new List<Sprite>();
        List<Sprite> item_back_sprite_list = new List<Sprite>();
        List<Sprite> item_icon_sprite_list = new List<Sprite>();
        // Enum.GetValues returns values in ascending order, so the four lists stay aligned with
        // BTN. For example, the second entry takes m_SpriteList[1] and m_EffectSpriteList[1].
        foreach (BTN btn in System.Enum.GetValues(typeof(BTN)))
        {
            if (btn == BTN.BTN_NUM)
            {
                continue;
            }
            item_key_list.Add(btn.ToString());
            item_sprite_list.Add(m_SpriteList[(int)btn]);
            item_back_sprite_list.Add(m_EffectSpriteList[(int)btn]);
            item_icon_sprite_list.Add(null);
        }

        // With the four real buttons this is true, so the scrolling layout is used.
        m_EnableScroll = item_key_list.Count > 3;

        // create list
        GameObject button_list_obj = GameObject.Instantiate(m_BattleButtonListPrefab);
        button_list_obj.transform.SetParent(gameObject.transform, false);
        m_BattleButtonList = button_list_obj.GetComponent<CanvasButtonList>();
        m_BattleButtonList.m_InfiniteScroll.m_instantateItemCount = 4;
        m_BattleButtonList.SetOnItemUpdate(OnUpdateItem);
        m_BattleButtonList.m_InfiniteScroll.SetItemPrefab(m_BattleButtonListItemSlimPrefab);
		var rectTransform = m_BattleButtonList.m_InfiniteScroll.GetComponent<RectTransform>();
		// Scrolling layout uses a 406-high viewport and 465 button spacing; the static layout uses
		// 378 and 274.
		if( m_EnableScroll )
		{
			rectTransform.sizeDelta = new Vector2( rectTransform.sizeDelta.x, 406 );
			m_BattleButtonList.SetIntervalButtonWidth(465);
		}
		else
		{
			rectTransform.sizeDelta = new Vector2( rectTransform.sizeDelta.x, 378 );
			m_BattleButtonList.SetIntervalButtonWidth(274);
		}
        m_BattleButtonList.SetOnClickProc(TouchClickBtn);
        m_BattleButtonList.Init(item_key_list, item_sprite_list.ToList(), item_back_sprite_list.ToList(), item_icon_sprite_list.ToList());

		// Without scrolling, anchors and pivot are centred and the scroll rect is shifted 12 left,
		// so the few buttons sit in the middle.
		if( !m_EnableScroll )
		{
			rectTransform.anchorMin = Vector2.one * 0.5f;
			rectTransform.anchorMax = Vector2.one * 0.5f;
			rectTransform.pivot     = Vector2.one * 0.5f;
			m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition = new Vector2( - 12, m_BattleButtonList.m_CustomScrollRect.m_MyRect.anchoredPosition.y );
		}
        m_BattleButtonList.m_CustomScrollRect.content.anchoredPosition = new Vector2(0, 21.0f);
        // Dragging stays off during IN; UpdateProc turns it back on as m_EnableScroll when IN
        // ends.
        m_BattleButtonList.m_CustomScrollRect.horizontal = false;
        m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 7);

		// Each arrow starts an automatic scroll in its own direction through AutoScroll.
		m_ArrowBtnLeft.SetPointerClickProc(()=>{
			AutoScroll(true);
		});
		m_ArrowBtnRight.SetPointerClickProc(()=>{
			AutoScroll(false);
		});

        m_BattleButtonList.m_CustomScrollRect.horizontalScrollbar.gameObject.SetActive(m_EnableScroll);
        m_ArrowBtnLeft .gameObject.SetActive(m_EnableScroll);
        m_ArrowBtnRight.gameObject.SetActive(m_EnableScroll);

        m_BattleButtonList.m_CustomScrollRect.enabled = m_EnableScroll;
		// A null or empty list skips the reordering.
		if( m_LastSiblingTrans != null && m_LastSiblingTrans.Count > 0 )
		{
			foreach( Transform trans in m_LastSiblingTrans )
			{
				trans.SetAsLastSibling();
			}
		}
    }



    override protected void UpdateProc()
    {

        // Called every frame by the base state and handles only the current phase.
        switch ((PHASE)GetPhase())
        {
            case PHASE.IN:
                // Waits until both the slide and the fade are done before enabling the parent's UI
                // buttons.
                if (m_IsSlide || m_ParentScene.IsMenuFade())
                {
                    break;
                }

                m_ParentScene.SetUIBtnEnable(true);
                m_BattleButtonList.m_CustomScrollRect.horizontal = m_EnableScroll;
                SetPhase((int)PHASE.UPDATE);
                break;
            case PHASE.UPDATE:
                break;
            case PHASE.OUT:
                // IsPhaseInit is true only on the phase's first frame, so the fade or slide starts
                // once. Later frames poll until it ends, then switch to EXIT.
                if (IsPhaseInit())
                {
					if( m_IsFadeOut )
					{
						m_ParentScene.MenuFadeOut(0.2f);
					}else{
						SlideOut(null);
					}
                }
                if (!m_IsSlide && !m_ParentScene.IsMenuFade())
                {
                    SetPhase((int)PHASE.EXIT);
                }
                break;
            case PHASE.EXIT:
                if (IsPhaseInit())
                {
                    // Signals the parent once, on the first EXIT frame, that this state has
                    // finished.
                    SetFinishState(true);
                }
                break;
        }
    }

	/// <summary>
	/// Starts the scroll rect's automatic scroll left or right.
	/// </summary>
	private void AutoScroll( bool left )
	{
		if( GetPhase() != (int)PHASE.UPDATE && ! m_EnableScroll )
		{
			return;
		}

		if( left )
		{
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollLeft();
		}else{
			m_BattleButtonList.m_CustomScrollRect.StartAutoScrollRight();
		}
	}

    /// <summary>
    /// Item update callback from the list. The cache key is idx modulo the button count; for
    /// example, idx 5 with 4 buttons gives key 1. Inactive items are ignored, and every active item
    /// is made interactable. The switch uses the raw idx, so any idx outside 0–3 logs a warning.
    /// </summary>
    private void OnUpdateItem(int idx, GameObject go)
    {
        if (!go.activeSelf)
        {
            return;
        }

        BtnObj btnObj = null;
        int id = idx % m_BattleButtonList.GetButtonNum();

        // For an existing key, the cached object is used, not the go passed in.
        if (!m_BtnObjDic.ContainsKey(id))
        {
			m_BtnObjDic[id] = new BtnObj{
				m_Obj = go,
				m_CanvasButton = go.GetComponent<CanvasButton>()
			};
            btnObj = m_BtnObjDic[id];
        }
        else if (m_BtnObjDic.ContainsKey(id))
        {
            btnObj = m_BtnObjDic[id];
        }

        if (btnObj == null)
        {
            return;
        }

        int btn_id = idx;
        bool enabled = true;

        btnObj.m_CanvasButton.m_EventBtn.interactable = enabled;
        switch (btn_id)
        {
			case (int)BTN.Frieza:
				break;
			case (int)BTN.Broly:
				break;
			case (int)BTN.Gogeta:
				break;
			case (int)BTN.KingVegeta:
				break;
			default:
				Debug.LogWarning("Failed OnUpdateItem !!!!! idx:" + idx);
				break;
        }
    }


    public void TouchClickBtn(GameObject btn_obj, PointerEventData event_data)
    {

        BTN btn_type = BTN.BTN_NUM;
        // The button type comes from the name of the clicked object's parent, parsed ignoring
        // case. A failed parse, the BTN_NUM marker or any phase other than UPDATE rejects the
        // click.
        if (!UtilityFunc.TryParse(btn_obj.transform.parent.name, out btn_type, true) || btn_type == BTN.BTN_NUM || GetPhase() != (int)PHASE.UPDATE)
        {
            Debug.LogWarning("TouchStartBtn invalid btn name: " + name);
            return;
        }
        
		// Each button sets its own tutorial stage for free battle, then starts the same random
		// battle.
		switch(btn_type){
			case BTN.Frieza:{
				TutorialApplication.SetFreeBattleStage(TutorialApplication.TutorialStage.Advanced);
				StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
				break;
			}
			case BTN.Broly:{
				TutorialApplication.SetFreeBattleStage(TutorialApplication.TutorialStage.Additional_Mission1);
				StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
				break;
			}
			case BTN.Gogeta:{
				TutorialApplication.SetFreeBattleStage(TutorialApplication.TutorialStage.Additional_Mission2);
				StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
				break;
			}
			case BTN.KingVegeta:{
				TutorialApplication.SetFreeBattleStage(TutorialApplication.TutorialStage.Additional_Mission3);
				StartBattle(GameDefine.BATTLE_TYPE.RANDOM);
				break;
			}
			default:{
				Debug.LogError("Button Error!!!");
				break;
			}
		}

    }

    public override void StateOut()
    {
        // The parent's UI buttons are disabled first, so no more input is taken while the state
        // leaves.
        m_ParentScene.SetUIBtnEnable(false);
        SetPhase((int)PHASE.OUT);
    }


    /// <summary>
    /// 戻るボタンを押したときの挙動
    /// </summary>
    public override void ProcReturnBtn()
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }
        // The next state is requested first; StateOut then runs the OUT transition toward EXIT.
        ReqChangeState(MenuSceneMain.MenuState.BattleTop);
        StateOut();
    }

    public void StartBattle(GameDefine.BATTLE_TYPE type)
    {
        if (GetPhase() != (int)PHASE.UPDATE)
        {
            return;
        }

        // Only RANDOM is handled; any other type does nothing. It queues deck selection, stores
        // the type on the parent scene and sets the static matching type read by the matching
        // state.
        switch (type)
        {
            case GameDefine.BATTLE_TYPE.RANDOM:
                ReqChangeState(MenuSceneMain.MenuState.BattleDeckSelect);
                m_ParentScene.m_BattleType = type;
                MenuStateBattleMatching.s_MatchingType = MenuStateBattleMatching.MATCHING_TYPE.Random;
                StateOut();
                break;
        }
    }
}
