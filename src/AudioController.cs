using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Sound effects and music, played through MasterAudio.
/// </summary>
public class AudioController : MonoBehaviour
{
	public void PlaySfx(SFX_ID id)
	{
		MasterAudio.PlaySound(id.ToString());
	}

	public void StopMusic()
	{
		MasterAudio.StopPlaylist();
	}

	public void SetMusicVolume(float volume)
	{
		MasterAudio.PlaylistMasterVolume = volume;
	}
}
