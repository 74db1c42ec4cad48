using UnityEngine;

/// <summary>
/// Push topics of this install: the app version and whether the user pays. There is no push
/// service here, so each subscription is reported; none is made while push is not allowed.
/// </summary>
public static class FirebaseSubscribeTopic
{
	public static void SubscribeAppVersion()
	{
		Subscribe("version_" + Application.version.Replace('.', '_'));
	}

	public static void SubscribeUserPays()
	{
		Subscribe(AccountManager.Instance != null && AccountManager.Instance.IsPaidUser ? "paid_users" : "free_users");
	}

	private static void Subscribe(string topic)
	{
		if (AgeGatePolicy.IsPushNotificationsAvailable)
		{
			PhoenixDebug.Log("FIREBASE SUBSCRIBE TOPIC: " + topic, string.Empty);
			Host.Report("[Firebase] subscribed to topic " + topic);
		}
	}
}
