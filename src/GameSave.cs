using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saved games on disk under persistentDataPath/saves: slots 0 to 2, and slot -1 for the local
/// save kept while offline. The instance follows persistentDataPath when it changes.
/// </summary>
public class GameSave
{
	public const int SLOT_COUNT = 3;

	private static GameSave instance;

	private string root;

	public string CurFilePath { get; set; }

	public static GameSave Instance
	{
		get
		{
			if (instance == null || instance.root != Application.persistentDataPath)
			{
				instance = new GameSave();
				instance.root = Application.persistentDataPath;
			}
			return instance;
		}
	}

	/// <summary>
	/// Number of filled slots 0 to 2 (the local save is not counted).
	/// </summary>
	public int CountSave
	{
		get
		{
			int count = 0;
			for (int i = 0; i < SLOT_COUNT; i++)
			{
				if (File.Exists(GetSlotPath(i)))
				{
					count++;
				}
			}
			return count;
		}
	}

	public string GetSlotPath(int slot)
	{
		return Path.Combine(root, "saves", (slot < 0) ? "local.sav" : ("slot" + slot + ".sav"));
	}

	/// <summary>
	/// Last write time of the slot in Unix seconds, 0 for an empty slot.
	/// </summary>
	public long GetSlotModifyTime(int slot)
	{
		string path = GetSlotPath(slot);
		return File.Exists(path) ? new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds() : 0;
	}

	public void Save(int slot, byte[] data)
	{
		string path = GetSlotPath(slot);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
		PhoenixDebug.Log("GAME SAVED: " + path, string.Empty);
	}

	/// <summary>
	/// The saved bytes, or null when there is no such file.
	/// </summary>
	public byte[] Load(string path)
	{
		return (!string.IsNullOrEmpty(path) && File.Exists(path)) ? File.ReadAllBytes(path) : null;
	}

	public void Delete(int slot)
	{
		string path = GetSlotPath(slot);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		if (CurFilePath == path)
		{
			CurFilePath = null;
		}
	}
}
