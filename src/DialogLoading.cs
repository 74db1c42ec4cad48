using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A wait message with one button (off while the work can't be cancelled). The button runs
/// loadingCancelAction; FinishedLoading closes the dialog when the work is done.
/// </summary>
public class DialogLoading : BaseGameDialog
{
	public Text txtTitle;

	public Text txtButtonDone;

	public GameObject btnDone;

	public Action<string> loadingCancelAction;

	public void SetActiveButton(bool active)
	{
		btnDone.SetActive(active);
	}

	public void FinishedLoading(string data = null)
	{
		OnCloseClicked(data);
	}

	public void OnButtonClicked()
	{
		Close(string.Empty, false);
		if (loadingCancelAction != null)
		{
			loadingCancelAction(string.Empty);
		}
	}
}
