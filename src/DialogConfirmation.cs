using System;
using UnityEngine.UI;

/// <summary>
/// A message with one button. The button closes it and runs confirmAction(confirmData); closing
/// it otherwise runs closeAction(confirmData).
/// </summary>
public class DialogConfirmation : BaseGameDialog
{
	public Text txtTitle;

	public Text txtContent;

	public Text txtConfirm;

	public Action<string> confirmAction;

	public string confirmData;

	public void Setup(string title, string content, string buttonLabel)
	{
		txtTitle.text = title;
		txtContent.text = content;
		txtConfirm.text = buttonLabel;
	}

	public void OnConfirmClicked()
	{
		Close(confirmData, false);
		if (confirmAction != null)
		{
			confirmAction(confirmData);
		}
	}

	public override void OnCloseClicked(string data = "")
	{
		base.OnCloseClicked(string.IsNullOrEmpty(data) ? confirmData : data);
	}
}
