using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Framework.Ads
{
	/// <summary>
	/// Ad unit ids of one game, read by LoadAdUnitIDConfig from Resources/Configs/AdUnits: per game key, the
	/// interstitial and banner ids per network, and the Fyber app id and security token.
	/// </summary>
	public static class Configuration
	{
		private static Dictionary<string, object> adUnits;

		public static string FyberAppId { get; private set; }

		public static string FyberSecurityToken { get; private set; }

		public static void LoadAdUnitIDConfig(string key)
		{
			TextAsset asset = Resources.Load<TextAsset>("Configs/AdUnits");
			Dictionary<string, object> games = Json.Deserialize(asset.text) as Dictionary<string, object>;
			adUnits = (Dictionary<string, object>)games[key];
			FyberAppId = (string)adUnits["FyberAppId"];
			FyberSecurityToken = (string)adUnits["FyberSecurityToken"];
			PhoenixDebug.Log("[Configuration] ad units loaded for " + key, "Configuration");
		}

		public static string[] getInterstitialAdUnit(IAdType adType)
		{
			return GetAdUnits("Interstitial", adType);
		}

		public static string[] getBannerAdUnit(IAdType adType)
		{
			return GetAdUnits("Banner", adType);
		}

		private static string[] GetAdUnits(string format, IAdType adType)
		{
			List<object> ids = (List<object>)((Dictionary<string, object>)adUnits[format])[adType.ToString()];
			return ids.ConvertAll(id => (string)id).ToArray();
		}
	}
}
