using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// MenuSceneにアタッチするステートのスクリプト.
/// オプションのゲーム設定です。SE and BGM volumes and the language, saved under the PlayerPrefs
/// keys that MenuSceneMain and StringTable read at start. A language change reloads the string
/// table and raises OnClicked, so the scene swaps the return button's image for the new language.
/// </summary>
public class MenuStateOptionGameSetting : MenuStateBase {

	// The values StringTable reads from SAVE_LANGUAGE_VALUE.
	private static readonly StringTable.Localize[] LANGUAGE_LIST = new StringTable.Localize[] {
		StringTable.Localize.EN,
		StringTable.Localize.FR,
		StringTable.Localize.IT,
	};

	[SerializeField]
	private Slider m_SeSlider = null;
	[SerializeField]
	private Slider m_BgmSlider = null;
	[SerializeField]
	private EventButton[] m_LanguageButtons = new EventButton[0];

	public UnityEvent OnClicked = new UnityEvent();

	//フェーズ
	private enum PHASE {
		IN,
		UPDATE,
		OUT,
		EXIT,
	}

	private void Start() {
		if (m_ParentScene.IsMenuFadeOutEnded()) {
			m_ParentScene.MenuFadeIn();
		}
		SlideIn();

		m_ParentScene.SetReturnBtnEnable(true);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		if (m_SeSlider != null) {
			m_SeSlider.value = PlayerPrefs.GetFloat("SAVE_SE_VOLUME", 1.0f);
			m_SeSlider.onValueChanged.AddListener(SetSeVolume);
		}
		if (m_BgmSlider != null) {
			m_BgmSlider.value = PlayerPrefs.GetFloat("SAVE_BGM_VOLUME", 1.0f);
			m_BgmSlider.onValueChanged.AddListener(SetBgmVolume);
		}
		for (int i = 0; i < m_LanguageButtons.Length && i < LANGUAGE_LIST.Length; ++i) {
			int value = i;
			m_LanguageButtons[i].SetPointerClickProc(() => {
				if (GetPhase() == (int)PHASE.UPDATE) {
					SetLanguage(value);
				}
			});
		}

		SetPhase(PHASE.IN);
	}

	override protected void UpdateProc() {
		switch ((PHASE)GetPhase()) {
		case PHASE.IN:
			if (m_IsSlide == false && !m_ParentScene.IsMenuFade()) {
				m_ParentScene.SetUIBtnEnable(true);
				SetPhase(PHASE.UPDATE);
			}
			break;

		case PHASE.UPDATE:
			break;

		case PHASE.OUT:
			if (IsPhaseInit()) {
				SlideOut();
			}
			if (m_IsSlide == false) {
				SetPhase(PHASE.EXIT);
			}
			break;

		case PHASE.EXIT:
			if (IsPhaseInit()) {
				SetFinishState(true);
			}
			break;
		}
	}

	override public void StateOut() {
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	override public void ProcReturnBtn() {
		if (GetPhase() != (int)PHASE.UPDATE) {
			return;
		}
		ReqChangeState(m_ParentScene.GetPrevState());
		StateOut();
	}

	/// <summary>
	/// SE volume from 0 to 1; jingle and voice follow it, as MenuSceneMain sets them at start.
	/// </summary>
	public void SetSeVolume(float volume) {
		PlayerPrefs.SetFloat("SAVE_SE_VOLUME", volume);
		PlayerPrefs.Save();
		DSM.ChangeCategoryVolume("SE", volume);
		DSM.ChangeCategoryVolume("JINGLE", volume);
		DSM.ChangeCategoryVolume("VOICE", volume);
	}

	public void SetBgmVolume(float volume) {
		PlayerPrefs.SetFloat("SAVE_BGM_VOLUME", volume);
		PlayerPrefs.Save();
		DSM.ChangeCategoryVolume("BGM", volume);
	}

	/// <summary>
	/// value is the saved language value: 0 EN, 1 FR, 2 IT.
	/// </summary>
	public void SetLanguage(int value) {
		if (StringTable.Instance.GetLanguage() == LANGUAGE_LIST[value]) {
			return;
		}
		PlayerPrefs.SetInt("SAVE_LANGUAGE_VALUE", value);
		PlayerPrefs.Save();
		StringTable.Instance.SetLanguage(LANGUAGE_LIST[value]);
		StringTable.Instance.Load();
		OnClicked.Invoke();
	}
}
