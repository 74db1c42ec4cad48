using MyClasses;
using UnityEngine.UI;

/// <summary>
/// Puts a game into slot 0 to 2. Opened with "save" (from the pause menu: the running game is
/// saved into the slot) or "uploadLocalSave" (the offline local save moves into the slot and is
/// sent to the cloud).
/// </summary>
public class DialogSaveLoad : BaseGameDialog
{
	public Text txtTitle;

	public Text txtSlots;

	private string mode;

	public override void OnOpen(string data)
	{
		base.OnOpen(data);
		mode = data;
		txtTitle.text = MyLocalizationManager.LoadKey((mode == "save") ? "_DIALOG_TITLE_SAVE_GAME" : "_DIALOG_TITLE_UPLOAD_LOCAL_SAVE");
		txtSlots.text = DialogStartGame.SlotList();
	}

	public void OnSlotClicked(int slot)
	{
		if (mode == "save")
		{
			gameManager.PlayGameScene.saveSlot = slot;
			gameManager.PlayGameScene.SaveAndCloseWhenCompleted();
		}
		else
		{
			byte[] state = GameSave.Instance.Load(GameSave.Instance.GetSlotPath(-1));
			if (state != null)
			{
				GameSave.Instance.Save(slot, state);
				GameSave.Instance.Delete(-1);
				AccountManager.Instance.HasLocalSaveForReconnect = false;
				CloudSaveManager.Instance.Upload(slot, state);
			}
		}
		Close(string.Empty, false);
	}
}
