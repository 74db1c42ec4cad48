using UnityEngine;

public static class AgeGateGG
{
	/// <summary>
	/// True until the first launch's offer has been shown; kept in PlayerPrefs.
	/// </summary>
	public static bool FirstTimeLauchGame
	{
		get { return PlayerPrefs.GetInt("key_first_time_launch_game", 1) == 1; }
		set { PlayerPrefs.SetInt("key_first_time_launch_game", value ? 1 : 0); }
	}
}
