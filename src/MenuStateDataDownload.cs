/*
 * Shows a download progress screen. Start hides the scene's return button, state bar and user
 * status, empties the progress bar and text, and enters IN. UpdateProc reports the state finished
 * on every call without stepping phases, and StateOut sets OUT. The left and right button handlers
 * act only while the phase is WAIT.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;     
using System;

internal class MenuStateDataDownload : MenuStateBase
{
	/// <summary>
	/// NONE is 0 and IN is 1, so WAIT is 2; the input handlers compare against (int)PHASE.WAIT
	/// rather than a literal.
	/// </summary>
	private enum PHASE
	{
        NONE = 0,
		IN = 1,
		WAIT,
		LOAD_PARAMETER,
		LOAD_WAIT,
		OUT,
		EXIT,
	}

	private FadeGUI				m_FadeGUI;
	private Canvas				m_DialogCanvas;

	[SerializeField]
	private Text				m_ProgressText;
	[SerializeField]
	private Slider				m_ProgressSlider;
	[SerializeField]
	private Image				m_Image;

    // ロードするパラメータのリスト
    System.Type[] parameters = new System.Type[]
    {   typeof(ParameterM_age),
        typeof(ParameterM_battle_bg),
        typeof(ParameterM_battle_effect),
        typeof(ParameterM_card),
        typeof(ParameterM_char),
        typeof(ParameterM_color),
        typeof(ParameterM_feature),
        typeof(ParameterM_matching_message),
        typeof(ParameterM_menu_char),
        typeof(ParameterM_mission),
        typeof(ParameterM_mission_reward),
        typeof(ParameterM_mission_type),
        typeof(ParameterM_rarity),
        typeof(ParameterM_skill),
        typeof(ParameterM_battle_rank),
		typeof(ParameterM_card_sleeve),
		typeof(ParameterM_solo_adventure)
    };

	int numLoadParam = 0;	
	bool loadParamError = false;

	private bool				m_ResouceDownloadFlg;
	private int					m_DownloadCount		= 0;
	/// <summary>
	/// Pre-incremented before each use, so the first left press loads Card_02, the next Card_03.
	/// </summary>
	int							m_imageNum			= 1;
	// =========================================================================
	// MonoBehaviour methods

	private void Start( )
	{
		m_FadeGUI = Instantiate( m_ParentScene.m_FadeGUIPrefab ).GetComponent<FadeGUI>();
		m_FadeGUI.SetParent( this.transform );
		m_FadeGUI.SetVisible( false );
		m_ParentScene.SetReturnBtnEnable( false );
		m_ParentScene.SetStateChangeButtonVisible( false );
		m_ParentScene.SetUserStatusVisible( false );

		// Cleared here so the progress bar and count start from zero each time the screen opens.
		m_ResouceDownloadFlg = true;
		m_DownloadCount = 0;

		m_ProgressSlider.value = 0f;
		m_ProgressText.text = string.Empty;
		SetPhase( (int)PHASE.IN );
	}

	public override void Destroy()
	{
	}

	protected override void UpdateProc( )
	{
		SetFinishState(true);
	}

	public override void StateOut()
	{
		SetPhase( (int)PHASE.OUT );
	}

	public override void ProcReturnBtn( )
	{
		// 入力不可能状態なので戻るボタンを受け付けない
	}

	// =========================================================================
	// public methods

	public void	PressLeftButton( )
	{
		int	phase = GetPhase();
		if( phase !=(int)PHASE.WAIT ) return;		//	入力可能状態じゃない
		// ToString("00") pads to at least two digits, so 2 gives "02" and 100 gives "100"; the
		// as-cast yields null if the loaded asset is not a Sprite.
		string file = StringTable.Instance.GetBuiltInFilePath("card/Card_" + (++m_imageNum).ToString("00"));
		m_Image.sprite = Resources.Load(file) as Sprite;
	}

	public void	PressRightButton( )
	{
		int	phase = GetPhase();
		if( phase !=(int)PHASE.WAIT ) return;		//	入力可能状態じゃない
	}
}
