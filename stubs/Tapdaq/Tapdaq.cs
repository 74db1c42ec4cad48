// Stand-in for the Tapdaq Unity SDK (cross-promotion interstitials and more-apps screen; plain stand-in).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
	public class TDAdEvent
	{
		public string adType, message;

		public TDAdEvent(string adType, string message)
		{
			this.adType = adType;
			this.message = message;
		}
	}

	public static class TDCallbacks
	{
		public static Action<TDAdEvent> AdAvailable, AdNotAvailable, AdClosed;
		public static Action TapdaqConfigLoaded;
	}

	public class TDMoreAppsConfig
	{
		public string headerText, installedAppButtonText;
		/// <summary>
		/// Colours set here are stored but never read, so they change nothing the stub shows,
		/// whereas Tapdaq styles its more-apps screen with them.
		/// </summary>
		internal readonly Dictionary<string, Color32> colors = new Dictionary<string, Color32>();

		public void SetHeaderTextColor(Color32 c) { colors["headerText"] = c; }
		public void SetHeaderColor(Color32 c) { colors["header"] = c; }
		public void SetHeaderCloseButtonColor(Color32 c) { colors["headerCloseButton"] = c; }
		public void SetBackgroundColor(Color32 c) { colors["background"] = c; }
		public void SetAppNameColor(Color32 c) { colors["appName"] = c; }
		public void SetAppButtonColor(Color32 c) { colors["appButton"] = c; }
		public void SetAppButtonTextColor(Color32 c) { colors["appButtonText"] = c; }
		public void SetInstalledAppButtonColor(Color32 c) { colors["installedAppButton"] = c; }
		public void SetInstalledAppButtonTextColor(Color32 c) { colors["installedAppButtonText"] = c; }
	}

	// Ads load only after the config has loaded; a shown ad is used up and closes by itself.
	public static class AdManager
	{
		static bool configLoaded;
		static readonly HashSet<string> readyTags = new HashSet<string>();
		static TDMoreAppsConfig moreApps;

		public static void Init(string appId, string clientKey)
		{
			configLoaded = false;
			readyTags.Clear();
			moreApps = null;
			if (!Host.Online || string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(clientKey))
			{
				Host.Report("[Tapdaq] config failed: " + (Host.Online ? "app id or client key missing" : "offline"));
				return;
			}
			Host.Report("[Tapdaq] config requested");
			Host.Post(() =>
			{
				configLoaded = true;
				TDCallbacks.TapdaqConfigLoaded?.Invoke();
			});
		}

		/// <summary>
		/// Nothing is fetched. The ad is ready one frame later whenever the config has loaded and
		/// the host is online.
		/// </summary>
		static void Load(string adType, string tag, Action onLoaded)
		{
			string error = !configLoaded ? "config not loaded" : !Host.Online ? "offline" : null;
			Host.Report("[Tapdaq] " + tag + " " + (error == null ? "loaded" : "load failed: " + error));
			Host.Post(() =>
			{
				if (error != null)
				{
					TDCallbacks.AdNotAvailable?.Invoke(new TDAdEvent(adType, error));
					return;
				}
				onLoaded();
				TDCallbacks.AdAvailable?.Invoke(new TDAdEvent(adType, tag));
			});
		}

		static void Show(string adType, string tag)
		{
			Host.Report("[Tapdaq] " + tag + " shown");
			Host.Post(() =>
			{
				Host.Report("[Tapdaq] " + tag + " closed");
				TDCallbacks.AdClosed?.Invoke(new TDAdEvent(adType, tag));
			});
		}

		public static void LoadInterstitial(string tag)
		{
			Load("INTERSTITIAL", "interstitial " + tag, () => readyTags.Add(tag));
		}

		public static bool IsInterstitialReady(string tag)
		{
			return readyTags.Contains(tag);
		}

		public static void ShowInterstitial(string tag)
		{
			if (readyTags.Remove(tag))
			{
				Show("INTERSTITIAL", "interstitial " + tag);
			}
			else
			{
				Host.Report("[Tapdaq] interstitial " + tag + " not ready");
			}
		}

		public static void LoadMoreAppsWithConfig(TDMoreAppsConfig config)
		{
			Load("MORE_APPS", "more apps", () => moreApps = config);
		}

		public static bool IsMoreAppsReady()
		{
			return moreApps != null;
		}

		public static void ShowMoreApps()
		{
			if (moreApps == null)
			{
				Host.Report("[Tapdaq] more apps not ready");
				return;
			}
			Show("MORE_APPS", "more apps '" + moreApps.headerText + "'");
		}
	}
}
