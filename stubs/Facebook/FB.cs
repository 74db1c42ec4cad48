// Stand-in for the Facebook Unity SDK (sign-in and social; plain stand-in): the mobile app
// invite. It fails while the device is offline or without an app link, else the invite is sent;
// the result arrives on a later frame.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public class AppInviteResult
	{
		public string Error;
	}

	public static class FB
	{
		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<AppInviteResult> callback)
			{
				AppInviteResult result = new AppInviteResult();
				if (appLinkUrl == null)
				{
					result.Error = "missing app link";
				}
				else if (!Host.Online)
				{
					result.Error = "no connection";
				}
				Host.Report("[Facebook] app invite " + appLinkUrl + " image " + previewImageUrl + (result.Error == null ? " sent" : " failed: " + result.Error));
				Host.Post(delegate
				{
					if (callback != null)
					{
						callback(result);
					}
				});
			}
		}
	}
}
