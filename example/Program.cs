using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Starts the game at its main menu, as Unity would, beside the MailChimp stand-in server, then
/// turns each typed line into a tap, a key or the passing of time and prints what the game shows.
/// </summary>
public static class ExampleProgram
{
	public static void Main()
	{
		World.Boot();
		Uri mailChimp = new Uri(string.Format(GameConfigs.mailChimpURL, GameConfigs.mailChimpListID));
		MailChimp.MailChimpServer server = new MailChimp.MailChimpServer();
		server.Start(mailChimp.Port, GameConfigs.mailChimpUser, GameConfigs.mailChimpApiKey);
		Host.Wait(1.5f);
		Console.Write(World.Describe());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			float seconds = 0.5f;
			switch (words[0])
			{
			case "tap":
				if (words.Length < 2 || !World.Tap(words[1], words.Length > 2 ? words[2] : null))
				{
					Console.WriteLine("  nothing has that button");
				}
				break;
			case "type":
				// "type FIELD" alone empties the field.
				if (words.Length < 2 || !World.TypeInto(words[1], words.Length > 2 ? words[2] : string.Empty))
				{
					Console.WriteLine("  no such field on the top dialog");
				}
				break;
			case "back":
				Host.PressKey(KeyCode.Escape);
				break;
			case "offline":
			case "online":
				Host.Online = words[0] == "online";
				break;
			case "wait":
				seconds = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f;
				break;
			case "update":
				// The game server offers a client version one above the app's.
				CaldeZa.PhoenixSDK.NewestClientVersion = GameConfigs.GameClientVersion + 1;
				break;
			case "restart":
				// The app is opened again on the same device (PlayerPrefs, saves and servers kept);
				// "restart new" opens it on a new device. The connection stays as it was.
				bool online = Host.Online;
				World.Boot(() => Host.Online = online, words.Length > 1 && words[1] == "new" ? null : Application.persistentDataPath);
				break;
			case "quit":
				server.Stop();
				return;
			default:
				Console.WriteLine("  commands: tap METHOD [ARG], type FIELD TEXT, back, offline, online, wait SECONDS, update, restart [new], quit");
				continue;
			}
			// Real time passes too, so the newsletter's HTTP request to the local server can finish.
			for (float waited = 0f; waited < seconds; waited += 0.05f)
			{
				Host.Step(0.05f);
				System.Threading.Thread.Sleep(5);
			}
			Console.Write(World.Describe());
			if (Host.QuitRequested)
			{
				break;
			}
		}
		server.Stop();
	}
}
