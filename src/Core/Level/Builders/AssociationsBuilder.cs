/*
 * Spawns the items of a level: groups of two linked items, single fake items, bombs and leaves,
 * each at a random position within screen bounds taken from the application container. Build is
 * the entry point. It stores the sprite delegates and spawn bounds in fields, then calls
 * BuildItems twice, first for the linked groups and then for the fakes, before building the
 * optional bombs and leaves. Group placement goes through RandomPos and RandomAndCheckPos, which
 * share m_indexRectangle so that consecutive items land in different screen quadrants. Depth is
 * laid out in m_stepZ steps, giving each group and layer its own z range.
 */
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class AssociationsBuilder
    {
        /// <summary>
        /// Called with true for a fake item, which uses entry 0 of the result. Called with false
        /// for a linked group, which uses entries 0, 1 and 2.
        /// </summary>
        private Func<bool, List<Sprite>>                           m_getSprite = null;
        private Func<List<Sprite>>                                 m_getSpriteHalves   = null;
        private Func<Sprite>                                       m_getCristal        = null;

        private List<float>                                        m_listIndex           = null;

        /// <summary>
        /// Spawn bounds. Build raises m_minPoint 2 units above the screen minimum, keeping the
        /// lowest 2 units free of group and fake items.
        /// </summary>
        private Vector2                                            m_minPoint            = Vector2.zero;
        private Vector2                                            m_maxPoint            = Vector2.zero;

        private bool                                               m_isStaying           = false;

        private List<KeyValuePair<BoxType, int>>                   m_boxes               = new List<KeyValuePair<BoxType, int>>();

        private Sprite                                             m_bombs               = null;

        private LevelHOPanel                                       m_panel1              = null;
        private LevelHOPanel                                       m_panel2              = null;

        /// <summary>
        /// Negative depth step, so each later item or layer gets a lower z than the one before.
        /// </summary>
        private float                                              m_stepZ               = -0.4f;

        private Vector3                                            m_scale               = new Vector3(0.7f, 0.7f, 1f);

        /// <summary>
        /// Quadrant used by the last RandomPos call: 0 down-left, 1 down-right, 2 up-left, 3
        /// up-right. It starts at 0, so the first placement never lands in quadrant 0.
        /// </summary>
        private int                                                m_indexRectangle      = 0;

        private bool                                               m_isColor             = false;

        private bool                                               m_hasBoxes            = false;

        /// <summary>
        /// Builds in a fixed order, and the z offsets depend on it. Fakes run from 0 in m_stepZ
        /// steps, and linked groups start at FakeCount * m_stepZ. With FakeCount 5 and PairCount 3,
        /// the fakes sit at 0 to -1.6 and group 0 at -2.4 and -2.3, each added to the prefab's own
        /// z.
        /// </summary>
        public void                                                Build(LevelModel levelModel, GameObject itemObject, Transform parent, Dictionary<int, List<LevelItem>> pairs, 
                                                                    Dictionary<int, List<LevelItem>> fakeItemsDictionary, Func<bool, List<Sprite>> getSprite, Func<Sprite> getCristal, Dictionary<int, Sprite> sprites, LeavesHO leaves = null, 
                                                                    Sprite bomb = null, List<Vector2> listPos = null, List<LeavesHO> listLeavs = null, List<Sprite> fakeSpritesForAssociations = null)
        {
            m_getSprite       = getSprite;
            m_getCristal      = getCristal;
            m_bombs           = bomb;
            m_isStaying       = levelModel.IsStaying;

            Vector3 fakeScale = Vector3.one;

            bool hasSiluet     = levelModel.Siluet > 0 ? true : false;

            m_maxPoint         = Singleton<ApplicationContainer>.Instance.ScrenMaxPoint;
            m_minPoint         = Singleton<ApplicationContainer>.Instance.ScrenMinPoint + new Vector2(0, 2);

            BuildItems(levelModel.PairCount,    itemObject, parent, fakeScale,  pairs,             sprites, 2, levelModel.FakeCount * m_stepZ, levelModel.IsRotate);
            BuildItems(levelModel.FakeCount,    itemObject, parent, fakeScale,  fakeItemsDictionary,  null, 1, 0, levelModel.IsRotate);
            
            // Bombs get one depth. With the same counts this is 8 * -0.4 + 1.6 = -1.6, and
            // BuildBombs adds one more step, so every bomb sits at -2.0.
            if (levelModel.CountOfBombs > 0)
                BuildBombs(m_bombs, itemObject, parent, ElementType.Bomb, levelModel.CountOfBombs, ((levelModel.FakeCount + levelModel.PairCount) * m_stepZ) - (m_stepZ * 4f), false, new Vector3(0.7f, 0.7f));
            
            // Leaves take the lowest z range. For the same counts the first leaf is at (5 + 3 * 2)
            // * -0.4 - 0.4 = -4.8, and each further leaf is one step lower.
            if (levelModel.CountOfLeaves > 0)
                BuildLeaves(leaves, parent, listPos, levelModel.CountOfLeaves, ((levelModel.FakeCount + levelModel.PairCount * 2)  * m_stepZ) + m_stepZ, new Vector3(0.9f, 0.9f, 1f), listLeavs);
            }


        /// <summary>
        /// Creates itemCount groups under keys 0 to itemCount - 1 in pairs, so pairs must not
        /// already hold those keys or Dictionary.Add throws. With matchItemsCount 1 it makes one
        /// fake per key at a uniform random spot. With 2 it makes two items sharing KeyPair i, and
        /// stores the group's third sprite in sprites under i without spawning it.
        /// </summary>
        private void                                               BuildItems(int itemCount, GameObject itemObject, Transform parent, 
                                                                    Vector3 scale, Dictionary<int, List<LevelItem>> pairs, Dictionary<int, Sprite> sprites, int matchItemsCount = 1, float startZ = 0, bool isRotate = false)
        {
            // These survive across groups. At the end of each group prevItem holds that group's
            // first item, so the next group's first item is kept away from it.
            HO_Element prevItem = null;
            HO_Element nextItem = null;

            for (int i = 0; i < itemCount; i++)
            {
                float posZ = 0;
                if (matchItemsCount == 1)
                {
                    List<Sprite> pair = m_getSprite(true);
                    pairs.Add(i, new List<LevelItem>());

                    HO_Element itemFake = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                    itemFake.Initialize(pair[0], ElementType.HoElement, BoxType.none, false, false);
                    itemFake.transform.localScale = scale;

                    float startRotation = 0;

                    // The integer overload of Random.Range, so the angle is a whole degree from 0
                    // to 359.
                    if (isRotate)
                        startRotation = (UnityEngine.Random.Range(0, 360));

                    float posX = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x);
                    float posY = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);

                    // Each fake key adds another m_stepZ, so no two fakes share a depth.
                    itemFake.transform.localPosition = new Vector3(posX, posY, itemFake.transform.localPosition.z + startZ + (m_stepZ * i));
                    itemFake.transform.rotation      = Quaternion.Euler(new Vector3(0, 0, startRotation));

                    pairs[i].Add(itemFake);
                    // -1 marks a fake, distinct from every group key, which starts at 0.
                    itemFake.KeyPair = -1;
                }
                else
                {
                    List<Sprite> pair = m_getSprite(false);
                    pairs.Add(i, new List<LevelItem>());

                    // Runs j = 0, 1 and 2 for matchItemsCount 2. Only j 0 and 1 become objects.
                    for (int j = 0; j < (matchItemsCount + 1); j++)
                    {
                        if (j == 2)
                        {
                            sprites.Add(i, pair[2]);
                            continue;
                        }

                        HO_Element item = UnityEngine.Object.Instantiate(itemObject, parent).GetComponent<HO_Element>();
                        item.Initialize(pair[j], ElementType.HoElement, BoxType.none, false, false);
                        item.transform.localScale = scale;

                        float startRotation = 0;

                        if (isRotate)
                            startRotation = (UnityEngine.Random.Range(0, 360));


                        Vector3 pos = Vector3.zero;
                        if (j > 1 && nextItem != null)
                        {
                            List<LevelItem> items = new List<LevelItem>();
                            items.Add(prevItem); items.Add(nextItem);

                            pos = RandomPos(items);
                        }
                        else
                        {
                            // The group's first item is placed at least 2 units from the previous
                            // group's first item and then becomes prevItem. The second item is
                            // then placed at least 2 units from its partner.
                            pos = RandomPos(prevItem);
                            if (j == 1)
                                nextItem = item;
                            else
                                prevItem = item;
                        }


                        // posZ is -0.4 for j 0 and -0.3 for j 1, so the two items of a group sit
                        // at different depths.
                        posZ = m_stepZ + (j / 10f);

                        item.transform.localPosition = new Vector3(pos.x, pos.y, item.transform.localPosition.z + startZ + (m_stepZ * i) + posZ);
                        item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, startRotation));


                        pairs[i].Add(item);
                        // Both items of a group get KeyPair i, the same key that holds the group
                        // in pairs and its third sprite in sprites.
                        item.KeyPair = i;
                    }
                }
            }
        }
        /// <summary>
        /// Picks a quadrant different from the last one, then samples inside it until the point is
        /// at least 2 units from item in x and y. With no item, the first sample is kept.
        /// BuildItems uses only x and y of the result.
        /// </summary>
        private Vector3                                            RandomPos(LevelItem item)
        {
            int i = -1;
            // The integer Range(0, 4) yields 0 to 3. The loop redraws until the result differs
            // from the previous quadrant.
            do
                i = UnityEngine.Random.Range(0, 4);
            while(i == m_indexRectangle);

            m_indexRectangle = i;

            Vector3 pos = RandomAndCheckPos(m_indexRectangle);

            if (item == null)
                return pos;

            while (Vector2.Distance(new Vector2(item.transform.localPosition.x, item.transform.localPosition.y), new Vector2(pos.x, pos.y)) < 2f)
                pos = RandomAndCheckPos(m_indexRectangle);

            return pos;
        }
        /// <summary>
        /// Uses the same quadrant rotation, but a sample is rejected only while it is within 3
        /// units of both items. A point near just one of them is accepted.
        /// </summary>
        private Vector3                                            RandomPos(List<LevelItem> items)
        {
            int i = -1;
            do
                i = UnityEngine.Random.Range(0, 4);
            while(i == m_indexRectangle);

            m_indexRectangle = i;

            Vector3 pos = RandomAndCheckPos(m_indexRectangle);

            if (items == null)
                return pos;

            while (Vector2.Distance(new Vector2(items[0].transform.localPosition.x, items[0].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f &&
                    Vector2.Distance(new Vector2(items[1].transform.localPosition.x, items[1].transform.localPosition.y), new Vector2(pos.x, pos.y)) < 3f)
                pos = RandomAndCheckPos(m_indexRectangle);

            return pos;
        }

        /// <summary>
        /// Samples a point in the quadrant named by m_indexRectangle. The quadrants split at half
        /// of m_maxPoint, not at the midpoint of the bounds. With x bounds -8 and 8, the left band
        /// is -8 to 4 and the right band is 4 to 8.
        /// </summary>
        private Vector3                                            RandomAndCheckPos(int index)
        {
            float posX = 0;
            float posY = 0;

            //Down-Left
            if (m_indexRectangle == 0)
            {
                posX = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x / 2);
                posY = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2);
            }

            //Down-Right
            if (m_indexRectangle == 1)
            {
                posX = UnityEngine.Random.Range(m_maxPoint.x / 2, m_maxPoint.x);
                posY = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y / 2);
            }

            //Up-Left
            if (m_indexRectangle == 2)
            {
                posX = UnityEngine.Random.Range(m_minPoint.x, m_maxPoint.x / 2);
                posY = UnityEngine.Random.Range(m_maxPoint.y / 2, m_maxPoint.y);
            }

            //Up-Right
            if (m_indexRectangle == 3)
            {
                posX = UnityEngine.Random.Range(m_maxPoint.x / 2, m_maxPoint.x);
                posY = UnityEngine.Random.Range(m_maxPoint.y / 2, m_maxPoint.y);
            }

            return new Vector3(posX, posY , -1f);
        }
        /// <summary>
        /// Places a point in the left half (min x to 0) when flag is false, or the right half (0 to
        /// max x) when true, over the full height, keeping item's current z.
        /// </summary>
        private Vector3                                            RandomPos(HO_Element item, bool flag)
        {
            float posX = 0;
            float posY = 0;

            if (!flag)
                posX = UnityEngine.Random.Range(m_minPoint.x, 0);
            else
                posX = UnityEngine.Random.Range(0, m_maxPoint.x);

            posY = UnityEngine.Random.Range(m_minPoint.y, m_maxPoint.y);


            return new Vector3(posX, posY, item.transform.localPosition.z);
        }
        private float                                              RandomZ(float min, float max)
        {
            float i = -1;
            do
                i = UnityEngine.Random.Range(min, max);
            while (m_listIndex.Contains(i));

            m_listIndex.Add(i);

            return i;
        }

        private void                                               BuildCristal(int count, GameObject cristalObj, Transform parent, bool isDouble)
        {
            for (int i = 0; i < count; i += 2)
            {
                HO_Element item = UnityEngine.Object.Instantiate(cristalObj, parent).GetComponent<HO_Element>();
                item.Initialize(m_getCristal(), ElementType.Cristal, BoxType.none, false, false);

                m_listIndex.Add(i * 2);

                float randomRotation = (UnityEngine.Random.Range(0, 361));

                if (isDouble)
                    item.transform.localPosition = new Vector3(m_minPoint.x, m_minPoint.y, RandomZ(-0.1f, -30f));
                else
                    item.transform.localPosition = new Vector3(0, 0, RandomZ(-0.1f, -30f));

                item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomRotation));
                item.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            }
        }
        /// <summary>
        /// Places count copies at uniform random points inset 1 unit from the raw screen bounds.
        /// Unlike group items, they can fall in the 2-unit strip above the minimum that m_minPoint
        /// leaves out. All of them share depth z + m_stepZ.
        /// </summary>
        private void                                               BuildBombs(Sprite texture, GameObject obj, Transform parent, ElementType type, int count, float z, bool isDrag, Vector3 scale)
        {
            for (int i = 0; i < count; i++)
            {
                HO_Element item = UnityEngine.Object.Instantiate(obj, parent).GetComponent<HO_Element>();
                item.Initialize(texture, type, BoxType.none, isDrag, false);

                Vector3 pos = new Vector3(UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + 1f, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.x - 1f), UnityEngine.Random.Range(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + 1f, Singleton<ApplicationContainer>.Instance.ScrenMaxPoint.y - 1f), z + m_stepZ);
                item.transform.localPosition = pos;
                item.transform.localScale = scale;
            }
        }
        /// <summary>
        /// Appends eight grid points to listPos and reads listPos from index 0, so count must not
        /// exceed the number of positions in listPos. Each leaf sits one m_stepZ lower than the
        /// previous one, gets a whole-degree turn from 0 to 360, and is added to listLeavs for the
        /// caller.
        /// </summary>
        private void                                               BuildLeaves(LeavesHO leavsObj, Transform parent, List<Vector2> listPos, int count, float z, Vector3 scale, List<LeavesHO> listLeavs)
        {
            BuildGridForLeaves(listPos);

            for (int i = 0; i < count; i++)
            {
                LeavesHO item = UnityEngine.Object.Instantiate(leavsObj, parent).GetComponent<LeavesHO>();
                item.Initialize(null, ElementType.List, true);

                Vector3 pos = new Vector3(listPos[i].x, listPos[i].y, z + (i * m_stepZ));
                item.transform.localPosition = pos;

                float randomRotation = (UnityEngine.Random.Range(0, 361));
                item.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomRotation));

                item.transform.localScale = scale;
                listLeavs.Add(item);
            }
        }

        /// <summary>
        /// Divides the screen into 4 columns and 3 rows and adds the centres of the middle and top
        /// rows, left to right. For Width 16 and Height 9 the cells are 4 by 3. The points lie at
        /// min x + 2, 6, 10 and 14, first at y = min y + 4.5 and then at y = min y + 7.5.
        /// </summary>
        private void                                               BuildGridForLeaves(List<Vector2> listPos)
        {
            float gridX = (Singleton<ApplicationContainer>.Instance.Width / 4f);
            float gridY = (Singleton<ApplicationContainer>.Instance.Height / 3f);

            Vector2 startPos = new Vector2(Singleton<ApplicationContainer>.Instance.ScrenMinPoint.x + (gridX / 2), Singleton<ApplicationContainer>.Instance.ScrenMinPoint.y + (gridY / 2) * 3);

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                    listPos.Add(new Vector2(startPos.x + (gridX * j), startPos.y));

                startPos = new Vector2(startPos.x, startPos.y + gridY);
            }
        }
    }
}
