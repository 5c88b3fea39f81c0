/*
 * Runs a matching-items level on top of LevelBase. Initialize subscribes to the shared EventHolder
 * events and reads the level model's flags. StartLevel then resets per-run state, has a builder
 * fill m_itemsDictionary with groups of items keyed by pair key, and arms the level, combo and
 * random-move timers. Each activation arrives as OnItemActive, which tests the tapped item's
 * group, sends matched items away, removes them from the dictionary, scores through CalculateScore
 * and ends the level when a win or loss condition is met. Hints and the bot read the same
 * dictionary: OnHint finds positions to show and OnHintForBot finds groups to take, so both depend
 * on which keys are still present. OnRestart runs StartLevel again, and UnloadData removes every
 * handler that Initialize added.
 */
using System;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.System.Tools.SerializableDictionary;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Assets.Scripts.Core.Level.Builders;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    /// <summary>
    /// Runs one find-the-matching-items level: builds it by m_levelModel.Type, times it, matches and scores
    /// groups, gives hints, and can pit the player against a bot.
    /// </summary>
    public class LevelHO : LevelBase
    {
        /// <summary>
        /// Default sprite pool. When Groups is set, InitGrop limits grouped draws to one third of
        /// this list.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_listSprits;

        /// <summary>
        /// Colour-mode pool, read in runs of three consecutive sprites (0-2, 3-5, ...). GetSprite
        /// deals a whole run for one group, so each run needs all three entries present.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_listColorSprite;

        /// <summary>
        /// Crystal sprites. GetCristalSprite returns a random one on each call, and repeats are
        /// allowed.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_spriteCristal;

        /// <summary>
        /// Halves pool, read in adjacent pairs (0-1, 2-3, ...). GetSpriteHalves returns both
        /// sprites of one pair.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_spriteHalves;

        /// <summary>
        /// Pool for silhouette levels that are not colour levels. GetSprite uses it, and so does
        /// the card-spot bot builder.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_siluets;

        /// <summary>
        /// Pool for fake items in colour mode. Indices drawn from it are tracked in
        /// m_usedFakeIndexSprites, which StartLevel creates only for colour levels.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_fakeSpritesForColor;

        /// <summary>
        /// Maps each box-level sprite to the box it belongs in. GetSprite draws only keys whose
        /// value equals the requested BoxType.
        /// </summary>
        [SerializeField]
        private SpriteBoxTypeDictionary m_sortingBoxSpritesList = SerializableDictionary<Sprite, BoxType>.New<SpriteBoxTypeDictionary>();

        [SerializeField]
        private Sprite m_dinamitSprite;

        /// <summary>
        /// Leaf prefab handed to the builders. The leaves they place are collected in m_listLeavs.
        /// </summary>
        [SerializeField]
        private LeavesHO m_leaves;

        [SerializeField]
        private GameObject m_halvesObj;

        /// <summary>
        /// Prefab instantiated under this transform by InitializeBotController on the first bot
        /// start. Later runs reuse that instance.
        /// </summary>
        [SerializeField]
        private GameObject m_botControllerObject;

        [SerializeField]
        private GameObject m_cardObject;

        [SerializeField]
        private CardsController m_cardsController;

        /// <summary>
        /// Builder for every layout except card-spot bot pairs. StartLevel picks Build, BuildHeap,
        /// BuildBigSmall or BuildHalves by level type.
        /// </summary>
        protected HO_Builder m_bilder = new HO_Builder();

        protected CardSpotBotBuilder m_cardSpotBotBuilder = new CardSpotBotBuilder();

        /// <summary>
        /// Running points from matches. StartLevel resets it to 0, and WinCalculateScore adds it
        /// into the final score.
        /// </summary>
        protected int m_currentScore;

        /// <summary>
        /// Base points per match, multiplied by the combo factor in CalculateScore.
        /// </summary>
        protected int m_scoreStep = 5;

        /// <summary>
        /// Combo multiplier, from 1 to 5. Each match raises it, and it drops back to 1 when the
        /// 5-second combo timer runs out.
        /// </summary>
        protected int m_scoreBoneseFactor = 1;

        /// <summary>
        /// No-hint bonus. It starts at 500, OnHint sets it to 0, and WinCalculateScore adds it to
        /// the final score.
        /// </summary>
        private int m_bonuseScore = 500;

        /// <summary>
        /// Live groups still to be matched, keyed by pair key. Matched items leave their list, and
        /// a key is dropped once its list is empty. Count is therefore the number of groups left,
        /// and an empty dictionary is the usual win test.
        /// </summary>
        private Dictionary<int, List<LevelItem>> m_itemsDictionary;

        /// <summary>
        /// Fake items by key. Only RandomMoveItem reads them, and it may move one of them instead
        /// of a real item.
        /// </summary>
        private Dictionary<int, List<LevelItem>> m_fakeItemsDictionary;

        /// <summary>
        /// Sprites currently shown in the silhouette panel, rebuilt by CalculateSiluetItems. It is
        /// null after StartLevel until the first calculation.
        /// </summary>
        private List<Sprite> m_siluetSprite;

        /// <summary>
        /// This list holds the player's cards, and the next two hold the bot's cards and the
        /// central card. The builders fill all three, and RestartCardList destroys their
        /// GameObjects and empties them on every StartLevel.
        /// </summary>
        private List<Card> m_cardsList;

        private List<Card> m_cardsListBot;

        private List<Card> m_centralCard;

        private List<int> m_siluetItems;

        /// <summary>
        /// Indices already dealt from the current sprite pool in this run. GetSprite and
        /// GetSpriteHalves redraw until they hit an index not listed here. StartLevel replaces it
        /// with an empty list.
        /// </summary>
        private List<int> m_usedIndexSprites;

        private List<int> m_usedFakeIndexSprites;

        /// <summary>
        /// Half-open range [min, max) for grouped sprite draws. Initialize sets it to the full
        /// colour or silhouette pool, or to the band chosen by InitGrop.
        /// </summary>
        private int m_indexGroupMin;

        private int m_indexGroupMax;

        /// <summary>
        /// Level clock, created once by AddTimer and reused across restarts. Its OnChangeTimEvent
        /// drives the clock text through ChangeLevelTime.
        /// </summary>
        protected Timer m_timer;

        /// <summary>
        /// Re-armed for 5 seconds on every match. When it fires, the combo factor goes back to 1.
        /// </summary>
        protected Timer m_timerCombo;

        /// <summary>
        /// Exists only once a moving level has started. It paces the one-second move loop in
        /// RandomMoveItem.
        /// </summary>
        protected Timer m_timeRundomMove;

        /// <summary>
        /// Crystals counted toward the next free hint. It goes back to 0 at 10.
        /// </summary>
        private int m_bonuseHint;

        /// <summary>
        /// Total crystals found, saved to the level data. Unlike m_bonuseHint it does not wrap.
        /// </summary>
        private int m_cristalfound;

        /// <summary>
        /// Counts hints given. In heap levels it picks which key to hint next; elsewhere it is
        /// passed to SetLayerIndex.
        /// </summary>
        private int m_hintUsed;

        /// <summary>
        /// Snap points for dragged leaves, created only when the level has leaves. EndDragLeaves
        /// reads it together with m_listLeavs.
        /// </summary>
        private List<Vector2> m_gridPos;

        private List<LeavesHO> m_listLeavs;

        private BotController m_botController;

        /// <summary>
        /// Matches counted for the player here and for the bot below, in a bot level. Either one
        /// reaching m_aimScoreForBot ends the level.
        /// </summary>
        private int m_playerScore;

        private int m_botScore;

        /// <summary>
        /// Crystals collected by the builder for the tutorial. TutorialStep points at the last one.
        /// </summary>
        private List<HO_Element> m_cristalForTutorial = new List<HO_Element>();

        private bool m_hasSiluet;

        private bool m_hasCardSpot;

        private bool m_hasBot;

        private bool m_hasBoxes;

        private bool m_isColor;

        private bool m_hasFalseCard;

        /// <summary>
        /// Number of matches either side needs to end a bot level. StartLevel sets it from
        /// CardSpot, or to (PairCount - 1) / 2 when CardSpot is 0.
        /// </summary>
        private int m_aimScoreForBot;

        /// <summary>
        /// Toggled by CalculateSiluetItems. On levels that are not IsStaying, it makes every second
        /// call skip the recalculation.
        /// </summary>
        private bool m_isSiluetCalculationBlocked;

        /// <summary>
        /// Set when the level clock runs out. After that, OnItemActive ignores activations.
        /// </summary>
        private bool m_isTimeOver;

        /// <summary>
        /// Box the player last clicked, or -1. OnItemActive compares that box's type with the
        /// pending item's BoxType.
        /// </summary>
        private int m_clickedBoxIndex = -1;

        private int m_enteredBoxIndex = -1;

        /// <summary>
        /// On box levels, CheckItem sets this to its match result.
        /// </summary>
        private bool m_isReadyForBox;

        /// <summary>
        /// On box levels, the activated item that is waiting for a box click. BoxClick passes it
        /// back into OnItemActive.
        /// </summary>
        private HO_Element m_boxLastActiveItem;

        /// <summary>
        /// Lets OnSiluetClose call OnComplete at most once per run. Initialize and OnRestart reset
        /// it.
        /// </summary>
        private bool m_onConpleteLaunched;

        /// <summary>
        /// Unwraps the serialized dictionary for lookups by sprite.
        /// </summary>
        private Dictionary<Sprite, BoxType> m_sortingBoxSprites { get { return m_sortingBoxSpritesList.dictionary; } }


        public bool IsSiluet { get { return m_hasSiluet; } }

        public bool IsAssociations { get { return m_levelModel.Type == "associations"; } }

        public CardsController CardsController { get { return m_cardsController; } }

        public bool HasFalseCard { get { return m_hasFalseCard; } }

        public override void Initialize(LevelModel model)
        {
            // The base runs first. m_levelModel is then set again from the same model before any
            // flag below reads it.
            base.Initialize(model);
            Singleton<ApplicationContainer>.Instance.AudioController.PlayRandomMusic();
            // Every handler added here is removed in UnloadData. OnComplete removes only the
            // item-activation and crystal handlers.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += OnItemActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent += CalculateBonuseHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLeavesEndDragEvent += EndDragLeaves;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumTimerEvent += OnResum;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDoneEvent += RestartRandomMove;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelCompleteEvent += OnComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelLoseEvent += LoseLevelBot;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSiluetCloseEvent += OnSiluetClose;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeImageInSiluetEvent += CalculateSiluetItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartBotEvent += StartBot;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowAutoHintEvent += NeedShowAutoHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBoxClickEvent += BoxClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBoxEnterEvent += BoxEnter;
            m_levelModel = model;
            // A positive Siluet, BotSpeed, FalseCard or CardSpot, or a non-empty Boxes list, turns
            // the matching feature on. These flags are read throughout the class and are not
            // changed later.
            m_hasSiluet = m_levelModel.Siluet > 0;
            m_hasBot = m_levelModel.BotSpeed > 0f;
            m_hasFalseCard = m_levelModel.FalseCard > 0;
            m_hasCardSpot = m_levelModel.CardSpot > 0;
            m_hasBoxes = m_levelModel.Boxes.Count > 0;
            // Chooses the index range for grouped draws. Colour and silhouette levels allow their
            // whole pool; other levels let InitGrop narrow m_listSprits to the third named by
            // Groups.
            if (model.IsColor)
            {
                m_isColor = true;
                m_indexGroupMin = 0;
                m_indexGroupMax = m_listColorSprite.Count;
            }
            else if (m_hasSiluet)
            {
                m_indexGroupMin = 0;
                m_indexGroupMax = m_siluets.Count;
            }
            else
            {
                InitGrop(model.Groups, m_listSprits);
            }
            m_onConpleteLaunched = false;
            if (m_hasBot)
            {
                // Tells the UI which bot avatar to show before the level is built.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetBotAvatar(m_levelModel.BotFighter);
            }
            // Builds and arms the first run.
            StartLevel();
        }

        public override void OnRestart()
        {
            // Detaches the card events before the level is torn down and rebuilt.
            if (m_cardsController != null)
            {
                m_cardsController.UnInitEvents();
            }
            m_onConpleteLaunched = false;
            base.OnRestart();
            // Existing items are destroyed through this event before StartLevel builds new ones
            // into fresh dictionaries.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelStart(m_levelModel);
            StartLevel();
        }

        public override List<Vector2> OnHint()
        {
            // Any hint forfeits the 500-point no-hint bonus. ShowHintHelp sets it back to 500
            // after its own free hint.
            m_bonuseScore = 0;
            List<Vector2> result = base.OnHint();
            int heapItemIndex = 0;
            int hintKey = 0;
            // Non-heap levels hint the largest remaining key. Heap levels walk the key list from
            // the end, one step per hint, and wrap. With 4 keys, m_hintUsed 0, 1, 2 and 3 pick
            // indices 3, 2, 1 and 0; at 4 the counter resets to 0, so index 3 comes again.
            if (m_levelModel.Type != "heap")
            {
                hintKey = m_itemsDictionary.Keys.Max();
            }
            else
            {
                List<int> keys = m_itemsDictionary.Keys.ToList();
                if (keys.Count <= m_hintUsed)
                {
                    m_hintUsed = 0;
                }
                hintKey = keys[keys.Count - m_hintUsed - 1];
            }

            m_hintUsed++;
            List<Vector2> hintPositions = new List<Vector2>();
            // Against a bot, the hint must not point at a group the bot is already going for.
            if (m_hasBot)
            {
                // Card-spot bot levels hint the first group, in enumeration order, that has at
                // least two items the player can reach, and return their world positions. If no
                // group qualifies they return null. None of the later steps run on this path.
                if (m_hasCardSpot)
                {
                    foreach (List<LevelItem> value in m_itemsDictionary.Values)
                    {
                        List<LevelItem> playerItems = value.FindAll((LevelItem it) => it.IsAvailableForPlayer);
                        if (playerItems.Count >= 2)
                        {
                            foreach (LevelItem item in playerItems)
                            {
                                result.Add(item.transform.position);
                            }

                            return result;
                        }
                    }
                    return null;
                }

                // Halves: if the bot targets the chosen group, the hint falls back to the
                // second-last key in enumeration order. With only one key left there is nothing to
                // hint, and null is returned.
                if (m_levelModel.Type == "halves")
                {
                    if (((HO_Halves)m_itemsDictionary[hintKey][0]).IsTargetedByBot)
                    {
                        if (m_itemsDictionary.Keys.Count >= 2)
                        {
                            List<int> keys = m_itemsDictionary.Keys.ToList();
                            hintKey = keys[keys.Count - 2];
                        }else{
                            return null;
                        }
                    }
                }
                else
                {
                    // Other types fall back the same way, but only when every item in the group is
                    // targeted by the bot. One untargeted item keeps the key.
                    bool allTargetedByBot = true;
                    foreach (LevelItem groupItem in m_itemsDictionary[hintKey])
                    {
                        if (!groupItem.IsTargetedByBot)
                        {
                            allTargetedByBot = false;
                            break;
                        }
                    }

                    if (allTargetedByBot)
                    {
                        if (m_itemsDictionary.Keys.Count >= 2)
                        {
                            List<int> keys = m_itemsDictionary.Keys.ToList();
                            hintKey = keys[keys.Count - 2];
                        }else{
                            return null;
                        }
                    }
                }
            }

            // Halves hint through the element's own hint positions. On box levels the matching
            // box's position is added, found by that box's index in m_levelModel.Boxes. The list
            // from base.OnHint is not used on this path.
            if (m_levelModel.Type == "halves")
            {
                m_itemsDictionary[hintKey][0].IsHinted = true;
                hintPositions = ((HO_Halves)m_itemsDictionary[hintKey][0]).GetHintPos();
                if (m_hasBoxes)
                {
                    BoxType boxType = ((HO_Halves)m_itemsDictionary[hintKey][0]).BoxType;
                    int index = m_levelModel.Boxes.FindIndex((KeyValuePair<BoxType, int> item) => item.Key == boxType);
                    Vector2 boxPosition = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(index);
                    hintPositions.Add(boxPosition);
                }

                return hintPositions;
            }

            // Keeps hintKey at or above the smallest key still present.
            if (hintKey < m_itemsDictionary.Keys.Min())
            {
                hintKey = m_itemsDictionary.Keys.Min();
            }

            // Big/small returns the local positions of the group's big and small items. On box
            // levels it also returns the box position of the big item.
            if (m_levelModel.Type == "bigsmall")
            {
                Vector2 bigPosition = m_itemsDictionary[hintKey].Find((LevelItem it) => it.CurrentType == ElementType.HoElementBig).transform.localPosition;
                Vector2 smallPosition = m_itemsDictionary[hintKey].Find((LevelItem it) => it.CurrentType == ElementType.HoElementSmol).transform.localPosition;
                result.Add(bigPosition);
                result.Add(smallPosition);
                if (m_hasBoxes)
                {
                    BoxType boxType = m_itemsDictionary[hintKey].Find((LevelItem it) => it.CurrentType == ElementType.HoElementBig).BoxType;
                    int index = m_levelModel.Boxes.FindIndex((KeyValuePair<BoxType, int> item) => item.Key == boxType);
                    Vector2 boxPosition = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(index);
                    result.Add(boxPosition);
                }
            }
            else
            {
                // Each hinted item is flagged. Heap levels pull the items apart; other levels
                // report where the items already are.
                foreach (HO_Element hintedItem in m_itemsDictionary[hintKey])
                {
                    hintedItem.IsHinted = true;
                    if (m_levelModel.Type == "heap")
                    {
                        // Heap: the first item flies to the left edge and the rest to the right
                        // edge. Double levels use the top-left and bottom-right corners; other
                        // levels use y = 0. The item is placed 100 lower in z, and the target
                        // position is reported rather than the start.
                        Vector3 targetPosition = Vector3.zero;
                        if (heapItemIndex == 0)
                        {
                            targetPosition = (m_levelModel.IsDouble ? new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y, hintedItem.transform.localPosition.z - 100f) : new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, 0f, hintedItem.transform.localPosition.z - 100f));
                        }
                        else
                        {
                            targetPosition = (m_levelModel.IsDouble ? new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, hintedItem.transform.localPosition.z - 100f) : new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x, 0f, hintedItem.transform.localPosition.z - 100f));
                        }

                        hintedItem.MoveTo(targetPosition, null, 0.4f);
                        result.Add(new Vector2(targetPosition.x, targetPosition.y));
                        hintedItem.SetLayerIndex(heapItemIndex);
                        heapItemIndex++;
                    }
                    else
                    {
                        result.Add(new Vector2(hintedItem.transform.position.x, hintedItem.transform.position.y));
                    }

                    // Several items can share a box, so the Contains check adds each box position
                    // only once.
                    if (m_hasBoxes)
                    {
                        BoxType boxType = hintedItem.BoxType;
                        int index = m_levelModel.Boxes.FindIndex((KeyValuePair<BoxType, int> it) => it.Key == boxType);
                        Vector2 boxPosition = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(index);
                        if (!result.Contains(boxPosition))
                        {
                            result.Add(boxPosition);
                        }
                    }

                    // On non-heap levels without cards, the item is lowered by 100 in z only once.
                    // A z of -5 becomes -105, and a later hint on an item already at -105 or lower
                    // leaves it there. A moving item is also stopped, with RandomMoveItem passed
                    // to StopMove.
                    if (m_levelModel.Type != "heap" && !m_hasCardSpot)
                    {
                        float hintZ = (hintedItem.transform.localPosition.z > -100f) ? (hintedItem.transform.localPosition.z - 100f) : hintedItem.transform.localPosition.z;
                        hintedItem.transform.localPosition = new Vector3(hintedItem.transform.localPosition.x, hintedItem.transform.localPosition.y, hintZ);
                        if (m_levelModel.IsMoving)
                        {
                            hintedItem.StopMove(RandomMoveItem);
                        }
                    }

                    if (!m_hasCardSpot)
                    {
                        hintedItem.SetLayerIndex(m_hintUsed);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the group the bot goes for next and returns its items, or null when nothing
        /// suits. Card-spot levels return a pair. Other levels skip groups the player has started
        /// or that were hinted, trying the largest key first and then the second-last and
        /// third-last keys in enumeration order.
        /// </summary>
        public List<LevelItem> OnHintForBot()
        {
            if (m_itemsDictionary.Count == 0)
            {
                return null;
            }
            // Card spot: the first group with two or more bot-reachable items yields two items, in
            // this order: the bot-only item, then the item both sides can reach.
            if (m_hasCardSpot)
            {
                foreach (List<LevelItem> value in m_itemsDictionary.Values)
                {
                    List<LevelItem> botItems = value.FindAll((LevelItem it) => it.IsAvailableForBot);
                    if (botItems.Count >= 2)
                    {
                        LevelItem item = value.Find((LevelItem it) => !it.IsAvailableForPlayer && it.IsAvailableForBot);
                        LevelItem sharedItem = value.Find((LevelItem it) => it.IsAvailableForPlayer && it.IsAvailableForBot);
                        List<LevelItem> botPair = new List<LevelItem>();
                        botPair.Add(item);
                        botPair.Add(sharedItem);
                        return botPair;
                    }
                }
                return null;
            }
            int botKey = m_itemsDictionary.Keys.Max();
            // A halves group counts as taken when either half is active or the group is hinted. Up
            // to three candidates are tried, and null is returned when all are taken or too few
            // keys remain.
            if (m_levelModel.Type == "halves")
            {
                if (((HO_Halves)m_itemsDictionary[botKey][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[botKey][0]).IsActive_2 || m_itemsDictionary[botKey][0].IsHinted)
                {
                    if (m_itemsDictionary.Keys.Count >= 2)
                    {
                        List<int> keys = m_itemsDictionary.Keys.ToList();
                        botKey = keys[keys.Count - 2];
                        if (((HO_Halves)m_itemsDictionary[botKey][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[botKey][0]).IsActive_2 || m_itemsDictionary[botKey][0].IsHinted)
                        {
                            if (m_itemsDictionary.Keys.Count >= 3)
                            {
                                botKey = keys[keys.Count - 3];
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                // Other types count a group as taken if any one of its items is active or hinted.
                // The second loop re-checks the first fallback; the third candidate is used
                // without a check.
                bool switchedToSecondKey = false;
                foreach (LevelItem item in m_itemsDictionary[botKey])
                {
                    if (item.IsActive || item.IsHinted)
                    {
                        if (m_itemsDictionary.Keys.Count >= 2)
                        {
                            List<int> keys = m_itemsDictionary.Keys.ToList();
                            botKey = keys[keys.Count - 2];
                            switchedToSecondKey = true;
                            break;
                        }
                        return null;
                    }
                }

                if (switchedToSecondKey)
                {
                    foreach (LevelItem secondKeyItem in m_itemsDictionary[botKey])
                    {
                        if (secondKeyItem.IsActive || secondKeyItem.IsHinted)
                        {
                            if (m_itemsDictionary.Keys.Count >= 3)
                            {
                                List<int> keys = m_itemsDictionary.Keys.ToList();
                                botKey = keys[keys.Count - 3];
                                break;
                            }
                            return null;
                        }
                    }
                }
            }

            // Copies the group into a new list, so later removals from the dictionary's list do
            // not change what the bot holds.
            List<LevelItem> pairItems = new List<LevelItem>();
            foreach (LevelItem pairItem in m_itemsDictionary[botKey])
            {
                pairItems.Add(pairItem);
            }

            return pairItems;
        }

        private void OnSiluetClose()
        {
            // The plain-item path in OnItemActive does not end a silhouette level when the last
            // group goes. Completion instead waits for the silhouette panel to close with no
            // groups left, and the flag limits this to one call.
            if (m_itemsDictionary.Count == 0 && !m_onConpleteLaunched)
            {
                m_onConpleteLaunched = true;
                OnComplete();
            }
        }

        public override void OnComplete()
        {
            // Only the activation and crystal handlers are removed here, so no further matches or
            // crystals count after the win. The rest stay until UnloadData.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            // Scores are computed after the clock is stopped, from its CurrentTime.
            WinCalculateScore();
            m_levelData.IsBot = m_hasBot;
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
            }

            base.OnComplete();
        }

        protected virtual void StartLevel()
        {
            // Resets every per-run counter, so the same method serves both the first start and
            // each restart.
            m_isTimeOver = false;
            m_isSiluetCalculationBlocked = false;
            m_siluetSprite = null;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            m_currentScore = 0;
            m_bonuseScore = 500;
            m_bonuseHint = 0;
            m_scoreBoneseFactor = 1;
            m_itemsDictionary = new Dictionary<int, List<LevelItem>>();
            m_fakeItemsDictionary = new Dictionary<int, List<LevelItem>>();
            m_usedIndexSprites = new List<int>();
            // The fake-index list exists only for colour levels.
            if (m_levelModel.IsColor)
            {
                m_usedFakeIndexSprites = new List<int>();
            }

            // The leaf grid and leaf list are recreated only when the level has leaves. Otherwise
            // they keep their old value, or stay null.
            if (m_levelModel.CountOfLeaves > 0)
            {
                m_gridPos = new List<Vector2>();
                m_listLeavs = new List<LeavesHO>();
            }

            RestartCardList(ref m_cardsList);
            RestartCardList(ref m_cardsListBot);
            RestartCardList(ref m_centralCard);
            // Card-spot false-card levels tell the builder whether this mode has been seen before.
            // The key is built the same way as in ShowHintHelp, so the first-entry state saved
            // there turns this flag off on later entries.
            bool isFirstEnter = false;
            if (m_hasCardSpot && m_hasFalseCard)
            {
                string modeSuffix = "_cardSpot";
                string variantSuffix = string.Empty;
                string extraSuffix = "_falseCard";
                if (m_hasSiluet)
                {
                    variantSuffix = "_siluet";
                }
                else if (m_isColor)
                {
                    variantSuffix = "_isColor";
                }

                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + m_levelModel.Type + modeSuffix + variantSuffix + extraSuffix))
                {
                    isFirstEnter = true;
                }
            }

            // Dispatches on the type string. Pairs and blackwhite deal groups of 2, tripples
            // groups of 3, and tripplespairs also passes 2. Card-spot bot pairs use the card
            // builder with the silhouette or default pool. A type not listed builds nothing and
            // leaves the dictionary empty.
            switch (m_levelModel.Type)
            {
                case "pairs":
                    if (m_hasCardSpot && m_hasBot)
                    {
                        if (m_hasSiluet)
                        {
                            m_cardSpotBotBuilder.BuildCardSpotBot(m_levelModel, m_itemsDictionary, m_cardsController, ref m_cardsList, ref m_cardsListBot, ref m_centralCard, m_cardObject, m_levelItemObj, m_siluets);
                        }
                        else
                        {
                            m_cardSpotBotBuilder.BuildCardSpotBot(m_levelModel, m_itemsDictionary, m_cardsController, ref m_cardsList, ref m_cardsListBot, ref m_centralCard, m_cardObject, m_levelItemObj, m_listSprits);
                        }
                    }
                    else
                    {
                        m_bilder.Build(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2, m_gridPos, m_listLeavs, m_cristalForTutorial, m_cardObject, m_cardsList, m_cardsController, isFirstEnter);
                    }

                    break;
                case "tripples":
                    m_bilder.Build(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 3, m_gridPos, m_listLeavs);
                    break;
                case "blackwhite":
                    m_bilder.Build(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2, m_gridPos, m_listLeavs, m_cristalForTutorial, m_cardObject, m_cardsList, m_cardsController, isFirstEnter);
                    break;
                case "heap":
                    m_bilder.BuildHeap(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, GetSprite, GetCristalSprite, m_levelModel.IsDouble, m_levelModel.IsBlackWhite);
                    break;
                case "tripplespairs":
                    m_bilder.Build(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_leaves, m_dinamitSprite, 2, m_gridPos, m_listLeavs);
                    break;
                case "bigsmall":
                    m_bilder.BuildBigSmall(m_levelModel, m_levelItemObj, transform, m_itemsDictionary, GetSprite, GetCristalSprite, m_levelModel.CountOfLeaves, m_leaves, m_gridPos, m_listLeavs);
                    break;
                case "halves":
                    m_bilder.BuildHalves(m_levelModel.PairCount, m_halvesObj, m_levelItemObj, transform, m_itemsDictionary, GetSpriteHalves, GetCristalSprite, m_levelModel.CountOfBombs, m_dinamitSprite, m_levelModel.CountOfLeaves, m_leaves, m_gridPos, m_listLeavs);
                    break;
            }

            // Timers are created once and reused. On a restart the old time handler is removed
            // here and added again further down, so ChangeLevelTime is never subscribed twice.
            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
            else
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }

            if (m_timerCombo == null)
            {
                m_timerCombo = AddTimer();
            }
            else
            {
                m_timerCombo.Stop();
            }

            // A moving level creates the move timer the first time. Once the timer exists, it is
            // stopped and the loop restarted, whether or not the current level moves.
            if (m_timeRundomMove == null && m_levelModel.IsMoving)
            {
                m_timeRundomMove = AddTimer();
                RandomMoveItem();
            }
            else if (m_timeRundomMove != null)
            {
                m_timeRundomMove.Stop();
                RandomMoveItem();
            }

            // Mode 1 gives the model's full time. Any higher mode subtracts a share set by
            // HARD_MOD_COOFICIENT: 120 s with 0.25 gives 90 s. Running out calls LoseLevel, then
            // blocks further activations. Mode 0 calls Init with no arguments.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                float time = (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1) ? m_levelModel.Time : (m_levelModel.Time - m_levelModel.Time * Singleton<ApplicationContainer>.Instance.GlobalConst.HARD_MOD_COOFICIENT);
                m_timer.Init(time, delegate
                {
                    LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over"));
                    m_isTimeOver = true;
                });
            }
            else
            {
                m_timer.Init();
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore);
            // Bot levels reset both scores and the target. Without card spots the target is
            // (PairCount - 1) / 2 in integer maths, so 9 pairs give 4 and 10 pairs also give 4.
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartBot();
                m_playerScore = 0;
                m_botScore = 0;
                if (m_levelModel.CardSpot == 0)
                {
                    m_aimScoreForBot = (m_levelModel.PairCount - 1) / 2;
                }
                else
                {
                    m_aimScoreForBot = m_levelModel.CardSpot;
                }
            }
            // The pair counter shows the remaining pairs for big/small, the card target for
            // card-spot bot levels, and the number of groups left otherwise.
            if (m_levelModel.Type == "bigsmall")
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCount());
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(m_playerScore);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(m_botScore);
                if (m_hasCardSpot & m_hasBot)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_aimScoreForBot);
                }
                else
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_itemsDictionary.Count);
                }
            }
            m_timer.OnChangeTimEvent += ChangeLevelTime;
            // Silhouette levels without cards start with every item blocked. CalculateSiluetItems
            // then unblocks the groups it shows.
            if (m_hasSiluet && m_levelModel.CardSpot == 0)
            {
                foreach (KeyValuePair<int, List<LevelItem>> itemsDictionary in m_itemsDictionary)
                {
                    foreach (LevelItem item in itemsDictionary.Value)
                    {
                        item.IsBlockedBySiluet = true;
                    }
                }
                CalculateSiluetItems(null, true, -1);
            }
            // Raising this event leads to BuildLevelComplit and from there to the level intro.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();
        }

        /// <summary>
        /// Creates the list on first use; ref is needed so the new list reaches the field. On later
        /// runs it destroys each card's GameObject and empties the same list instance for the
        /// builders.
        /// </summary>
        private void RestartCardList(ref List<Card> cardsList)
        {
            if (cardsList == null)
            {
                cardsList = new List<Card>();
            }
            else
            {
                foreach (Card cards in cardsList)
                {
                    Destroy(cards.gameObject);
                }

                cardsList.Clear();
            }
        }

        /// <summary>
        /// Refreshes the silhouette panel from the groups at the end of the key list and unblocks
        /// their items. With replace null, it lists the sprites of those groups. With a sprite,
        /// that sprite's slot is taken by the first sprite of those groups not already listed.
        /// </summary>
        private void CalculateSiluetItems(Sprite replace, bool isFirstTime, int keyPair)
        {
            if (!m_isSiluetCalculationBlocked)
            {
                List<int> keys = m_itemsDictionary.Keys.ToList();
                int changedIndex = -1;
                if (m_siluetSprite == null)
                {
                    m_siluetSprite = new List<Sprite>();
                }

                // Walks the last m_levelModel.Siluet keys in the order the dictionary lists them. The keyIndex
                // >= 0 check covers fewer pairs than silhouette slots, e.g. Siluet 3 with 2 keys
                // visits indices 1 and 0 only.
                for (int keyIndex = keys.Count - 1; keyIndex > keys.Count - 1 - m_levelModel.Siluet; keyIndex--)
                {
                    if (keyIndex >= 0)
                    {
                        if (replace == null)
                        {
                            m_siluetSprite.Add(m_itemsDictionary[keys[keyIndex]][0].SpriteRenderer.sprite);
                        }
                        else if (!m_siluetSprite.Contains(m_itemsDictionary[keys[keyIndex]][0].SpriteRenderer.sprite))
                        {
                            m_siluetSprite[m_siluetSprite.IndexOf(replace)] = m_itemsDictionary[keys[keyIndex]][0].SpriteRenderer.sprite;
                        }

                        foreach (LevelItem item in m_itemsDictionary[keys[keyIndex]])
                        {
                            item.IsBlockedBySiluet = false;
                        }
                    }
                }

                // When fewer groups remain than there are listed sprites, the replaced sprite's
                // slot is dropped instead of filled.
                if (m_siluetSprite.Count > keys.Count)
                {
                    m_siluetSprite.Remove(replace);
                }

                // Big/small reports which slot changed, but only if the group named by keyPair
                // still exists; otherwise -1 is sent.
                if (m_levelModel.Type == "bigsmall" && m_itemsDictionary.ContainsKey(keyPair))
                {
                    changedIndex = m_siluetSprite.IndexOf(replace);
                }
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeSiluetItems(m_siluetSprite, isFirstTime, changedIndex);
            }
            // IsStaying levels recalculate on every call. Other levels alternate: a call that
            // calculates sets the block, the next call skips and clears it, and the third
            // calculates again.
            if (m_levelModel.IsStaying)
            {
                m_isSiluetCalculationBlocked = false;
            }
            else
            {
                m_isSiluetCalculationBlocked = !m_isSiluetCalculationBlocked;
            }
        }

        /// <summary>
        /// Narrows grouped draws to one third of the list. With 30 sprites, Groups 2 gives min 10
        /// and max 20, so indices 10 to 19. A remainder, such as index 30 of 31, falls in no band.
        /// Any other Groups value acts as 1, and an empty list leaves the range unchanged.
        /// </summary>
        private void InitGrop(int group, List<Sprite> list)
        {
            if (list.Count == 0)
            {
                return;
            }

            int bandSize = list.Count / 3;
            switch (group)
            {
                case 1:
                    m_indexGroupMin = 0;
                    m_indexGroupMax = bandSize;
                    break;
                case 2:
                    m_indexGroupMin = bandSize;
                    m_indexGroupMax = bandSize * 2;
                    break;
                case 3:
                    m_indexGroupMin = bandSize * 2;
                    m_indexGroupMax = bandSize * 3;
                    break;
                default:
                    m_indexGroupMin = 0;
                    m_indexGroupMax = bandSize;
                    break;
            }
        }

        /// <summary>
        /// Builder callback that returns the sprites for one group and records their indices as
        /// used. A fake draw takes one sprite from the fake pool. A real draw picks its pool by
        /// colour, then silhouette, then boxes, then the default list.
        /// </summary>
        private List<Sprite> GetSprite(bool hasGroup, int itemCount, bool isFake, BoxType boxType)
        {
            List<Sprite> sprites = new List<Sprite>();
            List<Sprite> spritePool = null;
            int spriteIndex = -1;
            if (isFake)
            {
                spritePool = m_fakeSpritesForColor;
                if (spritePool.Count > 0)
                {
                    do
                    {
                        spriteIndex = UnityEngine.Random.Range(0, spritePool.Count);
                    } while (m_usedFakeIndexSprites.Contains(spriteIndex));
                }

                m_usedFakeIndexSprites.Add(spriteIndex);
                sprites.Add(spritePool[spriteIndex]);
            }
            else
            {
                if (m_levelModel.IsColor)
                {
                    spritePool = m_listColorSprite;
                }
                else if (m_hasSiluet)
                {
                    spritePool = m_siluets;
                }
                else if (m_hasBoxes)
                {
                    spritePool = m_sortingBoxSprites.Keys.ToList();
                }
                else
                {
                    spritePool = m_listSprits;
                }

                // Draws repeat until an unused index comes up. Box levels also require the
                // sprite's box to equal boxType, and grouped draws stay within [m_indexGroupMin,
                // m_indexGroupMax).
                if (spritePool.Count > 0)
                {
                    if (m_hasBoxes)
                    {
                        do
                        {
                            spriteIndex = UnityEngine.Random.Range(0, spritePool.Count);
                        } while (m_usedIndexSprites.Contains(spriteIndex) || m_sortingBoxSprites[spritePool[spriteIndex]] != boxType);
                    }
                    else
                    {
                        do
                        {
                            spriteIndex = (hasGroup ? UnityEngine.Random.Range(m_indexGroupMin, m_indexGroupMax) : UnityEngine.Random.Range(0, spritePool.Count));
                        } while (m_usedIndexSprites.Contains(spriteIndex));
                    }
                }

                // Non-colour levels return a single sprite, whatever itemCount is.
                m_usedIndexSprites.Add(spriteIndex);
                sprites.Add(spritePool[spriteIndex]);
                if (m_levelModel.IsColor)
                {
                    // Colour sprites come in runs of three. spriteIndex % 3 is the picked sprite's place
                    // in its run, and the other two sprites of that run are marked used. A third
                    // sprite is returned only when itemCount > 1. E.g. spriteIndex 7 gives 7 % 3 = 1, so
                    // sprites 7 and 8 are returned (and 6 if itemCount > 1), and 6 and 8 become
                    // used.
                    switch (spriteIndex % 3)
                    {
                        case 0:
                            m_usedIndexSprites.Add(spriteIndex + 1);
                            m_usedIndexSprites.Add(spriteIndex + 2);
                            sprites.Add(spritePool[spriteIndex + 1]);
                            if (itemCount > 1)
                            {
                                sprites.Add(spritePool[spriteIndex + 2]);
                            }

                            break;
                        case 1:
                            m_usedIndexSprites.Add(spriteIndex + 1);
                            m_usedIndexSprites.Add(spriteIndex - 1);
                            sprites.Add(spritePool[spriteIndex + 1]);
                            if (itemCount > 1)
                            {
                                sprites.Add(spritePool[spriteIndex - 1]);
                            }

                            break;
                        case 2:
                            m_usedIndexSprites.Add(spriteIndex - 1);
                            m_usedIndexSprites.Add(spriteIndex - 2);
                            sprites.Add(spritePool[spriteIndex - 2]);
                            if (itemCount > 1)
                            {
                                sprites.Add(spritePool[spriteIndex - 1]);
                            }

                            break;
                    }
                }
            }

            return sprites;
        }

        /// <summary>
        /// Unity's int Random.Range excludes its upper bound, so the index stays inside the list.
        /// </summary>
        private Sprite GetCristalSprite()
        {
            return m_spriteCristal[UnityEngine.Random.Range(0, m_spriteCristal.Count)];
        }

        /// <summary>
        /// Match test for one group. A plain item that is not active fails at once, and all active
        /// make it true. Big/small items (only the active ones are checked) match when their types
        /// differ.
        /// </summary>
        private bool CheckItem(int key)
        {
            // Cleared first, so a failed or early check never leaves a stale ready flag.
            m_isReadyForBox = false;
            if (key < 0)
            {
                return false;
            }
            List<LevelItem> groupItems = m_itemsDictionary[key];
            if (m_levelModel.Type == "bigsmall")
            {
                // Big/small compares only the items the player has turned on.
                groupItems = m_itemsDictionary[key].FindAll((LevelItem it) => ((HO_Element)it).IsActive);
            }
            bool result = false;
            // Cristal stands for 'no type seen yet'. The first non-plain item records its type; a
            // second of the same type makes the result false, and a different type makes it true.
            // Big then small gives true, big then big gives false, and a lone active item gives
            // false.
            ElementType currentType = ElementType.Cristal;
            foreach (HO_Element item in groupItems)
            {
                if (item.CurrentType == ElementType.HoElement)
                {
                    if (!item.IsActive)
                    {
                        return false;
                    }

                    result = true;
                }
                else if (currentType == ElementType.Cristal)
                {
                    currentType = item.CurrentType;
                }
                else if (currentType == item.CurrentType)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            if (m_hasBoxes)
            {
                m_isReadyForBox = result;
            }
            return result;
        }

        /// <summary>
        /// Player side of a card-spot bot match: at least two items in the group that are both
        /// active and reachable by the player.
        /// </summary>
        private bool CheckItemsOnCards(int key)
        {
            List<LevelItem> activeItems = m_itemsDictionary[key].FindAll((LevelItem it) => it.IsActive && it.IsAvailableForPlayer);
            return activeItems.Count >= 2;
        }

        /// <summary>
        /// Bot side of the same test, using the bot-card activation flag and bot reachability.
        /// </summary>
        private bool CheckItemsOnCardsBot(int key)
        {
            List<LevelItem> activeItems = m_itemsDictionary[key].FindAll((LevelItem it) => it.IsActiveByBotCard && it.IsAvailableForBot);
            return activeItems.Count >= 2;
        }

        /// <summary>
        /// Handles each item activation. Plain items go through group matching, card-spot rules or
        /// boxes. Halves items count as solved as soon as they report active. Both paths score,
        /// update the counters and check for a win or loss.
        /// </summary>
        private void OnItemActive(LevelItem item)
        {
            // Unity's bool conversion is false for anything that is not an HO_Element and for a
            // destroyed one.
            if (!m_isTimeOver && (bool)(item as HO_Element))
            {
                Sprite sprite = null;
                // On card-spot levels, an activation of an item whose group is already gone is
                // dropped.
                if (m_hasCardSpot && !m_itemsDictionary.ContainsKey(((HO_Element)item).KeyPair))
                {
                    return;
                }
                // Card-spot bot levels skip this match path; their matches are handled by the
                // block further down.
                if (!item.IsBlockedBySiluet && (!m_hasCardSpot || !m_hasBot) && CheckItem(((HO_Element)item).KeyPair))
                {
                    // Card spot without a bot: the item with the larger x is reparented under the
                    // other item's parent and animated onto it, then the whole group leaves the
                    // dictionary. Items 0 and 1 are indexed, so the group must hold at least two
                    // items.
                    if (m_hasCardSpot)
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        int index = (m_itemsDictionary[((HO_Element)item).KeyPair][1].transform.position.x > m_itemsDictionary[((HO_Element)item).KeyPair][0].transform.position.x) ? 1 : 0;
                        m_itemsDictionary[((HO_Element)item).KeyPair][index].transform.SetParent(m_itemsDictionary[((HO_Element)item).KeyPair][1 - index].transform.parent);
                        ((HO_Element)m_itemsDictionary[((HO_Element)item).KeyPair][index]).MatchCardItem(m_itemsDictionary[((HO_Element)item).KeyPair][1 - index].transform);
                        List<LevelItem> itemsToRemove = new List<LevelItem>();
                        foreach (HO_Element groupItem in m_itemsDictionary[((HO_Element)item).KeyPair])
                        {
                            itemsToRemove.Add(groupItem);
                        }

                        foreach (LevelItem itemToRemove in itemsToRemove)
                        {
                            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(itemToRemove);
                        }

                        if (m_itemsDictionary[((HO_Element)item).KeyPair].Count == 0)
                        {
                            m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
                        }

                        // The clock stops once the last group is matched. The level itself
                        // finishes through OnCardLevelCompleteEvent, since the check at the end
                        // skips card-spot levels.
                        if (m_itemsDictionary.Count == 0 && m_timer != null)
                        {
                            m_timer.Stop();
                        }
                    }
                    else
                    {
                        // Box levels: the item waits in m_boxLastActiveItem until a box is
                        // clicked. If the clicked box's type matches, the box count drops and
                        // matching goes on. A wrong box clears the pending item and deactivates
                        // it. With no box clicked yet, the method returns and waits.
                        if (m_hasBoxes)
                        {
                            m_boxLastActiveItem = (HO_Element)item;
                            if (m_clickedBoxIndex >= 0 && m_levelModel.Boxes[m_clickedBoxIndex].Key == item.BoxType)
                            {
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnDecreaseBoxCount(m_clickedBoxIndex);
                            }
                            else
                            {
                                if (m_clickedBoxIndex >= 0)
                                {
                                    if (m_levelModel.Boxes[m_clickedBoxIndex].Key != item.BoxType)
                                    {
                                        m_boxLastActiveItem = null;
                                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                                    }
                                }
                                return;
                            }
                        }
                        m_boxLastActiveItem = null;
                        List<LevelItem> matchedItems = new List<LevelItem>();
                        // Only active items fly away: to the bot's or the player's portrait
                        // depending on who activated the tapped item, to the clicked box, or 3
                        // units below the screen's bottom edge.
                        foreach (HO_Element groupItem in m_itemsDictionary[((HO_Element)item).KeyPair])
                        {
                            if (groupItem.IsActive)
                            {
                                if (m_hasBot)
                                {
                                    if (item.IsActiveByBot)
                                    {
                                        Vector3 botPortraitPosition = Singleton<ApplicationContainer>.Instance.UIController.BotPortraitPosition;
                                        groupItem.MatchItem(new Vector2(botPortraitPosition.x, botPortraitPosition.y));
                                    }
                                    else
                                    {
                                        Vector3 playerPortraitPosition = Singleton<ApplicationContainer>.Instance.UIController.PlayerPortraitPosition;
                                        groupItem.MatchItem(new Vector2(playerPortraitPosition.x, playerPortraitPosition.y));
                                    }
                                }
                                else if (m_hasBoxes)
                                {
                                    groupItem.MatchItem((Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(m_clickedBoxIndex), new Vector2(0.5f, 0.5f));
                                }
                                else
                                {
                                    groupItem.MatchItem(new Vector2(0f, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3f));
                                }

                                matchedItems.Add(groupItem);
                                sprite = groupItem.SpriteRenderer.sprite;
                            }
                        }

                        // Removal happens after the loop because the same list is enumerated
                        // above.
                        foreach (LevelItem matchedItem in matchedItems)
                        {
                            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(matchedItem);
                        }

                        if (m_itemsDictionary[((HO_Element)item).KeyPair].Count == 0)
                        {
                            m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
                        }
                    }

                    // Scoring runs after removal, so the pair counter shows the groups that are
                    // left.
                    CalculateScore(item);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/pair_find_1");
                    // In bot levels, a side reaching m_aimScoreForBot triggers completion for the
                    // player or the loss for the bot.
                    if (m_hasBot)
                    {
                        if (m_playerScore >= m_aimScoreForBot)
                        {
                            OnComplete();
                        }

                        if (m_botScore >= m_aimScoreForBot)
                        {
                            LoseLevelBot();
                        }
                    }
                    // Plain levels win when the dictionary empties. Card-spot and silhouette
                    // levels finish through their own events.
                    if (m_itemsDictionary.Count == 0 && !m_hasCardSpot && !m_hasSiluet)
                    {
                        OnComplete();
                    }
                }
                else
                {
                    // A failed check clears any item waiting for a box.
                    m_boxLastActiveItem = null;
                }
                // Card-spot bot matching runs on every activation. A player claim needs an active
                // player-only item and an active shared item. The shared item leaves the
                // dictionary and moves onto the player's card, all cards are blocked, and the bot
                // is told to wait. The bot claim mirrors this with IsActiveByBotCard and also
                // clears that flag on the bot's own item.
                if (m_hasCardSpot && m_hasBot)
                {
                    if (CheckItemsOnCards(((HO_Element)item).KeyPair))
                    {
                        LevelItem playerItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find((LevelItem it) => it.IsActive && it.IsAvailableForPlayer && !it.IsAvailableForBot);
                        LevelItem sharedItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find((LevelItem it) => it.IsActive && it.IsAvailableForPlayer && it.IsAvailableForBot);
                        m_itemsDictionary[((HO_Element)item).KeyPair].Remove(sharedItem);
                        sharedItem.transform.SetParent(playerItem.transform.parent);
                        ((HO_Element)sharedItem).MatchCardItem(playerItem.transform, false, true);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWait();
                        Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCards();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
                    }
                    if (CheckItemsOnCardsBot(((HO_Element)item).KeyPair))
                    {
                        LevelItem botItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find((LevelItem it) => it.IsActiveByBotCard && !it.IsAvailableForPlayer && it.IsAvailableForBot);
                        LevelItem sharedItem = m_itemsDictionary[((HO_Element)item).KeyPair].Find((LevelItem it) => it.IsActiveByBotCard && it.IsAvailableForPlayer && it.IsAvailableForBot);
                        botItem.IsActiveByBotCard = false;
                        m_itemsDictionary[((HO_Element)item).KeyPair].Remove(sharedItem);
                        sharedItem.transform.SetParent(botItem.transform.parent);
                        ((HO_Element)sharedItem).MatchCardItem(botItem.transform, false, false);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWait();
                        Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCards();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(++m_botScore);
                    }
                }
            }

            // Halves: an active halves item removes its whole group at once. During a tutorial,
            // the current step is closed and the panel reloaded before scoring.
            if (!m_isTimeOver && (bool)(item as HO_Halves) && ((HO_Halves)item).IsActive)
            {
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/pair_find_1");
                m_itemsDictionary.Remove(((HO_Halves)item).KeyPair);
                if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                }
                CalculateScore(item);
                if (m_hasBot)
                {
                    if (m_playerScore >= m_aimScoreForBot)
                    {
                        OnComplete();
                    }

                    if (m_botScore >= m_aimScoreForBot)
                    {
                        LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
                    }
                }
                // Halves levels win on an empty dictionary even when a silhouette is present.
                if (m_itemsDictionary.Count == 0)
                {
                    OnComplete();
                }
            }
        }

        /// <summary>
        /// Formats seconds as m:ss and truncates: 125.7 becomes 125, shown as 2:05.
        /// </summary>
        private void ChangeLevelTime(float currentTime)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanel($"{(int)currentTime / 60}:{(int)currentTime % 60:00}");
        }

        /// <summary>
        /// Adds 5 × factor, then raises the factor, up to 5. The first four quick matches add 5,
        /// 10, 15 and 20, and from the fifth on each adds 25 until the combo timer lapses.
        /// </summary>
        private void CalculateScore(LevelItem item)
        {
            m_currentScore += m_scoreStep * m_scoreBoneseFactor;
            if (m_scoreBoneseFactor < 5)
            {
                m_scoreBoneseFactor++;
            }

            // Re-armed on every match, so the factor falls back to 1 only after 5 seconds without
            // one.
            m_timerCombo.Init(5f, delegate
            {
                m_scoreBoneseFactor = 1;
            });
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore);
            if (m_levelModel.Type == "bigsmall")
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCount());
            }
            else if (!m_hasCardSpot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_itemsDictionary.Count);
            }

            // Every call credits exactly one side, based on whether the bot activated the item,
            // even on levels without a bot.
            if (item.IsActiveByBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(++m_botScore);
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(++m_playerScore);
            }
        }

        private void WinCalculateScore()
        {
            // Timed modes: the final score is match points plus CurrentTime × points per second
            // plus the no-hint bonus. Level numbers below 1 use 10 points per second instead of
            // 50. For example, 120 points, CurrentTime 30.4 and no hint give 120 + 1520 + 500 =
            // 2140.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                int pointsPerSecond = 50;
                if(m_levelModel.LevelNumber < 1)
                {
                    pointsPerSecond = 10;
                }
                m_score = m_currentScore + (int)(m_timer.CurrentTime * pointsPerSecond) + m_bonuseScore;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Mode 0 sorts the model's bot scores highest first, in place, and sets m_score to
                // the top score plus 150, so the stars follow that value. The saved score instead
                // uses Time - CurrentTime, clamped to [0, Time]: Time 120 and CurrentTime 45 give
                // 75 × 50 = 3750.
                m_levelModel.BotScore.Sort((KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b) => b.Value - a.Value);
                m_score = m_levelModel.BotScore[0].Value + 150;
                int pointsPerSecond = 50;
                if(m_levelModel.LevelNumber < 1)
                {
                    pointsPerSecond = 10;
                }
                m_scoreLevelComplete = m_currentScore + (int)(Mathf.Clamp(m_levelModel.Time - m_timer.CurrentTime, 0f, m_levelModel.Time) * pointsPerSecond) + m_bonuseScore;
            }
            // Stars: 3 when m_score exceeds TotalScore × the three-star factor, 2 when it exceeds
            // TotalScore × the two-star factor, otherwise 1. A score equal to a threshold counts
            // as below it.
            int starCount = ((m_levelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score) ? 3 : ((m_levelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score) ? 2 : 1));
            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.CristalFound = m_cristalfound;
            m_levelData.TimeLeft = m_timer.CurrentTime;
            m_levelData.StarCount = starCount;
            m_levelData.NoHintBonuse = m_bonuseHint;
            // The bot list stored here is the same sorted list instance the model holds.
            m_levelData.BotScore = m_levelModel.BotScore;
            m_levelData.LevelNumber = m_levelModel.LevelNumber;
        }

        /// <summary>
        /// Each crystal adds to both counters. The tenth since the last reward grants a hint, plays
        /// a sound, updates the hint count on screen and starts the count over.
        /// </summary>
        private void CalculateBonuseHint()
        {
            m_bonuseHint++;
            m_cristalfound++;
            if (m_bonuseHint == 10)
            {
                m_hintCount++;
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("hint_ready");
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCount(m_hintCount);
                m_bonuseHint = 0;
            }
        }

        /// <summary>
        /// Self-repeating move loop. Each pass waits one second on m_timeRundomMove and moves one
        /// item to a random spot. On arrival it stops the timer and calls itself again, and when
        /// the pick is unusable it does the same at once. The loop ends when a pass finds the
        /// dictionary empty.
        /// </summary>
        private void RandomMoveItem()
        {
            if (m_itemsDictionary.Count == 0)
            {
                return;
            }

            // Unity's int Random.Range excludes its upper bound, so keys 0 to 5 give picks 0 to 4;
            // equal bounds return that bound. A picked key that has since been removed makes the
            // pass retry.
            int randomKey = UnityEngine.Random.Range(m_itemsDictionary.Keys.Min(), m_itemsDictionary.Keys.Max());
            int fakeRandomKey = -1;
            if (m_fakeItemsDictionary.Count > 0)
            {
                fakeRandomKey = UnityEngine.Random.Range(m_fakeItemsDictionary.Keys.Min(), m_fakeItemsDictionary.Keys.Max());
            }

            // Halves pick half 0 or 1 and move it, unless that half is already active or the group
            // is gone, in which case the pass retries.
            if (m_levelModel.Type == "halves")
            {
                m_timeRundomMove.Init(1f, delegate
                {
                    int halfIndex = UnityEngine.Random.Range(0, 2);
                    if (!m_itemsDictionary.ContainsKey(randomKey) || (halfIndex == 0 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_1) || (halfIndex == 1 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_2))
                    {
                        m_timeRundomMove.Stop();
                        RandomMoveItem();
                    }
                    else
                    {
                        ((HO_Halves)m_itemsDictionary[randomKey][0]).OnRandomMove(halfIndex, delegate
                        {
                            m_timeRundomMove.Stop();
                            RandomMoveItem();
                        });
                    }
                });
            }
            else
            {
                m_timeRundomMove.Init(1f, delegate
                {
                    if (!m_itemsDictionary.ContainsKey(randomKey))
                    {
                        m_timeRundomMove.Stop();
                        RandomMoveItem();
                    }
                    else
                    {
                        // With fake items present, an odd roll (about half of them) moves the real
                        // item and an even roll moves a fake item.
                        int realOrFakeRoll = UnityEngine.Random.Range(0, 65536);
                        int index = UnityEngine.Random.Range(0, m_itemsDictionary[randomKey].Count);
                        int fakeIndex = -1;
                        HO_Element movingItem = null;
                        if (m_fakeItemsDictionary.Count > 0)
                        {
                            fakeIndex = UnityEngine.Random.Range(0, m_fakeItemsDictionary[fakeRandomKey].Count);
                            movingItem = ((realOrFakeRoll % 2 != 0) ? ((HO_Element)m_itemsDictionary[randomKey][index]) : ((HO_Element)m_fakeItemsDictionary[fakeRandomKey][fakeIndex]));
                        }
                        else
                        {
                            movingItem = (HO_Element)m_itemsDictionary[randomKey][index];
                        }

                        // The target lies inside the screen bounds inset by 1 unit, at the item's
                        // current z.
                        Vector3 targetPosition = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + 1f, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x - 1f), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 1f, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y - 1f), movingItem.transform.localPosition.z);
                        // Items the player has switched on are not moved; the loop retries
                        // instead.
                        if (movingItem.IsActive)
                        {
                            m_timeRundomMove.Stop();
                            RandomMoveItem();
                        }
                        else
                        {
                            movingItem.MoveTo(targetPosition, delegate
                            {
                                m_timeRundomMove.Stop();
                                RandomMoveItem();
                            }, 1f);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Snaps a dropped leaf to the closest grid point within 1000 units that has no leaf at
        /// exactly its x and y. With no free point in reach, the drop position is kept.
        /// </summary>
        private Vector2 EndDragLeaves(Vector2 pos)
        {
            float nearestDistance = 1000f;
            Vector2 result = pos;
            foreach (Vector2 item in m_gridPos)
            {
                if (Vector2.Distance(item, pos) < nearestDistance && !((bool)m_listLeavs.Find((LeavesHO it) => it.transform.position.x == item.x && it.transform.position.y == item.y)))
                {
                    nearestDistance = Vector2.Distance(item, pos);
                    result = item;
                }
            }

            return result;
        }

        /// <summary>
        /// Destroys the items through the event, then removes the same 15 handlers Initialize
        /// added, before the base unloads.
        /// </summary>
        public override void UnloadData()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLeavesEndDragEvent -= EndDragLeaves;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnResumTimerEvent -= OnResum;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombDoneEvent -= RestartRandomMove;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelCompleteEvent -= OnComplete;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelLoseEvent -= LoseLevelBot;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSiluetCloseEvent -= OnSiluetClose;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeImageInSiluetEvent -= CalculateSiluetItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartBotEvent -= StartBot;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowAutoHintEvent -= NeedShowAutoHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBoxClickEvent -= BoxClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBoxEnterEvent -= BoxEnter;
            if (m_cardsController != null)
            {
                m_cardsController.DestroyMagicAnimation();
            }

            base.UnloadData();
        }

        private List<Sprite> GetSpriteHalves()
        {
            List<Sprite> sprites = new List<Sprite>();
            int spriteIndex = -1;
            if (m_spriteHalves.Count > 0)
            {
                // Redraws until it finds an index not yet used in this run.
                do
                {
                    spriteIndex = UnityEngine.Random.Range(0, m_spriteHalves.Count);
                } while (m_usedIndexSprites.Contains(spriteIndex));
            }

            m_usedIndexSprites.Add(spriteIndex);
            sprites.Add(m_spriteHalves[spriteIndex]);
            // Halves are stored in adjacent pairs, an even index followed by its odd partner. E.g.
            // spriteIndex 4 pairs with 5, and spriteIndex 5 pairs with 4. Both indices are marked used so neither
            // is dealt again.
            if (spriteIndex % 2 == 0)
            {
                sprites.Add(m_spriteHalves[spriteIndex + 1]);
                m_usedIndexSprites.Add(spriteIndex + 1);
            }
            else
            {
                sprites.Add(m_spriteHalves[spriteIndex - 1]);
                m_usedIndexSprites.Add(spriteIndex - 1);
            }

            return sprites;
        }

        /// <summary>
        /// Holds the clock while the intro shows. Bot levels list only the bot fighter; other
        /// levels list one key per feature. When the intro closes, bot levels play the battle
        /// animation and leave the clock to StartBot. Other levels resume the clock, then either
        /// shift the first card or offer the first-entry hint.
        /// </summary>
        private void ShowLevelBegin()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }

            List<string> featureKeys = new List<string>();
            string levelKind = string.Empty;
            if (m_hasBot)
            {
                levelKind = "bot";
                featureKeys.Add(m_levelModel.BotFighter.ToString());
            }
            else
            {
                levelKind = m_levelModel.Type;
                if (m_levelModel.IsBlackWhite)
                {
                    featureKeys.Add("isBW");
                }

                if (m_levelModel.IsDouble)
                {
                    featureKeys.Add("isDouble");
                }

                if (m_levelModel.CountOfBombs > 0)
                {
                    featureKeys.Add("isBomb");
                }

                if (m_levelModel.CountOfLeaves > 0)
                {
                    featureKeys.Add("isLeaves");
                }

                if (m_levelModel.IsColor)
                {
                    featureKeys.Add("isColor");
                }

                if (m_levelModel.IsMoving)
                {
                    featureKeys.Add("isMoving");
                }

                if (m_levelModel.IsStaying)
                {
                    featureKeys.Add("isStaying");
                }

                if (m_levelModel.CardSpot > 0)
                {
                    featureKeys.Add("isCard");
                }

                if (m_levelModel.Boxes.Count > 0)
                {
                    featureKeys.Add("isBoxes");
                }

                if (m_levelModel.Siluet > 0)
                {
                    featureKeys.Add("isSiluet");
                }
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(levelKind, featureKeys, delegate
            {
                if (m_hasBot)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.ShowBattleAnimation();
                }
                else
                {
                    m_timer.Resume();
                }

                if (m_hasCardSpot && !m_hasBot)
                {
                    m_cardsController.ShiftFirstCard();
                }
                else if (!m_hasBot)
                {
                    ShowHintHelp(m_levelModel.Type);
                }
            });
        }

        /// <summary>
        /// Mode 0 scales the bot by the profile's VSDifficulty and the model's coefficients; other
        /// modes use the raw speed and wait time. Speed is BotSpeed × difficulty × speedCoef, and
        /// wait is W + W(1 - difficulty) + W(1 - waitCoef). With W 2, difficulty 0.8 and waitCoef 1
        /// the wait is 2.4; a difficulty above 1 shortens it.
        /// </summary>
        private void StartBot()
        {
            float difficulty = 1f;
            float speedCoef = 1f;
            float waitCoef = 1f;
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
            {
                difficulty = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.VSDifficulty;
                speedCoef = m_levelModel.BotSpeedCoef;
                waitCoef = m_levelModel.BotWaitCoef;
                Debug.Log("overall " + difficulty);
                Debug.Log("botspeed " + speedCoef);
                Debug.Log("botwait " + waitCoef);
            }
            InitializeBotController(m_levelModel.BotSpeed * difficulty * speedCoef, m_levelModel.BotWaitTime + (m_levelModel.BotWaitTime * (1f - difficulty) + m_levelModel.BotWaitTime * (1f - waitCoef)));
            // On bot levels the clock resumes here. Card-spot levels then shift the bot's first
            // card, and other levels may give the first-entry hint.
            m_timer.Resume();
            if (m_hasCardSpot)
            {
                m_cardsController.ShiftFirstCardBot();
            }
            else
            {
                ShowHintHelp(m_levelModel.Type);
            }
        }

        /// <summary>
        /// The first bot start instantiates the controller and hands it OnHintForBot as its way to
        /// pick groups. Later starts reuse it through RestartBot with fresh values.
        /// </summary>
        private void InitializeBotController(float botSpeed, float botWaitTime)
        {
            Debug.Log("READY SPEED " + botSpeed);
            Debug.Log("READY TIME " + botWaitTime);
            if (m_botController == null)
            {
                m_botController = Instantiate(m_botControllerObject, transform).GetComponent<BotController>();
                m_botController.Initialize(OnHintForBot, botSpeed, botWaitTime, m_levelModel);
            }
            else
            {
                m_botController.RestartBot(OnHintForBot, botSpeed, botWaitTime, m_levelModel);
            }
        }

        /// <summary>
        /// Stops the clock, then stops the bot on bot levels. In mode 0 the player sees the
        /// message, then the bot difficulty dialog, and the base loss runs last with an empty
        /// message after the message has been shown.
        /// </summary>
        protected override void LoseLevel(string message)
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
                {
                    Singleton<ApplicationContainer>.Instance.UIController.ShowMessageDialog(message, delegate
                    {
                        message = string.Empty;
                        Singleton<ApplicationContainer>.Instance.UIController.ShowBotDifficulty(m_levelModel, delegate
                        {
                            base.LoseLevel(message);
                        });
                    });
                }
                else
                {
                    base.LoseLevel(message);
                }
            }
            else
            {
                base.LoseLevel(message);
            }
        }

        private void LoseLevelBot()
        {
            LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
        }

        /// <summary>
        /// Counts the whole pairs left, halving each group with integer division: groups of 4, 3
        /// and 1 give 2 + 1 + 0 = 3.
        /// </summary>
        private int CalculateCount()
        {
            int pairCount = 0;
            foreach (KeyValuePair<int, List<LevelItem>> itemsDictionary in m_itemsDictionary)
            {
                pairCount += itemsDictionary.Value.Count / 2;
            }

            return pairCount;
        }

        /// <summary>
        /// Shows the first tutorial step not yet recorded in GameState, in the order 3, 10, 11, 12,
        /// and resumes the clock once all four are recorded. Steps 3, 10 and 11 are recorded here;
        /// step 12 is not. Steps 3 and 11 point at the items of the largest key, step 10 has no
        /// target, and step 12 points at the last tutorial crystal.
        /// </summary>
        private void TutorialStep()
        {
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3))
            {
                List<GameObject> tutorialObjects = new List<GameObject>();
                foreach (LevelItem item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
                {
                    tutorialObjects.Add(item.gameObject);
                }
                TutorialData tutorialData = new TutorialData
                {
                    objects = tutorialObjects.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>
                        {
                            LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{3}")
                        },
                    Step = 3,
                    IsArrow = true
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3, 1);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                TutorialData tutorialData = new TutorialData
                {
                    objects = null,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>
                        {
                            LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{10}")
                        },
                    Step = 10,
                    IsArrow = true,
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                List<GameObject> tutorialObjects = new List<GameObject>();
                foreach (LevelItem item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
                {
                    tutorialObjects.Add(item.gameObject);
                }
                TutorialData tutorialData = new TutorialData
                {
                    objects = tutorialObjects.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>
                        {
                            LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{11}")
                        },
                    Step = 11,
                    IsArrow = true,
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11, 1);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                List<GameObject> tutorialObjects = new List<GameObject>();
                tutorialObjects.Add(m_cristalForTutorial[m_cristalForTutorial.Count - 1].gameObject);
                TutorialData tutorialData = new TutorialData
                {
                    objects = tutorialObjects.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>
                        {
                            LocalizationManager.GetTranslation($"Tutorial/Tutorial_step_{12}")
                        },
                    Step = 12,
                    IsArrow = true,
                };
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else
            {
                m_timer.Resume();
            }
        }

        /// <summary>
        /// Starts the intro once the loading screen finishes. Without a loading screen, nothing
        /// more happens here.
        /// </summary>
        private void BuildLevelComplit()
        {
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
        }

        private void OnResum()
        {
            m_timer.Resume();
        }

        private void NeedShowAutoHint()
        {
            ShowHintHelp(m_levelModel.Type);
        }

        /// <summary>
        /// Gives one free hint the first time a given level type and feature mix is entered. The
        /// mode suffix checks card spot first, then bot, then boxes; the variant checks silhouette,
        /// then colour; false card replaces the _bot extra. Card spot with bot and false card gives
        /// type + _cardSpot + _falseCard.
        /// </summary>
        private void ShowHintHelp(string type)
        {
            string modeSuffix = string.Empty;
            string variantSuffix = string.Empty;
            string extraSuffix = string.Empty;
            if (m_hasCardSpot)
            {
                modeSuffix = "_cardSpot";
                if (m_hasBot)
                {
                    extraSuffix = "_bot";
                }
            }
            else if (m_hasBot)
            {
                modeSuffix = "_bot";
            }
            else if (m_hasBoxes)
            {
                modeSuffix = "_hasBoxes";
            }

            if (m_hasSiluet)
            {
                variantSuffix = "_siluet";
            }
            else if (m_isColor)
            {
                variantSuffix = "_isColor";
            }

            if (m_hasFalseCard)
            {
                extraSuffix = "_falseCard";
            }

            // The key is saved before hinting, so the free hint comes once per combination. The
            // bonus is set back to 500 after the hint-button event, so this free hint keeps the
            // bonus even if the event leads to OnHint, which zeroes it.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + modeSuffix + variantSuffix + extraSuffix))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + modeSuffix + variantSuffix + extraSuffix, 1);
                m_hintCount++;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClick();
                m_bonuseScore = 500;
            }
        }

        /// <summary>
        /// Uses the same start-or-restart rule as StartLevel, run after a bomb.
        /// </summary>
        private void RestartRandomMove()
        {
            if (m_timeRundomMove == null && m_levelModel.IsMoving)
            {
                m_timeRundomMove = AddTimer();
                RandomMoveItem();
            }
            else if (m_timeRundomMove != null)
            {
                m_timeRundomMove.Stop();
                RandomMoveItem();
            }
        }

        /// <summary>
        /// A box click with a pending item records the box and runs the item through OnItemActive
        /// again, which decides the match. A click with nothing pending deactivates. A negative
        /// index only clears the recorded box.
        /// </summary>
        private void BoxClick(int boxIndex)
        {
            if (boxIndex >= 0 && m_boxLastActiveItem != null)
            {
                m_clickedBoxIndex = boxIndex;
                OnItemActive(m_boxLastActiveItem);
            }
            else if (boxIndex >= 0)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
            }
            else
            {
                m_clickedBoxIndex = boxIndex;
            }
        }

        private void BoxEnter(int boxIndex)
        {
            m_enteredBoxIndex = -1;
        }
    }
}
