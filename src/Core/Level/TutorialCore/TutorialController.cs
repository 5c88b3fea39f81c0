/*
 * Turns tutorial show and close events into a single Tutorial overlay that lives across scene
 * loads. On a show event it closes any current overlay and instantiates a fresh one from the
 * prefab. It then calls the index overload when the data lists indexes and the arrow overload
 * otherwise, and finally raises the event that displays the step's texts. CloseLevelTutorial
 * restores and destroys the overlay and clears the reference, so at most one overlay is held at a
 * time.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class TutorialController : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_levelTutorialObject;
        private Tutorial m_levelTutorial;

        private  bool m_isActive = false;
        public bool IsActive => m_isActive;
        public void Initialize()
        {
            // Keeps the event subscriptions below alive across scene loads. Each call to
            // Initialize adds another pair of handlers.
            DontDestroyOnLoad(gameObject);
            InitEvents();
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnShowTutorialEvent += ShowLevelTutorial;
            ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial += CloseLevelTutorial;
        }

        private void ShowLevelTutorial(TutorialData data)
        {
            // A second show before a close first releases the previous overlay so its offsets are
            // restored before a fresh one is created.
            CloseLevelTutorial();
            m_isActive = true;
            // CloseLevelTutorial has just cleared this reference, so a new overlay is instantiated
            // on every show.
            if (m_levelTutorial == null)
            {
                m_levelTutorial = Instantiate(m_levelTutorialObject).GetComponent<Tutorial>();
            }
            // A non-empty index list chooses collider switching, and the arrow flag is then
            // ignored.
            if(data.Indexes != null && data.Indexes.Count > 0)
            {
                m_levelTutorial.ShowTutorial(data.objects, data.Z, data.Indexes);
            }
            else
            {
                m_levelTutorial.ShowTutorial(data.objects, data.Z, data.IsArrow);
            }

            ApplicationContainer.Instance.EventHolder.OnShowTutorialText(data.Texts, data.Step, data.NeedOkBtn);
        }

        private void CloseLevelTutorial()
        {
            if (m_levelTutorial != null)
            {
                // IsActive is cleared only when an overlay actually existed to close.
                m_isActive = false;
                m_levelTutorial.CloseTutorial();
                m_levelTutorial = null;
            }
        }
    }
}
