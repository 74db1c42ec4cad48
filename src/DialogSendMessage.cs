/*
 * Contact form that enables its send button only when the email contains "@" and the message is
 * not empty, and grays the button's image otherwise. Start marks both fields invalid, and each
 * change handler re-checks only its own field. Sending just closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DialogSendMessage : BaseGameDialog {

	public Toggle tgDORBETORUpdates;

	public Button btnSend;

    public InputField inputEmail;
    public InputField inputMessage;

    private Image btnSendImg;
	
	private bool isEmailValid;
	private bool isMessageValid;

	public override void OnOpen (string data)
	{
		base.OnOpen (data);
	}

    // Use this for initialization
    void Start () {
        btnSendImg = btnSend.GetComponent<Image>();
		isEmailValid = false;
		isMessageValid = false;
		RefreshStatus ();
	}

	private void RefreshStatus()
    {
		// Before Start caches the image, refreshing does nothing.
		if (btnSendImg != null)
        {
			if (isEmailValid && isMessageValid)
			{
				btnSendImg.material = null;
				btnSend.interactable = true;
			}
			else
			{
				btnSendImg.material = MyClasses.MyAssetManager.Get2DGrayScale();
				btnSend.interactable = false;
			}
		}
	}

	public void OnBtnSendClicked()
	{
		OnCloseClicked("true");
	}

	public void OnBtnCloseClicked() {
		OnCloseClicked ("true");
	}

	public void OnEmailFieldChange(string value)
	{
		if(inputEmail != null)
        {
			// The check reads the field's text rather than the value argument, so "a@" counts as
			// valid.
			if (inputEmail.text.Equals(string.Empty) || !inputEmail.text.Contains("@"))
			{
				isEmailValid = false;
			}
			else
			{
				isEmailValid = true;
			}
			RefreshStatus();
		}
	}

	public void OnMessageFieldChange(string value)
    {
		if (inputMessage != null)
		{
			if (inputMessage.text.Equals(string.Empty))
			{
				isMessageValid = false;
			}
			else
			{
				isMessageValid = true;
			}
			RefreshStatus();
		}
    }
}
