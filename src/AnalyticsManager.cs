using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the ad and menu events to AppsFlyer and counts the app opens in PlayerPrefs, once per start.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	public enum EAdType
	{
		interstitial,
		banner
	}

	private const string KEY_APP_OPEN_COUNT = "key_app_open_count";

	/// <summary>
	/// How many times the app has been opened, this start included.
	/// </summary>
	public int CacheCountAppOpen
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_APP_OPEN_COUNT, 0);
		}
	}

	private void Awake()
	{
		PlayerPrefs.SetInt(KEY_APP_OPEN_COUNT, CacheCountAppOpen + 1);
	}

	public void AdInitialize()
	{
		TrackEvent("ad_initialize");
	}

	public void AdComplete()
	{
		TrackEvent("ad_complete");
	}

	public void AdRequest(EAdType adType)
	{
		TrackEvent("ad_request", adType);
	}

	public void AdImpression(EAdType adType)
	{
		TrackEvent("ad_impression", adType);
	}

	public void AdClicked(EAdType adType)
	{
		TrackEvent("ad_click", adType);
	}

	public void EmulationBoot()
	{
		TrackEvent("emulation_boot");
	}

	public void LeaderboardOpen()
	{
		TrackEvent("leaderboard_open");
	}

	public void PauseMenuOpen()
	{
		TrackEvent("pause_menu_open");
	}

	public void PauseMenuClose()
	{
		TrackEvent("pause_menu_close");
	}

	private void TrackEvent(string eventName, EAdType? adType = null)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		if (adType.HasValue)
		{
			values.Add("ad_type", adType.Value.ToString());
		}
		PhoenixDebug.Log("[Analytics] " + eventName, "AnalyticsManager");
		AppsFlyer.trackRichEvent(eventName, values);
	}
}
