using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// The game screen of the "Loading" scene. The machine runs while no dialog is open; the pause
/// button opens DialogPause, whose buttons lead back to the menu, resume, share and options.
/// A chosen save (gameManager.LoadFilePath, else GameSave's current path) is restored at start.
/// </summary>
public class PlayGameScene : BaseGameScene
{
	public PhoenixManager phoenixManager;

	public DialogPause prefabDialogPause;

	public BaseGameDialog prefabSetting;

	[Inject]
	private FacebookManager _facebookManager;

	[Inject]
	private CloudSaveManager _cloudSaveManager;

	/// <summary>
	/// The slot (0 to 2) this game is saved into: the one it was continued from, else the one its
	/// first save took; -1 until then.
	/// </summary>
	public int saveSlot = -1;

	private DialogPause dialogPause;

	private void Start()
	{
		gameManager.PlayGameScene = this;
		if (GameSceneComponent == null)
		{
			GameSceneComponent = new GameSceneComponent(this);
		}
		// The chosen path is used once, so a later start over begins without it.
		string path = string.IsNullOrEmpty(gameManager.LoadFilePath) ? GameSave.Instance.CurFilePath : gameManager.LoadFilePath;
		gameManager.LoadFilePath = null;
		for (int i = 0; i < GameSave.SLOT_COUNT; i++)
		{
			if (path == GameSave.Instance.GetSlotPath(i))
			{
				saveSlot = i;
			}
		}
		if (!string.IsNullOrEmpty(path))
		{
			byte[] state = GameSave.Instance.Load(path);
			if (state != null)
			{
				phoenixManager.Machine.LoadState(state);
			}
		}
	}

	/// <summary>
	/// The high score kept in emulated RAM at GameConfigs.hiScoreAddress (taken modulo 64 KiB, as
	/// the Genesis mirrors its work RAM): 4 bytes, most significant first, each byte two decimal
	/// digits (BCD) when isDecimal, else plain binary.
	/// </summary>
	public int GetGenesisHighScore()
	{
		byte[] ram = phoenixManager.Machine.RAM;
		int score = 0;
		for (int i = 0; i < 4; i++)
		{
			int b = ram[(GameConfigs.hiScoreAddress + i) & 0xFFFF];
			score = GameConfigs.isDecimal ? score * 100 + (b >> 4) * 10 + (b & 0x0F) : (score << 8) | b;
		}
		return score;
	}

	/// <summary>
	/// Saves the machine state, then closes the pause menu. A paid player's save made offline is the
	/// local save (slot -1) kept for reconnect; any other goes to saveSlot, first taken from the
	/// empty or oldest slot, and is sent to the cloud.
	/// </summary>
	public void SaveAndCloseWhenCompleted()
	{
		byte[] state = phoenixManager.Machine.SaveState();
		if (!NetworkManager.Instance.IsConnect && AccountManager.Instance.IsLocalPaidUser)
		{
			GameSave.Instance.Save(-1, state);
			AccountManager.Instance.HasLocalSaveForReconnect = true;
		}
		else
		{
			if (saveSlot < 0)
			{
				saveSlot = 0;
				for (int i = 1; i < GameSave.SLOT_COUNT; i++)
				{
					if (GameSave.Instance.GetSlotModifyTime(i) < GameSave.Instance.GetSlotModifyTime(saveSlot))
					{
						saveSlot = i;
					}
				}
			}
			GameSave.Instance.Save(saveSlot, state);
			_cloudSaveManager.Upload(saveSlot, state);
		}
		if (dialogPause != null)
		{
			dialogPause.OnCloseClicked(null);
		}
	}

	public void SetMusicVolume(float volume)
	{
		AudioController.SetMusicVolume(volume);
	}

	public void OnPauseClicked()
	{
		if (!IsForeground)
		{
			return;
		}
		dialogPause = (DialogPause)gameManager.DIALOG_OPENER.OpenDialog(prefabDialogPause, null);
		dialogPause.onMainButtonClicked = OnMainButtonClicked;
		dialogPause.onResumeButtonClicked = OnResumeButtonClicked;
		dialogPause.onShareButtonClicked = OnShareButtonClicked;
		dialogPause.onOptionsButtonClicked = OnOptionsButtonClicked;
	}

	public override void OnBecomeForeground()
	{
		base.OnBecomeForeground();
		phoenixManager.ResumeGame();
	}

	public override void OnBecomeBackground()
	{
		base.OnBecomeBackground();
		phoenixManager.PauseGame();
	}

	private void OnMainButtonClicked(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}

	private void OnResumeButtonClicked(GameObject sender)
	{
		phoenixManager.ResumeGame();
	}

	private void OnShareButtonClicked(GameObject sender)
	{
		_facebookManager.OnInvite();
	}

	private void OnOptionsButtonClicked(GameObject sender)
	{
		// Set up as the menu's settings: title, sound and the invite (through the share handler).
		DialogSettings settings = gameManager.DIALOG_OPENER.OpenDialog(prefabSetting, null) as DialogSettings;
		if (settings != null)
		{
			settings.Preconfigure(this, null, MyClasses.MyLocalizationManager.LoadKey("_SETTINGS_TITLE"), new System.Collections.Generic.List<EnumCollection.SettingsType> { EnumCollection.SettingsType.Sound, EnumCollection.SettingsType.Invite });
			settings.onBtnFBInvitedClicked = OnShareButtonClicked;
		}
	}
}
