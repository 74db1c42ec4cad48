using System;
using MyClasses;
using OnePF;
using UnityEngine;

/// <summary>
/// A scene's account-dependent parts: the no-ads and leaderboard buttons, the ads the player's
/// role and age allow, and restoring purchases the store still owns.
/// </summary>
public class GameSceneComponent
{
	private readonly BaseGameScene scene;

	private AdsManager adsManager;

	private DialogLoading dialogRestoring;

	private DialogConfirmation dialogRestored;

	public GameSceneComponent(BaseGameScene scene)
	{
		this.scene = scene;
	}

	/// <summary>
	/// The no-ads button is tappable only while the player still gets ads.
	/// </summary>
	public void UpdateNoAdsButton()
	{
		MainMenuScene mainMenuScene = scene as MainMenuScene;
		if (mainMenuScene != null && mainMenuScene.btnNoAds != null)
		{
			mainMenuScene.btnNoAds.interactable = !AccountManager.Instance.IsNoAdsVersion;
		}
	}

	/// <summary>
	/// The leaderboard button is tappable, and not grayed, only where the age gate allows social
	/// networks.
	/// </summary>
	public void UpdateLeaderboardButton()
	{
		MainMenuScene mainMenuScene = scene as MainMenuScene;
		if (mainMenuScene == null)
		{
			return;
		}
		bool available = AgeGatePolicy.IsSocialNetworksAvailable;
		if (mainMenuScene.btnLeader != null)
		{
			mainMenuScene.btnLeader.interactable = available;
		}
		if (mainMenuScene.leaderboardIcon != null)
		{
			mainMenuScene.leaderboardIcon.material = available ? null : MyAssetManager.Get2DGrayScale();
		}
	}

	/// <summary>
	/// Players who get ads have the interstitial loaded in the background (shown when loaded if
	/// showWhenLoaded) and the native banner loaded; for the others the banner is hidden.
	/// </summary>
	public void UpdateAds(bool showWhenLoaded)
	{
		AdsManager ads = GetAdsManager();
		if (ads == null)
		{
			return;
		}
		if (!AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
		{
			if (!ads.IsInterstitialLoaded)
			{
				ads.LoadInterstitialInBackground(showWhenLoaded);
			}
			ads.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
		}
		else
		{
			MainMenuScene mainMenuScene = scene as MainMenuScene;
			if (mainMenuScene != null)
			{
				mainMenuScene.HideNativeBanner();
			}
			else
			{
				ads.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, false);
			}
		}
	}

	public AdsManager GetAdsManager()
	{
		if (adsManager == null)
		{
			adsManager = UnityEngine.Object.FindObjectOfType<AdsManager>();
		}
		return adsManager;
	}

	/// <summary>
	/// Restores the first item the store's inventory owns (all games, then this game) through the
	/// same server verification and role upgrade as a purchase.
	/// </summary>
	public void RestorePurchase()
	{
		Inventory inventory = IAPManager.getInventoryInstance();
		Purchase purchase = null;
		if (inventory != null)
		{
			purchase = inventory.GetPurchase(IAPManager.SKU_REMOVE_ADS_ALL_GAMES) ?? inventory.GetPurchase(IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		}
		PhoenixDebug.Log("#IAP - RestorePurchase: " + purchase, string.Empty);
		if (purchase == null)
		{
			ShowRestoreError();
			return;
		}
		SkuDetails details = inventory.GetSkuDetails(purchase.Sku);
		string currencyCode = (details != null) ? details.CurrencyCode : string.Empty;
		CloseRestoring();
		dialogRestoring = scene.gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
		dialogRestoring.SetActiveButton(false);
		AccountManager.Instance.VerifyGooglePayment(purchase, currencyCode, delegate(string paymentId)
		{
			if (string.IsNullOrEmpty(paymentId) || paymentId.Contains("ERROR:"))
			{
				CloseRestoring();
				ShowRestoreError();
				return;
			}
			AccountManager.Instance.ClampUserRole(paymentId, delegate(string msg)
			{
				OnRestoreClamped(msg, purchase);
			});
		}, purchase.Sku == IAPManager.SKU_REMOVE_ADS_ALL_GAMES);
	}

	private void OnRestoreClamped(string msg, Purchase purchase)
	{
		CloseRestoring();
		if (msg.Contains("ERROR:120"))
		{
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
			scene.gameManager.CreateConfirmationDialog(string.Empty, title, content);
			return;
		}
		if (msg.Contains("ERROR:"))
		{
			ShowRestoreError();
			return;
		}
		// As after a purchase, the one-game item is consumed once the server holds the role.
		if (purchase.Sku == IAPManager.SKU_REMOVE_ADS_THIS_GAME)
		{
			OpenIAB.consumeProduct(purchase);
		}
		string message = AccountManager.Instance.IsSubscribeUser ? "_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME" : "_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME";
		dialogRestored = scene.gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), MyLocalizationManager.LoadKey(message), CloseAllDialogs);
		UpdateAds(false);
		UpdateNoAdsButton();
		MainMenuScene mainMenuScene = scene as MainMenuScene;
		if (mainMenuScene != null)
		{
			mainMenuScene.RefreshAlert();
		}
	}

	private void CloseAllDialogs(string data)
	{
		scene.CloseAllDialog(dialogRestored);
	}

	private void ShowRestoreError()
	{
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
		scene.gameManager.CreateConfirmationDialog(string.Empty, title, content);
	}

	private void CloseRestoring()
	{
		if (dialogRestoring != null)
		{
			dialogRestoring.FinishedLoading();
			dialogRestoring = null;
		}
	}
}
