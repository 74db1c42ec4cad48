using UnityEngine;

/// <summary>
/// What the age gate allows, kept in PlayerPrefs. Nothing is allowed until the first launch
/// passes the gate.
/// </summary>
public static class AgeGatePolicy
{
	public const int EMAIL_COLLECTION_AGE = 16;

	public static bool IsSocialNetworksAvailable
	{
		get { return PlayerPrefs.GetInt("key_age_gate_social", 0) == 1; }
		set { PlayerPrefs.SetInt("key_age_gate_social", value ? 1 : 0); }
	}

	public static bool IsPushNotificationsAvailable
	{
		get { return PlayerPrefs.GetInt("key_age_gate_push", 0) == 1; }
		set { PlayerPrefs.SetInt("key_age_gate_push", value ? 1 : 0); }
	}

	public static bool IsAdsAvailable
	{
		get { return PlayerPrefs.GetInt("key_age_gate_ads", 0) == 1; }
		set { PlayerPrefs.SetInt("key_age_gate_ads", value ? 1 : 0); }
	}
}
