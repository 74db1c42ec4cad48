using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook services on GameCore: the app invite behind the settings and pause-menu share buttons.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// Invites friends to the app with the link and preview image from the config.
	/// </summary>
	public void OnInvite()
	{
		Uri appLink;
		Uri image;
		Uri.TryCreate(GameConfigs.facebookAppLinkURL, UriKind.Absolute, out appLink);
		Uri.TryCreate(GameConfigs.facebookAppImageURL, UriKind.Absolute, out image);
		FB.Mobile.AppInvite(appLink, image, OnInviteResult);
	}

	private void OnInviteResult(AppInviteResult result)
	{
		PhoenixDebug.Log("[FacebookManager] invite " + (result.Error ?? "sent"));
	}
}
