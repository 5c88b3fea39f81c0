/*
 * Highlights a set of scene objects for a tutorial step by shifting them along z, can place an
 * arrow next to each one, and later reverses the shift. ShowTutorial stores the object array and
 * the z offset. It subtracts the offset from each object's z and adds it back to any child named
 * angle_1 to angle_4, so those children keep their world depth. CloseTutorial undoes both shifts
 * with the same stored offset, then destroys this overlay. The index overload also turns off the
 * colliders of the listed objects and CloseTutorial turns them back on, so the array and index
 * list must stay the same between the two calls.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class Tutorial : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_panel;

        [SerializeField]
        private GameObject m_arrow;

        private bool m_isActive = false;
        /// <summary>
        /// Objects from the last show call. CloseTutorial reads this array to restore their
        /// positions and, together with m_currentIndexes, to find the objects whose colliders were
        /// switched off.
        /// </summary>
        private GameObject[] m_curentOng;

        private List<int> m_currentIndexes;
        /// <summary>
        /// Kept so that close undoes exactly the shift that show applied. With Z = 200, an object
        /// at z 0 moves to -200 on show and back to 0 on close.
        /// </summary>
        private float m_zOffset;

        public void ShowTutorial(GameObject[] objects, float z, bool isArrow)
        {
            m_zOffset = z;
            m_curentOng = objects;
            m_isActive = true;
            // The offset and array are recorded even when there are no objects, so a text-only
            // step returns here with nothing moved, and CloseTutorial then has nothing to restore.
            if (objects == null)
            {
                return;
            }

            foreach (GameObject ong in objects)
            {
                ong.transform.position -= new Vector3(0, 0, m_zOffset);
                if (isArrow)
                {
                    var arrow = Instantiate(m_arrow, this.transform);
                    // Objects below y = 0 get the arrow 2 units above them, rotated -90 degrees
                    // about z. Objects at or above y = 0 get it 2 units below, rotated +90. Each
                    // arrow is a child of this overlay, so the Destroy in CloseTutorial removes
                    // it.
                    if (ong.transform.position.y < 0)
                    {
                        arrow.transform.position = ong.transform.position + new Vector3(0, 2, 0);
                        arrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                    }
                    else
                    {
                        arrow.transform.position = ong.transform.position - new Vector3(0, 2, 0);
                        arrow.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                    }
                }

                // The child moved with its parent, so adding the offset back returns its world z
                // to where it started. Example: parent and child at z 0 both go to -200, then the
                // child returns to 0. A missing child is skipped.
                if (ong.transform.Find("angle_1") != null)
                {
                    ong.transform.Find("angle_1").transform.position += new Vector3(0, 0, m_zOffset);
                }

                if (ong.transform.Find("angle_2") != null)
                {
                    ong.transform.Find("angle_2").transform.position += new Vector3(0, 0, m_zOffset);
                }

                if (ong.transform.Find("angle_3") != null)
                {
                    ong.transform.Find("angle_3").transform.position += new Vector3(0, 0, m_zOffset);
                }

                if (ong.transform.Find("angle_4") != null)
                {
                    ong.transform.Find("angle_4").transform.position += new Vector3(0, 0, m_zOffset);
                }
            }
           
        }

        public void ShowTutorial(GameObject[] objects, float z, List<int> indexes)
        {
            m_currentIndexes = indexes;
            // The base overload sets m_curentOng, and the loop below indexes into it, so this call
            // must come first. Arrows are always off in this mode.
            ShowTutorial(objects, z, false);
            foreach (var index in m_currentIndexes)
            {
                var item = m_curentOng[index].GetComponent<LevelItem>();
                // A LevelItem with a sprite renderer switches its own box collider. Any other
                // object falls back to its PolygonCollider2D, if it has one.
                if (item != null && item.SpriteRenderer != null)
                {
                    item.SwitchBoxCollider(false);
                }
                else
                {
                    var poligon = m_curentOng[index].GetComponent<PolygonCollider2D>();
                    if (poligon != null)
                    {
                        poligon.enabled = false;
                    }
                }
            }
        }

        public void CloseTutorial()
        {
            if (m_curentOng != null)
            {
                foreach (GameObject ong in m_curentOng)
                {
                    if (ong != null)
                    {
                        ong.transform.position += new Vector3(0, 0, m_zOffset);
                    }
                    // A missing corner child throws here. The catch ends the corner restore for
                    // that object only, and the loop moves on to the next object.
                    try
                    {

                        ong.transform.Find("angle_1").transform.position -= new Vector3(0, 0, m_zOffset);
                        ong.transform.Find("angle_2").transform.position -= new Vector3(0, 0, m_zOffset);
                        ong.transform.Find("angle_3").transform.position -= new Vector3(0, 0, m_zOffset);
                        ong.transform.Find("angle_4").transform.position -= new Vector3(0, 0, m_zOffset);
                    }
                    catch { }
                }
            }

            if (m_currentIndexes != null && m_currentIndexes.Count > 0)
            {
                // Uses the same indexes and array as the show call, and turns each collider back
                // on through the same LevelItem-or-polygon choice.
                foreach (var index in m_currentIndexes)
                {
                    var item = m_curentOng[index].GetComponent<LevelItem>();
                    if (item != null && item.SpriteRenderer != null)
                    {
                        item.SwitchBoxCollider(true);
                    }
                    else
                    {
                        var poligon = m_curentOng[index].GetComponent<PolygonCollider2D>();
                        if (poligon != null)
                        {
                            poligon.enabled = true;
                        }
                    }
                }
            }
            m_isActive = false;
            // Destroying the overlay also removes every arrow created as its child.
            Destroy(gameObject);
        }
    }
}
