using System;
using System.Collections;
using CaldeZa;
using GooglePlayGames;
using OnePF;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's state on the game server (role, age and region, news, the game's info), read
/// after sign-in and cached in PlayerPrefs so it holds offline; payment verification and the role
/// upgrade go through the server too.
/// </summary>
public class AccountManager : MonoBehaviour
{
	public enum ESaveSyncingError
	{
		TIMEOUT,
		NO_INTERNET
	}

	public static AccountManager Instance;

	[Inject]
	private PhoenixSDK phoenixSDK;

	/// <summary>
	/// Set when a purchase was asked for while signed out.
	/// </summary>
	public bool buyAfterLogin;

	public bool isProductionAllowed = true;

	public bool isSubscriptionAllowed = true;

	public bool IsReadyToPromptForCloudSaveTransfer;

	public bool IsSaveSyncing;

	private const string KEY_ROLE = "key_user_role";

	private const string KEY_AGE = "key_user_age";

	private const string KEY_AD_BLOCKED_REGION = "key_user_ad_blocked_region";

	private const string KEY_NEWS_SEEN = "key_news_seen";

	private const string KEY_LOCAL_SAVE_RECONNECT = "key_local_save_reconnect";

	/// <summary>
	/// Players younger than this are under age: no ads, no cross promotion, no email.
	/// </summary>
	private const int MIN_AGE = 13;

	private string userId;

	private int role;

	private string gameTitle;

	private string serverPrice = string.Empty;

	private string storePrice;

	private int latestNewsId;

	/// <summary>
	/// The game server's id of the signed-in player, null while signed out.
	/// </summary>
	public string UserId
	{
		get
		{
			return userId;
		}
	}

	public bool IsAuthenticated
	{
		get
		{
			return userId != null;
		}
	}

	public bool IsPremiumUser
	{
		get
		{
			return role == PhoenixSDK.ROLE_PREMIUM;
		}
	}

	public bool IsSubscribeUser
	{
		get
		{
			return role == PhoenixSDK.ROLE_SUBSCRIBER;
		}
	}

	public bool IsPaidUser
	{
		get
		{
			return role > PhoenixSDK.ROLE_NORMAL;
		}
	}

	/// <summary>
	/// Either paid role removes the ads.
	/// </summary>
	public bool IsNoAdsVersion
	{
		get
		{
			return IsPaidUser;
		}
	}

	/// <summary>
	/// The role last cached on this device, for offline use.
	/// </summary>
	public bool IsLocalPaidUser
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_ROLE, PhoenixSDK.ROLE_NORMAL) > PhoenixSDK.ROLE_NORMAL;
		}
	}

	public string GameTitle
	{
		get
		{
			return gameTitle ?? Application.productName;
		}
	}

	/// <summary>
	/// The store's price once the inventory came, else the server's.
	/// </summary>
	public string PremiumPrice
	{
		get
		{
			return storePrice ?? serverPrice;
		}
	}

	public int UserAge
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_AGE, 18);
		}
	}

	public bool IsUnderAge
	{
		get
		{
			return UserAge < MIN_AGE;
		}
	}

	public bool IsUnderAge_And_IsInAdBlockedRegion
	{
		get
		{
			return IsUnderAge && PlayerPrefs.GetInt(KEY_AD_BLOCKED_REGION, 0) > 0;
		}
	}

	public bool IsNewNews
	{
		get
		{
			return latestNewsId > PlayerPrefs.GetInt(KEY_NEWS_SEEN, 0);
		}
		set
		{
			PlayerPrefs.SetInt(KEY_NEWS_SEEN, value ? 0 : latestNewsId);
		}
	}

	/// <summary>
	/// MainMenuScene writes the key once an email was given.
	/// </summary>
	public bool IsEmailFilled
	{
		get
		{
			return PlayerPrefs.GetInt("key_email_filled", 0) > 0;
		}
	}

	/// <summary>
	/// Cross promotion is an ad: only for players who get ads.
	/// </summary>
	public bool ShowCrossPromotionOnStartUp
	{
		get
		{
			return !IsNoAdsVersion && !IsUnderAge;
		}
	}

	public bool HasLocalSaveForReconnect
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_LOCAL_SAVE_RECONNECT, 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(KEY_LOCAL_SAVE_RECONNECT, value ? 1 : 0);
		}
	}

	private void Awake()
	{
		Instance = this;
		if (phoenixSDK == null)
		{
			phoenixSDK = GetComponent<PhoenixSDK>();
		}
		role = PlayerPrefs.GetInt(KEY_ROLE, PhoenixSDK.ROLE_NORMAL);
	}

	/// <summary>
	/// Signs the Play Games player in to the game server and caches the player's state.
	/// </summary>
	public void SignIn(string playerId, Action<bool> callback)
	{
		phoenixSDK.SignIn(playerId, delegate(PhoenixUser user)
		{
			if (user != null)
			{
				userId = user.id;
				SetRole(user.role);
				isProductionAllowed = user.isProductionAllowed;
				isSubscriptionAllowed = user.isSubscriptionAllowed;
				PlayerPrefs.SetInt(KEY_AGE, user.age);
				PlayerPrefs.SetInt(KEY_AD_BLOCKED_REGION, user.adBlockedRegion ? 1 : 0);
				LoadNewsUpdate();
			}
			PhoenixDebug.Log("AccountManager.SignIn " + playerId + ": " + (user != null), string.Empty);
			callback(user != null);
		});
	}

	/// <summary>
	/// Asks the server for the game's info: title, price, news and the newest client version.
	/// </summary>
	public void LoadNewsUpdate()
	{
		phoenixSDK.GetGameInfo(delegate(PhoenixGameInfo info)
		{
			if (info == null)
			{
				return;
			}
			gameTitle = info.title;
			serverPrice = info.premiumPrice;
			latestNewsId = info.newsId;
			bool newer = info.newestClientVersion > GameConfigs.GameClientVersion;
			PlayerPrefs.SetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, newer ? 1 : 0);
			if (newer)
			{
				PlayerPrefs.SetString(GameConfigs.KEY_URL_NEW_VERSION, info.newVersionUrl);
			}
		});
	}

	/// <summary>
	/// Takes the store's details of the one-game item from IAPManager's inventory.
	/// </summary>
	public void SetSKUDetails()
	{
		Inventory inventory = IAPManager.getInventoryInstance();
		SkuDetails details = (inventory != null) ? inventory.GetSkuDetails(IAPManager.SKU_REMOVE_ADS_THIS_GAME) : null;
		if (details != null)
		{
			storePrice = details.Price;
		}
	}

	/// <summary>
	/// The server answers a payment id, "" when the store has no paid record, or "ERROR:...".
	/// </summary>
	public void VerifyGooglePayment(Purchase purchase, string currencyCode, Action<string> callback, bool isSubscribe)
	{
		PhoenixDebug.Log("#IAP - VerifyGooglePayment " + purchase + " subscribe: " + isSubscribe, string.Empty);
		phoenixSDK.VerifyPayment(userId, purchase.Sku, purchase.OrderId, currencyCode, callback);
	}

	/// <summary>
	/// Upgrades the role with a verified payment; on success the role is cached and the Play Games
	/// player is saved as the owner of the one-game item (IAPManager reads it).
	/// </summary>
	public void ClampUserRole(string paymentId, Action<string> callback)
	{
		phoenixSDK.UpgradeRole(userId, paymentId, delegate(string msg, int newRole)
		{
			if (!msg.Contains("ERROR:"))
			{
				SetRole(newRole);
				PlayerPrefs.SetString("previously_clamped_user", PlayGamesPlatform.Instance.localUser.id);
			}
			callback(msg);
		});
	}

	/// <summary>
	/// onSuccess once IsSaveSyncing clears; onFail when the connection drops or the timeout passes.
	/// </summary>
	public void RegisterSaveSyncingCallback(Action onSuccess, Action<ESaveSyncingError> onFail, float timeout)
	{
		StartCoroutine(CRWaitSaveSyncing(onSuccess, onFail, Time.time + timeout));
	}

	private IEnumerator CRWaitSaveSyncing(Action onSuccess, Action<ESaveSyncingError> onFail, float endTime)
	{
		while (IsSaveSyncing && Time.time < endTime && NetworkManager.Instance.IsConnect)
		{
			yield return null;
		}
		if (!IsSaveSyncing)
		{
			onSuccess();
		}
		else
		{
			onFail(NetworkManager.Instance.IsConnect ? ESaveSyncingError.TIMEOUT : ESaveSyncingError.NO_INTERNET);
		}
	}

	private void SetRole(int newRole)
	{
		role = newRole;
		PlayerPrefs.SetInt(KEY_ROLE, newRole);
	}
}
