using UnityEngine;

/// <summary>
/// 画面の解像度(幅と高さ)。Singleton&lt;Resolution&gt;.instance で共有する。
/// エディタではゲームビューの大きさを、実機では Screen の大きさを使う。
/// </summary>
public class Resolution
{
	public float ScreenWidth { get; private set; }
	public float ScreenHeight { get; private set; }

	public Resolution()
	{
		SetScreenWidthAndHeightFromEditorGameViewViaReflection();
	}

	/// <summary>
	/// 今の画面の大きさを読み直す(エディタ上でも実行中の Screen はゲームビューの大きさを返す)
	/// </summary>
	public void SetScreenWidthAndHeightFromEditorGameViewViaReflection()
	{
		ScreenWidth = Screen.width;
		ScreenHeight = Screen.height;
	}
}
