// Stand-in for the native web-view plugin (a renderer; plain stand-in): "loads" a page over the
// game (nothing is drawn) and reports when it has loaded, on a later frame as a native view does.
using System;
using UnityEngine;

namespace WebView
{
	public class WebViewObject
	{
		private string url;
		private bool closed;
		private readonly Action<string> onLoaded;

		public WebViewObject(Action<string> onLoaded)
		{
			this.onLoaded = onLoaded;
		}

		/// <summary>Shows the page; the loaded callback comes later unless the page closed first.</summary>
		public void Show(string url)
		{
			this.url = url;
			Host.Report("[WebView] show " + url);
			Host.Post(delegate
			{
				if (!closed && this.url == url)
				{
					Host.Report("[WebView] loaded " + url);
					if (onLoaded != null)
					{
						onLoaded(url);
					}
				}
			}, 0.5f);
		}

		public void Close()
		{
			closed = true;
			Host.Report("[WebView] closed " + url);
		}
	}
}
