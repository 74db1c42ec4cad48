/*
 * Covers buying, restoring and consuming the no-ads items through the menu's dialogs against the
 * host's store and server. Launch boots with the first-launch pref set or cleared; given a path,
 * it first resets the host to that device's saved state, so a second Launch is a restart on the
 * same device. Tap asserts that the handler was found and waits half a second for the dialog
 * chain. Buy signs in, marks the SKU paid in the store and walks the no-ads dialog to the success
 * title and the one after it. Title and Content read the top confirmation dialog, giving null when
 * none is open.
 */
using System;
using MyClasses;
using OnePF;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	static AccountManager Acc => AccountManager.Instance;

	static MainMenuScene Menu => (MainMenuScene)World.Scene;

	static string K(string key) => MyLocalizationManager.LoadKey(key);

	static string Title() => World.Top<DialogConfirmation>()?.txtTitle.text;

	static string Content() => World.Top<DialogConfirmation>()?.txtContent.text;

	// A start of the game; path: a restart on that device (its PlayerPrefs, store and server).
	static void Launch(bool first = false, string path = null, Action setup = null)
	{
		World.Boot(() =>
		{
			if (path != null)
			{
				Host.Reset(path);
			}
			PlayerPrefs.SetInt("key_first_time_launch_game", first ? 1 : 0);
			setup?.Invoke();
		});
		Host.Wait(1.5f);
	}

	static void Tap(string method)
	{
		Assert.True(World.Tap(method), method);
		Host.Wait(0.5f);
	}

	static void SignIn()
	{
		ServicesManager.Instance.SignIn(null, false);
		Host.Wait(0.5f);
		Assert.True(Acc.IsAuthenticated);
	}

	// Signs in, buys sku through the no-ads dialog with the store marked paid and confirms.
	static void Buy(string sku, string button)
	{
		SignIn();
		OpenIAB.MarkPaid(sku);
		Tap("OnNoAdsButtonClicked");
		Tap(button);
		Assert.Equal(K("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS"), Title());
		Tap("OnConfirmClicked");
		Assert.Equal(K("_REMOVE_ADS_TITLE"), Title());
	}

	[Fact]
	public void NoAdsButtonBuysThisGameAndUpgradesRole()
	{
		Launch(true);
		// Free play dismisses the first-launch offer, so no dialog remains before buying.
		Tap("OnButtonFreePlayClicked");
		Assert.Null(World.Top<BaseGameDialog>());
		Buy(IAPManager.SKU_REMOVE_ADS_THIS_GAME, "OnButtonThisGameClicked");
		Assert.Equal(K("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME"), Content());
		Assert.True(Acc.IsPremiumUser && Acc.IsNoAdsVersion && Acc.IsLocalPaidUser);
		Assert.False(Menu.btnNoAds.interactable);
		Assert.False(Menu.isShowingNativeBanner);
		// After the purchase the signed-in player is recorded under previously_clamped_user, the
		// pref a later start is given another player's name in.
		Assert.Equal(GooglePlayGames.PlayGamesPlatform.STAND_IN_PLAYER, PlayerPrefs.GetString("previously_clamped_user"));
		Tap("OnConfirmClicked");
		Assert.Null(World.Top<BaseGameDialog>());
	}

	[Fact]
	public void PremiumOfferPriceHintSignInRestoreAndBuy()
	{
		Launch(true);
		DialogDorbetorForever offer = World.Top<DialogDorbetorForever>();
		Assert.Equal(string.Format(K("_DORBETOR_FOREVER_BUY_FOR"), "$1.99"), offer.mBuyFor.text.text);
		Tap("OnButtonHintClicked");
		Assert.NotNull(World.Top<DialogRemoveDescAds>());
		Tap("OnButtonCloseClicked");
		Assert.Same(offer, World.Top<DialogDorbetorForever>());
		// Signed out: buying asks for sign-in first.
		Tap("OnButtonBuyPremiumClicked");
		// Buying while signed out sets buyAfterLogin and asks to sign in; Yes signs in.
		Assert.True(Acc.buyAfterLogin);
		Tap("OnYesClicked");
		Assert.True(Acc.IsAuthenticated);
		// The store owns nothing: restore fails.
		Tap("OnButtonRestorePurchaseClicked");
		Assert.Equal(K("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR"), Title());
		Tap("OnConfirmClicked");
		// With the item now paid in the store, buying succeeds and the offer leaves the dialog
		// stack.
		OpenIAB.MarkPaid(IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		Tap("OnButtonBuyPremiumClicked");
		Tap("OnConfirmClicked");
		Assert.DoesNotContain(offer, World.Scene.dialogStack);
		Assert.True(Acc.IsPremiumUser);
		Assert.Equal(K("_REMOVE_ADS_TITLE"), Title());
	}

	[Fact]
	public void StoreMapsSkusReadsPricesAndConsumesItemOfAnotherPlayer()
	{
		Launch();
		string reports = string.Join("\n", Host.TakeReports());
		Assert.Contains("map RemoveAdsThisGame to com.google.play:" + GameConfigs.Android_NoAdsItem, reports);
		Assert.Contains("map RemoveAdsAllGames to com.google.play:" + GameConfigs.Android_SubscriptionItem, reports);
		IAPManager iap = World.Core<IAPManager>();
		// Prices come from the store's SKU details, and the premium price matches the one-game
		// item.
		Assert.Equal("$1.99", iap.GetPriceFromSKUDetails(IAPManager.SKU_REMOVE_ADS_THIS_GAME));
		Assert.Equal("$4.99", iap.GetPriceFromSKUDetails(IAPManager.SKU_REMOVE_ADS_ALL_GAMES));
		Assert.Equal("$1.99", Acc.PremiumPrice);
		Buy(IAPManager.SKU_REMOVE_ADS_THIS_GAME, "OnButtonThisGameClicked");
		string path = Application.persistentDataPath;
		// Restart: the same player keeps the item; after another player's claim it is consumed.
		Launch(false, path);
		// A restart with the same player keeps the item, with no consume.
		Assert.DoesNotContain(Host.TakeReports(), l => l.Contains("consume"));
		// The prefs now name another player as the claimant, so the start consumes the item, and
		// the consume must not fail.
		Launch(false, path, () => PlayerPrefs.SetString("previously_clamped_user", "player-2"));
		Assert.Contains(Host.TakeReports(), l => l.Contains("consume Purchase(RemoveAdsThisGame") && !l.Contains("failed"));
	}

	[Fact]
	public void OnlyItemAlreadyOwnedFailureShowsMessage()
	{
		Launch();
		SignIn();
		Tap("OnNoAdsButtonClicked");
		Tap("OnButtonThisGameClicked");
		// Not paid: the loading dialog closes, no message.
		Assert.NotNull(World.Top<DialogRemoveAds>());
		// An unpaid purchase leaves the no-ads dialog open, no loading dialog and no paid role.
		Assert.Null(GameManager.mLoadingDialog);
		Assert.False(Acc.IsPaidUser);
		Tap("OnButtonCloseClicked");
		Buy(IAPManager.SKU_REMOVE_ADS_THIS_GAME, "OnButtonThisGameClicked");
		Tap("OnConfirmClicked");
		// The store still owns the item the inventory of this start doesn't list.
		Menu.RemoveAdsThisGame();
		Host.Wait(0.5f);
		// The already-owned answer shows its message, and the loading dialog is closed as well.
		Assert.Equal(K("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"), Content());
		Assert.Null(GameManager.mLoadingDialog);
	}

	[Fact]
	public void PaymentThatUpgradedAnotherPlayerAnswersError120()
	{
		Launch();
		Buy(IAPManager.SKU_REMOVE_ADS_THIS_GAME, "OnButtonThisGameClicked");
		Launch(false, Application.persistentDataPath);
		// Another player signs in on this device; the menu refreshes for that player's role.
		Acc.SignIn("player-2", ServicesManager.Instance.SelfSignInCallBack);
		Host.Wait(0.5f);
		Assert.True(Acc.IsAuthenticated);
		Assert.False(Acc.IsPaidUser);
		// This start's inventory lists the item: it is reported bought at once, same order, same payment.
		Tap("OnNoAdsButtonClicked");
		Tap("OnButtonThisGameClicked");
		Tap("OnConfirmClicked");
		// The payment already upgraded the first player, so the upgrade for player-2 is refused
		// and the role stays unpaid.
		Assert.Equal(K("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE"), Title());
		Assert.False(Acc.IsPaidUser);
	}

	[Fact]
	public void AllGamesSubscriptionThenRestoreSaysAlreadyAdFree()
	{
		Launch();
		Buy(IAPManager.SKU_REMOVE_ADS_ALL_GAMES, "OnButtonAllGameClicked");
		Assert.Equal(K("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME"), Content());
		Assert.True(Acc.IsSubscribeUser);
		// A first-launch restart on the same device shows the offer again, and restore then
		// answers that the player is already ad-free.
		Launch(true, Application.persistentDataPath);
		Assert.NotNull(World.Top<DialogDorbetorForever>());
		Tap("OnButtonRestorePurchaseClicked");
		Assert.Equal(K("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY"), Title());
	}
}
