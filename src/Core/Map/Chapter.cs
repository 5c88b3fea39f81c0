/*
 * Prepares one map chapter. It scales the chapter down for narrower aspect ratios, picks the
 * background from the current progress type, numbers its level elements from 1, and then asks for
 * at most one tutorial step. ShowTutorial walks an ordered chain of checks over saved game-state
 * keys, the completed level count and the current chapter. The first check that matches raises a
 * show-tutorial event with that step's localized text. A step is offered only while its key,
 * TUTORIAL_STEP_NUMBER followed by the step number, is absent from the game state.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Map
{
    public class Chapter : MonoBehaviour
    {
        [SerializeField]
        private List<MapElement> m_levelsObj;

        [SerializeField]
        private SpriteRenderer m_backGraund;

        [SerializeField]
        private bool isTutorial;

        [SerializeField]
        private List<Sprite> m_becgraunds;

        [SerializeField]
        private GameObject m_mainObject;
        public void Initialize(bool isActiveAfterPuzzle = false)
        {
            // At an aspect ratio of 1.6 or lower, the chapter content is scaled to 0.7 in x and y.
            if(ApplicationContainer.Instance.AspectRatio <= 1.6f)
            {
                m_mainObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            }
            // Elements receive "1", "2", "3" and so on, in list order.
            int i = 1;
            // The progress type cast to int indexes the background list, so the list needs an
            // entry for each value used.
            m_backGraund.sprite = m_becgraunds[(int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType];
            foreach (var item in m_levelsObj)
            {
                item.Initialize(i.ToString(), isActiveAfterPuzzle);
                i++;
            }
            InitEvents();
            ShowTutorial();
        }

        public void OnClick()
        {
            Debug.Log("Test");
        }

        private void InitEvents()
        {

        }

        private void UnInitEvent()
        {

        }

        private void ShowTutorial()
        {
            if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2))
            {
                // Step 2 is the only step that points at an object: the first level element, with
                // an arrow and a z shift of 200.
                GameObject[] array = new GameObject[1] { m_levelsObj[0].gameObject};
                TutorialData tData = new TutorialData
                {
                    objects = array,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 2, "HO"),true,0,true,false,null,null) },
                    Z = 200f,
                    Step = 2,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 1 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
            {
                // Steps without objects still go through the overlay with a z of 9. The overlay
                // returns early on the null array, so only the text is shown.
                TutorialData tData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}_{1}", 4, "HO"), true, 0, true, false, null, null) },
                    Z = 9f,
                    Step = 4,
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20))
            {
                // With two levels complete, step 20 is checked before step 1, so step 1 appears
                // only once step 20's key is present.
                TutorialData tData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 20), true, 0, true, false, null, null) },
                    Z = 9f,
                    Step = 20,
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1))
            {
                TutorialData tData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 1), true, 0, true, false, null, null) },
                    Z = 9f,
                    Step = 1,
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" + ApplicationContainer.Instance.GlobalConst.HISTORY_END + 0) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32))
            {
                // Offered once the key made of the progress type, "_", HISTORY_END and 0 exists,
                // and only if no earlier check matched.
                TutorialData tData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 32), true, 0, true, false, null, null) },
                    Z = 9f,
                    Step = 32,
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() == ApplicationContainer.Instance.GlobalConst.LAST_CHAPTER && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29))
            {
                // The last check: shown when the player's current chapter equals LAST_CHAPTER.
                TutorialData tData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { I2.Loc.LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 29), true, 0, true, false, null, null) },
                    Z = 9f,
                    Step = 29,
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tData);
            }
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        /// <summary>
        /// Runs from the component's context menu in the Unity inspector and repositions the stars
        /// of every level element.
        /// </summary>
        [ContextMenu("Set Stars Position")]
        private void SetStarsParentPosition()
        {
            foreach (var item in m_levelsObj)
            {
                item.SetStarsParentPosition();
            }
        }
    }
}
