/*
 * Checks what a boot builds and what the menu does on its first taps. The first test clears the
 * config flag, boots, then uses reflection to resolve each manager type from the container and to
 * read every field marked Inject on the menu and its base classes. LaterLaunch boots with the
 * first-launch flag off and sets the network state only after the menu has settled, so the start
 * taps see that state. Scene names and report lines are read from the host after stepping frames.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zenject;

public class BootTests
{
	// A later launch on a device whose first-launch offer was already shown.
	static MainMenuScene LaterLaunch(bool online)
	{
		World.Boot(() => AgeGateGG.FirstTimeLauchGame = false);
		Host.Wait(1.5f);
		// No offer dialog may be open, so the following taps reach the menu itself.
		Assert.Null(World.Top<BaseGameDialog>());
		Host.Online = online;
		Host.TakeReports();
		return (MainMenuScene)World.Scene;
	}

	[Fact]
	public void BootBuildsOneGameCoreInjectsTheMenuAndOffersPremiumOnFirstLaunchOnly()
	{
		// Cleared first, so the assert below shows that the boot loaded the config itself.
		GameConfigs.configLoaded = false;
		World.Boot();
		Assert.True(GameConfigs.configLoaded);
		GameObject core = GameObject.Find("GameCore(Clone)");
		Assert.NotNull(core);
		// The object found must be an instantiated clone, not the prefab.
		Assert.NotSame(World.GameCorePrefab, core);
		// Resolve<T>() is looked up once and made generic for each type, since the types are only
		// known at run time inside the loop.
		MethodInfo resolve = typeof(DiContainer).GetMethod("Resolve", Type.EmptyTypes);
		foreach (Type type in new Type[] { typeof(NetworkManager), typeof(AccountManager), typeof(GameManager), typeof(ISceneController),
			typeof(AudioController), typeof(AdsManager), typeof(AnalyticsManager), typeof(GameInputController), typeof(CaldeZa.PhoenixSDK),
			typeof(SaveManager), typeof(CloudSaveManager), typeof(FacebookManager), typeof(WebviewManager), typeof(IAPManager),
			typeof(PushNotificationManager) })
		{
			Component bound = (Component)resolve.MakeGenericMethod(type).Invoke(World.Container, null);
			// Every binding must be a component on that one clone.
			Assert.Same(core, bound.gameObject);
		}
		Assert.Same(NetworkManager.Instance, core.GetComponent<NetworkManager>());
		Assert.Same(AccountManager.Instance, core.GetComponent<AccountManager>());
		MainMenuScene menu = (MainMenuScene)World.Scene;
		// Walks from MainMenuScene up to, but not including, MonoBehaviour; DeclaredOnly keeps
		// each field to the class that declares it, so none is checked twice.
		for (Type type = typeof(MainMenuScene); type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsDefined(typeof(InjectAttribute), true))
				{
					Assert.True(field.GetValue(menu) != null, field.Name + " not injected");
				}
			}
		}
		Assert.Null(World.Top<BaseGameDialog>());
		// The premium offer is expected 1.5 s after a first-launch boot, with the flag already
		// cleared.
		Host.Wait(1.5f);
		Assert.NotNull(World.Top<DialogDorbetorForever>());
		Assert.False(AgeGateGG.FirstTimeLauchGame);
		// Push, allowed by the first launch, gets the menu's topics three seconds after its start.
		Host.Wait(1.6f);
		Assert.Contains("[Firebase] subscribed to topic free_users", Host.TakeReports());
		LaterLaunch(true);
	}

	[Fact]
	public void StartOnlineShowsAndClosesAnInterstitialBeforeLoading()
	{
		MainMenuScene menu = LaterLaunch(true);
		Assert.True(World.Tap("OnBtnStartClicked"));
		List<string> seen = new List<string>();
		// Steps one frame at a time, collecting reports, until the scene changes or 100 frames
		// pass, so the order of shown and closed can be checked.
		for (int frame = 0; frame < 100 && Host.CurrentScene == "MainMenu"; frame++)
		{
			Host.Step();
			seen.AddRange(Host.TakeReports());
		}
		Assert.Equal("Loading", Host.CurrentScene);
		int shown = seen.IndexOf("[MoPub] interstitial shown");
		// On failure the message prints every collected line.
		Assert.True(shown >= 0 && seen.IndexOf("[MoPub] interstitial closed") > shown, string.Join("\n", seen));
	}

	[Fact]
	public void StartOfflineGoesStraightToLoading()
	{
		LaterLaunch(false);
		Assert.True(World.Tap("OnBtnStartClicked"));
		Host.Step();
		Assert.Equal("Loading", Host.CurrentScene);
		Assert.DoesNotContain(Host.TakeReports(), line => line.Contains("interstitial shown"));
	}

	[Fact]
	public void DismissingRateUsContinuesToTheStartGameDialogOnce()
	{
		// Four earlier opens make this the fifth.
		World.Boot(() => { AgeGateGG.FirstTimeLauchGame = false; PlayerPrefs.SetInt("key_app_open_count", 4); });
		Host.Wait(1.5f);
		// The fifth open: the cross-promotion's dismiss offers the newsletter first.
		World.Tap("OnCloseClicked");
		// A save in slot 1 makes the start tap lead on to the start-game dialog once the rating
		// prompt is dismissed.
		GameSave.Instance.Save(1, new byte[] { 1 });
		Assert.True(World.Tap("OnBtnStartClicked"));
		Assert.NotNull(World.Top<Dialog2Buttons>());
		Host.PressKey(KeyCode.Escape);
		Host.Wait(0.5f);
		// Escape must close the rating prompt and leave exactly one dialog, the start-game one.
		Assert.Single(World.Scene.dialogStack);
		Assert.NotNull(World.Top<DialogStartGame>());
	}
}
