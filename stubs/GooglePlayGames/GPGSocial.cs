// Stand-in for Google Play Games' Social platform (a sign-in service, not rebuilt): it signs in at once,
// keeps the scores and achievements reported to it and prints them for the leaderboard and
// achievements screens.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public class GPGSocial : ISocialPlatform, ILocalUser
	{
		class Achievement : IAchievement, IAchievementDescription
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
		}

		public Dictionary<string, long> scores = new Dictionary<string, long> ();
		List<Achievement> achievements = new List<Achievement> ();

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate (Action<bool> callback)
		{
			authenticated = true;
			callback (true);
		}

		// A leaderboard keeps each player's best score.
		public void ReportScore (long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue (board, out best) || score > best) scores [board] = score;
			callback (true);
		}

		public void ReportProgress (string achievementID, double progress, Action<bool> callback)
		{
			Achievement a = achievements.Find (x => x.id == achievementID);
			if (a == null) achievements.Add (a = new Achievement { id = achievementID });
			a.percentCompleted = Math.Max (a.percentCompleted, progress);
			callback (true);
		}

		public void LoadAchievements (Action<IAchievement[]> callback) { callback (achievements.ToArray ()); }
		public void LoadAchievementDescriptions (Action<IAchievementDescription[]> callback) { callback (achievements.ToArray ()); }

		public void ShowLeaderboardUI ()
		{
			foreach (KeyValuePair<string, long> s in scores) Debug.Log ("[gpg] leaderboard " + s.Key + ": " + s.Value);
		}

		public void ShowAchievementsUI ()
		{
			foreach (Achievement a in achievements) Debug.Log ("[gpg] achievement " + a.id + ": " + a.percentCompleted + "%");
		}
	}
}
