/*
 * Checks the main menu's ad flows by booting a fresh world, moving the host clock forward and
 * counting the host's report lines that contain a given text. Each test starts with Launch, which
 * marks the start as a later one and sets the open count, then drives ads through the scene, the
 * ads manager or taps. Host.TakeReports is called before each measured wait, so the counts cover
 * only that wait. Localized texts are compared through K, so the asserts follow the loaded
 * language table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyClasses;
using OnePF;
using UnityEngine;
using Xunit;

public class AdsTests
{
	/// <summary>
	/// The cast fails once a scene other than the main menu is current, so this is used only while
	/// the menu is loaded.
	/// </summary>
	static MainMenuScene Menu => (MainMenuScene)World.Scene;

	static AdsManager Ads => World.Core<AdsManager>();

	static string K(string key) => MyLocalizationManager.LoadKey(key);

	// A start that is not the first launch; opens: the app opens counted before this one (0: no
	// cross-promotion, whose dismiss offers the newsletter over the menu).
	static void Launch(int opens = 0, Action setup = null)
	{
		// The prefs are written in the callback given to Boot, so they are in place for the start
		// being booted.
		World.Boot(() =>
		{
			PlayerPrefs.SetInt("key_first_time_launch_game", 0);
			PlayerPrefs.SetInt("key_app_open_count", opens);
			setup?.Invoke();
		});
	}

	/// <summary>
	/// Matches the text anywhere in a line, so a short text such as "shown" counts the shown
	/// reports of every ad kind.
	/// </summary>
	static int Count(List<string> reports, string text) => reports.Count(l => l.Contains(text));

	[Fact]
	public void OfflineInterstitialRetriedUntilAttemptsRunOutThenFailureDialogDismisses()
	{
		// Going offline inside setup makes every ad request of this start fail, including those
		// made during the three-second settle.
		Launch(0, () => Host.Online = false);
		Host.Wait(3f);
		// Drops the boot's reports, so the count below sees only the new-game request and its
		// retries.
		Host.TakeReports();
		Menu.ShowNewGameInterstitialAd();
		Host.Wait(1f);
		// The foreground request and three retries.
		Assert.Equal(4, Count(Host.TakeReports(), "interstitial request failed"));
		DialogLoading loading = World.Top<DialogLoading>();
		Assert.Equal(K("_DIALOG_ADS_LOADING_FAILED"), loading.txtTitle.text);
		Assert.True(loading.btnDone.activeSelf);
		Assert.True(World.Tap("OnButtonClicked"));
		Host.Wait(1f);
		// Unity's overloaded == makes a destroyed component compare equal to null, so this checks
		// that Done destroyed the dialog.
		Assert.True(loading == null);
		Assert.Equal("Loading", Host.CurrentScene);
	}

	[Fact]
	public void ForegroundInterstitialTimesOutAfterTenSeconds()
	{
		Launch();
		// With the loaded event cleared, the load never completes, so only the timeout can end the
		// dialog.
		MoPubManager.onInterstitialLoadedEvent = null;
		Host.Wait(1f);
		Ads.interstitialReloadAttempts = 3;
		Ads.LoadInterstitialInForeground(true);
		DialogLoading loading = World.Top<DialogLoading>();
		// 9.5 s is just under the ten-second limit, so the dialog must still be loading; the next
		// second crosses it.
		Host.Wait(9.5f);
		Assert.Equal(K("_DIALOG_ADS_LOADING"), loading.txtTitle.text);
		Assert.False(loading.btnDone.activeSelf);
		Host.TakeReports();
		Host.Wait(1f);
		// The timeout gives up at once: no retry.
		Assert.Equal(0, Count(Host.TakeReports(), "[MoPub] interstitial"));
		Assert.Equal(K("_DIALOG_ADS_LOADING_FAILED"), loading.txtTitle.text);
		Assert.True(loading.btnDone.activeSelf);
	}

	[Fact]
	public void BannerRefreshShownInForegroundOnlyForPlayersWithAds()
	{
		Launch();
		Host.Wait(1f);
		Host.TakeReports();
		Host.Wait(10f);
		// A ten-second wait covers one banner refresh of the menu in the foreground.
		Assert.Equal(1, Count(Host.TakeReports(), "[NativeAd] index 0 shown"));
		Assert.True(Menu.isShowingNativeBanner);
		// A dialog covers the menu: the next refresh loads but doesn't show.
		Assert.True(World.Tap("OnBtnSettingsClicked"));
		Host.Wait(10f);
		List<string> reports = Host.TakeReports();
		Assert.Equal(1, Count(reports, "[NativeAd] index 0 loaded"));
		Assert.Equal(0, Count(reports, "shown"));
		Assert.False(Menu.isShowingNativeBanner);
		// Nor under an open web page.
		World.Tap("OnCloseClicked");
		World.Tap("OnBtnNewsClicked");
		Host.TakeReports();
		Host.Wait(10f);
		Assert.Equal(0, Count(Host.TakeReports(), "shown"));
		// An ad-free player (bought through the store) gets no banner on refresh.
		Launch();
		Host.Wait(1f);
		// Buying needs a signed-in account and a store item marked paid; the two confirm taps
		// close the success dialog and the one after it.
		ServicesManager.Instance.SignIn(null, false);
		OpenIAB.MarkPaid(IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		Host.Wait(0.5f);
		Menu.RemoveAdsThisGame();
		Host.Wait(0.5f);
		World.Tap("OnConfirmClicked");
		Host.Wait(0.5f);
		World.Tap("OnConfirmClicked");
		Assert.True(AccountManager.Instance.IsNoAdsVersion);
		// Checked so that the missing banner comes from the ad-free role, not from a dialog
		// covering the menu.
		Assert.True(Menu.IsForeground);
		Host.TakeReports();
		Host.Wait(10f);
		Assert.Equal(0, Count(Host.TakeReports(), "shown"));
		Assert.False(Menu.isShowingNativeBanner);
	}

	[Fact]
	public void CrossPromotionOnlyFromSecondOpenAndItsDismissOffersNewsletter()
	{
		// With zero earlier opens no cross-promotion shows and so no newsletter offer; one earlier
		// open makes the next start the second.
		Launch(0);
		Host.Wait(2f);
		Assert.Equal(0, Count(Host.TakeReports(), "interstitial main_menu shown"));
		Assert.Null(World.Top<DialogSubscribeNews>());
		Launch(1);
		Host.Wait(2f);
		List<string> reports = Host.TakeReports();
		Assert.Equal(1, Count(reports, "interstitial main_menu shown"));
		Assert.Equal(1, Count(reports, "interstitial main_menu closed"));
		Assert.NotNull(World.Top<DialogSubscribeNews>());
		Assert.False(Ads.isInMoreGamesPhase || Ads.isShowingNativeMoreGamesScreen);
	}

	[Fact]
	public void RewardedVideoRewardFiresOnce()
	{
		Launch();
		Host.Wait(1f);
		int rewards = 0;
		// The handler stays attached to the ads manager, which is why rewards is reset before the
		// second half.
		Ads.onActionRewardedVideoFyberReceivedRewardEvent += s => rewards++;
		Ads.LoadFyberRewardVideoInForeground();
		Assert.NotNull(World.Top<DialogLoading>());
		// Long enough for the foreground load, the video and its close, after which no loading
		// dialog may remain.
		Host.Wait(12f);
		Assert.Equal(1, rewards);
		Assert.False(Ads.IsShowingFyberRewardVideo);
		Assert.Null(World.Top<DialogLoading>());
		// A slow offline answer: the load times out, then fails too; OK still rewards once.
		rewards = 0;
		Host.Online = false;
		// An 11-second answer comes after the load has timed out, so both the timeout and the
		// offline failure reach the dialog; one reward is still expected after OK.
		FyberPlugin.RewardedVideoRequester.AnswerSeconds = 11f;
		Ads.LoadFyberRewardVideoInForeground();
		Host.Wait(12f);
		Assert.Equal(K("_DIALOG_ADS_LOADING_FAILED"), World.Top<DialogLoading>().txtTitle.text);
		Assert.True(World.Tap("OnButtonClicked"));
		Assert.Equal(1, rewards);
	}
}
