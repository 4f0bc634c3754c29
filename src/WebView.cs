/*
 * Checks for a newer app version through a lazily created singleton that survives scene loads. The
 * Conect coroutine, started by StartConect, fetches the version page and parses the JSON between
 * its body tags into m_JsonData. On success it also loads the page in an embedded web view and
 * waits for it to finish. Callers poll GetConnectState and then call CheckNewVertion, which
 * compares the fetched version against VERTION.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class Webview : MonoBehaviour {
	public enum EWebConnectState
	{
		Connecting,
		Sucess,
		Error,
		End,
		None
	}

	private const string VERTION = "2.3.0";
	private const string VERTION_URL = "https://www.version-check.example/tutorial_app/version.php?ver=" + VERTION;
	private const string SEARCH_TEXT_TOP = "<body>";
	private const string SEARCH_TEXT_END = "</body>";
	private const string VERTION_KEY = "version";

	JsonData m_JsonData;
	float m_ElapsedTime;
	WebViewObject m_WebviewObject;
	string m_Res = string.Empty;
	string m_Result = string.Empty;
	EWebConnectState m_ConnectState = EWebConnectState.None;

	public static Webview Instance {
		get {
			if (instance == null) {
				instanceObj = new GameObject("WebViewObj");
				DontDestroyOnLoad(instanceObj);
				instance = instanceObj.AddComponent<Webview>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Clearing the static lets the next Instance access create a fresh object.
	/// </summary>
	void OnDestroy() {
		instance = null;
	}



	// Use this for initialization
	void Start () {

	}

	public IEnumerator Conect ()
	{
		m_ConnectState = EWebConnectState.Connecting;
		using (WWW www = new WWW (VERTION_URL))
		{
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				m_ConnectState = EWebConnectState.Error;
				m_JsonData = null;
			} else {
				m_Res = www.text;
				int top = m_Res.IndexOf(SEARCH_TEXT_TOP);
				int end = m_Res.IndexOf(SEARCH_TEXT_END);
				// Only a body tag found after index 0 is parsed; otherwise m_JsonData keeps its
				// previous value, though the state still becomes Sucess. For
				// "<html><body>{...}</body>" the substring from the tag is "<body>{...}", and
				// dropping the tag leaves the JSON.
				if (top > 0)
				{
					int substr_start = top;
					int substr_end = end - top;
					string sub_string = m_Res.Substring(substr_start, substr_end);
					sub_string = sub_string.Replace(SEARCH_TEXT_TOP, string.Empty);
					m_JsonData = sub_string.ToObject();
				}

				m_ConnectState = EWebConnectState.Sucess;
			}
		}
		
		if (m_ConnectState == EWebConnectState.Sucess)
		{
			// The web view is built only once, so a later successful run leaves the state at
			// Sucess rather than End.
			if (m_WebviewObject == null)
			{
				GameObject obj = new GameObject("WebViewObject");
				obj.transform.parent = instanceObj.transform;
				m_WebviewObject = obj.AddComponent<WebViewObject>();
				
				m_WebviewObject.Init(
					(ms) =>
					{
						m_Result = ms;
					},
					false, string.Empty,
					(ms) =>
					{
						m_Result = ms;
					},
					null,
					(ms) =>
					{
						m_Result = ms;
					},
					true,
					(ms) =>
					{
						m_Result = ms;
					});
				m_WebviewObject.SetMargins(Screen.width/2, Screen.height/2, Screen.width/2, Screen.height/2);
				m_WebviewObject.LoadURL(VERTION_URL);
				m_WebviewObject.SetVisibility(true);

				// Polls load progress each frame and gives up with Error once the summed frame
				// time exceeds 45 seconds.
				while (m_WebviewObject.Progress() < 100)
				{
					m_ElapsedTime += Time.deltaTime;
					if (m_ElapsedTime > 45) {
						m_ConnectState = EWebConnectState.Error;
						yield break;
					}
					yield return null;
				}

				m_ConnectState = EWebConnectState.End;
			}
		}
		
		yield break;
	}

	// Update is called once per frame
	void Update () {
	}

	void OnApplicationQuit()
	{
		if (m_WebviewObject != null)
		{
			m_WebviewObject.SetVisibility(false);
		}
	}

	public void StartConect()
	{
		StartCoroutine("Conect");
	}

	public EWebConnectState GetConnectState()
	{
		return m_ConnectState;
	}

	public bool CheckNewVertion()
	{
		if (m_JsonData == null)
		{
			return false;
		}
		// Versions are compared as integers after the dots are removed: "2.3.0" is 230, so a
		// fetched "2.4.0" (240) counts as newer while "2.3.0" does not.
		string lcl_vertion = VERTION.Replace(".", string.Empty);
		string web_vertion = m_JsonData.GetString(VERTION_KEY);
		web_vertion = web_vertion.Replace(".", string.Empty);
		int l_vertion = 0;
		if (!int.TryParse(lcl_vertion, out l_vertion))
		{
			return false;
		}
		int w_vertion = 0;
		if (!int.TryParse(web_vertion, out w_vertion))
		{
			return false;
		}

		return (l_vertion < w_vertion);
	}

	static GameObject instanceObj;
	static Webview instance = null;
}
