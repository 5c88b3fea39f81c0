/*
 * Shuffles a card's hidden-object elements, gives each a random right-angle rotation, and lays
 * them out in a fixed pattern that supports six or eight elements. The card keeps a reference to
 * the list it was given and then switches availability for the player or the bot on every element.
 */
using Assets.Scripts.Core.Level.HO;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class Card : MonoBehaviour
    {
        private List<HO_Element> m_cardItems;
        public List<HO_Element> CardItems => m_cardItems;

        /// <summary>
        /// Shuffles the caller's list in place and keeps that same list. Only counts of 6 or 8
        /// receive a position and scale.
        /// </summary>
        public void GetItems(List<HO_Element> cardItems)
        {
            m_cardItems = cardItems;
            int index = 0;
            HO_Element temp = null;
            for (int i = 0; i < cardItems.Count; i++)
            {
                // Each position swaps with a random index anywhere in the list.
                index = UnityEngine.Random.Range(0, cardItems.Count);
                temp = cardItems[i];
                cardItems[i] = cardItems[index];
                cardItems[index] = temp;
            }

            for (int i = 0; i < cardItems.Count; i++)
            {
                float rotate = UnityEngine.Random.Range(0, 4) * 90f;
                cardItems[i].transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0.0f, 0.0f, rotate));

                // Scale divides by the sprite's larger pixel side, so differently sized sprites
                // come out at a similar size.
                float max = Mathf.Max(cardItems[i].SpriteRenderer.sprite.rect.width, cardItems[i].SpriteRenderer.sprite.rect.height);

                if (cardItems.Count == 6)
                {
                    // The combinations of i%2 and i%3 give six distinct slots: x is ±1.4 and y is
                    // 2.8, 0 or -2.8. Each later item sits 0.1 closer in z.
                    cardItems[i].transform.localPosition = new Vector3((0.5f - i % 2) * 2.8f, (1f - i % 3) * 2.8f, -0.1f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 260 / max;
                }

                if (cardItems.Count == 8)
                {
                    // Adding i/4 flips the column for items 4 to 7, which fills the other half of
                    // a 2 by 4 grid.
                    cardItems[i].transform.localPosition =
                        new Vector3((0.5f - (i + i / 4) % 2) * 2.5f, (1.5f - i % 4) * 2.2f, -0.1f * (i + 1));
                    cardItems[i].transform.localScale = Vector3.one * 210 / max;
                }
            }
        }

        /// <summary>
        /// Requires GetItems to have been called first.
        /// </summary>
        public void SetCardAvailableForPlayer(bool isAvailableForPlayer)
        {
            foreach (HO_Element cardItem in m_cardItems)
            {
                cardItem.IsAvailableForPlayer = isAvailableForPlayer;
            }
        }

        public void SetCardAvailableForBot(bool isAvailableForBot)
        {
            foreach (HO_Element cardItem in m_cardItems)
            {
                cardItem.IsAvailableForBot = isAvailableForBot;
            }
        }
    }
}
