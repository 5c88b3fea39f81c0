/*
 * Ore tile built from a main sprite plus eight renderers, four quarters and four angles, all
 * filled from an eight-sprite list. Initialize can skip the main sprite and the angles, sets the
 * ore priority, and subscribes to the destroy event without calling MatchThreeTile.Initialize.
 * StartMoving rebuilds all eight pieces from OnGenerateSquareTile, and DestroyQuarters blanks them
 * and unsubscribes.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileOre : MatchThreeTile
    {
        [SerializeField] private SpriteRenderer m_quarter1;
        [SerializeField] private SpriteRenderer m_quarter2;
        [SerializeField] private SpriteRenderer m_quarter3;
        [SerializeField] private SpriteRenderer m_quarter4;

        [SerializeField] private SpriteRenderer m_angle1;
        [SerializeField] private SpriteRenderer m_angle2;
        [SerializeField] private SpriteRenderer m_angle3;
        [SerializeField] private SpriteRenderer m_angle4;

        public void Initialize(List<Sprite> spriteList, Sprite oreSprite, bool loadSprite = true, bool needAngles = true)
        {
            // With loadSprite false the main renderer keeps whatever sprite it already shows.
            if (loadSprite)
            {
                m_spriteRenderer.sprite = oreSprite;
            }

            // Even indices feed the quarters, so 0, 2, 4 and 6 go to quarters 1 to 4. When
            // needAngles is false only indices 0 to 6 are read, so seven entries are enough.
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            // Skipping the angles leaves the angle renderers with their previous sprites.
            if (needAngles)
            {
                m_angle1.sprite = spriteList[1];
                m_angle2.sprite = spriteList[3];
                m_angle3.sprite = spriteList[5];
                m_angle4.sprite = spriteList[7];
            }

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ORE_PRIORITY;

            InitEvents();
        }

        public override void OnClick()
        {
            base.OnClick();
            if (IsReadyForErase)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("m3/use_hint");
                ApplicationContainer.Instance.AudioController.PlaySound("m3/hint_chips_kill");
                ApplicationContainer.Instance.EventHolder.OnEraseDeactivate();
                ApplicationContainer.Instance.EventHolder.OnEraseCell(CurrentCell);
            }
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
            // The tile object remains, but destroy events stop reaching it.
            UnInitEvents();
        }

        public void StartMoving()
        {
            // Asks the event holder for a fresh "Ore" sprite list for the current match-three
            // type. It always sets all eight pieces, angles included, regardless of the needAngles
            // choice made in Initialize. Priority and the event subscription are left untouched.
            List<Sprite> spriteList = ApplicationContainer.Instance.EventHolder.OnGenerateSquareTile("Ore", CurrentMatchThreeType);
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];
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
