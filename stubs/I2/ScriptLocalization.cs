// Stand-in for I2 Localization (I2.Loc): the generated term accessors, only those the game reads.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static class common
		{
			public static string Change_difficulty_message { get { return LocalizationManager.GetTranslation("common/Change_difficulty_message"); } }
		}

		public static class Difficulty
		{
			public static string Difficulty_Easy { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_Easy"); } }
			public static string Difficulty_easyl_description { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_easyl_description"); } }
			public static string Difficulty_normal { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_normal"); } }
			public static string Difficulty_normal_description { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_normal_description"); } }
			public static string Difficulty_M3_Easy { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_M3_Easy"); } }
			public static string Difficulty_M3_easyl_description { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_M3_easyl_description"); } }
			public static string Difficulty_M3_normal { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_M3_normal"); } }
			public static string Difficulty_M3_normal_description { get { return LocalizationManager.GetTranslation("Difficulty/Difficulty_M3_normal_description"); } }
		}
	}
}
