using MyClasses;
using UnityEngine.UI;

/// <summary>
/// Shown by the start button when saved games exist: continue a slot, or start over without a
/// file. Lists the slots with their save times.
/// </summary>
public class DialogStartGame : BaseGameDialog
{
	public Text txtSlots;

	public override void OnOpen(string data)
	{
		base.OnOpen(data);
		txtSlots.text = SlotList();
	}

	/// <summary>
	/// Continues the saved game of slot 0 to 2; an empty slot is ignored.
	/// </summary>
	public void OnContinueClicked(int slot)
	{
		if (GameSave.Instance.GetSlotModifyTime(slot) == 0)
		{
			return;
		}
		StartGame(GameSave.Instance.GetSlotPath(slot));
	}

	public void OnStartOverClicked()
	{
		StartGame(null);
	}

	private void StartGame(string path)
	{
		Close("NO_SFX", false);
		MainMenuScene mainMenu = gameManager.MainMenuScene;
		mainMenu.SetLoadFilePath(path);
		mainMenu.StartPhoenix();
	}

	/// <summary>
	/// One line a slot: "Slot 1: 2024-05-01 10:00" (UTC) or "Slot 1: empty".
	/// </summary>
	public static string SlotList()
	{
		string text = string.Empty;
		for (int i = 0; i < GameSave.SLOT_COUNT; i++)
		{
			long time = GameSave.Instance.GetSlotModifyTime(i);
			string when = (time == 0) ? MyLocalizationManager.LoadKey("_DIALOG_SLOT_EMPTY") : System.DateTimeOffset.FromUnixTimeSeconds(time).ToString("yyyy-MM-dd HH:mm");
			text += ((i > 0) ? "\n" : string.Empty) + string.Format(MyLocalizationManager.LoadKey("_DIALOG_SLOT"), i + 1, when);
		}
		return text;
	}
}
