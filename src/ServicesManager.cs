using System;
using System.Collections;
using GooglePlayGames;
using MyClasses;
using UnityEngine;
using Zenject;

/// <summary>
/// Google Play Games sign-in and leaderboard; a Play Games sign-in is followed by the game
/// server's (AccountManager).
/// </summary>
public class ServicesManager : MonoBehaviour
{
	public static ServicesManager Instance;

	public const string LEADERBOARD_ID = "leaderboard_high_score";

	private const string KEY_SIGNED_IN_BEFORE = "key_signed_in_before";

	private const string KEY_ACCESS_TOKEN = "key_access_token";

	private const string KEY_MY_HIGH_SCORE = "key_my_high_score";

	/// <summary>
	/// True at start, so the main menu signs in once per run.
	/// </summary>
	public bool SingleSignOn = true;

	public bool isSigningServer;

	[Inject]
	private GameManager gameManager;

	public bool hasSignedInBefore
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_SIGNED_IN_BEFORE, 0) > 0;
		}
	}

	/// <summary>
	/// The best score this device reported to the leaderboard.
	/// </summary>
	public static int MyHighScore
	{
		get
		{
			return PlayerPrefs.GetInt(KEY_MY_HIGH_SCORE, 0);
		}
		set
		{
			PlayerPrefs.SetInt(KEY_MY_HIGH_SCORE, value);
		}
	}

	private GameManager Manager
	{
		get
		{
			if (gameManager == null)
			{
				gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
			}
			return gameManager;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The token of the last sign-in on this device (the server's player id).
	/// </summary>
	public bool isAccessTokenValid()
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(KEY_ACCESS_TOKEN, string.Empty));
	}

	public bool IsUserSignIn()
	{
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}

	/// <summary>
	/// Play Games first, then the game server; the callback gets whether both succeeded.
	/// </summary>
	public void SignIn(Action<bool> callback, bool silent)
	{
		isSigningServer = true;
		PlayGamesPlatform.Instance.Authenticate(delegate(bool success)
		{
			if (!success)
			{
				OnSignedIn(false, callback);
				return;
			}
			string playerId = PlayGamesPlatform.Instance.localUser.id;
			AccountManager.Instance.SignIn(playerId, delegate(bool ok)
			{
				if (ok)
				{
					PlayerPrefs.SetInt(KEY_SIGNED_IN_BEFORE, 1);
					PlayerPrefs.SetString(KEY_ACCESS_TOKEN, playerId);
				}
				OnSignedIn(ok, callback);
			});
		}, silent);
	}

	private void OnSignedIn(bool success, Action<bool> callback)
	{
		isSigningServer = false;
		if (success && AccountManager.Instance.buyAfterLogin)
		{
			// The purchase asked for while signed out is not resumed: the player taps buy again.
			PhoenixDebug.Log("#IAP - signed in with a purchase pending (buyAfterLogin)", string.Empty);
			AccountManager.Instance.buyAfterLogin = false;
		}
		if (callback != null)
		{
			callback(success);
		}
	}

	/// <summary>
	/// Refreshes the main menu for the signed-in player's role.
	/// </summary>
	public void SelfSignInCallBack(bool success)
	{
		PhoenixDebug.Log("SelfSignInCallBack: " + success, string.Empty);
		MainMenuScene mainMenuScene = UnityEngine.Object.FindObjectOfType<MainMenuScene>();
		if (success && mainMenuScene != null && mainMenuScene.GameSceneComponent != null)
		{
			mainMenuScene.GameSceneComponent.UpdateNoAdsButton();
			mainMenuScene.GameSceneComponent.UpdateLeaderboardButton();
			mainMenuScene.RefreshAlert();
		}
	}

	/// <summary>
	/// Asks the player to sign in; OK signs in.
	/// </summary>
	public void ShowRequiredSignIn()
	{
		string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_REQUIRED");
		string content = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_REQUIRED");
		string yesButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
		string noButtonLabel = MyLocalizationManager.LoadKey("_DIALOG_BUTTON_CANCEL");
		Manager.CreateYesNoDialog(string.Empty, title, content, yesButtonLabel, noButtonLabel, OnSignInConfirmed, null);
	}

	private void OnSignInConfirmed(string data)
	{
		SignIn(OnRequiredSignInDone, false);
	}

	private void OnRequiredSignInDone(bool success)
	{
		if (success)
		{
			SelfSignInCallBack(true);
		}
		else
		{
			showConnectionError();
		}
	}

	public void ReportScore(int score, Action<bool> callback)
	{
		PlayGamesPlatform.Instance.ReportScore(score, LEADERBOARD_ID, delegate(bool success)
		{
			if (success && score > MyHighScore)
			{
				MyHighScore = score;
			}
			if (callback != null)
			{
				callback(success);
			}
		});
	}

	/// <summary>
	/// Signs in first when the player is not signed in this run.
	/// </summary>
	public void ShowLeaderboardUI()
	{
		if (IsUserSignIn())
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
			return;
		}
		SignIn(delegate(bool success)
		{
			if (success)
			{
				PlayGamesPlatform.Instance.ShowLeaderboardUI();
			}
			else
			{
				showConnectionError();
			}
		}, false);
	}

	public IEnumerator checkInternetConnection(Action<bool> callback)
	{
		yield return null;
		callback(NetworkManager.Instance.IsConnect);
	}

	public void showConnectionError()
	{
		string title = MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_TITLE");
		string content = MyLocalizationManager.LoadKey("_BOOT_NO_INTERNET_BODY");
		Manager.CreateConfirmationDialog(string.Empty, title, content);
	}
}
