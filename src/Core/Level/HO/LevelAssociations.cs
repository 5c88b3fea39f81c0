/*
 * Runs a pairing level of the type named in the level model. Initialize subscribes handlers to the
 * shared event holder, reads feature flags from the model and calls StartLevel, which resets all
 * per-run state and has a builder fill dictionaries of items keyed by pair index. From then on
 * item activations arrive in OnItemActive, which checks whether the active items under one key
 * form a match, removes them, scores, and decides win or loss. OnHint and OnHintForBot pick
 * targets from the highest remaining keys for the player and the bot. OnRestart reruns StartLevel
 * on the same model, and UnloadData removes the handlers Initialize added.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools.SerializableDictionary;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    /// <summary>
    /// The flags set in Initialize (silhouette, bot, false card, card spot, boxes) decide which
    /// branches of the hint, match and scoring code run for the rest of the level.
    /// </summary>
    public class LevelAssociations : LevelBase
    {

        #region SerializeField variables

        /// <summary>
        /// Sprite pool for groups 1 and 2: InitGrop gives out its first half for group 1 and its
        /// second half for group 2. GetSprite reads it in consecutive triples aligned to indexes 0,
        /// 3, 6 and so on.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_listAssociations12; //list with all sprites

        /// <summary>
        /// Sprite pool that InitGrop uses whole for group 3; GetSprite reads it in the same aligned
        /// triples.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_listAssociations3; //list with all sprites

        [SerializeField]
        private List<Sprite> m_listSprits;//list with all sprites

        [SerializeField]
        private List<Sprite> m_listColorSprite; //list with all colored sprites

        /// <summary>
        /// GetCristalSprite picks from this list uniformly at random, so the same crystal sprite
        /// can come back on consecutive calls.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_spriteCristal;//list with all sprites for cristal

        /// <summary>
        /// GetSpriteHalves pairs each entry with its neighbour, 0 with 1, 2 with 3 and so on, so
        /// the list is read as adjacent pairs.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_spriteHalves;// list with all halves sprites

        [SerializeField]
        private List<Sprite> m_siluets;//siluet list containing sprites for siluets

        [SerializeField]
        private List<Sprite> m_fakeSpritesForColor;

        /// <summary>
        /// Handed to the associations builder and drawn from by GetSprite(true), one sprite per
        /// call, with used indexes kept in m_usedFakeIndexSprites.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_fakeSpritesForAssociations;

        [SerializeField]
        private Sprite m_dinamitSprite;

        /// <summary>
        /// Passed to the associations builder together with m_gridPos and m_listLeavs, the lists
        /// EndDragLeaves later reads.
        /// </summary>
        [SerializeField]
        private LeavesHO m_leaves;//object to store leaves and manage them

        [SerializeField]
        private GameObject m_halvesObj;//prefab with halves

        /// <summary>
        /// Instantiated once as a child of this level by InitializeBotController; later runs reuse
        /// the same BotController.
        /// </summary>
        [SerializeField]
        private GameObject m_botControllerObject;

        [SerializeField]
        private GameObject m_cardObject;

        /// <summary>
        /// On restart its UnInitEvents is called before the base restart; when play begins in card
        /// spot levels it receives ShiftFirstCard or ShiftFirstCardBot.
        /// </summary>
        [SerializeField]
        private CardsController m_cardsController;

        /// <summary>
        /// Serialized wrapper so the sprite-to-box mapping can be set in the inspector; code reads
        /// it through m_sortingBoxSprites.
        /// </summary>
        [SerializeField]
        private SpriteBoxTypeDictionary m_sortingBoxSpritesList = SerializableDictionary<Sprite, BoxType>.New<SpriteBoxTypeDictionary>();

        #endregion

        #region Public variables

        public bool IsSiluet { get { return m_hasSiluet; } }

        public CardsController CardsController { get { return m_cardsController; } }

        public bool HasFalseCard { get { return m_hasFalseCard; } }

        /// <summary>
        /// Returns the live dictionary. StartLevel replaces it with a new instance on every run, so
        /// a reference kept from an earlier run no longer sees current data.
        /// </summary>
        public Dictionary<int, Sprite> SpritesDictoinary { get { return m_spritesDictionary; } }

        /// <summary>
        /// Reads and writes m_levelModel; Initialize assigns it before StartLevel, and every later
        /// method reads the model through it.
        /// </summary>
        private LevelModel m_model { get { return m_levelModel; } set { m_levelModel = value; } }

        protected Assets.Scripts.Core.Level.Builders.HO_Builder m_bilder = new Assets.Scripts.Core.Level.Builders.HO_Builder();

        protected Assets.Scripts.Core.Level.Builders.CardSpotBotBuilder m_cardSpotBotBuilder = new Assets.Scripts.Core.Level.Builders.CardSpotBotBuilder();

        /// <summary>
        /// StartLevel calls this builder for the "associations" level type; other types reach the
        /// default case of its switch and build nothing there.
        /// </summary>
        protected Assets.Scripts.Core.Level.Builders.AssociationsBuilder m_associationsBuilder = new Assets.Scripts.Core.Level.Builders.AssociationsBuilder();

        #endregion

        #region Private variables

        /// <summary>
        /// Active sprite pool chosen by InitGrop from the model's group; GetSprite indexes it only
        /// within [m_indexGroupMin, m_indexGroupMax).
        /// </summary>
        private List<Sprite> m_listAssociations; //list with all sprites

        /// <summary>
        /// Matching keeps this in step with the board: matched items leave their list and a key is
        /// removed once its list is empty. Count == 0 therefore means no pairs are left, and
        /// Keys.Max() is the pair that hints, the bot and the tutorial look at first.
        /// </summary>
        private Dictionary<int, List<LevelItem>> m_itemsDictionary; //dictionary with all level item (key = sprite index, value = list of items)

        /// <summary>
        /// CalculateSiluetItems looks up here the sprite to show for each pair key.
        /// </summary>
        private Dictionary<int, Sprite> m_spritesDictionary; //dictionary key = index in listSprite, value = sprite to this index

        /// <summary>
        /// RandomMoveItem may pick one of these items to move instead of a real one.
        /// </summary>
        private Dictionary<int, List<LevelItem>> m_fakeItemsDictionary; //dictionary with all fake item (key = sprite index [reprisint a correct object], value = list of false items)

        /// <summary>
        /// Sprites currently shown as silhouettes; StartLevel sets it to null and
        /// CalculateSiluetItems recreates and updates it.
        /// </summary>
        private List<Sprite> m_siluetSprite; //list with all sprites to siluets

        private List<Card> m_cardsList; //list with all cards

        private List<Card> m_cardsListBot; //list with all cards for bot

        private List<Card> m_centralCard; //list with one card

        private List<int> m_siluetItems; //list with all item that can be a siluet

        /// <summary>
        /// GetSprite adds a whole triple and GetSpriteHalves a pair per call, so a sprite is not
        /// handed out twice in one run; StartLevel replaces the list each run.
        /// </summary>
        private List<int> m_usedIndexSprites; // changed every time when GetSprite is called. Contains all used indexes in listAssociations

        /// <summary>
        /// Created in StartLevel only when the model has fake items.
        /// </summary>
        private List<int> m_usedFakeIndexSprites; // changed every time when GetSprite is called. Contains all used indexes in fakeSpritesForAssociations

        /// <summary>
        /// Together with m_indexGroupMax this forms the half-open range passed to the integer
        /// Random.Range, so m_indexGroupMax itself is never drawn.
        /// </summary>
        private int m_indexGroupMin; // min index in lists of sprites when group is set

        private int m_indexGroupMax; // max index in lists of sprites when group is set

        protected int m_currentScore; // current level core

        protected int m_scoreStep = 5; // quantity of scores for step

        /// <summary>
        /// Combo factor used by CalculateScore, kept between 1 and 5.
        /// </summary>
        protected int m_scoreBoneseFactor = 1; // bonuse factor for fast consecutive matches (scoreStep * scoreFactor (1,2,3...))

        /// <summary>
        /// Added to the final score in WinCalculateScore. OnHint sets it to 0, and StartLevel and
        /// the first-time automatic hint in ShowHintHelp set it back to 500.
        /// </summary>
        private int m_bonuseScore = 500;

        /// <summary>
        /// Counts crystals found; CalculateBonuseHint grants one hint when it reaches 10 and then
        /// starts over.
        /// </summary>
        private int m_bonuseHint = 0; //if it get 10 it reset and hintCount increased

        /// <summary>
        /// Total crystals found, written into the level data when the level is won.
        /// </summary>
        private int m_cristalfound;

        /// <summary>
        /// Incremented on each hint. "heap" levels subtract it from the highest key to choose the
        /// hinted pair, and it becomes the layer index of hinted items.
        /// </summary>
        private int m_hintUsed;

        /// <summary>
        /// Each timer is created once by AddTimer and then stopped and reinitialised on later runs
        /// rather than created again.
        /// </summary>
        protected Assets.Scripts.System.Tools.Timer m_timer;//current timer of level

        protected Assets.Scripts.System.Tools.Timer m_timerCombo; //timer for bonuse score when ploayer complit level fast

        protected Assets.Scripts.System.Tools.Timer m_timeRundomMove; //timer for rendomkly move items

        /// <summary>
        /// TutorialStep points the step 12 arrow at the last entry, so the list has to hold at
        /// least one element by then.
        /// </summary>
        private List<HO_Element> m_cristalForTutorial = new List<HO_Element>();

        /// <summary>
        /// Allocated by StartLevel only when the model has leaves. EndDragLeaves snaps a dropped
        /// leaf to the nearest of these positions that no leaf in m_listLeavs occupies.
        /// </summary>
        private List<Vector2> m_gridPos; //positions where leaves can be placed

        private List<LeavesHO> m_listLeavs; //list with leaves in scene

        private BotController m_botController;

        /// <summary>
        /// Compared with m_aimScoreForBot after each match to decide whether the player or the bot
        /// has won.
        /// </summary>
        private int m_playerScore; // count of leveled machted pairs by player with card

        private int m_botScore; // count of leveled machted pairs by bot with card

        private bool m_hasSiluet; // is level contains siluet

        private bool m_hasCardSpot; // is level contains cardSpot

        private bool m_hasBot; // is level contains Bot

        private bool m_hasBoxes; // is level has boxes

        private bool m_isColor; // is level has colors

        private bool m_hasFalseCard; // is level has false cards

        /// <summary>
        /// Set in StartLevel: the card spot count when the model has card spots, otherwise (pairs -
        /// 1) / 2.
        /// </summary>
        private int m_aimScoreForBot; // max count leveled score for player of bot to finish Ingame

        /// <summary>
        /// CalculateSiluetItems flips this at the end of every call, so after a call that did its
        /// work the next call skips the update and only flips it back.
        /// </summary>
        private bool m_isSiluetCalculationBlocked; // need to stop calculation siluets when game was completed

        /// <summary>
        /// Set by the countdown's expiry callback; OnItemActive returns at once while it is true.
        /// </summary>
        private bool m_isTimeOver; //block items after time is over

        /// <summary>
        /// Written by CheckItem in box levels with the same value CheckItem returns.
        /// </summary>
        private bool m_isReadyForBox; // is item really at box

        /// <summary>
        /// Item whose pair passed CheckItem but still waits for the player to click a box; BoxClick
        /// replays OnItemActive with it.
        /// </summary>
        private HO_Element m_boxLastActiveItem;

        /// <summary>
        /// -1 means no box is selected; BoxClick stores the clicked index before replaying
        /// OnItemActive.
        /// </summary>
        private int m_clickedBoxIndex = -1;

        private int m_enteredBoxIndex = -1;

        #endregion

        /// <summary>
        /// Exposes the inner dictionary of the serialized wrapper, so edits made through it change
        /// the serialized data.
        /// </summary>
        private Dictionary<Sprite, Assets.Scripts.System.Application.BoxType> m_sortingBoxSprites
        {
            get
            {
                return m_sortingBoxSpritesList.dictionary;
            }
        }

        /// <summary>
        /// Order matters here. The handlers are subscribed before StartLevel so that the
        /// build-complete event StartLevel raises reaches BuildLevelComplit. The flags and the
        /// sprite pool are set before StartLevel because StartLevel, the builder and GetSprite read
        /// them.
        /// </summary>
        public override void Initialize(LevelModel model)
        {
            base.Initialize(model);

            Singleton<ApplicationContainer>.Instance.AudioController.PlayRandomMusic();

            // Every subscription made here is removed in UnloadData; OnComplete removes the
            // item-active and crystal handlers early, so activations after a win are not handled.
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

            m_model = model;
            m_hasSiluet = m_model.Siluet > 0;

            m_hasBot = m_model.BotSpeed > 0;

            m_hasFalseCard = m_model.FalseCard > 0;

            m_hasCardSpot = m_model.CardSpot > 0;

            // m_model.Boxes is dereferenced here, so it has to be a list, possibly empty, rather
            // than null.
            m_hasBoxes = m_model.Boxes.Count > 0;

            // Picks the sprite pool and sets m_indexGroupMin and m_indexGroupMax, which GetSprite
            // needs during the build in StartLevel.
            m_listAssociations = InitGrop(model.Groups);

            StartLevel();
        }

        public override void OnRestart()
        {
            // The cards controller drops its event handlers before the base restart. Initialize
            // does not run again, so the level's own subscriptions are not repeated.
            if (m_cardsController != null)
            {
                m_cardsController.UnInitEvents();
            }
            base.OnRestart();
            // Existing items are destroyed through the event holder, and the level-start event is
            // raised with the same model, before StartLevel rebuilds the board.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelStart(m_model);
            StartLevel();
        }

        #region Hint function

        /// <summary>
        /// Need for select pair using hint
        /// </summary>
        /// <returns>Return object for selectiong</returns>
        public override List<Vector2> OnHint()
        {
            // Using a hint forfeits the 500 point bonus for this run.
            m_hintUsed++;
            m_bonuseScore = 0;
            List<Vector2> result = base.OnHint();
            int layerCount = 0;
            // For "heap" the hinted key moves down by one per hint: with keys 0 to 9 the third
            // hint targets 9 - 3 = 6. Other types target the highest remaining key.
            int keyForHint = m_model.Type == "heap" ? m_itemsDictionary.Keys.Max() - m_hintUsed : m_itemsDictionary.Keys.Max();
            List<Vector2> permitedBoxsPos = new List<Vector2>();
            // In bot levels the hint avoids the bot's target. Card spot levels return the
            // positions of the first pair that has at least two player-available items. Other
            // levels fall back from the chosen key to the second-to-last key in the dictionary's
            // enumeration order when the bot already targets it.
            if (m_hasBot)
            {
                if (m_hasCardSpot)
                {
                    foreach (var list in m_itemsDictionary.Values)
                    {
                        List<LevelItem> tempList = list.FindAll(it => it.IsAvailableForPlayer);
                        if (tempList.Count >= 2)
                        {
                            foreach (var item in tempList)
                            {
                                result.Add(item.transform.position);
                            }
                            return result;
                        }
                    }
                    // Null means no pair in the dictionary has two items the player can reach.
                    return null;
                }
                else
                {
                    if (m_model.Type == "halves")
                    {
                        if (((HO_Halves)m_itemsDictionary[keyForHint][0]).IsTargetedByBot)
                        {
                            if (m_itemsDictionary.Keys.Count >= 2)
                            {
                                List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                                keyForHint = keys[keys.Count - 2];
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    else
                    {
                        // The key is skipped only when every item in it is targeted by the bot; a
                        // single untargeted item is enough to keep it.
                        bool listFilled = true;
                        foreach (var item in m_itemsDictionary[keyForHint])
                        {
                            if (!item.IsTargetedByBot)
                            {
                                listFilled = false;
                                break;
                            }
                        }

                        if (listFilled)
                        {
                            if (m_itemsDictionary.Keys.Count >= 2)
                            {
                                List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                                keyForHint = keys[keys.Count - 2];
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }

                }
            }

            // Halves return the positions HO_Halves.GetHintPos gives, plus the target box position
            // in box levels, and stop here.
            if (m_model.Type == "halves")
            {
                m_itemsDictionary[keyForHint][0].IsHinted = true;

                result = ((HO_Halves)m_itemsDictionary[keyForHint][0]).GetHintPos();
                if (m_hasBoxes)
                {
                    var key = ((HO_Halves)m_itemsDictionary[keyForHint][0]).BoxType;
                    // The box is found as the index of the model box whose Key equals the item's
                    // BoxType, and its position comes from the event holder.
                    int indexOfBox = m_model.Boxes.FindIndex((item) => item.Key == key);
                    Vector2 boxPos = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(indexOfBox);
                    result.Add(boxPos);
                }

                return result;
            }

            // Clamps the heap offset: with keys 3 to 5 and four hints used, 5 - 4 = 1 becomes 3.
            if (keyForHint < m_itemsDictionary.Keys.Min())
            {
                keyForHint = m_itemsDictionary.Keys.Min();
            }

            // Big-small levels hint with the local positions of the pair's big and small items,
            // not world positions.
            if (m_model.Type == "bigsmall")
            {
                Vector2 bigPos = m_itemsDictionary[keyForHint].Find(it => it.CurrentType == ElementType.HoElementBig).transform.localPosition;
                Vector2 smallPos = m_itemsDictionary[keyForHint].Find(it => it.CurrentType == ElementType.HoElementSmol).transform.localPosition;
                result.Add(bigPos);
                result.Add(smallPos);

                if (m_hasBoxes)
                {
                    var key = m_itemsDictionary[keyForHint].Find(it => it.CurrentType == ElementType.HoElementBig).BoxType;
                    int indexOfBox = m_model.Boxes.FindIndex((item) => item.Key == key);
                    Vector2 boxPos = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(indexOfBox);
                    result.Add(boxPos);
                }
            }
            else
            {
                // Every item of the pair is marked hinted; heap items are also moved out of the
                // pile.
                foreach (HO_Element item in m_itemsDictionary[keyForHint])
                {
                    item.IsHinted = true;
                    if (m_model.Type == "heap")
                    {
                        Vector3 pos = Vector3.zero;
                        // The first item goes to ScrenMinPoint.x and the others to
                        // ScrenMaxPoint.x. With IsDouble they go to the opposite corners,
                        // otherwise to y = 0, and z is lowered by 100 from its current value.
                        if (layerCount == 0)
                        {
                            pos = m_model.IsDouble ? new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y, item.transform.localPosition.z - 100f) : new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x, 0, item.transform.localPosition.z - 100f);
                        }
                        else
                        {
                            pos = m_model.IsDouble ? new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y, item.transform.localPosition.z - 100f) : new Vector3(Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x, 0, item.transform.localPosition.z - 100f);
                        }
                        item.MoveTo(pos, null, 3f, 1.3f);
                        // For heap the returned point is the destination of the move, not where
                        // the item is now.
                        result.Add(new Vector2(pos.x, pos.y));
                        // layerCount gives the moved items indexes 0, 1 and so on in list order.
                        item.SetLayerIndex(layerCount);
                        layerCount++;
                    }
                    else
                    {
                        result.Add(new Vector2(item.transform.position.x, item.transform.position.y));
                    }

                    if (m_hasBoxes)
                    {
                        var key = item.BoxType;
                        int indexOfBox = m_model.Boxes.FindIndex(it => it.Key == key);
                        Vector2 boxPos = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(indexOfBox);
                        // The Contains check keeps a box position that both items share from being
                        // added twice.
                        if (!result.Contains(boxPos))
                        {
                            result.Add(boxPos);
                        }
                    }

                    // Once tutorial step 11 is recorded, hinted items in levels that are neither
                    // heap nor card spot get their z lowered by 100, but only while z is above
                    // -100. A second hint therefore does not lower it again: -5 becomes -105, and
                    // -105 stays.
                    if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11) && m_model.Type != "heap" && !m_hasCardSpot)
                    {
                        var itePos = item.transform.localPosition.z > -100 ? item.transform.localPosition.z - 100 : item.transform.localPosition.z;
                        item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, itePos);
                    }

                    // Outside card spot levels the layer index is set to the hint count, so each
                    // hint gives its items a new index.
                    if (!m_hasCardSpot)
                    {
                        item.SetLayerIndex(m_hintUsed);
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Calculate objects for bot using hint
        /// </summary>
        /// <returns>Return nessesary objects for bot</returns>
        public List<LevelItem> OnHintForBot()
        {
            // Supplies the bot's next target and is handed to BotController as a delegate; null
            // means there is nothing for the bot to take.
            if (m_itemsDictionary.Count == 0)
            {
                return null;
            }

            if (m_hasCardSpot)
            {
                // With card spots the bot takes the first key whose list has two bot-available
                // items: one the player cannot reach and one both sides can reach.
                foreach (var list in m_itemsDictionary.Values)
                {
                    List<LevelItem> tempList = list.FindAll(it => it.IsAvailableForBot);
                    if (tempList.Count >= 2)
                    {
                        LevelItem playerItem = list.Find(it => !it.IsAvailableForPlayer && it.IsAvailableForBot);
                        LevelItem botItem = list.Find(it => it.IsAvailableForPlayer && it.IsAvailableForBot);
                        List<LevelItem> result = new List<LevelItem>();
                        result.Add(playerItem);
                        result.Add(botItem);
                        return result;
                    }
                }
                return null;
            }
            else
            {
                // Without card spots the bot starts from the highest key. While the candidate is
                // active or hinted, it steps back to the second-to-last and then the third-to-last
                // key in enumeration order, so it avoids the pair the player is handling or has
                // been shown.
                int keyForHint = m_itemsDictionary.Keys.Max();
                if (m_model.Type == "halves")
                {
                    // A halves pair counts as taken when either half is active or the pair is
                    // hinted.
                    if (((HO_Halves)m_itemsDictionary[keyForHint][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[keyForHint][0]).IsActive_2 || m_itemsDictionary[keyForHint][0].IsHinted)
                    {
                        if (m_itemsDictionary.Keys.Count >= 2)
                        {
                            List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                            keyForHint = keys[keys.Count - 2];
                            if (((HO_Halves)m_itemsDictionary[keyForHint][0]).IsActive_1 || ((HO_Halves)m_itemsDictionary[keyForHint][0]).IsActive_2 || m_itemsDictionary[keyForHint][0].IsHinted)
                            {
                                if (m_itemsDictionary.Keys.Count >= 3)
                                {
                                    keyForHint = keys[keys.Count - 3];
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
                    bool listFilled = false;
                    // A single active or hinted item is enough to move past the key.
                    foreach (var item in m_itemsDictionary[keyForHint])
                    {
                        if (item.IsActive || item.IsHinted)
                        {
                            if (m_itemsDictionary.Keys.Count >= 2)
                            {
                                List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                                keyForHint = keys[keys.Count - 2];
                                listFilled = true;
                                break;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }

                    if (listFilled)
                    {
                        foreach (var item in m_itemsDictionary[keyForHint])
                        {
                            if (item.IsActive || item.IsHinted)
                            {
                                if (m_itemsDictionary.Keys.Count >= 3)
                                {
                                    List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                                    keyForHint = keys[keys.Count - 3];
                                    break;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }

                // Returns a new list, so the bot gets its own list object; the items in it are the
                // same objects as in the dictionary.
                List<LevelItem> items = new List<LevelItem>();
                foreach (var item in m_itemsDictionary[keyForHint])
                {
                    items.Add(item);
                }

                return items;
            }
        }

        #endregion

        #region Level Logic

        private void OnSiluetClose()
        {
            // Silhouette levels skip completion in OnItemActive, so the level ends here instead,
            // when the silhouette closes with no pairs left.
            if (m_itemsDictionary.Count == 0)
            {
                OnComplete();
            }
        }

        public override void OnComplete()
        {
            // The match and crystal handlers are removed first, and the timer is stopped before
            // WinCalculateScore reads m_timer.CurrentTime.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnItemActive;

            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent -= CalculateBonuseHint;

            if (m_timer != null)
            {
                m_timer.Stop();
            }

            WinCalculateScore();
            m_levelData.IsBot = m_hasBot;

            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
            }

            base.OnComplete();
        }

        /// <summary>
        /// Called from Initialize and OnRestart, so every per-run field is reset here before the
        /// builder refills the dictionaries.
        /// </summary>
        private void StartLevel()
        {
            m_isTimeOver = false;
            m_isSiluetCalculationBlocked = false;
            m_siluetSprite = null;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            m_currentScore = 0;
            m_bonuseScore = 500;
            m_bonuseHint = 0;
            m_scoreBoneseFactor = 1;
            m_itemsDictionary = new Dictionary<int, List<LevelItem>>();
            m_spritesDictionary = new Dictionary<int, Sprite>();
            m_fakeItemsDictionary = new Dictionary<int, List<LevelItem>>();
            m_usedIndexSprites = new List<int>();
            // The fake used-index list and the leaf lists are created only when the model needs
            // them; GetSprite(true) and EndDragLeaves rely on them existing in those levels.
            if (m_model.FakeCount > 0)
            {
                m_usedFakeIndexSprites = new List<int>();
            }
            if (m_model.CountOfLeaves > 0)
            {
                m_gridPos = new List<Vector2>();
                m_listLeavs = new List<LeavesHO>();
            }

            // Cards from a previous run are destroyed; on the first run the lists are created.
            RestartCardList(ref m_cardsList);
            RestartCardList(ref m_cardsListBot);
            RestartCardList(ref m_centralCard);

            bool needShowCardSpotHelp = false;

            if (m_hasCardSpot && m_hasFalseCard)
            {
                var card = "_cardSpot";
                var siluet = string.Empty;
                var falseCard = "_falseCard";
                if (m_hasSiluet)
                {
                    siluet = "_siluet";
                }
                else if (m_isColor)
                {
                    siluet = "_isColor";
                }

                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + m_model.Type + card + siluet + falseCard))
                {
                    needShowCardSpotHelp = true;
                }
            }

            // The builder receives GetSprite and GetCristalSprite as callbacks, so sprite choice
            // stays in this class. It also receives the freshly created item, fake and sprite
            // dictionaries.
            switch (m_model.Type)
            {
                case "associations":
                    m_associationsBuilder.Build(m_model, m_levelItemObj, transform, m_itemsDictionary, m_fakeItemsDictionary, GetSprite, GetCristalSprite, m_spritesDictionary, m_leaves, m_dinamitSprite, m_gridPos, m_listLeavs, m_fakeSpritesForAssociations);
                    break;
                default:
                    break;
            }

            // Raised after the build; BuildLevelComplit answers it by starting the loading screen
            // with ShowLevelBegin.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBuildLevelComplite();

            // On a restart ChangeLevelTime is unsubscribed here and subscribed again near the end
            // of StartLevel, so it stays attached once per run.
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

            // The move timer is created only for moving levels, but once it exists every later run
            // restarts the move chain.
            if (m_timeRundomMove == null && m_model.IsMoving)
            {
                m_timeRundomMove = AddTimer();
                RandomMoveItem();
            }
            else if (m_timeRundomMove != null)
            {
                m_timeRundomMove.Stop();
                RandomMoveItem();
            }

            // Modes above 0 count down. Mode 1 uses the model time and other modes cut it by
            // HARD_MOD_COOFICIENT, so 120 s with a coefficient of 0.25 gives a 90 s limit. Running
            // out loses the level and sets m_isTimeOver.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                float time = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1 ? m_model.Time : m_model.Time - (m_model.Time * Singleton<ApplicationContainer>.Instance.GlobalConst.HARD_MOD_COOFICIENT);
                m_timer.Init(time, () => { LoseLevel(LocalizationManager.GetTermTranslation("common/ho_time_over")); m_isTimeOver = true; });
            }
            else
            {
                // Mode 0 inits the timer without a limit; WinCalculateScore then scores with Time
                // - CurrentTime.
                m_timer.Init();
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore);

            // The bot is stopped and restarted through events, and both counts are reset, before
            // the target score is set.
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartBot();
                m_playerScore = 0;
                m_botScore = 0;
                if (m_model.CardSpot == 0)
                {
                    // Without card spots the first to (pairs - 1) / 2 matches wins, as in LevelHO.
                    // Example: 7 pairs gives 3, so a third match wins.
                    m_aimScoreForBot = (m_model.PairCount - 1) / 2;
                }
                else
                {
                    m_aimScoreForBot = m_model.CardSpot;
                }
            }

            // The panel shows a pair count. Big-small levels count pairs with CalculateCount, bot
            // card levels show the target score, and the rest show the number of keys left.
            if (m_model.Type == "bigsmall")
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

            // Silhouette levels without card spots start with every item blocked;
            // CalculateSiluetItems then unblocks the pairs whose sprites it shows.
            if (m_hasSiluet && m_model.CardSpot == 0)
            {
                foreach (var hoList in m_itemsDictionary)
                {
                    foreach (var item in hoList.Value)
                    {
                        item.IsBlockedBySiluet = true;
                    }
                }
                CalculateSiluetItems(null, true, -1);
            }
        }

        /// <summary>
        /// ref lets the first call create the list in the field itself.
        /// </summary>
        private void RestartCardList(ref List<Card> cardsList)
        {
            if (cardsList == null)
            {
                cardsList = new List<Card>();
            }
            else
            {
                foreach (var card in cardsList)
                {
                    Destroy(card.gameObject);
                }
                cardsList.Clear();
            }
        }

        /// <summary>
        /// Shows the last m_model.Siluet keys in enumeration order as silhouettes. The first call
        /// (replace null) collects their sprites. Later calls put the first not-yet-shown sprite
        /// among those keys into the slot of the matched pair keyPair. The items of each shown pair
        /// are unblocked.
        /// </summary>
        private void CalculateSiluetItems(Sprite replace, bool isFirstTime, int keyPair)
        {
            if (!m_isSiluetCalculationBlocked)
            {
                List<int> keys = m_itemsDictionary.Keys.ToList<int>();
                int indexToFace = -1;
                if (m_siluetSprite == null)
                {
                    m_siluetSprite = new List<Sprite>();
                }
                // With Siluet 3 and keys [0, 1, 2, 3, 4] the loop visits i = 4, 3, 2; the i >= 0
                // check covers the case where fewer keys than slots remain.
                for (int i = (keys.Count - 1); i > keys.Count - 1 - m_model.Siluet; i--)
                {
                    if (i >= 0)
                    {
                        if (replace == null)
                        {
                            m_siluetSprite.Add(m_spritesDictionary[keys[i]]);
                        }
                        else
                        {
                            // Only the first key whose sprite is not already shown replaces the
                            // matched sprite, and the loop then stops.
                            if (!m_siluetSprite.Contains(m_spritesDictionary[keys[i]]))
                            {
                                m_siluetSprite[m_siluetSprite.IndexOf(m_spritesDictionary[keyPair])] = m_spritesDictionary[keys[i]];
                                foreach (var item in m_itemsDictionary[keys[i]])
                                {
                                    item.IsBlockedBySiluet = false;
                                }
                                break;
                            }
                        }
                        foreach (var item in m_itemsDictionary[keys[i]])
                        {
                            item.IsBlockedBySiluet = false;
                        }
                    }
                }
                // When fewer keys than shown sprites remain, the matched pair's sprite is dropped
                // instead of replaced: two keys left with three sprites leaves two.
                if (m_siluetSprite.Count > keys.Count) 
                {
                    m_siluetSprite.Remove(m_spritesDictionary[keyPair]);
                }
                // For big-small levels whose pair is still present, the event carries the slot
                // index of the replacement sprite; otherwise it carries -1.
                if (m_model.Type == "bigsmall" && m_itemsDictionary.ContainsKey(keyPair))
                {
                    indexToFace = m_siluetSprite.IndexOf(replace);
                }
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeSiluetItems(m_siluetSprite, isFirstTime, indexToFace);
            }
            // The flag flips whether or not the update above ran.
            m_isSiluetCalculationBlocked = !m_isSiluetCalculationBlocked;
        }

        /// <summary>
        /// Group 3 uses its own list whole. Group 1, and any value other than 2 or 3, takes the
        /// first half of the shared list, and group 2 takes the second half: with 30 sprites, group
        /// 2 draws from [15, 30).
        /// </summary>
        private List<Sprite> InitGrop(int group)
        {
            if (group == 3)
            {
                m_indexGroupMin = 0;
                m_indexGroupMax = m_listAssociations3.Count;
                return m_listAssociations3;
            }

            int half = m_listAssociations12.Count / 2;
            switch (group)
            {
                case 1:
                    m_indexGroupMin = 0;
                    m_indexGroupMax = half;
                    return m_listAssociations12;
                case 2:
                    m_indexGroupMin = half;
                    m_indexGroupMax = half * 2;
                    return m_listAssociations12;
                default:
                    m_indexGroupMin = 0;
                    m_indexGroupMax = half;
                    return m_listAssociations12;
            }
        }

        /// <summary>
        /// Returns one fake sprite, or a triple of related sprites for a real pair.
        /// </summary>
        private List<Sprite> GetSprite(bool isFake)
        {
            List<Sprite> spriteList = new List<Sprite>();
            List<Sprite> list = null;
            int index = -1;

            if (isFake)
            {
                list = m_fakeSpritesForAssociations;

                // Redraws until an unused index comes up, so the fake list must still contain an
                // unused one.
                if (list.Count > 0)
                {
                    do
                    {
                        index = UnityEngine.Random.Range(0, list.Count);
                    }
                    while (m_usedFakeIndexSprites.Contains(index));
                }
                m_usedFakeIndexSprites.Add(index);
                spriteList.Add(list[index]);
            }
            else
            {
                list = m_listAssociations;
                // Same redraw rule: an unused index must remain inside the group range.
                do
                {
                    index = UnityEngine.Random.Range(m_indexGroupMin, m_indexGroupMax);
                }
                while (m_usedIndexSprites.Contains(index));
                // Expands the drawn index to its aligned triple: 16 gives 16 % 3 = 1 and returns
                // entries 15, 16 and 17. Marking all three as used blocks every index of the
                // triple from later draws. Alignment follows absolute indexes, not
                // m_indexGroupMin.
                switch (index % 3)
                {
                    case 0:
                        m_usedIndexSprites.Add(index);
                        m_usedIndexSprites.Add(index + 1);
                        m_usedIndexSprites.Add(index + 2);
                        spriteList.Add(list[index]);
                        spriteList.Add(list[index + 1]);
                        spriteList.Add(list[index + 2]);
                        break;
                    case 1:
                        m_usedIndexSprites.Add(index - 1);
                        m_usedIndexSprites.Add(index);
                        m_usedIndexSprites.Add(index + 1);
                        spriteList.Add(list[index - 1]);
                        spriteList.Add(list[index]);
                        spriteList.Add(list[index + 1]);
                        break;
                    case 2:
                        m_usedIndexSprites.Add(index - 2);
                        m_usedIndexSprites.Add(index - 1);
                        m_usedIndexSprites.Add(index);
                        spriteList.Add(list[index - 2]);
                        spriteList.Add(list[index - 1]);
                        spriteList.Add(list[index]);
                        break;
                    default:
                        break;
                }
            }
            return spriteList;
        }

        private Sprite GetCristalSprite()
        {
            return m_spriteCristal[UnityEngine.Random.Range(0, m_spriteCristal.Count)];
        }

        private bool CheckItem(int key)
        {
            // Decides whether the items under key form a finished pair, resetting the
            // box-readiness flag first.
            m_isReadyForBox = false;

            if (key < 0)
            {
                return false;
            }

            List<LevelItem> itemListToVerify = m_itemsDictionary[key];

            // Big-small checks only the active items of the pair.
            if (m_model.Type == "bigsmall")
            {
                itemListToVerify = m_itemsDictionary[key].FindAll(it => ((HO_Element)it).IsActive);
            }
            bool isItemMixed = false;
            // Cristal serves as the not-yet-seen marker for the first non-zero type.
            ElementType itemType = ElementType.Cristal;

            // Items whose CurrentType is the zero value must all be active, and an inactive one
            // fails the check at once. For the other items the result follows the last comparison
            // with the first type seen: types [A, B] give true, [A, A] false.
            foreach (var item in itemListToVerify)
            {
                if (item.CurrentType == 0)
                {
                    if (!item.IsActive)
                    {
                        return false;
                    }
                    isItemMixed = true;
                    continue;
                }
                else
                {
                    if (itemType == ElementType.Cristal)
                    {
                        itemType = item.CurrentType;
                    }
                    else
                    {
                        if (itemType != item.CurrentType)
                        {
                            isItemMixed = true;
                        }
                        else
                        {
                            isItemMixed = false;
                        }
                    }
                }
            }

            if (m_hasBoxes)
            {
                m_isReadyForBox = isItemMixed;
            }

            return isItemMixed;
        }

        /// <summary>
        /// The player completes a card pair when at least two items of the key are active and
        /// reachable by the player.
        /// </summary>
        private bool CheckItemsOnCards(int key)
        {
            List<LevelItem> items = m_itemsDictionary[key].FindAll(it => it.IsActive && it.IsAvailableForPlayer);
            return items.Count >= 2 ? true : false;
        }

        /// <summary>
        /// The bot counterpart uses the bot-card activation flag and bot reachability.
        /// </summary>
        private bool CheckItemsOnCardsBot(int key)
        {
            List<LevelItem> items = m_itemsDictionary[key].FindAll(it => it.IsActiveByBotCard && it.IsAvailableForBot);
            return items.Count >= 2 ? true : false;
        }

        private void OnItemActive(LevelItem item)
        {
            // Central match handler for every item activation; the replayed call from BoxClick
            // also lands here.
            if (m_isTimeOver)
            {
                return;
            }
            Sprite sprite = null;

            if (item is HO_Element)
            {
                // In card spot levels, activations for a pair that was already removed are
                // ignored.
                if (m_hasCardSpot)
                {
                    if (!m_itemsDictionary.ContainsKey(((HO_Element)item).KeyPair))
                    {
                        return;
                    }
                }
                // The main match path is skipped in card levels that have a bot; the card branch
                // further down resolves those.
                if (!item.IsBlockedBySiluet && (!m_hasCardSpot || !m_hasBot) && CheckItem(((HO_Element)item).KeyPair))
                {
                    // Card spot without a bot: the pair has two items, and the one further right
                    // is reparented and matched onto the other. With item 0 at x -2 and item 1 at
                    // x 3 the index is 1, so item 1 moves.
                    if (m_hasCardSpot)
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        int keyWithSmoll;
                        keyWithSmoll = m_itemsDictionary[((HO_Element)item).KeyPair][1].transform.position.x > m_itemsDictionary[((HO_Element)item).KeyPair][0].transform.position.x ? 1 : 0;

                        m_itemsDictionary[((HO_Element)item).KeyPair][keyWithSmoll].transform.SetParent(m_itemsDictionary[((HO_Element)item).KeyPair][1 - keyWithSmoll].transform.parent);
                        ((HO_Element)m_itemsDictionary[((HO_Element)item).KeyPair][keyWithSmoll]).MatchCardItem(m_itemsDictionary[((HO_Element)item).KeyPair][1 - keyWithSmoll].transform, true, true);
                        // Items are copied first because a list cannot be changed while it is
                        // being enumerated.
                        List<LevelItem> temp = new List<LevelItem>();
                        foreach (var it in m_itemsDictionary[((HO_Element)item).KeyPair])
                        {
                            temp.Add(it);
                        }

                        foreach (var it in temp)
                        {
                            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(it);
                        }
                        if (m_itemsDictionary[((HO_Element)item).KeyPair].Count == 0)
                        {
                            m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
                        }
                        // Card levels do not complete here; the timer is stopped once the last
                        // pair goes.
                        if (m_itemsDictionary.Count == 0)
                        {
                            if (m_timer != null)
                            {
                                m_timer.Stop();
                            }
                        }
                    }
                    else
                    {
                        // Box levels take two steps. The first activation records the item and
                        // returns; after the player clicks a box, BoxClick replays this call with
                        // m_clickedBoxIndex set. A box whose Key differs from the item's BoxType
                        // clears the waiting item and deactivates the selection.
                        if (m_hasBoxes)
                        {
                            m_boxLastActiveItem = (HO_Element)item;
                            if (m_clickedBoxIndex < 0 || m_model.Boxes[m_clickedBoxIndex].Key != item.BoxType)
                            {
                                if (m_clickedBoxIndex >= 0)
                                {
                                    if (m_model.Boxes[m_clickedBoxIndex].Key != item.BoxType)
                                    {
                                        m_boxLastActiveItem = null;
                                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                                    }
                                }
                                return;
                            }
                            // The correct box has its remaining count decreased before the pair is
                            // matched.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnDecreaseBoxCount(m_clickedBoxIndex);
                        }

                        m_boxLastActiveItem = null;

                        List<LevelItem> activeItems = new List<LevelItem>();
                        // In bot levels active items fly to the bot's or the player's portrait,
                        // chosen by whether the triggering item was activated by the bot. In box
                        // levels they fly to the clicked box, and otherwise to x 0,
                        // ScrenMinPoint.y minus 3.
                        foreach (HO_Element it in m_itemsDictionary[((HO_Element)item).KeyPair])
                        {
                            if (it.IsActive)
                            {
                                if (m_hasBot)
                                {
                                    if (item.IsActiveByBot)
                                    {
                                        Vector3 pos = Singleton<ApplicationContainer>.Instance.UIController.BotPortraitPosition;
                                        it.MatchItem(new Vector2(pos.x, pos.y));
                                    }
                                    else
                                    {
                                        Vector3 pos = Singleton<ApplicationContainer>.Instance.UIController.PlayerPortraitPosition;
                                        it.MatchItem(new Vector2(pos.x, pos.y));
                                    }
                                }
                                else
                                {
                                    if (m_hasBoxes)
                                    {
                                        Vector2 pos = (Vector2)Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPosition(m_clickedBoxIndex);
                                        it.MatchItem(pos);
                                    }
                                    else
                                    {
                                        it.MatchItem(new Vector2(0, Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y - 3));
                                    }
                                }
                                activeItems.Add(it);
                                sprite = it.SpriteRenderer.sprite;
                            }
                        }

                        // Matched items are removed after the loop so the list is not changed
                        // during enumeration, and the key is removed once its list is empty.
                        foreach (var it in activeItems)
                        {
                            m_itemsDictionary[((HO_Element)item).KeyPair].Remove(it);
                        }
                        if (m_itemsDictionary[((HO_Element)item).KeyPair].Count == 0)
                        {
                            m_itemsDictionary.Remove(((HO_Element)item).KeyPair);
                        }
                    }

                    // CalculateScore also increments m_playerScore or m_botScore, which the win
                    // and loss checks right after read.
                    CalculateScore(item);
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/pair_find_1");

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
                    // Silhouette levels finish in OnSiluetClose and card levels through
                    // OnCardLevelCompleteEvent, so only other levels complete here when the last
                    // key is removed.
                    if (m_itemsDictionary.Count == 0 && !m_hasCardSpot && !m_hasSiluet)
                    {
                        OnComplete();
                    }
                }
                else
                {
                    // A failed check also forgets any item waiting for a box.
                    m_boxLastActiveItem = null;
                }

                // Card levels with a bot: when the player has two active items of a pair, the item
                // both sides can reach is removed from the pair, reparented to the player-only
                // card item's parent and matched onto it. Input is then deactivated, the bot told
                // to wait, cards blocked and the player score raised. The += inside the call
                // passes the new value.
                if (m_hasCardSpot && m_hasBot)
                {
                    if (CheckItemsOnCards(((HO_Element)item).KeyPair))
                    {
                        LevelItem itemCard = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActive && it.IsAvailableForPlayer && !it.IsAvailableForBot);
                        LevelItem itemDouble = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActive && it.IsAvailableForPlayer && it.IsAvailableForBot);
                        m_itemsDictionary[((HO_Element)item).KeyPair].Remove(itemDouble);
                        itemDouble.transform.SetParent(itemCard.transform.parent);
                        ((HO_Element)itemDouble).MatchCardItem(itemCard.transform, false, true);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWait();
                        Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCards();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(m_playerScore += 1);
                    }

                    // The bot side mirrors this with the bot-card flag, clears that flag on the
                    // card item and raises the bot score; neither side calls CalculateScore or
                    // checks m_aimScoreForBot here.
                    if (CheckItemsOnCardsBot(((HO_Element)item).KeyPair))
                    {
                        LevelItem itemCard = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActiveByBotCard && !it.IsAvailableForPlayer && it.IsAvailableForBot);
                        LevelItem itemDouble = m_itemsDictionary[((HO_Element)item).KeyPair].Find(it => it.IsActiveByBotCard && it.IsAvailableForPlayer && it.IsAvailableForBot);
                        itemCard.IsActiveByBotCard = false;
                        m_itemsDictionary[((HO_Element)item).KeyPair].Remove(itemDouble);
                        itemDouble.transform.SetParent(itemCard.transform.parent);
                        ((HO_Element)itemDouble).MatchCardItem(itemCard.transform, false, false);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWait();
                        Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCards();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(m_botScore += 1);
                    }
                }
            }
            if (m_isTimeOver)
            {
                return;
            }
            // A halves item reports a match when it is active. The whole key is removed at once,
            // and the bot and completion checks follow as for elements, except that a bot win ends
            // through LoseLevel with the lost-level text.
            if (item is HO_Halves)
            {
                if (((HO_Halves)item).IsActive)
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
                    if (m_itemsDictionary.Count == 0)
                    {
                        OnComplete();
                    }
                }
            }
        }

        private void ChangeLevelTime(float currentTime)
        {
            // Formats seconds as m:ss: 125.7 becomes 2:05.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanel(String.Format("{0}:{1:00}", (int)currentTime / 60, (int)currentTime % 60));
        }

        private void CalculateScore(LevelItem item)
        {
            // Each match adds m_scoreStep times the combo factor, raises the factor up to 5 and
            // restarts the 5 second combo timer, whose expiry resets it to 1. Quick matches
            // therefore earn 5, 10, 15, 20, 25, 25 points.
            m_currentScore += m_scoreStep * m_scoreBoneseFactor;
            if (m_scoreBoneseFactor < 5)
            {
                m_scoreBoneseFactor++;
            }
            m_timerCombo.Init(5, () => { m_scoreBoneseFactor = 1; });

            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScore(m_currentScore);
            if (m_model.Type == "bigsmall")
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(CalculateCount());
            }
            else if (!m_hasCardSpot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_itemsDictionary.Count);
            }

            // The triggering item decides whose count goes up.
            if (item.IsActiveByBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScore(m_botScore += 1);
            }
            else
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScore(m_playerScore += 1);
            }
        }

        private void WinCalculateScore()
        {
            // In modes above 0 the score is the current score, plus remaining seconds times 50 (10
            // when LevelNumber is below 1), plus the hint bonus: 60 points, 30.4 s and 500 give 60
            // + 1520 + 500 = 2080.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                int scoreMultyply = 50;
                if (m_model.LevelNumber < 1)
                {
                    scoreMultyply = 10;
                }

                m_score = m_currentScore + (int)(m_timer.CurrentTime * scoreMultyply) + m_bonuseScore;
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Mode 0 sorts the model's BotScore list in place, highest first, and sets m_score
                // 150 above the best entry, so the list must not be empty. The completion score
                // uses Time - CurrentTime clamped to [0, Time]: Time 120 and CurrentTime 45 give
                // 75 * 50 = 3750 time points.
                m_model.BotScore.Sort((a, b) => b.Value - a.Value);
                m_score = m_model.BotScore[0].Value + 150;

                int scoreMultyply = 50;
                if (m_model.LevelNumber < 1)
                {
                    scoreMultyply = 10;
                }
                m_scoreLevelComplete = m_currentScore + (int)(Mathf.Clamp((m_model.Time - m_timer.CurrentTime), 0, m_model.Time) * scoreMultyply) + m_bonuseScore;
            }

            // Stars compare m_score strictly with TotalScore times the two thresholds: above the
            // three-star product gives 3, above the two-star product gives 2, otherwise 1.
            var starCount = m_model.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 : m_model.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;

            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.CristalFound = m_cristalfound;
            m_levelData.TimeLeft = m_timer.CurrentTime;
            m_levelData.StarCount = starCount;
            m_levelData.NoHintBonuse = m_bonuseHint;
            m_levelData.BotScore = m_model.BotScore;
            m_levelData.LevelNumber = m_model.LevelNumber;
        }

        private void CalculateBonuseHint()
        {
            // Each crystal counts toward the total and toward the hint bonus. The tenth grants a
            // hint, plays a sound, updates the hint display and starts the count again.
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

        private void RandomMoveItem()
        {
            // Keeps one random move going at a time. After a 1 second timer a random item moves,
            // and the move's completion callback, or any failed pick, stops the timer and calls
            // this method again. The chain ends when no keys remain.
            if (m_itemsDictionary.Count == 0)
            {
                return;
            }

            // The integer Random.Range excludes the maximum, so keys {2, 3, 4} draw only 2 or 3,
            // and a single key is returned as is. Keys missing because of gaps are caught by
            // ContainsKey in the callback, which restarts the cycle.
            int randomKey = UnityEngine.Random.Range(m_itemsDictionary.Keys.Min(), m_itemsDictionary.Keys.Max());

            int fakeRandomKey = -1;

            if (m_fakeItemsDictionary.Count > 0)
            {
                fakeRandomKey = UnityEngine.Random.Range(m_fakeItemsDictionary.Keys.Min(), m_fakeItemsDictionary.Keys.Max());
            }

            if (m_model.Type == "halves")
            {
                m_timeRundomMove.Init(1f, () =>
                {
                    // A halves pair moves one random side, unless that side is already active.
                    var side = UnityEngine.Random.Range(0, 2);
                    if (!m_itemsDictionary.ContainsKey(randomKey) || ((side == 0 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_1) || (side == 1 && ((HO_Halves)m_itemsDictionary[randomKey][0]).IsActive_2)))
                    {
                        m_timeRundomMove.Stop();
                        RandomMoveItem();
                        return;
                    }

                    ((HO_Halves)m_itemsDictionary[randomKey][0]).OnRandomMove(side, () => { m_timeRundomMove.Stop(); RandomMoveItem(); });
                    return;
                });
            }
            else
            {
                m_timeRundomMove.Init(1f, () =>
                {
                    if (!m_itemsDictionary.ContainsKey(randomKey))
                    {
                        m_timeRundomMove.Stop();
                        RandomMoveItem();
                        return;
                    }

                    // When fakes exist, an even value picks the fake item and an odd value the
                    // real item, each about half the time.
                    int rendomValue = UnityEngine.Random.Range(0, 65536);
                    int index = UnityEngine.Random.Range(0, m_itemsDictionary[randomKey].Count);
                    int fakeItemIndex = -1;
                    HO_Element item = null;
                    if (m_fakeItemsDictionary.Count > 0)
                    {
                        fakeItemIndex = UnityEngine.Random.Range(0, m_fakeItemsDictionary[fakeRandomKey].Count);
                        item = rendomValue % 2 == 0 ? (HO_Element)m_fakeItemsDictionary[fakeRandomKey][fakeItemIndex] : (HO_Element)m_itemsDictionary[randomKey][index];
                    }
                    else
                    {
                        item = (HO_Element)m_itemsDictionary[randomKey][index];
                    }

                    // The target stays 1 unit inside the screen bounds and keeps the item's z; an
                    // active item is not moved and the cycle restarts.
                    Vector3 posToMove = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + 1, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x - 1), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 1, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y - 1), item.transform.localPosition.z);
                    if (item.IsActive)
                    {
                        m_timeRundomMove.Stop();
                        RandomMoveItem();
                        return;
                    }

                    item.MoveTo(posToMove, () => { m_timeRundomMove.Stop(); RandomMoveItem(); }, 1f);
                    return;
                });
            }
        }

        private Vector2 EndDragLeaves(Vector2 pos)
        {
            // Snaps a dropped leaf to the nearest grid point within 1000 units that no leaf
            // occupies; if none qualifies, the drop position comes back unchanged.
            float minDistance = 1000f;
            Vector2 result = pos;

            foreach (var item in m_gridPos)
            {
                if (Vector2.Distance(item, pos) < minDistance)
                {
                    // Occupancy is tested by exact float equality with a leaf's x and y.
                    if (m_listLeavs.Find(it => it.transform.position.x == item.x && it.transform.position.y == item.y) == null)
                    {
                        minDistance = Vector2.Distance(item, pos);
                        result = item;
                    }
                }
            }

            return result;
        }

        public override void UnloadData()
        {
            // Removes the handlers Initialize adds, so any subscription added there needs a
            // matching removal here.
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

            base.UnloadData();
        }

        private List<Sprite> GetSpriteHalves()
        {
            // Returns a random unused half and its partner: 7 gives [7, 6] and 4 gives [4, 5].
            // Both go into m_usedIndexSprites, the list GetSprite also uses.
            List<Sprite> spriteList = new List<Sprite>();

            int index = -1;

            if (m_spriteHalves.Count > 0)
            {
                do
                {
                    index = UnityEngine.Random.Range(0, m_spriteHalves.Count);
                }
                while (m_usedIndexSprites.Contains(index));
            }
            m_usedIndexSprites.Add(index);
            spriteList.Add(m_spriteHalves[index]);
            if (index % 2 == 0)
            {
                spriteList.Add(m_spriteHalves[index + 1]);
                m_usedIndexSprites.Add(index + 1);
            }
            else
            {
                spriteList.Add(m_spriteHalves[index - 1]);
                m_usedIndexSprites.Add(index - 1);
            }
            return spriteList;
        }

        private void ShowLevelBegin()
        {
            // Stops the clock while the intro panel shows description keys built from the model's
            // flags, or only "0" under the "bot" type in bot levels.
            List<string> descriptionKeys = new List<string>();
            string type;

            if (m_timer != null)
            {
                m_timer.Stop();
            }

            if (m_hasBot)
            {
                type = "bot";
                descriptionKeys.Add("0");
            }
            else
            {
                type = m_model.Type;

                if (m_model.IsBlackWhite)
                {
                    descriptionKeys.Add("isBW");
                }

                if (m_model.IsDouble)
                {
                    descriptionKeys.Add("isDouble");
                }

                if (m_model.CountOfBombs > 0)
                {
                    descriptionKeys.Add("isBomb");
                }

                if (m_model.CountOfLeaves > 0)
                {
                    descriptionKeys.Add("isLeaves");
                }

                if (m_model.IsColor)
                {
                    descriptionKeys.Add("isColor");
                }

                if (m_model.IsMoving)
                {
                    descriptionKeys.Add("isMoving");
                }

                if (m_model.IsStaying)
                {
                    descriptionKeys.Add("isStaying");
                }

                if (m_model.CardSpot > 0)
                {
                    descriptionKeys.Add("isCard");
                }

                if (m_model.Boxes.Count > 0)
                {
                    descriptionKeys.Add("isBoxes");
                }
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(type, descriptionKeys,
                () =>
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
                        ShowHintHelp(m_model.Type);
                    }
                });
        }

        private void StartBot()
        {
            // Mode 0 eases the bot: speed is multiplied by 0.8 and the wait time is raised by 20
            // %, so speed 1.5 and wait 2 become 1.2 and 2.4.
            float koef = 1;
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
            {
                koef = 0.8f;
            }
            InitializeBotController(m_model.BotSpeed * koef, m_model.BotWaitTime + (m_model.BotWaitTime * (1 - koef)));
            m_timer.Resume();

            if (m_hasCardSpot)
            {
                m_cardsController.ShiftFirstCardBot();
            }
            else
            {
                ShowHintHelp(m_model.Type);
            }
        }

        private void InitializeBotController(float botSpeed, float botWaitTime)
        {
            // The bot is instantiated once; later runs restart it with the same OnHintForBot
            // source and the new settings.
            if (m_botController == null)
            {
                m_botController = Instantiate(m_botControllerObject, transform).GetComponent<BotController>();
                m_botController.Initialize(OnHintForBot, botSpeed, botWaitTime, m_model);
            }
            else
            {
                m_botController.RestartBot(OnHintForBot, botSpeed, botWaitTime, m_model);
            }
        }

        protected override void LoseLevel(string message)
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }
            if (m_hasBot)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStop();
                // In mode 0 a loss against the bot weakens it in the model itself: speed times 0.7
                // and wait times 1.3. StartBot applies its 0.8 on top in the next run, so speed 2
                // becomes 1.4 and then 1.12.
                if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0)
                {
                    m_model.BotSpeed *= 0.7f;
                    m_model.BotWaitTime += m_model.BotWaitTime * 0.3f;
                }
            }
            base.LoseLevel(message);
        }

        private void LoseLevelBot()
        {
            // Parameterless wrapper so the bot-loss event and the bot win checks can end the level
            // through LoseLevel.
            LoseLevel(LocalizationManager.GetTranslation("common/ho_lost_level"));
        }

        private int CalculateCount()
        {
            // Counts the pairs left as half of each list, rounded down: lists of 2, 2 and 3 items
            // give 3.
            int count = 0;
            foreach (var item in m_itemsDictionary)
            {
                count += item.Value.Count / 2;
            }
            return count;
        }

        #endregion

        #region Tutorial

        private void TutorialStep()
        {
            // Each call shows the first of tutorial steps 3, 10, 11 and 12 whose key is not yet in
            // GameState, and resumes the timer once all four are recorded. Steps 3, 10 and 11
            // record their key here; step 12 does not.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3))
            {
                List<GameObject> tutorObject = new List<GameObject>();
                // Steps 3 and 11 point the arrow at the items of the highest key.
                foreach (var item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
                {
                    tutorObject.Add(item.gameObject);
                }

                TutorialData data = new TutorialData
                {
                    objects = tutorObject.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 3)) },
                    Step = 3,
                    IsArrow = true
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 3, 1);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 10, 1);

                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();

                TutorialData data = new TutorialData
                {
                    objects = null,
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 10)) },
                    Step = 10,
                    IsArrow = true
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                List<GameObject> tutorObject = new List<GameObject>();
                foreach (var item in m_itemsDictionary[m_itemsDictionary.Keys.Max()])
                {
                    tutorObject.Add(item.gameObject);
                }
                TutorialData data = new TutorialData
                {
                    objects = tutorObject.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 11)) },
                    Step = 11,
                    IsArrow = true
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 11, 1);
            }
            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 12))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanel();
                List<GameObject> tutorObject = new List<GameObject>();

                tutorObject.Add(m_cristalForTutorial[m_cristalForTutorial.Count - 1].gameObject);

                TutorialData data = new TutorialData
                {
                    objects = tutorObject.ToArray(),
                    Z = Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Texts = new List<string>() { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 12)) },
                    Step = 12,
                    IsArrow = true
                };

                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
            }
            else
            {
                m_timer.Resume();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when level was builded
        /// </summary>
        private void BuildLevelComplit()
        {
            // ShowLevelBegin is reached only through the loading screen; without one, the intro
            // panel is not started here.
            if (Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen != null)
            {
                Singleton<ApplicationContainer>.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
        }

        /// <summary>
        /// Calls when pause ingame panel was closed
        /// </summary>
        private void OnResum()
        {
            m_timer.Resume();
        }

        private void NeedShowAutoHint()
        {
            ShowHintHelp(m_model.Type);
        }

        #endregion

        private void ShowHintHelp(string type)
        {
            // Gives a free hint the first time a level variant is played. The variant key joins
            // FIRST_LEVEL_ENTER, the type and suffixes: card spot with a bot and no silhouette
            // gives type + "_cardSpot_bot", and a false card replaces "_bot" with "_falseCard".
            var card = string.Empty;
            var siluet = string.Empty;
            var falseCard = string.Empty;

            if (m_hasCardSpot)
            {
                card = "_cardSpot";
                if (m_hasBot)
                {
                    falseCard = "_bot";
                }
            }
            else if (m_hasBot)
            {
                card = "_bot";
            }
            else if (m_hasBoxes)
            {
                card = "_hasBoxes";
            }

            if (m_hasSiluet)
            {
                siluet = "_siluet";
            }
            else if (m_isColor)
            {
                siluet = "_isColor";
            }

            if (m_hasFalseCard)
            {
                falseCard = "_falseCard";
            }

            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + card + siluet + falseCard))
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_LEVEL_ENTER + type + card + siluet + falseCard, 1);
                // The extra hint is granted before the click. m_bonuseScore is set back to 500
                // afterwards, undoing the reset OnHint makes if the click leads to a hint.
                m_hintCount++;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClick();
                m_bonuseScore = 500;
            }
        }

        private void RestartRandomMove()
        {
            // Restarts the move chain after a bomb, with the same rules as in StartLevel.
            if (m_timeRundomMove == null && m_model.IsMoving)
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

        private void BoxClick(int boxIndex)
        {
            // A click while an item waits stores the box and replays OnItemActive, a click with no
            // item waiting only deactivates, and a negative index clears the choice.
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
            // Resets m_enteredBoxIndex to -1 whatever index is passed.
            m_enteredBoxIndex = -1;
        }
    }
}
