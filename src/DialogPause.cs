/*
 * Drives the in-game pause menu, relaying each button to a callback set by the caller and
 * reporting analytics when the menu opens and closes. It also manages the pause-menu native banner
 * ad. The ads manager comes from the PlayGameScene in Awake, and the analytics manager is injected
 * or found on the GameCore object. In ad builds for users who are not under age, a coroutine
 * reloads the banner every 10 seconds. Each load is shown through a one-shot handler on the ads
 * manager's loaded event. Saving is guarded by a short lock, and while a save sync runs it waits
 * on the account manager's sync callbacks before trying again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zenject;

public class DialogPause : BaseGameDialog
{
	public delegate void OnMainButtonClicked(GameObject sender);

	public delegate void OnSaveButtonClicked(GameObject sender);

	public delegate void OnResumeButtonClicked(GameObject sender);

	public delegate void OnShareButtonClicked(GameObject sender);

	public delegate void OnNativeAdButtonClicked(GameObject sender);

	public delegate void OnOptionsButtonClicked(GameObject sender);

	/// <summary>
	/// Filled by Zenject when this object is injected. Start and OnDestroy fall back to a lookup by
	/// object name when it was not.
	/// </summary>
	[Inject]
	private AnalyticsManager _analyticsManager;
	/// <summary>
	/// Overwritten in Awake with the play scene's ads manager, so any value assigned in the
	/// inspector is replaced.
	/// </summary>
	public AdsManager _adManager;

	public System.Action<string> onMainButtonClicked;
	public OnSaveButtonClicked onSaveButtonClicked;
	public OnResumeButtonClicked onResumeButtonClicked;
	public OnShareButtonClicked onShareButtonClicked;
	public OnNativeAdButtonClicked onNativeAdButtonClicked;
	public OnOptionsButtonClicked onOptionsButtonClicked;

	public DialogSaveLoad prefabDialogSave;
	public bool isShowingNativeBanner;
	public GameObject shareButton;

	/// <summary>
	/// Blocks Save and Resume from re-entering. It is cleared one second later through
	/// CallActionDelay.
	/// </summary>
	private bool isLock;

	private bool allowShowAds = true;
	/// <summary>
	/// Turning ads off hides the slot at once but leaves isShowingNativeBanner unchanged. Turning
	/// them on runs a full banner refresh.
	/// </summary>
	public bool AllowShowAds
    {
		get { return allowShowAds; }
		set 
		{ 
			allowShowAds = value; 
			if(!allowShowAds)
            {
				_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, false);
            }
			else
            {
				RefreshNativeBanner();
			}
		}
    }

	void Awake()
	{
		// Requires a PlayGameScene in the scene when this dialog wakes.
		_adManager = UnityEngine.Object.FindObjectOfType<PlayGameScene>().GameSceneComponent.GetAdsManager();
    }

    private DialogLoading dialogLoading;

    // Use this for initialization
    void Start()
    {
        if(_analyticsManager == null)
        {
			// The name matches the instantiated GameCore prefab.
			GameObject gameCore = GameObject.Find("GameCore(Clone)");
			_analyticsManager = gameCore.GetComponent<AnalyticsManager>();
		}
		_analyticsManager.PauseMenuOpen();

		// The refresh loop starts only in ad builds for users who are not under age.
		if (!AccountManager.Instance.IsNoAdsVersion && !AccountManager.Instance.IsUnderAge)
		{
			StartCoroutine(CRRefreshNativeAds());
		}
    }

	private IEnumerator CRRefreshNativeAds()
    {
        while (true)
        {
			// The first refresh comes 10 seconds after Start. The loop ends only when the
			// coroutine stops with this behaviour.
			yield return new WaitForSeconds(10);
            RefreshNativeBanner();
		}
	}

	private void RefreshNativeBanner()
    {
        // Subscribes only when the event has no handlers at all. This avoids stacking duplicate
        // handlers, but it also means nothing is added while another handler is attached.
        if(_adManager.onActionBannerLoadedEvent == null)
        {
			_adManager.onActionBannerLoadedEvent += onActionBannerLoadedEvent;
		}

		// A banner already on screen is hidden and shown again before a fresh ad is requested.
		if (isShowingNativeBanner)
        {
            HideNativeBanner();
			ShowNativeBanner();
		}
        LoadNativeBanner();
    }

	/// <summary>
	/// The handler removes itself, so each refresh leads to at most one show from the loaded event.
	/// </summary>
	void onActionBannerLoadedEvent(string arg)
	{
		_adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
		ShowNativeBanner();
	}

    void LoadNativeBanner()
	{
		_adManager.LoadNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
	}

	void ShowNativeBanner()
    {
		// If any condition fails, nothing changes and the showing flag keeps its previous value.
		if (NetworkManager.Instance.IsConnect 
			&& _adManager.IsNativeAdLoaded(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX) 
			&& !AccountManager.Instance.IsNoAdsVersion
			&& !AccountManager.Instance.IsUnderAge)
		{
			PhoenixDebug.Log("ADX - SHOWING PAUSE MENU NATIVE BANNER", string.Empty);
			// The flag is set even when ads are disallowed, so later hide paths still run for this
			// slot.
			isShowingNativeBanner = true;
			if (allowShowAds)
			{
				_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, true);
			}
		}
	}

	void HideNativeBanner()
    {
		PhoenixDebug.Log("ADX - NATIVE BANNER HIDING", string.Empty);
		isShowingNativeBanner = false;
		_adManager.ShowNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX, false);
	}

    void OnEnable()
    {
        // Invoke delays the first show by 0.3 seconds; OnDisable cancels it if the dialog closes
        // sooner.
        base.Invoke("ShowNativeBanner", 0.3f);

		// The share button appears only where the age-gate policy allows social networks.
		shareButton.SetActive(AgeGatePolicy.IsSocialNetworksAvailable);

	}

	void OnDisable()
    {
        CancelInvoke("ShowNativeBanner");
		if (isShowingNativeBanner)
        {
			HideNativeBanner();
        }
	}

    private void OnDestroy()
    {
		if(_analyticsManager == null)
        {
			GameObject gameCore = GameObject.Find("GameCore(Clone)");
			// If GameCore is already gone, the method returns here. The banner hide, the
			// unsubscription and the reload below are then skipped too.
			if(gameCore == null)
            {
				return;
            }
			_analyticsManager = gameCore.GetComponent<AnalyticsManager>();
		}
		_analyticsManager.PauseMenuClose();

		if (isShowingNativeBanner)
        {
            HideNativeBanner();
		}
		// After detaching the handler, a new pause-menu ad is requested as the dialog goes away.
		_adManager.onActionBannerLoadedEvent -= onActionBannerLoadedEvent;
		LoadNativeBanner();
	}

    public override void OnOpen(string data)
    {
        base.OnOpen(data);

        int highScore = gameManager.PlayGameScene.GetGenesisHighScore();
		// The score is reported only when the user is signed in, the score is positive and it
		// beats the cached best. For example, 1200 against 1000 is reported, while 0 never is.
		if (ServicesManager.Instance.IsUserSignIn() && highScore > 0 && highScore > ServicesManager.MyHighScore)
		{
            ServicesManager.Instance.ReportScore(highScore, SubmitScoreCallback);
		}
    }

    private void SubmitScoreCallback(bool success)
    {
        PhoenixDebug.Log("SubmitScoreCallback " + success);
    }

	public void OnMainClicked()
	{
        if (onMainButtonClicked != null)
        {
            // Passes "MainMenu" to the caller, then closes with "NO_SFX".
            onMainButtonClicked("MainMenu");
        }
        OnCloseClicked("NO_SFX");
	}

    public void OnSaveClicked()
    {
        if (isLock)
        {
            return;
        }

        // While a sync is running, any leftover loading dialogs are finished, sync callbacks are
        // registered and a buttonless loading dialog is shown. It returns without taking the lock.
        if (AccountManager.Instance.IsSaveSyncing)
        {
            if(GameManager.mLoadingDialog != null)
            {
                GameManager.mLoadingDialog.FinishedLoading(string.Empty);
                GameManager.mLoadingDialog = null;
            }
            if (dialogLoading != null)
            {
                dialogLoading.FinishedLoading(string.Empty);
            }

            // A successful sync re-enters OnSaveClicked, and a failed one offers the choice to try
            // again or continue.
            AccountManager.Instance.RegisterSaveSyncingCallback(_OnSaveSyncSuccess, _OnSaveSyncFail, 15.0f);
            string wait = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_SAVE_SYNCING");
            dialogLoading = gameManager.CreateLoadingDialog(string.Empty, wait, null);
            dialogLoading.SetActiveButton(false);
            return;
        }
        // The lock is taken before the callback and the save, and released one second later.
        isLock = true;
        if (onSaveButtonClicked != null)
        {
            onSaveButtonClicked(gameObject);
        }
        gameManager.PlayGameScene.SaveAndCloseWhenCompleted();
        gameManager.PlayGameScene.CallActionDelay(() => { isLock = false; }, 1.0f);
    }

    public void OnResumeClicked()
	{
        // The banner is hidden even when the lock then rejects the click.
        if (isShowingNativeBanner)
        {
            HideNativeBanner();
        }

        if (isLock)
        {
            return;
        }
        isLock = true;

        // The dialog closes before the resume callback fires.
        OnCloseClicked("false");
        if (onResumeButtonClicked != null)
        {
            onResumeButtonClicked(gameObject);
        }
        gameManager.PlayGameScene.CallActionDelay(() => { isLock = false; }, 1.0f);
    }

    /// <summary>
    /// isConnected is ignored so the method fits the retry callback. The open sound plays whether
    /// or not the device is connected.
    /// </summary>
    public void OnShareClicked(bool isConnected)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnShareClicked;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, "SignInFB", true);
        }
        else
        {
            if (onShareButtonClicked != null)
            {
                onShareButtonClicked(gameObject);
            }
        }

        if (gameManager.SOUND_ENABLE)
            AudioController.PlaySfx(SFX_ID.OPEN);

    }

    public void OnOptionsClicked()
    {
        if (onOptionsButtonClicked != null)
        {
            onOptionsButtonClicked(gameObject);
        }
    }

    private void _OnClickTryAgainSync(string data)
    {
        // Trying again re-runs the full save path, which may wait on a sync once more.
        OnSaveClicked();
    }

    private void _ShowDialogSave(string data)
    {
        // Continuing clears the syncing flag so the save dialog, opened with "save", does not wait
        // again.
        AccountManager.Instance.IsSaveSyncing = false;
        gameManager.DIALOG_OPENER.OpenDialog(prefabDialogSave, "save");
    }

    private void _OnSaveSyncSuccess()
    {
        PhoenixDebug.Log("_OnSaveSyncSuccess " + dialogLoading);
        // dialogLoading was created by OnSaveClicked and is cleared before re-entering it, so a
        // new loading dialog can be created.
        dialogLoading.FinishedLoading(null);
        dialogLoading = null;
        OnSaveClicked();
    }

    private void _OnSaveSyncFail(AccountManager.ESaveSyncingError error)
    {
        PhoenixDebug.Log("_OnSaveSyncFail " + dialogLoading);
        dialogLoading.FinishedLoading(null);
        dialogLoading = null;
        string tryAgain = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_TRY_AGAIN");
        string continueStr = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CONTINUE");
        // Timeout and other errors differ only in their title and content keys; both offer the
        // same two buttons.
        if (error == AccountManager.ESaveSyncingError.TIMEOUT)
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_TIMEOUT");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_TIMEOUT");
            gameManager.CreateYesNoDialog(string.Empty, title, content, tryAgain, continueStr, _OnClickTryAgainSync, _ShowDialogSave, true, true, null);
        }
        else
        {
            string title = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_TITLE_SAVE_SYNCING_ERROR");
            string content = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SAVE_SYNCING_ERROR");
            gameManager.CreateYesNoDialog(string.Empty, title, content, tryAgain, continueStr, _OnClickTryAgainSync, _ShowDialogSave, true, true, null);
        }
    }
}
