// Stand-in for the MoPub Unity SDK (ad network; plain stand-in): MoPub calls and MoPubManager events.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
	static readonly HashSet<string> loaded = new HashSet<string>();

	// A fresh plugin has no interstitial loaded.
	public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds)
	{
		loaded.Clear();
		Host.Report("[MoPub] interstitial plugins loaded for " + string.Join(", ", adUnitIds));
	}

	public static void requestInterstitialAd(string adUnitId)
	{
		if (!Host.Online)
		{
			Host.Report("[MoPub] interstitial request failed: offline");
			Host.Post(() => MoPubManager.onInterstitialFailedEvent?.Invoke("No connection"));
			return;
		}
		Host.Report("[MoPub] interstitial loaded");
		Host.Post(() =>
		{
			loaded.Add(adUnitId);
			MoPubManager.onInterstitialLoadedEvent?.Invoke(adUnitId);
		});
	}

	// A shown interstitial is used up; it closes by itself on a later frame.
	public static void showInterstitialAd(string adUnitId)
	{
		if (!loaded.Remove(adUnitId))
		{
			Host.Report("[MoPub] interstitial not ready");
			return;
		}
		Host.Report("[MoPub] interstitial shown");
		Host.Post(() =>
		{
			MoPubManager.onInterstitialShownEvent?.Invoke(adUnitId);
			Host.Post(() =>
			{
				Host.Report("[MoPub] interstitial closed");
				MoPubManager.onInterstitialDismissedEvent?.Invoke(adUnitId);
			});
		});
	}

	public static void destroyBanner(string adUnitId)
	{
		Host.Report("[MoPub] banner " + adUnitId + " destroyed");
	}
}

public static class MoPubManager
{
	public static Action<float> onAdLoadedEvent;
	public static Action<string> onAdFailedEvent, onAdClickedEvent, onAdExpandedEvent, onAdCollapsedEvent;
	public static Action<string> onInterstitialLoadedEvent, onInterstitialFailedEvent, onInterstitialShownEvent;
	public static Action<string> onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialExpiredEvent;
}
