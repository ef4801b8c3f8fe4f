/*
 * Game-wide constants. The counts size the per-hero, per-character, per-stage and per-difficulty
 * arrays that the data managers and the player profile build.
 */
using UnityEngine;

public static class StaticVariables
{
	public static readonly float networkDelayTime = 0.3f;
	public static readonly int healthRegenerationRate = 2;

	public static readonly int totalHeroCount = 30;
	public static readonly int totalCharacterCount = 30;
	public static readonly int totalStoryStages = 7;
	public static readonly int totalDifficultyLevels = 25;
	public static readonly int maxChallengeNetWins = 74;
}
