/*
 * Owns the chapter shown on the map across scene loads. It tracks the current chapter number,
 * instantiates the matching prefab as its child, and destroys that child when the map unloads or
 * the chapter changes. A map-load event runs four handlers in the order they were added:
 * InitChapter builds the chapter, ActiveDoors reports door states, SetCurrentChapter stores the
 * number again, and PlayMapMusic starts the map track. NextChapter steps the number with
 * wrap-around, and the request event returns it to callers.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Map
{
    public class MapController : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> m_chaptersObject;
        private Chapter m_chapters;

        private int m_currentChapter;
        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);
            ApplicationContainer.Instance.EventHolder.OnNextChapterEvent += NextChapter;
            ApplicationContainer.Instance.EventHolder.OnLoadMapEvent += InitChapter;
            ApplicationContainer.Instance.EventHolder.OnLoadMapEvent += ActiveDoors;
            ApplicationContainer.Instance.EventHolder.OnLoadMapEvent += SetCurrentChapter;
            ApplicationContainer.Instance.EventHolder.OnLoadMapEvent += PlayMapMusic;
            ApplicationContainer.Instance.EventHolder.OnUnloadMapEvent += DeleteChapter;
            ApplicationContainer.Instance.EventHolder.OnRequestCurrentOpenedChapterEvent += RequestChapter;

            // Starts from the saved chapter. SetCurrentChapter(-1) then reads the same value
            // again.
            m_currentChapter = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            SetCurrentChapter(-1);
        }

        private void NextChapter(int modifier, bool isActiveAfterPuzzle = false)
        {
            DeleteChapter();
            m_currentChapter += modifier;
            // Wraps by one step. With 5 chapters, 0 plus -1 becomes 4, and 4 plus 1 becomes 0.
            if (m_currentChapter < 0)
            {
                m_currentChapter = m_chaptersObject.Count - 1;
            }
            if (m_currentChapter >= m_chaptersObject.Count)
            {
                m_currentChapter = 0;
            }
            InitChapter(m_currentChapter, isActiveAfterPuzzle);
        }

        private void PlayMapMusic(int numberChapter, bool isActiveAfterPuzzle)
        {
            ApplicationContainer.Instance.AudioController.PlayMusic("track04");
        }

        private void InitChapter(int numberChapter, bool isActiveAfterPuzzle = false)
        {
            // The chapter number is broadcast first. The old chapter is then removed and the field
            // updated before ActiveDoors, so door events use the new number.
            ApplicationContainer.Instance.EventHolder.OnSetCurrentCHapterNumber(numberChapter);
            DeleteChapter();
            m_currentChapter = numberChapter;
            ActiveDoors(0);
            ApplicationContainer.Instance.EventHolder.OnMapActive();
            m_chapters = Instantiate(m_chaptersObject[numberChapter], transform).GetComponent<Chapter>();
            m_chapters.Initialize(isActiveAfterPuzzle);
            // The puzzle count is read only when the displayed chapter is the player's saved one.
            // The key is PUZZLES, "_" and the 1-based chapter, with a default of 0; chapter index
            // 2 reads "..._3".
            if (m_currentChapter == ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter())
            {
                var puzzleNumberInfo = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.PUZZLES + "_" + (m_currentChapter + 1), 0);
                ApplicationContainer.Instance.EventHolder.OnCurrentPuzzleSet(true, puzzleNumberInfo);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnCurrentPuzzleSet(false, 0);
            }

            ApplicationContainer.Instance.EventHolder.OnSetActiveRightPuzzlePanel(numberChapter, false);
        }

        private void DeleteChapter()
        {
            if (m_chapters != null)
            {
                Destroy(m_chapters.gameObject);
            }
        }

        /// <summary>
        /// A negative chapter means the number is reloaded from saved progress.
        /// </summary>
        private void SetCurrentChapter(int chapter = -1, bool isActiveAfterPuzzle = false)
        {
            if (chapter < 0)
            {
                m_currentChapter = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            }
            else
            {
                m_currentChapter = chapter;
            }
        }

        private void ActiveDoors(int coef = 0, bool isActiveAfterPuzzle = false)
        {
            ApplicationContainer.Instance.EventHolder.OnActiveLeftDoorOnMap(m_currentChapter);

            // The key is CURRENT_PUZZLE_COMPLETE_CHAPTER followed by the 1-based chapter number.
            // If it exists the puzzle door is reported as active, otherwise as inactive.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + (m_currentChapter + 1)))
            {
                ApplicationContainer.Instance.EventHolder.OnActivePuzzleDoor(true);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnActivePuzzleDoor(false);
            }
        }

        private int RequestChapter()
        {
            return m_currentChapter;
        }
    }
}
