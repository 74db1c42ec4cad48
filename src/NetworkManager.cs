using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The device's connection state and the retry of the no-internet dialogs.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	public static NetworkManager Instance;

	/// <summary>
	/// Set by a caller before it opens a no-internet dialog; OnConnectionRetry hands it the result
	/// of a new check, once.
	/// </summary>
	public Action<bool> onRetryCallback;

	public bool IsConnect
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	public void OnConnectionRetry(string data)
	{
		Action<bool> callback = onRetryCallback;
		onRetryCallback = null;
		PhoenixDebug.Log("OnConnectionRetry: " + IsConnect, string.Empty);
		if (callback != null)
		{
			callback(IsConnect);
		}
	}

	/// <summary>
	/// Gives the connection state to the callback after the given seconds.
	/// </summary>
	public void CheckConnection(Action<bool> callback, float seconds)
	{
		StartCoroutine(CRCheckConnection(callback, seconds));
	}

	private IEnumerator CRCheckConnection(Action<bool> callback, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (callback != null)
		{
			callback(IsConnect);
		}
	}
}
