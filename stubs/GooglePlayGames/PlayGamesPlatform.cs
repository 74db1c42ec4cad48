// Stand-in for the Google Play Games plugin (sign-in and leaderboards; plain stand-in): signs in
// one stand-in player while the device is online and keeps each leaderboard's best scores.
// Answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser
	{
		/// <summary>The signed-in player's id; "" when signed out.</summary>
		public string id = string.Empty;
	}

	public class PlayGamesPlatform
	{
		public const string STAND_IN_PLAYER = "player-1";

		public readonly PlayGamesLocalUser localUser = new PlayGamesLocalUser();

		private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		// Host.Reset nulls every static delegate field, so the platform held by this one lives
		// exactly as long as the host's world (one device).
		private static Func<PlayGamesPlatform> world;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (world == null)
				{
					PlayGamesPlatform p = new PlayGamesPlatform();
					world = () => p;
				}
				return world();
			}
		}

		public void Authenticate(Action<bool> callback, bool silent)
		{
			Host.Post(delegate
			{
				bool ok = Application.internetReachability != NetworkReachability.NotReachable;
				localUser.id = ok ? STAND_IN_PLAYER : string.Empty;
				Host.Report("[PlayGames] " + (silent ? "silent " : "") + "sign-in " + (ok ? "as " + localUser.id : "failed: offline"));
				if (callback != null)
				{
					callback(ok);
				}
			});
		}

		public bool IsAuthenticated()
		{
			return !string.IsNullOrEmpty(localUser.id);
		}

		public void ShowLeaderboardUI()
		{
			if (!IsAuthenticated())
			{
				Host.Report("[PlayGames] leaderboard UI refused: not signed in");
				return;
			}
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, long> b in bestScores)
			{
				lines.Add(b.Key + "=" + b.Value);
			}
			Host.Report("[PlayGames] leaderboard UI shown " + string.Join(" ", lines));
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Host.Post(delegate
			{
				bool ok = IsAuthenticated() && Application.internetReachability != NetworkReachability.NotReachable;
				if (ok)
				{
					long best;
					bestScores.TryGetValue(board, out best);
					bestScores[board] = Math.Max(best, score);
				}
				Host.Report("[PlayGames] report score " + score + " to " + board + (ok ? "" : " failed"));
				if (callback != null)
				{
					callback(ok);
				}
			});
		}
	}
}
