// Stand-in for Unity's Social API: calls are handed on to Social.Active, the platform the game sets.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate (Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore (long score, string board, Action<bool> callback);
		void ReportProgress (string achievementID, double progress, Action<bool> callback);
		void LoadAchievements (Action<IAchievement[]> callback);
		void LoadAchievementDescriptions (Action<IAchievementDescription[]> callback);
		void ShowLeaderboardUI ();
		void ShowAchievementsUI ();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		/// <summary>
		/// Starts as null, so every call below throws until the game sets it, whereas Unity
		/// supplies a default platform.
		/// </summary>
		public static ISocialPlatform Active;
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore (long score, string board, Action<bool> callback) { Active.ReportScore (score, board, callback); }
		public static void ReportProgress (string achievementID, double progress, Action<bool> callback) { Active.ReportProgress (achievementID, progress, callback); }
		public static void LoadAchievements (Action<IAchievement[]> callback) { Active.LoadAchievements (callback); }
		public static void LoadAchievementDescriptions (Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions (callback); }
		public static void ShowLeaderboardUI () { Active.ShowLeaderboardUI (); }
		public static void ShowAchievementsUI () { Active.ShowAchievementsUI (); }
	}
}
