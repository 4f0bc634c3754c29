/*
 * Builds a two-level card filter window and applies its choices to card lists. A main instance,
 * set up by Init, shows one button per search category that has options. Clicking a category opens
 * a second instance of the same component, cloned from a template Init makes, which lists that
 * category's options. Clicking an option toggles it in a condition dictionary that only the main
 * instance owns; sub instances reach it through m_MainInstance. The static SearchCondtions then
 * narrows a card list with that dictionary. SetSearchTargets fills the option lists and must run
 * before Init, because Init builds the main buttons from them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// An instance is the main window when m_MainInstance == this, and a sub window otherwise. Init
/// sets that link on the main instance and SubInit sets it on a sub, so most methods need one of
/// the two to have run first.
/// </summary>
public class CardSearch : MonoBehaviour
{
	/// <summary>
	/// Init overwrites this serialized value with an inactive clone of this object, parented under
	/// it. OnSearchButtonClick instantiates that clone to make the sub window.
	/// </summary>
	[SerializeField]
	private GameObject m_CardSearchPrefab = null;

    /// <summary>
    /// GetButton instantiates this prefab whenever the button pool needs another entry.
    /// </summary>
    [SerializeField]
	private GameObject m_CardSearchButtonPrefab = null;

    /// <summary>
    /// SetScroll instantiates this prefab the first time a sub window has too many options to lay
    /// out as fixed buttons.
    /// </summary>
    [SerializeField]
	private GameObject m_CardSearchScrollPrefab = null;

    /// <summary>
    /// AddToggle instantiates this prefab once, then reuses the toggle.
    /// </summary>
    [SerializeField]
	private GameObject m_CanvasToggleTextPrefab = null;

    /// <summary>
    /// The main instance sets overrideSorting to true. A sub instance, parented inside the main
    /// window, sets it to false.
    /// </summary>
    [SerializeField]
    private Canvas m_Canvas = null;

    /// <summary>
    /// Root rect of a sub instance. The main instance parents it under its own window rect at z
    /// -10.
    /// </summary>
    [SerializeField]
	private RectTransform m_Rect = null;

    /// <summary>
    /// Open and Close animate this rect's Y scale between 0 and 1. InitButton computes the height
    /// that is assigned to it.
    /// </summary>
    [SerializeField]
	private RectTransform m_WindowRect = null;

    /// <summary>
    /// This sprite and the three below form an active pair and an inactive pair, for the button and
    /// for its blink image. UpdateSearchButton and UpdateButtonSprite choose a pair by whether the
    /// condition is selected.
    /// </summary>
    [SerializeField]
    private Sprite m_InactiveButtonSprite = null;

    [SerializeField]
    private Sprite m_InactiveButtonShadowSprite = null;

    [SerializeField]
    private Sprite m_ActiveButtonSprite = null;

    [SerializeField]
    private Sprite m_ActiveButtonShadowSprite = null;

    /// <summary>
    /// Init and SubInit give it the "word_close" label and move it to m_CloseButtonPosY.
    /// OnClickClose handles its clicks.
    /// </summary>
    [SerializeField]
    private CanvasButton m_CloseButton = null;

    /// <summary>
    /// Groups options into buttons. InitButton iterates these values in declaration order, so this
    /// order is the order of buttons in the main window. Each value also indexes TEXT_LABEL.
    /// </summary>
    public enum CATEGORY
    {
        LEVEL = 0,
        STRIKE,
        SKILL,
        COOPERATION,
        FEATURE,
        CARD_TYPE,
        AGE,
        COLOR,
        CHARACTER,
        CONDITION_CLEAR,
    }

    /// <summary>
    /// Keys of the option and condition dictionaries. Every category maps to one key except
    /// CARD_TYPE, which spans CARD_TYPE, FRIEND_CARD and TIME_LIMITED (see
    /// ConvertCategoryToParameter).
    /// </summary>
    public enum PARAM
    {
        LEVEL = 0,
        STRIKE,
        SKILL,
        COOPERATION,
        FEATURE,
        CARD_TYPE,
        FRIEND_CARD,
        TIME_LIMITED,
        AGE,
        COLOR,
        CHARACTER,
    }

    /// <summary>
    /// Names used as option strings through ToString(). LEADER, BATTLE and EXTRA are stored under
    /// PARAM.CARD_TYPE. FRIEND and TIME_LIMITED are stored under their own PARAM keys.
    /// </summary>
    private enum PARAM_CARD_TYPE
    {
        LEADER = 0,
        BATTLE,
        EXTRA,
        FRIEND,
        TIME_LIMITED,
    }

    /// <summary>
    /// Open sets OPEN and Close sets CLOSE when their tweens start. The tween completion callbacks
    /// set OPEN_DONE and CLOSE_DONE.
    /// </summary>
    public enum VIEW_STATE
    {
        CLOSE,
		CLOSE_DONE,
		OPEN,
		OPEN_DONE,
    }

    /// <summary>
    /// Evaluates to 10, the number of CATEGORY values. It sizes TEXT_LABEL.
    /// </summary>
    private const int CATEGORY_MAX = (int)CATEGORY.CONDITION_CLEAR + 1;

    /// <summary>
    /// The code also compares feature_id, age_id, char_id and skill_id against "-1" to mean the
    /// card has none.
    /// </summary>
    private const string PARAM_VAL_SKILL_EXIST = "1";
    private const string PARAM_VAL_SKILL_NOT_EXIST = "-1";
    /// <summary>
    /// Compared as strings against M_card.cooperation in SearchCondtions.
    /// </summary>
    private const string PARAM_VAL_COOPERATION_ENABLE = "true";
    private const string PARAM_VAL_COOPERATION_DISABLE = "false";

    /// <summary>
    /// Indexed by (int)CATEGORY. GetSearchCategoryText and GetSearchButtonText build string table
    /// keys by appending suffixes such as "root", "format" or "exist". The CONDITION_CLEAR entry is
    /// used as it stands.
    /// </summary>
    public readonly string[] TEXT_LABEL = new string[CATEGORY_MAX]
    {
        "card_search_level_",       // LEVEL
        "card_search_strike_",
        "card_search_skill_",
        "card_search_cooperation_",
        "card_search_feature_",
        "card_search_card_type_",
        "card_search_age_",         // AGE
        "card_search_color_",
        "card_search_character_name_",
        "card_search_condition_clear",
    };

    /// <summary>
    /// One button cell: x is the column spacing and y is the row height that InitButton and
    /// UpdateSearchButton use.
    /// </summary>
    public readonly Vector2 BUTTON_SIZE = new Vector2(340.0f, 80.0f);
    public const float WINDOW_HEADER = 50.0f;
    public const float WINDOW_FOOTER = 120.0f;

    /// <summary>
    /// Used for every button whose color id matches no entry in COLOR_LIST. That covers all buttons
    /// outside the COLOR sub window, whose id is empty.
    /// </summary>
    public static readonly TextColorSet DEFAULT_COLOR = new TextColorSet("0", new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.5f));

    /// <summary>
    /// The ids "1" to "4" match the COLOR option strings that SetSearchTargets adds, so each COLOR
    /// button gets its own text color.
    /// </summary>
    public static readonly List<TextColorSet> COLOR_LIST = new List<TextColorSet>()
    {
        new TextColorSet("1", new Color(0.85f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 0.5f)),
        new TextColorSet("2", new Color(0.0f, 0.39f, 0.82f), new Color(0.0f, 0.0f, 0.0f, 0.5f)),
        new TextColorSet("3", new Color(0.0f, 0.7f, 0.13f), new Color(0.0f, 0.0f, 0.0f, 0.5f)),
        new TextColorSet("4", new Color(1.0f, 0.9f, 0.06f), new Color(0.0f, 0.0f, 0.0f, 0.5f)),
    };

    /// <summary>
    /// Target color of the fade overlay when open. Init and Close use the same RGB with alpha 0 for
    /// hidden.
    /// </summary>
    private readonly Color FADE_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.5f);
    /// <summary>
    /// Offset from the close button to the toggle that AddToggle places.
    /// </summary>
    private readonly Vector2 TOGGLE_OFS = new Vector2(250.0f, -7.0f);
    /// <summary>
    /// Duration in seconds of both the overlay fade and the window scale tween.
    /// </summary>
    private const float SCALE_TIME = 0.2f;

    /// <summary>
    /// State that exists only for the main instance. m_MainProp creates it lazily, and sub
    /// instances always read the main instance's copy.
    /// </summary>
    private class MainInstancePropety
	{
        /// <summary>
        /// Set by SetOnClickSearchButton. OnClickClose on the main instance invokes it.
        /// </summary>
        public UnityAction m_OnClickProc = null;
        public CustomImage m_FadeImage = null;
        public RectTransform m_FadeRect = null;
        public CanvasToggleText m_ToggleText = null;

		public List<CardSystemInfo>
                                            m_TargetCardList = null;
        /// <summary>
        /// For each PARAM, the option strings offered as buttons. SetSearchTargets rebuilds it.
        /// </summary>
        public Dictionary<PARAM, List<string>>
                                            m_SearchItemDic = null;
        /// <summary>
        /// For each PARAM, the option strings the user has selected. An empty list means the
        /// category does not filter.
        /// </summary>
        public Dictionary<PARAM, List<string>>
                                            m_CheckConditionDic = null;

		/// <summary>
		/// Makes sure every PARAM key exists with an empty list. Other code relies on this when it
		/// indexes the dictionary without ContainsKey, as OnClickAllSwitch and UpdateButtonSprite
		/// do.
		/// </summary>
		public void ClearCondtions()
		{
            foreach(PARAM _param in System.Enum.GetValues(typeof(PARAM)))
            {
                if(!m_CheckConditionDic.ContainsKey(_param))
                {
                    m_CheckConditionDic[_param] = new List<string>();
                }
                else
                {
                    m_CheckConditionDic[_param].Clear();
                }
            }
		}

        /// <summary>
        /// Rebuilds every option list. Level and strike come from the whole CardTable, not from
        /// targets. Skill, cooperation, card type and color are fixed. Feature, age and character
        /// are collected from targets and, for cards whose card_type_id is "1", also from their
        /// after_card_id card. FRIEND_CARD and TIME_LIMITED are left empty here, so InitButton adds
        /// no FRIEND or TIME_LIMITED button from this data.
        /// </summary>
        public void SetSearchTargets(List<CardSystemInfo> targets)
        {
            foreach (PARAM _param in System.Enum.GetValues(typeof(PARAM)))
            {
                if (!m_SearchItemDic.ContainsKey(_param))
                {
                    m_SearchItemDic[_param] = new List<string>();
                }
                else
                {
                    m_SearchItemDic[_param].Clear();
                }
            }

            // The second dictionary maps a card's feature_id to a list of feature entries. One
            // card can therefore contribute several feature ids. The character dictionaries below
            // work the same way.
            var _feature_dic_name_feature = CardTable.CreateFeatureDicNameFeature();
            var _feature_dic_id_splited_feature = CardTable.CreateFeatureDicIdSplitedFeatrue(_feature_dic_name_feature);

            var _char_dic_name_char = CardTable.CreateCharDicNameChar();
            var _char_dic_id_splited_char = CardTable.CreateCharDicIdSplitedChar(_char_dic_name_char);

            // Appends a value only if the list does not already hold it. It is used for both
            // strike and cost.
            System.Action<List<int>, int> _check_and_add_cost_proc = (List<int> list, int val) =>
            {
                if(!list.Contains(val))
                {
                    list.Add(val);
                }
            };
            var _cost_list = new List<int>();
            var _strike_list = new List<int>();
            // Scans every card in CardTable, not just targets. Strike values of -1 are skipped, so
            // "-1" never becomes a strike option.
            foreach(var _card in CardTable.Get())
            {
                _check_and_add_cost_proc(_cost_list, _card.cost);

                if(_card.strike != -1)
                {
                    _check_and_add_cost_proc(_strike_list, _card.strike);
                }
            }
            // Sorts as integers before converting to strings, which keeps numeric order. For
            // example, costs {3, 10, 1} become "1", "3", "10", where a string sort would place
            // "10" before "3".
            _cost_list.Sort((int a, int b) => { return a - b; });
            foreach(var _cost in _cost_list)
            {
                m_SearchItemDic[PARAM.LEVEL].Add(_cost.ToString());
            }

            _strike_list.Sort((int a, int b) => { return a - b; });
            foreach(var _strike in _strike_list)
            {
                m_SearchItemDic[PARAM.STRIKE].Add(_strike.ToString());
            }

            // SearchCondtions treats any selected skill value other than "-1" as "has a skill".
            m_SearchItemDic[PARAM.SKILL].Add(PARAM_VAL_SKILL_EXIST);
            m_SearchItemDic[PARAM.SKILL].Add(PARAM_VAL_SKILL_NOT_EXIST);

            m_SearchItemDic[PARAM.COOPERATION].Add(PARAM_VAL_COOPERATION_ENABLE);
            m_SearchItemDic[PARAM.COOPERATION].Add(PARAM_VAL_COOPERATION_DISABLE);

            // Only these three card types are offered here.
            m_SearchItemDic[PARAM.CARD_TYPE].Add(PARAM_CARD_TYPE.LEADER.ToString());
            m_SearchItemDic[PARAM.CARD_TYPE].Add(PARAM_CARD_TYPE.BATTLE.ToString());
            m_SearchItemDic[PARAM.CARD_TYPE].Add(PARAM_CARD_TYPE.EXTRA.ToString());

            // These ids line up with COLOR_LIST, which UpdateSearchButton uses to tint the COLOR
            // buttons.
            m_SearchItemDic[PARAM.COLOR].Add("1");
            m_SearchItemDic[PARAM.COLOR].Add("2");
            m_SearchItemDic[PARAM.COLOR].Add("3");
            m_SearchItemDic[PARAM.COLOR].Add("4");

            foreach (var _info in targets)
            {
                // When this is true, the block after the base card's fields also adds the
                // after_card_id card's features, age and characters.
                var is_evo = (_info.m_Card.card_type_id == "1");

                string _target_id = string.Empty;

                // 特徴
                _target_id = _info.m_Card.feature_id;
                // A feature_id that is not a key adds nothing. The Contains check keeps each
                // feature id in the list only once.
                if(_feature_dic_id_splited_feature.ContainsKey(_target_id))
                {
                    foreach(var _feature in _feature_dic_id_splited_feature[_target_id])
                    {
                        if(!m_SearchItemDic[PARAM.FEATURE].Contains(_feature.id))
                        {
                            m_SearchItemDic[PARAM.FEATURE].Add(_feature.id);
                        }
                    }
                }

                // 属性
                _target_id = _info.m_Card.age_id;
                // An age_id of "-1" is not offered as an option for the base card.
                if (_target_id != PARAM_VAL_SKILL_NOT_EXIST)
                {
                    if (!m_SearchItemDic[PARAM.AGE].Contains(_target_id))
                    {
                        m_SearchItemDic[PARAM.AGE].Add(_target_id);
                    }
                }

                // キャラクター
                _target_id = _info.m_Card.char_id;
                if (_char_dic_id_splited_char.ContainsKey(_target_id))
                {
                    foreach (var _char in _char_dic_id_splited_char[_target_id])
                    {
                        if (!m_SearchItemDic[PARAM.CHARACTER].Contains(_char.id))
                        {
                            m_SearchItemDic[PARAM.CHARACTER].Add(_char.id);
                        }
                    }
                }

                if(is_evo)
                {
                    // Looks up the card that after_card_id refers to, so its fields can be added
                    // as options.
                    M_card _after_card = CardTable.Get(_info.m_Card.after_card_id);

                    // 特徴
                    _target_id = _after_card.feature_id;
                    if (_feature_dic_id_splited_feature.ContainsKey(_target_id))
                    {
                        foreach (var _feature in _feature_dic_id_splited_feature[_target_id])
                        {
                            if (!m_SearchItemDic[PARAM.FEATURE].Contains(_feature.id))
                            {
                                m_SearchItemDic[PARAM.FEATURE].Add(_feature.id);
                            }
                        }
                    }

                    // 属性
                    _target_id = _after_card.age_id;
                    if (!m_SearchItemDic[PARAM.AGE].Contains(_target_id))
                    {
                        m_SearchItemDic[PARAM.AGE].Add(_target_id);
                    }

                    // キャラクター
                    _target_id = _after_card.char_id;
                    if (_char_dic_id_splited_char.ContainsKey(_target_id))
                    {
                        foreach (var _char in _char_dic_id_splited_char[_target_id])
                        {
                            if(!m_SearchItemDic[PARAM.CHARACTER].Contains(_char.id))
                            {
                                m_SearchItemDic[PARAM.CHARACTER].Add(_char.id);
                            }
                        }
                    }
                }
            }

            // ソート

            // 特徴フィルター
            m_SearchItemDic[PARAM.FEATURE].Sort((string a_id, string b_id) =>
            {
                // Looks up both ids with a linear scan of ParameterM_feature.Get(), stopping once
                // both are found, and orders them by ascending sort_order. Each comparison costs
                // one pass over that table. The age and character sorts below follow the same
                // pattern.
                M_feature a = null;
                M_feature b = null;
                foreach(var _feature in ParameterM_feature.Get())
                {
                    if(a == null && _feature.id == a_id)
                    {
                        a = _feature;
                    }
                    if (b == null && _feature.id == b_id)
                    {
                        b = _feature;
                    }
                    if(a != null && b != null)
                    {
                        break;
                    }
                }
                return (a.sort_order - b.sort_order);
            });
            // 属性フィルター
            m_SearchItemDic[PARAM.AGE].Sort((string a_id, string b_id) =>
            {
                // Orders the age options by the sort_order of their ParameterM_age entries.
                M_age a = null;
                M_age b = null;
                foreach (var _age in ParameterM_age.Get())
                {
                    if (a == null && _age.id == a_id)
                    {
                        a = _age;
                    }
                    if (b == null && _age.id == b_id)
                    {
                        b = _age;
                    }
                    if (a != null && b != null)
                    {
                        break;
                    }
                }
                return (a.sort_order - b.sort_order);
            });
            // キャラフィルター
            m_SearchItemDic[PARAM.CHARACTER].Sort((string a_id, string b_id) =>
            {
                // Orders the character options by the sort_order of their ParameterM_char entries.
                M_char a = null;
                M_char b = null;
                foreach (var _char in ParameterM_char.Get())
                {
                    if (a == null && _char.id == a_id)
                    {
                        a = _char;
                    }
                    if (b == null && _char.id == b_id)
                    {
                        b = _char;
                    }
                    if (a != null && b != null)
                    {
                        break;
                    }
                }
                return (a.sort_order - b.sort_order);
            });
        }
    }

    /// <summary>
    /// A freshly created instance counts as fully closed.
    /// </summary>
    private VIEW_STATE m_ViewState = VIEW_STATE.CLOSE_DONE;
    /// <summary>
    /// The category a sub window shows, set in SubInit. The main instance keeps the default.
    /// </summary>
    private CATEGORY m_ViewCategory;
    /// <summary>
    /// InitButton overwrites this: 2 for the main window, GetColumn(m_ViewCategory) for a sub
    /// window.
    /// </summary>
    private int m_ColumnNum = 3;
    /// <summary>
    /// Number of options or categories InitButton listed. CompleteOpenProc uses it to decide on
    /// scrolling.
    /// </summary>
    private int m_ButtonNum;
    /// <summary>
    /// Computed by InitButton from the row count. UpdateSearchButton positions buttons from this
    /// top edge.
    /// </summary>
    private float m_WindowHeight;
    private float m_CloseButtonPosY;
    /// <summary>
    /// Pool of buttons, reused across categories. GetButton grows it, and InitButton hides any
    /// entries beyond the current count.
    /// </summary>
    private List<CardSearchButton> m_SearchBtnList = new List<CardSearchButton>();
    private CardSearch m_MainInstance = null;
    /// <summary>
    /// Created on the first category click and reused for every later category.
    /// </summary>
    private CardSearch m_SubInstance = null;
    /// <summary>
    /// Created by SetScroll only when a sub window needs scrolling. It is hidden, not destroyed,
    /// when a later category does not.
    /// </summary>
    private CardSearchScroll m_CardSearchScroll = null;

    private MainInstancePropety mainprop = null;
    /// <summary>
    /// Creating the object and clearing its conditions together guarantees that every PARAM key
    /// exists in m_CheckConditionDic before any caller reads it.
    /// </summary>
    private MainInstancePropety m_MainProp
    {
        get
        {
            if(mainprop == null)
            {
                mainprop = new MainInstancePropety();
                mainprop.m_TargetCardList = new List<CardSystemInfo>();
                mainprop.m_SearchItemDic = new Dictionary<PARAM, List<string>>();
                mainprop.m_CheckConditionDic = new Dictionary<PARAM, List<string>>();

				mainprop.ClearCondtions();
            }
            return mainprop;
        }
    }

    /// <summary>
    /// Writes into this instance's own m_MainProp, so it should be called on the main instance.
    /// </summary>
    public void SetSearchTargets(List<CardSystemInfo> targets)
    {
        m_MainProp.SetSearchTargets(targets);
    }

    /// <summary>
    /// Takes the clone before any of the setup below, so the template reflects the object as it is
    /// now. The clone is then parented here and disabled. m_MainInstance must be set before
    /// InitButton, which reads m_MainInstance.m_MainProp.
    /// </summary>
    public void Init()
    {
        var obj = Instantiate(gameObject);
        m_CardSearchPrefab = obj;
        m_CardSearchPrefab.transform.SetParent(transform, false);
        m_CardSearchPrefab.SetActive(false);

        m_MainInstance = this;

        m_Canvas.overrideSorting = true;

        // The fade image is on this same GameObject, so deactivating it hides the whole main
        // window until Open activates it again. It starts fully transparent.
        m_MainProp.m_FadeImage = gameObject.GetComponent<CustomImage>();
        m_MainProp.m_FadeImage.color = new Color(FADE_COLOR.r, FADE_COLOR.g, FADE_COLOR.b, 0.0f);
        m_MainProp.m_FadeImage.gameObject.SetActive(false);
        m_MainProp.m_FadeRect = gameObject.GetComponent<RectTransform>();

        // Builds the main buttons from the option lists present at this moment.
        InitButton();

        // An x of 0 in sizeDelta keeps the width given by the anchors. Only the height comes from
        // InitButton.
        m_WindowRect.sizeDelta = new Vector2(0.0f, m_WindowHeight);

        m_CloseButton.SetTextFromStringTable("word_close", true);
        m_CloseButton.m_Rect.anchoredPosition = new Vector2(0.0f, m_CloseButtonPosY);
    }

    /// <summary>
    /// Creates the single toggle the first time, parents it under this instance's window rect,
    /// places it at the close button plus TOGGLE_OFS (250, -7), and switches it on. Later calls
    /// only change its text. The toggle is stored in the main instance's state.
    /// </summary>
    public void AddToggle(string text)
    {
        if (m_MainInstance.m_MainProp.m_ToggleText == null)
        {
            var toggle_prefab = Instantiate(m_CanvasToggleTextPrefab);
            m_MainInstance.m_MainProp.m_ToggleText = toggle_prefab.GetComponent<CanvasToggleText>();
            m_MainInstance.m_MainProp.m_ToggleText.m_RootRect.SetParent(m_WindowRect, false);
            m_MainInstance.m_MainProp.m_ToggleText.m_RootRect.anchoredPosition = m_CloseButton.m_Rect.anchoredPosition + TOGGLE_OFS;
            m_MainInstance.m_MainProp.m_ToggleText.m_Toggle.isOn = true;
        }

        m_MainInstance.m_MainProp.m_ToggleText.m_Text.text = text;
    }

    /// <summary>
    /// Returns null until AddToggle has run.
    /// </summary>
    public CanvasToggleText GetToggle()
    {
        return m_MainInstance.m_MainProp.m_ToggleText;
    }

    /// <summary>
    /// OnClickClose invokes this without a null check, so it must be set before the main window's
    /// close button can be clicked.
    /// </summary>
    public void SetOnClickSearchButton(UnityAction proc)
    {
        m_MainInstance.m_MainProp.m_OnClickProc = proc;
    }

    /// <summary>
    /// Hides any open sub window, resets the scroll list, and fades the overlay in when this is the
    /// main instance. It then grows the window from Y scale 0 to 1 over SCALE_TIME and runs
    /// on_complete_proc once the tween ends.
    /// </summary>
    public void Open(UnityAction on_complete_proc = null)
	{
        // サブウィンドウを閉じる
        if(m_SubInstance != null && m_SubInstance.gameObject.activeSelf)
        {
            m_SubInstance.gameObject.SetActive(false);
        }

        // A scrollbar value of 1, a zero content offset and zero velocity put the list back at its
        // start with no leftover motion.
        if(m_CardSearchScroll != null)
        {
            m_CardSearchScroll.m_CustomScrollRect.verticalScrollbar.value = 1.0f;
            m_CardSearchScroll.m_ContentRect.anchoredPosition = Vector2.zero;
            m_CardSearchScroll.m_CustomScrollRect.velocity = Vector2.zero;
        }

        if(this == m_MainInstance)
        {
            // Cancelling a running fade stops a pending Close completion from deactivating the
            // overlay after this Open has shown it.
            if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
            {
                LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
            }
            m_MainProp.m_FadeImage.gameObject.SetActive(true);
            LeanTween.color(m_MainProp.m_FadeRect, FADE_COLOR, SCALE_TIME).setEase(LeanTweenType.easeOutExpo);
        }

		// Cancelling the scale tween drops a pending Close completion, which would otherwise
		// deactivate the window. The Y scale is then forced to 0 so the grow always starts from
		// collapsed.
		LeanTween.cancel(m_WindowRect.gameObject);
		m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);

        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Refreshes the highlight state before the window appears, since conditions may have
        // changed while it was closed.
        UpdateButtonSprite();

        m_ViewState = VIEW_STATE.OPEN;

        // The completion callback pins the scale at exactly one before reporting OPEN_DONE and
        // calling back.
        LeanTween.scale(m_WindowRect.gameObject, Vector3.one, SCALE_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            m_WindowRect.localScale = Vector3.one;
            m_ViewState = VIEW_STATE.OPEN_DONE;

            if(on_complete_proc != null)
            {
                on_complete_proc.Invoke();
            }
        });
    }

    /// <summary>
    /// Sets CLOSE at once. The main instance fades the overlay to alpha 0 and then deactivates it.
    /// Every instance collapses the window to Y scale 0, and only then deactivates itself, sets
    /// CLOSE_DONE and calls back.
    /// </summary>
    public void Close(UnityAction on_complete_proc = null)
    {
        m_ViewState = VIEW_STATE.CLOSE;
        if (this == m_MainInstance)
        {
            if (LeanTween.isTweening(m_MainProp.m_FadeImage.gameObject))
            {
                LeanTween.cancel(m_MainProp.m_FadeImage.gameObject);
            }
            LeanTween.color(m_MainProp.m_FadeRect, new Color(FADE_COLOR.r, FADE_COLOR.g, FADE_COLOR.b, 0.0f), SCALE_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                m_MainProp.m_FadeImage.gameObject.SetActive(false);
            });
        }
        // The object is turned off only when the animation ends.
        LeanTween.scale(m_WindowRect.gameObject, new Vector3(1.0f, 0.0f, 1.0f), SCALE_TIME).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
            gameObject.SetActive(false);
            m_ViewState = VIEW_STATE.CLOSE_DONE;

            if(on_complete_proc != null)
            {
                on_complete_proc.Invoke();
            }
        });
    }

    /// <summary>
    /// Recolors the pooled buttons from the main instance's current conditions. On the main window,
    /// a category button is active when any of its PARAM lists has a selection. On a sub window,
    /// each visible button is mapped back to its PARAM and option string. Scroll items are not in
    /// m_SearchBtnList, so callers refresh them separately through RefreshItem.
    /// </summary>
    public void UpdateButtonSprite()
    {
        System.Action<CardSearchButton, bool> _update_button_proc = (CardSearchButton btn, bool is_active) =>
        {
            if (is_active)
            {
                btn.m_ButtonImage.sprite = m_ActiveButtonSprite;
                btn.m_ButtonImageBlink.sprite = m_ActiveButtonShadowSprite;
            }
            else
            {
                btn.m_ButtonImage.sprite = m_InactiveButtonSprite;
                btn.m_ButtonImageBlink.sprite = m_InactiveButtonShadowSprite;
            }
        };

        if(m_MainInstance == this)
        {
            foreach (var _btn in m_SearchBtnList)
            {
                var _category = _btn.GetCategory();
                var is_active = IsActiveSearchCategory(m_MainInstance.m_MainProp.m_CheckConditionDic, _category);
                
                _update_button_proc(_btn, is_active);
            }
        }
        else
        {
            for(int _loop = 0, _max = m_SearchBtnList.Count; _loop < _max; ++_loop)
            {
                // Pooled buttons hidden by InitButton belong to no option in this category and are
                // skipped.
                if(!m_SearchBtnList[_loop].gameObject.activeSelf)
                {
                    continue;
                }

                bool _is_active = false;

                PARAM _loop_param = PARAM.LEVEL;
                int _loop_idx = 0;
                ConvertButtonIdxToParamIdx(ref _loop_param, ref _loop_idx, m_ViewCategory, _loop);

                // An index past the option list leaves the button inactive instead of reading out
                // of range.
                if (_loop_idx < m_MainInstance.m_MainProp.m_SearchItemDic[_loop_param].Count)
                {
                    _is_active = m_MainInstance.m_MainProp.m_CheckConditionDic[_loop_param].Contains(m_MainInstance.m_MainProp.m_SearchItemDic[_loop_param][_loop_idx]);
                }

                _update_button_proc(m_SearchBtnList[_loop], _is_active);
            }
        }
    }

    /// <summary>
    /// Returns the main instance's live dictionary rather than a copy, so changes a caller makes
    /// show up in the UI state.
    /// </summary>
    public Dictionary<PARAM, List<string>> GetSearchConditions()
    {
        return m_MainInstance.m_MainProp.m_CheckConditionDic;
    }

    /// <summary>
    /// 検索結果カード絞込み
    /// </summary>
    public static void SearchCondtions(ref List<CardSystemInfo> card_list, Dictionary<PARAM, List<string>> conditions)
    {
        // Narrows card_list in place, one category at a time in CATEGORY order, using FindAll.
        // Categories are combined with AND, and the options within a category with OR. A null or
        // empty list, or empty conditions, returns with the list unchanged.
        if(card_list == null || card_list.Count <= 0 || conditions == null || conditions.Keys.Count <= 0)
        {
            return;
        }

        // A card matches when the test passes for the card itself or, if its card_type_id is "1",
        // for the card that its after_card_id refers to.
        System.Func<M_card, System.Func<M_card, bool>, bool> _match_with_after_card_proc = (M_card _card, System.Func<M_card, bool> _func) =>
        {
            return (_func(_card) || (_card.card_type_id == "1" && _func(CardTable.Get(_card.after_card_id))));
        };

        foreach (CATEGORY category in System.Enum.GetValues(typeof(CATEGORY)))
        {
            // Categories whose PARAM lists are all empty are skipped, so a category with nothing
            // selected does not filter.
            var _is_active_category = IsActiveSearchCategory(conditions, category);
            if(!_is_active_category)
            {
                continue;
            }

            switch(category)
            {
                case CATEGORY.LEVEL:
                    {
                        // IsActiveSearchCategory has already confirmed this key exists with at
                        // least one entry. The same holds for the single-PARAM categories below.
                        var _cond = conditions[PARAM.LEVEL];
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            return _cond.Contains(_card.cost.ToString());
                        };
                        // Cards whose card_type_id is "1" are dropped here whatever their cost.
                        // Other cards match on their own cost. For example, with conditions {"3"},
                        // a card of type "2" and cost 3 is kept, and a card of type "1" and cost 3
                        // is removed.
                        card_list = card_list.FindAll((_info) =>
                        {
                            if (_info.m_Card.card_type_id == "1")
                            {
                                return false;
                            }
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.STRIKE:
                    {
                        var _cond = conditions[PARAM.STRIKE];
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            return _cond.Contains(_card.strike.ToString());
                        };
                        // Strike is compared as a string, so a card with strike -1 could only
                        // match a "-1" selection, which SetSearchTargets never offers.
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.SKILL:
                    {
                        System.Func<M_card, bool> _match_has_skill = (_card) =>
                        {
                            return (_card.skill_id != PARAM_VAL_SKILL_NOT_EXIST);
                        };
                        System.Func<M_card, bool> _match_non_skill = (_card) =>
                        {
                            return (_card.skill_id == PARAM_VAL_SKILL_NOT_EXIST);
                        };

                        // has_exist_param is true if any selected value is not "-1".
                        // has_not_exist_param is true if "-1" is selected. Exactly one of them
                        // filters to cards with or without a skill. With both selected, nothing is
                        // removed, because every card falls on one side or the other. For example,
                        // {"1"} keeps cards where the card or its after card has a skill_id other
                        // than "-1".
                        var _cond = conditions[PARAM.SKILL];

                        var has_exist_param = (_cond.Find(id => id != PARAM_VAL_SKILL_NOT_EXIST) != null);
                        var has_not_exist_param = _cond.Contains(PARAM_VAL_SKILL_NOT_EXIST);
                        if (has_exist_param != has_not_exist_param)
                        {
                            if (has_exist_param)
                            {
                                card_list = card_list.FindAll((_info) =>
                                {
                                    return _match_with_after_card_proc(_info.m_Card, _match_has_skill);
                                });
                            }
                            else if (has_not_exist_param)
                            {
                                card_list = card_list.FindAll((_info) =>
                                {
                                    return _match_with_after_card_proc(_info.m_Card, _match_non_skill);
                                });
                            }
                        }
                        else if (has_exist_param && has_not_exist_param)
                        {
                            // 何もしない
                        }
                        else if (!has_exist_param && !has_not_exist_param)
                        {
                            card_list.Clear();
                            Debug.LogWarning("Failed CardSearch Skill !!!!! condtions:" + _cond);
                        }
                    }
                    break;
                case CATEGORY.COOPERATION:
                    {
                        // Compares the "true" or "false" option strings with the card's
                        // cooperation string.
                        var _cond = conditions[PARAM.COOPERATION];
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            return _cond.Contains(_card.cooperation);
                        };
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.FEATURE:
                    {
                        var _cond = conditions[PARAM.FEATURE];
                        // A feature_id of "-1" never matches. Otherwise, the card matches when any
                        // of the features its feature_id splits into has a selected id.
                        var _id_splited_feature_dic = CardTable.CreateFeatureDicIdSplitedFeatrue(null);
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            if(_card.feature_id == PARAM_VAL_SKILL_NOT_EXIST)
                            {
                                return false;
                            }
                            return (_id_splited_feature_dic[_card.feature_id].Find(_feature => _cond.Contains(_feature.id)) != null);
                        };
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.CARD_TYPE:
                    {
                        // Leader, battle and extra match on card_type_id "1", "2" and "3". Friend
                        // and time-limited match on flags of CardSystemInfo and are enabled
                        // whenever their PARAM list has any entry. These tests look only at the
                        // card itself, not at its after card.
                        bool is_leader_card = false;
                        bool is_battle_card = false;
                        bool is_extra_card = false;
                        bool is_friend_card = false;
                        bool is_timelimited_card = false;
                        if (conditions.ContainsKey(PARAM.CARD_TYPE) && conditions[PARAM.CARD_TYPE].Count > 0)
                        {
                            is_leader_card   = conditions[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.LEADER.ToString());
                            is_battle_card   = conditions[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.BATTLE.ToString());
                            is_extra_card    = conditions[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.EXTRA.ToString());
                        }
                        is_friend_card       = (conditions.ContainsKey(PARAM.FRIEND_CARD) && conditions[PARAM.FRIEND_CARD].Count > 0);
                        is_timelimited_card  = (conditions.ContainsKey(PARAM.TIME_LIMITED) && conditions[PARAM.TIME_LIMITED].Count > 0);

                        card_list = card_list.FindAll((_info) =>
                        {
                            return ((is_leader_card && _info.m_Card.card_type_id == "1") ||
                                    (is_battle_card && _info.m_Card.card_type_id == "2") ||
                                    (is_extra_card  && _info.m_Card.card_type_id == "3")  ||
                                    (is_friend_card && _info.m_IsFriendCard) ||
                                    (is_timelimited_card && _info.m_IsTimeLimited));
                        });
                    }
                    break;
                case CATEGORY.AGE:
                    {
                        // Matches on the card's age_id string, or on its after card's age_id.
                        var _cond = conditions[PARAM.AGE];
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            return _cond.Contains(_card.age_id);
                        };
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.COLOR:
                    {
                        // Matches on color_id against the "1" to "4" option strings.
                        var _cond = conditions[PARAM.COLOR];
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            return _cond.Contains(_card.color_id);
                        };
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                case CATEGORY.CHARACTER:
                    {
                        var _cond = conditions[PARAM.CHARACTER];
                        // Works like the feature case: a char_id of "-1" never matches, and
                        // otherwise any selected character id among the entries for char_id is a
                        // match.
                        var _id_splited_char_dic = CardTable.CreateCharDicIdSplitedChar(null);
                        System.Func<M_card, bool> _match_with_after_card = (_card) =>
                        {
                            if(_card.char_id == PARAM_VAL_SKILL_NOT_EXIST)
                            {
                                return false;
                            }
                            return (_id_splited_char_dic[_card.char_id].Find(_char => _cond.Contains(_char.id)) != null);
                        };
                        card_list = card_list.FindAll((_info) =>
                        {
                            return _match_with_after_card_proc(_info.m_Card, _match_with_after_card);
                        });
                    }
                    break;
                // IsActiveSearchCategory always returns false for CONDITION_CLEAR, so the loop
                // skips it before this switch.
                case CATEGORY.CONDITION_CLEAR:
                    break;
                default:
                    Debug.LogWarning("Failed CardSearch !!!!! category:" + category);
                    break;
            }
        }

       if (card_list == null)
        {
            card_list = new List<CardSystemInfo>();
        }
    }

    /// <summary>
    /// Runs every time a category is opened, so the same sub instance rebuilds its buttons for
    /// whichever category was clicked. m_MainInstance is assigned first because InitButton reads
    /// the option lists through it.
    /// </summary>
    private void SubInit(CardSearch instance, CATEGORY category)
    {
        m_MainInstance = instance;

        m_ViewCategory = category;

        InitButton();

        m_WindowRect.sizeDelta = new Vector2(0.0f, m_WindowHeight);

        m_CloseButton.SetTextFromStringTable("word_close", true);
        m_CloseButton.m_Rect.anchoredPosition = new Vector2(0.0f, m_CloseButtonPosY);
    }

    /// <summary>
    /// In the main window, a button holds a category name, which opens the sub window or clears all
    /// conditions. In a sub window, a button holds an option string, which is toggled in the main
    /// instance's conditions.
    /// </summary>
    private void OnSearchButtonClick(CardSearchButton btn)
    {
        var is_main = (m_MainInstance == this);

        if (is_main)
        {
            // InitButton stored category.ToString() as the main button's parameter, so it is
            // parsed back to a CATEGORY here.
            var _param_str = btn.GetConditionParameter();
            CATEGORY _category;
            if(UtilityFunc.TryParse(_param_str, out _category, true))
            {
                switch(_category)
                {
                    case CATEGORY.LEVEL:
                    case CATEGORY.STRIKE:
                    case CATEGORY.FEATURE:
                    case CATEGORY.SKILL:
                    case CATEGORY.COOPERATION:
                    case CATEGORY.CARD_TYPE:
                    case CATEGORY.AGE:
                    case CATEGORY.COLOR:
                    case CATEGORY.CHARACTER:
                        {
                            if (m_SubInstance == null)
                            {
                                // The template is stored inactive. Activating it briefly makes the
                                // clone start active, so its Awake runs and collapses its window.
                                // The template is then deactivated again.
                                m_CardSearchPrefab.SetActive(true);
                                var obj = Instantiate(m_CardSearchPrefab);
                                m_CardSearchPrefab.SetActive(false);

                                m_SubInstance = obj.GetComponent<CardSearch>();
                                // Sits inside the main window rect at z -10. With overrideSorting
                                // off, it draws within the main canvas's order.
                                m_SubInstance.m_Rect.anchoredPosition3D = new Vector3(0.0f, 0.0f, -10.0f);
                                m_SubInstance.m_Rect.transform.SetParent(m_WindowRect, false);
                                m_SubInstance.m_Canvas.overrideSorting = false;
                            }

                            if (!m_SubInstance.gameObject.activeSelf)
                            {
                                m_SubInstance.gameObject.SetActive(true);
                            }

                            m_SubInstance.SubInit(m_MainInstance, _category);
                            // CompleteOpenProc runs after the grow tween and turns on vertical
                            // scrolling if this category needs it.
                            m_SubInstance.Open(m_SubInstance.CompleteOpenProc);
                        }
                        break;

                    case CATEGORY.CONDITION_CLEAR:
                        {
							// クリア
							m_MainInstance.m_MainProp.ClearCondtions();
                            // On the main instance, this and m_MainInstance are the same object,
                            // so the refreshes below repeat on it.
                            UpdateButtonSprite();
                            if (m_CardSearchScroll != null)
                            {
                                m_CardSearchScroll.RefreshItem();
                            }
							m_MainInstance.UpdateButtonSprite();
                            if(m_MainInstance.m_CardSearchScroll != null)
                            {
                                m_MainInstance.m_CardSearchScroll.RefreshItem();
                            }
                        }
                        break;
                    default:
                        Debug.LogWarning("Failed OnSearchButtonClick !!!!! param_str:" + _param_str + " category:" + _category);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Failed param_str.TryParse<CATEGORY> !!!!! param_str:" + _param_str);
            }
        }
        else
        {
            // Records the toggle in the shared conditions, then redraws this sub window's buttons
            // and scroll items, and then the main window's category highlights.
            m_MainInstance.OnClickAllSwitch(btn);
            UpdateButtonSprite();
            if(m_CardSearchScroll != null)
            {
                m_CardSearchScroll.RefreshItem();
            }

            m_MainInstance.UpdateButtonSprite();
            if(m_MainInstance.m_CardSearchScroll != null)
            {
                m_MainInstance.m_CardSearchScroll.RefreshItem();
            }
        }
    }

    /// <summary>
    /// The main window delegates closing to the callback from SetOnClickSearchButton. A sub window
    /// simply animates itself closed.
    /// </summary>
    public void OnClickClose()
    {
        if(m_MainInstance == this)
        {
            m_MainInstance.m_MainProp.m_OnClickProc();
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Runs on the main instance. It finds which PARAM list the clicked option belongs to and
    /// toggles the option string in that list. For example, a CARD_TYPE button with the value
    /// "FRIEND" toggles "FRIEND" in the FRIEND_CARD list, and SearchCondtions only checks whether
    /// that list is non-empty.
    /// </summary>
    private void OnClickAllSwitch(CardSearchButton btn)
    {
        var _cond_dic = m_MainInstance.m_MainProp.m_CheckConditionDic;

        var _match_param = PARAM.LEVEL;
        var _category = btn.GetCategory();
        var _param = btn.GetConditionParameter();
        if (_category == CATEGORY.CARD_TYPE)
        {
            PARAM_CARD_TYPE _card_type;
            if(UtilityFunc.TryParse(_param, out _card_type, true))
            {
                switch(_card_type)
                {
                    case PARAM_CARD_TYPE.LEADER:
                    case PARAM_CARD_TYPE.BATTLE:
                    case PARAM_CARD_TYPE.EXTRA:
                        _match_param = PARAM.CARD_TYPE;
                        break;
                    case PARAM_CARD_TYPE.FRIEND:
                        _match_param = PARAM.FRIEND_CARD;
                        break;
                    case PARAM_CARD_TYPE.TIME_LIMITED:
                        _match_param = PARAM.TIME_LIMITED;
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Failed PARAM_CARD_TYPE.TryParse !!!!! value:" + _param);
            }
        }
        else
        {
            // Every category except CARD_TYPE maps to exactly one PARAM.
            var _category_param = ConvertCategoryToParameter(_category);
            if(_category_param.Count == 1)
            {
                _match_param = _category_param[0];
            }
            else
            {
                Debug.LogWarning("Failed OnClickSwitch !!!!! category:" + _category);
            }
        }

        // Adding the value on the first click and removing it on the next makes each button an
        // on/off switch. ClearCondtions guarantees that the list exists.
        if(_cond_dic[_match_param].Contains(_param))
        {
            _cond_dic[_match_param].Remove(_param);
        }
        else
        {
            _cond_dic[_match_param].Add(_param);
        }
    }

    private void Awake()
	{
		// Starts collapsed, so the first Open grows the window from nothing. Instances cloned from
		// the template go through this as well.
		m_WindowRect.localScale = new Vector3(1.0f, 0.0f, 1.0f);
	}

    /// <summary>
    /// Collects the labels to show. The main window lists the category names that have options,
    /// plus CONDITION_CLEAR. A sub window lists the options of m_ViewCategory. It then computes
    /// columns, rows, window height and close button position, and either lays out pooled buttons
    /// or switches to the scroll list.
    /// </summary>
    private void InitButton()
    {
        var is_main = (m_MainInstance == this);
        var _main_prop = m_MainInstance.m_MainProp;

        var _param_list = new List<string>();
        if (is_main)
        {
            foreach (CATEGORY category in System.Enum.GetValues(typeof(CATEGORY)))
            {
                if (IsExistSearchCategory(_main_prop.m_SearchItemDic, category))
                {
                    _param_list.Add(category.ToString());
                }
            }
        }
        else
        {
            var _category_param = ConvertCategoryToParameter(m_ViewCategory);
            if (_category_param.Count == 1)
            {
                // This holds the main instance's option list itself, not a copy. The code below
                // only reads it.
                _param_list = _main_prop.m_SearchItemDic[_category_param[0]];
            }
            else if (m_ViewCategory == CATEGORY.CARD_TYPE)
            {
                // The order leader, battle, extra, friend, time-limited follows the order of the
                // CARD_TYPE, FRIEND_CARD and TIME_LIMITED ranges that ConvertButtonIdxToParamIdx
                // walks.
                if(_main_prop.m_SearchItemDic.ContainsKey(PARAM.CARD_TYPE) && _main_prop.m_SearchItemDic[PARAM.CARD_TYPE].Count > 0)
                {
                    if(_main_prop.m_SearchItemDic[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.LEADER.ToString()))
                    {
                        _param_list.Add(PARAM_CARD_TYPE.LEADER.ToString());
                    }
                    if(_main_prop.m_SearchItemDic[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.BATTLE.ToString()))
                    {
                        _param_list.Add(PARAM_CARD_TYPE.BATTLE.ToString());
                    }
                    if(_main_prop.m_SearchItemDic[PARAM.CARD_TYPE].Contains(PARAM_CARD_TYPE.EXTRA.ToString()))
                    {
                        _param_list.Add(PARAM_CARD_TYPE.EXTRA.ToString());
                    }
                }

                if (_main_prop.m_SearchItemDic.ContainsKey(PARAM.FRIEND_CARD) && _main_prop.m_SearchItemDic[PARAM.FRIEND_CARD].Count > 0 )
                {
                    _param_list.Add(PARAM_CARD_TYPE.FRIEND.ToString());
                }

                if (_main_prop.m_SearchItemDic.ContainsKey(PARAM.TIME_LIMITED) && _main_prop.m_SearchItemDic[PARAM.TIME_LIMITED].Count > 0 )
                {
                    _param_list.Add(PARAM_CARD_TYPE.TIME_LIMITED.ToString());
                }
            }
            else
            {
                Debug.LogWarning("Failed InitButton !!!!! m_ViewCategory:" + m_ViewCategory);
            }
        }

        var _str_table = StringTable.Instance;

        m_ButtonNum = _param_list.Count;
        int _row_num = 0;
        bool _is_need_scroll = false;
        if(is_main)
        {
            m_ColumnNum = 2;
        }
        else
        {
            m_ColumnNum = GetColumn(m_ViewCategory);
            _is_need_scroll = IsNeedScroll(m_ViewCategory, m_ButtonNum);
        }
        // Rounds up. For example, 5 buttons in 2 columns give 5 / 2 = 2 with a remainder of 1, so
        // 3 rows.
        _row_num = m_ButtonNum / m_ColumnNum;
        if (m_ButtonNum % m_ColumnNum != 0)
        {
            _row_num++;
        }

        if(!_is_need_scroll)
        {
            // For example, 3 rows give a height of 3 * 80 + 50 + 120 = 410. The close button then
            // sits at -205 + 60 + 15 = -130.
            m_WindowHeight = _row_num * BUTTON_SIZE.y;
            m_WindowHeight += WINDOW_HEADER + WINDOW_FOOTER;

            m_CloseButtonPosY = m_WindowHeight * -0.5f + (WINDOW_FOOTER * 0.5f);
            m_CloseButtonPosY += 15.0f;
            }
        else
        {
            // A scrolling window shows 4.3 rows, which gives a height of 344 + 170 = 514. The
            // close button sits at -257 + 60 = -197.
            m_WindowHeight = 4.3f * BUTTON_SIZE.y;
            m_WindowHeight += WINDOW_HEADER + WINDOW_FOOTER;

            m_CloseButtonPosY = m_WindowHeight * -0.5f + (WINDOW_FOOTER * 0.5f);
        }

        SetScroll(_is_need_scroll, _row_num);

        if(!_is_need_scroll)
        {
            // Asks GetButton for indices 0, 1, 2 and so on in order, so a new button is only ever
            // needed at exactly the current pool size. Leftover pooled buttons from a larger
            // category are hidden.
            for (int _loop = 0, _max = m_ButtonNum; _loop < _max; ++_loop)
            {
                UpdateSearchButton(_loop, GetButton(_loop), true);
            }
            for (int _loop = m_ButtonNum, _max = m_SearchBtnList.Count; _loop < _max; ++_loop)
            {
                m_SearchBtnList[_loop].gameObject.SetActive(false);
            }
        }
        else
        {
            // In scroll mode, the scroll list draws its own items through UpdateScrollItem, so
            // every pooled button is hidden.
            for (int _loop = 0, _max = m_SearchBtnList.Count; _loop < _max; ++_loop)
            {
                m_SearchBtnList[_loop].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// SetScroll turns vertical scrolling off during setup. Turning it back on only here means the
    /// list cannot be dragged while the window is still growing.
    /// </summary>
    private void CompleteOpenProc()
    {
        if(IsNeedScroll(m_ViewCategory, m_ButtonNum))
        {
            m_CardSearchScroll.m_CustomScrollRect.vertical = true;
        }
    }

    private void SetScroll(bool enable, int line_num = 0)
    {
        if(enable)
        {
            bool _is_first = (m_CardSearchScroll == null);
            if (_is_first)
            {
                var _obj = Instantiate(m_CardSearchScrollPrefab);
                _obj.transform.SetParent(m_WindowRect, false);
                m_CardSearchScroll = _obj.GetComponent<CardSearchScroll>();
                // The column count is set only when the scroll is created. Only FEATURE, AGE and
                // CHARACTER can scroll, and GetColumn gives all three 3 columns.
                m_CardSearchScroll.m_InfiniteScroll.m_instantateItemPerpendicularCount = GetColumn(m_ViewCategory);
            }
            else
            {
                m_CardSearchScroll.gameObject.SetActive(true);
            }

            // The draw callback is registered before Init or RefreshItem, so the items drawn are
            // this category's options.
            m_CardSearchScroll.SetBtnUpdateProc(UpdateScrollItem);
            if(_is_first)
            {
                m_CardSearchScroll.Init();
            }
            else
            {
                m_CardSearchScroll.RefreshItem();
            }
            m_CardSearchScroll.SetClickProc(OnSearchButtonClick);
            // Sizes the content to line_num rows before the position reset below.
            m_CardSearchScroll.ContentSizeStretch(line_num);

            m_CardSearchScroll.m_CustomScrollRect.verticalScrollbar.value = 1.0f;
            m_CardSearchScroll.m_ContentRect.anchoredPosition = Vector2.zero;
            m_CardSearchScroll.m_CustomScrollRect.velocity = Vector2.zero;
            m_CardSearchScroll.m_CustomScrollRect.vertical = false;
        }
        else if(m_CardSearchScroll != null && m_CardSearchScroll.gameObject.activeSelf)
        {
            m_CardSearchScroll.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Categories with few options use 2 columns. Feature, age and character use 3.
    /// </summary>
    private int GetColumn(CATEGORY category)
    {
        switch(category)
        {
            case CATEGORY.LEVEL:
            case CATEGORY.STRIKE:
            case CATEGORY.SKILL:
            case CATEGORY.COOPERATION:
            case CATEGORY.CARD_TYPE:
            case CATEGORY.COLOR:
                return 2;

            case CATEGORY.FEATURE:
            case CATEGORY.AGE:
            case CATEGORY.CHARACTER:
                return 3;

            default:
                Debug.LogWarning("Failed GetColumn !!!! category:" + category);
                return 3;
        }
    }

    /// <summary>
    /// Only the 3-column categories scroll, and only past four full rows. For example, 13 features
    /// scroll but 12 do not.
    /// </summary>
    private bool IsNeedScroll(CATEGORY category, int btn_num)
    {
        switch(category)
        {
            case CATEGORY.LEVEL:
            case CATEGORY.STRIKE:
            case CATEGORY.SKILL:
            case CATEGORY.COOPERATION:
            case CATEGORY.CARD_TYPE:
            case CATEGORY.COLOR:
                return false;

            case CATEGORY.FEATURE:
            case CATEGORY.AGE:
            case CATEGORY.CHARACTER:
                return (btn_num > GetColumn(category) * 4);

            default:
                Debug.LogWarning("Failed IsNeedScroll !!!! category:" + category + " btn_num:" + btn_num);
                return false;
        }
    }

    /// <summary>
    /// Returns the pooled button at idx, activating it if it was hidden. When idx is past the pool,
    /// it creates one new button, wires its click to OnSearchButtonClick, and appends it.
    /// </summary>
    private CardSearchButton GetButton(int idx)
    {
        CardSearchButton _ret = null;
        if(idx >= m_SearchBtnList.Count)
        {
            var _obj = Instantiate(m_CardSearchButtonPrefab);
            _obj.transform.SetParent(m_WindowRect, false);
            _ret = _obj.GetComponent<CardSearchButton>();
            _ret.SetOnClickProc(OnSearchButtonClick);

            m_SearchBtnList.Add(_ret);
        }
        else
        {
            _ret = m_SearchBtnList[idx];
            if(!_ret.gameObject.activeSelf)
            {
                _ret.gameObject.SetActive(true);
            }
        }
        return _ret;
    }

    /// <summary>
    /// Draw callback for the scroll list. Negative indices and indices at or past the option count
    /// hide the item. Any other index fills the item with that option's label and highlight,
    /// leaving its position to the scroll list.
    /// </summary>
    private void UpdateScrollItem(int idx, CardSearchButton btn)
    {
        var is_invalid = false;

        var _category_param = ConvertCategoryToParameter(m_ViewCategory);
        is_invalid = (idx < 0);
        for(int _loop = 0, _max = _category_param.Count; (_loop < _max) && !is_invalid; ++_loop)
        {
            var option_num = m_MainInstance.m_MainProp.m_SearchItemDic[_category_param[0]].Count;
            is_invalid = (idx >= option_num);
        }

        if (is_invalid)
        {
            btn.gameObject.SetActive(false);
        }
        else
        {
            UpdateSearchButton(idx, btn, false);
        }
    }

    private void UpdateSearchButton(int idx, CardSearchButton btn, bool calc_position)
    {
        if (!btn.gameObject.activeSelf)
        {
            btn.gameObject.SetActive(true);
        }

        var _category = CATEGORY.LEVEL;
        var _optionID = string.Empty;
        var _buttonText = string.Empty;
        var _set_color_id = string.Empty;
        bool _is_active = false;
        if (m_MainInstance == this)
        {
            // In the main window the button index counts only the categories InitButton shows,
            // so it is mapped back to the category at that position.
            var _main_category = CATEGORY.CONDITION_CLEAR;
            // _count counts only the categories that are shown. If idx is past all of them,
            // _main_category keeps its CONDITION_CLEAR default.
            int _count = 0;
            foreach (CATEGORY category in System.Enum.GetValues(typeof(CATEGORY)))
            {
                if (IsExistSearchCategory(m_MainInstance.m_MainProp.m_SearchItemDic, category))
                {
                    if (_count == idx)
                    {
                        _main_category = category;
                        break;
                    }
                    ++_count;
                }
            }
            _is_active = IsActiveSearchCategory(m_MainInstance.m_MainProp.m_CheckConditionDic, _main_category);
            _category = _main_category;
            _optionID = _main_category.ToString();
            _buttonText = GetSearchCategoryText(_main_category);
        }
        else
        {
            var _search_dic = m_MainInstance.m_MainProp.m_SearchItemDic;
            var _cond_dic = m_MainInstance.m_MainProp.m_CheckConditionDic;

            var _loop_param = PARAM.LEVEL;
            int _loop_idx = 0;
            // Turns a sub-window button index into a PARAM and an index within that PARAM's option
            // list. For CARD_TYPE, this spans three lists.
            ConvertButtonIdxToParamIdx(ref _loop_param, ref _loop_idx, m_ViewCategory, idx);

            if (_loop_idx < _search_dic[_loop_param].Count)
            {   
                _is_active = _cond_dic[_loop_param].Contains(_search_dic[_loop_param][_loop_idx]);
            }

            _category = m_ViewCategory;
            _optionID = _search_dic[_loop_param][_loop_idx];
            _buttonText = GetSearchButtonText(_loop_param, _search_dic[_loop_param][_loop_idx]);

            // Only COLOR options carry a color id. Every other button leaves it empty and falls
            // back to DEFAULT_COLOR.
            if (m_ViewCategory == CATEGORY.COLOR)
            {
                _set_color_id = _search_dic[_loop_param][_loop_idx];
            }
        }

        TextColorSet _color_set = COLOR_LIST.Find((color) =>
        {
            return (color.m_ColorId == _set_color_id);
        });
        if(_color_set == null)
        {
            _color_set = DEFAULT_COLOR;
        }

        btn.SetSearchButton(_category, _optionID, _buttonText, _color_set);

        Sprite _active_sprite;
        Sprite _active_blink_sprite;
        if (_is_active)
        {
            _active_sprite = m_ActiveButtonSprite;
            _active_blink_sprite = m_ActiveButtonShadowSprite;
        }
        else
        {
            _active_sprite = m_InactiveButtonSprite;
            _active_blink_sprite = m_InactiveButtonShadowSprite;
        }

        btn.m_ButtonImage.sprite = _active_sprite;
        btn.m_ButtonImageBlink.sprite = _active_blink_sprite;

        // Centers the columns around x 0 and stacks rows down from under the header. For example,
        // with 3 columns, 2 rows (height 330) and idx 4: row 1, x = (-1 + 1) * 340 = 0, and y =
        // (165 - 25) - 1.5 * 80 = 20.
        if (calc_position)
        {
            // 位置設定
            var position = Vector2.zero;
            int _row = idx / m_ColumnNum;
            float _left = ((m_ColumnNum - 1) * -0.5f);
            float _top = m_WindowHeight * 0.5f;
            _top -= WINDOW_HEADER * 0.5f;
            position.x = (_left + idx % m_ColumnNum);
            position.y = _top - (_row + 0.5f) * BUTTON_SIZE.y;
            position.x *= BUTTON_SIZE.x;
            btn.m_ButtonImageRect.anchoredPosition = position;
        }
    }

    /// <summary>
    /// For example, LEVEL looks up "card_search_level_root". The clear button uses its label
    /// unchanged.
    /// </summary>
    private string GetSearchCategoryText(CATEGORY category)
    {
        var _str_table = StringTable.Instance;
        if (category != CATEGORY.CONDITION_CLEAR)
        {
            return _str_table.GetText(TEXT_LABEL[(int)category] + "root");
        }
        else
        {
            return _str_table.GetText(TEXT_LABEL[(int)category]);
        }
    }

    /// <summary>
    /// Builds the button label from the category's TEXT_LABEL prefix. For example, LEVEL with "3"
    /// formats "card_search_level_format" with "3". Feature, age, color and character names come
    /// from CardTable lookups instead.
    /// </summary>
    private string GetSearchButtonText(PARAM param, string value)
    {
        var _str_table = StringTable.Instance;
        string _ret = string.Empty;
        var _param_str = TEXT_LABEL[(int)ConvertParamToCategory(param)];

        switch (param)
        {
            case PARAM.LEVEL:
                _ret = _str_table.GetFormat(_param_str + "format", value);
                break;
            case PARAM.STRIKE:
                _ret = _str_table.GetFormat(_param_str + "format", value);
                break;
            case PARAM.SKILL:
                if(value == PARAM_VAL_SKILL_NOT_EXIST)
                {
                    _ret = _str_table.GetText(_param_str + "not_exist");
                }
                else
                {
                    _ret = _str_table.GetText(_param_str + "exist");
                }
                break;
            case PARAM.COOPERATION:
                if(value == PARAM_VAL_COOPERATION_DISABLE)
                {
                    _ret = _str_table.GetText(_param_str + "not_exist");
                }
                else
                {
                    _ret = _str_table.GetText(_param_str + "exist");
                }
                break;
            case PARAM.FEATURE:
                _ret = CardTable.GetFeatureText(value);
                break;
            case PARAM.CARD_TYPE:
                if(value == PARAM_CARD_TYPE.LEADER.ToString())
                {
                    _ret = _str_table.GetText(_param_str + "leader");
                }
                else if (value == PARAM_CARD_TYPE.BATTLE.ToString())
                {
                    _ret = _str_table.GetText(_param_str + "battle");
                }
                else if (value == PARAM_CARD_TYPE.EXTRA.ToString())
                {
                    _ret = _str_table.GetText(_param_str + "extra");
                }
                break;
            case PARAM.FRIEND_CARD:
                _ret = _str_table.GetText(_param_str + "friend");
                break;
            case PARAM.TIME_LIMITED:
                _ret = _str_table.GetText(_param_str + "time_limited");
                break;
            case PARAM.AGE:
                _ret = CardTable.GetAgeText(value);
                break;
            case PARAM.COLOR:
                _ret = CardTable.GetColorText(value);
                break;
            case PARAM.CHARACTER:
                _ret = CardTable.GetCharText(value);
                break;
        }
        return _ret;
    }

    /// <summary>
    /// For a single-PARAM category, it passes idx through unchanged. For CARD_TYPE, it walks the
    /// ranges in order. For example, with counts 3, 1 and 1, idx 3 falls past the first range and
    /// becomes FRIEND_CARD index 0. If idx is beyond every range, result_param keeps the value the
    /// caller passed in and a warning is logged.
    /// </summary>
    private void ConvertButtonIdxToParamIdx(ref PARAM result_param, ref int result_idx, CATEGORY category, int idx)
    {
        var _dic = m_MainInstance.m_MainProp.m_SearchItemDic;

        var _param_list = ConvertCategoryToParameter(category);
        if(_param_list.Count == 1)
        {
            result_param = _param_list[0];
        }
        else
        {
            var _tmp_result_list = new List<int>();
            int _category_num = 0;
            foreach(var _param in _param_list)
            {
                var _num = _dic[_param].Count;
                _tmp_result_list.Add(_num);
                _category_num += _num;
            }

            if(idx >= _category_num)
            {
                Debug.LogWarning("Failed ConvertButtonIdxToParamIdx !!!!! category:" + category + " idx:" + idx + " _params:" + _param_list);
            }

            _category_num = 0;
            for(int _loop = 0, _max = _tmp_result_list.Count; _loop < _max; ++_loop)
            {
                int _category_idx_num = _tmp_result_list[_loop];
                if (idx - _category_num < _category_idx_num)
                {
                    result_param = _param_list[_loop];
                    idx -= _category_num;
                    break;
                }

                _category_num += _category_idx_num;
            }
        }

        result_idx = idx;

        if(result_idx >= _dic[result_param].Count)
        {
            Debug.LogWarning("Failed ConvertButtonIdxToParamIdx !!!!! category:" + category + " idx:" + idx + " result_param:" + result_param);
        }
    }

    /// <summary>
    /// Text and shadow colors for a button, keyed by a color id. The private parameterless
    /// constructor means every instance is built with all three values.
    /// </summary>
    public class TextColorSet
    {
        public string m_ColorId;
        public Color m_TextColor;
        public Color m_ShadowColor;

        private TextColorSet() { }
        public TextColorSet(string color_id, Color text, Color shadow)
        {
            m_ColorId = color_id;
            m_TextColor = text;
            m_ShadowColor = shadow;
        }
    }

    /// <summary>
    /// Returns a new list on each call. CONDITION_CLEAR, and any other value not listed, gives an
    /// empty list.
    /// </summary>
    private static List<PARAM> ConvertCategoryToParameter(CATEGORY category)
    {
        var _ret = new List<PARAM>();

        switch(category)
        {
            case CATEGORY.LEVEL:
                _ret.Add(PARAM.LEVEL);
                break;
            case CATEGORY.STRIKE:
                _ret.Add(PARAM.STRIKE);
                break;
            case CATEGORY.SKILL:
                _ret.Add(PARAM.SKILL);
                break;
            case CATEGORY.COOPERATION:
                _ret.Add(PARAM.COOPERATION);
                break;
            case CATEGORY.FEATURE:
                _ret.Add(PARAM.FEATURE);
                break;
            case CATEGORY.CARD_TYPE:
                _ret.Add(PARAM.CARD_TYPE);
                _ret.Add(PARAM.FRIEND_CARD);
                _ret.Add(PARAM.TIME_LIMITED);
                break;
            case CATEGORY.AGE:
                _ret.Add(PARAM.AGE);
                break;
            case CATEGORY.COLOR:
                _ret.Add(PARAM.COLOR);
                break;
            case CATEGORY.CHARACTER:
                _ret.Add(PARAM.CHARACTER);
                break;
            default:
                break;
        }

        return _ret;
    }

    /// <summary>
    /// Inverse of ConvertCategoryToParameter. The three card type PARAMs all map back to CARD_TYPE,
    /// whose TEXT_LABEL prefix they share.
    /// </summary>
    private static CATEGORY ConvertParamToCategory(PARAM param)
    {
        switch (param)
        {
            case PARAM.LEVEL:
                return CATEGORY.LEVEL;
            case PARAM.STRIKE:
                return CATEGORY.STRIKE;
            case PARAM.SKILL:
                return CATEGORY.SKILL;
            case PARAM.COOPERATION:
                return CATEGORY.COOPERATION;
            case PARAM.FEATURE:
                return CATEGORY.FEATURE;
            case PARAM.CARD_TYPE:
            case PARAM.FRIEND_CARD:
            case PARAM.TIME_LIMITED:
                return CATEGORY.CARD_TYPE;
            case PARAM.AGE:
                return CATEGORY.AGE;
            case PARAM.COLOR:
                return CATEGORY.COLOR;
            case PARAM.CHARACTER:
                return CATEGORY.CHARACTER;
            default:
                Debug.LogWarning("Failed ConvertParamToCategory !!!!! param:" + param);
                return CATEGORY.LEVEL;
        }
    }

    /// <summary>
    /// Returns true when any PARAM of the category has at least one selected value. SearchCondtions
    /// uses it to skip categories, and the sprite updates use it for highlighting.
    /// </summary>
    public static bool IsActiveSearchCategory(Dictionary<PARAM, List<string>> conditions, CATEGORY category)
    {
        switch(category)
        {
            case CATEGORY.CONDITION_CLEAR:
                return false; // 検索条件クリアボタンは常時非アクティブ
        }

        var _param_list = ConvertCategoryToParameter(category);
        var _is_active = false;
        foreach(var _param in _param_list)
        {
            _is_active = (conditions.ContainsKey(_param) && conditions[_param].Count > 0);
            if(_is_active)
            {
                break;
            }
        }
        return _is_active;
    }

    /// <summary>
    /// Applies the same test to the option dictionary to decide which category buttons the main
    /// window shows. After SetSearchTargets, skill, cooperation, card type and color always have
    /// options. Feature, age and character depend on the targets.
    /// </summary>
    public static bool IsExistSearchCategory(Dictionary<PARAM, List<string>> conditions, CATEGORY category)
    {
        switch (category)
        {
            case CATEGORY.CONDITION_CLEAR:
                return true; // 検索条件クリアボタンは常時表示
        }
        
        var _param_list = ConvertCategoryToParameter(category);
        var _is_active = false;
        foreach (var _param in _param_list)
        {
            _is_active = (conditions.ContainsKey(_param) && conditions[_param].Count > 0);
            if (_is_active)
            {
                break;
            }
        }
        return _is_active;
    }
}
