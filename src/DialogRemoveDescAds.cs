/*
 * Explains ad removal. Its close button either closes every dialog in the current scene or only
 * itself, as chosen by SetCloseAll, which defaults to every dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogRemoveDescAds : BaseGameDialog {

	private bool isCloseAll = true; 

	public void OnButtonCloseClicked() {
		if (isCloseAll)
        {
			sceneController.CurrentGameScene.CloseAllDialog(this, string.Empty);
		}
		else 
		{
			OnCloseClicked ("true");
		}
	}
	public void OnButtonBackClicked() {
		OnCloseClicked ("true");
	}
	public void SetCloseAll(bool closeAll)
	{
		isCloseAll = closeAll;
	}
}
