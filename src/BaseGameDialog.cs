using System;
using UnityEngine;

/// <summary>
/// A dialog on its scene's dialog stack, opened by GameManager.DIALOG_OPENER. Closing pops it off
/// the stack and destroys it; a dismissal (close button, back key, FinishedLoading) also runs
/// closeAction(data) and then onClosePopDialogAction(gameObject), a choice button does not.
/// </summary>
public class BaseGameDialog : MonoBehaviour
{
	public GameManager gameManager;

	public ISceneController sceneController;

	public AudioController AudioController;

	public Action<string> closeAction;

	public Action<GameObject> onClosePopDialogAction;

	public bool CanBeClosedByPhysicalBackBtn = true;

	/// <summary>
	/// The scene whose stack holds this dialog.
	/// </summary>
	[NonSerialized]
	public BaseGameScene ownerScene;

	private bool isClosed;

	public virtual void OnOpen(string data)
	{
		PhoenixDebug.Log("DIALOG OPEN: " + name + " data: " + data, string.Empty);
	}

	/// <summary>
	/// The close button (and the back key): closes with the callbacks. "NO_SFX" closes silently.
	/// </summary>
	public virtual void OnCloseClicked(string data = "")
	{
		Close(data, true);
	}

	/// <summary>
	/// Pops the dialog, destroys it and, when dismissed, runs its callbacks. A second call does
	/// nothing.
	/// </summary>
	protected void Close(string data, bool dismissed)
	{
		if (isClosed)
		{
			return;
		}
		isClosed = true;
		if (data != "NO_SFX" && gameManager != null && gameManager.SOUND_ENABLE && AudioController != null)
		{
			AudioController.PlaySfx(SFX_ID.CLOSE);
		}
		BaseGameScene scene = (ownerScene != null) ? ownerScene : ((sceneController != null) ? sceneController.CurrentGameScene : null);
		if (scene != null)
		{
			scene.PopDialog(this);
		}
		Destroy(gameObject);
		if (dismissed)
		{
			if (closeAction != null)
			{
				closeAction(data);
			}
			if (onClosePopDialogAction != null)
			{
				onClosePopDialogAction(gameObject);
			}
		}
	}
}
