/*
 * Drives a message panel, shown at the top or the bottom, that steps through a list of texts one
 * button click at a time. Initialize resets to the first text, fills the chosen panel's avatar and
 * text, hides the other panel, and turns on at most one arrow. OnButtonClick uses the side and
 * dialog mode stored by Initialize to show the next text. After the last text it calls the finish
 * callback. Removing the panel is a separate call to ClosePanel, which destroys this object.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.TutorialCore
{
    public class TutorialPanelUI : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatarTop;

        [SerializeField]
        private Image m_avatarBottom;

        [SerializeField]
        private List<Sprite> m_avatars;

        [SerializeField]
        private GameObject m_panel;

        [SerializeField]
        private GameObject m_topPanel;

        [SerializeField]
        private GameObject m_bottomPanel;

        [SerializeField]
        private Text m_textTop;

        [SerializeField]
        private Text m_textBottom;

        [SerializeField]
        private List<GameObject> m_arrows;

        [SerializeField]
        private Button m_buttonTop;

        [SerializeField]
        private Button m_buttonBottom;

        /// <summary>
        /// Position in m_texts of the text on screen. It is 0 after Initialize and goes up by one
        /// per click.
        /// </summary>
        private int m_indexText;
        private List<string> m_texts;
        private Action m_onFinish;
        /// <summary>
        /// Dialog mode swaps between two avatars by the parity of the text position. Otherwise the
        /// avatar chosen in Initialize stays for every text.
        /// </summary>
        private bool m_isDialog = false;
        private bool m_isTop = false;
        /// <summary>
        /// texts needs at least one entry because the first text is read at once. A negative
        /// indexAvatar means the avatar index comes from the current progress type cast to int. A
        /// negative indexArrow shows no arrow.
        /// </summary>
        public void Initialize(ShowTutorialWindow type, List<string> texts, Action onFinish, bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            m_indexText = 0;
            m_texts = texts;
            m_onFinish = onFinish;
            m_isDialog = isDialog;
            if (isHidPanel)
            {
                m_panel.SetActive(false);
            }
            switch (type)
            {
                case ShowTutorialWindow.Top:
                    m_isTop = true;
                    if (m_isDialog)
                    {
                        // Even positions use m_avatars[1] and odd ones m_avatars[0]. At position 0
                        // that is always m_avatars[1].
                        m_avatarTop.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textTop.text = m_texts[m_indexText];
                    }
                    else
                    {
                        // Example: indexAvatar -1 with a progress type whose value is 2 selects
                        // m_avatars[2].
                        var avatarIndex = indexAvatar < 0 ? (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType : indexAvatar;
                        m_avatarTop.sprite = m_avatars[avatarIndex];
                        m_textTop.text = m_texts[m_indexText];
                    }
                   
                    m_bottomPanel.SetActive(false);
                    m_topPanel.SetActive(true);
                    // With a single text and no OK button requested, the button is hidden, so it
                    // cannot advance or finish this panel.
                    if(texts.Count <= 1 && !needOkBtn)
                    {
                        m_buttonTop.gameObject.SetActive(false);
                    }
                    break;
                case ShowTutorialWindow.Bottom:
                    m_isTop = false;
                    if (m_isDialog)
                    {
                        m_avatarBottom.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                    else
                    {
                        var avatarIndex = indexAvatar < 0 ? (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType : indexAvatar;
                        m_avatarBottom.sprite = m_avatars[avatarIndex];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                    
                    m_topPanel.SetActive(false);
                    m_bottomPanel.SetActive(true);
                    if (texts.Count <= 1 && !needOkBtn)
                    {
                        m_buttonBottom.gameObject.SetActive(false);
                    }
                    break;
                // Any other type changes neither panel, and m_isTop keeps its earlier value, which
                // is false on a new panel.
                default:
                    break;
            }

            // All arrows are hidden first, so only the one at indexArrow ends up visible.
            for(int i = 0; i < m_arrows.Count; i++)
            {
                m_arrows[i].SetActive(false);
            }
           
            if(indexArrow >= 0)
            {
                m_arrows[indexArrow].SetActive(true);
            }
        }

        public void ClosePanel()
        {
            Destroy(gameObject);
        }

        public void OnButtonClick()
        {
            m_indexText++;
            // Example with three texts: the first two clicks show texts 1 and 2. The third click
            // makes the index 3, which is at least 3, so m_onFinish runs. Each later click also
            // lands here.
            if(m_indexText >= m_texts.Count)
            {
                if (m_onFinish != null)
                {
                    m_onFinish();
                }
            }
            else
            {
                if (m_isDialog)
                {
                    if (m_isTop)
                    {
                        m_avatarTop.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textTop.text = m_texts[m_indexText];
                    }
                    else
                    {
                        m_avatarBottom.sprite = m_indexText % 2 == 0 ? m_avatars[1] : m_avatars[0];
                        m_textBottom.text = m_texts[m_indexText];
                    }
                }
                else
                {
                    // Outside dialog mode only the text changes, and the avatar set by Initialize
                    // stays.
                    if (m_isTop)
                    {
                        m_textTop.text = m_texts[m_indexText];

                    }
                    else
                    {
                        m_textBottom.text = m_texts[m_indexText];
                    }
                }
               
            }
        }

       
    }
}
