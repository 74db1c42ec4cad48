/*
 * The main menu scene. Start checks for a pending update and wires up services, then starts
 * coroutines that sign in, load ads, reload the native banner every 10 seconds and subscribe push
 * topics. Update handles Escape, the cloud-save transfer prompt, leaderboard-button refresh and a
 * news poll every 120 seconds. The Start button runs a chain of optional dialogs (resume local
 * save, rate us, newsletter) that ends in GoToActionPhase, which opens the save picker, shows an
 * interstitial or loads the Loading scene. The no-ads purchase runs purchase, then payment
 * verification, then role upgrade, and shares GameManager.mLoadingDialog as the single loading
 * dialog that these steps close before opening their own.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using MyClasses;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class MainMenuScene : BaseGameScene
{
	/// <summary>
	/// Shape of the JSON error body returned by the MailChimp list request in SubscribeNews.
	/// JsonUtility fills the fields by matching names, and only title is read.
	/// </summary>
	[System.Serializable]
	public class MailChimpResult
	{
		public string type;

		public string title;

		public string status;

		public string detail;

		public string instance;
	}

	/// <summary>
	/// Filled by Zenject injection. Start falls back to singletons only for the account manager,
	/// and Invite_Social does the same only for the Facebook manager.
	/// </summary>
	[Inject]
	protected AnalyticsManager _analyticsManager;

	[Inject]
	protected AdsManager _adManager;

	[Inject]
	protected AccountManager _accManager;

	[Inject]
	protected WebviewManager _webviewManager;

	[Inject]
	protected FacebookManager _facebookManager;

	[Inject]
	protected SaveManager saveManager;

	[Inject]
	protected CloudSaveManager cloudSaveManager;

	[Inject]
	protected GameInputController _inputController;

	/// <summary>
	/// Not injected. Start fills it from ServicesManager.Instance before starting the sign-in and
	/// ad coroutines that read it.
	/// </summary>
	protected ServicesManager _servicesManager;

	/// <summary>
	/// Dialog prefabs opened through gameManager.DIALOG_OPENER. The settings, remove-ads, subscribe
	/// and DorbetorForever prefabs are cast to their concrete dialog types on open, so each must
	/// carry that component.
	/// </summary>
	public BaseGameDialog prefabAgeGate;

	public BaseGameDialog prefabSetting;

	public BaseGameDialog prefabEmail;

	public BaseGameDialog prefabSocial;

	public BaseGameDialog prefabStartGame;

	public BaseGameDialog prefabSaveLoad;

	public BaseGameDialog prefabLoadingAd;

	public BaseGameDialog prefabSignIn;

	public BaseGameDialog prefabRemoveAds;

	public BaseGameDialog prefabDorbetorForever;

	public BaseGameDialog prefabSubscribeNews;

	public BaseGameDialog prefabDialogControl;

	public SceneOpener sceneOpener;

	/// <summary>
	/// Panel that hosts the web view for both news and feedback. Its active state is what Escape
	/// handling and the banner-loaded callback test to know whether a page is open.
	/// </summary>
	public GameObject webviewNews;

	public GameObject alertNoAds;

	public GameObject alertNews;

	public Button btnLeader;

	public GameObject moreGamesButton;

	public Image leaderboardIcon;

	public Text leaderboardText;

	[System.NonSerialized]
	public bool hideDorbetorForever;

	/// <summary>
	/// Set true only by ShowNativeBanner when it actually shows the ad, and cleared by every hide.
	/// RefreshBanner reads it to re-show the banner after a reload.
	/// </summary>
	public bool isShowingNativeBanner;

	/// <summary>
	/// One-way latch for the new-game interstitial. Nothing in this class sets it back to false, so
	/// GoToActionPhase shows that ad at most once per instance.
	/// </summary>
	public bool hasNewGameWatchAdConfirmed;

	public bool hasAdWatchDialogShown;

	public bool hasAdWatchConfirmed;

	/// <summary>
	/// Debounce for the Start button. OnBtnStartClicked sets it and releases it one second later.
	/// </summary>
	public bool lockAllButtons;

	private DialogDorbetorForever dialogDorbetorForever;

	private GameObject webViewIconLoading;

	private RectTransform webViewRectTrans;

	private DialogLoading dialogLoadingSync;

	private DialogConfirmation dialogNoAdsPurchaseSuccess;

	private DialogConfirmation dialogRemoveAdConfirmed;

	/// <summary>
	/// Built lazily on the first settings open and then reused.
	/// </summary>
	private List<EnumCollection.SettingsType> enabledSettingsTypeList;

	/// <summary>
	/// Last seen social-network availability. Update compares against it so the leaderboard button
	/// is rebuilt only when the policy changes.
	/// </summary>
	private bool isLastSocialAvailable;

	/// <summary>
	/// Time.time after which Update may fetch news. OnEnable sets it 0.5 seconds ahead, and each
	/// fetch pushes it 120 seconds ahead.
	/// </summary>
	private float timeUpdateAlert;

	/// <summary>
	/// Set by the rate-us store path so the next GoToActionPhase starts the game without an
	/// interstitial. GoToActionPhase resets it when it uses it.
	/// </summary>
	public bool skipShowingAd;

	private bool startBtnClicked;

	private bool isPauseApplication;

	private const string key_game_loaded = "key_game_loaded";

	private const string key_age_avaliable = "key_age_avaliable";

	private const string key_email_filled = "key_email_filled";

	private GameObject ageGatePanel;

	/// <summary>
	/// True while the menu is enabled. StartPhoenix clears it when the game leaves for the Loading
	/// scene.
	/// </summary>
	public bool CanPlayMusic;

	[Inject]
	private IAPManager iapManager;

	public Button btnNoAds;

	private DialogRemoveAds dialogRemoveAds;

	private DialogSubscribeNews dialogSubscribe;

	/// <summary>
	/// Lets ShowSubscribeDialog open the newsletter dialog at most once per instance.
	/// </summary>
	private bool isFirstCrossPromotion = true;

	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0, and any positive value reads as true. The default of 0
	/// makes it false on a fresh install.
	/// </summary>
	public bool IsGameLoaded
	{
		get
		{
			return PlayerPrefs.GetInt(key_game_loaded, 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(key_game_loaded, (!value) ? 0 : 1);
		}
	}

	public bool IsAgeAvaliable
	{
		get
		{
			return PlayerPrefs.GetInt(key_age_avaliable, 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(key_age_avaliable, (!value) ? 0 : 1);
		}
	}

	/// <summary>
	/// Defaults to 1, so the no-ads badge shows until the player first taps the no-ads button.
	/// </summary>
	public bool IsNoAdsAlert
	{
		get
		{
			return PlayerPrefs.GetInt("no_ads_alert", 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt("no_ads_alert", (!value) ? 0 : 1);
		}
	}

	private void Start()
	{
		// When a newer version is flagged, the update dialog is started and the rest of Start does
		// not run.
		if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && !isCallingShowDialogUpdate)
		{
			StartCoroutine(ShowDialogUpdateNewVersion());
			return;
		}
		// Fallbacks for when injection or earlier setup left these unset. The code below reads
		// them without further checks.
		if (_servicesManager == null)
		{
			_servicesManager = ServicesManager.Instance;
		}
		if (GameSceneComponent == null)
		{
			GameSceneComponent = new GameSceneComponent(this);
		}
		GameSceneComponent.UpdateNoAdsButton();
		GameSceneComponent.UpdateLeaderboardButton();
		RefreshAlert();
		// Snapshot used by Update to detect a change in the policy.
		isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;
		if (gameManager == null)
		{
			gameManager = Object.FindObjectOfType<GameManager>();
		}
		if (_accManager == null)
		{
			_accManager = AccountManager.Instance;
		}
		if (webViewRectTrans == null)
		{
			// The web view rect and loading icon are found by child name under webviewNews, so
			// renaming those children breaks the lookup.
			webViewRectTrans = MyUtilities.FindChildObject(webviewNews, "NewsWebview").GetComponent<RectTransform>();
		}
		if (webViewIconLoading == null)
		{
			webViewIconLoading = MyUtilities.FindChildObject(webviewNews, "IconLoading");
		}
		if (_webviewManager != null)
		{
			_webviewManager.onEnableIconLoading = OnEnableIconLoading;
		}
		// The single sign-on request is used up here. isSigningServer is set before the ad
		// coroutine starts so WaitThenLoadAllAds holds while sign-in is pending.
		if (_servicesManager.SingleSignOn)
		{
			_servicesManager.SingleSignOn = false;
			_servicesManager.isSigningServer = true;
			StartCoroutine(WaitThenSignInGenesis());
		}
		PhoenixDebug.Log("TPX - TAPDAQ - FIRST TIME LAUNCH GAME: " + AgeGateGG.FirstTimeLauchGame, string.Empty);
		StartCoroutine(WaitThenLoadAllAds());
		StartCoroutine(CRRefreshNativeAds());
		// Shows the more-games button when cross promotion is on at startup or the user is not
		// under age.
		moreGamesButton.gameObject.SetActive(_accManager.ShowCrossPromotionOnStartUp || !_accManager.IsUnderAge);
		StartCoroutine(SubscribeTopics());
		// Keeps the screen on while this scene runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Writes the default cap of 3 only when the key is missing, so a value the player already
		// chose is kept.
		if (!PlayerPrefs.HasKey("key_fps_cap"))
		{
			PlayerPrefs.SetInt("key_fps_cap", 3);
		}
		// Arms the cloud-save transfer prompt in Update only for an authenticated account.
		_accManager.IsReadyToPromptForCloudSaveTransfer = _accManager.IsAuthenticated;
	}

	/// <summary>
	/// Loops with no exit. Unity stops it when this GameObject is deactivated or destroyed.
	/// </summary>
	private IEnumerator CRRefreshNativeAds()
	{
		while (true)
		{
			yield return new WaitForSeconds(10f);
			RefreshBanner();
		}
	}

	/// <summary>
	/// Waits 3 seconds after Start before subscribing the app-version and paying-user topics.
	/// </summary>
	private IEnumerator SubscribeTopics()
	{
		yield return new WaitForSeconds(3f);
		FirebaseSubscribeTopic.SubscribeAppVersion();
		FirebaseSubscribeTopic.SubscribeUserPays();
	}

	/// <summary>
	/// Game input is switched off while the menu is active. The first news check is scheduled 0.5
	/// seconds out. A locally paid user gets a disabled no-ads button, which also hides its badge
	/// because RefreshAlert requires the button to be interactable.
	/// </summary>
	private void OnEnable()
	{
		_inputController.enabled = false;
		CanPlayMusic = true;
		timeUpdateAlert = Time.time + 0.5f;
		gameManager.MainMenuScene = this;
		if (AccountManager.Instance.IsLocalPaidUser)
		{
			btnNoAds.interactable = false;
		}
	}

	private void Update()
	{
		// Checked every frame so an update flagged after Start still opens the dialog.
		if (PlayerPrefs.GetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, 0) == 1 && !isCallingShowDialogUpdate)
		{
			StartCoroutine(ShowDialogUpdateNewVersion());
		}
		// Escape is handled in priority order: close an open web page, quit while the
		// forced-update dialog is up, ask to exit when this scene is in the foreground, or
		// otherwise close the top dialog.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (webviewNews != null && webviewNews.activeInHierarchy)
			{
				_webviewManager.Hide();
			}
			else if (dialogForceUpdateNewVersion != null)
			{
				Application.Quit();
			}
			else if (IsForeground)
			{
				string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_EXIT_GAME");
				string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_EXIT_GAME");
				string yesButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_YES");
				string noButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_NO");
				gameManager.CreateYesNoDialog(string.Empty, title, content, yesButtonLabel, noButtonLabel, onClickExit, null);
			}
			else
			{
				ClosePopDialog(string.Empty);
			}
		}
		// Offers to upload a local save once the paid, authenticated user is back online. The flag
		// is cleared before the dialog opens so the next frame does not open it again.
		if (NetworkManager.Instance.IsConnect && _accManager.HasLocalSaveForReconnect && _accManager.IsAuthenticated && _accManager.IsPaidUser && _accManager.IsReadyToPromptForCloudSaveTransfer)
		{
			_accManager.IsReadyToPromptForCloudSaveTransfer = false;
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_CONNECTION_DETECTED");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_CONNECTION_DETECTED");
			string yesButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
			string noButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
			gameManager.CreateYesNoDialog(string.Empty, title, content, yesButtonLabel, noButtonLabel, onClickSyncSave, null);
		}
		if (isLastSocialAvailable != AgeGatePolicy.IsSocialNetworksAvailable)
		{
			if (GameSceneComponent == null)
			{
				GameSceneComponent = new GameSceneComponent(this);
			}
			GameSceneComponent.UpdateLeaderboardButton();
			isLastSocialAvailable = AgeGatePolicy.IsSocialNetworksAvailable;
		}
		// The timer only advances when online. While offline the check is retried every frame
		// until a connection appears.
		if (Time.time > timeUpdateAlert && NetworkManager.Instance.IsConnect)
		{
			timeUpdateAlert = Time.time + 120f;
			AccountManager.Instance.LoadNewsUpdate();
		}
		// Called every frame so the badges follow the news flag and the no-ads button state.
		RefreshAlert();
	}

	/// <summary>
	/// Uses Android JNI to move the activity to the back of the task stack and then kill this
	/// process by its own pid.
	/// </summary>
	private void onClickExit(string data)
	{
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call<bool>("moveTaskToBack", new object[1]
		{
			true
		});
		AndroidJavaObject process = new AndroidJavaClass("android.os.Process");
		int pid = process.CallStatic<int>("myPid", new object[0]);
		process.CallStatic("killProcess", new object[1]
		{
			pid
		});
	}

	private void onClickSyncSave(string data)
	{
		// Opens the save/load dialog with the "uploadLocalSave" argument to start the transfer.
		gameManager.DIALOG_OPENER.OpenDialog(prefabSaveLoad, "uploadLocalSave");
	}

	/// <summary>
	/// Detaches itself so it runs once per ShowXPromotion. It then offers the newsletter when no
	/// email is on file, the dialog is not suppressed and the user is not under age. Clearing the
	/// two flags lets the more-games screen open again.
	/// </summary>
	private void OnTapdaqMoreGamesDismissed(string obj)
	{
		PhoenixDebug.Log("TAPDAQ CROSS PROMO DISMISSED", string.Empty);
		_adManager.onTapdaqCrossPromotionDismissed -= OnTapdaqMoreGamesDismissed;
		if (!_accManager.IsEmailFilled && !DialogSubscribeNews.HideSubscribeDialog && !_accManager.IsUnderAge)
		{
			ShowSubscribeDialog();
		}
		_adManager.isInMoreGamesPhase = false;
		_adManager.isShowingNativeMoreGamesScreen = false;
	}

	/// <summary>
	/// Clears the badge for good. Offline shows a no-internet dialog that retries this method. A
	/// signed-out user is sent to sign-in. The remove-ads dialog opens only if some option is still
	/// buyable: a subscription allowed and not held, or a product allowed and not owned. Otherwise
	/// the tap does nothing more.
	/// </summary>
	public void OnNoAdsButtonClicked(string data)
	{
		IsNoAdsAlert = false;
		RefreshAlert();
		PhoenixDebug.Log("TPX - ON NO ADS BUTTON CLICKED\n - AccountManager.Instance.isSubscriptionAllowed : " + AccountManager.Instance.isSubscriptionAllowed + "\n - !AccountManager.Instance.IsSubscribeUser      : " + !AccountManager.Instance.IsSubscribeUser + "\n - AccountManager.Instance.isProductionAllowed   : " + AccountManager.Instance.isProductionAllowed + "\n - !AccountManager.Instance.IsPremiumUser        : " + !AccountManager.Instance.IsPremiumUser, string.Empty);
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else if (!_accManager.IsAuthenticated)
		{
			ServicesManager.Instance.ShowRequiredSignIn();
		}
		else if ((AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser) || (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser))
		{
			dialogRemoveAds = (DialogRemoveAds)gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAds, null);
			dialogRemoveAds.RemoveAdsThisGame = RemoveAdsThisGame;
			dialogRemoveAds.RemoveAdsAllGames = RemoveAdsAllGames;
		}
	}

	public void OnBtnSettingsClicked()
	{
		DialogSettings dialogSettings = (DialogSettings)gameManager.DIALOG_OPENER.OpenDialog(prefabSetting, null);
		if (dialogSettings != null)
		{
			string title = MyLocalizationManager.LoadKey("_SETTINGS_TITLE");
			if (enabledSettingsTypeList == null)
			{
				enabledSettingsTypeList = new List<EnumCollection.SettingsType>();
				// Enum.GetValues can return the same value more than once for aliased members, so
				// the Contains check keeps each setting in the list only once.
				EnumCollection.SettingsType[] values = (EnumCollection.SettingsType[])System.Enum.GetValues(typeof(EnumCollection.SettingsType));
				foreach (EnumCollection.SettingsType settingsType in values)
				{
					if (!enabledSettingsTypeList.Contains(settingsType))
					{
						enabledSettingsTypeList.Add(settingsType);
					}
				}
			}
			// Needs a MainMenuAnimator in the scene to supply the music clip for the settings
			// dialog.
			AudioClip backgroundMusic = Object.FindObjectOfType<MainMenuAnimator>().backgroundMusic;
			dialogSettings.Preconfigure(this, backgroundMusic, title, enabledSettingsTypeList);
			dialogSettings.onBtnFBInvitedClicked = Invite_Social;
		}
		_analyticsManager.EmulationBoot();
	}

	private void DisplayDebugText()
	{
		GameObject buttonStart = GameObject.Find("ButtonStart");
		foreach (Transform item in buttonStart.transform)
		{
			if (item.name == "BottomLabel")
			{
				string text = "IsNoAd: " + _accManager.IsNoAdsVersion + " | IsPaidUser: " + _accManager.IsPaidUser;
				item.gameObject.GetComponent<Text>().text = text;
			}
		}
	}

	/// <summary>
	/// Offline shows a dialog that retries this method. A player who has signed in before goes
	/// straight to the leaderboard, and anyone else is asked to sign in.
	/// </summary>
	public void OnBtnSocialClicked(string data)
	{
		_analyticsManager.EmulationBoot();
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnBtnSocialClicked, null, null, true);
		}
		else if (ServicesManager.Instance.hasSignedInBefore)
		{
			_analyticsManager.LeaderboardOpen();
			ServicesManager.Instance.ShowLeaderboardUI();
		}
		else
		{
			ServicesManager.Instance.ShowRequiredSignIn();
		}
	}

	public void OnBtnEmailClicked()
	{
		_analyticsManager.EmulationBoot();
		gameManager.DIALOG_OPENER.OpenDialog(prefabEmail, null);
	}

	/// <summary>
	/// Checks run in order and only the first match acts: a locally paid player with a local save
	/// chooses resume or start over; then the rate-us dialog; then the newsletter after 3 or more
	/// app opens while online; otherwise straight to GoToActionPhase. The button lock is released
	/// one second later whichever branch ran.
	/// </summary>
	public void OnBtnStartClicked()
	{
		if (lockAllButtons)
		{
			return;
		}
		lockAllButtons = true;
		_analyticsManager.EmulationBoot();
		if (AccountManager.Instance.HasLocalSaveForReconnect && AccountManager.Instance.IsLocalPaidUser)
		{
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_HAVE_LOCAL_SAVE_NO_INTERNET");
			string yesButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_RESUME");
			string noButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_START_OVER");
			gameManager.CreateYesNoDialog(string.Empty, title, content, yesButtonLabel, noButtonLabel, ResumeLocalSave, StartOver);
		}
		else if (gameManager.ShouldShowRateUsDialog(GameManager.RateUsPlacement.MainMenu))
		{
			// Each rate-us choice (store, feedback or skip) and closing the dialog all end in
			// GoToActionPhase, either directly or after the feedback page closes.
			Dialog2Buttons dialog2Buttons = gameManager.CreateRateUsDialog(OpenAppStoreAndStartPhoenix, OpenFeedbackDialog, GoToActionPhase);
			dialog2Buttons.onClosePopDialogAction += CloseRateUsDialog;
		}
		else if (_analyticsManager.CacheCountAppOpen >= 3 && NetworkManager.Instance.IsConnect && !AccountManager.Instance.IsEmailFilled && !DialogSubscribeNews.HideSubscribeDialog && !_accManager.IsUnderAge)
		{
			dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews, null);
			dialogSubscribe.onSubscribe = OnSubscribe;
			dialogSubscribe.closeAction += GoToActionPhase;
		}
		else
		{
			GoToActionPhase(null);
		}
		PhoenixDebug.Log("APP OPEN TIMES: " + _analyticsManager.CacheCountAppOpen, string.Empty);
		if (gameManager.SOUND_ENABLE)
		{
            this.AudioController.PlaySfx(SFX_ID.SELECT);
		}
		CallActionDelay(delegate
		{
			lockAllButtons = false;
		}, 1f);
	}

	/// <summary>
	/// Sets skipShowingAd so a player sent to the store starts the game without an interstitial.
	/// </summary>
	private void OpenAppStoreAndStartPhoenix(string data = null)
	{
		gameManager.OpenAppStore(null);
		skipShowingAd = true;
		GoToActionPhase(null);
	}

	private void CloseRateUsDialog(GameObject sender = null)
	{
		GoToActionPhase(null);
	}

	/// <summary>
	/// If any save exists, the start-game dialog opens. If not, the game starts directly when
	/// offline, ads-free, under age or skipping the ad. Otherwise the interstitial is shown once.
	/// Example: no saves, online, an ads user and no skip gives the interstitial on the first call;
	/// a second call does nothing, because the latch is already set.
	/// </summary>
	private void GoToActionPhase(string data = null)
	{
		if (GameSave.Instance.CountSave > 0)
		{
			gameManager.DIALOG_OPENER.OpenDialog(prefabStartGame, null);
		}
		else if (!NetworkManager.Instance.IsConnect || AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge || skipShowingAd)
		{
			skipShowingAd = false;
			StartPhoenix();
		}
		else if (!hasNewGameWatchAdConfirmed)
		{
			ShowNewGameInterstitialAd();
		}
	}

	/// <summary>
	/// The dismissal handler is attached before showing so closing the ad leads to StartPhoenix.
	/// When no ad is cached, a foreground load with 3 reload attempts is started and the handler
	/// stays attached.
	/// </summary>
	public void ShowNewGameInterstitialAd(string data = null)
	{
		if (!hasNewGameWatchAdConfirmed)
		{
			hasNewGameWatchAdConfirmed = true;
			_adManager.onActionInterstitialDismissedEvent += __OnStartGameInterstitialClosed;
			if (_adManager.IsInterstitialLoaded)
			{
				_adManager.ShowInterstitial();
				_adManager.sendAppsFlyerAdViewEvent("successful_view", "launch_game", string.Empty);
			}
			else
			{
				PhoenixDebug.Log("#ADS - MainMenu INTERSTITIAL NOT LOADED, START CALLING IN FOREGROUND", string.Empty);
				_adManager.interstitialReloadAttempts = 3;
				_adManager.LoadInterstitialInForeground(true);
			}
		}
		else
		{
			PhoenixDebug.LogError("#ADS - ShowNewGameInterstitialAd was called twice, prevented", string.Empty);
		}
	}

	/// <summary>
	/// Detaches first so a later dismissal cannot start the game a second time.
	/// </summary>
	public void __OnStartGameInterstitialClosed(string data = null)
	{
		_adManager.onActionInterstitialDismissedEvent -= __OnStartGameInterstitialClosed;
		StartPhoenix();
	}

	/// <summary>
	/// Offline shows a dialog that retries this method. Otherwise the contact page opens on top of
	/// the other UI, because SetAsLastSibling draws it last, and the banner is hidden so it does
	/// not cover the page. Closing the page continues to GoToActionPhase.
	/// </summary>
	private void OpenFeedbackDialog(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetDialog(string.Empty, OpenFeedbackDialog, null, true);
		}
		else
		{
			webviewNews.transform.SetAsLastSibling();
			webviewNews.SetActive(true);
			_webviewManager.Show(_webviewManager.LinkContact, webViewRectTrans, true, true, false, OnCloseFeedbackDialog);
			HideNativeBanner();
			OnEnableIconLoading(true);
		}
		if (gameManager.SOUND_ENABLE)
		{
            this.AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// Ends the rate-us feedback branch by moving on to GoToActionPhase, just as the other rate-us
	/// choices do.
	/// </summary>
	private void OnCloseFeedbackDialog()
	{
		if (webviewNews != null)
		{
			webviewNews.SetActive(false);
		}
		OnEnableIconLoading(false);
		if (gameManager.SOUND_ENABLE)
		{
            this.AudioController.PlaySfx(SFX_ID.CLOSE);
		}
		GoToActionPhase(null);
	}

	/// <summary>
	/// isShowingNativeMoreGamesScreen stops a second tap from showing the screen again while it is
	/// open. OnTapdaqMoreGamesDismissed clears the flag.
	/// </summary>
	public void OnBtnMoreGameClicked(string data = null)
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetDialog(string.Empty, OnBtnMoreGameClicked, null, true);
		}
		else if (_adManager.IsMoreAppsReady())
		{
			PhoenixDebug.Log("TAPDAQ IS SHOWING NATIVE MORE GAMES SCREEN: " + _adManager.isShowingNativeMoreGamesScreen, string.Empty);
			if (!_adManager.isShowingNativeMoreGamesScreen)
			{
				_adManager.isShowingNativeMoreGamesScreen = true;
				_adManager.ShowMoreApps();
			}
		}
	}

	/// <summary>
	/// Unlike Start, this shows the button only when cross promotion is on at startup, regardless
	/// of age.
	/// </summary>
	public void UpdateMoreGamesButton()
	{
		moreGamesButton.SetActive(AccountManager.Instance.ShowCrossPromotionOnStartUp);
	}

	/// <summary>
	/// The new-news flag is cleared before the page opens so the badge disappears at once.
	/// </summary>
	public void OnBtnNewsClicked(string data)
	{
		_analyticsManager.EmulationBoot();
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetDialog(string.Empty, OnBtnNewsClicked, null, true);
		}
		else
		{
			AccountManager.Instance.IsNewNews = false;
			RefreshAlert();
			webviewNews.transform.SetAsLastSibling();
			webviewNews.gameObject.SetActive(true);
			_webviewManager.Show(_webviewManager.LinkNews, webViewRectTrans, true, true, true, OnCloseNews);
			HideNativeBanner();
			OnEnableIconLoading(true);
		}
		if (gameManager.SOUND_ENABLE)
		{
            this.AudioController.PlaySfx(SFX_ID.OPEN);
		}
	}

	/// <summary>
	/// Assigning null drops every handler on the interstitial-dismissed event, so no callback from
	/// this menu fires after the scene changes.
	/// </summary>
	public void StartPhoenix(string data = null)
	{
		PhoenixDebug.LogError("#ADS/PHX - START PHOENIX", string.Empty);
		StopMusic();
		CanPlayMusic = false;
		HideNativeBanner();
		_adManager.onActionInterstitialDismissedEvent = null;
		sceneOpener.OpenScene("Loading");
	}

	/// <summary>
	/// Deletes slot -1 and clears the current path so the game starts fresh. Clearing the reconnect
	/// flag keeps the prompt from coming back.
	/// </summary>
	private void StartOver(string data = null)
	{
		_accManager.HasLocalSaveForReconnect = false;
		GameSave.Instance.Delete(-1);
		GameSave.Instance.CurFilePath = null;
		StartPhoenix();
	}

	/// <summary>
	/// Points the game at slot -1 so Loading resumes the local save.
	/// </summary>
	private void ResumeLocalSave(string data = null)
	{
		_accManager.HasLocalSaveForReconnect = false;
		GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(-1);
		StartPhoenix();
	}

	/// <summary>
	/// Polls every 0.5 seconds until a current scene exists. It signs in silently only with a
	/// previous sign-in and a valid token. Otherwise it clears isSigningServer so
	/// WaitThenLoadAllAds can go on.
	/// </summary>
	public IEnumerator WaitThenSignInGenesis()
	{
		while (sceneController.CurrentGameScene == null)
		{
			yield return new WaitForSeconds(0.5f);
		}
		if (_servicesManager.hasSignedInBefore && _servicesManager.isAccessTokenValid())
		{
			_servicesManager.SignIn(_servicesManager.SelfSignInCallBack, true);
		}
		else
		{
			_servicesManager.isSigningServer = false;
		}
	}

	public IEnumerator WaitThenLoadAllAds()
	{
		// Waits only while both conditions hold, so once a current scene exists the ads load even
		// if sign-in is still running.
		while (sceneController.CurrentGameScene == null && _servicesManager.isSigningServer)
		{
			yield return new WaitForSeconds(0.2f);
		}
		LoadAllAds();
		// On first launch, after one second the DorbetorForever offer opens with the IAP manager
		// wired in, the first-launch flag is cleared, and push, social and ad permissions are all
		// set to true.
		if (AgeGateGG.FirstTimeLauchGame)
		{
			yield return new WaitForSeconds(1f);
			dialogDorbetorForever = (DialogDorbetorForever)gameManager.DIALOG_OPENER.OpenDialog(prefabDorbetorForever, null);
			dialogDorbetorForever.SetupIAPManager(iapManager);
			dialogDorbetorForever.RemoveAdsThisGame = RemoveAdsThisGame;
			AgeGateGG.FirstTimeLauchGame = false;
			AgeGatePolicy.IsPushNotificationsAvailable = true;
			AgeGatePolicy.IsSocialNetworksAvailable = true;
			AgeGatePolicy.IsAdsAvailable = true;
		}
		else
		{
			if (_accManager.ShowCrossPromotionOnStartUp)
			{
				PhoenixDebug.Log("TAPDAQ CALL XPROMO ON START MAINMENU | APPOPEN = " + _analyticsManager.CacheCountAppOpen, string.Empty);
				// Cross promotion runs once per session (hasXPromoShowed) and only from the second
				// app open onward: CacheCountAppOpen of 2 or more.
				if (!_adManager.hasXPromoShowed && _analyticsManager.CacheCountAppOpen > 1)
				{
					ShowXPromotion();
				}
			}
			else
			{
				PhoenixDebug.Log("TAPDAQ SHOW ADS ON START UP = FALSE", string.Empty);
			}
			if (!NetworkManager.Instance.IsConnect)
			{
				// When offline, the connection is checked again with 2.5 passed to
				// CheckConnection, and the result goes to NonPayerOffline.
				NetworkManager.Instance.CheckConnection(NonPayerOffline, 2.5f);
			}
		}
	}

	private void NonPayerOffline(bool online)
	{
		// Warns only when the re-check failed and the network is still down.
		if (!online && !NetworkManager.Instance.IsConnect)
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyClasses.MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE"), MyClasses.MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY"));
		}
	}

	/// <summary>
	/// Requests ads through the scene component and resets the stored game-loaded flag.
	/// </summary>
	public void LoadAllAds()
	{
		GameSceneComponent.UpdateAds(false);
		if (IsGameLoaded)
		{
			IsGameLoaded = false;
		}
	}

	public void ShowXPromotion()
	{
		PhoenixDebug.Log("TAPDAQ SHOWXPROMOTION CALLED", string.Empty);
		// The dismissal handler is attached before either branch so OnTapdaqMoreGamesDismissed
		// runs however the promotion is shown. When it is not ready, it is shown automatically
		// after loading.
		_adManager.onTapdaqCrossPromotionDismissed += OnTapdaqMoreGamesDismissed;
		if (_adManager.IsXPromotionReady("main_menu"))
		{
			_adManager.ShowXPromotion("main_menu");
		}
		else
		{
			_adManager.AutoShowXPromotionAfterLoading(true);
		}
		_adManager.hasXPromoShowed = true;
	}

	public void SetLoadFilePath(string filepath)
	{
		gameManager.LoadFilePath = filepath;
	}

	public void RefreshBanner()
	{
		// Attaches the loaded handler only when the event has no handler at all. Because the
		// handler detaches itself, this re-arms it for each 10-second refresh without stacking
		// copies.
		if (_adManager.onActionBannerLoadedEvent == null)
		{
			_adManager.onActionBannerLoadedEvent += onActionBannerLoadedEvent;
		}
		// A banner that is showing is hidden and shown again before the new load is requested.
		if (isShowingNativeBanner)
		{
			HideNativeBanner();
			ShowNativeBanner();
		}
		LoadNativeBanner();
	}

	/// <summary>
	/// Runs once per subscription. The banner is shown only in the foreground, not under an open
	/// web page, and only for users who get ads.
	/// </summary>
	private void onActionBannerLoadedEvent(string arg)
	{
		_adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
		if (IsForeground && !webviewNews.activeInHierarchy)
		{
			if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
			{
				HideNativeBanner();
			}
			else
			{
				ShowNativeBanner();
			}
		}
		else
		{
			HideNativeBanner();
		}
	}

	/// <summary>
	/// Re-shows the banner after the news page closes unless the user is ads-free or under age in
	/// an ad-blocked region. ShowNativeBanner applies its own further checks.
	/// </summary>
	private void OnCloseNews()
	{
		if (webviewNews != null)
		{
			webviewNews.gameObject.SetActive(false);
			if (!AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion && !AccountManager.Instance.IsNoAdsVersion)
			{
				ShowNativeBanner();
			}
		}
		OnEnableIconLoading(false);
		if (gameManager.SOUND_ENABLE)
		{
            this.AudioController.PlaySfx(SFX_ID.CLOSE);
		}
	}

	public override void OnBecomeForeground()
	{
		base.OnBecomeForeground();
		if (AccountManager.Instance.IsNoAdsVersion || AccountManager.Instance.IsUnderAge_And_IsInAdBlockedRegion)
		{
			HideNativeBanner();
		}
		else
		{
			ShowNativeBanner();
		}
	}

	public override void OnBecomeBackground()
	{
		base.OnBecomeBackground();
		HideNativeBanner();
	}

	/// <summary>
	/// Fallback looks up the GameObject named "GameCore(Clone)", which is the default name Unity
	/// gives an instantiated prefab.
	/// </summary>
	public void Invite_Social(GameObject sender = null)
	{
		if (_facebookManager == null)
		{
			_facebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
		}
		_facebookManager.OnInvite();
	}

	private void OnEnableIconLoading(bool status)
	{
		webViewIconLoading.SetActive(status);
	}

	/// <summary>
	/// Offline shows a dialog whose retry goes through OnNoAdsButtonClicked, not straight back
	/// here. While a loading dialog is open, the tap is ignored so a purchase cannot start twice.
	/// </summary>
	public void RemoveAdsThisGame()
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else if (GameManager.mLoadingDialog == null)
		{
			purchaseItem("RemoveAdsThisGame");
		}
	}

	/// <summary>
	/// Buys as a subscription. If a loading dialog is already open, this tap closes it instead of
	/// starting a purchase.
	/// </summary>
	public void RemoveAdsAllGames()
	{
		if (!NetworkManager.Instance.IsConnect)
		{
			gameManager.CreateNoInternetSignInRequiredDialog(OnNoAdsButtonClicked, null, null, this);
		}
		else if (GameManager.mLoadingDialog == null)
		{
			purchaseItem("RemoveAdsAllGames", true);
		}
		else if (GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading();
			GameManager.mLoadingDialog = null;
		}
	}

	/// <summary>
	/// Any earlier loading dialog is closed before a new one opens. Its button is disabled so the
	/// player cannot dismiss it while the store responds. The result goes to OnPurchaseSuccessed or
	/// OnPurchaseFailed.
	/// </summary>
	public void purchaseItem(string productID, bool isSubscription = false)
	{
		PhoenixDebug.Log("#IAP - purchaseItem CALLED", string.Empty);
		if (GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading();
			GameManager.mLoadingDialog = null;
		}
		GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
		GameManager.mLoadingDialog.SetActiveButton(false);
		if (!isSubscription)
		{
			iapManager.purchaseProduct(productID, OnPurchaseSuccessed, OnPurchaseFailed);
		}
		else
		{
			iapManager.purchaseSubscription(productID, OnPurchaseSuccessed, OnPurchaseFailed);
		}
	}

	/// <summary>
	/// A SKU equal to the configured subscription item marks the purchase as a subscription. The
	/// purchase is then verified with the currency of iapManager.selectedSku under a fresh loading
	/// dialog, and the result goes to _OnCheckPayment.
	/// </summary>
	private void OnPurchaseSuccessed(Purchase purchaseInfo)
	{
		PhoenixDebug.Log("#IAP - OnPurchaseSuccess CALLED", string.Empty);
		bool isSubscribe = false;
		if (purchaseInfo.Sku == GameConfigs.Android_SubscriptionItem)
		{
			isSubscribe = true;
		}
		PhoenixDebug.Log("#IAP - OnPurchaseSuccessed: " + purchaseInfo, string.Empty);
		if (GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading();
			GameManager.mLoadingDialog = null;
		}
		if (purchaseInfo != null)
		{
			GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
			GameManager.mLoadingDialog.SetActiveButton(false);
			_accManager.VerifyGooglePayment(purchaseInfo, iapManager.selectedSku.CurrencyCode, _OnCheckPayment, isSubscribe);
		}
	}

	/// <summary>
	/// Every failure closes the loading dialog. Only a message containing "Item Already Owned" gets
	/// a dialog of its own.
	/// </summary>
	private void OnPurchaseFailed(int error, string message)
	{
		PhoenixDebug.LogError("#IAP - OnPurchaseFailed: eror: " + error + " ; message: " + message, string.Empty);
		if (GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading();
			GameManager.mLoadingDialog = null;
		}
		if (message.Contains("Item Already Owned"))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_ALREADY_OWNED"));
		}
	}

	private void _OnCheckPayment(string msg)
	{
		PhoenixDebug.Log("#IAP - _OnCheckPayment CALLED - PAYMENT ID: " + msg, string.Empty);
		bool flag = false;
		if (iapManager.selectedSku.Sku == "RemoveAdsAllGames")
		{
			flag = true;
		}
		// selectedSku is cleared here, once verification has returned.
		iapManager.selectedSku = null;
		// An empty reply means the purchase could not be made. A reply containing "ERROR:" is
		// shown as-is. Any other reply is the payment id. The success dialog's confirm and close
		// actions both pass it to ClampUserRole, so the role upgrade runs however that dialog is
		// dismissed.
		if (string.IsNullOrEmpty(msg))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_ERROR_CANT_BUY"));
		}
		else if (msg.Contains("ERROR:"))
		{
			GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR"), msg);
		}
		else
		{
			FirebaseSubscribeTopic.SubscribeUserPays();
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_PURCHASE_NO_ADS_SUCCESS");
			dialogNoAdsPurchaseSuccess = GameManager.CreateConfirmationDialog(string.Empty, title, content);
			dialogNoAdsPurchaseSuccess.confirmAction = ClampUserRole;
			dialogNoAdsPurchaseSuccess.closeAction = ClampUserRole;
			dialogNoAdsPurchaseSuccess.confirmData = msg;
		}
	}

	/// <summary>
	/// Closes any loading dialog, tells the DorbetorForever offer about the success when that offer
	/// was opened, and asks the account manager to upgrade the role. The result goes to
	/// ClampUserRoleCallback.
	/// </summary>
	private void ClampUserRole(string paymentID)
	{
		PhoenixDebug.Log("#IAP - ClampUserRole: " + paymentID, string.Empty);
		if (GameManager.mLoadingDialog != null)
		{
			PhoenixDebug.Log("#IAP - ClampUserRole - GameManager.mLoadingDialog != null - CLOSING mLoadingDialog", string.Empty);
			GameManager.mLoadingDialog.FinishedLoading();
			GameManager.mLoadingDialog = null;
		}
		if (dialogDorbetorForever != null)
		{
			dialogDorbetorForever.PurchaseSuccess();
		}
		_accManager.ClampUserRole(paymentID, ClampUserRoleCallback);
	}

	private void ClampUserRoleCallback(string msg)
	{
		PhoenixDebug.Log("ClampUserRoleCallback.msg: " + msg, string.Empty);
		// The code is the text after the last colon; for example "ERROR:120" gives "120", which
		// gets a dedicated dialog. Other codes first check the connection, so ClampUser_Error can
		// tell a lost connection from a server refusal.
		if (msg.Contains("ERROR:"))
		{
			string text = msg.Substring(msg.LastIndexOf(":") + 1);
			PhoenixDebug.Log("Cannot upgrade User's Role", string.Empty);
			if (text == "120")
			{
				string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_UPDATE_USER_ERROR_ALREADY_USE");
				string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_UPDATE_USER_ERROR_ALREADY_USE");
				GameManager.CreateConfirmationDialog(string.Empty, title, content);
			}
			else
			{
				StartCoroutine(ServicesManager.Instance.checkInternetConnection(ClampUser_Error));
			}
		}
		else
		{
			string msg2 = string.Empty;
			// The premium check comes first, so a user who is both premium and a subscriber sees
			// the this-game message.
			if (AccountManager.Instance.IsPremiumUser)
			{
				msg2 = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME");
			}
			else if (AccountManager.Instance.IsSubscribeUser)
			{
				msg2 = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
			}
			PhoenixDebug.Log("#IAP - CLAMP USER ROLE CALLBACK\n - IS PREMIUM USER: " + AccountManager.Instance.IsPremiumUser + "\n - IS NO ADS VERSION: " + AccountManager.Instance.IsNoAdsVersion, string.Empty);
			// Consuming the remove-ads-this-game purchase makes the store stop reporting it as
			// owned.
			Purchase purchase = iapManager.GetPurchase("RemoveAdsThisGame");
			if (purchase != null)
			{
				PhoenixDebug.LogError("#IAP - COMSUME ITEM ON CLAIM", string.Empty);
				OpenIAB.consumeProduct(purchase);
			}
			dialogRemoveAdConfirmed = GameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), msg2, CloseAllDialogsAfterBuyingNoAdsSuccess);
			// Refreshes ads, the no-ads button and the badges so the menu reflects the new role.
			GameSceneComponent.UpdateAds(false);
			GameSceneComponent.UpdateNoAdsButton();
			RefreshAlert();
		}
	}

	private void CloseAllDialogsAfterBuyingNoAdsSuccess(string msg = "")
	{
		sceneController.CurrentGameScene.CloseAllDialog(dialogRemoveAdConfirmed);
	}

	private void ClampUser_Error(bool isConnected)
	{
		if (!isConnected)
		{
			ServicesManager.Instance.showConnectionError();
		}
		else
		{
			string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR");
			string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR");
			GameManager.CreateConfirmationDialog(string.Empty, title, content);
		}
	}

	/// <summary>
	/// The no-ads badge needs both an interactable button and the unseen-alert flag. The news badge
	/// follows the account's new-news flag.
	/// </summary>
	public void RefreshAlert()
	{
		alertNoAds.SetActive(btnNoAds.interactable && IsNoAdsAlert);
		alertNews.SetActive(AccountManager.Instance.IsNewNews);
	}

	public void ShowNativeBanner()
	{
		// Shows the banner only when online, the main-menu native ad is loaded, and the user is
		// neither ads-free nor under age. If any of these fails, isShowingNativeBanner stays as it
		// was.
		if (NetworkManager.Instance.IsConnect && _adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX) && !AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
		{
			isShowingNativeBanner = true;
			_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, true);
		}
	}

	public void HideNativeBanner()
	{
		isShowingNativeBanner = false;
		_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, false);
	}

	public void LoadNativeBanner()
	{
		_adManager.LoadNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX);
	}

	private void ShowSubscribeDialog()
	{
		// isFirstCrossPromotion is cleared even when the dialog does not open, so only the first
		// call can show it. The user must also be at least AgeGatePolicy.EMAIL_COLLECTION_AGE.
		if (isFirstCrossPromotion && gameManager.ShouldShowSubscribeDialog() && AccountManager.Instance.UserAge >= AgeGatePolicy.EMAIL_COLLECTION_AGE)
		{
			dialogSubscribe = (DialogSubscribeNews)gameManager.DIALOG_OPENER.OpenDialog(prefabSubscribeNews, null);
			dialogSubscribe.onSubscribe = OnSubscribe;
		}
		isFirstCrossPromotion = false;
	}

	private void OnSubscribe(string data = null)
	{
		// Records the email as filled before the request finishes.
		PlayerPrefs.SetInt(key_email_filled, 1);
		StartCoroutine(SubscribeNews(data));
	}

	private IEnumerator SubscribeNews(string email)
	{
		GameManager.mLoadingDialog = gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
		GameManager.mLoadingDialog.SetActiveButton(false);
		// Basic authentication: "user:key" is encoded as ASCII, then Base64, and sent in the
		// Authorization header. The list id is put into the configured URL format.
		string basicAuthentication = GameConfigs.mailChimpUser + ":" + GameConfigs.mailChimpApiKey;
		string url = string.Format(GameConfigs.mailChimpURL, GameConfigs.mailChimpListID);
		WWWForm form = new WWWForm();
		form.AddField("email_address", email);
		form.AddField("status", "subscribed");
		// The body sent is this hand-built JSON; the email is passed through EscapeJsonString so
		// quotes or control characters cannot break it.
		string formData = "{\"status\": \"subscribed\", \"email_address\": \"" + EscapeJsonString(email) + "\" }";
		PhoenixDebug.Log("Form data: " + formData, string.Empty);
		System.Collections.Generic.Dictionary<string, string> headers = form.headers;
		headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(basicAuthentication));
		WWW www = new WWW(url, System.Text.Encoding.ASCII.GetBytes(formData), headers);
		// Polls every 0.5 seconds until the request completes, and only then closes the loading
		// dialog.
		while (!www.isDone)
		{
			yield return new WaitForSeconds(0.5f);
		}
		PhoenixDebug.Log(www.text, string.Empty);
		GameManager.mLoadingDialog.FinishedLoading();
		GameManager.mLoadingDialog = null;
		// On success the newsletter dialog is suppressed from then on, and the flow continues to
		// GoToActionPhase.
		if (string.IsNullOrEmpty(www.error))
		{
			DialogSubscribeNews.HideSubscribeDialog = true;
			GoToActionPhase();
			PhoenixDebug.Log(www.text, string.Empty);
		}
		else
		{
			// The error body is read as a MailChimpResult and its title is shown in the dialog; a
			// body that is none (a network error) shows the error itself.
			MailChimpResult mailChimpResult = null;
			try
			{
				mailChimpResult = JsonUtility.FromJson<MailChimpResult>(www.text);
			}
			catch (System.Exception)
			{
			}
			dialogSubscribe.txtError.text = (mailChimpResult != null) ? mailChimpResult.title : www.error;
			PhoenixDebug.Log(www.error, string.Empty);
			PhoenixDebug.Log(www.text, string.Empty);
		}
	}

	private static string EscapeJsonString(string value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
		foreach (char c in value)
		{
			switch (c)
			{
			case '"':
				sb.Append("\\\"");
				break;
			case '\\':
				sb.Append("\\\\");
				break;
			default:
				if (c < ' ')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
				break;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// The banner is hidden, and its pending load no longer shows it, whenever the menu is disabled.
	/// </summary>
	private void OnDisable()
	{
		isShowingNativeBanner = false;
		_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX, false);
		_adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
	}
}
