using UnityEngine;

/// <summary>
/// Push topics of this install, subscribed through Firebase messaging: the app version and
/// whether the user pays. None is made while push is not allowed.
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
			Firebase.Messaging.FirebaseMessaging.SubscribeAsync(topic);
		}
	}
}
