/*
 * One card of a memory layer, which flips on click and talks to other cards only through the
 * global event holder. A click raises the input blocker, rotates the card face up and broadcasts
 * it as active. The card that is already face up compares Key values and then either flips both
 * cards back or plays the match animation on both and raises OnItemMatch for LevelMemory. Cards
 * remove their handlers before they are destroyed.
 */
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Memory
{
    public class MemoryItem : LevelItem
    {
        /// <summary>
        /// Pair id set by MemoryLayer, shared by the two cards of a pair in a layer. A value of -1
        /// means the card has not been dealt.
        /// </summary>
        private int m_key = -1;

        public int Key { get { return m_key; } }

        /// <summary>
        /// Subscribes first, so the card reacts to activations from the moment it has a sprite and
        /// key.
        /// </summary>
        public void Initialize(Sprite sprite, ElementType elementType, int key)
        {
            InitEvent();
            m_spriteRenderer.sprite = sprite;
            m_currentType = elementType;
            m_key = key;
        }

        /// <summary>
        /// Flips the card back over 0.4 s, then clears the active flag and lowers the blocker.
        /// </summary>
        public void UnActive()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_4");

            RotateTo(Vector3.zero, 0.4f, () =>
            {
                m_isActive = false;
                ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
            });
        }

        /// <summary>
        /// Grows by 0.5 on each axis, shrinks to zero, then lowers the blocker and destroys the
        /// card.
        /// </summary>
        public void MatchItem()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5f);
            var localScale = new Vector2(transform.localScale.x, transform.localScale.y);
            ScaleTo(localScale + new Vector2(0.5f, 0.5f), 0.4f, () => 
            {
                ScaleTo(Vector2.zero, 0.4f, () => 
                {
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
                    DestroyObg();
                });
            });
        }

        /// <summary>
        /// The blocker stays up during the 0.4 s flip, and the activation broadcast goes out only
        /// after the card is marked active.
        /// </summary>
        private void OnMouseDown()
        {
            ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
            if (!m_isActive)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("ho/activate_2");

                RotateTo(new Vector3(180f, 0, 0), 0.4f, () =>
                {
                    m_isActive = true;
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(false);
                    ApplicationContainer.Instance.EventHolder.OnItemActive(this);
                });
            }
            else
            {
                UnActive();
            }
        }

        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnItemActiveEvent += OnChavkActiveItem;
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += DestroyObg;
        }

        /// <summary>
        /// Every card hears each activation, but only a different card that is already face up acts
        /// on it. The pair is therefore judged once, by the card turned first.
        /// </summary>
        private void OnChavkActiveItem(LevelItem item)
        {
            if (item != this && m_isActive)
            {
                if (((MemoryItem)item).Key != m_key)
                {
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
                    UnActive();
                    ((MemoryItem)item).UnActive();
                }
                else
                {
                    ApplicationContainer.Instance.EventHolder.OnShowHidBlock(true);
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/pair_find_1");
                    MatchItem();
                    ((MemoryItem)item).MatchItem();
                    // Sent after both animations start. LevelMemory removes the two cards from its
                    // list and scores them.
                    ApplicationContainer.Instance.EventHolder.OnItemMatch(new List<MemoryItem> { (MemoryItem)item, this });
                }
            }
        }

        private void UnInitEvents()
        {
            if (ApplicationContainer.Instance != null)
            {
                ApplicationContainer.Instance.EventHolder.OnItemActiveEvent -= OnChavkActiveItem;
                ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= DestroyObg;
            }
        }

        /// <summary>
        /// Also handles OnDestroyItemEvent, which LevelMemory raises on restart to clear every
        /// card.
        /// </summary>
        private void DestroyObg()
        {
            UnInitEvents();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            if (this != null)
            {
                UnInitEvents();
            }
        }
    }
}
