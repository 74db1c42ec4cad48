using UnityEngine;

/// <summary>
/// Sits in the main menu scene and holds its background music.
/// </summary>
public class MainMenuAnimator : MonoBehaviour
{
	public AudioClip backgroundMusic;
}
