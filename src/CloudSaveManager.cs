using CaldeZa;
using UnityEngine;
using Zenject;

/// <summary>
/// Sends a signed-in paid player's saves to the game server. AccountManager.IsSaveSyncing stays
/// set from the send until the server answers.
/// </summary>
public class CloudSaveManager : MonoBehaviour
{
	public static CloudSaveManager Instance;

	[Inject]
	private PhoenixSDK phoenixSDK;

	private void Awake()
	{
		Instance = this;
		if (phoenixSDK == null)
		{
			phoenixSDK = GetComponent<PhoenixSDK>();
		}
	}

	/// <summary>
	/// Sends the save of a slot, unless the player is offline, signed out or not paid.
	/// </summary>
	public void Upload(int slot, byte[] data)
	{
		AccountManager account = AccountManager.Instance;
		if (!NetworkManager.Instance.IsConnect || !account.IsAuthenticated || !account.IsPaidUser)
		{
			return;
		}
		account.IsSaveSyncing = true;
		phoenixSDK.UploadSave(account.UserId, slot, data, delegate(bool success)
		{
			account.IsSaveSyncing = false;
			PhoenixDebug.Log("CLOUD SAVE slot " + slot + ": " + success, string.Empty);
		});
	}
}
