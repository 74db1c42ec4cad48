/*
 * Logs the scene name, then loads it, replacing the open scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneOpener : MonoBehaviour
{
	public void OpenScene(string sceneName)
	{
		PhoenixDebug.Log("OPEN SCENE: " + sceneName, string.Empty);
		SceneManager.LoadScene(sceneName);
	}
}
