// Stand-in for the WebViewObject plug-in, a native web view laid over the game. There is no browser
// here: it keeps what it is given (callbacks, margins, URL, visibility) and shows nothing; no page
// ever loads, so its progress stays 0 and its callbacks are not called.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onJS;
	Action<string> onError;
	Action<string> onHttpError;
	Action<string> onLoaded;
	Action<string> onStarted;
	bool transparent;
	string userAgent;
	bool enableWKWebView;
	int marginLeft, marginTop, marginRight, marginBottom;
	string url;
	bool visibility;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
		Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
	{
		onJS = cb;
		this.transparent = transparent;
		userAgent = ua;
		onError = err;
		onHttpError = httpErr;
		onLoaded = ld;
		this.enableWKWebView = enableWKWebView;
		onStarted = started;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void LoadURL(string url)
	{
		this.url = url;
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
	}

	public int Progress()
	{
		return 0;
	}
}
