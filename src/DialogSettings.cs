using System;
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: the sound switch and the invite button, each shown when its SettingsType is listed
/// (the invite only while social networks are allowed).
/// </summary>
public class DialogSettings : BaseGameDialog
{
	public Text txtTitle;

	public Text txtSound;

	public GameObject btnSound;

	public GameObject btnInvite;

	public Action<GameObject> onBtnFBInvitedClicked;

	private BaseGameScene scene;

	private AudioClip music;

	public override void OnOpen(string data)
	{
		base.OnOpen(data);
		RefreshSound();
	}

	public void Preconfigure(BaseGameScene scene, AudioClip music, string title, List<EnumCollection.SettingsType> types)
	{
		this.scene = scene;
		this.music = music;
		txtTitle.text = title;
		btnSound.SetActive(types.Contains(EnumCollection.SettingsType.Sound));
		btnInvite.SetActive(types.Contains(EnumCollection.SettingsType.Invite) && AgeGatePolicy.IsSocialNetworksAvailable);
		RefreshSound();
	}

	/// <summary>
	/// Turns sound on or off; the scene's music follows.
	/// </summary>
	public void OnBtnSoundClicked()
	{
		gameManager.SOUND_ENABLE = !gameManager.SOUND_ENABLE;
		AudioController.SetMusicVolume(gameManager.SOUND_ENABLE ? 1f : 0f);
		if (!gameManager.SOUND_ENABLE && scene != null)
		{
			scene.StopMusic();
		}
		PhoenixDebug.Log("SOUND " + gameManager.SOUND_ENABLE + " music: " + ((music != null) ? music.name : string.Empty), string.Empty);
		RefreshSound();
	}

	public void OnBtnInviteClicked()
	{
		if (onBtnFBInvitedClicked != null)
		{
			onBtnFBInvitedClicked(gameObject);
		}
	}

	private void RefreshSound()
	{
		txtSound.text = MyLocalizationManager.LoadKey(gameManager.SOUND_ENABLE ? "_SETTINGS_SOUND_ON" : "_SETTINGS_SOUND_OFF");
	}
}
