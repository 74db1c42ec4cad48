// Stand-in for CaldeZa's MoPub native-ad plugin (native ads per index, built on MoPub; plain stand-in).
using System.Collections.Generic;
using UnityEngine;

public class CaldeZaMoPubNativeAd : MonoBehaviour
{
	string receiverName;
	readonly HashSet<int> loaded = new HashSet<int>(), shown = new HashSet<int>();

	public void InitNativeAd(string goName)
	{
		receiverName = goName;
		Host.Report("[NativeAd] initialised for " + goName);
	}

	public void SetKeywordNativeAd(string kw)
	{
		Host.Report("[NativeAd] keywords set to '" + kw + "'");
	}

	// A loaded ad raises MoPubManager's ad-loaded event, as the plugin's MoPub banner does.
	public void LoadNativeAd(int index)
	{
		if (receiverName == null || !Host.Online)
		{
			Host.Report("[NativeAd] index " + index + " load failed: " + (receiverName == null ? "not initialised" : "offline"));
			Host.Post(() => MoPubManager.onAdFailedEvent?.Invoke("No connection"));
			return;
		}
		Host.Post(() =>
		{
			loaded.Add(index);
			Host.Report("[NativeAd] index " + index + " loaded");
			MoPubManager.onAdLoadedEvent?.Invoke(50f);
		});
	}

	public bool IsNativeAdLoaded(int index)
	{
		return loaded.Contains(index);
	}

	// Showing puts the loaded ad on screen and uses it up; the next show needs a new load.
	public void ShowNativeAds(int index, bool isShow)
	{
		if (isShow && loaded.Remove(index))
		{
			shown.Add(index);
			Host.Report("[NativeAd] index " + index + " shown");
		}
		else if (!isShow && shown.Remove(index))
		{
			Host.Report("[NativeAd] index " + index + " hidden");
		}
	}
}
