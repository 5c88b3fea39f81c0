/*
 * Loads the puzzle map for the chapter after the one currently opened, feeds it the saved count of
 * placed pieces, and removes it again when an unload event or the map's fade callback arrives.
 * Initialize reads the chapter index from the event holder and the saved count from the game
 * state, then builds the map from the prefab at index chapter+1. The map's completion callback
 * advances the chapter. OnFadeFinish reports the fade and destroys the map object.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle {
    public class PuzzleController : MonoBehaviour {
        [SerializeField]
        private List<GameObject> m_mapPuzzlesObject;
        private int m_currentChapter = -1;

        private MapPuzzles m_mapPuzzles;
        private global::System.Action m_activateChapterItemEvent;

        public void Initialize() {
            DontDestroyOnLoad(this.gameObject);

            // Removing the handler before adding it means repeated Initialize calls still leave
            // exactly one OnFadeFinish subscription.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzleEvent -= OnFadeFinish;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzleEvent += OnFadeFinish;

            m_currentChapter = Singleton<ApplicationContainer>.Instance.EventHolder.OnRequestCurrentOpenedChapter();

            // The key is the PUZZLES constant, an underscore and the next chapter number. For
            // example, opened chapter 2 reads PUZZLES_3. A missing key reads as 0.
            int _openedPuzzles = Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.GetStateIntValue(Singleton<ApplicationContainer>.Instance.GlobalConst.PUZZLES + "_" + (m_currentChapter+1), 0);

            // Because chapter+1 is at most LAST_CHAPTER here, the prefab list needs LAST_CHAPTER+1
            // entries. On the last chapter no map is created.
            if (m_currentChapter < Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_CHAPTER) {
                m_mapPuzzles = Instantiate(m_mapPuzzlesObject[m_currentChapter + 1], transform).GetComponent<MapPuzzles>();
                m_mapPuzzles.Initialize(m_currentChapter + 1, _openedPuzzles, OnAllPuzzlesPlaced, OnFadeFinish);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleActive();
            }
            // Runs even when no map was created. The skip button is shown only when the saved
            // count equals TOTAL_PUZZLES exactly.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveSkipPuzzleButton(_openedPuzzles == Singleton<ApplicationContainer>.Instance.GlobalConst.TOTAL_PUZZLES ? true : false);
        }

        private void OnAllPuzzlesPlaced() {
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.SetCurrentChapterNumber(m_currentChapter);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNextChapter(1, true);
        }

        private void OnFadeFinish() {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleFadeFinish();
            // Null when Initialize created no map, as on the last chapter.
            if (m_mapPuzzles != null) {
                Destroy(m_mapPuzzles.gameObject);
            }
        }
    }
}
