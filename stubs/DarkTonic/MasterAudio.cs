// Stand-in for the MasterAudio plugin (audio; plain stand-in).
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// Plays named sounds, stops the playlist and keeps its volume; each call reports what it did.
	/// </summary>
	public static class MasterAudio
	{
		private static float playlistVolume = 1f;

		public static float PlaylistMasterVolume
		{
			get { return playlistVolume; }
			set
			{
				playlistVolume = Math.Max(0f, Math.Min(1f, value));
				Host.Report("[MasterAudio] music volume " + playlistVolume);
			}
		}

		public static void PlaySound(string soundName)
		{
			Host.Report("[MasterAudio] sound " + soundName + " played");
		}

		public static void StopPlaylist()
		{
			Host.Report("[MasterAudio] music stopped");
		}
	}
}
