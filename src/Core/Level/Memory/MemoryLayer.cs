/*
 * Holds the cards of one layer prefab and deals sprites to them in random pairs. LevelMemory
 * supplies the sprite source and the list that receives the dealt cards, and later toggles whether
 * this layer can be clicked.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Memory
{
    public class MemoryLayer : MonoBehaviour
    {
        [SerializeField]
        private List<MemoryItem> m_items;

        public List<MemoryItem> Items { get { return m_items; } }

        private Func<Sprite> m_getSprite;

        /// <summary>
        /// Slots already dealt. The list is never cleared, so a layer is dealt once.
        /// </summary>
        private List<int> m_usedIndexItem = new List<int>();

        public void Initialize(Func<Sprite> getSprite, List<MemoryItem> items)
        {
            m_getSprite = getSprite;
            InitEvent();
            SetSprite(items);
        }

        public void OnDestroy()
        {
            UnInitEvent();
            Destroy(gameObject);
        }

        private void SetSprite(List<MemoryItem> items)
        {
            // Each of the Count / 2 pairs gets one sprite and Key i on two random free slots. For
            // example, 12 cards give keys 0 to 5, and with an odd count one card is left undealt.
            for(int i = 0; i < m_items.Count / 2; i++)
            {
                var tempSprite = m_getSprite.Invoke();
                for(int j = 0; j < 2; j++)
                {
                    var ind = GetIndex();
                    m_items[ind].Initialize(tempSprite, ElementType.MemoryItem, i);
                    items.Add(m_items[ind]);
                }
            }
        }

        private int GetIndex()
        {
            int index = -1;

            if (m_items.Count > 0)
            {
                do
                {
                    index = UnityEngine.Random.Range(0, m_items.Count);
                } while (m_usedIndexItem.Contains(index));
                m_usedIndexItem.Add(index);
            }

            return index;
        }

        private void InitEvent()
        {
        }

        private void UnInitEvent()
        {
        }

        /// <summary>
        /// Enables or disables each card's BoxCollider, which decides whether its OnMouseDown
        /// fires. Every card needs that component.
        /// </summary>
        public void ActiveLayer(bool flag)
        {
            foreach(var item in m_items)
            {
                item.GetComponent<BoxCollider>().enabled = flag;
            }
        }
    }
}
