/*
 * Shows a menu of star-bought upgrade cards and runs the purchase animation and the star-buy
 * tutorial steps. Initialize fills each card slot from the star building controller's menu data:
 * sprite, progress fill, overlay set and price. It enables a slot's buy button only when the
 * stored star count covers that price. A buy click spawns a star-fly animation whose finish event
 * starts the FillBar coroutine; when the bar is filled, the window closes and the upgrade event is
 * raised for that item. m_buttonIndex carries the chosen slot from the click through the coroutine
 * to that final call. ShowTutorial runs from Initialize and again on every star-buy tutorial
 * event, and it picks the first pending step among 3, 15 and 22 by GameState keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class StarMenuWindow : ObjectWindow
    {
        [SerializeField]
        private List<Image> m_itemImages;
        [SerializeField]
        private List<Image> m_progressBars;
        [SerializeField]
        private List<GameObject> m_over1;
        [SerializeField]
        private List<GameObject> m_over2;
        [SerializeField]
        private List<GameObject> m_over3;
        [SerializeField]
        private List<Button> m_buyButtons;
        [SerializeField]
        private Button m_closeButton;
        [SerializeField]
        private List<Text> m_starsNumberTexts;
        [SerializeField]
        private Text m_starCountText;
        [SerializeField]
        private GameObject m_starFlyObject;
        [SerializeField]
        private SpriteAtlas m_cardsSpriteAtlas;
        /// <summary>
        /// Colour for a price text the player can afford; m_disabledColor is used when the star
        /// count is below the price.
        /// </summary>
        [SerializeField]
        private Color m_enabledColor = new Color32(255, 255, 99, 255);
        [SerializeField]
        private Color m_disabledColor = new Color32(154, 154, 154, 255);
        [SerializeField]
        private GameObject m_itemMenu2;
        [SerializeField]
        private GameObject m_tutorialPanel;
        [SerializeField]
        private Text m_noMoreDecorText;
        /// <summary>
        /// Seconds the progress bar takes to grow by one upgrade level's share in FillBar.
        /// </summary>
        [SerializeField]
        private float m_fillTime = 1f;

        /// <summary>
        /// Entry i feeds card slot i, so the order of GetMenuData decides which card shows which
        /// item.
        /// </summary>
        private List<StarBuildingItemMenuData> m_itemMenuData;
        private GameObject m_starFly;
        private Animator m_starFlyAnimator;
        /// <summary>
        /// Slot index of the last buy click, read later by FillBar and OnBarFillingFinish after the
        /// animation has finished.
        /// </summary>
        private int m_buttonIndex;
        private TutorialPanelUI _panelTutorial;

        public override void Initialize()
        {
            base.Initialize();
            m_itemMenuData = Singleton<ApplicationContainer>.Instance.StarBuildingController.GetMenuData();
            // The "no more decor" text is visible only when the controller returns no menu items.
            m_noMoreDecorText.gameObject.SetActive(m_itemMenuData.Count > 0 ? false : true);
            m_starCountText.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            // Loops over the image slots, not the data. Every slot past the data count is hidden,
            // and the other per-slot lists must have at least as many entries as the used slots.
            for (int i = 0; i < m_itemImages.Count; i++)
            {
                if (i < m_itemMenuData.Count)
                {
                    m_itemImages[i].transform.parent.gameObject.SetActive(true);
                    m_itemImages[i].sprite = m_cardsSpriteAtlas.GetSprite(m_itemMenuData[i].PictureName);
                    // Fill is current level over maximum, e.g. level 1 of 3 gives 0.333; the cast
                    // to float avoids integer division, which would give 0.
                    m_progressBars[i].fillAmount = m_itemMenuData[i].CurrentUpgradeLevel / (float)m_itemMenuData[i].MaximalUpgradeLevel;
                    // Picks the overlay objects by maximum level: 1 hides all three, 2 shows only
                    // m_over2, 3 shows m_over1 and m_over3; any other value leaves them as they
                    // are.
                    switch (m_itemMenuData[i].MaximalUpgradeLevel)
                    {
                        case 1:
                            m_over1[i].SetActive(false);
                            m_over2[i].SetActive(false);
                            m_over3[i].SetActive(false);
                            break;
                        case 2:
                            m_over1[i].SetActive(false);
                            m_over2[i].SetActive(true);
                            m_over3[i].SetActive(false);
                            break;
                        case 3:
                            m_over1[i].SetActive(true);
                            m_over2[i].SetActive(false);
                            m_over3[i].SetActive(true);
                            break;
                    }                    
                    m_starsNumberTexts[i].text = m_itemMenuData[i].UpgradePrice.ToString();
                    // Reads the star count again for each slot; an exact match with the price
                    // enables the button.
                    if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount() >= m_itemMenuData[i].UpgradePrice)
                    {
                        m_buyButtons[i].interactable = true;
                        m_starsNumberTexts[i].color = m_enabledColor;
                    }
                    else
                    {
                        m_buyButtons[i].interactable = false;
                        m_starsNumberTexts[i].color = m_disabledColor;
                    }
                }
                else
                {
                    m_itemImages[i].transform.parent.gameObject.SetActive(false);
                }
            }
            InitEvents();
            // Any tutorial panel left over is destroyed before ShowTutorial may create a new one,
            // so only one panel exists at a time.
            ClosePanelTutorial();
            ShowTutorial();
        }

        private void InitEvents()
        {
            // Subscribing ShowTutorial here lets a finished tutorial step raise this event and
            // open the next step; OnDestroy removes it.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarBuyTutorialEvent += ShowTutorial;
        }

        private void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarBuyTutorialEvent -= ShowTutorial;
        }

        public void OnDestroy()
        {
            UnInitEvents();
        }

        private void ShowTutorial()
        {
            // Steps are checked in order 3, 15, 22, and each branch returns, so at most one step
            // is shown per call. A step counts as done once its key exists in GameState.
            if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+3))
            {
                Debug.Log("show 3");
                TutorialData data = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(String.Format("Tutorial/Tutorial_step_{0}", 3)) },
                    Z = 200,
                    Step = 3,
                    IsArrow = true,
                };
                // Step 3 locks all three buy buttons and the close button, so the only way forward
                // is the panel's OK button (needOkBtn true, arrow 6). This needs at least three
                // entries in m_buyButtons.
                m_buyButtons[0].interactable = false;
                m_buyButtons[1].interactable = false;
                m_buyButtons[2].interactable = false;
                m_closeButton.interactable = false;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts, delegate
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+3, 1);
                    ClosePanelTutorial();
                    // Raising this event calls ShowTutorial again through the subscription, which
                    // now finds step 3 done and shows step 15.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarBuyTutorial();
                },false,6,true);
                return;
            }
            if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+15))
            {
                Debug.Log("show 15");
                TutorialData data = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(String.Format("Tutorial/Tutorial_step_{0}", 15)) },
                    Z = 200,
                    Step = 15,
                    IsArrow = true,
                };
                // Step 15 enables only the first buy button, whatever the price check in
                // Initialize decided, and keeps the close button locked.
                m_buyButtons[0].interactable = true;
                m_buyButtons[1].interactable = false;
                m_buyButtons[2].interactable = false;
                m_closeButton.interactable = false;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts, delegate
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+15, 1);
                    // Finishing step 15 records it, ends the step, removes the panel and gives
                    // back the close button before the next tutorial event is raised.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                    m_closeButton.interactable = true;
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowSBTutorial();
                },true,7);
                return;
            }
            // Step 22 only appears when exactly two levels are complete and its key is still
            // missing; its button setup and completion callback mirror step 15's.
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+22))
            {
                Debug.Log("show 22");
                TutorialData data = new TutorialData()
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(String.Format("Tutorial/Tutorial_step_{0}", 22)) },
                    Z = 200,
                    Step = 22,
                    IsArrow = true,
                };
                m_buyButtons[0].interactable = true;
                m_buyButtons[1].interactable = false;
                m_buyButtons[2].interactable = false;
                m_closeButton.interactable = false;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorial(data);
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts, delegate
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+15, 1);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                    m_closeButton.interactable = true;
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnShowSBTutorial();
                },true,7);
                return;
            }
        }

        public void OnCloseButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Exit StarBuy");
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnBuyButtonClick(int index)
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Star Buy");
            // While the tutorial controller is active, a purchase itself completes the first
            // missing step of 15 and 22, so the tutorial advances even if the panel callback never
            // runs.
            if(Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+15))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+15, 1);
                }
                else if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+22))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER+22, 1);
                }
            }
            // Every purchase ends the current tutorial step, removes the panel and unlocks the
            // close button before the animation starts.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            ClosePanelTutorial();
            m_closeButton.interactable = true;
            m_starFly = Instantiate(m_starFlyObject, this.transform);
            // The trigger name is built from the slot, e.g. index 0 fires "starFly1", so the
            // animator needs one trigger per slot.
            m_starFly.GetComponent<Animator>().SetTrigger("starFly" + (index + 1));
            // The animation's finish event drives the rest of the purchase; without it FillBar
            // never starts and the buttons stay disabled.
            m_starFly.GetComponent<AnimationEventHolder>().OnFinish += OnStarFlyFinish;
            m_buttonIndex = index;
            // Locks all buttons until OnBarFillingFinish, so a second buy cannot overwrite
            // m_buttonIndex mid-animation.
            SetButtonsActivity(false);
        }

        private void OnStarFlyFinish()
        {
            StartCoroutine(FillBar());
        }

        private void OnBarFillingFinish()
        {
            // Buttons are re-enabled before the window closes. The upgrade is raised with the
            // item's ItemIndex, not with the slot index.
            SetButtonsActivity(true);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.UpgradeStarBuildingItem(m_itemMenuData[m_buttonIndex].ItemIndex);
        }

        /// <summary>
        /// Waits 0.5 s, grows the bar for m_fillTime seconds, waits 0.5 s more, then finishes the
        /// purchase.
        /// </summary>
        private IEnumerator FillBar()
        {
            yield return new WaitForSeconds(0.5f);
            float startTime = Time.time;
            while (startTime + m_fillTime > Time.time)
            {
                // Starts from the current level's share and adds elapsed time over (fillTime ×
                // maximum), e.g. level 1 of 3 with fillTime 1 goes from 0.333 towards 0.667. The
                // last frame set may fall just short of the full next level, because the loop
                // stops once the time runs out.
                m_progressBars[m_buttonIndex].fillAmount = m_itemMenuData[m_buttonIndex].CurrentUpgradeLevel / (float)m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel + (Time.time - startTime) / (m_fillTime * m_itemMenuData[m_buttonIndex].MaximalUpgradeLevel);
                yield return null;
            }
            yield return new WaitForSeconds(0.5f);
            OnBarFillingFinish();
        }

        /// <summary>
        /// Toggles the components' enabled flag rather than interactable, so the affordability and
        /// tutorial locks set earlier survive and come back when re-enabled.
        /// </summary>
        private void SetButtonsActivity(bool isActive)
        {
            foreach (var button in m_buyButtons)
            {
                button.enabled = isActive;
            }
            m_closeButton.enabled = isActive;
        }

        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, Action onFinish,  bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            // The panel is created lazily under the UI controller's windows transform, not under
            // this window. An existing panel is reused and only re-initialized.
            if (_panelTutorial == null)
            {
                _panelTutorial = Instantiate(m_tutorialPanel, Singleton<ApplicationContainer>.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
            }
            _panelTutorial.Initialize(type, texts, onFinish, isHidPanel, indexArrow, needOkBtn,isDialog,indexAvatar);
        }

        private void ClosePanelTutorial()
        {
            if (_panelTutorial != null)
            {
                _panelTutorial.ClosePanel();
                // Destroying and clearing the reference makes the next InitTutorialPanel build a
                // fresh panel.
                Destroy(_panelTutorial.gameObject);
                _panelTutorial = null;
            }
        }
    }
}
