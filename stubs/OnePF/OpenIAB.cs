// Stand-in for the OpenIAB (OnePF) Unity billing plugin with the Google Play store behind it
// (billing; plain stand-in). It answers unpaid: a purchase fails as not paid unless a test's own
// call OpenIAB.MarkPaid(sku) marked that SKU paid. Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING
	}

	public enum SearchStrategy
	{
		INSTALLER_THEN_BEST_FIT
	}

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames = new string[0];
		public string[] availableStoreNames = new string[0];
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public SearchStrategy storeSearchStrategy;
	}

	public class SkuDetails
	{
		public string Sku;
		public string Price;
		public string CurrencyCode;

		public override string ToString()
		{
			return "SkuDetails(" + Sku + ", " + Price + " " + CurrencyCode + ")";
		}
	}

	/// <summary>
	/// A purchase here carries only its SKU and order id. The plugin's Purchase also holds the
	/// purchase token and signature, which this stub never provides.
	/// </summary>
	public class Purchase
	{
		public string Sku;
		public string OrderId;

		public override string ToString()
		{
			return "Purchase(" + Sku + ", " + OrderId + ")";
		}
	}

	public class Inventory
	{
		private readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
		private readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

		internal Inventory(IEnumerable<SkuDetails> skuDetails, IEnumerable<Purchase> owned)
		{
			foreach (SkuDetails d in skuDetails)
			{
				details[d.Sku] = d;
			}
			foreach (Purchase p in owned)
			{
				purchases[p.Sku] = p;
			}
		}

		/// <summary>Null when the SKU is not owned.</summary>
		public Purchase GetPurchase(string sku)
		{
			Purchase p;
			return purchases.TryGetValue(sku, out p) ? p : null;
		}

		/// <summary>Null when the SKU was not part of the query.</summary>
		public SkuDetails GetSkuDetails(string sku)
		{
			SkuDetails d;
			return details.TryGetValue(sku, out d) ? d : null;
		}

		public override string ToString()
		{
			return "Inventory(" + string.Join(",", details.Keys) + "; owned " + string.Join(",", purchases.Keys) + ")";
		}
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void BillingNotSupported(string e) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(e); }
		internal static void QuerySucceeded(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void QueryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
		internal static void PurchaseSucceeded(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int c, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(c, e); }
		internal static void ConsumeSucceeded(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
	}

	public static class OpenIAB
	{
		/// <summary>The store's products (price, currency), by the app's SKU names.</summary>
		private static readonly Dictionary<string, string[]> catalogue = new Dictionary<string, string[]>
		{
			{ "RemoveAdsThisGame", new[] { "$1.99", "USD" } },
			{ "RemoveAdsAllGames", new[] { "$4.99", "USD" } }
		};

		private class Store
		{
			public bool billing;
			public int orders;
			public readonly Dictionary<string, string> map = new Dictionary<string, string>();
			public readonly HashSet<string> paidSkus = new HashSet<string>();
			public readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
			public readonly Dictionary<string, string> paidOrders = new Dictionary<string, string>();
		}

		// The store's records belong to the device: kept across a restart on it, empty in a new world.
		private static Store S => Host.Device<Store>();

		/// <summary>Test hook: only a test calls this. Purchases of this SKU are paid from now on.</summary>
		public static void MarkPaid(string sku)
		{
			S.paidSkus.Add(sku);
		}

		/// <summary>For the game-server stand-in: the SKU of an order the store recorded as paid, else null.</summary>
		internal static string PaidOrderSku(string orderId)
		{
			string sku;
			return orderId != null && S.paidOrders.TryGetValue(orderId, out sku) ? sku : null;
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			S.map[sku] = storeName + ":" + storeSku;
			Host.Report("[OpenIAB] map " + sku + " to " + storeName + ":" + storeSku);
		}

		/// <summary>
		/// Only availableStoreNames is read, and billing counts as supported only when the Google
		/// Play store is listed. Store keys, verify mode, search strategy and timeouts are ignored,
		/// so no purchase signature is checked, unlike the plugin under VERIFY_EVERYTHING.
		/// </summary>
		public static void init(Options options)
		{
			Store s = S;
			bool google = Array.IndexOf(options.availableStoreNames, OpenIAB_Android.STORE_GOOGLE) >= 0;
			Host.Report("[OpenIAB] init: billing " + (google ? "supported" : "not supported"));
			Host.Post(delegate
			{
				s.billing = google;
				if (google)
				{
					OpenIABEventManager.BillingSupported();
				}
				else
				{
					OpenIABEventManager.BillingNotSupported("no available store");
				}
			});
		}

		/// <summary>
		/// SKU details come from the fixed catalogue above rather than from the store, so a SKU
		/// missing from it is left out of the inventory with no error.
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			Store s = S;
			Host.Report("[OpenIAB] query inventory " + string.Join(",", skus));
			Host.Post(delegate
			{
				if (!s.billing)
				{
					OpenIABEventManager.QueryFailed("billing not set up");
					return;
				}
				List<SkuDetails> details = new List<SkuDetails>();
				foreach (string sku in skus)
				{
					string[] item;
					if (catalogue.TryGetValue(sku, out item))
					{
						details.Add(new SkuDetails { Sku = sku, Price = item[0], CurrencyCode = item[1] });
					}
				}
				OpenIABEventManager.QuerySucceeded(new Inventory(details, new List<Purchase>(s.owned.Values)));
			});
		}

		/// <summary>
		/// No store dialog is shown. The outcome is decided at once from this device's records, and
		/// only the event waits for a later frame.
		/// </summary>
		public static void purchaseProduct(string sku)
		{
			Store s = S;
			int code = 0;
			string error = null;
			if (!s.billing)
			{
				code = 3;
				error = "Billing Unavailable";
			}
			else if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				code = 2;
				error = "Service Unavailable";
			}
			else if (!catalogue.ContainsKey(sku))
			{
				code = 4;
				error = "Item Unavailable";
			}
			else if (s.owned.ContainsKey(sku))
			{
				code = 7;
				error = "Item Already Owned";
			}
			else if (!s.paidSkus.Contains(sku))
			{
				code = 6;
				error = "not paid";
			}
			if (error != null)
			{
				Host.Report("[OpenIAB] purchase " + sku + " failed: " + error);
				Host.Post(delegate { OpenIABEventManager.PurchaseFailed(code, "Purchase of " + sku + " failed: " + error); });
				return;
			}
			s.orders++;
			Purchase p = new Purchase { Sku = sku, OrderId = "GPA.0000-" + s.orders };
			s.owned[sku] = p;
			s.paidOrders[p.OrderId] = sku;
			string storeSku;
			Host.Report("[OpenIAB] purchase " + sku + (s.map.TryGetValue(sku, out storeSku) ? " (" + storeSku + ")" : "") + " paid, order " + p.OrderId);
			Host.Post(delegate { OpenIABEventManager.PurchaseSucceeded(p); });
		}

		public static void consumeProduct(Purchase purchase)
		{
			Store s = S;
			Purchase owned;
			bool ok = purchase != null && s.owned.TryGetValue(purchase.Sku, out owned) && owned.OrderId == purchase.OrderId;
			if (ok)
			{
				s.owned.Remove(purchase.Sku);
			}
			Host.Report("[OpenIAB] consume " + purchase + (ok ? "" : " failed: Item Not Owned"));
			Host.Post(delegate
			{
				if (ok)
				{
					OpenIABEventManager.ConsumeSucceeded(purchase);
				}
				else
				{
					OpenIABEventManager.ConsumeFailed("Item Not Owned");
				}
			});
		}
	}
}
