/*
 * Turns XML text assets from Resources into game model objects: star-building items grouped by
 * location, story chapters with avatar ids, level definitions, match-three board markups and bomb
 * explosion patterns. It also turns image files from a folder beside the data path into splash
 * sprites. Every XML reader first loads the named asset and does nothing unless it exists. Except
 * for the explosion reader, each then parses a loose file next to the project folder in debug mode
 * when that file exists, and otherwise the asset text. All readers share one XmlDocument field, so
 * each call replaces the previously parsed tree. Level entries go through one private attribute
 * parser, and the match-three reader takes its grid sizes from level models fetched through the
 * application's level data controller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.History;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using UnityEngine;
using Object = UnityEngine.Object;
namespace Assets.Scripts.System.DataBase.Tools
{
    /// <summary>
    /// Every reader expects each child it walks to be an element, because text or comment nodes
    /// have a null Attributes collection and the GetNamedItem calls would throw on them.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// Shared by every reader method; each Load or LoadXml call discards the tree from the
        /// previous call, which is fine because readers copy values into models before returning.
        /// </summary>
        private XmlDocument m_xmlDocument;
        /// <summary>
        /// Holds the last asset loaded from Resources; inside a reader it is both the existence
        /// gate and, outside the debug path, the text that gets parsed.
        /// </summary>
        private TextAsset m_xmlAsset;

        public FileManager()
        {
            m_xmlDocument = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities
            // referenced by the loaded XML.
            m_xmlDocument.XmlResolver = null;
        }

        /// <summary>
        /// Expects a three-level layout under the root "starbuilding": location nodes carrying
        /// locationName, then middle nodes carrying chapterName, then item nodes with the item
        /// attributes. Returns an empty dictionary when the asset is missing.
        /// </summary>
        public Dictionary<string, List<StarBuildingModel>> ReadXMLStarBuildingModels(string nameXMLfile)
        {
            Dictionary<string, List<StarBuildingModel>> newStarPartItemModel = new Dictionary<string, List<StarBuildingModel>>();
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // In debug mode a starbuilding.xml one folder above Application.dataPath overrides
                // the asset text, but the asset itself must still exist for this branch to be
                // reached.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && global::System.IO.File.Exists(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../starbuilding.xml")))
                {
                    m_xmlDocument.Load(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../starbuilding.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                // Separator for the itemProgress list of per-level star thresholds.
                char stapHeightAnchors = ',';
                XmlNode root = m_xmlDocument.SelectSingleNode("starbuilding");
                // Declared outside the loop, so a location node without locationName reuses the
                // previous node's name (or the empty string for the first node); Dictionary.Add
                // then throws ArgumentException on the repeated key.
                string locationName = string.Empty;
                foreach (XmlNode node in root.ChildNodes)
                {
                    List<StarBuildingModel> tempStarPartModelList = new List<StarBuildingModel>();
                    if (node.Attributes.GetNamedItem("locationName") != null)
                    {
                        locationName = node.Attributes.GetNamedItem("locationName").Value;
                    }
                    foreach (XmlNode nameNode in node.ChildNodes)
                    {
                        // Each grandchild becomes one model. ActivationChapter comes from the
                        // middle node, so every item under the same middle node shares one
                        // chapter.
                        foreach (XmlNode progressNode in nameNode.ChildNodes)
                        {
                            StarBuildingModel tempStarPartModel = new StarBuildingModel();
                            string itemProgress = string.Empty;
                            string itemReward = string.Empty;
                            int tempProgress = 0;

                            if (progressNode.Attributes.GetNamedItem("itemName") != null)
                            {
                                tempStarPartModel.ItemName = progressNode.Attributes.GetNamedItem("itemName").Value;
                            }
                            if (nameNode.Attributes.GetNamedItem("chapterName") != null)
                            {
                                // int.Parse throws FormatException on a non-numeric chapterName,
                                // aborting the whole read.
                                tempStarPartModel.ActivationChapter = int.Parse(nameNode.Attributes.GetNamedItem("chapterName").Value);
                            }
                            if (progressNode.Attributes.GetNamedItem("itemProgress") != null)
                            {
                                itemProgress = progressNode.Attributes.GetNamedItem("itemProgress").Value;
                                // Example: "3,5,8" appends 3, 5 and 8 in order. An entry that
                                // fails to parse, such as the empty middle entry of "3,,8",
                                // appends 0, because TryParse writes 0 to its out value on
                                // failure.
                                string[] itemProgressSplit = itemProgress.Split(stapHeightAnchors);
                                foreach (string progr in itemProgressSplit)
                                {
                                    int.TryParse(progr, out tempProgress);
                                    tempStarPartModel.StarsForLevelUp.Add(tempProgress);
                                }
                            }

                            if (progressNode.Attributes.GetNamedItem("itemReward") != null)
                            {
                                // Strict parse: a non-numeric itemReward throws instead of
                                // defaulting.
                                tempStarPartModel.PuzzlesForLevelUp = int.Parse(progressNode.Attributes.GetNamedItem("itemReward").Value);
                            }
                            if (progressNode.Attributes.GetNamedItem("blockerName") != null)
                            {
                                tempStarPartModel.BlockerName = progressNode.Attributes.GetNamedItem("blockerName").Value;
                            }
                            if (progressNode.Attributes.GetNamedItem("deactivateName") != null)
                            {
                                tempStarPartModel.DeactivateName = progressNode.Attributes.GetNamedItem("deactivateName").Value;
                            }
                            tempStarPartModelList.Add(tempStarPartModel);
                        }
                    }
                    // The list is added even when the location has no items, so every location
                    // node yields a key.
                    newStarPartItemModel.Add(locationName, tempStarPartModelList);
                }
            }
            return newStarPartItemModel;
        }

        /// <summary>
        /// Produces one HistoryModel per child of the "chapters" root, in document order; the
        /// result is empty when the asset is missing.
        /// </summary>
        public List<HistoryModel> ReadXMLHistoryModels(string nameXMLfile)
        {
            List<HistoryModel> newHistoryModel = new List<HistoryModel>();
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // Debug override from storyAvatars.xml beside the project folder, under the same
                // rules as the other readers.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && global::System.IO.File.Exists(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../storyAvatars.xml")))
                {
                    m_xmlDocument.Load(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../storyAvatars.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                XmlNode root = m_xmlDocument.SelectSingleNode("chapters");

                foreach (XmlNode node in root.ChildNodes)
                {
                    HistoryModel model = new HistoryModel();
                    if (node.Attributes.GetNamedItem("number") != null)
                    {
                        int parseNumber = 0;
                        // A present but unparsable number gives chapter 0; an absent attribute
                        // leaves Chapter at the model's default.
                        int.TryParse(node.Attributes.GetNamedItem("number").Value, out parseNumber);
                        model.Chapter = parseNumber;
                    }
                    if (node.Attributes.GetNamedItem("type") != null)
                    {
                        string type = node.Attributes.GetNamedItem("type").Value;
                        // Only the exact lowercase value "begin" yields true; any other value,
                        // including "Begin", yields false.
                        model.IsBegin = type == "begin" ? true : false;
                    }
                    // Children carrying an index attribute append avatar ids in document order; an
                    // unparsable index appends 0.
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Attributes.GetNamedItem("index") != null)
                        {
                            int parseIndex = 0;
                            int.TryParse(childNode.Attributes.GetNamedItem("index").Value, out parseIndex);
                            model.AvatarIdList.Add(parseIndex);
                        }
                    }
                    newHistoryModel.Add(model);
                }
            }
            return newHistoryModel;
        }


        /// <summary>
        /// Reads level nodes under game/levels. A bonus level becomes one model holding its
        /// children as sub-levels; any other level contributes one top-level model per child.
        /// </summary>
        public List<LevelModel> ReadXMLLevelModel(string nameXMLfile)
        {
            List<LevelModel> newLevelModelList = new List<LevelModel>();
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // Debug override from scenario.xml beside the project folder.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && global::System.IO.File.Exists(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../scenario.xml")))
                {
                    m_xmlDocument.Load(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../scenario.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                XmlNode game = m_xmlDocument.SelectSingleNode("game");
                XmlNode doc = game.SelectSingleNode("levels");

                foreach (XmlNode node in doc.ChildNodes)
                {
                    // Stays 0 when the attribute is absent or unparsable.
                    int levelNumber = 0;
                    if (node.Attributes.GetNamedItem("levelNumber") != null)
                    {
                        int.TryParse(node.Attributes.GetNamedItem("levelNumber").Value, out levelNumber);
                    }

                    // The initial -1 never survives: an absent attribute sets 0, and TryParse also
                    // writes 0 when the value does not parse.
                    int bgIndex = -1;
                    if (node.Attributes.GetNamedItem("bgIndex") != null)
                    {
                        int.TryParse(node.Attributes.GetNamedItem("bgIndex").Value, out bgIndex);
                    }
                    else
                    {
                        bgIndex = 0;
                    }

                    // Exact, case-sensitive match on the value "bonuse".
                    if (node.Attributes.GetNamedItem("type") != null && node.Attributes.GetNamedItem("type").Value == "bonuse")
                    {
                        LevelModel newLevelModel = new LevelModel();
                        newLevelModel.LevelNumber = levelNumber;
                        newLevelModel.BgIndex = bgIndex;
                        newLevelModel.Type = "bonuse";
                        // Sub-level indices are 1-based: the first child gets 1, the second gets
                        // 2.
                        int tempLevelIndex = 0;
                        foreach (XmlNode childnode in node.ChildNodes)
                        {
                            LevelModel newLevelModelChild = new LevelModel();
                            newLevelModelChild.LevelNumber = levelNumber;
                            // XMLNodeParse fills and returns the same instance and does not touch
                            // LevelNumber or BgIndex, so setting them before or after the call
                            // gives the same result.
                            newLevelModelChild = XMLNodeParse(childnode, newLevelModelChild);
                            newLevelModelChild.BgIndex = bgIndex;
                            ++tempLevelIndex;
                            newLevelModelChild.IndexBonuseLevel = tempLevelIndex;
                            newLevelModel.SubLevels.Add(newLevelModelChild);
                        }
                        newLevelModelList.Add(newLevelModel);
                    }
                    else
                    {
                        // Each child becomes a separate entry with the same LevelNumber and
                        // BgIndex; a level node with two children therefore adds two models
                        // sharing one level number.
                        foreach (XmlNode childnode in node.ChildNodes)
                        {
                            LevelModel newLevelModel = new LevelModel();
                            newLevelModel = XMLNodeParse(childnode, newLevelModel);
                            newLevelModel.LevelNumber = levelNumber;
                            newLevelModel.BgIndex = bgIndex;
                            newLevelModelList.Add(newLevelModel);
                        }
                    }
                }
            }
            return newLevelModelList;
        }
        
        /// <summary>
        /// Builds one markup model per child of "matchMarkup". Grid sizes come from the
        /// HiddenObject level model whose number matches, so that model must be retrievable when
        /// this runs.
        /// </summary>
        public List<MatchThreeMarckUpModel> XMLMatchThree(string nameXMLfile)
        {
            List<MatchThreeMarckUpModel> returnModelList = new List<MatchThreeMarckUpModel>();
            // Declared outside the node loop: a node without levelNumber keeps filling the model
            // built for the previous node and adds it to the result again.
            MatchThreeMarckUpModel matchModel = null;
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                // Debug override from matchMarkup.xml beside the project folder.
                if (Singleton<ApplicationContainer>.Instance.IsDebugMode && global::System.IO.File.Exists(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../matchMarkup.xml")))
                {
                    Debug.Log("1");
                    m_xmlDocument.Load(global::System.IO.Path.Combine(UnityEngine.Application.dataPath, "../matchMarkup.xml"));
                }
                else
                {
                    m_xmlDocument.LoadXml(m_xmlAsset.text);
                }
                XmlNode doc = m_xmlDocument.SelectSingleNode("matchMarkup");
                foreach (XmlNode node in doc.ChildNodes)
                {
                    if (node.Attributes.GetNamedItem("levelNumber") != null)
                    {
                        int id = -1;
                        // TryParse overwrites the -1 with 0 when the value does not parse.
                        int.TryParse(node.Attributes.GetNamedItem("levelNumber").Value, out id);
                        // The constructor receives the row count and column count of the matching
                        // level's grid.
                        matchModel = new MatchThreeMarckUpModel(
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(id, ProgresType.HiddenObject).rowsCount,
                            Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(id, ProgresType.HiddenObject).columnsCount);
                        matchModel.LevelNumber = id;
                    }
                    foreach (XmlNode childnode in node.ChildNodes)
                    {
                        if (childnode.Attributes.GetNamedItem("typeMask") != null)
                        {
                            // The element text is a comma-separated grid read in row-major order.
                            string itemData = childnode.InnerText;
                            string[] items = itemData.Split(',');
                            // gnomes_markup and tile_markup are kept as strings, level_colors as a
                            // flat list, and every other mask as an integer grid.
                            bool isGnomes = childnode.Attributes.GetNamedItem("typeMask").Value == "gnomes_markup" || childnode.Attributes.GetNamedItem("typeMask").Value == "tile_markup";
                            bool isColor = childnode.Attributes.GetNamedItem("typeMask").Value == "level_colors";
                            List<int> tempColor = new List<int>();

                            // Both grids are allocated with the level's dimensions for every mask
                            // element, though only one of them, or neither for colors, is assigned
                            // below.
                            int[,] tempMarckUpArray = new int[Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).rowsCount,
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).columnsCount];

                            string[,] tempMarckUpStringArray = new string[Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).rowsCount,
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).columnsCount];

                            int index2 = 0;

                            // Row-major fill: with 2 rows and 3 columns, "a,b,c,d,e,f" gives row 0
                            // = a,b,c and row 1 = d,e,f. Fewer than rows×columns entries throws
                            // IndexOutOfRangeException for grid masks, and extra entries are
                            // ignored. For colors the loop only advances the counter.
                            for (int i = 0; i < Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).rowsCount; i++)
                            {
                                for (int j = 0; j < Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelModel(matchModel.LevelNumber, ProgresType.HiddenObject).columnsCount; j++)
                                {
                                    if (isGnomes)
                                    {
                                        tempMarckUpStringArray[i, j] = items[index2];
                                    }
                                    else if (!isColor)
                                    {
                                        // int.Parse throws on any non-numeric or empty entry,
                                        // including entries of mask types the switch below
                                        // ignores.
                                        tempMarckUpArray[i, j] = int.Parse(items[index2]);
                                    }
                                    index2++;
                                }
                            }
                            if (isColor)
                            {
                                // Colors take every entry regardless of the grid size.
                                foreach (string colorId in items)
                                {
                                    tempColor.Add(int.Parse(colorId));
                                }
                            }
                            // Mask names not listed here are parsed and then dropped by the
                            // default case.
                            switch (childnode.Attributes.GetNamedItem("typeMask").Value)
                            {
                                case "cells_markup":
                                    matchModel.CellsMarkup = tempMarckUpArray;
                                    break;
                                case "items_markup":
                                    matchModel.ItemsMarkup = tempMarckUpArray;
                                    break;
                                case "tile_markup":
                                    matchModel.TilesOnCellMarkup = tempMarckUpStringArray;
                                    break;
                                case "gnomes_markup":
                                    matchModel.GnomesMarkup = tempMarckUpStringArray;
                                    break;
                                case "level_colors":
                                    matchModel.LevelColors = tempColor;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (childnode.Attributes.GetNamedItem("dataList") != null)
                        {
                            // Each child's comma-separated text becomes one list of strings
                            // appended to GnomesList, in document order.
                            foreach (XmlNode subchild in childnode.ChildNodes)
                            {
                                string itemdata = subchild.InnerText;
                                List<string> gnomesRoleList = new List<string>(itemdata.Split(','));
                                matchModel.GnomesList.Add(gnomesRoleList);
                            }
                        }
                    }
                    // Added only after all children have been processed, so the model holds every
                    // mask from its node.
                    returnModelList.Add(matchModel);
                }
            }
            return returnModelList;
        }

        /// <summary>
        /// Parses the asset text directly, with no debug override. Returns null when the asset is
        /// missing, and otherwise a model with one integer list per child carrying expl.
        /// </summary>
        public MatchThreeBombExplosionMarkUpModel XMLMatchThreeBombsExplosions(string nameXMLfile)
        {
            MatchThreeBombExplosionMarkUpModel matchModel = null;
            m_xmlAsset = (TextAsset)Resources.Load(nameXMLfile);
            if (m_xmlAsset != null)
            {
                m_xmlDocument.LoadXml(m_xmlAsset.text);
                XmlNode doc = m_xmlDocument.SelectSingleNode("explosions");
                matchModel = new MatchThreeBombExplosionMarkUpModel();

                foreach (XmlNode node in doc.ChildNodes)
                {
                    if (node.Attributes.GetNamedItem("expl") != null)
                    {
                        string data = node.Attributes.GetNamedItem("expl").Value;
                        // Example: "1,0,-1" becomes [1, 0, -1]. int.Parse throws on an empty
                        // entry, so a trailing comma fails the whole read.
                        matchModel.ExplosionsMarkup.Add(data.Split(',').Select(int.Parse).ToList());
                    }
                }
            }
            return matchModel;
        }

        /// <summary>
        /// Copies the attributes of one level entry into the given model and returns the same
        /// instance. Absent attributes leave the model's values as they were, except TypeGP, which
        /// falls back to the name of ProgresType.All.
        /// </summary>
        private LevelModel XMLNodeParse(XmlNode node, LevelModel model)
        {
            // Shared scratch values. The TryParse calls write 0 on failure, so each field assigned
            // from them gets 0 for an unparsable value rather than a leftover from an earlier
            // attribute.
            int data = 0;
            float dataFloat = 0f;
            if (node.Attributes.GetNamedItem("typeGP") != null)
            {
                model.TypeGP = node.Attributes.GetNamedItem("typeGP").Value;
            }
            else
            {
                // Stores the enum name as a string, matching the string form read from typeGP.
                model.TypeGP = ProgresType.All.ToString();
            }
            if (node.Attributes.GetNamedItem("totalScore") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("totalScore").Value, out data);
                model.TotalScore = data;
                // Adds one bot score per BOT_SCORE entry, each randomized on every load. For
                // example, with totalScore 1000, BOT_SCORE[i] 0.5, a random offset of 0.01 and a
                // three-star factor of 0.8, the result is (int)(1000 × 0.51 × 0.8) = 408.
                for (int i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_SCORE.Count; i++)
                {
                    // Names are built 1-based (player_1, player_2, and so on); Enum.Parse throws
                    // if PlayersBot has no member with that name.
                    PlayersBot newKey = (PlayersBot)Enum.Parse(typeof(PlayersBot), "player_" + (i + 1));
                    model.BotScore.Add(new KeyValuePair<PlayersBot, int>(newKey, (int)((data *
                        (Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_SCORE[i] + UnityEngine.Random.Range(-0.03f, 0.03f))) *
                        Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR)));
                }
            }
            if (node.Attributes.GetNamedItem("type") != null)
            {
                model.Type = node.Attributes.GetNamedItem("type").Value;
            }
            if (node.Attributes.GetNamedItem("time") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("time").Value, out data);
                model.Time = data;
            }
            if (node.Attributes.GetNamedItem("pairsCount") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("pairsCount").Value, out data);
                model.PairCount = data;
            }
            if (node.Attributes.GetNamedItem("fakeCount") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("fakeCount").Value, out data);
                model.FakeCount = data;
            }
            if (node.Attributes.GetNamedItem("isDouble") != null)
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws on anything
                // else.
                model.IsDouble = bool.Parse(node.Attributes.GetNamedItem("isDouble").Value);
            }
            if (node.Attributes.GetNamedItem("isBW") != null)
            {
                model.IsBlackWhite = bool.Parse(node.Attributes.GetNamedItem("isBW").Value);
            }
            if (node.Attributes.GetNamedItem("isMoving") != null)
            {
                model.IsMoving = bool.Parse(node.Attributes.GetNamedItem("isMoving").Value);
            }
            if (node.Attributes.GetNamedItem("isStaying") != null)
            {
                model.IsStaying = bool.Parse(node.Attributes.GetNamedItem("isStaying").Value);
            }
            if (node.Attributes.GetNamedItem("groups") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("groups").Value, out data);
                model.Groups = data;
            }
            if (node.Attributes.GetNamedItem("countOfBombs") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("countOfBombs").Value, out data);
                model.CountOfBombs = data;
            }
            if (node.Attributes.GetNamedItem("countOfLeaves") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("countOfLeaves").Value, out data);
                model.CountOfLeaves = data;
            }
            if (node.Attributes.GetNamedItem("speed") != null)
            {
                // Parsed with the invariant culture, so a decimal point is read the same on every
                // system. An unparsable value leaves 0.
                float.TryParse(node.Attributes.GetNamedItem("speed").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dataFloat);
                model.Speed = dataFloat;
            }
            // Invariant culture, as for speed.
            if (node.Attributes.GetNamedItem("botSpeed") != null)
            {
                float.TryParse(node.Attributes.GetNamedItem("botSpeed").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dataFloat);
                model.BotSpeed = dataFloat;
            }
            if (node.Attributes.GetNamedItem("botWaitTime") != null)
            {
                float.TryParse(node.Attributes.GetNamedItem("botWaitTime").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dataFloat);
                model.BotWaitTime = dataFloat;
            }
            if (node.Attributes.GetNamedItem("botFighter") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("botFighter").Value, out data);
                model.BotFighter = data;
            }
            if (node.Attributes.GetNamedItem("siluet") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("siluet").Value, out data);
                model.Siluet = data;
            }
            if (node.Attributes.GetNamedItem("cardSpot") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("cardSpot").Value, out data);
                model.CardSpot = data;
            }
            if (node.Attributes.GetNamedItem("itemsOnCard") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("itemsOnCard").Value, out data);
                model.ItemsOnCard = data;
            }
            if (node.Attributes.GetNamedItem("falseCard") != null)
            {
                int.TryParse(node.Attributes.GetNamedItem("falseCard").Value, out data);
                model.FalseCard = data;
            }
            if (node.Attributes.GetNamedItem("isColor") != null)
            {
                model.IsColor = bool.Parse(node.Attributes.GetNamedItem("isColor").Value);
            }
            if (node.Attributes.GetNamedItem("isRotate") != null)
            {
                model.IsRotate = bool.Parse(node.Attributes.GetNamedItem("isRotate").Value);
            }
            // The box counts define PairCount: box1Count replaces any pairsCount value, and each
            // later box adds to it. For example, box1Count 3 and box2Count 2 give 5. If box1 is
            // absent, box2 adds onto whatever pairsCount set. Enum.Parse is case-sensitive and
            // throws on unknown box names.
            if (node.Attributes.GetNamedItem("box1") != null && node.Attributes.GetNamedItem("box1Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box1").Value), int.Parse(node.Attributes.GetNamedItem("box1Count").Value)));
                model.PairCount = model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box2") != null && node.Attributes.GetNamedItem("box2Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box2").Value), int.Parse(node.Attributes.GetNamedItem("box2Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box3") != null && node.Attributes.GetNamedItem("box3Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box3").Value), int.Parse(node.Attributes.GetNamedItem("box3Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("box4") != null && node.Attributes.GetNamedItem("box4Count") != null)
            {
                model.Boxes.Add(new KeyValuePair<BoxType, int>((BoxType)Enum.Parse(typeof(BoxType), node.Attributes.GetNamedItem("box4").Value), int.Parse(node.Attributes.GetNamedItem("box4Count").Value)));
                model.PairCount += model.Boxes.Last().Value;
            }
            if (node.Attributes.GetNamedItem("taskOneType") != null)
            {
                // Enum.ToObject converts the raw integer without checking that it is a defined
                // MatchThreeElementType value.
                model.taskOneType = (MatchThreeElementType)Enum.ToObject(typeof(MatchThreeElementType), int.Parse(node.Attributes.GetNamedItem("taskOneType").Value));
            }
            if (node.Attributes.GetNamedItem("taskTwoType") != null)
            {
                model.taskTwoType = (MatchThreeElementType)Enum.ToObject(typeof(MatchThreeElementType), int.Parse(node.Attributes.GetNamedItem("taskTwoType").Value));
            }
            if (node.Attributes.GetNamedItem("taskOneCount") != null)
            {
                model.taskOneCount = int.Parse(node.Attributes.GetNamedItem("taskOneCount").Value);
            }
            if (node.Attributes.GetNamedItem("taskTwoCount") != null)
            {
                model.taskTwoCount = int.Parse(node.Attributes.GetNamedItem("taskTwoCount").Value);
            }
            if (node.Attributes.GetNamedItem("moves") != null)
            {
                // Strict parses here: a non-numeric value throws.
                model.movesCount = int.Parse(node.Attributes.GetNamedItem("moves").Value);
            }
            if (node.Attributes.GetNamedItem("items") != null)
            {
                string itemData = node.Attributes.GetNamedItem("items").Value;
                // Jagged array with SIZE_PEPLINE_FIELD.y rows of SIZE_PEPLINE_FIELD.x columns.
                string[][] tempArray = new string[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y][];
                for (int i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y; i++)
                {
                    tempArray[i] = new string[Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x];
                }
                int index1 = 0;
                int index2 = 0;
                string[] items = itemData.Split(',');
                // Row-major: with x = 4, entries 0–3 fill row 0 and entry 4 starts row 1. More
                // than x×y entries throws IndexOutOfRangeException; fewer leave trailing cells
                // null.
                for (int i = 0; i < items.Length; i++)
                {
                    if (i > 0)
                    {
                        if (i % Singleton<ApplicationContainer>.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x == 0)
                        {
                            index2 = 0;
                            ++index1;
                        }
                    }
                    tempArray[index1][index2] = items[i];
                    ++index2;
                }
                model.ItemsPepline = tempArray;
            }
            if (node.Attributes.GetNamedItem("layers") != null)
            {
                string layersString = node.Attributes.GetNamedItem("layers").Value;
                int temp = 0;
                List<int> layersList = new List<int>();
                // One layer value per character: "120" gives [1, 2, 0]. Non-digit characters add
                // 0, so "1,2" gives [1, 0, 2].
                foreach (char c in layersString)
                {
                    int.TryParse(c.ToString(), out temp);
                    layersList.Add(temp);
                }
                model.Layers = layersList;
            }
            if (node.Attributes.GetNamedItem("anchorsOnField") != null)
            {
                // Strict parse: a non-numeric value throws.
                model.AnchorsOnField = int.Parse(node.Attributes.GetNamedItem("anchorsOnField").Value);
            }
            return model;
        }
        
        /// <summary>
        /// Turns every file in SPLASH_FOLDER_NAME, next to the project folder, into a centred
        /// sprite. Returns null rather than an empty list when the folder is missing or yields no
        /// images, so callers must check for null.
        /// </summary>
        public List<Sprite> LoadSplashImages()
        {
            List<Sprite> tempList = new List<Sprite>();
            if (global::System.IO.Directory.Exists(
                UnityEngine.Application.dataPath + "/../" + Singleton<ApplicationContainer>.Instance.GlobalConst.SPLASH_FOLDER_NAME))
            {
                // No extension filter, and the order is whatever Directory.GetFiles returns.
                var images = global::System.IO.Directory.GetFiles(UnityEngine.Application.dataPath + "/../" + Singleton<ApplicationContainer>.Instance.GlobalConst.SPLASH_FOLDER_NAME);
                foreach (var item in images)
                {
                    // LoadImage resizes the texture to the decoded image, so 1920×1080 here is
                    // only the starting size.
                    Texture2D texture = new Texture2D(1920, 1080);
                    global::System.IO.FileStream imageFile = global::System.IO.File.Open(item, global::System.IO.FileMode.Open);
                    global::System.IO.BinaryReader binaryReader = new global::System.IO.BinaryReader(imageFile);
                    // Reads the whole file into memory in one call; the length is cast to int.
                    ImageConversion.LoadImage(texture, binaryReader.ReadBytes((int)(imageFile.Length)));
                    // The sprite rectangle is fixed at 1920×1080 with a centred pivot, so the
                    // splash images are expected to be that size.
                    tempList.Add(Sprite.Create(texture, new Rect(0f, 0f, 1920f, 1080f), new Vector2(0.5f, 0.5f)));
                }
            }
            // Covers both a missing folder and a folder that yielded no sprites.
            if (tempList.Count == 0)
            {
                return null;
            }
            else
            {
                return tempList;
            }
        }
    }
}
