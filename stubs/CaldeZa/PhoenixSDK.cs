// Stand-in for CaldeZa's Phoenix SDK, the client of the maker's game server (a component on
// GameCore; plain stand-in). The server keeps players (role, age, region), the game's info
// (title, premium price, news, newest client version), the payments it verified and each
// player's cloud saves. It grants a role only for a purchase the billing stand-in recorded as
// paid. Replies come on a later frame; a save upload takes SaveUploadSeconds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CaldeZa
{
	public class PhoenixUser
	{
		public string id;
		public int role;
		public int age = 18;
		public bool adBlockedRegion;
		public bool isProductionAllowed = true;
		public bool isSubscriptionAllowed = true;
	}

	public class PhoenixGameInfo
	{
		public string title;
		public string premiumPrice;
		public int newsId;
		public int newestClientVersion;
		public string newVersionUrl;
	}

	public class PhoenixSDK : MonoBehaviour
	{
		public const int ROLE_NORMAL = 0;
		public const int ROLE_PREMIUM = 1;
		public const int ROLE_SUBSCRIBER = 2;

		private class Payment
		{
			public string sku;
			public string usedBy;
		}

		private class Server
		{
			public int newestClientVersion;
			public int newsId = 1;
			public string premiumPrice = "$1.99";
			public readonly Dictionary<string, PhoenixUser> users = new Dictionary<string, PhoenixUser>();
			public readonly Dictionary<string, Payment> payments = new Dictionary<string, Payment>();
			public readonly Dictionary<string, string> paymentOfOrder = new Dictionary<string, string>();
			public readonly Dictionary<string, byte[]> saves = new Dictionary<string, byte[]>();
			public float saveUploadSeconds = 2f;
		}

		// One server per host world: kept across a restart on the same device, empty in a new world.
		private static Server Data => Host.Device<Server>();

		/// <summary>The newest client version the server offers (GameConfigs' number form, 1.2.3 = 123). 0: none newer.</summary>
		public static int NewestClientVersion
		{
			get { return Data.newestClientVersion; }
			set { Data.newestClientVersion = value; }
		}

		/// <summary>How long a save upload takes before the server answers.</summary>
		public static float SaveUploadSeconds
		{
			get { return Data.saveUploadSeconds; }
			set { Data.saveUploadSeconds = value; }
		}

		private static bool Offline
		{
			get { return Application.internetReachability == NetworkReachability.NotReachable; }
		}

		/// <summary>The game's public info; null when the server can't be reached.</summary>
		public void GetGameInfo(Action<PhoenixGameInfo> callback)
		{
			Server s = Data;
			Host.Post(delegate
			{
				Host.Report("[PhoenixSDK] game info" + (Offline ? " failed: offline" : ""));
				callback(Offline ? null : new PhoenixGameInfo
				{
					title = Application.productName,
					premiumPrice = s.premiumPrice,
					newsId = s.newsId,
					newestClientVersion = s.newestClientVersion,
					newVersionUrl = "https://store.example.com/apps/details?id=com.example.arcadeclassic"
				});
			});
		}

		/// <summary>Signs in the Play Games player (a new player gets a normal role); null when offline or no id.</summary>
		public void SignIn(string playerId, Action<PhoenixUser> callback)
		{
			Server s = Data;
			Host.Post(delegate
			{
				PhoenixUser user = null;
				if (!Offline && !string.IsNullOrEmpty(playerId) && !s.users.TryGetValue(playerId, out user))
				{
					user = new PhoenixUser { id = playerId };
					s.users[playerId] = user;
				}
				Host.Report("[PhoenixSDK] sign-in " + playerId + (user != null ? ": role " + user.role : " failed"));
				callback(user);
			});
		}

		/// <summary>Answers a payment id for an order the store recorded as paid, "" when it was not paid, "ERROR:..." otherwise.</summary>
		public void VerifyPayment(string userId, string sku, string orderId, string currencyCode, Action<string> callback)
		{
			Server s = Data;
			Host.Post(delegate
			{
				string paidSku = OnePF.OpenIAB.PaidOrderSku(orderId);
				string answer;
				if (Offline)
				{
					answer = "ERROR:100";
				}
				else if (userId == null || !s.users.ContainsKey(userId))
				{
					answer = "ERROR:101";
				}
				else if (paidSku == null || paidSku != sku)
				{
					answer = string.Empty;
				}
				else if (!s.paymentOfOrder.TryGetValue(orderId, out answer))
				{
					answer = "PAY-" + (s.payments.Count + 1);
					s.payments[answer] = new Payment { sku = paidSku };
					s.paymentOfOrder[orderId] = answer;
				}
				Host.Report("[PhoenixSDK] verify payment " + sku + " " + orderId + " " + currencyCode + ": \"" + answer + "\"");
				callback(answer);
			});
		}

		/// <summary>Keeps the player's save of a slot; answers false when offline or the player is unknown.</summary>
		public void UploadSave(string userId, int slot, byte[] data, Action<bool> callback)
		{
			Server s = Data;
			byte[] copy = (byte[])data.Clone();
			Host.Post(delegate
			{
				bool kept = !Offline && userId != null && s.users.ContainsKey(userId);
				if (kept)
				{
					s.saves[userId + "/" + slot] = copy;
				}
				Host.Report("[PhoenixSDK] save upload " + userId + " slot " + slot + (kept ? ": " + copy.Length + " bytes kept" : " failed"));
				callback(kept);
			}, s.saveUploadSeconds);
		}

		/// <summary>
		/// Upgrades the player's role with a payment this server issued: premium for the one-game
		/// item, subscriber for all games. Answers the payment id and the new role, or "ERROR:..."
		/// ("ERROR:120": the payment already upgraded another player).
		/// </summary>
		public void UpgradeRole(string userId, string paymentId, Action<string, int> callback)
		{
			Server s = Data;
			Host.Post(delegate
			{
				Payment payment = null;
				PhoenixUser user = null;
				string answer = paymentId;
				if (Offline)
				{
					answer = "ERROR:100";
				}
				else if (userId == null || !s.users.TryGetValue(userId, out user))
				{
					answer = "ERROR:101";
				}
				else if (paymentId == null || !s.payments.TryGetValue(paymentId, out payment))
				{
					answer = "ERROR:110";
				}
				else if (payment.usedBy != null && payment.usedBy != userId)
				{
					answer = "ERROR:120";
				}
				else
				{
					payment.usedBy = userId;
					user.role = Math.Max(user.role, payment.sku == "RemoveAdsAllGames" ? ROLE_SUBSCRIBER : ROLE_PREMIUM);
				}
				int role = user != null ? user.role : ROLE_NORMAL;
				Host.Report("[PhoenixSDK] upgrade role " + userId + " with " + paymentId + ": " + answer + ", role " + role);
				callback(answer, role);
			});
		}
	}
}
