/*
 * Collects the game's fixed values: text keys, resource paths without file extensions, match-three
 * layout, scoring and depth numbers, and tables for bots and card sets. Every member is a public
 * readonly instance field or a getter returning a literal. Callers therefore need a GlobalConst
 * instance, as HistoryProgress reaches one through the application singleton. Only the vector,
 * list and dictionary initializers run code, once for each instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.System.Application
{
	/// <summary>
	/// A plain class rather than a static one, so each new instance builds its own lists and
	/// dictionary, and changes to one instance's collections are not seen through another.
	/// </summary>
	public class GlobalConst
	{
		/// <summary>
		/// Code compares these by their text, not by field name, and the two can differ, as here
		/// where KEY_PROFILES holds name_profiles. Renaming a field is harmless, but editing the
		/// text gives a different key.
		/// </summary>
		public readonly string KEY_PROFILES = "name_profiles";
		public readonly string PROFILE_SCORE = "profile_score";
		public readonly string PROFILE_AVATAR = "profile_avatar";
		public readonly string PROFILE_MODE = "profile_mode";
		public readonly string PROFILE_MUSIC_VOLUME = "profile_music_volume";
		public readonly string PROFILE_SOUND_VOLUME = "profile_sound_volume";
		public readonly string PROFILE_VS_DIFFICULTY = "profile_vs_difficulty";
		public readonly string PROFILE_IS_FULLSCREEN = "profile_is_fullscreen";
		public readonly string PROFILE_STATE_KEYS = "profile_state_keys";
		public readonly string LAST_PROFILE_NAME = "last_profile_name";
		//Hints count setings
		public readonly string PLAYER_WOTCH_COUNT = "player_wotch_count";
		public readonly string PLAYER_HINT_COUNT = "player_hint_count";
		public readonly string PLAYER_ERASE_COUNT = "player_erase_count";

		public readonly int MAX_PLAYER_COUNT = 5;
		/// <summary>
		/// Held as a fraction, 0.2, not as the whole number 20.
		/// </summary>
		public readonly float HARD_MOD_COOFICIENT = 0.2f;
		public readonly string CURRENT_CHAPTER = "current_chapter";
		public readonly string CURRENT_LEVEL_COMPLETE_CHAPTER = "current_level_complete_chapter";
		public readonly string CURRENT_PUZZLE_COMPLETE_CHAPTER = "current_puzzle_complete_chapter";
		public readonly string PUZZLES = "puzzles";
		public readonly string PUZZLE_PLACED = "puzzle_placed";
		public readonly string LEVEL_COUNT_COMPLITE = "level_count_complite";
		public readonly string LEVEL_SCORE = "level_score";

		public readonly string CHAPTER_FRAGMENT_ACTIVATE = "chapter_fragment_activate";
		public readonly string PROGRESS_TYPE = "progress_type";

		//Number stars for complete level
		public readonly float NEEDE_SCORE_FOR_ONE_STAR = 0.2f;
		/// <summary>
		/// With the one-star threshold of 0.2 above, the marks rise 0.2, 0.5, 0.8, so a value of
		/// 0.6 passes the one- and two-star marks but not the three-star one.
		/// </summary>
		public readonly float NEEDE_SCORE_FOR_TWO_STAR = 0.5f;
		public readonly float NEEDE_SCORE_FOR_THREE_STAR = 0.8f;
		public readonly string PLAYER_STARS_COUNT = "player_stars_count";

		//last level for histori models;
		public readonly List<int> LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN = new List<int>()
		{
			8,
			18,
			28,
			38,
			48,
			58,
			68,
			78,
			88,
			98,
			108
		};

		//first level for histori models;
		public readonly List<int> LEVEL_NUMBERS_FOR_HISTORY_ON_START_CHAPTER = new List<int>()
		{
			10,
			20,
			30,
			40,
			50,
			60,
			70,
			80,
			90,
			100
		};

		/// <summary>
		/// This string and the next two end in an underscore, as do several keys and paths further
		/// down. Where a suffix is joined on, the same suffix format must be used each time the
		/// full key is built.
		/// </summary>
		public readonly string FIRST_LEVEL_ENTER = "first_level_enter_";
		public readonly string PART_MIRROR_PLAYANIM = "mirror_part_anim_";
		public readonly string ALL_MIRROR_ANIM = "all_mirror_anim_";

		public readonly string NAME_XML_DOC = "Scenario/scenario";
		public readonly string NAME_XML_STARBUILDING = "Scenario/starbuilding";
		/// <summary>
		/// HistoryProgress passes this path to FileManager.ReadXMLHistoryModels in its constructor,
		/// so changing it changes what every HistoryProgress loads.
		/// </summary>
		public readonly string NAME_XML_HISTORY = "Scenario/storyAvatars";
		public readonly string NAME_XML_MATCH_MARKUP = "MatchThreeMarkup/matchMarkup";
		public readonly string NAME_XML_MATCH_BOMBS_EXPLOSIONS ="MatchThreeMarkup/bombExplosion";

		public readonly int MATCHTHREE_COLUMNS_COUNT = 13;
		public readonly int MATCHTHREE_ROWS_COUNT = 10;
		public readonly int CHIP_SIZE = 100;
		/// <summary>
		/// Two more than CHIP_SIZE: across 13 columns that is 13 × 102 = 1326 against 13 × 100 =
		/// 1300.
		/// </summary>
		public readonly int CHIP_SIZE_AND_BORDER = 102;
		public readonly float CHIP_COLLIDER_SIZE = 1.45f;
		public readonly float MATCHTHREE_OFFSET_LEFT = -6f;
		public readonly float MATCHTHREE_OFFSET_TOP = 4.5f;
		/// <summary>
		/// Right and bottom are ints (300, 200), while left and top above are floats (-6, 4.5). In
		/// a mixed expression the ints are promoted to float.
		/// </summary>
		public readonly int MATCHTHREE_OFFSET_RIGHT = 300;
		public readonly int MATCHTHREE_OFFSET_BOTTOM = 200;
		public readonly Vector3 MATCHTHREE_ITEM_CORRECT_POSITION = new Vector3(0f, 0f, -3f);

		//for one rainbow
		public readonly int MATCHTHREE_SCORE_FOR_RAINBOW = 1;
		/// <summary>
		/// Steps of 0.17 from the level-1 value: 2 × 0.17 = 0.34, 3 × 0.17 = 0.51, 4 × 0.17 = 0.68.
		/// </summary>
		public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_1 = 0.17f;
		public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_2 = 0.34f;
		public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_3 = 0.51f;
		public readonly float MATCHTHREE_RAINBOW_SCORE_BOMB_4 = 0.68f;
		//for hint

		public readonly float MATCHTHREE_WAIHT_FOR_AUTO_HINT_REPLAY = 2f;
		public readonly float MATCHTHREE_AUTO_HINT_MOVE_SPEED = 0.22f;

		// for score
		public readonly int MATCHTHREE_SCORE_MATCH = 10;
		public readonly int MATCHTHREE_SCORE_TILE_MATCH = 10;
		public readonly int MATCHTHREE_SCORE_COMBO = 10;
		/// <summary>
		/// Bomb scores double per level (20, 40, 80, 160), so a level-4 bomb equals 8 level-1 bombs
		/// or 16 plain matches of 10.
		/// </summary>
		public readonly int MATCHTHREE_SCORE_BOMB_1 = 20;
		public readonly int MATCHTHREE_SCORE_BOMB_2 = 40;
		public readonly int MATCHTHREE_SCORE_BOMB_3 = 80;
		public readonly int MATCHTHREE_SCORE_BOMB_4 = 160;
		public readonly int MATCHTHREE_SCORE_TWO_RAINBOW_MATCH = 200;

		//  V1-в ход 20 очков, V2 -в ход 40 очков

		public readonly int MATCHTHREE_SCORE_FOR_ONE_MOVE_V1 = 20;
		public readonly int MATCHTHREE_SCORE_FOR_ONE_MOVE_V2 = 40;

		// directions

		public readonly Vector2 MATCHTHREE_DIAGONAL_TOP_LEFT = Vector2.left + Vector2.up;
		/// <summary>
		/// Each diagonal, like the top-left one above, is a sum of two unit vectors, e.g. right +
		/// up = (1, 1). None is normalized, so each has length √2, about 1.414.
		/// </summary>
		public readonly Vector2 MATCHTHREE_DIAGONAL_TOP_RIGHT = Vector2.right + Vector2.up;
		public readonly Vector2 MATCHTHREE_DIAGONAL_BOTTOM_LEFT = Vector2.left + Vector2.down;
		public readonly Vector2 MATCHTHREE_DIAGONAL_BOTTOM_RIGHT = Vector2.right + Vector2.down;

		//TilePositions
		public readonly Vector3 MATCHTHREE_TILE_POS_UNDER = new Vector3(0, 0, -1);
		/// <summary>
		/// Only z is set: under at -1, over at -5 and OVER2 one step further at -6. The item offset
		/// of -3 above falls between under and over.
		/// </summary>
		public readonly Vector3 MATCHTHREE_TILE_POS_OVER = new Vector3(0, 0, -5);
		public readonly Vector3 MATCHTHREE_TILE_POS_OVER2 = new Vector3(0, 0, -6);
		//ItemScale
		public readonly Vector3 MATCHTHREE_NORMAL_ITEM_SCALE = new Vector3(0.8f, 0.8f, 1f);

		// priority
		public readonly int MATCHTHREE_DARKNESS_PRIORITY = 300;
		/// <summary>
		/// With darkness above, four kinds share 300, chains have 200, grass, clouds and slime have
		/// 100, and gnomes have 10. Equal values alone give no order between kinds in the same
		/// tier.
		/// </summary>
		public readonly int MATCHTHREE_ICE_PRIORITY = 300;
		public readonly int MATCHTHREE_BOX_PRIORITY = 300;
		public readonly int MATCHTHREE_ORE_PRIORITY = 300;
		public readonly int MATCHTHREE_CHAINS_PRIORITY = 200;
		public readonly int MATCHTHREE_GRASS_PRIORITY = 100;
		public readonly int MATCHTHREE_CLOUDS_PRIORITY = 100;
		public readonly int MATCHTHREE_SLIME_PRIORITY = 100;
		public readonly int MATCHTHREE_GNOMES_PRIORITY = 10;

		//Paths
		public string PlayerTogleObject { get { return "Prefabs/UI/UIControls/Player"; } }
		/// <summary>
		/// Getter-only properties returning string literals. Each call yields the same interned
		/// string, and unlike the readonly fields they cannot be assigned even in a constructor.
		/// </summary>
		public string LevelHoObject { get { return "Prefabs/Application/Levels/Level_ho"; } }
		public string LevelMatchThreeObject { get { return "Prefabs/Application/Levels/MatchThree/LevelMatchThree"; } }
		/// <summary>
		/// Path segments must match asset folder names character for character, so this text
		/// changes only together with the folders.
		/// </summary>
		public string LevelMemoryObject { get { return "Prefabs/Application/Levels/Memoty/Level_Memory"; } }
		public string LevelPeplineObject { get { return "Prefabs/Application/Levels/Pepline/Level_Pepline"; } }
		public string HintObject { get { return "Prefabs/UI/UIControls/HintCirckle_1"; } }

		public string UIMainMenyPath { get { return "Prefabs/UI/Panels/MainMenu"; } }
		public string UISplashScreenPath { get { return "Prefabs/UI/Panels/SplashScreen"; } }
		public string UISIngamePanelPath { get { return "Prefabs/UI/Panels/IngamePanel"; } }
		public string UISIngamePanelStandelonPath { get { return "Prefabs/UI/Panels/IngamePanelStandalone"; } }
		public string UIMirrorsHallWhitchPath { get { return "Prefabs/UI/Panels/MirrorHallWhitch"; } }
		public string UICreditsPath { get { return "Prefabs/UI/Panels/Credits"; } }
		public string UIScreenHistoryPath { get { return "Prefabs/UI/Panels/ScreenHistory"; } }
		public string UILoadingScreenPath{ get { return "Prefabs/UI/Panels/LoadingScreen"; } }
		public string UIPaywallPath { get { return "Prefabs/UI/Panels/Paywall"; } }
		/// <summary>
		/// Ends in an underscore, like BombIdlePath below, so any text appended to it must produce
		/// an existing asset name.
		/// </summary>
		public string MapChapterPath { get { return "Prefabs/Application/Levels/Map/Map_"; } }
		public string BombExplosionPath { get { return "Prefabs/Match3/bomb_explosion"; } }
		public string BombIdlePath { get { return "Prefabs/Match3/bombs_idle/bomb_idle_"; } }
		public string GrassDestroyAnnimPath { get { return "Prefabs/Match3/grass_leaves_destroy"; } }
		public string HammerHighLightPath { get { return "Prefabs/Match3/hammerHighlight"; } }
		public string ChipDestroyWhitPath { get { return "Prefabs/Match3/chips_destroy/chip_white_destroy"; } }
		public string ChipDestroyBluePath { get { return "Prefabs/Match3/chips_destroy/chip_blue_destroy"; } }
		public string ChipDestroyRedPath { get { return "Prefabs/Match3/chips_destroy/chip_red_destroy"; } }
		public string ChipDestroyGreenPath { get { return "Prefabs/Match3/chips_destroy/chip_green_destroy"; } }
		public string ChipDestroyPurplePath { get { return "Prefabs/Match3/chips_destroy/chip_purple_destroy"; } }
		public string ChipDestroyyellowPath { get { return "Prefabs/Match3/chips_destroy/chip_yellow_destroy"; } }
		public string FreekDestroyAnimPath { get { return "Prefabs/Match3/freak_destroy_anim_prefab"; } }
		public string ChainDestroyPath { get { return "Prefabs/Match3/chains_anim"; } }
		public string IceDestroyPath { get { return "Prefabs/Match3/ice_destroy_anim"; } }
		public string SlimeDestroyAnimPath { get { return "Prefabs/Match3/SlimeDestroyAnim"; } }
		public readonly Vector2 MATCHTHREE_HAMMER_CURSOR_HOT_SPOT = new Vector2(33f, 33f);

		public string RainbowIdleStartPath { get { return "Prefabs/Match3/RainbowAnimations/rainbow_idle_start"; } }
		public string CometaFlyScalePath { get { return "Prefabs/Match3/RainbowAnimations/cometa_fly_scale"; } }
		public string TwoRainbowExploidPath { get { return "Prefabs/Match3/RainbowAnimations/2rainbows_exploson"; } }
		public string TwoRainbowBoomPath { get { return "Prefabs/Match3/RainbowAnimations/2rainbows_boom"; } }
		public string RainbowIdlePath { get { return "Prefabs/Match3/RainbowAnimations/rainbow_idle"; } }
		public string RainbowShowAnimPath { get { return "Prefabs/Match3/RainbowAnimations/RainbowShowAnim"; } }

		public string HammerPath { get { return "Prefabs/Match3/hammer"; } }
		public string BoxDestroyAnimPath { get { return "Prefabs/Match3/box_destroy_anim"; } }
		public string BoxOpenEmptyAnimPath { get { return "Prefabs/Match3/box_Open_empty"; } }
		public string BoxOpenFeatherAnimPath { get { return "Prefabs/Match3/box_Open_feather"; } }
		public string DarknessDestroyAnimPath { get { return "Prefabs/Match3/DarknessDestroyAnim"; } }
		public string OreDestroyAnimPath { get { return "Prefabs/Match3/OreDestroyAnim_BIG"; } }

		public string BombCreatingHighLight { get { return "Prefabs/Match3/bombCreatingHighLight"; } }

		//puzzles count for complete memmory level
		public readonly int TOTAL_PUZZLES = 11;
		//last chapter levels
		public readonly int LAST_CHAPTER = 10;
		//inactiv model level material
		public readonly string SHADER_BLACK_AND_WHITE = "Custom/Sprites/Black and white";

		public readonly float SPLASH_SHOW_INTERVAL = 2f;//2 second
		public readonly string SPLASH_FOLDER_NAME = "splash";
		//pipeline
		public readonly Vector2Int SIZE_PEPLINE_FIELD = new Vector2Int(7,7);

		/// <summary>
		/// Six fully opaque colors (alpha 255, each channel 0 or 255): red, green, blue, yellow,
		/// cyan, magenta. readonly fixes only the list reference, so Add, Remove or index
		/// assignment still changes it. The same holds for BOT_SCORE, BOT_NAMES and the card lists.
		/// </summary>
		public readonly List<Color32> COLORS = new List<Color32>()
		{
			new Color32(255, 0, 0, 255),
			new Color32(0, 255, 0, 255),
			new Color32(0, 0, 255, 255),
			new Color32(255, 255, 0, 255),
			new Color32(0, 255, 255, 255),
			new Color32(255, 0, 255, 255),
		};

		public readonly string TUTORIAL_COMPLITE = "tutorial_complite";
		public readonly string TUTORIAL_STEP_NUMBER = "tutorial_stap_number_";
		public readonly int TUTORIAL_OBJECT_Z = 210;
		public readonly int MATCHTHREE_TUTORIAL_OBJECT_Z = 291;

		public readonly string HISTORY_BEGIN = "history_begin_";
		public readonly string HISTORY_END = "history_end_";
		public readonly string CHAPTER_END = "chapter_end_";
		public readonly string FIRST_ENTER = "first_enter";
		public readonly string START_CHAPTER_HISTORY = "start_chapter_history";

		/// <summary>
		/// Eight values falling from 1.1 to 0.3: steps of 0.12 down to 0.5, then 0.08 to 0.42, then
		/// 0.12 to 0.3. Only the first exceeds 1, and the count matches the eight BOT_NAMES
		/// entries.
		/// </summary>
		public readonly List<float> BOT_SCORE = new List<float>()
		{
			1.1f,
			0.98f,
			0.86f,
			0.74f,
			0.62f,
			0.5f,
			0.42f,
			0.3f,
		};

		public readonly string BOT_ARROW_SHOWN = "bot_arrow_shown";
		public readonly string BOT_NEED_SHOW_ARROW = "bot_need_show_arrow";

		/// <summary>
		/// Keys run player_1 to player_8. The indexer throws KeyNotFoundException for any other
		/// key, while TryGetValue returns false.
		/// </summary>
		public readonly Dictionary<string, string> BOT_NAMES = new Dictionary<string, string>()
		{
			{ "player_1", "Mortimer" },
			{ "player_2", "Ariadna" },
			{ "player_3", "Brendy" },
			{ "player_4", "Nullifier" },
			{ "player_5", "Seuss" },
			{ "player_6", "Madame Curassow" },
			{ "player_7", "R0b0-GM" },
			{ "player_8", "Plantastick" },
		};

		/// <summary>
		/// Holds 31 strings of six space-separated numbers from 1 to 31. The six cards starting
		/// with 1 hold 1 to 6, then 1 plus each run of five (7–11, 12–16, 17–21, 22–26, 27–31).
		/// Every other card starts with one of 2 to 6 and takes one number from each run, e.g. 3 8
		/// 14 20 26 27.
		/// </summary>
		public readonly List<string> SIX_ITEMS_CARDS = new List<string>()
		{
			"1 2 3 4 5 6",
			"1 7 8 9 10 11",
			"1 12 13 14 15 16",
			"1 17 18 19 20 21",
			"1 22 23 24 25 26",
			"1 27 28 29 30 31",
			"2 7 12 17 22 27",
			"2 8 13 18 23 28",
			"2 9 14 19 24 29",
			"2 10 15 20 25 30",
			"2 11 16 21 26 31",
			"3 7 13 19 25 31",
			"3 8 14 20 26 27",
			"3 9 15 21 22 28",
			"3 10 16 17 23 29",
			"3 11 12 18 24 30",
			"4 7 14 21 23 30",
			"4 8 15 17 24 31",
			"4 9 16 18 25 27",
			"4 10 12 19 26 28",
			"4 11 13 20 22 29",
			"5 7 15 18 26 29",
			"5 8 16 19 22 30",
			"5 9 12 20 23 31",
			"5 10 13 21 24 27",
			"5 11 14 17 25 28",
			"6 7 16 20 24 28",
			"6 8 12 21 25 29",
			"6 9 13 17 26 30",
			"6 10 14 18 22 31",
			"6 11 15 19 23 27"
		};

		/// <summary>
		/// Same layout at a larger size: 57 strings of eight numbers from 1 to 57. Eight cards
		/// start with 1: one holds 1 to 8, and each other pairs 1 with one run of seven from 9 to
		/// 57. The remaining 49 start with one of 2 to 8 and take one number from each run, e.g. 3
		/// 9 17 25 33 41 49 57.
		/// </summary>
		public readonly List<string> EIGHT_ITEMS_CARDS = new List<string>()
		{
			"1 2 3 4 5 6 7 8",
			"1 9 10 11 12 13 14 15",
			"1 16 17 18 19 20 21 22",
			"1 23 24 25 26 27 28 29",
			"1 30 31 32 33 34 35 36",
			"1 37 38 39 40 41 42 43",
			"1 44 45 46 47 48 49 50",
			"1 51 52 53 54 55 56 57",
			"2 9 16 23 30 37 44 51",
			"2 10 17 24 31 38 45 52",
			"2 11 18 25 32 39 46 53",
			"2 12 19 26 33 40 47 54",
			"2 13 20 27 34 41 48 55",
			"2 14 21 28 35 42 49 56",
			"2 15 22 29 36 43 50 57",
			"3 9 17 25 33 41 49 57",
			"3 10 18 26 34 42 50 51",
			"3 11 19 27 35 43 44 52",
			"3 12 20 28 36 37 45 53",
			"3 13 21 29 30 38 46 54",
			"3 14 22 23 31 39 47 55",
			"3 15 16 24 32 40 48 56",
			"4 9 18 27 36 38 47 56",
			"4 10 19 28 30 39 48 57",
			"4 11 20 29 31 40 49 51",
			"4 12 21 23 32 41 50 52",
			"4 13 22 24 33 42 44 53",
			"4 14 16 25 34 43 45 54",
			"4 15 17 26 35 37 46 55",
			"5 9 19 29 32 42 45 55",
			"5 10 20 23 33 43 46 56",
			"5 11 21 24 34 37 47 57",
			"5 12 22 25 35 38 48 51",
			"5 13 16 26 36 39 49 52",
			"5 14 17 27 30 40 50 53",
			"5 15 18 28 31 41 44 54",
			"6 9 20 24 35 39 50 54",
			"6 10 21 25 36 40 44 55",
			"6 11 22 26 30 41 45 56",
			"6 12 16 27 31 42 46 57",
			"6 13 17 28 32 43 47 51",
			"6 14 18 29 33 37 48 52",
			"6 15 19 23 34 38 49 53",
			"7 9 21 26 31 43 48 53",
			"7 10 22 27 32 37 49 54",
			"7 11 16 28 33 38 50 55",
			"7 12 17 29 34 39 44 56",
			"7 13 18 23 35 40 45 57",
			"7 14 19 24 36 41 46 51",
			"7 15 20 25 30 42 47 52",
			"8 9 22 28 34 40 46 52",
			"8 10 16 29 35 41 47 53",
			"8 11 17 23 36 42 48 54",
			"8 12 18 24 30 43 49 55",
			"8 13 19 25 31 37 50 56",
			"8 14 20 26 32 38 44 57",
			"8 15 21 27 33 39 45 51"
		};

		/// <summary>
		/// Another underscore-ended stem, so any stored key carries its text, anim_anlock_played_,
		/// not a form taken from the field name.
		/// </summary>
		public readonly string ANIM_UNLOK_PLAYED = "anim_anlock_played_";
	}
}
