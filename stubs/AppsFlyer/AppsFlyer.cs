// Stand-in for the AppsFlyer Unity SDK (install and in-app event tracking; plain stand-in).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	static string devKey, appId;
	static bool debug;

	public static void setAppsFlyerKey(string key)
	{
		devKey = key;
	}

	public static void setIsDebug(bool isDebug)
	{
		debug = isDebug;
	}

	public static void setAppID(string id)
	{
		appId = id;
	}

	// One line per event; an event without the dev key and app id is dropped, as the SDK does.
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		if (string.IsNullOrEmpty(devKey) || string.IsNullOrEmpty(appId))
		{
			Host.Report("[AppsFlyer] " + eventName + " dropped: dev key or app id not set");
			return;
		}
		string values = string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value));
		Host.Report("[AppsFlyer] " + eventName + (values.Length > 0 ? " {" + values + "}" : "") + (debug ? " (debug)" : ""));
	}
}

// Receives the SDK's native callbacks (conversion data); none reach the stand-in.
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
