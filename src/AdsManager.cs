using MyClasses;
using Framework.Ads;
using FyberPlugin;
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenject;

public class AdsManager : MonoBehaviour
{
    [Inject]
    private AnalyticsManager mAnalyticsManager;

    [Inject]
    protected GameManager gameManager;

    #region PRIVATE MEMBERS

    private IAdType m_InterstitialType = IAdType.Mopub;

    private CaldeZaMoPubNativeAd mCaldeZaMoPubNativeAd;

    public bool isAdsManagerInited = false;

    /*-----------------------------------------*/

    public bool willShowXPromotionAfterLoading = false;

    public bool willShowMoreGamesAfterLoading = false;

    public bool willShowInterstitialAfterLoading = false;

    public bool willShowFyberRewardVideoAfterLoading = false;

    public bool hasXPromoShowed = false;

    public bool isShowingNativeMoreGamesScreen = false;

    public bool skipShowingAdOnResume = false;

    public bool isInMoreGamesPhase = false;

    bool isInterstitialAvailable = false;

    bool isInterstitialLoading = false;

    bool isInterstitialShowing = false;

    public bool IsInterstitialLoading {
        get {
            return this.isAdsManagerInited ? this.isInterstitialLoading : false;
        }
    }

    public bool IsInterstitialLoaded {
        get {
            return this.isAdsManagerInited ? this.isInterstitialAvailable : false;
        }
    }

    public bool IsInterstitialShowing {
        get {
            return this.isAdsManagerInited ? this.isInterstitialShowing : false;
        }
    }

    /*-----------------------------------------*/

    bool isFyberRewardVideoAvailable = false;

    bool isFyberRewardVideoLoading = false;

    bool isFyberRewardVideoShowing = false;

    public bool IsFyberRewardVideoLoaded {
        get {
            if (!this.isAdsManagerInited) {
                return false;
            }
            return this.fyberRewardVideoAd != null;
        }
    }

    /*-----------------------------------------*/

    bool isTapdaqInterstitialShowing = false;

    bool isCrossPromotionLoaded = false;


    #endregion

    public int interstitialReloadAttempts = 0;
    public int fyberRVLoadAttempts = 0;

    #region EVENTS

    public Action<string> onActionBannerLoadedEvent;
    public Action<string> onActionInterstitialLoadedEvent;
    public Action<string> onActionInterstitialFailedEvent;
    public Action<string> onActionInterstitialDismissedEvent;

    public Action<string> onActionRewardedVideoFyberLoadedEvent;
    public Action<string> onActionRewardedVideoFyberFailedEvent;
    public Action<string> onActionRewardedVideoFyberReceivedRewardEvent;

    public Action<string> onActionCrossPromotionLoadedEvent;
    public Action<string> onActionCrossPromotionFailedEvent;

    public Action<string> onTapdaqCrossPromotionDismissed;

    #endregion

    #region DIALOGS

    public DialogLoading dialogLoading;
    public DialogConfirmation dialogConfirm;

    #endregion

    public GameManager GameManager {
        get {
            return this.gameManager;
        }
        set {
            this.gameManager = value;
        }
    }

    #region FYBER SPECIFIC

    //Fyber RV Ad
    private FyberPlugin.Ad fyberRewardVideoAd;

    // AppsFlyer Tracker Callbacks
    private AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks;

    #endregion

    // Init
    public void Init() {

        NoahPass_AppID = GameConfigs.androidNoahPassAppID;
        NoahPass_SecretKey = GameConfigs.androidNoahPassSecretKey;
        NoahPass_ActionID = GameConfigs.androidNoahPassActionID;

        // Initialize the ad network component:
        Configuration.LoadAdUnitIDConfig( "IS_SPACE_HARRIER_II" );

        /*** APPSFLYER ***/
        if (appsFlyerTrackerCallbacks == null) {
            appsFlyerTrackerCallbacks = this.gameObject.AddComponent<AppsFlyerTrackerCallbacks> ();
        }
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(false);

        AppsFlyer.setAppID("com.dorbetor.SpaceHarrierII");
        /*** APPSFLYER ***/

        #region NATIVE ADS

        if (mCaldeZaMoPubNativeAd == null) {
            mCaldeZaMoPubNativeAd = this.gameObject.AddComponent<CaldeZaMoPubNativeAd>();
            InitNativeAd("GameCore(Clone)");
        }

        #endregion

        #region BANNER ADS

        // Assigning MoPub events
        MoPubManager.onAdLoadedEvent += onAdLoadedEvent; /* float height */
        MoPubManager.onAdFailedEvent += onAdFailedEvent; /* string errorMsg */
        MoPubManager.onAdClickedEvent += onAdClickedEvent; /* string adUnitId */

        MoPubManager.onAdExpandedEvent += onAdExpandedEvent; /* string adUnitId */
        MoPubManager.onAdCollapsedEvent += onAdCollapsedEvent; /* string adUnitId */

        #endregion
        //

        #region INTERSTITIAL_ADS

        //Initialize Ad Network and subscribe to events:
        if (m_InterstitialType == IAdType.Mopub) {

            MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded; /* string adUnitId */
            MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed; /* string errorMsg */
            MoPubManager.onInterstitialShownEvent += OnInterstitialShown; /* string adUnitId */
            MoPubManager.onInterstitialClickedEvent += OnInterstitialPressed; /* string adUnitId */
            MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed; /* string adUnitId */
            MoPubManager.onInterstitialExpiredEvent += OnInterstitialExpired; /* string adUnitId */

            MoPub.loadInterstitialPluginsForAdUnits(Configuration.getInterstitialAdUnit(IAdType.Mopub));

        } else if (m_InterstitialType == IAdType.AppLovin) {
            #if UNITY_ANDROID || UNITY_IOS
            AppLovin.SetSdkKey(Configuration.getInterstitialAdUnit(IAdType.AppLovin)[0]);
            AppLovin.SetUnityAdListener("GameCore");
            AppLovin.InitializeSdk ();
            #endif
        }

        #endregion
        //

        #region REWARD_VIDEO_ADS_FYBER

        // Attatch Callbacks:
        FyberCallback.NativeError += OnFyberNativeExceptionReceivedFromSDK; /* string message */
        FyberCallback.RequestFail += OnFyberRequestFailed; /* RequestError error */
        FyberCallback.AdAvailable += OnFyberAdAvailable; /* Ad ad */
        FyberCallback.AdNotAvailable += OnFyberAdNotAvailable; /* AdFormat adFormat */
        FyberCallback.AdStarted += OnFyberAdStarted; /* Ad ad */
        FyberCallback.AdFinished += OnFyberAdFinished; /* AdResult result */

        // Fyber settings and start
        Fyber.With(Configuration.FyberAppId)
             .WithSecurityToken(Configuration.FyberSecurityToken)
             .Start();

        // Enable Fyber Logging
        FyberLogger.EnableLogging(false);
        #endregion

        #region NoahpassInit

        NoahHandler.Instance.Init(NoahPass_AppID, NoahPass_SecretKey, NoahPass_ActionID);
        NoahHandler.NoahDebug = false;
        PhoenixDebug.Log("[FromGameConfig] :: NoahPass AppID: " + GameConfigs.iosNoahPassAppID + " - NoahPass Action ID: " + GameConfigs.iosNoahPassActionID);
        PhoenixDebug.Log("[AdsManager] :: NoahPass AppID: " + NoahPass_AppID + " - NoahPass Action ID: " + NoahPass_ActionID);
        if (!NoahHandler.Instance.IsAvailable) {
            NoahHandler.Instance.Connect();
        }
        #endregion NoahpassInit

        #region TAPDAQ_INIT_CODE

        // Declare events to register Tapdaq callbacks
        Tapdaq.TDCallbacks.AdAvailable += OnTDAdAvailable;

        Tapdaq.TDCallbacks.AdNotAvailable += OnTDAdNotAvailable;

        Tapdaq.TDCallbacks.AdClosed += OnTDAdClose;

        Tapdaq.TDCallbacks.TapdaqConfigLoaded += OnTDConfigLoaded;

        Tapdaq.AdManager.Init(GameConfigs.android_tapdaq_applicationId, GameConfigs.android_tapdaq_clientKey);

        #endregion

        isAdsManagerInited = true;

        /* Analytics Implementation */
        mAnalyticsManager.AdInitialize();
    }

    /*-----------------------------------------*/

    #region INTERSTITIAL ADS MANAGER

    // Runs on the background without showing a Loading Dialog
    public void LoadInterstitialInBackground(bool showWhenDone = false) {

        PhoenixDebug.LogErrorFormat("#ADS - LOAD IN BACKGROUND - isAdManagerInited = {0} | isInterstitialLoading = {1} | willShow = {2}",
                                                isAdsManagerInited, isInterstitialLoading, showWhenDone);

        if (!isAdsManagerInited || isInterstitialLoading) {
            return;
        }

        isInterstitialLoading = true;
        willShowInterstitialAfterLoading = showWhenDone;

        switch (m_InterstitialType) {
            case IAdType.Mopub:
                MoPub.requestInterstitialAd(Configuration.getInterstitialAdUnit(IAdType.Mopub)[0]);
                break;

            case IAdType.AppLovin:
                #if UNITY_ANDROID || UNITY_IOS
                AppLovin.LoadInterstitial();
                #endif
                break;
        }
    }

    // Runs on the foreground and shows a Loading Dialog
    public void LoadInterstitialInForeground(bool showWhenDone = false) {

        PhoenixDebug.LogErrorFormat("#ADS - LOAD IN FOREGROUND - isAdManagerInited = {0} | isInterstitialLoading = {1} | willShow = {2}",
                                                isAdsManagerInited, isInterstitialLoading, showWhenDone);

        if (!isAdsManagerInited) {
            return;
        }

        if (dialogLoading == null) {
            string dialogMessage = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING");
            dialogLoading = this.gameManager.CreateLoadingDialog(string.Empty, dialogMessage, null);
            if (dialogLoading != null) {
                dialogLoading.CanBeClosedByPhysicalBackBtn = false;
                dialogLoading.SetActiveButton(false);
            }
        }

        if (!isInterstitialLoading) {
            this.isInterstitialLoading = true;
            willShowInterstitialAfterLoading = showWhenDone;

            switch (m_InterstitialType) {
                case IAdType.Mopub:
                    MoPub.requestInterstitialAd(Configuration.getInterstitialAdUnit(IAdType.Mopub)[0]);
                    break;

                case IAdType.AppLovin:
                    #if UNITY_ANDROID || UNITY_IOS
                    AppLovin.LoadInterstitial();
                    #endif
                    break;
            }
        } else {
            willShowInterstitialAfterLoading = true;
        }

        Invoke("TimeoutInterstitialLoad", 10.0f);
    }

    #endregion

    /*-----------------------------------------*/

    //////////////////////////////////////////////////////////////////
    ////////      INTERSTITIAL ADS RELATED METHODS        ////////////
    //////////////////////////////////////////////////////////////////

    #region CALLBACK METHODS

    //////////////////////////////////////////////////////////////////
    //          MOPUB                                               //
    //////////////////////////////////////////////////////////////////
    void OnInterstitialLoaded(string data = null) {
        CancelInvoke("TimeoutInterstitialLoad");

        PhoenixDebug.Log("#ADS - MOPUB - INTERSTITIAL LOADED - willShow = " + willShowInterstitialAfterLoading);

        this.isInterstitialLoading = false;
        this.isInterstitialAvailable = true;

        /* Analytics Implementation */
        mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);
        this.mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.interstitial);

        if (willShowInterstitialAfterLoading) {
            ShowInterstitial();

            willShowInterstitialAfterLoading = false;
        }

        /* Call the registered events on external callers. */
        if (this.onActionInterstitialLoadedEvent != null) {
            onActionInterstitialLoadedEvent(data);
        }
    }

    void OnInterstitialFailed(string data = null) {
        CancelInvoke("TimeoutInterstitialLoad");

        PhoenixDebug.LogError("#ADS - ___OnInterstitialFailed - attempts = " + interstitialReloadAttempts);

        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.interstitial);

        this.isInterstitialLoading = false;

        interstitialReloadAttempts--;

        if (interstitialReloadAttempts >= 0) {
            LoadInterstitialInBackground(willShowInterstitialAfterLoading);
        } else {
            /* Reset trigger */
            willShowInterstitialAfterLoading = false;

            /* Notify player of failure */
            if (this.dialogLoading != null) {
                this.dialogLoading.txtTitle.text = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
                this.dialogLoading.loadingCancelAction += OnInterstitialDismissed;
                this.dialogLoading.SetActiveButton(true);
            }

            /* Let other classes perform actions like enabling pause button */
            if (this.onActionInterstitialFailedEvent != null) {
                onActionInterstitialFailedEvent(data);
            }
        }
    }

    public void ShowInterstitial() {

        if (!isAdsManagerInited) {
            return;
        }

        this.isInterstitialAvailable = false;
        this.isInterstitialShowing = true;

        PhoenixDebug.LogError("#ADS - ___ShowInterstitial = " + isInterstitialShowing);

        switch (m_InterstitialType) {
            case IAdType.Mopub:
                PhoenixDebug.Log("#ADS - INTERSTITIAL: MoPub");
                MoPub.showInterstitialAd(Configuration.getInterstitialAdUnit(IAdType.Mopub)[0]);
                break;

            case IAdType.AppLovin:
                PhoenixDebug.Log("#ADS - INTERSTITIAL: AppLovin");
                #if UNITY_ANDROID || UNITY_IOS
                AppLovin.ShowInterstitial();
                #endif
                break;
        }

        /* Delay resetting watch ad request */
        Invoke("ResetInterstitialAdConfirmationFlags", 1.0f);
    }

    public void OnInterstitialDismissed(string data = null) {
        this.isInterstitialShowing = false;
        this.isInterstitialAvailable = false;

        /* Preload the next ad */
        LoadInterstitialInBackground();

        /* Reset sounds */
        if (this.gameManager.PlayGameScene) {
            this.gameManager.PlayGameScene.SetMusicVolume(1.0f);
        }

        /* Calls when foreground hidden event happened */
        if (this.dialogLoading != null) {
            this.dialogLoading.onClosePopDialogAction = null;
            this.dialogLoading.OnCloseClicked();
        }

        if (this.onActionInterstitialDismissedEvent != null) {
            onActionInterstitialDismissedEvent(data);
        }
    }

    void OnInterstitialShown(string data = null) {
        PhoenixDebug.Log("#ADS - ___OnInterstitialShown called");
        this.isInterstitialShowing = true;
        this.isInterstitialAvailable = false;

        if (this.gameManager.PlayGameScene) {
            this.gameManager.PlayGameScene.SetMusicVolume(0.0f);
        }
    }

    void OnInterstitialPressed(string data = null) {
        PhoenixDebug.Log("#ADS - INTERSTITIAL PRESSED");
        this.mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.interstitial);

        this.isInterstitialAvailable = false;
    }

    void OnInterstitialExpired(string data = null) {
        PhoenixDebug.Log("#ADS - INTERSTIAL EXPIRED");

        this.isInterstitialAvailable = false;
    }

    void TimeoutInterstitialLoad() {
        if (this.dialogLoading != null) {
            if (willShowInterstitialAfterLoading) {
                if (isInterstitialAvailable) {
                    PhoenixDebug.LogError("#ADS - MOPUB - AD TIMEOUT - SUCCESS");

                    ShowInterstitial();
                } else {
                    PhoenixDebug.LogError("#ADS - MOPUB - AD TIMEOUT - FAILED - WILLSHOW = TRUE");

                    this.interstitialReloadAttempts = 0;

                    OnInterstitialFailed();
                }
            } else {
                PhoenixDebug.LogError("#ADS - MOPUB - AD TIMEOUT - FAILED - WILLSHOW = FALSE");

                this.interstitialReloadAttempts = 0;

                OnInterstitialFailed();
            }
        }
    }

    #endregion

    void ResetInterstitialAdConfirmationFlags() {
        if (this.gameManager.MainMenuScene) {
            this.gameManager.MainMenuScene.hasNewGameWatchAdConfirmed = false;
            this.gameManager.MainMenuScene.hasAdWatchConfirmed = false;
            this.gameManager.MainMenuScene.hasAdWatchDialogShown = false;
        }
    }

    //////////////////////////////////////////////////////////////////
    ////////               NATIVE ADS RELATED METHODS     ////////////
    //////////////////////////////////////////////////////////////////

    #region NATIVE_ADS

    /* For New Native Ad Plugin */
    public static int NATIVE_ADS_MAIN_MENU_INDEX = 0;
    public static int NATIVE_ADS_PAUSE_MENU_INDEX = 1;

    public void InitNativeAd(string goName) {

        if (mCaldeZaMoPubNativeAd != null) {
            mCaldeZaMoPubNativeAd.InitNativeAd(goName);
        }

    }

    public void SetKeywordNativeAd(string kw = "") {
        if (mCaldeZaMoPubNativeAd != null) {
            mCaldeZaMoPubNativeAd.SetKeywordNativeAd(kw);
        }
    }

    public void LoadNativeAd(int index) {

        if (!isAdsManagerInited) {
            return;
        }

        /* FOR MOPUB */
        if (mCaldeZaMoPubNativeAd != null) {
            mCaldeZaMoPubNativeAd.LoadNativeAd(index);
        }
    }

    public bool IsNativeAdLoaded(int index) {

        if (!isAdsManagerInited) {
            return false;
        }

        /* FOR MOPUB */
        if (mCaldeZaMoPubNativeAd != null) {
            return mCaldeZaMoPubNativeAd.IsNativeAdLoaded(index);
        }

        return false;
    }

    public void ShowNativeAd(int index, bool isShow) {

        if (!isAdsManagerInited) {
            return;
        }

        /* FOR MOPUB */
        if (mCaldeZaMoPubNativeAd != null) {
            mCaldeZaMoPubNativeAd.ShowNativeAds(index, isShow);
        }

    }

    #endregion

    //////////////////////////////////////////////////////////////////
    ////////      BANNER ADS RELATED METHODS              ////////////
    //////////////////////////////////////////////////////////////////

    #region BANNER ADS METHOD


    public void DestroyBanner() {

        if (!isAdsManagerInited) {
            return;
        }

        MoPub.destroyBanner(Configuration.getBannerAdUnit(IAdType.Mopub)[0]);
    }

    #endregion

    //////////////////////////////////////////////////////////////////
    ////////     TAPDAQ RELATED METHODS                   ////////////
    //////////////////////////////////////////////////////////////////

    #region TAPDAQ METHODS

    public bool IsTapdaqInterstitialShowing {
        get {
            if (!isAdsManagerInited) {
                return true;
            }

            return this.isTapdaqInterstitialShowing;
        }
        set {
            this.isTapdaqInterstitialShowing = value;
        }
    }

    void OnTDAdAvailable(Tapdaq.TDAdEvent e) {
        if (e.adType == "INTERSTITIAL" && willShowXPromotionAfterLoading) {
            willShowXPromotionAfterLoading = false;
            ShowXPromotion("main_menu");
        }

        if (e.adType == "MORE_APPS") {
        }

        if (this.onActionCrossPromotionLoadedEvent != null) {
            onActionCrossPromotionLoadedEvent(e.message);
        }
    }

    void OnTDAdNotAvailable(Tapdaq.TDAdEvent e) {
        if (this.onActionCrossPromotionFailedEvent != null) {
            onActionCrossPromotionFailedEvent(e.message);
        }
    }

    void OnTDAdClose(Tapdaq.TDAdEvent e) {
        if (e.adType == "MORE_APPS") {
            isShowingNativeMoreGamesScreen = false;
        }

        this.isTapdaqInterstitialShowing = false;

        if (this.onTapdaqCrossPromotionDismissed != null) {
            onTapdaqCrossPromotionDismissed(e.message);
        }
    }

    void OnTDConfigLoaded() {
        PhoenixDebug.Log("TAPDAQ CONFIG LOADED");

        LoadMoreAppsWithPredefinedConfig();

        LoadXPromotion();
    }

    public void DisplayMoreApps() {
        if (IsMoreAppsReady()) {
            ShowMoreApps();
        } else {
            LoadMoreAppsWithPredefinedConfig();
        }
    }

    public void LoadMoreAppsWithPredefinedConfig() {
        PhoenixDebug.Log("TAPDAQ LOADING MORE APPS WITH CONFIG");
        Tapdaq.TDMoreAppsConfig adConfig = new Tapdaq.TDMoreAppsConfig();

        adConfig.headerText = MyLocalizationManager.LoadKey("Tapdaq Header");
        adConfig.installedAppButtonText = "Play";

        adConfig.SetHeaderTextColor(new Color32(255, 255, 255, 255));
        adConfig.SetHeaderColor(new Color32(3, 3, 4, 255));
        adConfig.SetHeaderCloseButtonColor(new Color32(235, 73, 77, 255));
        adConfig.SetBackgroundColor(new Color32(33, 33, 33, 255));
        adConfig.SetAppNameColor(new Color32(255, 255, 255, 255));
        adConfig.SetAppButtonColor(new Color32(59, 133, 37, 255));
        adConfig.SetAppButtonTextColor(new Color32(255, 255, 255, 255));
        adConfig.SetInstalledAppButtonColor(new Color32(40, 90, 245, 255));
        adConfig.SetInstalledAppButtonTextColor(new Color32(255, 255, 255, 255));

        Tapdaq.AdManager.LoadMoreAppsWithConfig(adConfig);
    }

    public bool IsMoreAppsReady() {
        if (Tapdaq.AdManager.IsMoreAppsReady()) {
            PhoenixDebug.Log("TAPDAQ MORE APPS READY");
        } else {
            PhoenixDebug.Log("TAPDAQ MORE APPS NOT READY");
        }

        return Tapdaq.AdManager.IsMoreAppsReady();
    }

    public void ShowMoreApps() {
        PhoenixDebug.Log("TAPDAQ MORE APPS SHOWING");

        Tapdaq.AdManager.ShowMoreApps();
    }

    public void LoadCrossPromotion() {
        if (!isAdsManagerInited) {
            return;
        }

        PhoenixDebug.Log("TAPDAQ LOADING INTERSTITIAL");
        Tapdaq.AdManager.LoadInterstitial("main_menu");
    }

    public void LoadXPromotion(bool showWhenDone = false, string tag = "main_menu") {
        AutoShowXPromotionAfterLoading(showWhenDone);

        PhoenixDebug.Log("TAPDAQ LOADING [" + tag + "]");
        Tapdaq.AdManager.LoadInterstitial(tag);
    }

    public bool IsXPromotionReady(string tag = "main_menu") {
        if (!isAdsManagerInited) {
            PhoenixDebug.Log("TAPDAQ ADS NOT INITIALISED - NOT READY");

            return false;
        } else {
            if (Tapdaq.AdManager.IsInterstitialReady(tag)) {
                PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] READY");

                return true;
            }

            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] NOT READY");
            return false;
        }
    }

    public void AutoShowXPromotionAfterLoading(bool enabled) {
        this.willShowXPromotionAfterLoading = enabled;
    }

    public void ShowXPromotion(string tag = "main_menu") {
        if (!isAdsManagerInited) {
            PhoenixDebug.Log("TAPDAQ ADS NOT INITIALISED - NOT SHOWING");
        } else {
            if (Tapdaq.AdManager.IsInterstitialReady(tag)) {
                PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] SHOWING");

                Tapdaq.AdManager.ShowInterstitial(tag);
                this.isTapdaqInterstitialShowing = true;
            } else {
                PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] NOT SHOWING");
            }
        }
    }

    public bool IsCrossPromotionLoaded(string tag = "main_menu") {
        PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] READY");
        if (!isAdsManagerInited) {
            return false;
        }

        return Tapdaq.AdManager.IsInterstitialReady(tag);
    }

    public void ShowCrossPromotion(string tag = "main_menu") {
        if (!isAdsManagerInited) {
            return;
        }

        if (Tapdaq.AdManager.IsInterstitialReady(tag)) {
            PhoenixDebug.Log("TAPDAQ INTERSTITIAL [" + tag + "] SHOWING");
            Tapdaq.AdManager.ShowInterstitial(tag);
        }
    }

    #endregion

    //////////////////////////////////////////////////////////////////
    ////////     FYBER REWARD VIDEO RELATED METHODS       ////////////
    //////////////////////////////////////////////////////////////////

    #region FYBER_FOREGROUND_METHODS

    // Runs on the foreground and shows the Loading Dialog
    public void LoadFyberRewardVideoInForeground() {

        PhoenixDebug.LogError("#ADS - FYBER - AD LOAD IN FOREGROUND");

        if (!isAdsManagerInited) {
            return;
        }

        if (dialogLoading == null) {
            string dialogMessage = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING");
            dialogLoading = this.gameManager.CreateLoadingDialog(string.Empty, dialogMessage, null);
            if (dialogLoading != null) {
                dialogLoading.CanBeClosedByPhysicalBackBtn = false;
                dialogLoading.SetActiveButton(false);
            }
        }

        if (!isFyberRewardVideoLoading) {
            var request = RewardedVideoRequester
                                            .Create()
                                            .NotifyUserOnCompletion(false);

            request.Request();
        }

        willShowFyberRewardVideoAfterLoading = true;

        Invoke("TimeoutFyberRewardVideoLoad", 10.0f);
    }

    public void ShowFyberRewardVideo() {

        PhoenixDebug.Log("#ADS - FYBER - AD SHOW");


        if (!isAdsManagerInited) {
            return;
        }

        willShowFyberRewardVideoAfterLoading = false;

        if (fyberRewardVideoAd != null) {
            fyberRewardVideoAd.Start();
            fyberRewardVideoAd = null;
            isFyberRewardVideoAvailable = false;
        }

        this.isFyberRewardVideoShowing = true;
    }

    #endregion

    #region FYBER_CALLBACK_METHODS

    void OnFyberNativeExceptionReceivedFromSDK(string message) {

    }

    public bool IsShowingFyberRewardVideo {
        get {
            if (!isAdsManagerInited) {
                return false;
            }

            return this.isFyberRewardVideoShowing;
        }
    }

    void OnFyberAdAvailable(Ad ad) {
        CancelInvoke("TimeoutFyberRewardVideoLoad");
        PhoenixDebug.Log("#ADS - FYBER - AD AVAILABLE");
        switch (ad.AdFormat) {
            case AdFormat.REWARDED_VIDEO:
                this.fyberRewardVideoAd = ad;
                this.isFyberRewardVideoAvailable = true;

                if (willShowFyberRewardVideoAfterLoading) {
                    ShowFyberRewardVideo();
                }

                if (this.onActionRewardedVideoFyberLoadedEvent != null) {
                    onActionRewardedVideoFyberLoadedEvent("REWARDED_VIDEO");
                }
                break;
        }
    }

    void OnFyberAdNotAvailable(AdFormat adFormat) {
        CancelInvoke("TimeoutFyberRewardVideoLoad");
        PhoenixDebug.Log("#ADS - FYBER - AD NOT AVAILABLE");

        switch (adFormat) {
            case AdFormat.REWARDED_VIDEO:
                this.fyberRewardVideoAd = null;
                this.isFyberRewardVideoAvailable = false;

                if (this.dialogLoading != null) {
                    string title = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
                    string button = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
                    this.dialogLoading.txtTitle.text = title;
                    this.dialogLoading.txtButtonDone.text = button;
                    this.dialogLoading.SetActiveButton(true);
                    this.dialogLoading.loadingCancelAction -= OnFyberAdCloseAfterLoadingFailed;
                    this.dialogLoading.loadingCancelAction += OnFyberAdCloseAfterLoadingFailed;
                }

                sendAppsFlyerAdViewEvent("ad_failed", "save_game", "");

                if (this.onActionRewardedVideoFyberFailedEvent != null) {
                    onActionRewardedVideoFyberFailedEvent("REWARDED_VIDEO");
                }
                break;
        }
    }

    void OnFyberRequestFailed(RequestError error) {
        CancelInvoke("TimeoutFyberRewardVideoLoad");
        PhoenixDebug.LogError("#ADS - FYBER - REQUEST FAILED");

        if (this.dialogLoading != null) {
            string title = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
            string button = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
            this.dialogLoading.txtTitle.text = title;
            this.dialogLoading.txtButtonDone.text = button;
            this.dialogLoading.SetActiveButton(true);
            this.dialogLoading.loadingCancelAction -= OnFyberAdCloseAfterLoadingFailed;
            this.dialogLoading.loadingCancelAction += OnFyberAdCloseAfterLoadingFailed;
        }


        if (this.onActionRewardedVideoFyberFailedEvent != null) {
            onActionRewardedVideoFyberFailedEvent(error.Description);
        }
    }

    void OnFyberAdStarted(Ad ad) {
        PhoenixDebug.Log("#ADS - FYBER - AD STARTED");
        switch (ad.AdFormat) {
            case AdFormat.REWARDED_VIDEO:
                this.fyberRewardVideoAd = null;
                break;
        }
    }

    void OnFyberAdCloseAfterLoadingFailed(string data) {
        PhoenixDebug.Log("#ADS - FYBER - AD FAILED - SAVING");
        if (this.onActionRewardedVideoFyberReceivedRewardEvent != null) {
            onActionRewardedVideoFyberReceivedRewardEvent("REWARDED_VIDEO");
        }

        this.isFyberRewardVideoShowing = false;
    }

    void OnFyberAdFinished(AdResult result) {
        PhoenixDebug.Log("#ADS - FYBER - AD FINISHED");

        switch (result.AdFormat) {
            case AdFormat.REWARDED_VIDEO:
                if (this.dialogLoading != null) {
                    this.dialogLoading.OnCloseClicked();
                }

                if (result.Message == "CLOSE_FINISHED") {
                    PhoenixDebug.Log("#ADS - FYBER - RECIEVE REWARD");

                    if (this.onActionRewardedVideoFyberReceivedRewardEvent != null) {
                        onActionRewardedVideoFyberReceivedRewardEvent("REWARDED_VIDEO");
                    }
                }

                this.isFyberRewardVideoShowing = false;
                break;
        }
    }

    void TimeoutFyberRewardVideoLoad() {
        if (isFyberRewardVideoAvailable) {
            if (this.dialogLoading != null) {
                ShowFyberRewardVideo();
            }
        } else {
            if (this.dialogLoading != null) {
                string title = MyLocalizationManager.LoadKey("_DIALOG_ADS_LOADING_FAILED");
                string button = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
                this.dialogLoading.txtTitle.text = title;
                this.dialogLoading.txtButtonDone.text = button;
                this.dialogLoading.SetActiveButton(true);
                this.dialogLoading.loadingCancelAction -= OnFyberAdCloseAfterLoadingFailed;
                this.dialogLoading.loadingCancelAction += OnFyberAdCloseAfterLoadingFailed;
            }
        }
    }

    #endregion

    #region BANNER EVENTS

    void onAdLoadedEvent(float height) {
        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
        this.mAnalyticsManager.AdImpression(AnalyticsManager.EAdType.banner);

        if (this.onActionBannerLoadedEvent != null) {
            onActionBannerLoadedEvent("onAdLoadedEvent");
        }
    }

    void onAdFailedEvent(string errorMsg) {
        this.mAnalyticsManager.AdComplete();
        this.mAnalyticsManager.AdRequest(AnalyticsManager.EAdType.banner);
    }

    void onAdClickedEvent(string adUnitId) {
        this.mAnalyticsManager.AdClicked(AnalyticsManager.EAdType.banner);
    }

    void onAdExpandedEvent(string adUnitId) {
    }

    void onAdCollapsedEvent(string adUnitId) {
    }

    #endregion

    #region APPSFLYER_AD_CALLBACKS

    public void sendAppsFlyerAdViewEvent(string view_complete, string content_type, string ad_id) {

        Dictionary<string, string> trackEventValues = new Dictionary<string, string>();
        trackEventValues.Add("view_complete", view_complete);
        trackEventValues.Add("content_type", content_type);
        trackEventValues.Add("ad_id", ad_id);

        AppsFlyer.trackRichEvent("ad_view", trackEventValues);
    }

    #endregion

    void onAppLovinEventReceived(string ev) {
        if (ev.Contains("DISPLAYEDINTER")) {
            OnInterstitialShown();
        } else if (ev.Contains("HIDDENINTER")) {
            OnInterstitialDismissed();
        } else if (ev.Contains("LOADEDINTER")) {
            OnInterstitialLoaded();
        } else if (String.Equals(ev, "LOADINTERFAILED")) {
            OnInterstitialFailed();
        }
    }

    public void OnNativeAdClicked() {
        PhoenixDebug.Log("PHX - NATIVE AD CALLED FROM PLUGIN");
        skipShowingAdOnResume = true;
    }

    public void OnNativeAdPrivacyPolicyClicked() {
        PhoenixDebug.Log("PHX - NATIVE AD PRIVACY POLICY CALLED FROM PLUGIN");
        skipShowingAdOnResume = true;
    }

    public static string NoahPass_AppID = string.Empty;
    public static string NoahPass_SecretKey = string.Empty;
    public static string NoahPass_ActionID = string.Empty;
}
