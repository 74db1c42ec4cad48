// Stand-in for the NoahPass SDK (Noah rewards network; plain stand-in).
using UnityEngine;

public class NoahHandler
{
	public static readonly NoahHandler Instance = new NoahHandler();
	public static bool NoahDebug;
	string appId;

	public bool IsAvailable { get; private set; }

	public void Init(string appId, string secretKey, string actionId)
	{
		this.appId = appId;
		IsAvailable = false;
		Host.Report("[Noah] init for app '" + appId + "', action '" + actionId + "'");
	}

	// Connects on a later frame while online and with an app id.
	public void Connect()
	{
		string error = string.IsNullOrEmpty(appId) ? "no app id" : !Host.Online ? "offline" : null;
		Host.Report("[Noah] " + (error == null ? "connected" : "connect failed: " + error));
		if (error == null)
		{
			Host.Post(() => IsAvailable = true);
		}
	}
}
