/*
 * UI component that logs each lifecycle and layout callback it receives, to trace the order in
 * which events reach a UI object. Every override calls the base method and Log, which names the
 * calling callback, adds world and rect position in Detail mode, and wraps the line in a rich-text
 * colour tag; None turns logging off.
 */
using UnityEngine;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIBehaviourEventCatchAll : UIBehaviour
{
	public enum Output
	{
		None,
		Common,
		Detail,
	}
	public Output OutputLog = Output.None;

	private string col_h = "<Color=#ffffff>";
	private string col_f = "</Color>";
	private Color color = new Color(1, 1, 1);
	public Color Color
	{
		get{ return color; }
		// Only this setter rebuilds the opening tag, so the colour must be changed through the
		// property to reach the log.
		set{ color = value; col_h = "<Color=" + UtilityFunc.GetColorString(color) + ">"; }
	}

	void Log()
	{
		if(Output.None == OutputLog) return;

		string str = string.Empty;
		if(Output.Common == OutputLog || Output.Detail == OutputLog) {
			// Frame 1 is the method that called Log, for example OnEnable, so each line names its
			// callback.
			str += new StackFrame(1, true).GetMethod () + " ";
		}
		if(Output.Detail == OutputLog) {
			RectTransform tns = GetComponent<RectTransform> ();
			str += "pos:"+tns.position+" rect.pos:"+tns.rect.position;
		}
		
		if(str != string.Empty) {
			UnityEngine.Debug.Log (col_h+str+col_f);
		}
	}

	// ゲームオブジェクトが読み込まれたときに一度だけ呼ばれるメソッド。
	protected override void Awake()
	{
		base.Awake ();
		Log();
	}

	// ゲームオブジェクトが利用可能になったときに呼ばれるメソッド
	protected override void OnEnable()
	{
		base.OnEnable ();
		Log();
	}

	// Updateが実行される直前に一度だけ呼ばれるメソッド。
	protected override void Start()
	{
		base.Start ();
		Log();
	}

	// ゲームオブジェクトが利用不能になったときに呼ばれるメソッド
	protected override void OnDisable()
	{
		base.OnDisable ();
		Log();
	}

	// ゲームオブジェクトが破棄されるときに一度だけ呼ばれるメソッド。
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		Log();
	}


	// UIの画像の更新処理はここがコール
	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange ();
		Log();
	}

	protected override void OnBeforeTransformParentChanged()
	{
		// Logged before and after the base call, bracketing whatever the base does.
		Log();
		base.OnBeforeTransformParentChanged ();
		Log();
	}

	protected override void OnTransformParentChanged()
	{
		Log();
		base.OnTransformParentChanged ();
		Log();
	}

	protected override void OnDidApplyAnimationProperties()
	{
		base.OnDidApplyAnimationProperties ();
		Log();
	}

	// ゲームオブジェクトのCanvasGroupが変わったときに呼ばれるメソッド
	protected override void OnCanvasGroupChanged()
	{
		base.OnCanvasGroupChanged ();
		Log();
	}
}
