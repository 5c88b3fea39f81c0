/*
 * Plays a chapter's story as a slideshow of background sprites, each with a localized caption and
 * an avatar; the story is either the chapter's opening or its ending. SetChapter must run before
 * Show. Show picks the begin or end sprite list from GameState keys built from the progress type,
 * HISTORY_BEGIN or HISTORY_END, and the chapter, then marks that key so the next Show moves on.
 * Arrow clicks step through the list and reveal the OK button on the last slide. OnOkButtonClick
 * then starts the first game, loads the current level after an opening, or returns to the map
 * after an ending.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.ScreenHistory
{
    public class ScreenHistory : ObjectPanel
    {
        [SerializeField]
        private Image m_beckImage;

        [SerializeField]
        private Text m_textHistory;

        [SerializeField]
        private Image m_avatar;

        [SerializeField]
        private Button m_left;

        [SerializeField]
        private Button m_right;

        [SerializeField]
        private Button m_buttonOk;
        
        [SerializeField]
        private Image m_leftArrowFrame;

        [SerializeField]
        private Image m_rightArrowFrame;

        /// <summary>
        /// The sprite lists are numbered from 1: m_bakBegin1 and m_bakEnd1 serve chapter 0, and so
        /// on up to m_bakBegin11 and m_bakEnd11 for chapter 10.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_bakBegin1;
        [SerializeField]
        private List<Sprite> m_bakEnd1;

        [SerializeField]
        private List<Sprite> m_bakBegin2;
        [SerializeField]
        private List<Sprite> m_bakEnd2;

        [SerializeField]
        private List<Sprite> m_bakBegin3;

        [SerializeField]
        private List<Sprite> m_bakEnd3;

        [SerializeField]
        private List<Sprite> m_bakBegin4;

        [SerializeField]
        private List<Sprite> m_bakEnd4;

        [SerializeField]
        private List<Sprite> m_bakBegin5;

        [SerializeField]
        private List<Sprite> m_bakEnd5;

        [SerializeField]
        private List<Sprite> m_bakBegin6;

        [SerializeField]
        private List<Sprite> m_bakEnd6;

        [SerializeField]
        private List<Sprite> m_bakBegin7;

        [SerializeField]
        private List<Sprite> m_bakEnd7;

        [SerializeField]
        private List<Sprite> m_bakBegin8;

        [SerializeField]
        private List<Sprite> m_bakEnd8;

        [SerializeField]
        private List<Sprite> m_bakBegin9;

        [SerializeField]
        private List<Sprite> m_bakEnd9;

        [SerializeField]
        private List<Sprite> m_bakBegin10;

        [SerializeField]
        private List<Sprite> m_bakEnd10;

        [SerializeField]
        private List<Sprite> m_bakBegin11;

        [SerializeField]
        private List<Sprite> m_bakEnd11;



        /// <summary>
        /// Show chooses this list. m_currentIndex indexes into it, and m_isStart records whether it
        /// is an opening or an ending.
        /// </summary>
        private List<Sprite> m_currentImages;

        private int m_currentIndex;

        private bool m_isStart = true;

        private int m_currentChapter;


        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The first-enter flag is checked before m_isStart, so the very first OK press takes the
        /// first-play path and sets FIRST_ENTER whichever sequence was shown.
        /// </summary>
        public void OnOkButtonClick()
        {
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
            ApplicationContainer.Instance.GlobalConst.FIRST_ENTER))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.GlobalConst.FIRST_ENTER, 1);
                ApplicationContainer.Instance.EventHolder.OnFirstPlay();
                ApplicationContainer.Instance.EventHolder.OnExitToMap();
                ApplicationContainer.Instance.EventHolder.OnLoadMap(m_currentChapter);
                return;
            }

            // After an opening, the current level from ApplicationController is loaded. After an
            // ending, the chapter's end and completion state is written and the map for
            // m_currentChapter is loaded.
            if (m_isStart)
            {
                ApplicationContainer.Instance.EventHolder.OnLevelLoad
                (ApplicationContainer.Instance.ApplicationController.CurrentLevel);
            }
            else
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                ApplicationContainer.Instance.GlobalConst.CHAPTER_END +
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() +
                m_currentChapter + 1, 0);

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                ApplicationContainer.Instance.GlobalConst.CURRENT_LEVEL_COMPLETE_CHAPTER + m_currentChapter,
                m_currentChapter);

                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetCurrentChapterNumber(m_currentChapter);
                ApplicationContainer.Instance.EventHolder.OnLoadMap(m_currentChapter);
                ApplicationContainer.Instance.EventHolder.OnExitToMap();
            }
            
        }

        public void SetChapter(int chapter)
        {
            m_currentChapter = chapter;
        }

        /// <summary>
        /// mult is added to m_currentIndex without clamping, so the arrows must be hidden at the
        /// ends. Example with three slides at index 1: mult 1 gives index 2, which equals Count -
        /// 1, so the right arrow hides and OK appears. OK stays visible if the player then steps
        /// back, until Show hides it again.
        /// </summary>
        public void OnArrowClick(int mult)
        {
            m_currentIndex += mult;

            if (m_currentIndex == 0)
            {
                m_left.gameObject.SetActive(false);
                m_leftArrowFrame.gameObject.SetActive(false);
            }
            else
            {
                m_leftArrowFrame.gameObject.SetActive(true);
                m_left.gameObject.SetActive(true);
            }

            if (m_currentIndex == m_currentImages.Count - 1)
            {
                m_right.gameObject.SetActive(false);
                m_buttonOk.gameObject.SetActive(true);
                m_rightArrowFrame.gameObject.SetActive(false);
            }
            else
            {
                m_rightArrowFrame.gameObject.SetActive(true);
                m_right.gameObject.SetActive(true);
            }

            SetData();
            
        }

        /// <summary>
        /// Show resets to the first slide and hides OK before it picks a list. A chapter outside 0
        /// to 10 matches no case and leaves m_currentImages as it was.
        /// </summary>
        public override void Show()
        {
            var progresType = (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType;
            m_currentIndex = 0;
            m_buttonOk.gameObject.SetActive(false);
            base.Show();

            // The begin key is checked first, so the opening plays before the ending. Each key is
            // set as soon as its list is chosen, so each sequence is picked here once per progress
            // type and chapter.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" +
                ApplicationContainer.Instance.GlobalConst.HISTORY_BEGIN + m_currentChapter))
            {
                m_isStart = true;
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" +
                ApplicationContainer.Instance.GlobalConst.HISTORY_BEGIN + m_currentChapter, 1);

                switch (m_currentChapter)
                {
                    case 0:
                        m_currentImages = m_bakBegin1;
                        break;

                    case 1:
                        m_currentImages = m_bakBegin2;
                        break;

                    case 2:
                        m_currentImages = m_bakBegin3;
                        break;

                    case 3:
                        m_currentImages = m_bakBegin4;
                        break;

                    case 4:
                        m_currentImages = m_bakBegin5;
                        break;

                    case 5:
                        m_currentImages = m_bakBegin6;
                        break;

                    case 6:
                        m_currentImages = m_bakBegin7;
                        break;

                    case 7:
                        m_currentImages = m_bakBegin8;
                        break;

                    case 8:
                        m_currentImages = m_bakBegin9;
                        break;

                    case 9:
                        m_currentImages = m_bakBegin10;
                        break;

                    case 10:
                        m_currentImages = m_bakBegin11;
                        break;

                }
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" +
                ApplicationContainer.Instance.GlobalConst.HISTORY_END + m_currentChapter))
            {
                m_isStart = false;
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" +
                    ApplicationContainer.Instance.GlobalConst.HISTORY_END + m_currentChapter, 1);
                
                switch (m_currentChapter)
                {
                    case 0:
                        m_currentImages = m_bakEnd1;
                        break;

                    case 1:
                        m_currentImages = m_bakEnd2;
                        break;

                    case 2:
                        m_currentImages = m_bakEnd3;
                        break;

                    case 3:
                        m_currentImages = m_bakEnd4;
                        break;

                    case 4:
                        m_currentImages = m_bakEnd5;
                        break;

                    case 5:
                        m_currentImages = m_bakEnd6;
                        break;

                    case 6:
                        m_currentImages = m_bakEnd7;
                        break;

                    case 7:
                        m_currentImages = m_bakEnd8;
                        break;

                    case 8:
                        m_currentImages = m_bakEnd9;
                        break;

                    case 9:
                        m_currentImages = m_bakEnd10;
                        break;

                    case 10:
                        m_currentImages = m_bakEnd11;
                        break;
                }
            }
            else if (m_currentImages == null)
            {
                m_isStart = true;
                var begins = new[] { m_bakBegin1, m_bakBegin2, m_bakBegin3, m_bakBegin4, m_bakBegin5, m_bakBegin6,
                    m_bakBegin7, m_bakBegin8, m_bakBegin9, m_bakBegin10, m_bakBegin11 };
                // The bounds check keeps a chapter outside the eleven lists from indexing past the
                // array.
                if (m_currentChapter >= 0 && m_currentChapter < begins.Length)
                    m_currentImages = begins[m_currentChapter];
            }
            // If both keys already exist, the previous m_currentImages and m_isStart are reused,
            // or the chapter's begin sequence if nothing was shown yet this session.
            SetData();
        }

        /// <summary>
        /// Shows the slide at m_currentIndex. At index 0 it resets the arrows itself, because Show
        /// does not go through OnArrowClick. The avatar is taken from BotAvatars at the index that
        /// HistoryProgress.GetAvatarId returns for the chapter, the opening-or-ending flag and the
        /// slide.
        /// </summary>
        private void SetData()
        {
            var progresType = (int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType;

            if (m_currentIndex == 0)
            {
                m_left.gameObject.SetActive(false);
                m_leftArrowFrame.gameObject.SetActive(false);
                m_right.gameObject.SetActive(true);
                m_rightArrowFrame.gameObject.SetActive(true);
            }

            m_beckImage.sprite = m_currentImages[m_currentIndex];
            m_avatar.sprite =
                ApplicationContainer.Instance.UIController.BotAvatars[
                    ApplicationContainer.Instance.HistoryProgress.GetAvatarId(m_currentChapter, m_isStart,
                        m_currentIndex)];
            // Placeholders {3} and {2} are swapped, so the key reads type, chapter, begin or end,
            // then slide. Example: progress type 0, chapter 2, an ending and index 0 give
            // History/History_HO_3_end_1. Any progress type other than 0 uses M3.
            m_textHistory.text =
                LocalizationManager.GetTranslation(string.Format("History/History_{0}_{1}_{3}_{2}",
                    progresType == 0 ? "HO" : "M3", m_currentChapter + 1, m_currentIndex + 1,
                    m_isStart ? "begin" : "end"));
        }
    }
}
