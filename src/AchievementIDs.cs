namespace FlockersPublic
{
	/// <summary>
	/// The IDs under which the game's achievements are published on the platform's game service;
	/// AchievementsMan reports progress against them.
	/// </summary>
	public static class AchievementIDs
	{
		public const string FirstGoldenFleece		= "achievement_golden_fleece_1";
		public const string TenGoldenFleeces		= "achievement_golden_fleece_10";
		public const string TwentyFiveGoldenFleeces	= "achievement_golden_fleece_25";
		public const string FirstHint				= "achievement_hint_1";
		public const string TenHints				= "achievement_hint_10";
		public const string FirstReward				= "achievement_reward_1";
		public const string FiveRewards				= "achievement_reward_5";
		public const string TenRewards				= "achievement_reward_10";
		public const string SheepBuzzsawKilled		= "achievement_sheep_buzzsaw";
		public const string SheepHitSwitch			= "achievement_sheep_switch";
	}
}
