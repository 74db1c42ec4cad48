using System;
using UnityEngine;
using WebView;

/// <summary>
/// Shows one web page at a time (news, contact) over the menu. onEnableIconLoading(false) is
/// raised when the page has loaded; Hide closes the page and runs the onClose given to Show.
/// </summary>
public class WebviewManager : MonoBehaviour
{
	public string LinkNews = "https://example.com/news";
	public string LinkContact = "https://example.com/contact";
	public Action<bool> onEnableIconLoading;

	private WebViewObject webView;
	private Action onClose;

	/// <summary>
	/// rect and the flags (toolbar, close button, clear cache) are for a native view; the stand-in
	/// draws nothing. An open page is replaced without running its onClose.
	/// </summary>
	public void Show(string url, RectTransform rect, bool showToolbar, bool showCloseButton, bool clearCache, Action onClose)
	{
		if (webView != null)
		{
			webView.Close();
		}
		this.onClose = onClose;
		webView = new WebViewObject(OnPageLoaded);
		webView.Show(url);
	}

	public void Hide()
	{
		if (webView == null)
		{
			return;
		}
		webView.Close();
		webView = null;
		Action close = onClose;
		onClose = null;
		if (close != null)
		{
			close();
		}
	}

	private void OnPageLoaded(string url)
	{
		PhoenixDebug.Log("[WebviewManager] loaded " + url);
		if (onEnableIconLoading != null)
		{
			onEnableIconLoading(false);
		}
	}
}
