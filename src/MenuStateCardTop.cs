/*
 * Runs the card top menu as a phased state. Start fades the menu in if it had faded out, slides
 * the panel in and enters IN, and UpdateProc switches to UPDATE and enables the UI buttons once
 * the slide stops. The button handlers request a target state and begin OUT only during UPDATE.
 * OUT waits for both the slide and the menu fade to stop before EXIT marks the state finished.
 */
using UnityEngine;

public class MenuStateCardTop : MenuStateBase
{
	[SerializeField] private EventButton m_CardBinderBtn;
	[SerializeField] private CustomImageBlink m_CardBinderImageBlink;

	[SerializeField] private EventButton m_DragonRaderBtn;
	[SerializeField] private CustomImageBlink m_DragonRaderImageBlink;

	public enum BTN
	{
		NONE = 0,
		DECK_VIEW,
		CARD_BINDER,
		DRAGON_RADER,
	}

	private enum PHASE
	{
		IN		= 0,
		UPDATE	= 1,
		OUT,
		EXIT,
	}

	private void Start()
	{
		if (m_ParentScene.IsMenuFadeOutEnded())
		{
			m_ParentScene.MenuFadeIn(0.2f);
		}

		SlideIn(null, false);

		m_ParentScene.SetReturnBtnEnable(false);
		m_ParentScene.SetStateChangeButtonVisible(true);
		m_ParentScene.SetUserStatusVisible(true);

		SetPhase(PHASE.IN);
	}

	protected override void UpdateProc()
	{
		switch( (PHASE)GetPhase() )
		{
		case PHASE.IN:
			if( !m_IsSlide )
			{	m_ParentScene.SetUIBtnEnable(true);
				SetPhase(PHASE.UPDATE);
			}
			break;

		case PHASE.UPDATE:
			break;

		case PHASE.OUT:
			if (this.IsPhaseInit())
			{
				// Going to card selling fades the whole menu out instead of sliding this panel
				// out.
				if (m_ChangeState == MenuSceneMain.MenuState.CardSell)
				{
					m_ParentScene.MenuFadeOut(0.2f);
				}
				else {
					this.SlideOut(null);
				}
			}

			// Checked every frame during OUT, so EXIT comes only after whichever animation OUT
			// started has ended.
			if (!m_IsSlide	&&
				!m_ParentScene.IsMenuFade()) {
				SetPhase(PHASE.EXIT);
			}
			break;

		case PHASE.EXIT:
			if( this.IsPhaseInit() )
			{
				SetFinishState(true);
			}
			break;
		}
	}
	
	public override void StateOut()
	{
		// Disables the UI buttons first, so no other button can act while OUT runs.
		m_ParentScene.SetUIBtnEnable(false);
		SetPhase(PHASE.OUT);
	}

	public override void ProcReturnBtn()
	{

	}
	
	public void ClickDeckList()
	{
		StateChange(MenuSceneMain.MenuState.CardDeckList);
	}

	public void ClickCardBinder()
	{
		StateChange(MenuSceneMain.MenuState.CardBinder);

	}

	public void ClickDragonRadar()
	{
		StateChange(MenuSceneMain.MenuState.CardDragonRader);
	}

	public void ClickCardSell()
	{
		StateChange(MenuSceneMain.MenuState.CardSell);
	}

	void StateChange(MenuSceneMain.MenuState state)
	{
		// Clicks during IN, OUT or EXIT are ignored, so only one transition runs at a time.
		if (GetPhase() != (int)PHASE.UPDATE)
			return;

		ReqChangeState(state);
		StateOut();
	}
}
