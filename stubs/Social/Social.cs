// Stand-in for Unity's Social API and Google Play Games (not the real service): sign-in succeeds on the next frame unless a setting says no; reports are kept in a list and logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static Local sActive;

		static Social()
		{
			Engine.onReset += () => sActive = null;
		}

		// Unity's local platform until a platform is activated.
		internal static Local Active { get { return sActive ?? (sActive = new Local()); } set { sActive = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	/// <summary>A platform that is its own local user. Reports and UI shows of a signed-in user go into reports.</summary>
	public class Local : ILocalUser
	{
		/// <summary>"progress ID VALUE", "score BOARD VALUE", "show achievements", "show leaderboard ID".</summary>
		public static readonly List<string> reports = new List<string>();
		// Sign-in answers come back on a later frame, as from the real service.
		static readonly List<Action> sAnswers = new List<Action>();
		bool mAuthenticated;

		static Local()
		{
			Engine.onReset += () => { reports.Clear(); sAnswers.Clear(); };
			Engine.onFrame += () => { Action[] answers = sAnswers.ToArray(); sAnswers.Clear(); foreach (Action a in answers) a(); };
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return mAuthenticated; } }
		protected virtual bool SignInSucceeds() { return true; }

		public void Authenticate(Action<bool> callback)
		{
			sAnswers.Add(() =>
			{
				if (!mAuthenticated) mAuthenticated = SignInSucceeds();
				Debug.Log(GetType().Name + " sign-in " + (mAuthenticated ? "succeeded" : "failed"));
				callback(mAuthenticated);
			});
		}

		public void SignOut() { mAuthenticated = false; }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Report("progress " + achievementID + " " + progress, callback); }
		public void ReportScore(long score, string board, Action<bool> callback) { Report("score " + board + " " + score, callback); }
		public void ShowAchievementsUI() { Report("show achievements", null); }

		protected void Report(string what, Action<bool> callback)
		{
			if (mAuthenticated)
			{
				reports.Add(what);
				Debug.Log(GetType().Name + ": " + what);
			}
			if (callback != null) callback(mAuthenticated);
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		/// <summary>Setting: false makes every sign-in fail.</summary>
		public static bool signInSucceeds = true;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		static PlayGamesPlatform()
		{
			Engine.onReset += () => Instance.SignOut();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		protected override bool SignInSucceeds() { return signInSucceeds; }
		public void ShowLeaderboardUI(string leaderboardId) { Report("show leaderboard " + leaderboardId, null); }
	}
}
