using System;
using UnityEngine.UI;

/// <summary>
/// A question with a yes and a no button (also the rate-us dialog). Each button closes the dialog
/// (unless told not to) and runs its action with the dialog's data.
/// </summary>
public class Dialog2Buttons : BaseGameDialog
{
	public Text txtTitle;

	public Text txtContent;

	public Text txtYes;

	public Text txtNo;

	public bool closeOnYes = true;

	public bool closeOnNo = true;

	private string data;

	private Action<string> yesAction;

	private Action<string> noAction;

	public void Setup(string data, string title, string content, string yesLabel, string noLabel, Action<string> yesAction, Action<string> noAction)
	{
		this.data = data;
		txtTitle.text = title;
		txtContent.text = content;
		txtYes.text = yesLabel;
		txtNo.text = noLabel;
		this.yesAction = yesAction;
		this.noAction = noAction;
	}

	public void OnYesClicked()
	{
		Choose(yesAction, closeOnYes);
	}

	public void OnNoClicked()
	{
		Choose(noAction, closeOnNo);
	}

	private void Choose(Action<string> action, bool close)
	{
		if (close)
		{
			Close(data, false);
		}
		if (action != null)
		{
			action(data);
		}
	}
}
