/*
 * Runs one-time app start-up in Awake, then on the first frame sets the menu to open on its title
 * and loads the menu scene.
 */
using UnityEngine;

public class StartUpScene : MonoBehaviour {

	[SerializeField] private Canvas m_Canvas;

	/// <summary>
	/// フェーズ
	/// </summary>
	private enum PHASE
	{
		EXIT,
	}

	PHASE m_Phase;

	private string m_ConnectError = string.Empty;

	void Awake()
	{
		//60fps固定
		Application.targetFrameRate = GameDefine.FPS;

		//キャッシュ削除
		string caching_clean = PlayerPrefs.GetString("CachingClean");
		// The cache is cleaned only while the stored flag is not "true", so normally only on first
		// launch.
		if (caching_clean != "true")
		{
			Caching.CleanCache();
			PlayerPrefs.SetString("CachingClean", "true");
			PlayerPrefs.Save();
		}

		//LeanTweenの初期化。同時入力しすぎるとバグる。
		LeanTween.init(800);
		//GameObjectの生成と初期化を行います。必要なGameObjectは内部の初期化順序で自動で作成してくれます。
		DontDestroyManager.CreateInstance();

		Debug.Log ("StartUp!");

		m_Phase = PHASE.EXIT;
	}
	
	void Update()
	{
	    switch (m_Phase)
	    {
		    case PHASE.EXIT:
				// This is set before loading so that MenuScene starts in the title state.
				MenuSceneMain.SetStartState(MenuSceneMain.MenuState.Title);
				Application.LoadLevel("MenuScene");
			    break;
	    }
	}
}
