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
		Assert.True(frame > 0 && texture.ApplyCount == frame);
		// The 224 rows land in the last rows of the 512x256 texture, 4 bytes a pixel.
		int last = (texture.height - 1) * texture.width * 4;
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
		pause.OnSaveClicked();
		Assert.Equal(1, Count("state saved"));
		Assert.NotNull(GameSave.Instance.Load(GameSave.Instance.GetSlotPath(-1)));
		Assert.True(scene.IsForeground);
		Assert.False(scene.phoenixManager.Machine.Paused);
		Host.Wait(0.9f);
		pause.OnSaveClicked();
		Assert.Equal(0, Count("state saved"));
		Host.Wait(0.2f);
		pause.OnSaveClicked();
		Assert.Equal(1, Count("state saved"));
	}

	[Fact]
	public void SaveWhileSyncing_WaitsThenSavesOrOffersRetryAndSaveDialog()
	{
		PlayGameScene scene = Play();
		AccountManager account = AccountManager.Instance;
		DialogPause pause = Pause(scene);
		// Success: the wait ends when syncing ends, then the save runs.
		account.IsSaveSyncing = true;
		pause.OnSaveClicked();
		Assert.Equal(LoadKey("_DIALOG_SAVE_SYNCING"), World.Top<DialogLoading>().txtTitle.text);
		Host.Wait(1f);
		Assert.Equal(0, Count("state saved"));
		account.IsSaveSyncing = false;
		Host.Step();
		Assert.Equal(1, Count("state saved"));
		Assert.True(scene.IsForeground);
		// Timeout after 15 s: "try again" waits again, "continue" opens the save dialog.
		pause = Pause(scene);
		account.IsSaveSyncing = true;
		pause.OnSaveClicked();
		Host.Wait(14.5f, 0.5f);
		Assert.NotNull(World.Top<DialogLoading>());
		Host.Wait(1f, 0.5f);
		Assert.Equal(LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT"), World.Top<Dialog2Buttons>().txtTitle.text);
		World.Top<Dialog2Buttons>().OnYesClicked();
		Assert.NotNull(World.Top<DialogLoading>());
		Host.Wait(15.5f, 0.5f);
		World.Top<Dialog2Buttons>().OnNoClicked();
		Assert.False(account.IsSaveSyncing);
		Assert.Equal(LoadKey("_DIALOG_TITLE_SAVE_GAME"), World.Top<DialogSaveLoad>().txtTitle.text);
		World.Top<DialogSaveLoad>().OnCloseClicked();
		// Error: the connection drops while waiting.
		account.IsSaveSyncing = true;
		pause.OnSaveClicked();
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
		Assert.Equal(frame, scene.phoenixManager.Machine.FrameCount);
		pause.OnResumeClicked();
		Host.Step();
		Assert.True(scene.IsForeground);
		Assert.True(scene.phoenixManager.Machine.FrameCount > frame);
		Pause(scene).OnMainClicked();
		Host.Step();
		Assert.Equal("MainMenu", Host.CurrentScene);
		Assert.IsType<MainMenuScene>(World.Scene);
	}

	[Fact]
	public void OpeningPause_ReportsTheScoreOnlyWhenSignedInAndAboveTheBest()
	{
		PlayGameScene scene = Play();
		SetScore(scene, 0, 0, 0x50, 0x00);
		Pause(scene).OnResumeClicked();
		Host.Wait(1.1f);
		Assert.Equal(0, Count("report score"));
		ServicesManager.Instance.SignIn(null, true);
		Host.Wait(0.2f);
		ServicesManager.MyHighScore = 5000;
		Pause(scene).OnResumeClicked();
		Host.Wait(1.1f);
		Assert.Equal(0, Count("report score"));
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
		Host.Wait(9.5f, 0.5f);
		rewind.OnClick();
		Assert.False(scene.phoenixManager.Machine.Paused);
		Assert.False(rewind.m_PopUp.gameObject.activeSelf);
		Host.Wait(0.6f);
		Assert.Equal("time\nrewind", rewind.m_TextCooldown.text);
		rewind.OnClick();
		Assert.True(scene.phoenixManager.Machine.Paused);
		Assert.Equal("Open", rewind.m_PopUp.PlayedState);
		rewind.OnRewindYes();
		Host.Wait(2f);
		Assert.Equal("Close", rewind.m_PopUp.PlayedState);
		Assert.True(scene.IsForeground);
		Assert.StartsWith("00:0", rewind.m_TextCooldown.text);
		rewind.m_PopUp.Play("Idle");
		rewind.OnClick();
		Assert.Equal("Idle", rewind.m_PopUp.PlayedState);
		Host.Wait(10f, 0.5f);
		rewind.OnClick();
		Assert.True(scene.phoenixManager.Machine.Paused);
		rewind.OnRewindNo();
		Assert.Equal("Close", rewind.m_PopUp.PlayedState);
		Assert.False(scene.phoenixManager.Machine.Paused);
	}

	static string LoadKey(string key)
	{
		return MyLocalizationManager.LoadKey(key);
	}
}
