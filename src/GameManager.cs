using System;
using MyClasses;
using UnityEngine;
using Zenject;

/// <summary>
/// On GameCore: boots the game (config, then ads), opens dialogs on the current scene's stack and
/// builds the common ones from the dialog prefabs it holds.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum RateUsPlacement
	{
		MainMenu
	}

	/// <summary>
	/// Opens a dialog prefab on the current scene's dialog stack.
	/// </summary>
	public class DialogOpener
	{
		private readonly GameManager owner;

		public DialogOpener(GameManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Clones the prefab inactive, hands it the managers, pushes it on the stack, then activates
		/// it (Awake, OnEnable) and calls OnOpen(data).
		/// </summary>
		public BaseGameDialog OpenDialog(BaseGameDialog prefab, string data)
		{
			if (prefab == null)
			{
				PhoenixDebug.LogError("OpenDialog: no prefab", string.Empty);
				return null;
			}
			BaseGameScene scene = owner.sceneController.CurrentGameScene;
			if (scene == null)
			{
				scene = UnityEngine.Object.FindObjectOfType<BaseGameScene>();
			}
			bool active = prefab.gameObject.activeSelf;
			prefab.gameObject.SetActive(false);
			BaseGameDialog dialog = UnityEngine.Object.Instantiate(prefab);
			prefab.gameObject.SetActive(active);
			dialog.gameManager = owner;
			dialog.sceneController = owner.sceneController;
			dialog.AudioController = owner.audioController;
			scene.PushDialog(dialog);
			dialog.gameObject.SetActive(true);
			dialog.OnOpen(data);
			return dialog;
		}
	}

	private const string STORE_URL = "https://store.example.com/apps/details?id=com.example.arcadeclassic";

	private const string key_rate_us_shown = "key_rate_us_shown";

	public static DialogLoading mLoadingDialog;

	public DialogLoading prefabDialogLoading;

	public DialogConfirmation prefabDialogConfirmation;

	public Dialog2Buttons prefabDialog2Buttons;

	[Inject]
	private AdsManager adsManager;

	[Inject]
	private AnalyticsManager analyticsManager;

	[Inject]
	private ISceneController sceneController;

	[Inject]
	private AudioController audioController;

	private DialogOpener dialogOpener;

	public DialogOpener DIALOG_OPENER
	{
		get
		{
			if (dialogOpener == null)
			{
				dialogOpener = new DialogOpener(this);
			}
			return dialogOpener;
		}
	}

	public PlayGameScene PlayGameScene { get; set; }

	public MainMenuScene MainMenuScene { get; set; }

	/// <summary>
	/// The save file the play scene should load, null for a new game.
	/// </summary>
	public string LoadFilePath { get; set; }

	public bool SOUND_ENABLE
	{
		get { return PlayerPrefs.GetInt("key_sound_enable", 1) == 1; }
		set { PlayerPrefs.SetInt("key_sound_enable", value ? 1 : 0); }
	}

	private void Awake()
	{
		GameConfigs.LoadConfig();
		adsManager.Init();
	}

	public DialogLoading CreateLoadingDialog(string data, string title, Action<string> cancelAction = null)
	{
		DialogLoading dialog = (DialogLoading)DIALOG_OPENER.OpenDialog(prefabDialogLoading, data);
		dialog.txtTitle.text = title;
		dialog.txtButtonDone.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
		dialog.loadingCancelAction = cancelAction;
		dialog.SetActiveButton(true);
		return dialog;
	}

	/// <summary>
	/// A message with one button; confirmAction gets data (confirmData).
	/// </summary>
	public DialogConfirmation CreateConfirmationDialog(string data, string title, string content, Action<string> confirmAction = null)
	{
		DialogConfirmation dialog = (DialogConfirmation)DIALOG_OPENER.OpenDialog(prefabDialogConfirmation, data);
		dialog.Setup(title, content, MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK"));
		dialog.confirmAction = confirmAction;
		dialog.confirmData = data;
		return dialog;
	}

	/// <summary>
	/// A question with two buttons; each action gets data. closeOnYes/closeOnNo false keep the
	/// dialog open after that button; closeAction runs when it is dismissed.
	/// </summary>
	public Dialog2Buttons CreateYesNoDialog(string data, string title, string content, string yesButtonLabel, string noButtonLabel, Action<string> yesAction, Action<string> noAction, bool closeOnYes = true, bool closeOnNo = true, Action<string> closeAction = null)
	{
		Dialog2Buttons dialog = (Dialog2Buttons)DIALOG_OPENER.OpenDialog(prefabDialog2Buttons, data);
		dialog.Setup(data, title, content, yesButtonLabel, noButtonLabel, yesAction, noAction);
		dialog.closeOnYes = closeOnYes;
		dialog.closeOnNo = closeOnNo;
		dialog.closeAction = closeAction;
		return dialog;
	}

	/// <summary>
	/// No connection: the retry button closes it and calls retryAction(data).
	/// </summary>
	public DialogConfirmation CreateNoInternetDialog(string data, Action<string> retryAction, Action<string> closeAction = null, bool canCloseByBackBtn = true)
	{
		DialogConfirmation dialog = CreateConfirmationDialog(data, MyLocalizationManager.LoadKey("_DIALOG_TITLE_NO_INTERNET"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET"), retryAction);
		dialog.txtConfirm.text = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RETRY");
		dialog.closeAction = closeAction;
		dialog.CanBeClosedByPhysicalBackBtn = canCloseByBackBtn;
		return dialog;
	}

	/// <summary>
	/// No connection for something that needs signing in; sender (the caller, or a flag) is only
	/// logged. The retry button closes it and calls retryAction(data).
	/// </summary>
	public DialogConfirmation CreateNoInternetSignInRequiredDialog(Action<string> retryAction, Action<string> closeAction = null, string data = null, object sender = null)
	{
		PhoenixDebug.Log("NO INTERNET, SIGN IN REQUIRED - sender: " + sender, string.Empty);
		DialogConfirmation dialog = CreateNoInternetDialog(data, retryAction, closeAction);
		dialog.txtContent.text = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED");
		return dialog;
	}

	/// <summary>
	/// Rate us: rate, feedback, or dismissed for later. Shown once (see ShouldShowRateUsDialog).
	/// Dismissing reaches the caller through onClosePopDialogAction alone, so laterAction is not
	/// also set as closeAction (that would run "later" twice).
	/// </summary>
	public Dialog2Buttons CreateRateUsDialog(Action<string> rateAction, Action<string> feedbackAction, Action<string> laterAction)
	{
		PlayerPrefs.SetInt(key_rate_us_shown, 1);
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RATE_US");
		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RATE_US");
		return CreateYesNoDialog(string.Empty, title, content, MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RATE"), MyLocalizationManager.LoadKey("_DIALOG_BUTTON_FEEDBACK"), rateAction, feedbackAction, true, true, null);
	}

	/// <summary>
	/// Once ever, from the fifth app open on.
	/// </summary>
	public bool ShouldShowRateUsDialog(RateUsPlacement placement)
	{
		return PlayerPrefs.GetInt(key_rate_us_shown, 0) == 0 && analyticsManager.CacheCountAppOpen >= 5;
	}

	public bool ShouldShowSubscribeDialog()
	{
		return !DialogSubscribeNews.HideSubscribeDialog && NetworkManager.Instance.IsConnect;
	}

	/// <summary>
	/// Opens url, or this game's store page when url is empty.
	/// </summary>
	public void OpenAppStore(string url)
	{
		Application.OpenURL(string.IsNullOrEmpty(url) ? STORE_URL : url);
	}
}
