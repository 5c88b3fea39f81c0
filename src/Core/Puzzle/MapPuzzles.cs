/*
 * Manages the puzzle pieces on a chapter map. Pieces up to the collected count are shown, each
 * either already placed, per a per-chapter, per-index game-state flag, or waiting to be placed.
 * Each placement saves its flag and raises the placed count. Reaching the global total marks the
 * puzzle chapter complete, notifies the caller, then fades two sprite groups one after the other
 * before the fade-finish callback runs. Tutorial steps 24 to 28 are shown one per call, each only
 * while its step key is absent.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle
{
    public class MapPuzzles : MonoBehaviour
    {
        /// <summary>
        /// List order gives each piece the index used in its game-state key; tutorial step 25
        /// targets pieces 0 and 1.
        /// </summary>
        [SerializeField] private List<PuzzleItem> m_puzzles;
        [SerializeField] private SpriteRendererGroup m_sprites;
        [SerializeField] private SpriteRendererGroup m_emptyMap;
        [SerializeField] private int m_puzzleChapter;
        /// <summary>
        /// Passed to both fade calls in the completion sequence.
        /// </summary>
        [SerializeField] private float m_waitTime = 2f;

        /// <summary>
        /// Stays -1 until Initialize; it forms part of every placement key.
        /// </summary>
        private int m_currentChapter = -1;
        /// <summary>
        /// Counts pieces restored as placed plus those placed this session, and is compared against
        /// TOTAL_PUZZLES.
        /// </summary>
        private int m_puzzlesPlaced;
        private Action m_onAllPuzzlesPlacedEvent;
        private Action m_onFadeFinishEvent;

        /// <summary>
        /// Pieces whose index is below the collected count are shown. For example, with 3 collected
        /// out of 5, pieces 0 to 2 are shown and 3 and 4 are hidden. Already placed pieces get a
        /// null callback and count toward m_puzzlesPlaced; unplaced pieces report back through
        /// OnPuzzlePlaced.
        /// </summary>
        public void Initialize(int currentChapter, int puzzlesCollected, Action onAllPuzzlesPlacedEvent, Action onFadeFinishEvent)
        {
            m_currentChapter = currentChapter;
            for (int i = 0; i < m_puzzles.Count; i++)
            {
                if (i < puzzlesCollected)
                {
                    m_puzzles[i].gameObject.SetActive(true);

                    // A missing key reads as 0, so any value below 1 means the piece is not
                    // placed.
                    if (ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(ApplicationContainer.Instance.GlobalConst.PUZZLE_PLACED + "_" + m_currentChapter + "_" + i, 0) < 1)
                    {
                        m_puzzles[i].InitializePuzzle(i, false, OnPuzzlePlaced);
                    }
                    else
                    {
                        m_puzzles[i].InitializePuzzle(i, true, null);
                        m_puzzlesPlaced++;
                    }
                }
                else
                {
                    m_puzzles[i].gameObject.SetActive(false);
                }
            }

            m_onAllPuzzlesPlacedEvent = onAllPuzzlesPlacedEvent;
            m_onFadeFinishEvent = onFadeFinishEvent;
            InitEvents();
            ShowTutorial();
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnShowPuzzleTutorialEvent += ShowTutorial;
            ApplicationContainer.Instance.EventHolder.OnSkipPuzzleButtonActionEvent += SkipPuzzleAction;
        }

        private void UnInitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnShowPuzzleTutorialEvent -= ShowTutorial;
            ApplicationContainer.Instance.EventHolder.OnSkipPuzzleButtonActionEvent -= SkipPuzzleAction;
        }

        private void OnDestroy()
        {
            UnInitEvents();
        }

        /// <summary>
        /// The placement flag is saved before tutorial or completion handling. During the tutorial,
        /// placing piece 0 records step 25, closes the current step and shows the next one.
        /// </summary>
        private void OnPuzzlePlaced(int puzzleIndex)
        {
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.PUZZLE_PLACED + "_" + m_currentChapter + "_" + puzzleIndex, 1);
            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                if (puzzleIndex == 0 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25, 1);
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ShowTutorial();
                }
            }

            ApplicationContainer.Instance.AudioController.PlaySound("puzzle/puzzle_install");
            m_puzzlesPlaced++;
            // The >= comparison counts restored and newly placed pieces together. On reaching the
            // total, the completion key is written with the chapter number as its value.
            if (m_puzzlesPlaced >= ApplicationContainer.Instance.GlobalConst.TOTAL_PUZZLES)
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + m_puzzleChapter, m_puzzleChapter);
                ApplicationContainer.Instance.AudioController.PlaySound("puzzle/all_puzzle_done");
                m_onAllPuzzlesPlacedEvent();

                // The empty-map fade starts only from the first fade's completion callback, and
                // OnFadeFinish runs after the second one.
                m_sprites.SetUpgrade(null, m_waitTime, () =>
                {
                    m_emptyMap.SetUpgrade(null, m_waitTime, OnFadeFinish, false);
                }, false);
            }
        }

        /// <summary>
        /// Steps 27 and 28 need every piece placed, so ShowTutorial is called again after the fade.
        /// </summary>
        private void OnFadeFinish()
        {
            ShowTutorial();
            m_onFadeFinishEvent();
        }

        /// <summary>
        /// Shows every piece and snaps it into place. OnPuzzlePlaced is called only for pieces
        /// without a saved flag, so earlier placements are not counted twice and the completion
        /// path runs once the total is reached.
        /// </summary>
        private void SkipPuzzleAction()
        {
            for (int i = 0; i < m_puzzles.Count; i++)
            {
                m_puzzles[i].gameObject.SetActive(true);

                m_puzzles[i].InitializePuzzle(i, true, null);

                if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.PUZZLE_PLACED + "_" + m_currentChapter + "_" + i))
                OnPuzzlePlaced(i);
            }
        }
        /// <summary>
        /// Editor-only context menu action that snaps every piece to its target position in the
        /// inspector.
        /// </summary>
        [ContextMenu("Set True Position For Puzzles")]
        private void SetTruePositionInInspector()
        {
            foreach (PuzzleItem item in m_puzzles)
            {
                item.SetTruePositionInInspector();
            }
        }

        /// <summary>
        /// Checks steps in a fixed order and shows at most one per call, returning at the first
        /// step whose key is missing. Steps 27 and 28 apply only after all pieces are placed, and
        /// the completed level count chooses between them.
        /// </summary>
        private void ShowTutorial()
        {
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24))
            {
                Debug.Log("show 24");
                GameObject[] target = null;
                TutorialData data = new TutorialData
                {
                    objects = target,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 24)) },
                    Z = 200,
                    Step = 24,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                return;
            }
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25))
            {
                Debug.Log("show 25");
                // Needs at least two pieces in the list; the Indexes list passed with these
                // targets holds only 1.
                GameObject[] target = new[] { m_puzzles[0].gameObject, m_puzzles[1].gameObject };
                TutorialData data = new TutorialData
                {
                    objects = target,
                    Indexes = new List<int> { 1 },
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 25)) },
                    Z = 200,
                    Step = 25,
                    IsArrow = false
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                return;
            }
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 26))
            {
                Debug.Log("show 26");
                GameObject[] target = null;
                TutorialData data = new TutorialData
                {
                    objects = target,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 26)) },
                    Z = 200,
                    Step = 26,
                    IsArrow = false
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                return;
            }

            // For example, 8 completed levels lead to step 27, while 9 or more lead to step 28
            // below.
            if(m_puzzlesPlaced >= ApplicationContainer.Instance.GlobalConst.TOTAL_PUZZLES && ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 9
                && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 27))
            {
                Debug.Log("show 27");
                GameObject[] target = null;
                TutorialData data = new TutorialData
                {
                    objects = target,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 27)) },
                    Z = 200,
                    Step = 27,
                    IsArrow = false
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                return;
            }

            if(m_puzzlesPlaced >= ApplicationContainer.Instance.GlobalConst.TOTAL_PUZZLES && ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() >= 9
                && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 28))
            {
                Debug.Log("show 28");
                GameObject[] target = null;
                TutorialData data = new TutorialData
                {
                    objects = target,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 28)) },
                    Z = 200,
                    Step = 28,
                    IsArrow = false
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                return;
            }

        }
    }
}
