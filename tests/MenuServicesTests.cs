/*
 * Drives the main menu's service buttons: invite, leaderboard, contact mail, the news and feedback
 * pages, newsletter sign-up, the back key and the update prompt. Menu boots a returning player
 * with social networks allowed and stores appOpen - 1 as the earlier open count, so the argument
 * is the number of this open; it then waits 0.6 s and drops the boot's reports. Reported consumes
 * what it reads, so each check must follow its action and come before the next one. The newsletter
 * test runs a local MailChimp server and stops it in finally.
 */
using System;
using System.Linq;
using MyClasses;
using UnityEngine;
using Xunit;

public class MenuServicesTests
{
	// A returning player (no first-launch offer), opening the app for the given time.
	static MainMenuScene Menu(int appOpen = 1, Action setup = null)
	{
		World.Boot(() =>
		{
			AgeGateGG.FirstTimeLauchGame = false;
			AgeGatePolicy.IsSocialNetworksAvailable = true;
			PlayerPrefs.SetInt("key_app_open_count", appOpen - 1);
			setup?.Invoke();
		});
		Host.Wait(0.6f);
		Host.TakeReports();
		return (MainMenuScene)World.Scene;
	}

	static bool Reported(string text)
	{
		return Host.TakeReports().Any(l => l.Contains(text));
	}

	static void Back()
	{
		Host.PressKey(KeyCode.Escape);
		// One step lets the key press be handled before the caller asserts.
		Host.Step();
	}

	static string Key(string key)
	{
		return MyLocalizationManager.LoadKey(key);
	}

	[Fact]
	public void SettingsInvite_SendsTheFacebookInviteWithTheConfiguredLink()
	{
		Menu();
		World.Tap("OnBtnSettingsClicked");
		DialogSettings settings = World.Top<DialogSettings>();
		Assert.True(settings.btnInvite.activeSelf);
		World.Tap("OnBtnInviteClicked");
		// The expected line is built from the configured link and image, so the invite must send
		// exactly those values.
		Assert.True(Reported("[Facebook] app invite " + GameConfigs.facebookAppLinkURL + " image " + GameConfigs.facebookAppImageURL + " sent"));
	}

	[Fact]
	public void Leaderboard_SignsInWhenSignedInBefore_ElseAsksFirst_OfflineRetries()
	{
		// The pref marks a player who signed in before. Offline, the social tap first shows the
		// no-internet dialog, and its confirm, tapped once back online, goes on to the
		// leaderboard.
		Menu(1, () => PlayerPrefs.SetInt("key_signed_in_before", 1));
		Host.Online = false;
		World.Tap("OnBtnSocialClicked");
		Assert.Equal(Key("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED"), World.Top<DialogConfirmation>().txtContent.text);
		Host.Online = true;
		World.Tap("OnConfirmClicked");
		Host.Wait(0.3f);
		Assert.True(Reported("[PlayGames] leaderboard UI shown"));
		// A fresh boot without the pref asks to sign in first; Yes signs in and sets
		// hasSignedInBefore, after which the next tap opens the leaderboard directly.
		Menu();
		World.Tap("OnBtnSocialClicked");
		Assert.Equal(Key("_DIALOG_TITLE_SIGN_IN_REQUIRED"), World.Top<Dialog2Buttons>().txtTitle.text);
		World.Tap("OnYesClicked");
		Host.Wait(0.3f);
		Assert.True(ServicesManager.Instance.hasSignedInBefore && AccountManager.Instance.IsAuthenticated);
		World.Tap("OnBtnSocialClicked");
		Assert.True(Reported("[PlayGames] leaderboard UI shown"));
	}

	[Fact]
	public void ContactEmail_SendIsOnOnlyForAnAddressAndAMessage()
	{
		MainMenuScene scene = Menu();
		World.Tap("OnBtnEmailClicked");
		Host.Step();
		DialogSendMessage dialog = World.Top<DialogSendMessage>();
		Assert.False(dialog.btnSend.interactable);
		// An address without @ keeps Send off even when there is a message; clearing the message
		// later turns it off again.
		World.TypeInto("inputEmail", "player.example.com");
		World.TypeInto("inputMessage", "Hello");
		Assert.False(dialog.btnSend.interactable);
		World.TypeInto("inputEmail", "player@example.com");
		Assert.True(dialog.btnSend.interactable);
		World.TypeInto("inputMessage", "");
		Assert.False(dialog.btnSend.interactable);
		World.TypeInto("inputMessage", "Hello");
		Assert.True(dialog.btnSend.interactable);
		World.Tap("OnBtnSendClicked");
		// Sending must close the dialog and leave the menu in front.
		Assert.True(scene.IsForeground);
	}

	[Fact]
	public void NewsAndFeedbackPages_ShowLoadAndClose_OfflineRetries()
	{
		// Hiding the newsletter keeps its dialog off this fifth open, so the taps reach the news
		// button.
		MainMenuScene scene = Menu(5, () => DialogSubscribeNews.HideSubscribeDialog = true);
		Assert.True(scene.alertNews.activeSelf);
		Host.Online = false;
		World.Tap("OnBtnNewsClicked");
		// Offline, the page does not open; the confirm tap made after going online opens it and
		// clears the alert.
		Assert.False(scene.webviewNews.activeSelf);
		Host.Online = true;
		World.Tap("OnConfirmClicked");
		Assert.True(Reported("[WebView] show https://example.com/news"));
		Assert.True(scene.webviewNews.activeSelf && !scene.alertNews.activeSelf);
		GameObject icon = scene.webviewNews.transform.Find("IconLoading").gameObject;
		Assert.True(icon.activeSelf);
		// The loading icon is expected to be hidden 0.6 s after the page shows.
		Host.Wait(0.6f);
		Assert.False(icon.activeSelf);
		Back();
		Assert.False(scene.webviewNews.activeSelf);
		// The fifth open asks for a rating; "feedback" opens the contact page.
		World.Tap("OnBtnStartClicked");
		Assert.Equal(Key("_DIALOG_TITLE_RATE_US"), World.Top<Dialog2Buttons>().txtTitle.text);
		// Answering No to the rating prompt opens the contact page in the same web view.
		World.Tap("OnNoClicked");
		Assert.True(Reported("[WebView] show https://example.com/contact"));
		Assert.True(scene.webviewNews.activeSelf);
	}

	[Fact]
	public void Newsletter_SubscribesThenShowsTheServersErrorTitleForADuplicate()
	{
		MailChimp.MailChimpServer server = new MailChimp.MailChimpServer();
		Menu(3);
		// The port is taken from the configured URL with the list ID filled in, and the server is
		// given the configured user and key.
		server.Start(new Uri(string.Format(GameConfigs.mailChimpURL, GameConfigs.mailChimpListID)).Port, GameConfigs.mailChimpUser, GameConfigs.mailChimpApiKey);
		try
		{
			// A unique address, so that only the second subscription in this test is a duplicate.
			string email = "p" + Guid.NewGuid().ToString("N") + "@example.com";
			DialogSubscribeNews dialog = Subscribe(email);
			Assert.True(DialogSubscribeNews.HideSubscribeDialog);
			Host.Step();
			Assert.Null(World.Top<DialogSubscribeNews>());
			// A new boot offers the dialog again; the same address then gets the server's error
			// title, and the dialog stays on top.
			Menu(3);
			dialog = Subscribe(email);
			Assert.Equal("Member Exists", dialog.txtError.text);
			Assert.Same(dialog, World.Top<DialogSubscribeNews>());
		}
		finally
		{
			server.Stop();
		}
	}

	static DialogSubscribeNews Subscribe(string email)
	{
		// From the third open, the cross promotion's dismissal offers the newsletter.
		DialogSubscribeNews dialog = World.Top<DialogSubscribeNews>();
		World.Tap("OnSubscribeClicked");
		// Subscribing with an empty field shows the empty-email error.
		Assert.Equal(Key("_SUBSCRIBE_EMPTY_EMAIL"), dialog.txtError.text);
		World.TypeInto("inputEmail", email);
		World.Tap("OnSubscribeClicked");
		Assert.NotNull(World.Top<DialogLoading>());
		// Polls for up to 400 steps with 5 ms sleeps, because the local server answers in real
		// time rather than in host time.
		for (int i = 0; i < 400 && World.Top<DialogLoading>() != null; i++)
		{
			Host.Step();
			System.Threading.Thread.Sleep(5);
		}
		Assert.Null(World.Top<DialogLoading>());
		return dialog;
	}

	[Fact]
	public void BackKey_AsksBeforeExiting_ClosesTheTopDialog_YesKillsTheProcess()
	{
		MainMenuScene scene = Menu();
		// The first back asks to exit, the second closes that question, the third asks again, and
		// Yes ends the process.
		Back();
		Assert.Equal(Key("_DIALOG_TITLE_EXIT_GAME"), World.Top<Dialog2Buttons>().txtTitle.text);
		Back();
		Assert.True(scene.IsForeground);
		Back();
		World.Tap("OnYesClicked");
		Assert.True(Reported("[Android] killProcess"));
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void NewVersion_FlaggedOnlyWhenTheServersIsHigher_PromptOpensTheStore_BackQuits()
	{
		Menu();
		// An equal version does not count as newer: the flag stays 0 and no prompt opens.
		CaldeZa.PhoenixSDK.NewestClientVersion = GameConfigs.GameClientVersion;
		AccountManager.Instance.LoadNewsUpdate();
		Host.Wait(0.2f);
		Assert.Equal(0, PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0));
		Assert.True(World.Scene.IsForeground);
		CaldeZa.PhoenixSDK.NewestClientVersion = GameConfigs.GameClientVersion + 1;
		AccountManager.Instance.LoadNewsUpdate();
		Host.Wait(0.2f);
		Assert.Equal(1, PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0));
		Assert.Equal(Key("_DIALOG_TITLE_NEW_VERSION"), World.Top<DialogConfirmation>().txtTitle.text);
		World.Tap("OnConfirmClicked");
		Assert.True(Reported("[Application] open URL https://store.example.com/"));
		Host.Wait(0.2f);
		// The prompt stays open after the store page opens, and back on it quits the app.
		Assert.NotNull(World.Top<DialogConfirmation>());
		Back();
		Assert.True(Reported("[Application] quit"));
	}

	[Fact]
	public void BackKey_ClosesAnOpenPageBeforeTheDialogUnderIt()
	{
		MainMenuScene scene = Menu();
		World.Tap("OnBtnSettingsClicked");
		// Called directly to open the page over the settings dialog; back then closes the page
		// first and the dialog only on the next press.
		scene.OnBtnNewsClicked(null);
		Back();
		Assert.False(scene.webviewNews.activeSelf);
		Assert.NotNull(World.Top<DialogSettings>());
		Back();
		Assert.True(scene.IsForeground);
	}
}
