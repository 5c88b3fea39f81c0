/*
 * Clouds tile drawn from eight sprite renderers, four quarters and four angles, which are filled
 * from an eight-sprite list. Its Initialize takes that list instead of one sprite and does not
 * call MatchThreeTile.Initialize, so it subscribes to the destroy event itself. DestroyQuarters
 * blanks the pieces and unsubscribes while leaving the game object in place; clicks only log.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileClouds : MatchThreeTile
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
        /// The list needs at least eight entries: even indices 0, 2, 4 and 6 go to quarters 1 to 4,
        /// and odd indices 1, 3, 5 and 7 go to angles 1 to 4, so index 5 lands on m_angle3.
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
            // After this the destroy event no longer reaches the tile, though the tile stays in
            // the scene.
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

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
