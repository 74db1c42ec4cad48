/*
 * Checks how GameConfigs reads the shipped Config.json beside the test binaries. Edits are made as
 * text: Set rewrites a key's value with a regex, and LoadEdited writes the edited text over the
 * real file, clears the statics the loader fills, runs the check, and in finally restores the file
 * and reloads, so a failing check still leaves the shipped config for the next test. The last test
 * covers how the video buffer's size is rounded and where frame rows land in the texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ConfigTests
{
	static readonly string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "Config.json");

	// Loads the shipped config with edit applied, restoring the file and the statics afterwards.
	static void LoadEdited(Func<string, string> edit, Action check)
	{
		string shipped = File.ReadAllText(path);
		try
		{
			File.WriteAllText(path, edit(shipped));
			GameConfigs.configLoaded = false;
			// Cleared so that the list the check reads holds only what this load adds.
			GameConfigs.actionModeList.Clear();
			check();
		}
		finally
		{
			File.WriteAllText(path, shipped);
			GameConfigs.actionModeList.Clear();
			GameConfigs.LoadConfig();
		}
	}

	static string Set(string text, string key, string json)
	{
		// Matches the key, a colon and one space, then the value up to the next comma or line end;
		// for example "k": 5, becomes "k": null, with json null. A value containing a comma would
		// be cut short.
		return Regex.Replace(text, "\"" + key + "\": [^,\\n]*", "\"" + key + "\": " + json);
	}

	[Fact]
	public void ShippedConfigLoadsItsValuesAndNotificationDelays()
	{
		GameConfigs.configLoaded = false;
		GameConfigs.actionModeList.Clear();
		World.Boot();
		Assert.True(GameConfigs.configLoaded);
		Assert.Equal("ArcadeClassic", GameConfigs.gameKey);
		Assert.Equal(61440u, GameConfigs.hiScoreAddress);
		Assert.True(GameConfigs.isDecimal);
		Assert.True(GameConfigs.useDynamicStartButton);
		Assert.Equal(61696, GameConfigs.gameModeAddress);
		Assert.Equal(new List<int> { 1, 3, 5 }, GameConfigs.actionModeList);
		Assert.Equal("local-tapdaq-key", GameConfigs.iOS_tapdaq_clientKey);
		Assert.Equal("local-key", GameConfigs.mailChimpApiKey);
		Assert.Equal(100, GameConfigs.GameClientVersion);
		GameConfigs.LocalNotificationData[] n = GameConfigs.localNotificationData;
		Assert.Equal(new long[] { 86400, 10800, 172800, 259200, 432000, 604800, 1209600 }, Array.ConvertAll(n, d => d.delay));
		Assert.Equal((9, 30, 0), (n[0].hour, n[0].minute, n[0].second));
		Assert.Equal((19, 30, 0), (n[5].hour, n[5].minute, n[5].second));
		Assert.Equal("Arcade Classic", n[1].title);
		Assert.False(string.IsNullOrEmpty(n[1].content));
		Assert.NotEqual("_LOCAL_NOTIFICATION_2", n[1].content);
	}

	[Fact]
	public void DynamicStartButtonSkipsEmptyModesAndTurnsOffOnParseFailure()
	{
		World.Boot();
		// The empty entry between the semicolons is skipped, and an explicit null for the third
		// notification keeps that slot's default.
		LoadEdited(t => Set(Set(t, "actionModeList", "\"2;;4\""), "local_notification_3", "null"), () =>
		{
			GameConfigs.LoadConfig();
			Assert.True(GameConfigs.useDynamicStartButton);
			Assert.Equal(new List<int> { 2, 4 }, GameConfigs.actionModeList);
			// An explicit null keeps the slot's default.
			GameConfigs.LocalNotificationData d = GameConfigs.localNotificationData[2];
			Assert.Equal((0L, 17, 15, 0), (d.delay, d.hour, d.minute, d.second));
		});
		// The address given as a string still loads as 88, but the mode "x" fails to parse, which
		// empties the list and turns the dynamic button off while the load still completes.
		LoadEdited(t => Set(Set(t, "gameModeAddress", "\"88\""), "actionModeList", "\"2;x\""), () =>
		{
			GameConfigs.LoadConfig();
			Assert.True(GameConfigs.configLoaded);
			Assert.False(GameConfigs.useDynamicStartButton);
			Assert.Empty(GameConfigs.actionModeList);
			Assert.Equal(88, GameConfigs.gameModeAddress);
		});
	}

	[Fact]
	public void MissingRequiredKeyStopsTheLoadAndAMissingFileLoadsDefaults()
	{
		World.Boot();
		// Removes the seventh notification's line and its trailing comma, so the key is absent
		// rather than null; the load throws and configLoaded stays false.
		LoadEdited(t => Regex.Replace(t, "\\s*\"local_notification_7\": [^,\\n]*,", string.Empty), () =>
		{
			Assert.Throws<KeyNotFoundException>(() => GameConfigs.LoadConfig());
			Assert.False(GameConfigs.configLoaded);
		});
		// The unchanged edit only sets up the restore; the check deletes the file itself, and
		// every notification keeps its default.
		LoadEdited(t => t, () =>
		{
			File.Delete(path);
			GameConfigs.LoadConfig();
			Assert.True(GameConfigs.configLoaded);
			Assert.All(GameConfigs.localNotificationData, d => Assert.Equal((0L, 17), (d.delay, d.hour)));
		});
	}

	[Fact]
	public void VideoBuffersRoundUpAndRowsLandAtTheTextureBottom()
	{
		World.Boot();
		VideoOutputHandler video = new VideoOutputHandler();
		// Per the asserts, each side rounds up to a power of two: 160x144 and 256x256 both give
		// 256x256 at four bytes a pixel, and 320x224 gives 512x256.
		video.Link(new int[160 * 144], 160, 144);
		Assert.Equal(256 * 4 * 256, video.BUFFER.Length);
		video.Link(new int[256 * 256], 256, 256);
		Assert.Equal(256 * 4 * 256, video.BUFFER.Length);
		video.Resize(320, 224);
		Assert.Equal(320 * 224, video.DATA.Length);
		Assert.Equal(512 * 4 * 256, video.BUFFER.Length);
		int[] frame = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		video.Link(frame, 3, 3);
		Texture2D texture = new Texture2D(4, 4);
		// Traced in raw order, a 3x3 frame in a 4x4 texture leaves the first row zero and fills
		// rows one to three, each followed by one zero pixel; Buffer.BlockCopy reads the 64 raw
		// bytes back as 16 ints.
		video.UpdateTexture(texture);
		byte[] raw = texture.GetRawTextureData();
		int[] pixels = new int[16];
		Buffer.BlockCopy(raw, 0, pixels, 0, raw.Length);
		Assert.Equal(new int[] { 0, 0, 0, 0, 1, 2, 3, 0, 4, 5, 6, 0, 7, 8, 9, 0 }, pixels);
		Assert.Equal(1, texture.ApplyCount);
	}
}
