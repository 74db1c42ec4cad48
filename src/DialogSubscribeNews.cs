using System;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Newsletter sign-up: the subscribe button hands the typed email to onSubscribe (the list server judges it) and the dialog
/// stays open for the answer (txtError). Once subscribed (HideSubscribeDialog) it closes itself.
/// </summary>
public class DialogSubscribeNews : BaseGameDialog
{
	private const string key_hide_subscribe_dialog = "key_hide_subscribe_dialog";

	public InputField inputEmail;

	public Text txtError;

	public Action<string> onSubscribe;

	public static bool HideSubscribeDialog
	{
		get { return PlayerPrefs.GetInt(key_hide_subscribe_dialog, 0) == 1; }
		set { PlayerPrefs.SetInt(key_hide_subscribe_dialog, value ? 1 : 0); }
	}

	public void OnSubscribeClicked()
	{
		string email = inputEmail.text.Trim();
		if (email.Length == 0)
		{
			txtError.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_EMPTY_EMAIL");
			return;
		}
		txtError.text = string.Empty;
		if (onSubscribe != null)
		{
			onSubscribe(email);
		}
	}

	private void Update()
	{
		if (HideSubscribeDialog)
		{
			Close("NO_SFX", false);
		}
	}
}
