/*
 * Lays out a chain of cards on three fixed spots and moves it forward each time the event holder
 * reports a match. Initialize stores the lists, picks which steps open with a false card, hides
 * every card and subscribes to events; ShiftFirstCard or ShiftFirstCardBot must then be called to
 * show the first cards. OnMagicForCard launches a flying effect, hides the matched card and
 * advances the index, which in solo play ends the level when the chain runs out and in bot play
 * resumes the bot. The skip, block and hint handlers work on the same index and card fields, and
 * OnDestroy drops the subscriptions.
 */
using Assets.Scripts.System.Application;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Deals the cards of a card-spot level. Alone, the player sees two cards of the chain and
    /// finds the item they share; a false card shares none and must be skipped. Against the bot,
    /// each side matches its top card with the central card, which it then replaces.
    /// </summary>
    public class CardsController : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned for each match. When it is unassigned, no effect is shown, but the cards
        /// still advance.
        /// </summary>
        [SerializeField]
        private GameObject m_magicAnimation;

        /// <summary>
        /// Flight time in seconds. At zero or below, FlyMagic skips its loop and destroys the
        /// effect at once.
        /// </summary>
        [SerializeField]
        private float m_magicFlyTime = 0.5f;

        /// <summary>
        /// Local positions under this transform: the player's card goes left, the partner, false or
        /// bot card goes right, and the shared card goes in the centre.
        /// </summary>
        private readonly Vector3 m_leftPosition = new Vector3(-3.5f, 0f, 0f);
        private readonly Vector3 m_rightPosition = new Vector3(3.5f, 0f, 0f);
        private readonly Vector3 m_centralPosition = new Vector3(0f, 0f, 0f);

        private List<Card> m_cards = new List<Card>();
        private List<Card> m_cardsBot;
        /// <summary>
        /// Non-null only on bot levels, which is what IsBotLevel tests. It is replaced on each
        /// bot-level match.
        /// </summary>
        private Card m_centralCard;

        /// <summary>
        /// In solo play, the index of the left card, whose partner is the next card. In bot play,
        /// the player's next card to put down.
        /// </summary>
        private int m_index;
        private int m_indexBot;
        private Card m_falseCard;
        /// <summary>
        /// Steps still due to open with a false card. Each is removed once shown.
        /// </summary>
        private List<int> m_falseCardSteps = new List<int>();
        /// <summary>
        /// Cleared after first use, so the autohint fires at most once per Initialize.
        /// </summary>
        private bool m_hasAutohintForFalseCard;

        /// <summary>
        /// Only the latest effect is tracked, and a new match destroys it before spawning another.
        /// </summary>
        private GameObject m_magic;

        /// <summary>
        /// True while a false card is shown beside the current card.
        /// </summary>
        public bool IsFalseCard
        {
            get { return m_falseCard != null; }
        }

        private bool IsBotLevel
        {
            get { return m_centralCard != null; }
        }

        /// <summary>
        /// Takes the dealt cards and hides them until the first is shifted in. falseCardCount steps
        /// of the chain show a false card first.
        /// </summary>
        public void Initialize(List<Card> cards, int falseCardCount, bool hasAutohintForFalseCard, List<Card> cardsBot = null, Card centralCard = null)
        {
            m_cards = cards;
            m_cardsBot = cardsBot;
            m_centralCard = centralCard;
            m_hasAutohintForFalseCard = hasAutohintForFalseCard;
            m_index = 0;
            m_indexBot = 0;
            m_falseCard = null;

            // A false card for step i is card i + 2, which shares no item with card i.
            m_falseCardSteps.Clear();
            // Capped at Count - 2 because step i needs card i + 2. Example: 6 cards with 10
            // requested gives 4 steps, drawn from 0 to 3. With 2 cards or fewer, none are drawn.
            int falseCardSteps = falseCardCount < m_cards.Count - 2 ? falseCardCount : m_cards.Count - 2;
            // Draws until distinct. This ends because the target never exceeds the Count - 2
            // possible values.
            while (m_falseCardSteps.Count < falseCardSteps)
            {
                int step = Random.Range(0, m_cards.Count - 2);
                if (!m_falseCardSteps.Contains(step))
                {
                    m_falseCardSteps.Add(step);
                }
            }

            // AllCards also covers bot and central cards, so nothing from a previous deal stays
            // visible.
            foreach (Card card in AllCards())
            {
                HideCard(card);
            }

            InitEvents();
        }

        public void ShiftFirstCard()
        {
            ShowPlayerStep();
        }

        public void ShiftFirstCardBot()
        {
            // The central card is open to both sides, while each side's own card is open only to
            // that side.
            ShowCard(m_centralCard, m_centralPosition, true, true);
            ShowCard(m_cards[0], m_leftPosition, true, false);
            ShowCard(m_cardsBot[0], m_rightPosition, false, true);
        }

        public void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMagicForCardEvent -= OnMagicForCard;
            Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCardsEvent -= BlockAllCards;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSkipCardButtonClickEvent -= SkipCard;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeCardMovingEvent -= ChangeCardMoving;
        }

        public void DestroyMagicAnimation()
        {
            if (m_magic != null)
            {
                Destroy(m_magic);
                m_magic = null;
            }
        }

        private void InitEvents()
        {
            // Removing first keeps a repeated Initialize from subscribing the handlers twice.
            UnInitEvents();
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowMagicForCardEvent += OnMagicForCard;
            Singleton<ApplicationContainer>.Instance.EventHolder.BlockAllCardsEvent += BlockAllCards;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSkipCardButtonClickEvent += SkipCard;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeCardMovingEvent += ChangeCardMoving;
        }

        /// <summary>
        /// No hint while a matched item flies; the hint comes back once the cards move on.
        /// </summary>
        private void ChangeCardMoving(bool isMoving)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(!isMoving);
        }

        /// <summary>
        /// Shows card m_index on the left and its partner (or a false card) on the right.
        /// </summary>
        private void ShowPlayerStep()
        {
            ShowCard(m_cards[m_index], m_leftPosition, true, false);
            // Checked before the partner is shown, so a false step hides the real partner until
            // SkipCard.
            if (m_falseCardSteps.Contains(m_index))
            {
                m_falseCardSteps.Remove(m_index);
                m_falseCard = m_cards[m_index + 2];
                ShowCard(m_falseCard, m_rightPosition, true, false);
                if (m_hasAutohintForFalseCard)
                {
                    m_hasAutohintForFalseCard = false;
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowAutoHintForFalseCard();
                }
            }
            else
            {
                ShowCard(m_cards[m_index + 1], m_rightPosition, true, false);
            }
        }

        private void SkipCard()
        {
            // Skipping does nothing when no false card is shown.
            if (m_falseCard == null)
            {
                return;
            }

            HideCard(m_falseCard);
            m_falseCard = null;
            // The step was already removed from m_falseCardSteps, so its false card does not
            // return.
            ShowCard(m_cards[m_index + 1], m_rightPosition, true, false);
        }

        /// <summary>
        /// A matched item reached its card: the magic flies on to its target and the cards move on.
        /// </summary>
        private void OnMagicForCard(Vector3 position, bool isTargetCounter, bool isTargetPlayerPortrait)
        {
            // The counter wins over either portrait, and the bot portrait is the fallback.
            Vector3 target = isTargetCounter ? ApplicationContainer.Instance.UIController.MatchCounterPosition :
                isTargetPlayerPortrait ? ApplicationContainer.Instance.UIController.PlayerPortraitPosition :
                ApplicationContainer.Instance.UIController.BotPortraitPosition;
            if (m_magicAnimation != null)
            {
                DestroyMagicAnimation();
                m_magic = Instantiate(m_magicAnimation, transform);
                m_magic.transform.position = position;
                StartCoroutine(FlyMagic(m_magic, target));
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActive(true);
            if (!IsBotLevel)
            {
                HideCard(m_cards[m_index]);
                m_index++;
                // Reports the pairs left. Example: with 5 cards, the first match makes m_index 1
                // and reports 3; at m_index 4 it reports 0 and the level completes.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanel(m_cards.Count - 1 - m_index);
                if (m_index >= m_cards.Count - 1)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCardLevelComplete();
                    return;
                }
                ShowPlayerStep();
                return;
            }

            // The side that matched puts its card in the centre and turns up its next one.
            HideCard(m_centralCard);
            // The portrait targeted tells which side matched and so whose index advances.
            if (isTargetPlayerPortrait)
            {
                m_centralCard = m_cards[m_index++];
            }
            else
            {
                m_centralCard = m_cardsBot[m_indexBot++];
            }
            ShowCard(m_centralCard, m_centralPosition, true, true);
            // Once a side's list is used up, its spot stays empty.
            if (m_index < m_cards.Count)
            {
                ShowCard(m_cards[m_index], m_leftPosition, true, false);
            }
            if (m_indexBot < m_cardsBot.Count)
            {
                ShowCard(m_cardsBot[m_indexBot], m_rightPosition, false, true);
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotResume();
        }

        private void BlockAllCards()
        {
            foreach (Card card in AllCards())
            {
                card.SetCardAvailableForPlayer(false);
                card.SetCardAvailableForBot(false);
            }
        }

        private IEnumerator FlyMagic(GameObject magic, Vector3 target)
        {
            Vector3 start = magic.transform.position;
            float time = 0f;
            // The null check stops the loop if DestroyMagicAnimation removes the effect
            // mid-flight.
            while (time < m_magicFlyTime && magic != null)
            {
                // The fraction stays below 1 inside the loop, and the effect is destroyed rather
                // than snapped to the target.
                magic.transform.position = Vector3.Lerp(start, target, time / m_magicFlyTime);
                time += Time.deltaTime;
                yield return null;
            }
            if (magic != null)
            {
                Destroy(magic);
            }
        }

        private void ShowCard(Card card, Vector3 position, bool isForPlayer, bool isForBot)
        {
            card.gameObject.SetActive(true);
            card.transform.localPosition = position;
            // Availability is set per side, so one card can be clickable by the player, the bot or
            // both.
            card.SetCardAvailableForPlayer(isForPlayer);
            card.SetCardAvailableForBot(isForBot);
        }

        private void HideCard(Card card)
        {
            card.SetCardAvailableForPlayer(false);
            card.SetCardAvailableForBot(false);
            // Availability is cleared before deactivation, so a hidden card reactivated elsewhere
            // starts blocked.
            card.gameObject.SetActive(false);
        }

        private List<Card> AllCards()
        {
            // A copy, so adding bot and central cards leaves m_cards unchanged.
            List<Card> cards = new List<Card>(m_cards);
            if (m_cardsBot != null)
            {
                cards.AddRange(m_cardsBot);
            }
            if (m_centralCard != null)
            {
                cards.Add(m_centralCard);
            }
            return cards;
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops the global event holder from calling into a destroyed
            // controller.
            UnInitEvents();
        }
    }
}
