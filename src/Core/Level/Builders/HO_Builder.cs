/*
 * Builds the pieces of a hidden-object level from prefabs under a parent transform, gives them
 * sprites from caller-supplied delegates, and scatters them with random positions, rotations and
 * depths. Matching items are grouped in a caller-owned dictionary keyed by pair key, and the same
 * key is stored on each item. Each public entry point (Build, BuildHeap, BuildHalves,
 * BuildBigSmall) first writes the shared fields (screen bounds, sprite delegates, box settings),
 * and the private helpers it calls then read them, so those fields must be set before any
 * placement runs. Positions come from RandomPos overloads that move to a different screen quadrant
 * on each call and retry away from nearby items and boxes. Crystals are added for even-indexed
 * groups, and bombs and leaves are optional extras; card-spot levels instead spread items over
 * instantiated Card objects handed to a CardsController.
 */
namespace Assets.Scripts.Core.Level.Builders
{
    #region

    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Assets.Scripts.Core.Level.HO;
    using Assets.Scripts.System.Application;
    using Assets.Scripts.System.DataBase.Models.Level;
    using UnityEngine;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;
    using Random = UnityEngine.Random;

    #endregion

    /// <summary>
    /// Holds state between calls: the quadrant of the last placement, the used depth values and the
    /// current bounds all carry over from one public call to the next.
    /// </summary>
    public class HO_Builder
    {
        #region Fields

        /// <summary>
        /// Lower-left corner of the placement area; RandomAndCheckPos splits it into four
        /// rectangles at half of m_maxPoint (e.g. min (-5,-3), max (5,3) gives quadrant 0 as x in
        /// [-5,2.5], y in [-3,1.5]).
        /// </summary>
        private Vector2 m_minPoint = Vector2.zero;
        private Vector2 m_maxPoint = Vector2.zero;
        /// <summary>
        /// Depth added per layer; each later item index moves z another 0.4 in the negative
        /// direction.
        /// </summary>
        private float m_stepZ = -0.4f;
        /// <summary>
        /// Used only by BuildBigSmall: small items get 0.7/1.5 ≈ 0.47 and big items 0.7 × 1.5 =
        /// 1.05 on x and y.
        /// </summary>
        private Vector3 m_scale = new Vector3(0.7f, 0.7f, 1f);
        /// <summary>
        /// Box types with their item counts; order matters, because BuildHeapItems assigns types by
        /// cumulative counts over the first entries and BuildItems uses the counts as quotas.
        /// </summary>
        private List<KeyValuePair<BoxType, int>> m_boxes = new List<KeyValuePair<BoxType, int>>();
        /// <summary>
        /// Sprite source for normal items; BuildItems passes a multi-match flag, 3 or 1 for the
        /// group size, the color-fake flag and the box type, and reads sprites[0] or sprites[j].
        /// </summary>
        private Func<bool, int, bool, BoxType, List<Sprite>> m_getSprite;
        /// <summary>
        /// Sprite source for BuildHalves; each call's result is read at indexes 0 and 1, one per
        /// half.
        /// </summary>
        private Func<List<Sprite>> m_getSpriteHalves;
        private Func<Sprite> m_getCristal;

        /// <summary>
        /// Depth values already handed out by RandomZ; BuildHeap and BuildHalves create a fresh
        /// list, and RandomZ needs it to exist.
        /// </summary>
        private List<float> m_listIndex;
        /// <summary>
        /// When set, the second item of each group is initialized with an extra true flag.
        /// </summary>
        private bool m_isStaying;
        private Sprite m_bombs;
        private LevelHOPanel m_panel1;
        private LevelHOPanel m_panel2;
        /// <summary>
        /// Quadrant (0 to 3) used by the last RandomPos call; it starts at 0, so the first pick is
        /// 1, 2 or 3.
        /// </summary>
        private int m_indexRectangle;
        /// <summary>
        /// Color levels give each item in a group its own sprite, sprites[j], instead of sharing
        /// sprites[0].
        /// </summary>
        private bool m_isColor;
        private bool m_hasBoxes;
        /// <summary>
        /// 0 when the level has leaves, 1 otherwise; BuildGridForLeaves then makes 3 rows, or 2
        /// rows starting one row up. BuildHalves and BuildBigSmall do not set it, so they use
        /// whatever value an earlier Build left (0 by default).
        /// </summary>
        private int m_leavesShift;

        #endregion

        #region Public methods

        /// <summary>
        /// Copies the level settings into the shared fields, then builds either a card-spot layout
        /// (pairs and fakes spread over Card objects) or a free layout (pairs, fakes, bombs and
        /// leaves stacked at separate depths).
        /// </summary>
        public void Build(LevelModel levelModel, GameObject itemObject, Transform parent, Dictionary<int, List<LevelItem>> pairs, Dictionary<int, List<LevelItem>> fakeItemsDictionary, Func<bool, int, bool, BoxType, List<Sprite>> getSprite, Func<Sprite> getCristal, LeavesHO leaves = null, Sprite bomb = null, int matchItemsCount = 2, List<Vector2> listPos = null, List<LeavesHO> listLeavs = null, List<HO_Element> cristalForTutorial = null, GameObject cardObject = null, List<Card> cardsList = null, CardsController cardsController = null, bool hasAutohintForFalseCard=false)
        {
            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_bombs = bomb;
            m_isColor = levelModel.IsColor;
            m_boxes = levelModel.Boxes;
            m_hasBoxes = m_boxes.Count > 0;
            // Feeds BuildGridForLeaves: levels with leaves use the full three-row grid.
            m_leavesShift = levelModel.CountOfLeaves > 0 ? 0 : 1;
            m_isStaying = levelModel.IsStaying;
            // Color levels shrink items to 0.7 on x and y; other levels keep unit scale.
            var scale = levelModel.IsColor ? new Vector3(0.7f, 0.7f, 1f) : Vector3.one;
            var isSiluet = levelModel.Siluet > 0;
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            // Silhouette levels raise the lower edge of the placement area by 2 units, keeping
            // items out of the bottom strip.
            if (isSiluet)
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0f, 2f);
            }
            else
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            }           
            if (levelModel.CardSpot > 0)
            {
                Card card = null;
                var cardItems = new List<HO_Element>();
                // Builds CardSpot - 1 pairs of two items each; pair k is shared by card k and card
                // k + 1, which is why one pair fewer than cards is needed. Black-and-white
                // placement is forced for the blackwhite type so item 0 of each pair is colored
                // and item 1 gets the black-and-white shader.
                BuildItems(levelModel.CardSpot - 1, itemObject, parent, scale, pairs, 2, -1f, levelModel.IsBlackWhite || levelModel.Type == "blackwhite", true);
                if (isSiluet)
                {
                    // Silhouette mode paints every pair item solid black.
                    foreach (var pairPair in pairs)
                    {
                        for (int i = 0; i < pairPair.Value.Count; i++)
                        {
                            pairPair.Value[i].SpriteRenderer.color = Color.black;
                        }
                    }
                }
                if (m_isColor)
                {
                    // Fake count is CardSpot × (ItemsOnCard - 2) + 2: with CardSpot 3 and
                    // ItemsOnCard 4 that is 8 fakes, and the pairs branch uses fakes 0–2 on card
                    // 0, 3–4 on card 1 and 5–7 on card 2, giving 4 items per card. This branch
                    // differs from the one below only in the color-fake flag.
                    BuildItems(levelModel.CardSpot * (levelModel.ItemsOnCard - 2) + 2, itemObject, parent, scale, fakeItemsDictionary, 1, -1f, false, true, 0, null, true, false);
                }
                else
                {
                    BuildItems(levelModel.CardSpot * (levelModel.ItemsOnCard - 2) + 2, itemObject, parent, scale, fakeItemsDictionary, 1, -1f, false, true, 0, null, false, false);
                }
                // Each fake group holds one item; KeyPair -1 keeps it from matching any pair key.
                foreach (var valuePair in fakeItemsDictionary)
                {
                    ((HO_Element)valuePair.Value[0]).KeyPair = -1;
                    if (isSiluet)
                    {
                        valuePair.Value[0].SpriteRenderer.color = Color.black;
                    }
                }
                // Cards index pairs and fakes by position in these key lists, taken in the
                // dictionaries' enumeration order.
                List<int> fakeKeys = fakeItemsDictionary.Keys.ToList();
                List<int> keys = pairs.Keys.ToList();
                if (levelModel.Type == "pairs")
                {
                    // Every card gets one pair item plus fakes, and middle cards get a second pair
                    // item, so neighbouring cards share exactly one matching item.
                    for (int i = 0; i < levelModel.CardSpot; i++)
                    {
                        cardItems.Clear();
                        if (i == 0)
                        {
                            // The first card takes item 0 of the first pair and fills its other
                            // ItemsOnCard - 1 slots with fakes 0 upward.
                            cardItems.Add((HO_Element)pairs[keys[0]][0]);
                            for (int j = 0; j < levelModel.ItemsOnCard - 1; j++)
                            {
                                cardItems.Add((HO_Element)fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        }
                        else if (i == levelModel.CardSpot - 1)
                        {
                            // The last card takes item 1 of the last pair, linking it back to the
                            // card before it, and then the last block of fakes, up to index
                            // CardSpot × (ItemsOnCard - 2) + 1.
                            cardItems.Add((HO_Element)pairs[keys[levelModel.CardSpot - 2]][1]);
                            for (int j = (levelModel.CardSpot - 1) * (levelModel.ItemsOnCard - 2) + 1; j <= levelModel.CardSpot * (levelModel.ItemsOnCard - 2) + 1; j++)
                            {
                                cardItems.Add((HO_Element)fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        }
                        else
                        {
                            // A middle card takes item 0 of its own pair and item 1 of the
                            // previous card's pair, then ItemsOnCard - 2 fakes starting at i ×
                            // (ItemsOnCard - 2) + 1.
                            cardItems.Add((HO_Element)pairs[keys[i]][0]);
                            cardItems.Add((HO_Element)pairs[keys[i - 1]][1]);
                            for (int j = i * (levelModel.ItemsOnCard - 2) + 1; j < (i + 1) * (levelModel.ItemsOnCard - 2) + 1; j++)
                            {
                                cardItems.Add((HO_Element)fakeItemsDictionary[fakeKeys[j]][0]);
                            }
                        } 
                        // cardObject, cardsController and cardsList must all be supplied whenever
                        // CardSpot is above zero.
                        card = GameObject.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();
                        cardsList.Add(card);
                        for (int j = 0; j < cardItems.Count; j++)
                        {
                            // Reparenting moves each item under its card's transform, so the items
                            // follow the card.
                            cardItems[j].transform.parent = card.transform;
                        }
                        card.GetItems(cardItems);
                    }
                }
                else if (levelModel.Type == "blackwhite")
                {
                    // The first half of the fakes stay colored (biggerGroup) and the second half
                    // get the black-and-white shader (smallerGroup).
                    var biggerGroup = new List<HO_Element>();
                    var smallerGroup = new List<HO_Element>();
                    var swap = 0;
                    for (int i = 0; i < fakeKeys.Count / 2; i++)
                    {
                        biggerGroup.Add((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]);
                    }
                    for (int i = fakeKeys.Count / 2; i < fakeKeys.Count; i++)
                    {
                        ((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]).SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                        smallerGroup.Add((HO_Element)fakeItemsDictionary[fakeKeys[i]][0]);
                    }
                    // Item 0 of each pair is colored and item 1 is black and white, so extra picks
                    // which copy goes on the card and the group loops add one more colored fake
                    // when extra is 1. With ItemsOnCard 4 and card 0 at extra 1, the card gets
                    // pair item 1 (black and white), big0, big1 and small0, which is 2 colored and
                    // 2 black-and-white items.
                    for (int mainCard = 0; mainCard < levelModel.CardSpot; mainCard++)
                    {
                        cardItems.Clear();
                        // Integer Range excludes its maximum, so extra is 0 or 1.
                        int extra = UnityEngine.Random.Range(0,2);
                        if (mainCard == 0) //card 1 generate
                        {
                            cardItems.Add((HO_Element)pairs[keys[0]][extra]);
                            for (int i = 0; i < levelModel.ItemsOnCard / 2 - 1 + extra; i++)
                            {
                                cardItems.Add(biggerGroup[i]);
                            }
                            for (int i = 0; i < levelModel.ItemsOnCard / 2 - extra; i++)
                            {
                                cardItems.Add(smallerGroup[i]);
                            }
                        }
                        else if (mainCard == levelModel.CardSpot - 1) //last card generate
                        {
                            // 1 - swap takes the copy of the shared pair that the previous card
                            // did not get; swap also shifts where the group indexes start so that
                            // no fake is used twice.
                            cardItems.Add((HO_Element)pairs[keys[levelModel.CardSpot - 2]][1-swap]);
                            for (int i = mainCard * (levelModel.ItemsOnCard / 2 - 1) + swap; i < (mainCard + 1) * (levelModel.ItemsOnCard / 2 - 1) + 1; i++)
                            {
                                cardItems.Add(biggerGroup[i]);
                            }
                            for (int i = mainCard * (levelModel.ItemsOnCard / 2 - 1) + 1-swap; i < (mainCard + 1) * (levelModel.ItemsOnCard / 2 - 1) + 1; i++)
                            {
                                cardItems.Add(smallerGroup[i]);
                            }
                        }
                        else //all cards in middle generation logic
                        {
                            cardItems.Add((HO_Element)pairs[keys[mainCard]][extra]);
                            cardItems.Add((HO_Element)pairs[keys[mainCard - 1]][1-swap]);
                            // Continuing the example with 3 cards: card 1 at swap 1, extra 0 gets
                            // pair1[0], pair0[0], no bigger fakes (range 2 to 2) and small1 and
                            // small2; card 2 at swap 0 then gets pair1[1], big2, big3 and small3.
                            for (int currentCard = mainCard * (levelModel.ItemsOnCard / 2 - 1) + swap; currentCard < (mainCard + 1) * (levelModel.ItemsOnCard / 2 - 1) + extra; currentCard++)
                            {
                                cardItems.Add(biggerGroup[currentCard]);
                            }
                            for (int currentCard = mainCard * (levelModel.ItemsOnCard / 2 - 1) + 1-swap; currentCard < (mainCard + 1) * (levelModel.ItemsOnCard / 2 - 1) + 1-extra; currentCard++)
                            {
                                cardItems.Add(smallerGroup[currentCard]);
                            }
                        }
                        card = GameObject.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();
                        cardsList.Add(card);
                        for (int i = 0; i < cardItems.Count; i++)
                        {
                            cardItems[i].transform.parent = card.transform;
                        }
                        card.GetItems(cardItems);
                        // Remembers which copy of this card's own pair was used, for the next
                        // card.
                        swap = extra;
                    }
                }
                // Only reached on the card-spot path; the controller receives every card built
                // above.
                cardsController.Initialize(cardsList, levelModel.FalseCard, hasAutohintForFalseCard);
            }
            else
            {
                if (levelModel.Type != "tripplespairs")
                {
                    if(levelModel.Type == "blackwhite")
                    {
                        // Free layout: pairs start one depth step per fake beyond the fakes
                        // (FakeCount 5 gives startZ = -1 + 5 × -0.4 = -3), so pairs and fakes do
                        // not share depths.
                        BuildItems(levelModel.PairCount, itemObject, parent, scale, pairs, matchItemsCount, -1f + levelModel.FakeCount * m_stepZ, true);
                    }
                    else
                    {
                        // Non-blackwhite levels pass the tutorial list, which collects the
                        // crystals created next to pairs.
                        BuildItems(levelModel.PairCount, itemObject, parent, scale, pairs, matchItemsCount, -1f + levelModel.FakeCount * m_stepZ, levelModel.IsBlackWhite, false, 0, cristalForTutorial);
                    }
                }
                else
                {
                    // Triple-pair levels build half the groups as pairs and half as triples; the
                    // second call starts keys at PairCount / 2 so they follow the pair keys
                    // (PairCount 6 gives keys 0–2 for pairs and 3–5 for triples).
                    BuildItems(levelModel.PairCount / 2, itemObject, parent, scale, pairs, 2, -10f + levelModel.FakeCount * m_stepZ, levelModel.IsBlackWhite);
                    BuildItems(levelModel.PairCount / 2, itemObject, parent, scale, pairs, 3, -10f + (levelModel.FakeCount + levelModel.PairCount / 2) * m_stepZ, levelModel.IsBlackWhite, false, levelModel.PairCount / 2);
                }
                // Fakes are built as a fake list, so their keys are -1, -2, … and, on box levels,
                // each gets a box type the level does not use.
                BuildItems(levelModel.FakeCount, itemObject, parent, scale, fakeItemsDictionary, 1, -1f, levelModel.IsBlackWhite || levelModel.Type == "blackwhite", false, 0, null, m_isColor, true);
                if (levelModel.CountOfBombs > 0)
                {
                    // Example with 5 fakes and 5 pairs: 10 × -0.4 - (-1.6) = -2.4, and BuildBombs
                    // adds one more step, so bombs sit at z -2.8.
                    BuildBombs(m_bombs, itemObject, parent, ElementType.Bomb, levelModel.CountOfBombs, (levelModel.FakeCount + levelModel.PairCount) * m_stepZ - m_stepZ * 4f, false, new Vector3(0.7f, 0.7f));
                }
                if (levelModel.CountOfLeaves > 0)
                {
                    // Leaves start one step beyond FakeCount + 2 × PairCount layers, and each
                    // further leaf goes one step deeper.
                    BuildLeaves(leaves, parent, listPos, levelModel.CountOfLeaves, (levelModel.FakeCount + levelModel.PairCount * 2) * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
                }
            }
        }

        /// <summary>
        /// Builds a heap of pairs inside a smaller area (90% of the screen bounds on x, 60% on y)
        /// with unique random depths. The used-depth list is reset here, so depths are unique only
        /// within one heap.
        /// </summary>
        public void BuildHeap(LevelModel levelModel, GameObject itemObject, Transform parent, Dictionary<int, List<LevelItem>> pairs, Func<bool, int, bool, BoxType, List<Sprite>> getSprite, Func<Sprite> getCristal, bool isDouble = false, bool isBlackWhite = false)
        {
            m_listIndex = new List<float>();
            m_minPoint = new Vector2(ApplicationContainer.Instance.ScrenMinPoint.x * 0.9f, ApplicationContainer.Instance.ScrenMinPoint.y * 0.6f);            
            m_maxPoint = new Vector2(ApplicationContainer.Instance.ScrenMaxPoint.x * 0.9f, ApplicationContainer.Instance.ScrenMaxPoint.y * 0.6f);
            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_hasBoxes = levelModel.Boxes.Count > 0;
            m_boxes = levelModel.Boxes;
            BuildHeapItems(levelModel, itemObject, parent, pairs, 0, isDouble, isBlackWhite);          
        }

        /// <summary>
        /// Builds count split items (two sprites each), adds a crystal for even indexes, and
        /// optionally adds leaves first and bombs after. A null pairs dictionary skips all
        /// grouping.
        /// </summary>
        public void BuildHalves(int count, GameObject itemObject, GameObject bombObject, Transform parent, Dictionary<int, List<LevelItem>> pairs, Func<List<Sprite>> getSprite, Func<Sprite> getCristal, int bombsCount, Sprite textureBomb, int CountOfLeaves, LeavesHO leaves, List<Vector2> listPos, List<LeavesHO> listLeavs)
        {
            if (CountOfLeaves > 0)
            {
                // Leaves are placed beyond all the halves: count × 4 layers plus one step.
                BuildLeaves(leaves, parent, listPos, CountOfLeaves, count * 4 * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }
            
            m_listIndex = new List<float>();
            m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            m_getSpriteHalves = getSprite;
            m_getCristal = getCristal;
            for (int i = 0; i < count; i++)
            {
                // Each call supplies the two half sprites for one item, read at indexes 0 and 1.
                var spритes = m_getSpriteHalves.Invoke();
                if (pairs != null) { pairs.Add(i, new List<LevelItem>()); }

                var halves = GameObject.Instantiate(itemObject, parent).GetComponent<HO_Halves>();
                // Item i sits at z -1 - i, so later items are one whole unit deeper.
                halves.transform.localPosition = new Vector3(0f, 0f, -1 - i);

                // Both halves are kept at least 0.5 from the item's origin, and since each
                // RandomPos call changes quadrant, the two halves always land in different
                // quadrants.
                var pos1 = RandomPos(halves);
                var pos2 = RandomPos(halves);
                // The integer Range overload gives whole degrees from 0 to 360.
                float randomPos = UnityEngine.Random.Range(0, 361);
                var firstRotation = new Vector3(0, 0, randomPos);
                randomPos = UnityEngine.Random.Range(0, 361);
                var secondRotation = new Vector3(0, 0, randomPos);
                halves.Initialize(spритes[0], spритes[1], pos1, pos2, firstRotation, secondRotation, i);
                if (pairs != null) { pairs[i].Add(halves); }

                if (i % 2 == 0)
                {
                    var cristal = GameObject.Instantiate(bombObject, parent).GetComponent<HO_Element>();
                    cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none);
                    // The crystal covers the second half, at that half's rotation, with z 0.4
                    // higher than the item.
                    cristal.transform.localPosition = new Vector3(pos2.x, pos2.y, halves.transform.localPosition.z - m_stepZ);
                    cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                    cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }
            if (bombsCount > 0)
            {
                // Bombs start four steps behind the halves' depth base: count × -0.4 + 1.6, then
                // one more step in BuildBombs.
                BuildBombs(textureBomb, bombObject, parent, ElementType.Bomb, bombsCount, count * m_stepZ - m_stepZ * 4f, false, new Vector3(0.7f, 0.7f));
            }
        }

        /// <summary>
        /// Builds PairCount / 2 groups of four items using one sprite, alternating small and big
        /// (PairCount 6 gives 3 groups and 12 items). It reads m_hasBoxes as an earlier call left
        /// it, and it sets the bounds but not the box list.
        /// </summary>
        public void BuildBigSmall(LevelModel levelModel, GameObject itemObject, Transform parent, Dictionary<int, List<LevelItem>> pairs, Func<bool, int, bool, BoxType, List<Sprite>> getSprite, Func<Sprite> getCristal, int CountOfLeaves, LeavesHO leaves, List<Vector2> listPos, List<LeavesHO> listLeavs)
        {
            if (CountOfLeaves > 0)
            {
                BuildLeaves(leaves, parent, listPos, CountOfLeaves, levelModel.PairCount * 2 * m_stepZ + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }
            
            m_getSprite = getSprite;
            m_getCristal = getCristal;
            m_maxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
            var isSiluet = levelModel.Siluet > 0;
            if (isSiluet)
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0f, 2f);
            }
            else
            {
                m_minPoint = ApplicationContainer.Instance.ScrenMinPoint;
            }

            for (int i = 0; i < levelModel.PairCount / 2; i++)
            {
                var boxType = BoxType.none;
                // All four items of a group share sprites[0], so only their scale tells small and
                // big apart.
                var sprites = m_getSprite.Invoke(true, 1, false, boxType);
                if (pairs != null) { pairs.Add(i, new List<LevelItem>()); }
                HO_Element firstItem = null;
                for (int j = 0; j < 4; j++)
                {
                   
                    var big = GameObject.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                    if (j % 2 == 0)
                    {
                        big.Initialize(sprites[0], ElementType.HoElementSmol, boxType);
                        big.transform.localScale = m_scale / 1.5f;
                    }
                    else
                    {
                        big.Initialize(sprites[0], ElementType.HoElementBig, boxType);
                        big.transform.localScale = m_scale * 1.5f;
                    }
                    float randomPos = UnityEngine.Random.Range(0, 361);

                    big.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));

                    // Each item is kept at least 0.5 from the item placed just before it, which
                    // may belong to the previous group.
                    var pos1 = RandomPos(firstItem);
                    firstItem = big;
                    // Depth example for i = 1, j = 2: -1 (from RandomAndCheckPos) + -0.4 + -0.4 +
                    // 0.2 = -1.6; j / 10 spreads the four items of a group over 0.3 units.
                    float zPos = m_stepZ + j / 10f;
                    big.transform.localPosition = new Vector3(pos1.x, pos1.y, pos1.z + m_stepZ * i + zPos);


                    // Even groups get one crystal at the first item's position, with z equal to
                    // that item's z minus zPos.
                    if (i % 2 == 0 && j == 0)
                    {
                        var cristal = GameObject.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none);
                        cristal.transform.localPosition = new Vector3(pos1.x, pos1.y, big.transform.localPosition.z - zPos);
                        cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                        cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                    }
                    if (pairs != null)
                    {
                        pairs[i].Add(big);
                        big.KeyPair = i;
                    }                    
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates PairCount pairs stacked at fixed points: double mode puts item 0 at the
        /// lower-left bound and item 1 at the upper-right bound, and otherwise both sit at the
        /// origin. Overlap is handled only by depth, using unique values from RandomZ.
        /// </summary>
        private void BuildHeapItems(LevelModel levelModel, GameObject itemobject, Transform parent, Dictionary<int, List<LevelItem>> pairs = null, int startKey = 0, bool isDouble = false, bool isBlackWhite=false, bool isFakeList = false)
        {
            for (int i = 0; i < levelModel.PairCount; i++)
            {
                var boxType = BoxType.none;
                if (m_hasBoxes)
                {
                    if (!isFakeList)
                    {
                        // Box types follow the cumulative counts in m_boxes: with
                        // [(A,2),(B,1),(C,1),(D,1)], pairs 0–1 get A, 2 gets B, 3 gets C, 4 gets D
                        // and later pairs stay none.
                        if (i < m_boxes[0].Value)
                        {
                            boxType = m_boxes[0].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value)
                        {
                            boxType = m_boxes[1].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value + m_boxes[2].Value)
                        {
                            boxType = m_boxes[2].Key;
                        }
                        else if (i < m_boxes[0].Value + m_boxes[1].Value + m_boxes[2].Value + m_boxes[3].Value)
                        {
                            boxType = m_boxes[3].Key;
                        }
                    }
                    else
                    {
                        bool isBoxEnum = false;
                        do
                        {
                            isBoxEnum = false;
                            // The integer Range excludes its maximum, so values run from 0 to the
                            // BoxType name count minus 2; drawing repeats until the type is not
                            // one of the level's boxes.
                            boxType = (BoxType)Enum.ToObject(typeof(BoxType), Random.Range(0, Enum.GetNames(typeof(BoxType)).Length - 1));
                            foreach (var item in m_boxes)
                            {
                                if (item.Key == boxType)
                                {
                                    isBoxEnum = true;
                                    break;
                                }
                            }
                        } while (isBoxEnum);
                    }
                }
                var sprites = m_getSprite.Invoke(true, 1, false, boxType);
                
                if (pairs != null) { pairs.Add(startKey + i, new List<LevelItem>()); }
                for (int j = 0; j < 2; j++)
                {
                    var item = GameObject.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                    item.Initialize(sprites[0], ElementType.HoElement, boxType, true);
                    float randomPos = UnityEngine.Random.Range(0, 361);
                    if (isDouble)
                    {
                        if (j == 0)
                        {

                            // Depth is a unique value from 1 to 300 times -0.4, so each item in
                            // the heap gets its own layer between about -0.4 and -120.
                            float rPos = RandomZ(1f, 300f);
                            item.transform.localPosition = new Vector3(m_minPoint.x, m_minPoint.y, rPos * m_stepZ);
                            if (i % 2 == 0)
                            {
                                var cristal_1 = GameObject.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                                cristal_1.Initialize(m_getCristal.Invoke(), ElementType.Cristal, false);
                                cristal_1.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z - m_stepZ);
                                cristal_1.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                                cristal_1.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                            }
                        }
                        else
                        {
                            float rPos = RandomZ(1f, 300f);
                            item.transform.localPosition = new Vector3(m_maxPoint.x, m_maxPoint.y, rPos * m_stepZ);
                            // In double black-and-white heaps only the item at the upper-right
                            // point gets the black-and-white shader.
                            if (isBlackWhite)
                            {
                                item.SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                            }
                        }
                    }
                    else
                    {
                        // Single heaps use the narrower 1–200 range, giving depths down to about
                        // -80.
                        float rPos = RandomZ(1f, 200f);
                        item.transform.localPosition = new Vector3(0f, 0f, rPos * m_stepZ);
                        // Even pairs get a crystal on item 0, with z 0.4 higher than the item.
                        if (i % 2 == 0 && j == 0)
                        {
                            var cristal_1 = GameObject.Instantiate(itemobject, parent).GetComponent<HO_Element>();
                            cristal_1.Initialize(m_getCristal.Invoke(), ElementType.Cristal, false);
                            cristal_1.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z - m_stepZ);
                            cristal_1.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                            cristal_1.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        }
                    }
                    item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                    if (pairs != null)
                    {
                        pairs[startKey + i].Add(item);
                        item.KeyPair = startKey + i;
                    }
                }
            }
        }

        /// <summary>
        /// Creates itemCount groups of matchItemsCount items each. Placement is either by quadrant
        /// with spacing checks or, in black-and-white mode, alternating between the left and right
        /// halves of the screen. Each item's depth comes from startZ, its group index and its slot,
        /// and the result is recorded with SetStartZ.
        /// </summary>
        private void BuildItems(int itemCount, GameObject itemObject, Transform parent, Vector3 scale, Dictionary<int, List<LevelItem>> pairs = null, int matchItemsCount = 1, float startZ = 0f, bool blackAndWhite = false, bool hasCardSpot=false, int startKey = 0, List<HO_Element> cristalForTutorial = null, bool isFakeForColor = false, bool isFakeList = false )
        {
            bool isBlack = false;
            // Per-call copy of the box counts, used as quotas so the original counts in m_boxes
            // stay unchanged.
            List<int> numberForBoxes = new List<int>();
            if (m_hasBoxes)
            {
                foreach (var boxItem in m_boxes)
                {
                    numberForBoxes.Add(boxItem.Value);
                }
            }
            for (int i = 0; i < itemCount; i++)
            {
                var boxType = BoxType.none;
                if (m_hasBoxes)
                {
                    if (!isFakeList)
                    {
                        int index = -1;
                        do
                        {
                            // Picks a random box with quota left: boxes [(A,2),(B,1)] with
                            // itemCount 3 give two A groups and one B group in random order.
                            index = UnityEngine.Random.Range(0, numberForBoxes.Count);
                        } while (numberForBoxes[index] == 0);
                        boxType = m_boxes[index].Key;
                        numberForBoxes[index]--;
                    }
                    else
                    {
                        bool isBoxEnum = false;
                        do
                        {
                            isBoxEnum = false;
                            boxType = (BoxType)Enum.ToObject(typeof(BoxType), UnityEngine.Random.Range(0, Enum.GetNames(typeof(BoxType)).Length - 1));
                            foreach (var numberBox in m_boxes)
                            {
                                if (numberBox.Key == boxType)
                                {
                                    isBoxEnum = true;
                                    break;
                                }
                            }
                        } while (isBoxEnum);
                    }
                }
                // The first flag is true only on plain levels (no color, no boxes) with groups of
                // two or more; the int is 3 for groups of three or more, otherwise 1.
                var sprites = m_getSprite.Invoke(m_isColor || m_hasBoxes? false: matchItemsCount > 1, matchItemsCount > 2 ? 3 : 1, isFakeForColor, boxType);
                if (pairs != null)
                {
                    if (!isFakeList)
                    {
                        pairs.Add(startKey + i, new List<LevelItem>());
                    }
                    else
                    {
                        // Fake keys run -1, -2, …, so they never collide with pair keys, which
                        // start at 0.
                        pairs.Add(-1-i, new List<LevelItem>());
                    }
                }
                HO_Element item1 = null;
                HO_Element item2 = null;
                for (int j = 0; j < matchItemsCount; j++)
                {
                    var item = GameObject.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                    // On staying levels the second item of each group gets an extra true flag;
                    // card-spot items are built without a box type.
                    if (j ==1 && m_isStaying)
                    {
                        item.Initialize(m_isColor ? sprites[j] : sprites[0], ElementType.HoElement, boxType, false, true);
                    }
                    else if(hasCardSpot)
                    {
                        item.Initialize(m_isColor ? sprites[j] : sprites[0], ElementType.HoElement);
                    }
                    else
                    {
                        item.Initialize(m_isColor ? sprites[j] : sprites[0], ElementType.HoElement, boxType);
                    }
                    item.transform.localScale = scale;
                    float randomPos = UnityEngine.Random.Range(0, 361);
                    Vector3 itemPos = Vector3.zero;
                    if (!blackAndWhite)
                    {
                        // Item 0 goes anywhere in the next quadrant, item 1 at least 0.5 from item
                        // 0, and items 2 and up are placed only where they are not within 3 units
                        // of both of the first two.
                        if (j > 1 && item2 !=null)
                        {
                            List<LevelItem> levelItemForFake = new List<LevelItem>();
                            levelItemForFake.Add(item1);
                            levelItemForFake.Add(item2);
                            itemPos = RandomPos(levelItemForFake);
                        }
                        else
                        {
                            itemPos = RandomPos(item1);
                            if (j == 1)
                            {
                                item2 = item;
                            }
                            else
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        // isBlack alternates across the whole call, not per group; with pairs,
                        // item 0 lands in the left half in color and item 1 in the right half with
                        // the black-and-white shader.
                        itemPos = RandomPos(item, isBlack);
                        if (isBlack)
                        {
                            item.SetShader(ApplicationContainer.Instance.GlobalConst.SHADER_BLACK_AND_WHITE);
                        }
                        isBlack = !isBlack;
                    }
                    // zPos is -0.4 for slot 0 and -0.3 for slot 1. Example with prefab z 0, startZ
                    // -1, i = 2, j = 1: -1 - 0.8 - 0.3 = -2.1.
                    float zPos = m_stepZ + j / 10f;
                    // SetStartZ receives the same depth the next line assigns, computed from the
                    // prefab's local z before the move.
                    item.SetStartZ(item.transform.localPosition.z + startZ + m_stepZ * i + zPos);
                    item.transform.localPosition = new Vector3(itemPos.x, itemPos.y, item.transform.localPosition.z + startZ + (m_stepZ * i) + zPos);
                    item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                    // Even groups get a crystal on every item after the first, except on card
                    // spots; its z drops the slot offset, so it sits 0.3 or 0.4 above the item.
                    if (i % 2 == 0 && j > 0 && !hasCardSpot)
                    {
                        var cristal_1 = GameObject.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        cristal_1.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none);
                        cristal_1.transform.localPosition = new Vector3(itemPos.x, itemPos.y, item.transform.localPosition.z - zPos);
                        cristal_1.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomPos));
                        cristal_1.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                        cristal_1.transform.name = "Crystal";
                        if (cristalForTutorial != null)
                        {
                            cristalForTutorial.Add(cristal_1);
                        }
                    }
                    if (pairs != null)
                    {
                        if (!isFakeList)
                        {
                            pairs[startKey + i].Add(item);
                            item.KeyPair = startKey + i;
                        }
                        else
                        {
                            pairs[-1 - i].Add(item);
                            item.KeyPair = -1 - i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks a quadrant different from the previous one, draws a point in it, and redraws in
        /// the same quadrant until the point is at least 0.5 from the given item on x and y. A null
        /// item returns the first draw.
        /// </summary>
        private Vector3 RandomPos(LevelItem item)
        {
            int index = -1;
            do
            {
                index = Random.Range(0, 4);
            } while (index == m_indexRectangle);
            m_indexRectangle = index;
            var pos =  RandomAndCheckPos(m_indexRectangle);

            if(item == null)
            {
                return pos;
            }
            while (Vector2.Distance(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y) , new Vector2(pos.x, pos.y)) < 0.5f)
            {
                pos = RandomAndCheckPos(m_indexRectangle);
            }
            return pos;
        }

        /// <summary>
        /// Redraws only while the point is within 3 units of both of the first two items; being far
        /// from either one is enough. The list needs at least two entries.
        /// </summary>
        private Vector3 RandomPos(List<LevelItem> items)
        {
            int index = -1;
            do
            {
                index = Random.Range(0, 4);
            } while (index == m_indexRectangle);
            m_indexRectangle = index;
            var pos = RandomAndCheckPos(m_indexRectangle);

            if (items == null)
            {
                return pos;
            }
            while (Vector2.Distance(new Vector2(items[0].transform.localPosition.x, items[0].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f
                && Vector2.Distance(new Vector2(items[1].transform.localPosition.x, items[1].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f)
            {
                pos = RandomAndCheckPos(m_indexRectangle);
            }
            return pos;
        }

        /// <summary>
        /// Draws x and y inside the rectangle selected by m_indexRectangle. On box levels it
        /// redraws while the point is within 2.5 of a box, giving up after 11 draws and keeping the
        /// last one. z is always -1.
        /// </summary>
        private Vector3 RandomAndCheckPos(int index)
        {
            float x = 0f, y = 0f;
            var hasBox = m_hasBoxes; 
            int i = 0;
            do
            {
                if (m_indexRectangle == 0)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x/2f);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2f);
                }
                if (m_indexRectangle == 1)
                {
                    x = UnityEngine.Random.Range(m_maxPoint.x / 2f, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2f);
                }
                if (m_indexRectangle == 2)
                {
                    x = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x / 2f);
                    y = UnityEngine.Random.Range(m_maxPoint.y/2f, m_maxPoint.y);
                }
                if (m_indexRectangle == 3)
                {
                    x = UnityEngine.Random.Range(m_maxPoint.x / 2f, m_maxPoint.x);
                    y = UnityEngine.Random.Range(m_maxPoint.y / 2f, m_maxPoint.y);
                }
                if(hasBox)
                {
                    hasBox = CheckDistanceToBoxes(new Vector2(x, y));
                }
                i++;
                // This cap ends the loop even if every draw lands near a box.
                if (i > 10)
                {
                    hasBox = false;
                }
            } while (hasBox);
            return new Vector3(x, y, -1f);
        }

        /// <summary>
        /// Asks the event holder for up to four box positions, stopping at the first (-1,-1,-1),
        /// and reports whether the point is within 2.5 of any of them on x and y.
        /// </summary>
        private bool CheckDistanceToBoxes(Vector2 pos)
        {
            for (int i = 0; i < 4; i++)
            {
                var boxPos = ApplicationContainer.Instance.EventHolder.OnGetBoxPosition(i);
                if(boxPos == new Vector3(-1,-1,-1))
                {
                    break;
                }
                if (Vector2.Distance(pos, boxPos) < 2.5f)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// flag false draws x from the left bound up to 0 and true draws from 0 to the right bound;
        /// y spans the full height, and z keeps the item's current depth.
        /// </summary>
        private Vector3 RandomPos(HO_Element item, bool flag)
        {
            float x, y = 0f;
            if (!flag)
            {
                x = UnityEngine.Random.Range(m_minPoint.x, 0f);
            }
            else
            {
                x = UnityEngine.Random.Range(0f, m_maxPoint.x);
            }
            y = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);
            return new Vector3(x, y, item.transform.localPosition.z);
        }

        /// <summary>
        /// Draws a float in [min, max] until it is not already in m_listIndex, then records it, so
        /// repeated calls between resets never return the same value.
        /// </summary>
        private float RandomZ(float min, float max)
        {
            float z = -1f;
            do
            {
                z = UnityEngine.Random.Range(min, max);
            } while (m_listIndex.Contains(z));
            m_listIndex.Add(z);
            return z;
        }

        /// <summary>
        /// Places a crystal only for even j, so count 5 gives crystals at j = 0, 2 and 4. Each
        /// crystal goes at the lower-left bound in double mode or at the origin otherwise, with
        /// half scale and a random rotation.
        /// </summary>
        private void BuildCristal(int count, GameObject cristalObj, Transform parent, bool isDouble)
        {
            for (int j = 0; j < count; j++)
            {
                if (j % 2 == 0)
                {
                    var cristal = GameObject.Instantiate(cristalObj, parent).GetComponent<HO_Element>();
                    cristal.Initialize(m_getCristal.Invoke(), ElementType.Cristal, BoxType.none);
                    // Adds j × 2 to the used-depth list, so later RandomZ calls cannot return that
                    // value.
                    m_listIndex.Add(j * 2);
                    float rotation = UnityEngine.Random.Range(0, 361);
                    if (isDouble)
                    {
                        cristal.transform.localPosition = new Vector3(m_minPoint.x, m_minPoint.y, RandomZ(-0.1f, -30f));
                    }
                    else
                    {
                        cristal.transform.localPosition = new Vector3(0f, 0f, RandomZ(-0.1f, -30f));
                    }
                    cristal.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
                    cristal.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }
        }

        /// <summary>
        /// Places count copies of the prefab at random points inset 1 unit from each screen edge
        /// (screen min (-5,-3) and max (5,3) give x in [-4,4], y in [-2,2]). All of them share
        /// depth z + m_stepZ.
        /// </summary>
        private void BuildBombs(Sprite texture, GameObject obj, Transform parent, ElementType type, int count, float z, bool isDrag, Vector3 scale)
        {
            for (int i = 0; i < count; i++)
            {
                var bomb1 = Object.Instantiate(obj, parent).GetComponent<HO_Element>();
                bomb1.Initialize(texture, type, BoxType.none, isDrag);
                var position = new Vector3(Random.Range(ApplicationContainer.Instance.ScrenMinPoint.x+ 1f, ApplicationContainer.Instance.ScrenMaxPoint.x- 1f), Random.Range(ApplicationContainer.Instance.ScrenMinPoint.y+1f, ApplicationContainer.Instance.ScrenMaxPoint.y-1f), z + m_stepZ);
                bomb1.transform.localPosition = position;
                bomb1.transform.localScale = scale;
            }
        }

        private void BuildLeaves(LeavesHO leavsObj, Transform parent, List<Vector2> listPos, int count, float z, Vector3 scale, List<LeavesHO> listLeavs)
        {
            // Grid points are appended, so leaf j uses listPos[j] including any entries already in
            // the list; count must not exceed the resulting number of entries.
            BuildGridForLeaves(listPos);
            for (int j = 0; j < count; j++)
            {
                var leav = GameObject.Instantiate(leavsObj, parent).GetComponent<LeavesHO>();
                leav.Initialize(null, ElementType.List, true);
                var position = new Vector3(listPos[j].x, listPos[j].y, z + j * m_stepZ);
                leav.transform.localPosition = position;
                float rotation = UnityEngine.Random.Range(0, 361);
                leav.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
                leav.transform.localScale = scale;
                listLeavs.Add(leav);
            }
        }

        /// <summary>
        /// Adds the centers of a 4-column grid of screen cells, with 3 - m_leavesShift rows
        /// starting at row m_leavesShift. Example: width 12, height 9, min (-6,-4.5), shift 0 gives
        /// x at -4.5, -1.5, 1.5, 4.5 and y at -3, 0, 3 (12 points); shift 1 drops the bottom row,
        /// giving 8 points.
        /// </summary>
        private void BuildGridForLeaves(List<Vector2> listPos)
        {
            var widhtShif = (ApplicationContainer.Instance.Width / 4f);
            var heightShif = (ApplicationContainer.Instance.Height / 3f);
            var point = new Vector2(ApplicationContainer.Instance.ScrenMinPoint.x + widhtShif / 2f, ApplicationContainer.Instance.ScrenMinPoint.y + (heightShif * (m_leavesShift + 0.5f)));
            for (int i = 0; i < 3 - m_leavesShift; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    listPos.Add(new Vector2(point.x + widhtShif * j, point.y));
                }
                point = new Vector2(point.x, point.y + heightShif);
            }
        }

        #endregion
    }
}
