// Stands in for what the scene's inspector holds: per serialized field, the prefab or child it gets and the values
// that match Resources/ (read off the code that instantiates, indexes or calls each field).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.System.Application;

namespace Start
{
    public static partial class SceneBuilder
    {
        private static Type T(string name)
        {
            // The game assembly is searched first, then the UI assembly, and the first type with
            // that simple name wins.
            Type found = GameAssembly.GetTypes().Concat(typeof(Image).Assembly.GetTypes()).FirstOrDefault(t => t.Name == name);
            if (found == null)
            {
                // s_table's initializer calls this through P and C. A mistyped name therefore
                // fails as soon as SceneBuilder's static fields are initialized, wrapped in a
                // TypeInitializationException.
                throw new ArgumentException("no type " + name);
            }
            return found;
        }

        private static Type[] Ts(params string[] names)
        {
            // Types come back in the same order as the names, so the first name decides what P
            // names the prefab.
            return names.Select(T).ToArray();
        }

        // A prefab asset the code instantiates (and gets these components from).
        private static Spec P(params string[] types)
        {
            // With no names, P() gives a prefab with no components, named after the field.
            return new Spec { Prefab = true, Types = Ts(types) };
        }

        // A child carrying these components.
        private static Spec C(params string[] types)
        {
            return new Spec { Types = Ts(types) };
        }

        private static Spec N(int count, Func<int, Spec> item = null)
        {
            // Without item, every element is built from its type alone, with no spec.
            return new Spec { Count = () => count, Item = item };
        }

        private static Spec V(object value)
        {
            // The value is captured once, so every field filled from this spec gets the very same
            // object.
            return new Spec { Value = () => value };
        }

        /// <summary>
        /// Empty and Off are single shared instances. Calling With or Anim on them would change
        /// every table entry that uses them.
        /// </summary>
        private static readonly Spec Empty = new Spec { Empty = true };
        private static readonly Spec Off = new Spec { Inactive = true };

        /// <summary>
        /// The spec is changed in place and returned, so calls can be chained inside the
        /// initializers.
        /// </summary>
        private static Spec With(this Spec spec, Action<Spec> set)
        {
            set(spec);
            return spec;
        }

        /// <summary>
        /// State may be null while events are still added, because Dress sets up the Animator when
        /// either one is set. Events are state, message and time triples.
        /// </summary>
        private static Spec Anim(this Spec spec, string state, params object[] events)
        {
            spec.State = state;
            spec.Events = events;
            return spec;
        }

        // Map chapters (Resources/Scenario/scenario.xml): chapter 0 holds levels 0..9, chapter 1 levels 10 and 11.
        private static int LevelsInChapter(int chapter)
        {
            // Chapter.m_levelsObj passes the chapter's list index as the argument. Any chapter
            // other than 0 gets 2 levels, so MapElement.m_levelNumber makes chapter 0's markers 0
            // to 9 and chapter 1's markers 10 and 11.
            return chapter == 0 ? 10 : 2;
        }

        // Pipe pieces (PepletsType order): where each piece's ends sit at rotation 0 (cells are 1.2 apart).
        private static readonly Vector2[][] s_pipeEnds =
        {
            new[] { new Vector2(0.6f, 0f) },
            new[] { new Vector2(-0.6f, 0f), new Vector2(0.6f, 0f) },
            new[] { new Vector2(0.6f, 0f), new Vector2(0f, -0.6f) },
            new[] { new Vector2(-0.6f, 0f), new Vector2(0.6f, 0f), new Vector2(0f, -0.6f) },
            new[] { new Vector2(-0.6f, 0f), new Vector2(0.6f, 0f), new Vector2(0f, -0.6f), new Vector2(0f, 0.6f) },
            new[] { new Vector2(-0.6f, 0f) },
            new[] { new Vector2(0.6f, 0f) },
        };

        /// <summary>
        /// Keys are "Type.field". Lambdas run while lists are built. For example, Peplet.m_elements
        /// reads Count with the stack at [piece i, 0], so Index(1) = i. Its Setup runs with the
        /// stack at [i, 0, k], so Index(2) = i, and element k of piece i goes to s_pipeEnds[i][k].
        /// </summary>
        private static readonly Dictionary<string, Spec> s_table = new Dictionary<string, Spec>
        {
            // The root: controllers the code instantiates, the trial gate on.
            { "ApplicationContainer.m_uiPrefab", P("UIController") },
            { "ApplicationContainer.m_mapControllerObj", P("MapController") },
            { "ApplicationContainer.m_LevelControllerObject", P("LevelController") },
            { "ApplicationContainer.m_starBuildingControllerObject", P("StarBuildingController") },
            { "ApplicationContainer.m_tutorialControllerObj", P("TutorialController") },
            { "ApplicationContainer.m_puzzleControllerObj", P("PuzzleController") },
            { "ApplicationContainer.m_isSurvey", V(true) },

            // UIController: each panel and window prefab and the component got from it.
            { "UIController.m_splashScreenPrefab", P("SplashScreen") },
            { "UIController.m_mainMenuPrefab", P("MainMenu") },
            { "UIController.m_creditsPrefab", P("Credits") },
            { "UIController.m_ingamePanelPrefab", P("IngamePanel") },
            { "UIController.m_ingamePanelStandelonObject", P("IngamePanel") },
            { "UIController.m_historyScrenPrefab", P("ScreenHistory") },
            { "UIController.m_mirrorRoomObject", P("MirrorsHallWhitch") },
            { "UIController.m_paywallPrefab", Empty },
            { "UIController.m_loadingScreenObject", Empty },
            { "UIController.m_optionsPrefab", P("Options") },
            { "UIController.m_botDifficultyPrefab", P("BotDifficulty") },
            { "UIController.m_difficultyselectPrefab", P("Difficulty") },
            { "UIController.m_yesNoDialogPrefab", P("YesNoDialog") },
            { "UIController.m_messageWindowPrefab", P("MessageWindow") },
            { "UIController.m_listProfilsPrefab", P("ListPlayers") },
            { "UIController.m_ingameMenuPrefab", P("IngameMenu") },
            { "UIController.m_createProfilePrefab", P("CreateProfile") },
            { "UIController.m_levelComplitObj", P("LevelComplete") },
            { "UIController.m_levelBeginObj", P("LevelBegin") },
            { "UIController.m_matchThreeMessageFramePrefab", P("MatchThreeMessageFrame") },
            { "UIController.m_buyWindowObject", P("BuyWindow") },
            { "UIController.m_starMenuWindowPrefab", P("StarMenuWindow") },
            { "UIController.m_puzzleWindowPrefab", P("PuzzleWindow") },
            { "UIController.m_avatarChoicePrefab", P("AvatarChoice") },
            { "UIController.m_tipsGameobject", P("Tips") },
            // Two player avatars (female 0, male 1); bots: one per rating bot (PlayersBot, 8), covering the story ids.
            { "UIController.m_avatarsPlayaer", N(2) },
            { "UIController.m_avatarsPlayaerSmall", N(2) },
            { "UIController.m_avatarsBots", N(8) },

            // Windows and panels.
            { "ListPlayers.m_player", Empty },
            // Bot speed and wait are multipliers of the level's values (1 by default); VS difficulty likewise.
            { "BotDifficulty.m_speedSlider", Range(0.5f, 2f) },
            { "BotDifficulty.m_troubleSlider", Range(0.5f, 2f) },
            { "Options.m_vSSlider", Range(0f, 2f) },
            { "AvatarChoice.m_ok_btn", Off },
            { "Tips.m_avatarTextures", N(2) },
            { "TutorialPanelUI.m_avatars", N(2) },
            { "TutorialPanelUI.m_arrows", N(11) },
            { "PuzzleWindow.m_tutorialPanel", P("TutorialPanelUI") },
            { "StarMenuWindow.m_tutorialPanel", P("TutorialPanelUI") },
            { "BuyWindow.m_tutorialPanel", P("TutorialPanelUI") },
            { "MirrorsHallWhitch.m_tutorialPanel", P("TutorialPanelUI") },
            { "IngamePanel.m_tutorialPanelObject", P("TutorialPanelUI") },
            { "BuyWindow.m_animFlayStarObj", P("AnimationEventHolder").Anim("Fly", "Fly", "OnFinishAnim", 1f) },
            { "BuyWindow.m_animStarFly", Empty },
            { "StarMenuWindow.m_starFlyObject", P("AnimationEventHolder").Anim(null, "starFly1", "OnFinishAnim", 1f, "starFly2", "OnFinishAnim", 1f, "starFly3", "OnFinishAnim", 1f) },
            // Three item slots, each image in its own slot object (the code hides the image's parent).
            { "StarMenuWindow.m_itemImages", N(3).With(s => s.Wrap = () => new Spec()) },
            { "StarMenuWindow.m_progressBars", N(3) },
            { "StarMenuWindow.m_over1", N(3) },
            { "StarMenuWindow.m_over2", N(3) },
            { "StarMenuWindow.m_over3", N(3) },
            { "StarMenuWindow.m_buyButtons", N(3) },
            { "StarMenuWindow.m_starsNumberTexts", N(3) },
            { "StarMenuWindow.m_itemMenu2", Empty },
            { "LevelComplete.m_playerObject", P("PlayerInRating") },
            { "LevelComplete.m_starts", N(3) },
            { "PlayerInRating.m_crowmsTexture", N(3) },
            { "MirrorsHallWhitch.m_listChapters", N(2) },
            // Story slides: two per begin/end list of the two chapters the data has.
            { "ScreenHistory.m_bakBegin1", N(2) }, { "ScreenHistory.m_bakEnd1", N(2) },
            { "ScreenHistory.m_bakBegin2", N(2) }, { "ScreenHistory.m_bakEnd2", N(2) },
            // HUD: silhouette slots (image inside its panel), boxes, the item image and combo prefabs.
            { "IngamePanel.m_itemObject", P("Image") },
            { "IngamePanel.m_siluetPanel", Off },
            { "IngamePanel.m_matchesCountObject", Off },
            { "IngamePanel.m_m3_MovesObject", Off },
            { "IngamePanel.m_matchAndTimeObj", Empty },
            { "IngamePanel.m_cabinButton", Off },
            { "IngamePanel.m_comboObject", P("ComboTips") },
            { "IngamePanel.m_panelsSiluet", N(4) },
            { "IngamePanel.m_siluetImages", N(4) },
            { "IngamePanel.m_siluetImagesBigSmall", N(4) },
            { "IngamePanel.m_siluetRects", N(4) },
            { "IngamePanel.m_boxImages", N(4) },
            { "IngamePanel.m_boxCounters", N(4) },
            { "IngamePanel.m_boxCheckMarks", N(4) },
            { "IngamePanel.m_openBoxSprites", N(4) },
            { "IngamePanel.m_closeBoxSprites", N(4) },

            // Map: chapters the data has, their level markers and the numbers they stand for.
            { "MapController.m_chaptersObject", new Spec { Count = () => 2, Item = i => P("Chapter") } },
            { "Chapter.m_levelsObj", new Spec { Count = () => LevelsInChapter(Index()), Item = j => new Spec() } },
            { "Chapter.m_becgraunds", N(2) },
            { "MapElement.m_levelNumber", new Spec { Value = () => Index(1) == 0 ? Index(0) : 10 + Index(0) } },
            { "MapElement.m_animUnlook", C("AnimationEventHolder").Anim(null, "Unlock", "OnFinishAnim", 1f) },
            { "MapElement.m_bonuseItemOnj", P("BonuseMapElement") },

            // Levels.
            { "LevelController.m_levelHOobj", P("LevelHO") },
            { "LevelController.m_levelAssociationsObj", P("LevelAssociations") },
            { "LevelController.m_levelMemoryObj", P("LevelMemory") },
            { "LevelController.m_leveMatchThreeObject", P("LevelMatchThree") },
            { "LevelController.m_peplineLevelObject", P("LevelPepline") },
            { "LevelController.m_hintCircleObject", P("AnimationEventHolder").Anim("Hint", "Hint", "OnFinishAnim", 1.5f) },
            { "LevelController.m_currentLevel", Empty },
            { "LevelItem.m_spriteRenderer", new Spec { Types = new[] { typeof(SpriteRenderer) }, Self = true } },
            { "LevelBase.m_bgImages", N(1) },
            { "LevelHO.m_levelItemObj", P("HO_Element") },
            { "LevelAssociations.m_levelItemObj", P("HO_Element") },
            { "LevelMatchThree.m_levelItemObj", P("MatchThreeItem") },
            { "LevelMemory.m_levelItemObj", P("MemoryItem") },
            { "LevelPepline.m_levelItemObj", P("PeplineItem") },
            { "LevelHO.m_listSprits", N(18) },
            { "LevelHO.m_listColorSprite", N(18) },
            { "LevelHO.m_spriteCristal", N(1) },
            { "LevelHO.m_spriteHalves", N(8) },
            { "LevelHO.m_siluets", N(4) },
            { "LevelHO.m_fakeSpritesForColor", N(6) },
            { "LevelHO.m_halvesObj", P("HO_Halves") },
            { "LevelHO.m_botControllerObject", P("BotController") },
            { "LevelHO.m_cardObject", P("Card") },
            { "LevelHO.m_leaves", P("LeavesHO") },
            { "LevelAssociations.m_listAssociations12", N(18) },
            { "LevelAssociations.m_listAssociations3", N(9) },
            { "LevelAssociations.m_listSprits", N(18) },
            { "LevelAssociations.m_listColorSprite", N(18) },
            { "LevelAssociations.m_spriteCristal", N(1) },
            { "LevelAssociations.m_spriteHalves", N(8) },
            { "LevelAssociations.m_siluets", N(4) },
            { "LevelAssociations.m_fakeSpritesForColor", N(6) },
            { "LevelAssociations.m_fakeSpritesForAssociations", N(3) },
            { "LevelAssociations.m_halvesObj", P("HO_Halves") },
            { "LevelAssociations.m_botControllerObject", P("BotController") },
            { "LevelAssociations.m_cardObject", P("Card") },
            { "LevelAssociations.m_leaves", P("LeavesHO") },
            // Sorting boxes: three sprites for each of box1..box4.
            { "SerializableDictionary`2.m_keys", N(12) },
            { "SerializableDictionary`2.m_values", new Spec { Value = () => Enumerable.Range(0, 12).Select(i => (BoxType)(i / 3)).ToList() } },
            { "HO_Element.m_magicAnimationObject", P() },
            { "LevelMemory.m_sprites", N(4) },
            { "LevelMemory.m_layersObject", N(2, i => P("MemoryLayer")) },
            { "MemoryLayer.m_items", N(4) },
            { "LevelPepline.m_spritesBack", N(1) },
            { "LevelPepline.m_peplitesObject", N(7, i => P("PeplineItem")) },
            { "LevelPepline.m_startItems", Empty },
            { "LevelPepline.m_CheckItems", N(0) },
            { "LevelPepline.m_fildLogic", Empty },
            { "PeplineItem.m_pepletElement", N(1) },
            { "Peplet.m_elements", new Spec { Count = () => s_pipeEnds[Index(1)].Length, Item = k => new Spec { Setup = go => go.transform.localPosition = s_pipeEnds[Index(2)][k] } } },
            { "PepletElement.m_colider", new Spec { Types = new[] { typeof(BoxCollider2D) }, Self = true, Setup = go => go.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f) } },
            { "LevelMatchThree.m_levelCellObj", P("MatchThreeCell") },
            { "LevelMatchThree.m_tileObject", P("MatchThreeTile") },
            { "LevelMatchThree.m_itemFreak", P("ItemFreak") },
            { "LevelMatchThree.m_itemChip", P("ItemChip") },
            { "LevelMatchThree.m_tileBox", P("TileBox") },
            { "LevelMatchThree.m_tileChains", P("TileChains") },
            { "LevelMatchThree.m_tileClouds", P("TileClouds") },
            { "LevelMatchThree.m_tileDarkness", P("TileDarkness") },
            { "LevelMatchThree.m_tileGnomes", P("TileGnomes") },
            { "LevelMatchThree.m_tileIce", P("TileIce") },
            { "LevelMatchThree.m_tileGrass", P("TileGrass") },
            { "LevelMatchThree.m_tileSlime", P("TileSlime") },
            { "LevelMatchThree.m_tileOre", P("TileOre") },
            { "LevelMatchThree.m_tileAnchorGetter", P("TileAnchorGetter") },
            { "LevelMatchThree.m_bgImages16x9", N(1) },
            { "LevelMatchThree.m_bgImages3x4", N(1) },

            // Star building: the two locations, their items (names as in starbuilding.xml) and upgrade stages.
            { "StarBuildingController.m_locations", N(2, i => Off) },
            { "StarBuildingController.m_cabinObject", Empty },
            { "StarBuildingController.m_deckObject", Empty },
            { "StarBuildingController.m_location_1", N(5, j => Named("StarBuildingItem", "m_itemName", new[] { "table", "lamp", "chest", "clock", "shelf" }[j])) },
            { "StarBuildingController.m_location_2", N(2, j => Named("StarBuildingItem", "m_itemName", new[] { "rope", "wheel" }[j])) },
            { "StarBuildingController.m_locationNames", V(new List<string> { "cabin", "deck" }) },
            { "StarBuildingItem.m_progressItems", N(3, i => Off) },
            { "StarBuildingItem.m_deactivateItems", Off },
            { "StarBuildingItem.m_magicAnimation", P() },

            // Puzzles: one puzzle map per chapter (the code indexes chapter + 1), 11 pieces each.
            { "PuzzleController.m_mapPuzzlesObject", N(3, i => P("MapPuzzles")) },
            // Pieces start below the picture; each one's place is a unit apart along x.
            { "MapPuzzles.m_puzzles", N(11, i => new Spec { Setup = go => go.transform.localPosition = new Vector3(i - 5, -3f, 0f) }) },
            { "PuzzleItem.m_collider", new Spec { Types = new[] { typeof(PolygonCollider2D) }, Self = true } },
            { "PuzzleItem.m_truePosition", new Spec { Value = () => new Vector3(Index() - 5, 2f, 0f) } },
            { "MapPuzzles.m_puzzleChapter", new Spec { Value = () => Index() } },

            // Tutorial.
            { "TutorialController.m_levelTutorialObject", P("Tutorial") },
            { "Tutorial.m_arrow", P() },
        };

        private static Spec Range(float min, float max)
        {
            // Setup runs after the components are added, and it expects the field's object to
            // carry a Slider by then.
            return new Spec { Setup = go => { Slider slider = go.GetComponent<Slider>(); slider.minValue = min; slider.maxValue = max; } };
        }

        // A script child whose string field holds a fixed value.
        private static Spec Named(string type, string field, string value)
        {
            // The type is resolved when Setup runs, not when the table is built. The value is
            // written after FillFields, so it replaces the empty string given earlier.
            return new Spec { Setup = go => SetField(go.GetComponent(T(type)), field, value) };
        }

        private static object GetField(object target, string field)
        {
            // The field is looked up on the object's runtime type, so fields of the concrete
            // script are reachable.
            return FindField(target.GetType(), field).GetValue(target);
        }

        private static void SetField(object target, string field, object value)
        {
            FindField(target.GetType(), field).SetValue(target, value);
        }

        private static void Under(object child, object parent)
        {
            // Both arguments must be a GameObject or a Component. Any other value fails the cast.
            Transform c = child is GameObject ? ((GameObject)child).transform : ((Component)child).transform;
            Transform p = parent is GameObject ? ((GameObject)parent).transform : ((Component)parent).transform;
            // Passing false keeps each moved object's local position and scale relative to its new
            // parent.
            c.SetParent(p, false);
        }

        // Puts the objects of the script's child fields (each element of a list) into the container field's object.
        private static void Nest(Component c, string container, params string[] children)
        {
            // The container is read once. Each child field that holds a list has every element
            // moved, and a single value is wrapped into a one-item array.
            object parent = GetField(c, container);
            foreach (string child in children)
            {
                object v = GetField(c, child);
                foreach (object item in v is System.Collections.IList ? (System.Collections.IList)v : new[] { v })
                {
                    Under(item, parent);
                }
            }
        }

        // Wiring between fields, done once a script's fields are filled.
        private static readonly Dictionary<string, Action<Component>> s_after = new Dictionary<string, Action<Component>>
        {
            // Items stand in their locations; the scroll objects are the locations themselves.
            { "StarBuildingController", c =>
                {
                    // Requires at least two locations, which N(2) in the table gives.
                    var locations = (List<GameObject>)GetField(c, "m_locations");
                    foreach (Component item in (System.Collections.IList)GetField(c, "m_location_1"))
                    {
                        Under(item, locations[0]);
                    }
                    foreach (Component item in (System.Collections.IList)GetField(c, "m_location_2"))
                    {
                        Under(item, locations[1]);
                    }
                    // Both fields are Empty in the table and are left unfilled, so here they are
                    // pointed at the two location objects.
                    SetField(c, "m_cabinObject", locations[0]);
                    SetField(c, "m_deckObject", locations[1]);
                }
            },
            // Each silhouette image, its big-small image and its rect sit in that slot's panel; the map's
            // chapter arrows sit in the door panels.
            { "IngamePanel", c =>
                {
                    // Moves the direct child named OnRightButtonClick into the right puzzle panel.
                    // Wire runs just before this in AddAndFill.
                    Under(c.transform.Find("OnRightButtonClick"), GetField(c, "m_puzzlePanelRight"));
                    Nest(c, "m_puzzlePanelLeft", "m_puzzeButtonLeft");
                    Nest(c, "m_puzzlePanelRight", "m_puzzleOpenedButton", "m_puzzleClosedButton", "m_puzzleImage", "m_puzzleText");
                    // The right panel is nested after it received its buttons, image and text, so
                    // they move with it into the top panel.
                    Nest(c, "m_topPanel", "m_starBuildingButton", "m_puzzlePanelRight");
                    Nest(c, "m_starBuildingPanel", "m_leftScrol", "m_rightScrol", "m_deckButton", "m_cabinButton", "m_starMapButton", "m_starMainMenuButton", "m_starBuyButton", "m_starCountText2");
                    Nest(c, "m_boxPanel", "m_boxImages", "m_boxCounters", "m_boxCheckMarks");
                    Nest(c, "m_m3_TaskOneObject", "m_m3_TaskOneImage", "m_m3_TaskOneText");
                    Nest(c, "m_m3_TaskTwoObject", "m_m3_TaskTwoImage", "m_m3_TaskTwoText");
                    // The task objects already hold their images and texts from the two lines
                    // above, so each moves as a whole.
                    Nest(c, "m_m3_CountersObject", "m_m3_TaskOneObject", "m_m3_TaskTwoObject");
                    Nest(c, "m_m3_MovesObject", "m_m3_MovesText");
                    Nest(c, "m_m3_RainbowCounterObject", "m_m3_RainbowCounterProgressLine", "m_m3_RainbowCounterBall");
                    Nest(c, "m_timeObject", "m_time");
                    Nest(c, "m_currentLevelObject", "m_currentLevel");
                    Nest(c, "m_currentMatchesObject", "m_currentMatchesCount");
                    Nest(c, "m_matchesCountObject", "m_pairsLeftText");
                    Nest(c, "m_starsObject", "m_star_1", "m_star_2", "m_star_3", "m_currentScore", "m_proggersLine");
                    Nest(c, "m_battleCountPanel", "m_battleCountText");
                    // The battle count panel is moved after it got its text, so that text goes
                    // with it into the score panel.
                    Nest(c, "m_playerBotScorePanel", "m_playerScore", "m_botScore", "m_lampImage", "m_botPortrait", "m_battleCountPanel");
                    Nest(c, "m_starsCountObject", "m_starCountText");
                    Nest(c, "m_currentChapterObject", "m_currentChapterText");
                    // Each silhouette slot panel goes into m_siluetPanel, which the table leaves
                    // inactive.
                    Nest(c, "m_siluetPanel", "m_panelsSiluet");
                    Nest(c, "m_buttonHint", "m_progresHintLine");
                    Nest(c, "m_buttonWotch", "m_wotchCount");
                    Nest(c, "m_framePanel", "m_frameBg");
                    var panels = (System.Collections.IList)GetField(c, "m_panelsSiluet");
                    // The slots are paired by index, so each image list needs at least as many
                    // elements as m_panelsSiluet. All four lists have 4.
                    for (int i = 0; i < panels.Count; i++)
                    {
                        Under(((System.Collections.IList)GetField(c, "m_siluetImages"))[i], panels[i]);
                        Under(((System.Collections.IList)GetField(c, "m_siluetImagesBigSmall"))[i], panels[i]);
                        Under(((System.Collections.IList)GetField(c, "m_siluetRects"))[i], panels[i]);
                    }
                    // Each star building scroll button's EventTrigger: the pointer entering calls OnScrollButtonEnter with its
                    // coef (the left button -1, the right one 1), leaving calls OnScrollButtonExit.
                    foreach (var scroll in new[] { ("m_leftScrol", -1), ("m_rightScrol", 1) })
                    {
                        // Each scroll field's own object gets one PointerCall and two separate
                        // InspectorCall components, one for enter and one for exit.
                        GameObject button = ((Component)GetField(c, scroll.Item1)).gameObject;
                        var trigger = button.AddComponent<PointerCall>();
                        trigger.enter = button.AddComponent<InspectorCall>();
                        trigger.enter.target = (MonoBehaviour)c;
                        trigger.enter.method = "OnScrollButtonEnter";
                        // Only the enter call carries an argument: -1 for the left button, 1 for
                        // the right.
                        trigger.enter.hasArgument = true;
                        trigger.enter.argument = scroll.Item2;
                        trigger.exit = button.AddComponent<InspectorCall>();
                        trigger.exit.target = (MonoBehaviour)c;
                        // The exit call is given no argument and no hasArgument flag.
                        trigger.exit.method = "OnScrollButtonExit";
                    }
                }
            },
            // Each half's pointer down/up calls the item's OnMouseDown/OnMouseUp with the half's number (1, 2).
            { "HO_Halves", c =>
                {
                    foreach (int half in new[] { 1, 2 })
                    {
                        // Half 1 uses m_sprite_1 and half 2 uses m_sprite_2. Each sprite object
                        // gets its own MouseCall pointing back at the HO_Halves script.
                        var call = ((Component)GetField(c, "m_sprite_" + half)).gameObject.AddComponent<MouseCall>();
                        call.target = (MonoBehaviour)c;
                        call.argument = half;
                    }
                }
            },
            { "Options", c => Nest(c, "m_vSSliderContainer", "m_vSSlider") },
            // A map marker's stars sit in its stars object (shown only for a finished level).
            { "MapElement", c => Nest(c, "m_stars", "m_star_1", "m_star_2", "m_star_3") },
            { "PlayerInRating", c => Nest(c, "m_content", "m_avatar", "m_crowm", "m_name", "m_score", "m_place") },
            { "TutorialPanelUI", c =>
                {
                    // The top and bottom panels each receive their own avatar, text and button.
                    Nest(c, "m_topPanel", "m_avatarTop", "m_textTop", "m_buttonTop");
                    Nest(c, "m_bottomPanel", "m_avatarBottom", "m_textBottom", "m_buttonBottom");
                }
            },
            // The rating list: players' content inside the leaderboard's viewport, in the players object.
            { "LevelComplete", c =>
                {
                    var board = (UnityEngine.UI.ScrollRect)GetField(c, "m_leaderBord");
                    var viewport = new GameObject("Viewport");
                    // The viewport is made a child of the board, and the players' content is
                    // placed inside the viewport.
                    Under(viewport, board);
                    Under(GetField(c, "m_playersContent"), viewport);
                    board.content = (RectTransform)GetField(c, "m_playersContent");
                    // A row of cards kept at the viewport's right end; the viewport shows three 300-wide cards.
                    board.content.gameObject.AddComponent<UnityEngine.UI.HorizontalLayoutGroup>();
                    board.content.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
                    board.content.pivot = new Vector2(1f, 0.5f);
                    // The pivot is at the content's right edge, and x = 450 is half of the
                    // 900-wide viewport. The content's right edge therefore meets the viewport's
                    // right edge.
                    board.content.localPosition = new Vector3(450f, 0f, 0f);
                    ((RectTransform)viewport.transform).sizeDelta = new Vector2(900f, 400f);
                    // The leaderboard is moved into the players object only after its viewport and
                    // content are in place, so they move with it.
                    Nest(c, "m_objectPlayers", "m_leaderBord");
                    Nest(c, "m_objectM3", "m_hummerCount");
                }
            },
        };

        // Components the code gets from a script's own object.
        private static readonly Dictionary<string, Type[]> s_extras = new Dictionary<string, Type[]>
        {
            { "AnimationEventHolder", new[] { typeof(Animator) } },
            { "PlayerInRating", new[] { typeof(Animator) } },
            // A chip's BoxCollider2D is added by the code itself (LevelItem.Initialize(Sprite)), so SetCollider reaches it.
            { "MatchThreeElement", new[] { typeof(SpriteRenderer), typeof(PointerDownCall) } },
            { "MemoryItem", new[] { typeof(BoxCollider) } },
            { "PeplineItem", new[] { typeof(BoxCollider) } },
            // A leaf is clicked and dragged by its own collider (the code adds none).
            { "LeavesHO", new[] { typeof(PolygonCollider2D) } },
        };

        // Handlers wired otherwise than by name: control field and fixed argument, or a new Button child.
        private static readonly Dictionary<string, Hook[]> s_hooks = new Dictionary<string, Hook[]>
        {
            { "ScreenHistory.OnArrowClick", new[] { To("m_left", -1), To("m_right", 1) } },
            { "LevelComplete.OnScrollButtonClick", new[] { NewButton("OnScrollButtonClick-1", -1), NewButton("OnScrollButtonClick+1", 1) } },
            { "AvatarChoice.OnAvatarClick", new[] { To("m_femaleButton", 0), To("m_maleButton", 1) } },
            { "TutorialPanelUI.OnButtonClick", new[] { To("m_buttonTop"), To("m_buttonBottom") } },
            { "Difficulty.TimedChecked", new[] { To("m_Timed"), To("m_Timeless"), To("m_hard") } },
            { "Options.OnVSSliderChange", new[] { To("m_vSSlider") } },
            { "IngamePanel.OnHintButtonClick", new[] { To("m_buttonHint") } },
            { "IngamePanel.OnBoxClick", new[] { To("m_boxImages") } },
            { "IngamePanel.OnStarMenuButtonClick", new[] { To("m_starBuyButton") } },
            { "IngamePanel.OnMenuButtonClick", new[] { To("m_buttonMenu"), To("m_starMainMenuButton") } },
            { "IngamePanel.OnLefButtonClick", new[] { To("m_puzzeButtonLeft") } },
            { "IngamePanel.OnRightButtonClick", new[] { NewButton("OnRightButtonClick") } },
        };

        // Handlers the code itself registers or calls (not inspector-wired).
        private static readonly HashSet<string> s_codeHandlers = new HashSet<string>
        {
            "OnBotClick", "OnBotClickHalves", "OnSiluetClose", "OnChangeSiluetItems", "Chapter.OnClick", "LevelItem.OnClick",
            "AnimationEventHolder.OnChangeImageInCard",
        };

        private static readonly HashSet<string> s_extraHandlers = new HashSet<string> { "TimedChecked", "OnButtonClose" };

        // Toggles that share a ToggleGroup on the script's object.
        private static readonly Dictionary<string, string[]> s_groups = new Dictionary<string, string[]>
        {
            { "Difficulty", new[] { "m_Timed", "m_Timeless", "m_hard" } },
        };

        // Prefabs the code loads by path (ObjectCreator / Resources.Load).
        private static IEnumerable<KeyValuePair<string, Spec>> PathPrefabs()
        {
            // Each key is a load path, and Build names each prefab after the path's last segment.
            var paths = new Dictionary<string, Spec>
            {
                { "Prefabs/UI/UIControls/Player", C("ToggleTool") },
                { "Prefabs/UI/Panels/LoadingScreen", C("LoadingScreen") },
                { "Prefabs/Match3/RainbowAnimations/rainbow_idle", C("ItemRainbow") },
                { "Prefabs/Match3/bomb_explosion", C("AnimationEventHolder").Anim("Boom", "Boom", "OnTimeTriggerAnim", 0.3f, "Boom", "OnFinishAnim", 0.6f) },
                { "Prefabs/Match3/bombCreatingHighLight", C("AnimationEventHolder").Anim("Glow", "Glow", "OnFinishAnim", 0.5f) },
                { "Prefabs/Match3/RainbowAnimations/cometa_fly_scale", C("AnimationEventHolder").Anim("Fly", "Fly", "OnTimeTriggerAnim", 0.3f, "Fly", "OnFinishAnim", 0.5f) },
                { "Prefabs/Match3/RainbowAnimations/2rainbows_boom", C("AnimationEventHolder").Anim("Boom", "Boom", "OnTimeTriggerAnim", 0.5f, "Boom", "OnFinishAnim", 1f) },
                { "Prefabs/Match3/hammer", C("AnimationEventHolder").Anim("Hit", "Hit", "OnFinishAnim", 0.5f) },
            };
            foreach (string sprite in new[] { "bombs_idle/bomb_idle_1", "bombs_idle/bomb_idle_2", "bombs_idle/bomb_idle_3", "bombs_idle/bomb_idle_4",
                "chips_destroy/chip_white_destroy", "chips_destroy/chip_blue_destroy", "chips_destroy/chip_red_destroy",
                "chips_destroy/chip_green_destroy", "chips_destroy/chip_purple_destroy", "chips_destroy/chip_yellow_destroy", "hammerHighlight" })
            {
                // These sprite-only prefabs carry just a SpriteRenderer.
                paths.Add("Prefabs/Match3/" + sprite, new Spec { Types = new[] { typeof(SpriteRenderer) } });
            }
            foreach (string plain in new[] { "freak_destroy_anim_prefab", "grass_leaves_destroy", "chains_anim", "ice_destroy_anim", "SlimeDestroyAnim",
                "RainbowAnimations/rainbow_idle_start", "RainbowAnimations/2rainbows_exploson", "RainbowAnimations/RainbowShowAnim",
                "box_destroy_anim", "box_Open_empty", "box_Open_feather", "DarknessDestroyAnim", "OreDestroyAnim_BIG" })
            {
                // These prefabs carry no components at all.
                paths.Add("Prefabs/Match3/" + plain, new Spec());
            }
            // One-off effects the code leaves to their clip's closing event (MatchThreeAnimObjectDestroy.DestoryGo).
            foreach (string effect in new[] { "chips_destroy/chip_white_destroy", "chips_destroy/chip_blue_destroy", "chips_destroy/chip_red_destroy",
                "chips_destroy/chip_green_destroy", "chips_destroy/chip_purple_destroy", "chips_destroy/chip_yellow_destroy", "freak_destroy_anim_prefab", "grass_leaves_destroy" })
            {
                // The indexer requires each listed effect to be added above; a missing path throws
                // KeyNotFoundException.
                Spec spec = paths["Prefabs/Match3/" + effect];
                // MatchThreeAnimObjectDestroy is appended, so a chip effect keeps its
                // SpriteRenderer.
                spec.Types = spec.Types.Concat(Ts("MatchThreeAnimObjectDestroy")).ToArray();
                // Anim replaces State and Events on the spec, so any earlier Anim call on these
                // specs would be overwritten.
                spec.Anim("Destroy", "Destroy", "DestoryGo", 0.5f);
            }
            // The comet is got as a SpriteRenderer too.
            paths["Prefabs/Match3/RainbowAnimations/cometa_fly_scale"].Types = new[] { typeof(SpriteRenderer), T("AnimationEventHolder") };
            // The dictionary is returned as the sequence Build walks to register each path prefab.
            return paths;
        }
    }
}
