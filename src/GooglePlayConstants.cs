/*
 * Holds the identifier strings for one leaderboard and 42 achievements as const strings. No code
 * here parses them or builds them from parts, so each is used only as a whole value. Because they
 * are const, an edited value reaches other assemblies only after those assemblies are rebuilt.
 */
using UnityEngine;

#region googlePlayGameConstants
/// <summary>
/// Members are in no numeric or alphabetical order. Even so, both numbered series are complete:
/// completionist 1 to 20, and logos_colored from 10 to 200 in steps of 10.
/// </summary>
public static class GooglePlayConstants
{
	/// <summary>
	/// The completionist series, 1 through 20, is scattered through the list, so find a member by
	/// its name, not by its position.
	/// </summary>
	public const string achievement_completionist_11 = "CgkIyOGO0qUEEAIQIg";
	public const string achievement_completionist_12 = "CgkIyOGO0qUEEAIQIw";
	public const string achievement_completionist_13 = "CgkIyOGO0qUEEAIQJA";
	public const string achievement_completionist_14 = "CgkIyOGO0qUEEAIQJQ";
	public const string achievement_completionist_15 = "CgkIyOGO0qUEEAIQJg";
	public const string achievement_completionist_16 = "CgkIyOGO0qUEEAIQKA";
	public const string achievement_completionist_4 = "CgkIyOGO0qUEEAIQGw";
	public const string achievement_completionist_18 = "CgkIyOGO0qUEEAIQKg";
	/// <summary>
	/// Logos-colored achievements step by 10, from 10 up to 200, twenty in all.
	/// </summary>
	public const string achievement_170_logos_colored = "CgkIyOGO0qUEEAIQEg";
	/// <summary>
	/// Together with achievement_leonardo, this is one of the two achievements outside the numbered
	/// series.
	/// </summary>
	public const string achievement_zoom = "CgkIyOGO0qUEEAIQFg";
	public const string achievement_completionist_9 = "CgkIyOGO0qUEEAIQIA";
	public const string achievement_100_logos_colored = "CgkIyOGO0qUEEAIQCw";
	public const string achievement_180_logos_colored = "CgkIyOGO0qUEEAIQEw";
	public const string achievement_140_logos_colored = "CgkIyOGO0qUEEAIQDw";
	public const string achievement_completionist_1 = "CgkIyOGO0qUEEAIQGA";
	public const string achievement_completionist_2 = "CgkIyOGO0qUEEAIQGQ";
	public const string achievement_completionist_3 = "CgkIyOGO0qUEEAIQGg";
	public const string achievement_120_logos_colored = "CgkIyOGO0qUEEAIQDQ";
	public const string achievement_completionist_5 = "CgkIyOGO0qUEEAIQHA";
	public const string achievement_completionist_6 = "CgkIyOGO0qUEEAIQHQ";
	public const string achievement_200_logos_colored = "CgkIyOGO0qUEEAIQFQ";
	public const string achievement_completionist_8 = "CgkIyOGO0qUEEAIQHw";
	public const string achievement_160_logos_colored = "CgkIyOGO0qUEEAIQEQ";
	public const string achievement_completionist_19 = "CgkIyOGO0qUEEAIQKw";
	public const string achievement_completionist_20 = "CgkIyOGO0qUEEAIQLA";
	public const string achievement_190_logos_colored = "CgkIyOGO0qUEEAIQFA";
	public const string achievement_completionist_17 = "CgkIyOGO0qUEEAIQKQ";
	public const string achievement_130_logos_colored = "CgkIyOGO0qUEEAIQDg";
	/// <summary>
	/// The only leaderboard identifier; every other member is an achievement.
	/// </summary>
	public const string leaderboard_score = "CgkIyOGO0qUEEAIQBg";
	public const string achievement_70_logos_colored = "CgkIyOGO0qUEEAIQCA";
	public const string achievement_leonardo = "CgkIyOGO0qUEEAIQFw";
	public const string achievement_10_logos_colored = "CgkIyOGO0qUEEAIQAQ";
	public const string achievement_50_logos_colored = "CgkIyOGO0qUEEAIQBQ";
	public const string achievement_150_logos_colored = "CgkIyOGO0qUEEAIQEA";
	public const string achievement_20_logos_colored = "CgkIyOGO0qUEEAIQAg";
	public const string achievement_30_logos_colored = "CgkIyOGO0qUEEAIQAw";
	public const string achievement_40_logos_colored = "CgkIyOGO0qUEEAIQBA";
	public const string achievement_80_logos_colored = "CgkIyOGO0qUEEAIQCQ";
	public const string achievement_completionist_7 = "CgkIyOGO0qUEEAIQHg";
	public const string achievement_90_logos_colored = "CgkIyOGO0qUEEAIQCg";
	public const string achievement_60_logos_colored = "CgkIyOGO0qUEEAIQBw";
	public const string achievement_110_logos_colored = "CgkIyOGO0qUEEAIQDA";
	public const string achievement_completionist_10 = "CgkIyOGO0qUEEAIQIQ";
}
#endregion
