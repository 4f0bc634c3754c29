/*
 * Menu state that passes straight on to the Home screen. Start builds a dialog canvas on the "Top"
 * layer at the system sort order and enters CONNECT. UpdateProc then moves from CONNECT to EXIT,
 * where it requests the Home state and marks itself finished. WAIT does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;


class MenuStateInitConnect : MenuStateBase {

	enum PHASE {
		CONNECT,
		WAIT,
		EXIT,
	}

	CanvasDialog m_CanvasDialog;

	void Start()
	{
		//	ダイアログ作成
		var dialog = Instantiate(m_ParentScene.m_CanvasDialogPrefab);
		dialog.transform.SetParent(this.transform, false);
		m_CanvasDialog = dialog.GetComponent<CanvasDialog>();
		m_CanvasDialog.SetSortingLayer("Top");
		m_CanvasDialog.SetOrderInLayer(GameDefine.SORT_ORDER_SYSTEM);

		SetPhase(PHASE.CONNECT);
	}

	protected override void UpdateProc()
	{
		switch (GetPhase()) {

		case (int)PHASE.CONNECT:
			if (IsPhaseInit()) {
				SetPhase(PHASE.EXIT);
			}
			break;

		case (int)PHASE.WAIT:
			break;

		case (int)PHASE.EXIT:
			if (IsPhaseInit()) {
				ReqChangeState(MenuSceneMain.MenuState.Home);
				SetFinishState(true);
			}
			break;

		}
	}

	public override void StateOut()
	{

	}

	public override void ProcReturnBtn()
	{

	}
}
