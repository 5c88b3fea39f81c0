/*
 * Slime tile drawn from four quarter and four angle renderers, filled from an eight-sprite list.
 * Initialize skips MatchThreeTile.Initialize, sets Priority from a GlobalConst constant and
 * subscribes to the destroy event itself. Clicks only write a log line, so nothing here handles
 * the erase tool on click. DestroyQuarters clears the pieces and unsubscribes without removing the
 * object.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileSlime : MatchThreeTile
    {
        [SerializeField] private SpriteRenderer m_quarter1;
        [SerializeField] private SpriteRenderer m_quarter2;
        [SerializeField] private SpriteRenderer m_quarter3;
        [SerializeField] private SpriteRenderer m_quarter4;

        [SerializeField] private SpriteRenderer m_angle1;
        [SerializeField] private SpriteRenderer m_angle2;
        [SerializeField] private SpriteRenderer m_angle3;
        [SerializeField] private SpriteRenderer m_angle4;

        /// <summary>
        /// Indices pair up: 0 and 1 fill quarter1 and angle1, 2 and 3 fill quarter2 and angle2, and
        /// so on up to 6 and 7. A shorter list throws.
        /// </summary>
        public void Initialize(List<Sprite> spriteList)
        {
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_CLOUDS_PRIORITY;
            
            InitEvents();
        }

        public override void OnClick()
        {
            Debug.Log("click!");
        }

        public override void OnMouseEnter()
        {
            base.OnMouseEnter();
        }

        public override void OnMouseExit()
        {
            base.OnMouseExit();
        }

        public void DestroyQuarters()
        {
            m_quarter1.sprite = null;
            m_quarter2.sprite = null;
            m_quarter3.sprite = null;
            m_quarter4.sprite = null;
            m_angle1.sprite = null;
            m_angle2.sprite = null;
            m_angle3.sprite = null;
            m_angle4.sprite = null;
            UnInitEvents();
        }

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        /// <summary>
        /// Unity's destroy message goes through MatchThreeTile.OnDestroy, which calls Destroy to
        /// unsubscribe and remove the object.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
