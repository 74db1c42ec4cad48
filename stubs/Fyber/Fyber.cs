// Stand-in for the Fyber Unity SDK (rewarded-video ad network; plain stand-in). A test may make
// the network answer late (AnswerSeconds) or the player close a video early (WatchedToEnd).
using System;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO
	}

	public class Settings
	{
	}

	public class Fyber
	{
		internal static bool started;
		string appId, securityToken;

		public static Fyber With(string appId)
		{
			return new Fyber { appId = appId };
		}

		public Fyber WithSecurityToken(string token)
		{
			securityToken = token;
			return this;
		}

		public Settings Start()
		{
			started = !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(securityToken);
			Host.Report("[Fyber] " + (started ? "started for app " + appId : "start failed: app id or token missing"));
			return new Settings();
		}
	}

	public static class FyberLogger
	{
		public static void EnableLogging(bool enable)
		{
			Host.Report("[Fyber] logging " + (enable ? "on" : "off"));
		}
	}

	public static class FyberCallback
	{
		public static Action<string> NativeError;
		public static Action<RequestError> RequestFail;
		public static Action<Ad> AdAvailable, AdStarted;
		public static Action<AdFormat> AdNotAvailable;
		public static Action<AdResult> AdFinished;
	}

	public class RequestError
	{
		public string Description { get; private set; }

		internal RequestError(string description)
		{
			Description = description;
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; internal set; }
		public string Message { get; internal set; }
	}

	// The network as this device reaches it.
	internal class Network
	{
		public float answerSeconds;
		public bool closedEarly;
	}

	// A loaded ad plays once: started, then finished watched or closed early.
	public class Ad
	{
		/// <summary>Whether the player watches a rewarded video to its end.</summary>
		public static bool WatchedToEnd
		{
			get { return !Host.Device<Network>().closedEarly; }
			set { Host.Device<Network>().closedEarly = !value; }
		}

		bool used;
		internal bool notifyUser;
		public AdFormat AdFormat { get; internal set; }

		public void Start()
		{
			if (used)
			{
				Host.Report("[Fyber] rewarded video already shown");
				return;
			}
			used = true;
			Host.Report("[Fyber] rewarded video shown" + (notifyUser ? ", user told of the reward" : ""));
			Host.Post(() =>
			{
				FyberCallback.AdStarted?.Invoke(this);
				Host.Post(() => FyberCallback.AdFinished?.Invoke(new AdResult { AdFormat = AdFormat, Message = WatchedToEnd ? "CLOSE_FINISHED" : "CLOSE_ABORTED" }));
			});
		}
	}

	public class RewardedVideoRequester
	{
		/// <summary>How long the network takes to answer a request.</summary>
		public static float AnswerSeconds
		{
			get { return Host.Device<Network>().answerSeconds; }
			set { Host.Device<Network>().answerSeconds = value; }
		}

		bool notifyUser;

		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool notify)
		{
			notifyUser = notify;
			return this;
		}

		public void Request()
		{
			string error = !Fyber.started ? "Fyber not started" : !Host.Online ? "No connection" : null;
			Host.Report("[Fyber] rewarded video " + (error == null ? "loaded" : "request failed: " + error));
			if (error != null)
			{
				Host.Post(() => FyberCallback.RequestFail?.Invoke(new RequestError(error)), AnswerSeconds);
				return;
			}
			Ad ad = new Ad { AdFormat = AdFormat.REWARDED_VIDEO, notifyUser = notifyUser };
			Host.Post(() => FyberCallback.AdAvailable?.Invoke(ad), AnswerSeconds);
		}
	}
}
