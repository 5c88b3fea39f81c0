/*
 * Builds a grid of pipe pieces from a level's text rows, one cell string per piece, and fills the
 * caller's lists with the created items. Each cell is decoded into a prefab index, a starting
 * rotation and an optional colour index. The piece is then positioned, initialised and rotated,
 * and sorted into the field, start and finish collections. The number of colour changes seen
 * during the scan is written to every item at the end. The row origin and colour counters are
 * instance fields that Build does not reset, so they carry over between calls on the same builder.
 */
using Assets.Scripts.Core.Level.Pepline;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class PeplineBuilder
    {
        private LevelModel m_currentLevelModel;
        private Vector3 m_startPos;
        private float m_shift;

        private List<float> m_angle;
        private int m_colorCount;
        private Color32 m_prevColor;

        private Func<Sprite> GetBack;
        public PeplineBuilder()
        {
            // Top-left cell position; each row moves down by m_shift and each column moves right
            // by it.
            m_startPos = new Vector3(-3.6f, 3.6f, -1f);
            m_shift = 1.2f;
            // Rotations as fractions of a full turn: 0, 180, 90 and 270 degrees.
            m_angle = new List<float> { 0.0f, 0.5f, 0.25f, 0.75f };
            m_prevColor = new Color32();
        }

        /// <summary>
        /// The lists and dictionary are filled in place; getBack supplies the sprite passed to each
        /// item's Initialize.
        /// </summary>
        public void Build(LevelModel levelModel, List<GameObject> pepletsObject, Transform transform, List<PeplineItem> fild,
            List<PeplineItem> startItem, Dictionary<PeplineItem, bool> finishItem, Func<Sprite> getBack)
        {
            m_currentLevelModel = levelModel;
            GetBack = getBack;
            BuildLevel(pepletsObject, transform, fild, startItem, finishItem);
        }
        private void BuildLevel(List<GameObject> pepletsObject, Transform transform, List<PeplineItem> fild,
            List<PeplineItem> startItem, Dictionary<PeplineItem, bool> finishItem)
        {
            string[] lines = null;
            int index = 0;
            for (int i = 0; i < m_currentLevelModel.ItemsPepline.Length; i++)
            {
                for (int j = 0; j < m_currentLevelModel.ItemsPepline[i].Length; j++)
                {
                    // Counts every cell, skipped ones included, so item names follow row-major
                    // grid order starting at 1.
                    index++;
                    int colorIndex = -1;
                    float pepline = -1;
                    // A cell such as "3.25:2" means prefab 3, a quarter-turn rotation and colour
                    // index 2; the colour part is optional.
                    lines = m_currentLevelModel.ItemsPepline[i][j].Split(':');
                    float.TryParse(lines[0], NumberStyles.Float, CultureInfo.InvariantCulture, out pepline);
                    // A negative value marks an empty cell, which gets no piece.
                    if (pepline < 0) continue;
                    if (lines.Length > 1)
                    {
                        int.TryParse(lines[1], out colorIndex);
                    }

                    int type = (int)pepline;

                    PeplineItem item = UnityEngine.Object.Instantiate(pepletsObject[type], transform).GetComponent<PeplineItem>();
                    if (colorIndex >= 0)
                    {
                        // Colours are compared as strings against the previous coloured cell, so
                        // m_colorCount grows only when the colour changes in scan order.
                        if (m_prevColor.ToString() != Singleton<ApplicationContainer>.Instance.GlobalConst.COLORS[colorIndex].ToString())
                        {
                            m_colorCount++;
                            m_prevColor = Singleton<ApplicationContainer>.Instance.GlobalConst.COLORS[colorIndex];
                        }
                    }

                    Color32 color = colorIndex >= 0 ? Singleton<ApplicationContainer>.Instance.GlobalConst.COLORS[colorIndex] : default(Color32);
                    // Goes through the enum name, so the prefab index must also be a defined
                    // PepletsType value.
                    PepletsType peplet = (PepletsType)Enum.Parse(typeof(PepletsType), Enum.GetName(typeof(PepletsType), type));

                    // For example, column 2 of the first row lands at x = -3.6 + 1.2 * 2 = -1.2.
                    item.transform.localPosition = new Vector3(m_startPos.x + m_shift * j, m_startPos.y, m_startPos.z);
                    item.Initialize(GetBack.Invoke(), peplet, color);
                    item.name = "item_" + index;
                    fild.Add(item);

                    if (item.IsStart)
                    {
                        startItem.Add(item);
                    }

                    if (item.IsFinish)
                    {
                        finishItem.Add(item, false);
                    }

                    int angle = -1;
                    float temp = pepline - type;
                    // Apart from type 0 and the second-to-last prefab, each piece gets a random
                    // rotation from the list that differs from the encoded one.
                    if (type != 0 && type != pepletsObject.Count - 2)
                    {
                        List<float> rand = new List<float>();
                        for (int k = 0; k < m_angle.Count; k++)
                        {
                            if (m_angle[k] != temp)
                            {
                                rand.Add(m_angle[k]);
                            }
                        }

                        int ind = UnityEngine.Random.Range(0, rand.Count);
                        temp = rand[ind];
                    }
                    // Converts the fraction to degrees, negated. For example, 0.25 gives -90
                    // around Z.
                    angle = (int)(360.0f * temp) * -1;

                    item.SetRotate(temp);
                    item.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, angle));
                }

                m_startPos = new Vector3(m_startPos.x, m_startPos.y - m_shift, m_startPos.z);
            }

            // Runs only after the whole grid is scanned, so every item gets the final
            // colour-change total.
            foreach (var item in fild)
            {
                item.ColorCount = m_colorCount;
            }
        }
    }
}
