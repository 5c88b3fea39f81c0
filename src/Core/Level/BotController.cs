/*
 * Drives an automatic pointer that walks to level items and clicks them for the bot. RestartBot
 * resets the pointer and its settings, then AnalyzeItems fetches a fresh target list from the
 * supplied delegate and starts the Move coroutine. Move glides the pointer to the current target,
 * pauses briefly and raises m_OnMoveFinishEvent, which reaches BotClick. BotClick marks the
 * target, raises a global click event, and either moves on to the next index or fetches a new
 * list, so the cycle repeats. Global stop, wait, resume and player-click events halt, pause or
 * restart this loop.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    public class BotController : MonoBehaviour
    {
        [SerializeField]
        private Transform                                   m_botPointer = null;
        /// <summary>
        /// Read each time AnalyzeItems runs. If it returns null, m_index is still reset to 0, but
        /// the old list is kept and no movement starts.
        /// </summary>
        private Func<List<LevelItem>>                       m_getElement = null;
        /// <summary>
        /// In CardSpot 0 mode every entry is flagged together on each click; otherwise only the
        /// entry at m_index is flagged.
        /// </summary>
        private List<LevelItem>                             m_hoElements = new List<LevelItem>();

        /// <summary>
        /// Pointer speed in world units per second, overwritten by RestartBot.
        /// </summary>
        private float                                       m_moveSpeed = 10f;
        private float                                       m_waitTime = 1f;
        /// <summary>
        /// Fixed pause between reaching a target and clicking it; RestartBot does not change it.
        /// </summary>
        private float                                       m_clickDelay = 0.5f;

        /// <summary>
        /// Index of the next target in m_hoElements, or in the halves sprite list. It is reset to 0
        /// whenever a list is fetched.
        /// </summary>
        private int                                         m_index = 0;
        /// <summary>
        /// Raised by Move on arrival. Initialize wires it to OnMoveFinish, so no clicks happen
        /// before Initialize.
        /// </summary>
        private Action                                      m_OnMoveFinishEvent = null;
        /// <summary>
        /// The running Move coroutine, kept so the wait, stop and player-click handlers can cancel
        /// it.
        /// </summary>
        private Coroutine                                   m_move = null;

        private LevelModel                                  m_levelModel = null;

        /// <summary>
        /// Cleared by OnBotStop. While it is false MoveToCurrentTarget starts nothing, so a resume
        /// still re-reads the items but the pointer stays still.
        /// </summary>
        private bool                                        m_isActive = false;

        /// <summary>
        /// Starts the bot, then subscribes to the global events and the arrival event. RestartBot
        /// can later be called alone to restart with new settings without subscribing again.
        /// </summary>
        public void           Initialize(Func<List<LevelItem>> getElement, float botSpeed, float botWaitTime, LevelModel levelModel)
        {
            RestartBot(getElement, botSpeed, botWaitTime, levelModel);

            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent += OnPlayerClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStopEvent    += OnBotStop;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWaitEvent    += OnBotWait;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotResumeEvent  += OnBotResume;
            m_OnMoveFinishEvent                                                    += OnMoveFinish;
        }
        /// <summary>
        /// Re-reads the target list and starts from its first entry. Move waits m_waitTime before
        /// it reads the list, so the IsTargetedByBot flags below are set before the pointer moves.
        /// </summary>
        private void          AnalyzeItems()
        {
            m_index = 0;
            List<LevelItem> items = m_getElement();
            if (items == null)
                return;

            m_hoElements = items;

            MoveToCurrentTarget();

            if (m_levelModel.CardSpot == 0)
                foreach (LevelItem element in m_hoElements)
                    element.IsTargetedByBot = true;
        }

        public void           RestartBot(Func<List<LevelItem>> getElement, float botSpeed, float botWaitTime, LevelModel levelModel)
        {
            // Shows the pointer again after OnBotStop hid it and parks it at the origin at z 100,
            // the depth Move uses for every target.
            m_botPointer.gameObject.SetActive(true);

            m_isActive = true;
            m_botPointer.position = new Vector3(0, 0, 100f);
            m_getElement = getElement;
            m_moveSpeed = botSpeed;
            m_waitTime = botWaitTime;
            m_levelModel = levelModel;

            AnalyzeItems();
        }

        /// <summary>
        /// Resumes from a freshly fetched list at index 0, not from where OnBotWait interrupted.
        /// </summary>
        private void          OnBotResume()
        {
            AnalyzeItems();
        }

        /// <summary>
        /// Pauses by cancelling the current move only. m_isActive and the pointer stay as they are,
        /// so a later resume restarts movement.
        /// </summary>
        private void          OnBotWait()
        {
            if (m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;
            }
        }

        /// <summary>
        /// Hides the pointer and clears m_isActive. From then on AnalyzeItems cannot start movement
        /// until RestartBot runs.
        /// </summary>
        private void          OnBotStop()
        {
            m_isActive = false;
            m_botPointer.gameObject.SetActive(false);

            if (m_move != null)
            {
                StopCoroutine(m_move);
                m_move = null;
            }
        }

        /// <summary>
        /// In CardSpot 0 mode, when the player activates one of the bot's targets that the bot has
        /// not clicked yet, the current move is cancelled and the targets are re-read. The bot
        /// therefore does not walk to an item already taken. The break stops after the first match,
        /// so the restart happens only once.
        /// </summary>
        private void          OnPlayerClick(LevelItem item)
        {
            if (m_levelModel.CardSpot == 0)
                foreach (LevelItem element in m_hoElements)
                    if (element == item && !element.IsActiveByBot && m_move != null)
                    {
                        StopCoroutine(m_move);
                        AnalyzeItems();
                        break;
                    }
        }

        private void          MoveToCurrentTarget()
        {
            if (m_isActive)
                m_move = StartCoroutine(Move());
        }

        private void          OnMoveFinish()
        {
            BotClick();
        }
        /// <summary>
        /// Marks the reached target, announces the click and chooses the next step. For the halves
        /// type the targets are the sprite transforms of the first element. With three transforms
        /// the bot clicks indexes 0, 1 and 2, and at m_index 3 it fetches a new list.
        /// </summary>
        private void          BotClick()
        {
            if (m_levelModel.CardSpot == 0)
                foreach (LevelItem element in m_hoElements)
                    element.IsActiveByBot = true;
            else
                m_hoElements[m_index].IsActiveByBotCard = true;

            if (m_levelModel.Type == "halves")
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClickHalves((m_hoElements[0] as HO.HO_Halves).spriteTransforms[m_index].position);

                m_index++;
                if (m_index >= (m_hoElements[0] as HO.HO_Halves).spriteTransforms.Count)
                    AnalyzeItems();
                else
                    MoveToCurrentTarget();
                return;
            }

            // Other types click the element itself. Once the last element has been clicked the
            // list is fetched again, and the cycle continues with whatever the delegate then
            // returns.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotClick(m_hoElements[m_index]);

            m_index++;
            if (m_index >= m_hoElements.Count)
                AnalyzeItems();
            else
                MoveToCurrentTarget();
        }

        /// <summary>
        /// Waits, then steps the pointer toward the target each frame. The end point keeps the
        /// item's x and y but uses z 100. The position is read once, so a target that moves later
        /// is not followed. MoveTowards lands exactly on the end point once it is within one step,
        /// which lets the equality test end the loop. At speed 10 and 60 frames per second, each
        /// step covers about 0.17 units.
        /// </summary>
        private IEnumerator   Move()
        {
            yield return new WaitForSeconds(m_waitTime);

            Vector3 itemPosition = Vector3.zero;
            Vector3 endPosition = Vector3.zero;

            if (m_levelModel.Type == "halves")
            {
                itemPosition = (m_hoElements[0] as HO.HO_Halves).spriteTransforms[m_index].position;
                endPosition = new Vector3(itemPosition.x, itemPosition.y, 100f);
            }
            else
            {
                itemPosition = m_hoElements[m_index].transform.position;
                endPosition = new Vector3(itemPosition.x, itemPosition.y, 100f);
            }

            bool move = true;
            while (move)
            {
                m_botPointer.position = Vector3.MoveTowards(m_botPointer.position, endPosition, Time.deltaTime * m_moveSpeed);

                if (m_botPointer.position == endPosition)
                {
                    move = false;
                    yield return new WaitForSeconds(m_clickDelay);
                    // BotClick runs inside this coroutine and usually starts the next Move, which
                    // replaces m_move before this one yields its last frame.
                    m_OnMoveFinishEvent?.Invoke();
                }
                yield return null;
            }
        }

        /// <summary>
        /// Removes the four global subscriptions made in Initialize, so the shared event holder
        /// stops calling into this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemActiveEvent -= OnPlayerClick;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStopEvent    -= OnBotStop;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotWaitEvent    -= OnBotWait;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotResumeEvent  -= OnBotResume;
        }
    }
}
