using System;
using System.Collections;
using System.Collections.Generic;
using MyClasses;
using UnityEngine;
using Zenject;

/// <summary>
/// A game scene's root component. It registers itself as the current scene and keeps the stack
/// of open dialogs: the first dialog sends the scene to the background, the last one closed
/// brings it back to the foreground.
/// </summary>
public class BaseGameScene : MonoBehaviour
{
	[Inject]
	public GameManager gameManager;

	[Inject]
	public ISceneController sceneController;

	[Inject]
	public AudioController AudioController;

	/// <summary>
	/// Open dialogs, bottom first, top last.
	/// </summary>
	public List<BaseGameDialog> dialogStack = new List<BaseGameDialog>();

	public bool isCallingShowDialogUpdate;

	public BaseGameDialog dialogForceUpdateNewVersion;

	public GameManager GameManager
	{
		get { return gameManager; }
	}

	public GameSceneComponent GameSceneComponent { get; set; }

	/// <summary>
	/// True while no dialog is open.
	/// </summary>
	public bool IsForeground
	{
		get
		{
			dialogStack.RemoveAll(d => d == null);
			return dialogStack.Count == 0;
		}
	}

	/// <summary>
	/// A subclass that needs Awake overrides this and calls base.Awake().
	/// </summary>
	protected virtual void Awake()
	{
		if (sceneController != null)
		{
			sceneController.CurrentGameScene = this;
		}
	}

	public virtual void OnBecomeForeground()
	{
		PhoenixDebug.Log("SCENE FOREGROUND: " + name, string.Empty);
	}

	public virtual void OnBecomeBackground()
	{
		PhoenixDebug.Log("SCENE BACKGROUND: " + name, string.Empty);
	}

	public void PushDialog(BaseGameDialog dialog)
	{
		bool wasForeground = IsForeground;
		dialogStack.Add(dialog);
		dialog.ownerScene = this;
		if (wasForeground)
		{
			OnBecomeBackground();
		}
	}

	public void PopDialog(BaseGameDialog dialog)
	{
		if (dialogStack.Remove(dialog) && IsForeground)
		{
			OnBecomeForeground();
		}
	}

	/// <summary>
	/// Closes the top dialog as its close button would, unless it refuses the back key.
	/// </summary>
	public void ClosePopDialog(string data)
	{
		if (!IsForeground)
		{
			BaseGameDialog top = dialogStack[dialogStack.Count - 1];
			if (top.CanBeClosedByPhysicalBackBtn)
			{
				top.OnCloseClicked(data);
			}
		}
	}

	/// <summary>
	/// Closes every open dialog, top first; sender (the dialog asking) closes last.
	/// </summary>
	public void CloseAllDialog(BaseGameDialog sender = null, string data = "")
	{
		while (!IsForeground)
		{
			BaseGameDialog dialog = dialogStack.FindLast(d => d != sender) ?? sender;
			dialog.OnCloseClicked(data);
			dialogStack.Remove(dialog);
		}
	}

	public void CallActionDelay(Action action, float delay)
	{
		StartCoroutine(CRCallActionDelay(action, delay));
	}

	private IEnumerator CRCallActionDelay(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}

	public void StopMusic()
	{
		AudioController.StopMusic();
	}

	/// <summary>
	/// Keeps the update dialog open while a new version is flagged: its button opens the store
	/// link kept in PlayerPrefs; once it closes the caller's flag check opens it again.
	/// </summary>
	public IEnumerator ShowDialogUpdateNewVersion()
	{
		isCallingShowDialogUpdate = true;
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_NEW_VERSION");
		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NEW_VERSION");
		DialogConfirmation dialog = gameManager.CreateConfirmationDialog(string.Empty, title, content, OpenNewVersionUrl);
		dialog.CanBeClosedByPhysicalBackBtn = false;
		dialogForceUpdateNewVersion = dialog;
		while (dialogForceUpdateNewVersion != null)
		{
			yield return null;
		}
		isCallingShowDialogUpdate = false;
	}

	private void OpenNewVersionUrl(string data)
	{
		Application.OpenURL(PlayerPrefs.GetString(GameConfigs.KEY_URL_NEW_VERSION, string.Empty));
	}
}
