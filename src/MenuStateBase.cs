/*
 * Base class for menu screens, run one frame at a time by Unity's Update. Each frame is skipped
 * while the parent scene blocks menu updates or the state is finished. Otherwise PrevUpdate
 * advances a small phase machine and then the subclass's UpdateProc runs. SetPhase stores an int
 * phase, and IsPhaseInit is true for exactly one frame after each SetPhase, while GetPhaseSec
 * counts time spent in the phase. Subclasses ask for a new menu state through ReqChangeState and
 * close themselves with SetFinishState. The slide helpers raise m_IsSlide while their move tween
 * runs.
 */
using UnityEngine;
using System;

public abstract class MenuStateBase : MonoBehaviour {

	/// <summary>
	/// Input command passed to ExecCommand; the meaning of type and val is left to each subclass.
	/// </summary>
	public struct Command {
		public Command( bool _press , int _type , int _val ) {
			press = _press;
			type = _type;
			val = _val;
		}
		public bool press;
		public int type;
		public int val;
	}
	/// <summary>
	/// Tween duration and optional start delay, in seconds.
	/// </summary>
	private const float SLIDE_MOVE_TIME = 0.14f;
	private const float SLIDE_MOVE_DELAY = 0.3f;

	private LeanTweenType SLIDE_IN_EASE = LeanTweenType.easeOutExpo;
	private LeanTweenType SLIDE_OUT_EASE = LeanTweenType.easeInExpo;

	protected MenuSceneMain							m_ParentScene;
	protected GameObject							m_Root;
	protected MenuSceneMain.MenuState				m_ChangeState = MenuSceneMain.MenuState.None;

	/// <summary>
	/// Starts at -1 so the first PrevUpdate sees a change even for phase 0, making IsPhaseInit true
	/// on the first frame.
	/// </summary>
	private int		m_OldPhase = -1;
	private int		m_Phase = 0;
	private float	m_PhaseSec = 0.0f;
	/// <summary>
	/// Forces a phase re-init even when SetPhase is called with the current phase value.
	/// </summary>
	private bool	m_SetPhase = false;

	protected abstract void UpdateProc();

	protected bool							m_IsFinishState = false;
	protected bool							m_ReqChangeState = false;
	protected Action						m_ReturnProc;
	protected bool							m_IsSlide;
	private bool							m_PhaseInit = true;

	/// <summary>
	/// Default returns a zeroed Command (press false, type 0, val 0).
	/// </summary>
	public virtual Command CreateCommand( string type , bool press , int val = 0 ) { return new Command(); }

	public virtual bool ExecCommand( Command command ) {
		Debug.LogWarning( "Not exec command !!!!! press:" + command.press + " type" + command.type + " val:" + command.val );
		return false;
	}

	// Use this for initialization
	protected virtual void Awake() {
		// The root is renamed from the concrete type, e.g. MenuStateHome becomes
		// "MenuStateHome_Root".
		m_ParentScene = MenuSceneMain.Instance;
		m_Root = this.gameObject;
		m_Root.name = this.GetType().Name + "_Root";
	}
	
	// Update is called once per frame
	protected void Update() {

		if( CanUpdate() == false ) {
			return;
		}

		// Runs before UpdateProc, so a SetPhase made during frame N shows as IsPhaseInit in frame
		// N+1's UpdateProc.
		PrevUpdate();

		UpdateProc();

		// Escape calls the return handler only when a subclass has set one and the parent scene
		// currently allows returning.
		if( m_ReturnProc != null ) {
			if( Input.GetKeyDown( KeyCode.Escape ) ) {
				if( m_ParentScene.CanReturnPress() ) {
					m_ReturnProc();
				}
			}
		}
	}
	protected virtual void PrevUpdate() {

		// On a phase change the timer resets to 0; on later frames it adds deltaTime, e.g. 0, then
		// 0.016, then 0.033.
		if( m_Phase != m_OldPhase || m_SetPhase == true ) {
			m_OldPhase = m_Phase;
			m_PhaseSec = 0.0f;
			m_PhaseInit = true;
			m_SetPhase = false;
		} else {
			m_PhaseInit = false;
			m_PhaseSec += Time.deltaTime;
		}
	}

	public virtual void Destroy() {
	}

	public abstract void StateOut();

	public virtual bool IsTouchReady() {
		return true;
	}

	public virtual void ProcReturnBtn() {
		Debug.LogWarning( "ProcReturnBtn not override !!!!!" );
	}

	protected void SetPhase( System.Object phase ) {
		// Unboxes to int, so a boxed enum with an int underlying type works; any other boxed type
		// throws InvalidCastException.
		m_Phase = (int)phase;
		m_SetPhase = true;
	}

	protected bool IsPhaseInit() {
		return m_PhaseInit;
	}

	protected int GetPhase() {
		return m_Phase;
	}

	public float GetPhaseSec() {
		return m_PhaseSec;
	}

	protected virtual bool CanUpdate() {
		// Once SetFinishState(true) is called, UpdateProc stops running until the flag is cleared
		// again.
		return ( m_ParentScene.CanUpdateMenuState() && ( IsFinishState() == false ) );
	}

	public bool IsFinishState() {
		return m_IsFinishState;
	}

	public void SetFinishState( bool flag = true ) {
		Debug.Log( this.GetType().Name + ": SetFinishState(" + flag + ")");
		m_IsFinishState = flag;
	}

	public void ReqChangeState( MenuSceneMain.MenuState state ) {
		// Only records the request and exposes it through IsReqChangeState and GetChangeState;
		// nothing here clears the flag.
		m_ChangeState = state;
		m_ReqChangeState = true;
	}
	public bool IsReqChangeState() {
		return m_ReqChangeState;
	}
	public MenuSceneMain.MenuState GetChangeState() {
		return m_ChangeState;
	}

	protected Canvas GetCanvas( string name , string sorting_layer_name = "Default" , int order_in_layer = 0 ) {
		Canvas canvas = null;

		// Reuses a canvas with this name if it exists; otherwise creates one bound to the parent
		// scene's camera.
		canvas = CanvasManager.Instance.GetCanvas( name );
		if( canvas == null ) {
			canvas = CanvasManager.Instance.InstantiateCanvas( name , sorting_layer_name , order_in_layer );
			canvas.worldCamera = m_ParentScene.m_Camera;
			// A parent scene at z = -10 gives a plane distance of 10.
			canvas.planeDistance = -m_ParentScene.transform.position.z;
		}

		return canvas;
	}

	/// <summary>
	/// With no object given, the state's own object is first reset off-screen left at zero scale; a
	/// passed object is tweened from wherever it already is.
	/// </summary>
	protected void SlideIn(GameObject obj = null , bool delay = false) {
		if (obj == null)
		{
			obj = this.gameObject;
			obj.transform.position = new Vector3(-Screen.width, obj.transform.position.y);
			obj.transform.localScale = new Vector3(0.0f, 0f, 1);
		}
		m_IsSlide = true;
		// Move and scale tweens run side by side, and only the move tween's completion clears
		// m_IsSlide.
		var t = LeanTween.moveLocalX(obj, 0, SLIDE_MOVE_TIME)
			.setEase(SLIDE_IN_EASE)
			.setOnComplete(() => {
				obj.transform.localPosition = new Vector3(0, obj.transform.localPosition.y, obj.transform.localPosition.z);
				m_IsSlide = false;
			});

		if (delay)
		{
			t.setDelay(SLIDE_MOVE_DELAY);
		}

		var s = LeanTween.scale(obj, Vector3.one, SLIDE_MOVE_TIME)
			.setEase(SLIDE_IN_EASE)
			.setOnComplete(() => {
				obj.transform.localScale = Vector3.one;
			});

		if (delay)
		{
			s.setDelay(SLIDE_MOVE_DELAY);
		}

	}

	/// <summary>
	/// Moves right by the screen width while shrinking to zero; m_IsSlide clears when the move
	/// tween completes.
	/// </summary>
	protected void SlideOut(GameObject obj = null) {
		if (obj == null)
		{
			obj = this.gameObject;
		}
		m_IsSlide = true;
		LeanTween.moveLocalX(obj, Screen.width, SLIDE_MOVE_TIME)
			.setEase(SLIDE_OUT_EASE)
			.setOnComplete(() => {
				m_IsSlide = false;
			});
		LeanTween.scale(obj, new Vector3(0, 0, 1), SLIDE_MOVE_TIME)
			.setEase(SLIDE_OUT_EASE);
	}

	/// <summary>
	/// Gives the same starting pose as SlideIn's default branch, so the object can be hidden before
	/// the slide begins.
	/// </summary>
	protected void SlideInReady(GameObject obj = null)
	{
		if (obj == null)
			obj = this.gameObject;

		obj.transform.position = new Vector3(-Screen.width, obj.transform.position.y);
		obj.transform.localScale = new Vector3(0.0f, 0f, 1);

	}
	/// <summary>
	/// Puts the object back at the origin at full scale.
	/// </summary>
	protected void CancelSlideInReady(GameObject obj = null)
	{
		if (obj == null)
			obj = this.gameObject;

		obj.transform.position = Vector3.zero;
		obj.transform.localScale = Vector3.one;

	}
}
