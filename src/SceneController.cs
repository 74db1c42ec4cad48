/*
 * Holds the current game scene as a plain settable property for ISceneController.
 */
using UnityEngine;

public class SceneController : MonoBehaviour, ISceneController
{
	public BaseGameScene CurrentGameScene { get; set; }
}
