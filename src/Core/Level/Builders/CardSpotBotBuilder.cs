/*
 * Builds the cards for a card mode played against a bot: a set of player cards, a bot set of the
 * same size and one central card, each filled with item objects. Card layouts come from the global
 * constants as strings of numbers, and each number selects a sprite from a pool picked per level
 * in BuildCardSpotBot. GenerateCardNumbers shares m_usedCardIndexes across all three sets, so no
 * layout is dealt twice. GenerateCards turns the dealt layouts into objects and records them in
 * itemsDictionary by number.
 */
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    public class CardSpotBotBuilder
    {
        /// <summary>
        /// One sprite per layout, in pick order. Layout numbers index this list.
        /// </summary>
        private List<Sprite>                        m_spritesPoolList;
        private List<int>                           m_usedSpriteIndexes;
        /// <summary>
        /// Layouts already dealt, shared by the player, bot and central calls.
        /// </summary>
        private List<int>                           m_usedCardIndexes;

        /// <summary>
        /// ItemsOnCard must be 6 or 8, since only those values pick a layout set. spritesPoolList
        /// needs at least as many sprites as there are layouts, or the distinct-pick loop never
        /// ends. Likewise, at least 2 * CardSpot + 1 layouts must exist for the three dealing
        /// calls.
        /// </summary>
        public void             BuildCardSpotBot(LevelModel levelModel, Dictionary<int, List<LevelItem>> itemsDictionary, CardsController cardsController, 
                                    ref List<Card> cardsList, ref List<Card> cardsListBot, ref List<Card> centralCard, GameObject cardObject, GameObject itemObject, List<Sprite> spritesPoolList)
        {
            List<List<int>> cardsData = null;

            if (levelModel.ItemsOnCard == 6)
                cardsData = GenerateCardElements(Singleton<ApplicationContainer>.Instance.GlobalConst.SIX_ITEMS_CARDS);
            if (levelModel.ItemsOnCard == 8)
                cardsData = GenerateCardElements(Singleton<ApplicationContainer>.Instance.GlobalConst.EIGHT_ITEMS_CARDS);

            int cardIndex = 0;

            m_usedSpriteIndexes  = new List<int>();
            m_usedCardIndexes    = new List<int>();

            m_spritesPoolList    = new List<Sprite>();

            // Draws distinct random sprites from the pool, one per layout.
            for (int i = 0; i < cardsData.Count; i++)
            {
                do
                    cardIndex = UnityEngine.Random.Range(0, spritesPoolList.Count);
                while(m_usedSpriteIndexes.Contains(cardIndex));

                m_usedSpriteIndexes.Add(cardIndex);
                m_spritesPoolList.Add(spritesPoolList[cardIndex]);
            }

            List<int> playerCardIndexes = GenerateCardNumbers(levelModel.CardSpot);
            List<int> botCardIndexes    = GenerateCardNumbers(levelModel.CardSpot);
            // The central card is dealt last, from the layouts left after both hands.
            List<int> cenralCardIndex   = GenerateCardNumbers(1);
            cardsList                   = GenerateCards(levelModel, itemsDictionary, playerCardIndexes, cardsData, cardsController, cardObject, itemObject);
            cardsListBot                = GenerateCards(levelModel, itemsDictionary, botCardIndexes, cardsData, cardsController, cardObject, itemObject);
            centralCard                 = GenerateCards(levelModel, itemsDictionary, cenralCardIndex, cardsData, cardsController, cardObject, itemObject);

            cardsController.Initialize(cardsList, 0, false, cardsListBot, centralCard[0]);
        }

        /// <summary>
        /// Turns each space-separated string into zero-based numbers, so "1 4 7" becomes 0, 3, 6. A
        /// token that fails to parse leaves temp at 0 and is stored as -1.
        /// </summary>
        private List<List<int>> GenerateCardElements(List<string> stringList)
        {
            char delimeter = ' ';
            string[] cardNumbersArray = null;
            int temp = 0;
            List <List<int>> listOfArrays = new List<List<int>>();

            for (int i = 0; i < stringList.Count; i++)
            {
                List<int> arrayNumbers = new List<int>();
                cardNumbersArray = stringList[i].Split(delimeter);

                foreach (string number in cardNumbersArray)
                {
                    int.TryParse(number, out temp);
                    arrayNumbers.Add(temp - 1);
                }

                listOfArrays.Add(arrayNumbers);
            }

            return listOfArrays;
        }
        /// <summary>
        /// Draws from 0 to m_spritesPoolList.Count - 1. That count equals the number of layouts, so
        /// each result indexes cardsData.
        /// </summary>
        private List<int> GenerateCardNumbers(int cardsNumber)
        {
            int cardNumber = 0;
            List<int> cardNumbers = new List<int>();

            for (int i = 0; i < cardsNumber; i++)
            {
                do
                    cardNumber = UnityEngine.Random.Range(0, m_spritesPoolList.Count);
                while (m_usedCardIndexes.Contains(cardNumber));

                m_usedCardIndexes.Add(cardNumber);
                cardNumbers.Add(cardNumber);
            }

            return cardNumbers;
        }

        /// <summary>
        /// Creates one card under the cards controller for each dealt layout, with one item for
        /// each number on that layout. KeyPair is set to that number, so equal numbers on different
        /// cards share a key and the same itemsDictionary list. If number 3 appears on a player
        /// card and on the central card, that list holds both items.
        /// </summary>
        private List<Card> GenerateCards(LevelModel levelModel, Dictionary<int, List<LevelItem>> itemsDictionary, List<int> cardsIndexes, List<List<int>> cardElementsData, CardsController cardsController, GameObject cardObject, GameObject itemObject)
        {
            List<Card> cardList = new List<Card>();
            List<HO_Element> cardHOElementsList = null;
            Card tempCard = null;

            for (int i = 0; i < cardsIndexes.Count; i++)
            {
                cardHOElementsList = new List<HO_Element>();
                tempCard = UnityEngine.Object.Instantiate(cardObject, cardsController.transform).GetComponent<Card>();

                for (int j = 0; j < cardElementsData[cardsIndexes[i]].Count; j++)
                {
                    HO_Element hoElement = UnityEngine.Object.Instantiate(itemObject, tempCard.transform).GetComponent<HO_Element>();
                    hoElement.Initialize(m_spritesPoolList[cardElementsData[cardsIndexes[i]][j]], ElementType.HoElement);

                    hoElement.KeyPair = cardElementsData[cardsIndexes[i]][j];

                    // On silhouette levels every card item is shown in black.
                    if (levelModel.Siluet > 0)
                        hoElement.SpriteRenderer.color = Color.black;

                    cardHOElementsList.Add(hoElement);

                    if (!itemsDictionary.ContainsKey(cardElementsData[cardsIndexes[i]][j]))
                        itemsDictionary.Add(cardElementsData[cardsIndexes[i]][j], new List<LevelItem>());
                    itemsDictionary[cardElementsData[cardsIndexes[i]][j]].Add(hoElement);
                }

                cardList.Add(tempCard);
                // The card receives its item list only after all of its items have been created.
                tempCard.GetItems(cardHOElementsList);
            }

            return cardList;
        }
    }
}
