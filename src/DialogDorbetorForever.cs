/*
 * Shows a purchase dialog that offers ad removal for this game. Its buy button's label and enabled
 * state are recomputed from store and account state. The price is read from the IAP manager's SKU
 * details in Start and again every frame in Update. When that lookup reports "InvalidValue", the
 * account's premium price is stored instead and the button shows a plain label. Buying checks
 * connectivity first, then sign-in, then entitlement. It hands the purchase itself to the
 * RemoveAdsThisGame callback set by the opener, while Refresh grays out and disables the button
 * when the user cannot buy.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DialogDorbetorForever : BaseGameDialog 
{
    public BaseGameDialog mPrefabRemoveAdsDescDialog;
    public MyClasses.MyUGUIButton mBuyFor;
    public System.Action RemoveAdsThisGame;

    private IAPManager iapManager;
    private bool isLoadedPrice = false;

    public Text title;
    public Text txtRestorePurchase;
    public Text txtMessage;

    public GameObject restorePurchase;

    /// <summary>
    /// Default shown until a lookup runs. If iapManager is never set and this string lacks
    /// "InvalidValue", the button shows it through the localized buy-for format.
    /// </summary>
    private string iapPrice = "$1.99";
    /// <summary>
    /// Makes Refresh write its role diagnostic only once per dialog instance, even though Update
    /// calls Refresh every frame.
    /// </summary>
    private bool isUserRoleLogged = false;

    public void SetupIAPManager(IAPManager _iapM)
    {
        iapManager = _iapM;
    }

    void OnEnable()
    {
        PhoenixDebug.Log("TPX - CHECKING DORBETOR FOREVER OPENING", string.Empty);
        // If the main menu flags this dialog as hidden, it requests its own close at once. The
        // title and message setup below still runs afterwards.
        if (UnityEngine.Object.FindObjectOfType<MainMenuScene>().hideDorbetorForever)
        {
            OnCloseClicked(string.Empty);
        }

        title.text = string.Format(MyClasses.MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_TITLE"), AccountManager.Instance.GameTitle).ToUpper();
        restorePurchase.SetActive(false);

        // The localized message's first format slot is filled with the literal 2.
        txtMessage.text = string.Format(MyClasses.MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_MESSAGE"), 2);
    }

	void Start () 
	{
		// SetupIAPManager must run before Start for the store price to be used here. If it is set
		// later, Update picks it up on the next frame.
		if (iapManager != null)
		{
			iapPrice = iapManager.GetPriceFromSKUDetails("RemoveAdsThisGame");
		}

		// A failed store lookup returns text containing "InvalidValue". The server price is then
		// kept in iapPrice, but the button shows "BUY" without any price.
		if (iapPrice.Contains("InvalidValue"))
		{
			iapPrice = AccountManager.Instance.PremiumPrice;
			PhoenixDebug.Log("Dorbetor4EverDebug - Query GameServer price=" + iapPrice);
			mBuyFor.SetText("BUY");
		}
		else
		{
			mBuyFor.SetText(string.Format(MyClasses.MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
		}
	}

	/// <summary>
	/// Repeats Start's price logic every frame, so a store price that arrives after opening
	/// replaces the fallback label. While the fallback path holds, the debug line is logged every
	/// frame.
	/// </summary>
	void Update()
	{
		if (iapManager != null)
		{
			iapPrice = iapManager.GetPriceFromSKUDetails("RemoveAdsThisGame");
		}

		if (iapPrice.Contains("InvalidValue"))
		{
			iapPrice = AccountManager.Instance.PremiumPrice;
			PhoenixDebug.Log("Dorbetor4EverDebug - Query GameServer price=" + iapPrice);
			mBuyFor.SetText("BUY");
		}
		else
		{
			mBuyFor.SetText(string.Format(MyClasses.MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
		}

		// Entitlement gating is applied only to authenticated users, so while signed out the
		// button keeps whatever state it last had.
		if (mBuyFor.enabled && AccountManager.Instance.IsAuthenticated)
		{
			Refresh();
		}
	}

	public void OnButtonHintClicked() 
	{
		// The cast requires the prefab to hold a DialogRemoveDescAds. Turning close-all off makes
		// that dialog's close button dismiss only itself, leaving this one open.
		DialogRemoveDescAds dialog = (DialogRemoveDescAds)gameManager.DIALOG_OPENER.OpenDialog(mPrefabRemoveAdsDescDialog, null);
		dialog.SetCloseAll(false);
	}

	/// <summary>
	/// isConnected is ignored; the bool parameter lets this method be stored as the network retry
	/// callback.
	/// </summary>
	public void OnButtonRestorePurchaseClicked(bool isConnected)
	{
		// canBuy stays true only in a no-ads build where the user is not both premium and
		// subscription-allowed. In that case the "already no ads" notice is shown and nothing is
		// restored. For example, IsNoAdsVersion true with IsPremiumUser false gives the notice,
		// while any other build goes on to restore.
		bool canBuy = true;
		if (AccountManager.Instance.IsNoAdsVersion)
		{
			if (AccountManager.Instance.IsPremiumUser)
			{
				if (AccountManager.Instance.isSubscriptionAllowed)
				{
					canBuy = false;
                }
			}
        }
        else
        {
			canBuy = false;
		}

		if (canBuy)
		{
			string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY");
			string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_NO_ADS_ALREADY");
			gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
			return;
		}

		if (!NetworkManager.Instance.IsConnect)
		{
			// Registering itself as the retry callback makes a successful retry re-run the whole
			// check sequence from the top.
			NetworkManager.Instance.onRetryCallback = OnButtonRestorePurchaseClicked;
			gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, true);
			return;
		}

		if (!AccountManager.Instance.IsAuthenticated)
		{
			ServicesManager.Instance.ShowRequiredSignIn();
			return;
		}

		// Restore is delegated to the main menu's game scene component; without a scene or
		// component, nothing happens.
		MainMenuScene mainMenuScene = FindObjectOfType<MainMenuScene>();
		if (mainMenuScene != null && mainMenuScene.GameSceneComponent != null)
		{
			mainMenuScene.GameSceneComponent.RestorePurchase();
		}
	}

	public void OnButtonFreePlayClicked() 
	{
		OnCloseClicked ("true");
	}

	/// <summary>
	/// tmp is ignored and exists so the method fits the retry callback signature.
	/// </summary>
	public void OnButtonBuyPremiumClicked(bool tmp) {
		if (!NetworkManager.Instance.IsConnect)
		{
			NetworkManager.Instance.onRetryCallback = OnButtonBuyPremiumClicked;
			gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry,null,null, this);
			return;
        }
    
		if (!AccountManager.Instance.IsAuthenticated)
		{
			ServicesManager.Instance.ShowRequiredSignIn();
			// Records that a purchase was requested, so account code can act on it after sign-in.
			AccountManager.Instance.buyAfterLogin = true;
			return;
		}

		// Because && binds tighter than ||, this fires when subscriptions are allowed and the user
		// is not subscribed, or when products are allowed and the user is not premium. Refresh
		// uses the same test.
		if (AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser || AccountManager.Instance.isProductionAllowed && AccountManager.Instance.IsPremiumUser == false)
		{
			if (RemoveAdsThisGame != null)
            {
				RemoveAdsThisGame();
			}
		}
	}

	public void Refresh()
	{
		// canBuy additionally requires the user not to be a paid user. For example, a paid user
		// with products allowed but no premium flag still gets a disabled button.
		bool canBuy = false;

		if (!AccountManager.Instance.IsPaidUser)
		{
			if (AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser || AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser)
			{
				canBuy = true;
			}
		}

		if (!isUserRoleLogged)
		{
			PhoenixDebug.Log("TPX - DEBUG USER ROLE \n !AccountManager.Instance.IsPaidUser : " + !AccountManager.Instance.IsPaidUser + "\n (AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser) : " + AccountManager.Instance.isSubscriptionAllowed + " && " + !AccountManager.Instance.IsSubscribeUser + "\n  (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser) : " + AccountManager.Instance.isProductionAllowed + " && " + !AccountManager.Instance.IsPremiumUser);
			isUserRoleLogged = true;
		}

		// The gray look and the disabled state are set together from the one result.
		mBuyFor.SetGray(!canBuy);
		mBuyFor.SetEnable(canBuy);
	}

	/// <summary>
	/// Closes with the same "true" argument that the free-play button uses.
	/// </summary>
	public void PurchaseSuccess()
    {
		OnCloseClicked("true");
    }
}
