/*
 * Holds the game's settings as static fields and fills them once from a JSON text resource when
 * LoadConfig runs. LoadConfig first seeds seven notification slots with defaults, then reads the
 * resource with MiniJSON and copies each value into its field. It finishes by setting configLoaded
 * and recording the client version. Code that reads these fields sees their initial values until
 * LoadConfig has run.
 */
using UnityEngine;
using MiniJSON;
using Phoenix;

using Facebook.Unity;
using System;
using System.Collections.Generic;
using FyberPlugin;

public static class GameConfigs {

	#region DEFINES
	/// <summary>
	/// Path relative to a Resources folder, with no file extension, as Resources.Load expects.
	/// </summary>
	private const string resourceConfigPath = "Configs/Config";
	public const string romName = "RevengeOfShinobi";

	#endregion
	#region STRUCT & CLASS
	/// <summary>
	/// One scheduled local notification: a delay in seconds plus a fire time of day.
	/// </summary>
	[System.Serializable]
	public class LocalNotificationData {
		public string title;
		public string content;
		public long delay;
		public int hour;
		public int minute;
		public int second;
		/// <summary>
		/// Evaluated when each instance is constructed, so it holds the time of creation, not of
		/// scheduling.
		/// </summary>
		public System.DateTime scheduledTime = DateTime.Now;

	}
	#endregion

	#region VARIABLES
	/// <summary>
	/// Set at the end of LoadConfig even when the resource is missing or is not a JSON object, so
	/// it means "attempted" rather than "values read".
	/// </summary>
	public static bool configLoaded = false;
	public static string gameKey = string.Empty;
	public static uint hiScoreAddress = 0;
	public static bool isDecimal = false;
	public static bool useDynamicStartButton = false;
	/// <summary>
	/// Stays -1 unless the dynamicStartButton key is present and gameModeAddress parses.
	/// </summary>
	public static int gameModeAddress = -1;
	/// <summary>
	/// LoadConfig only ever adds to this list and never empties it before adding, so the list is
	/// cleared only by the parse-failure path.
	/// </summary>
	public static List<int> actionModeList = new List<int>();
	public static string Android_NoAdsItem = string.Empty;
	public static string Android_SubscriptionItem = string.Empty;
	public static string googlePublicKey = string.Empty;
	public static string IOS_NoAdsItem = string.Empty;
	public static string IOS_SubscriptionItem = string.Empty;
	public static string iOS_leaderboardName = string.Empty;
	public static string iOS_AppId = string.Empty;
	public static string androidNoahPassAppID = string.Empty;
	public static string androidNoahPassSecretKey = string.Empty;
	public static string androidNoahPassActionID = string.Empty;
	public static string iosNoahPassAppID = string.Empty;
	public static string iosNoahPassSecretKey = string.Empty;
	public static string iosNoahPassActionID = string.Empty;


	public static LocalNotificationData[] localNotificationData;

	public static string android_tapdaq_applicationId;
	public static string android_tapdaq_clientKey;
	public static string iOS_tapdaq_applicationId;
	public static string iOS_tapdaq_clientKey;

	public static string facebookAppLinkURL;
	public static string facebookAppImageURL;
	public static string mailChimpURL;
	public static string mailChimpListID;
	public static string mailChimpUser;
	public static string mailChimpApiKey;

	#region Version Check
	public static int GameClientVersion = 0;
	public static string KEY_IS_NEW_VERSION_AVAILABLE = "IS_NEW_VERSION_AVAILABLE";
	public static string KEY_URL_NEW_VERSION =  "KEY_URL_NEW_VERSION";
	public static string KEY_IS_CHECKED_NEW_VERSION = "KEY_IS_CHECKED_NEW_VERSION";
	#endregion

	#region Controller Style
	public static string KEY_CONTROLLER_OPACITY = "KEY_CONTROLLER_OPACITY";
	public static string KEY_CONTROLLER_STYLE = "KEY_CONTROLLER_STYLE";
	public static string KEY_BUTTON_LAYOUT = "KEY_BUTTON_LAYOUT";
	#endregion
	#region AskForLocationPermission
	public static string KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION = "KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION";
	#endregion
	public const bool DEBUG_MODE = false;
	#endregion
	#region INTERNAL METHODS
	/// <summary>
	/// Builds an integer by dropping the dots from Application.version, e.g. "2.0.7" gives "207"
	/// and then 207.
	/// </summary>
	private static int internalGetClientVersion()
	{
		//Example: 1.13.5 => 1135
		string version = Application.version;
		version = version.Replace(".", string.Empty);
		int resultVersion;
		if (int.TryParse(version, out resultVersion))
		{
			return resultVersion;
		}
		// Any version string that is not all digits once the dots are gone, or that overflows int,
		// yields 0.
		return 0;
	}

	private static void Awake()
	{
	}
	#endregion
	#region OVERRIDE METHODS

	#endregion
	#region PUBLIC METHODS
	public static void LoadConfig()
	{
		// Seven slots, matched to keys local_notification_1 through local_notification_7 further
		// down.
		localNotificationData = new LocalNotificationData[7];
		for (int i = 0; i < localNotificationData.Length; i++) {
			localNotificationData[i] = new LocalNotificationData ();
			localNotificationData[i].title = string.Empty;
			localNotificationData[i].content = string.Empty;
			localNotificationData[i].delay = 0;
			// Default fire time is 17:15:00, kept for any slot whose key holds a JSON null.
			localNotificationData[i].hour = 17;
			localNotificationData[i].minute = 15;
			localNotificationData[i].second = 0;
		}

		TextAsset configAssets = Resources.Load<TextAsset>(resourceConfigPath);
		if (configAssets != null) {
			// The cast gives null when the top-level JSON is not an object, and every assignment
			// below is then skipped.
			Dictionary<string, object> configDict = Json.Deserialize(configAssets.text) as Dictionary<string, object>;
			if(configDict != null)
			{
				// The Dictionary indexer throws KeyNotFoundException for any missing key, so these
				// keys must all be present or LoadConfig throws and configLoaded stays false.
				gameKey = configDict["gameKey"].ToString();
				hiScoreAddress = uint.Parse(configDict["hiscoreAddress"].ToString());
				// Only the exact text "1" turns this on; "true" or "2" leave it false.
				isDecimal = (configDict["hiscoreDecimal"].ToString() == "1");

				Android_NoAdsItem = configDict["android_NoAds"].ToString();
				Android_SubscriptionItem = configDict["android_Subscription"].ToString();
				googlePublicKey = configDict["android_publicKey"].ToString();

				IOS_NoAdsItem = configDict["iOS_NoAds"].ToString();
				IOS_SubscriptionItem = configDict["iOS_Subscription"].ToString();
				iOS_leaderboardName = configDict["iOS_leaderboardName"].ToString();
				iOS_AppId = configDict["iOS_AppId"].ToString();

				androidNoahPassAppID = configDict["android_Noah_App_ID"].ToString();
				androidNoahPassSecretKey = configDict["android_Noah_SecretKey"].ToString();
				androidNoahPassActionID = configDict["android_Noah_ActionID"].ToString();

				iosNoahPassAppID = configDict["iOS_Noah_App_ID"].ToString();
				iosNoahPassSecretKey = configDict["iOS_Noah_SecretKey"].ToString();
				iosNoahPassActionID = configDict["iOS_Noah_ActionID"].ToString();

				PhoenixDebug.LogError("[LoadConfig]: - NoahConfiguration:: iosNoahPassAppID=" + iosNoahPassAppID
					+ " - iOS_Noah_ActionID=" + iosNoahPassActionID);

				// Optional block: if any of its parses fail, the catch turns the feature off and
				// empties the list, but gameModeAddress keeps any value already parsed.
				if (configDict.ContainsKey("dynamicStartButton"))
				{
					try{
						useDynamicStartButton = (int.Parse(configDict["dynamicStartButton"].ToString()) > 0);
						gameModeAddress = int.Parse(configDict["gameModeAddress"].ToString());
						// Semicolon-separated integers; "3;5;" yields 3 and 5, because the empty
						// entry after the trailing separator is skipped.
						string[] actionModes = configDict["actionModeList"].ToString().Split(';');
						if (actionModes != null && actionModes.Length > 0) {
							for (int i = 0; i < actionModes.Length; i++) {
								if (!string.IsNullOrEmpty(actionModes[i])) {
									actionModeList.Add(int.Parse(actionModes[i]));
								}
							}
						}
					}
					catch(Exception)
					{
						PhoenixDebug.LogError("[LoadConfig] - Cannot config start button");
						useDynamicStartButton = false;
						actionModeList.Clear();
					}
				}

				//local notification configure
				for(int i = 0; i < localNotificationData.Length; i++)
				{
					string localNotiStr = "local_notification_" + (i+1);
					// Expected format is "count-unit-HH:MM:SS"; the key itself must exist, and
					// only a JSON null skips the slot.
					if(configDict[localNotiStr] != null)
					{
						string[] timeConfigData = configDict[localNotiStr].ToString().Split('-');

						// Only "h" means hours; any other unit is read as days, so "2-d-19:30:00"
						// gives a delay of 2*3600*24 = 172800 seconds and a fire time of 19:30:00.
						if(timeConfigData[1].Equals("h"))
						{
							//hour
							localNotificationData[i].delay = System.Int64.Parse(timeConfigData[0]) * 3600;
						}else{
							//day
							localNotificationData[i].delay = System.Int64.Parse(timeConfigData[0]) * 3600 * 24;
						}

						string[] fireTimeData = timeConfigData[2].Split(':');
						localNotificationData[i].title = Application.productName;
						// Text comes from the localization key _LOCAL_NOTIFICATION_1 through _7,
						// matched to the slot.
						localNotificationData[i].content = MyClasses.MyLocalizationManager.LoadKey("_LOCAL_NOTIFICATION_" + (i+1));
						localNotificationData[i].hour = int.Parse(fireTimeData[0]);
						localNotificationData[i].minute = int.Parse(fireTimeData[1]);
						localNotificationData[i].second = int.Parse(fireTimeData[2]);
					}
				}

				android_tapdaq_applicationId = configDict["android_tapdaq_applicationId"].ToString();
				android_tapdaq_clientKey = configDict["android_tapdaq_clientKey"].ToString();
				iOS_tapdaq_applicationId = configDict["iOS_tapdaq_applicationId"].ToString();
				iOS_tapdaq_clientKey = configDict["iOS_tapdaq_clientKey"].ToString();


				//link facebook URL
				#region FB link
				facebookAppLinkURL = configDict["FacebookAppLinkURL"].ToString();
				facebookAppImageURL = configDict["FacebookAppImageURL"].ToString();
				mailChimpURL = configDict["MailChimpURL"].ToString();
				mailChimpListID = configDict["MailChimpListID"].ToString();
				mailChimpUser = configDict["MailChimpUser"].ToString();
				mailChimpApiKey = configDict["MailChimpApiKey"].ToString();
				#endregion

			}
		}
		// Reached whether or not the resource loaded, as long as nothing above threw.
		configLoaded = true;
		#region Version Check
		GameClientVersion = internalGetClientVersion();
		// Cleared on every load, so the new-version check is treated as not yet done in this
		// session.
		PlayerPrefs.SetInt(KEY_IS_CHECKED_NEW_VERSION, 0); //reset in case new game update is available
		#endregion
	}
	#endregion
	#region SUPPORT METHODS AND COROUTINES

	#endregion
}
