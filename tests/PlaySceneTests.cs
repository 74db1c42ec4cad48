/*
 * Checks the play scene: starting into the emulated machine, the pause menu, local and cloud
 * saves, score reports, reading the high score, and rewind. Play boots, loads the Loading scene
 * directly, steps one frame and returns the PlayGameScene. PaidPlay instead takes a signed-in
 * player through buying the one-game item and starting, which is the case these tests use for
 * offline and syncing saves. Machine state is set and read directly in RAM and the frame counter,
 * and outcomes come from host reports such as "state saved", which Count consumes.
 */
using System.Linq;
using MyClasses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlaySceneTests
{
	static PlayGameScene Play()
	{
		World.Boot();
		SceneManager.LoadScene("Loading");
		Host.Step();
		Host.TakeReports();
		return (PlayGameScene)World.Scene;
	}

	static DialogPause Pause(PlayGameScene scene)
	{
		scene.OnPauseClicked();
		Host.Step();
		return World.Top<DialogPause>();
	}

	static int Count(string text)
	{
		return Host.TakeReports().Count(l => l.Contains(text));
	}

	static void SetScore(PlayGameScene scene, params byte[] bytes)
	{
		// Copies the bytes to the configured high-score address, the first byte at the lowest
		// address.
		bytes.CopyTo(scene.phoenixManager.Machine.RAM, (int)GameConfigs.hiScoreAddress);
	}

	[Fact]
	public void StartOffline_LeadsIntoTheGame_FramesReachTheTexture()
	{
		World.Boot();
		Host.Online = false;
		World.Tap("OnBtnStartClicked");
		Host.Step();
		Assert.Equal("Loading", Host.CurrentScene);
		PhoenixManager phoenix = ((PlayGameScene)World.Scene).phoenixManager;
		Host.Wait(0.25f);
		Texture2D texture = phoenix.ScreenTexture;
		byte[] data = texture.GetRawTextureData();
		int frame = phoenix.Machine.FrameCount;
		// One texture apply is expected for each emulated frame.
		Assert.True(frame > 0 && texture.ApplyCount == frame);
		// The 224 rows land in the last rows of the 512x256 texture, 4 bytes a pixel.
		int last = (texture.height - 1) * texture.width * 4;
		// The last row's first pixel holds the low byte of the frame count and opaque alpha, while
		// the row just above the machine's rows has zero alpha.
		Assert.Equal(frame & 0xFF, data[last]);
		Assert.Equal(0xFF, data[last + 3]);
		Assert.Equal(0, data[(texture.height - GenesisHeight - 1) * texture.width * 4 + 3]);
	}

	const int GenesisHeight = Phoenix.Machine.GenesisMachine.HEIGHT;

	[Fact]
	public void PauseSave_SavesClosesAndLocksRepeatsForOneSecond()
	{
		PlayGameScene scene = Play();
		DialogPause pause = Pause(scene);
		Assert.True(scene.phoenixManager.Machine.Paused);
		pause.OnSaveClicked();
		// The second tap at the same moment is ignored: one save, after which the pause closes and
		// the machine runs again.
		pause.OnSaveClicked();
		Assert.Equal(1, Count("state saved"));
		Assert.NotEqual(0, GameSave.Instance.GetSlotModifyTime(0));
		Assert.True(scene.IsForeground);
		Assert.False(scene.phoenixManager.Machine.Paused);
		// At 0.9 s the lock still holds; 0.2 s more passes one second and saving works again.
		Host.Wait(0.9f);
		pause.OnSaveClicked();
		Assert.Equal(0, Count("state saved"));
		Host.Wait(0.2f);
		pause.OnSaveClicked();
		Assert.Equal(1, Count("state saved"));
	}

	// A signed-in player who bought the one-game item, then started a game.
	static PlayGameScene PaidPlay()
	{
		World.Boot(() => AgeGateGG.FirstTimeLauchGame = false);
		Host.Wait(1.5f);
		ServicesManager.Instance.SignIn(null, false);
		Host.Wait(0.5f);
		OnePF.OpenIAB.MarkPaid(IAPManager.SKU_REMOVE_ADS_THIS_GAME);
		foreach (string button in new[] { "OnNoAdsButtonClicked", "OnButtonThisGameClicked", "OnConfirmClicked", "OnConfirmClicked", "OnBtnStartClicked" })
		{
			Assert.True(World.Tap(button), button);
			Host.Wait(0.5f);
		}
		Assert.True(AccountManager.Instance.IsPaidUser);
		Host.TakeReports();
		return (PlayGameScene)World.Scene;
	}

	static void SaveFromPause()
	{
		World.Tap("OnPauseClicked");
		World.Tap("OnSaveClicked");
	}

	static void BackToMenu()
	{
		World.Tap("OnPauseClicked");
		World.Tap("OnMainClicked");
		Host.Wait(0.5f);
	}

	[Fact]
	public void FreeSaveOffline_IsOfferedByTheNextStart_ContinueRestoresIt()
	{
		World.Boot(() => AgeGateGG.FirstTimeLauchGame = false);
		Host.Online = false;
		World.Tap("OnBtnStartClicked");
		Host.Step();
		((PlayGameScene)World.Scene).phoenixManager.Machine.RAM[7] = 42;
		SaveFromPause();
		BackToMenu();
		World.Tap("OnBtnStartClicked");
		Assert.NotNull(World.Top<DialogStartGame>());
		World.Tap("OnContinueClicked", "0");
		Host.Step();
		Assert.Equal(42, ((PlayGameScene)World.Scene).phoenixManager.Machine.RAM[7]);
	}

	[Fact]
	public void PaidSaveOffline_IsResumedAtStart_ThenMovedToASlotAndTheCloudOnceOnline()
	{
		PlayGameScene scene = PaidPlay();
		scene.phoenixManager.Machine.RAM[7] = 42;
		Host.Online = false;
		SaveFromPause();
		// Offline, the paid save fills no counted slot; the next start offers to resume it
		// instead.
		Assert.Equal(0, GameSave.Instance.CountSave);
		BackToMenu();
		World.Tap("OnBtnStartClicked");
		Assert.Equal(LoadKey("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET"), World.Top<Dialog2Buttons>().txtTitle.text);
		World.Tap("OnYesClicked");
		Host.Step();
		Assert.Equal(42, ((PlayGameScene)World.Scene).phoenixManager.Machine.RAM[7]);
		// Resuming used the local save up; a new one made offline is offered for upload once online.
		SaveFromPause();
		BackToMenu();
		Assert.True(World.Scene.IsForeground);
		Host.Online = true;
		Host.Step();
		Assert.Equal(LoadKey("_DIALOG_TITLE_CONNECTION_DETECTED"), World.Top<Dialog2Buttons>().txtTitle.text);
		World.Tap("OnYesClicked");
		World.Tap("OnSlotClicked", "1");
		// The chosen slot 1 keeps the save, and the local save at slot -1 is gone.
		Host.Wait(2.5f);
		Assert.Equal(1, Count("slot 1: 65536 bytes kept"));
		Assert.NotEqual(0, GameSave.Instance.GetSlotModifyTime(1));
		Assert.Null(GameSave.Instance.Load(GameSave.Instance.GetSlotPath(-1)));
		Assert.True(World.Scene.IsForeground);
	}

	[Fact]
	public void SaveDuringACloudSync_WaitsThenSaves_OrOffersRetryAndTheSaveDialog_OfflineIsAnError()
	{
		PaidPlay();
		// A save tapped while the first one uploads waits for the server's answer, then saves.
		SaveFromPause();
		Assert.Equal(1, Count("state saved"));
		// This save comes while the first one uploads, so the syncing dialog shows, and nothing is
		// saved until the upload ends between 1.5 and 2.1 s later.
		SaveFromPause();
		Assert.Equal(LoadKey("_DIALOG_SAVE_SYNCING"), World.Top<DialogLoading>().txtTitle.text);
		Host.Wait(1.5f);
		Assert.Equal(0, Count("state saved"));
		Host.Wait(0.6f);
		Assert.Equal(1, Count("state saved"));
		Assert.True(World.Scene.IsForeground);
		// An upload slower than 15 s: "try again" waits again, "continue" opens the save dialog.
		CaldeZa.PhoenixSDK.SaveUploadSeconds = 40f;
		// The retried save's own upload ends first.
		Host.Wait(2.5f);
		SaveFromPause();
		SaveFromPause();
		// 14.5 s stays inside the 15 s wait; one more second brings the timeout prompt.
		Host.Wait(14.5f, 0.5f);
		Assert.NotNull(World.Top<DialogLoading>());
		Host.Wait(1f, 0.5f);
		Assert.Equal(LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT"), World.Top<Dialog2Buttons>().txtTitle.text);
		// Try again waits another 15 s; No then opens the save dialog, and slot 2 saves at once.
		World.Tap("OnYesClicked");
		Assert.NotNull(World.Top<DialogLoading>());
		Host.Wait(15.5f, 0.5f);
		World.Tap("OnNoClicked");
		Assert.Equal(LoadKey("_DIALOG_TITLE_SAVE_GAME"), World.Top<DialogSaveLoad>().txtTitle.text);
		Host.TakeReports();
		World.Tap("OnSlotClicked", "2");
		Assert.Equal(1, Count("state saved"));
		Assert.NotEqual(0, GameSave.Instance.GetSlotModifyTime(2));
		Assert.True(World.Scene.IsForeground);
		// Error: the connection drops while waiting.
		SaveFromPause();
		// Losing the connection during the wait shows the error prompt, and nothing is saved.
		Host.Online = false;
		Host.Step();
		Assert.Equal(LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR"), World.Top<Dialog2Buttons>().txtTitle.text);
		Assert.Equal(0, Count("state saved"));
	}

	[Fact]
	public void PauseResumeAndMain_ResumeTheMachineOrReturnToTheMenu()
	{
		PlayGameScene scene = Play();
		DialogPause pause = Pause(scene);
		int frame = scene.phoenixManager.Machine.FrameCount;
		Host.Wait(0.5f);
		// While paused, no frames advance.
		Assert.Equal(frame, scene.phoenixManager.Machine.FrameCount);
		pause.OnResumeClicked();
		Host.Step();
		Assert.True(scene.IsForeground);
		Assert.True(scene.phoenixManager.Machine.FrameCount > frame);
		// A refresh whose ad failed offline leaves no handler behind the closed menu: the ad
		// preloaded at resume is not shown in the game.
		pause = Pause(scene);
		Host.Online = false;
		Host.Wait(10.1f);
		Host.Online = true;
		pause.OnResumeClicked();
		Host.Wait(0.5f);
		Assert.Equal(0, Count("index 1 shown"));
		Pause(scene).OnMainClicked();
		Host.Step();
		Assert.Equal("MainMenu", Host.CurrentScene);
		Assert.IsType<MainMenuScene>(World.Scene);
		// Nor behind the menu left after its refresh failed offline: the pause menu shows its ad.
		Host.Online = false;
		Host.Wait(10.1f);
		World.Tap("OnButtonFreePlayClicked");
		World.Tap("OnBtnStartClicked");
		Host.Online = true;
		Host.Step();
		Assert.Equal("Loading", Host.CurrentScene);
		Pause((PlayGameScene)World.Scene);
		Host.Wait(1f);
		Host.TakeReports();
		Host.Wait(9.5f);
		Assert.Equal(1, Count("index 1 shown"));
	}

	[Fact]
	public void OpeningPause_ReportsTheScoreOnlyWhenSignedInAndAboveTheBest()
	{
		PlayGameScene scene = Play();
		// With BCD bytes 00 00 50 00 the score reads 5000; not yet signed in, so nothing is
		// reported.
		SetScore(scene, 0, 0, 0x50, 0x00);
		Pause(scene).OnResumeClicked();
		Host.Wait(1.1f);
		Assert.Equal(0, Count("report score"));
		ServicesManager.Instance.SignIn(null, true);
		Host.Wait(0.2f);
		// Signed in with a best of 5000, an equal score is not reported.
		ServicesManager.MyHighScore = 5000;
		Pause(scene).OnResumeClicked();
		Host.Wait(1.1f);
		Assert.Equal(0, Count("report score"));
		// Bytes 00 00 50 01 read 5001, above the best, so opening the pause reports it and raises
		// the stored best.
		SetScore(scene, 0, 0, 0x50, 0x01);
		Pause(scene);
		Host.Step();
		Assert.Equal(1, Count("report score 5001"));
		Assert.Equal(5001, ServicesManager.MyHighScore);
	}

	[Fact]
	public void GenesisHighScore_ReadsBcdOrBinaryAtTheConfiguredAddress()
	{
		PlayGameScene scene = Play();
		SetScore(scene, 0x00, 0x12, 0x34, 0x56);
		bool configured = GameConfigs.isDecimal;
		try
		{
			GameConfigs.isDecimal = true;
			// Bytes 00 12 34 56 read most significant first give 123456 as BCD and 0x123456 as
			// binary.
			Assert.Equal(123456, scene.GetGenesisHighScore());
			GameConfigs.isDecimal = false;
			Assert.Equal(0x123456, scene.GetGenesisHighScore());
		}
		finally
		{
			GameConfigs.isDecimal = configured;
		}
	}

	[Fact]
	public void Rewind_WaitsForTheCountdown_RewardResetsIt_NoResumes()
	{
		PlayGameScene scene = Play();
		DialogRewind rewind = scene.phoenixManager.dialogRewind;
		// At 9.5 s the countdown is still running, so a click neither pauses nor opens the popup;
		// 0.6 s later the button reads time rewind and a click does both.
		Host.Wait(9.5f, 0.5f);
		rewind.OnClick();
		Assert.False(scene.phoenixManager.Machine.Paused);
		Assert.False(rewind.m_PopUp.gameObject.activeSelf);
		Host.Wait(0.6f);
		Assert.Equal("time\nrewind", rewind.m_TextCooldown.text);
		rewind.OnClick();
		Assert.True(scene.phoenixManager.Machine.Paused);
		Assert.Equal("Open", rewind.m_PopUp.PlayedState);
		// A video closed early gives no reward, but its loading dialog closes.
		FyberPlugin.Ad.WatchedToEnd = false;
		rewind.OnRewindYes();
		Host.Wait(2f);
		Assert.True(scene.IsForeground);
		Assert.Equal("Open", rewind.m_PopUp.PlayedState);
		Assert.Equal("time\nrewind", rewind.m_TextCooldown.text);
		FyberPlugin.Ad.WatchedToEnd = true;
		rewind.OnRewindYes();
		Host.Wait(2f);
		Assert.Equal("Close", rewind.m_PopUp.PlayedState);
		Assert.True(scene.IsForeground);
		// A video watched to the end closes the popup and restarts the countdown, shown as minutes
		// and seconds.
		Assert.StartsWith("00:0", rewind.m_TextCooldown.text);
		rewind.m_PopUp.Play("Idle");
		// During the countdown a click leaves the popup's state unchanged.
		rewind.OnClick();
		Assert.Equal("Idle", rewind.m_PopUp.PlayedState);
		Host.Wait(10f, 0.5f);
		rewind.OnClick();
		Assert.True(scene.phoenixManager.Machine.Paused);
		// No closes the popup and resumes the machine.
		rewind.OnRewindNo();
		Assert.Equal("Close", rewind.m_PopUp.PlayedState);
		Assert.False(scene.phoenixManager.Machine.Paused);
	}

	static string LoadKey(string key)
	{
		return MyLocalizationManager.LoadKey(key);
	}
}
