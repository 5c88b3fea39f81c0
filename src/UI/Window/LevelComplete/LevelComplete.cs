/*
 * Runs the level-complete window. SetData ranks the player's score against the level's bot scores
 * and shuffles bot names and avatars. It then fills a horizontal leaderboard with a hidden player
 * slot at the earned place and a visible player card at the end. Show scales the window in,
 * reveals the stars and counts up the score; on non-bot levels it then reveals the leaderboard and
 * lifts a temporary copy of the player card while the rows scroll beneath it until it drops into
 * its slot. Coroutines chained through onFinish callbacks keep the OK button and scrolling locked
 * until that sequence ends, and OnOkButtonClick clears the rows, so SetData must run before each
 * Show.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using System.Linq;

namespace Assets.Scripts.UI.Window.LevelComplete
{
    public class LevelComplete : ObjectWindow
    {
		#region ObjectField

		[SerializeField]
		private GameObject m_objectHo;
		[SerializeField]
		private GameObject m_objectM3;
		[SerializeField]
		private GameObject m_objectPlayers;
		[SerializeField]
		private GameObject m_playerObject;
		[SerializeField]
		private Button m_buttonOk;
		[SerializeField]
		private Image m_hummerCount;
		[SerializeField]
		private ScrollRect m_leaderBord;
		[SerializeField]
		private Text m_levelNumber;
		[SerializeField]
		private Text m_levelScore;
		[SerializeField]
		private List<Image> m_starts;
		[SerializeField]
		private Vector3 m_upperShift = new Vector3(0f, 0.8f, 0f);
		[SerializeField]
		private Vector3 m_lowerShift = new Vector3(0f, -0.4f, 0f);
		[SerializeField]
		private TextMeshPro m_victoryText;
		[SerializeField]
		private RectTransform m_playersContent;

		#endregion

		#region PrivateField

		/// <summary>
		/// Set by SetData and read by Show, PlayerPortraitMove and OnOkButtonClick, so SetData has
		/// to be called before the window is shown.
		/// </summary>
		private LevelData m_currentLevelData;
		private float m_portraitWidth;
		private float m_portraitHeight;
		private float m_score;
		/// <summary>
		/// Zero-based index among the bot rows where the player is inserted: 0 when no bot scored
		/// more, m_botsCount when every bot scored more.
		/// </summary>
		private int m_playerPlace;
		/// <summary>
		/// Never changed here, so the window is reset to its parent's origin.
		/// </summary>
		private Vector3 m_startPos = Vector3.zero;
		private Vector3 m_middlePosition = Vector3.zero;
		private Vector3 m_endPosition = Vector3.zero;
		/// <summary>
		/// Zero-width player row with hidden content, placed just before the bot at m_playerPlace;
		/// it widens when the player card lands on it.
		/// </summary>
		private RectTransform m_placeholder;
		private PlayerInRating m_placeholderRaiting;
		/// <summary>
		/// Full-size player row at the end of the list; it is shown first and collapsed once the
		/// player card moves up.
		/// </summary>
		private RectTransform m_lastPlaceholder;
		private PlayerInRating m_lastPlaceholderRaiting;
		/// <summary>
		/// Temporary player card parented outside the scrolling content, so it keeps its world
		/// position while the rows scroll beneath it; destroyed in SetPlayerOnPlace.
		/// </summary>
		private RectTransform m_flyingPlayer;
		private PlayerInRating m_flyingPlayerRating;
		private Animator m_animator;
		/// <summary>
		/// Handle of the ScrollPlayer coroutine, kept so SetPlayerOnPlace can stop it.
		/// </summary>
		private Coroutine m_scrollPlayerCoroutine;
		private List<Transform> m_botTransforms;
		private List<PlayerInRating> m_playersInRating;
		/// <summary>
		/// Gate for OnScrollButtonClick, kept in step with the ScrollRect's horizontal flag by
		/// ActivateScroll.
		/// </summary>
		private bool m_isScrollActive;
		private int m_botsCount;
		/// <summary>
		/// Avatar and name pairs that are shuffled separately from the scores, which stay in
		/// data.BotScore order.
		/// </summary>
		private List<BotData> m_botData;

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Инициализация ui
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Sizes scale from a 300 by 400 reference at 1080 pixels of screen height; at 720
            // pixels they become 200 by about 266.7.
            m_portraitWidth = 300f * Screen.height / 1080f;
            m_portraitHeight = 400f * Screen.height / 1080f;

			// Hidden-object progress shows only the Ho object. Otherwise the M3 object appears
			// only once the game state holds the tutorial-step key built from TUTORIAL_STEP_NUMBER
			// plus 114, and the Ho object is shown until then.
			if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.HiddenObject)
			{
				m_objectHo.SetActive(true);
				m_objectM3.SetActive(false);
			}
            else
            {
				m_objectHo.SetActive(false);

				if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
				{
					m_objectM3.SetActive(true);
				}
				else
				{
					m_objectM3.SetActive(false);


					m_objectHo.SetActive(true);
				}
			}


		}

        public void OnOkButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
			// The history screen for the current chapter opens only for a final-chapter level
			// whose history-end key (progress type, HISTORY_END and chapter) is not yet in the
			// game state; otherwise the map for the current chapter loads.
			if(m_currentLevelData.isFinalChapter && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + "_" + Singleton<ApplicationContainer>.Instance.GlobalConst.HISTORY_END + Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter()))
			{
				Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHistoryScren(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter());

            }
            else
            {
				Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMap();

				Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMap(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter(), false);
			}
            transform.localPosition = m_startPos;
            // Destroy is deferred to the end of the frame, so childCount stays fixed and indexing
            // by i reaches every row.
            for (int i = 0; i < m_playersContent.childCount; i++)
            {
                Destroy(m_playersContent.GetChild(i).gameObject);
            }
            // Scroll back to the right end and drop the row lists; SetData builds new ones.
            m_leaderBord.horizontalNormalizedPosition = 1f;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
            m_botTransforms = null;
            m_playersInRating = null;
        }

		public void SetData(LevelData data)
		{
			transform.localPosition = m_startPos;
			m_currentLevelData = data;
            HidStars();
			// LevelNumber is zero-based, so 0 shows as Level 1.
			m_levelNumber.text = "Level " + (data.LevelNumber + 1);
			// The text starts at 0 because ScoreAnim counts it up from there.
			m_levelScore.text = 0.ToString();
			m_score = data.Score;
            m_playerPlace = 0;
            m_botsCount = data.BotScore.Count;
			if (m_currentLevelData.IsBot)
			{
				m_objectPlayers.SetActive(false);
			}
            else
            {
				m_objectPlayers.SetActive(true);

				// Scan from the last bot upward; the first bot the player scored below sets the
				// place just after it. With bot scores 900, 700, 500 and a score of 600, index 2
				// is passed and index 1 gives place 2; a score of 1000 leaves place 0.
				for (int i = m_botsCount - 1; i >= 0; --i)
				{
					if ((int)m_score < data.BotScore[i].Value)
					{
						m_playerPlace = i + 1;
						break;
					}
				}
				m_botTransforms = new List<Transform>();
				m_playersInRating = new List<PlayerInRating>();
				m_botData = new List<BotData>();
				// The avatar is taken by row index and the name is looked up by the bot's key.
				for (int i = 0; i < m_botsCount; ++i)
				{
					BotData botData = new BotData();
					botData.avatar = Singleton<ApplicationContainer>.Instance.UIController.BotAvatars[i];
					botData.name = Singleton<ApplicationContainer>.Instance.GlobalConst.BOT_NAMES[data.BotScore[i].Key.ToString()];
					m_botData.Add(botData);

				}
				// Swap each entry with a random index from 0 to Count-1 (the int overload of
				// Random.Range excludes its upper bound), so names and avatars move together while
				// the scores keep their order.
				int temp = 0;
				for (int i = 0; i < m_botData.Count; ++i)
				{
					temp = UnityEngine.Random.Range(0, m_botData.Count);
					BotData data1 = m_botData[i];
					m_botData[i] = new BotData();
					m_botData[i] = m_botData[temp];
					m_botData[temp] = new BotData();
					m_botData[temp] = data1;
				}
				for (int i = 0; i < m_botsCount; ++i)
				{
                    PlayerInRating playerInRating = null;
                    RectTransform playerObject = null;
					// Before the bot at the player's index, insert the hidden, zero-width player
					// slot numbered m_playerPlace + 1; when the player is below every bot, this
					// loop creates no slot.
					if (i == m_playerPlace)
						CreatePlayerInRaiting(Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
							Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae, ref m_placeholderRaiting, ref m_placeholder,
							m_playersContent, (int)m_score, m_playerPlace + 1, false, 1.1f, new Vector2(0f, m_portraitHeight));

					// Bots are numbered i + 1 here; ScrollPlayer and SetPlayerOnPlace renumber the
					// ones the player passes.
					CreatePlayerInRaiting(m_botData[i].avatar, m_botData[i].name, ref playerInRating, ref playerObject, m_playersContent, data.BotScore[i].Value, i + 1, true, 1f,
						new Vector2(m_portraitWidth, m_portraitHeight));
					m_playersInRating.Add(playerInRating);
					m_botTransforms.Add(playerObject);
				}
                
                // The visible player row starts last, numbered m_botsCount + 1, and is the spot
                // the flying copy starts from.
                CreatePlayerInRaiting(Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
					Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae, ref m_lastPlaceholderRaiting, ref m_lastPlaceholder,
                    m_playersContent, (int)m_score, m_botsCount + 1, true, 1.1f, new Vector2(m_portraitWidth, m_portraitHeight));
                // Rebuild now so row positions are valid before PlayerPortraitMove reads them.
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
            }
        }

        public override void Show()
        {
            base.Show();
			if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive == true)
				Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();


            if (m_currentLevelData.IsBot)
            {
                m_victoryText.gameObject.SetActive(true);
                m_objectPlayers.SetActive(false);
            }
            else
            {
                m_victoryText.gameObject.SetActive(false);
                m_objectPlayers.SetActive(true);
            }


			Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
			Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_plashka");


			// Lock scrolling and the OK button and collapse the window to zero scale, so the
			// reveal below starts from nothing.
			ActivateScroll(false);
            m_objectPlayers.SetActive(false);
            m_buttonOk.interactable = false;
            transform.localScale = new Vector3(0f, 0f, 1f);
            m_buttonOk.gameObject.SetActive(false);
            ScaleTo(Vector3.one, 1f, delegate()
            {
                // Stars appear one after another, each 0.5 s scale-in started by the one before
                // it, while the score count runs alongside. With a StarCount of 0, none of the
                // stars, the score count or the OK button is started here.
                if (m_currentLevelData.StarCount > 0)
                {
                    m_starts[0].gameObject.SetActive(true);
                    m_starts[0].transform.localScale = new Vector3(0f, 0f, 1f);

                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star1");
                    ScaleTo(m_starts[0].transform, Vector3.one, 0.5f, delegate {
                        if (m_currentLevelData.StarCount > 1)
                        {
                            m_starts[1].gameObject.SetActive(true);
                            m_starts[1].transform.localScale = new Vector3(0f, 0f, 1f);

                            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star2");
                            ScaleTo(m_starts[1].transform, Vector3.one, 0.5f, delegate
                            {
                                if (m_currentLevelData.StarCount > 2)
                                {
                                    m_starts[2].gameObject.SetActive(true);
                                    m_starts[2].transform.localScale = new Vector3(0f, 0f, 1f);

                                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_star3");
                                    ScaleTo(m_starts[2].transform, Vector3.one, 0.5f, delegate {

                                    });
                                }
                            });
                        }
                    });

                    // After the count-up, bot levels only reveal the OK button; other levels
                    // reveal the leaderboard, then the button, then start the player card move.
                    Score((int)m_score, delegate
                    {
                        if (m_currentLevelData.IsBot)
                        {
                            m_buttonOk.gameObject.SetActive(true);
                            m_buttonOk.transform.localScale = new Vector3(0f, 0f, 1f);
                            
                            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_galochka");

                            ScaleTo(m_buttonOk.transform, Vector3.one, 0.5f, delegate 
                            {               
                                m_buttonOk.interactable = true;
                            });
                        }
                        else
                        {
                            m_objectPlayers.SetActive(true);
                            m_objectPlayers.transform.localScale = new Vector3(0f, 0f, 1f);
                            ScaleTo(m_objectPlayers.transform, Vector3.one, 0.5f, delegate {
                                
                                m_buttonOk.gameObject.SetActive(true);
                                m_buttonOk.transform.localScale = new Vector3(0f, 0f, 1f);

                                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Level Complete_galochka");

                                ScaleTo(m_buttonOk.transform, Vector3.one, 0.5f, delegate {
                                    PlayerPortraitMove();
                                });
                            });
                        }
                    });
                }
            });
        }

        public void OnScrollButtonClick(int direction)
        {
            if (m_isScrollActive)
            {
                // Scrolling stays off until the animation ends, so repeated clicks are ignored in
                // the meantime.
                ActivateScroll(false);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Cards Scroll");
                if (direction < 0)
                {
                    // Page one step through positions that are multiples of 1/(m_botsCount-2). The
                    // 0.001 nudge moves an exact step to its neighbour: with 10 bots at 0.5, left
                    // gives floor(3.992)/8 = 0.375 instead of staying at 0.5.
                    float endValue = Mathf.Clamp01(Mathf.Floor((m_leaderBord.horizontalNormalizedPosition - 0.001f) * (m_botsCount - 2)) / (m_botsCount - 2));
                    StartCoroutine(ScrollContent(endValue, 0.5f, false, delegate {
                        ActivateScroll(true);
                    }
));
                }
                else
                {
                    // With 10 bots at 0.5, right gives ceil(4.008)/8 = 0.625; Clamp01 keeps the
                    // result within 0..1.
                    float endValue = Mathf.Clamp01(Mathf.Ceil((m_leaderBord.horizontalNormalizedPosition + 0.001f) * (m_botsCount - 2)) / (m_botsCount - 2));
                    StartCoroutine(ScrollContent(endValue, 0.5f, false, delegate {
                        ActivateScroll(true);
                    }
));
                }
            }
        }

		#endregion


		#region PrivateMethods

        private void HidStars()
        {
            foreach (Image star in m_starts)
                star.gameObject.SetActive(false);
        }

		private void Score(int endScore, Action onFinish)
		{
			StartCoroutine(ScoreAnim(endScore, onFinish));
		}

        /// <summary>
        /// Animates only when the player outranked at least one bot; otherwise it just unlocks the
        /// button and scrolling.
        /// </summary>
        private void PlayerPortraitMove()
        {
            if (m_playerPlace < m_botsCount)
            {

                // Hide the end row's content and put a flying copy exactly over it, outside the
                // scrolling content.
                m_lastPlaceholderRaiting.Initialize(false);
                CreatePlayerInRaiting(Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex],
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfileNmae, ref m_flyingPlayerRating, ref m_flyingPlayer,
                    m_playersContent.parent.parent, (int)m_score, m_botsCount + 1, true, 1.1f, new Vector2(m_portraitWidth, m_portraitHeight));
                m_flyingPlayer.position = m_lastPlaceholder.position;

                m_animator = m_flyingPlayer.GetComponent<Animator>();
                // ScrollPlayer renumbers places as rows slide past the copy.
                m_scrollPlayerCoroutine = StartCoroutine(ScrollPlayer());
                m_animator.Play("MoveUp");

                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Card Stand Up");


                // From place 2 down, the copy stays over the end slot while the content scrolls
                // under it: first to (m_playerPlace-1)/(m_botsCount-2) at 0.25 s per bot in
                // between, then one more step in 0.5 s. With 10 bots and place 4 that is 3/8 in
                // 1.25 s, then 2/8 in 0.5 s.
                if (m_playerPlace >= 2)
                {
                    m_endPosition = m_lastPlaceholder.position;
                    StartCoroutine(MovePlayer(m_lastPlaceholder.position + m_upperShift, 0.5f, false, delegate
                    {
                        StartCoroutine(ScrollContent((m_playerPlace - 1) / (m_botsCount - 2f), (m_botsCount - m_playerPlace - 1) * 0.25f, false, delegate
                        {
                            StartCoroutine(ScrollContent((m_playerPlace - 2) / (m_botsCount - 2f), 0.5f, false, delegate
                            {
                                SetPlayerOnPlace();
                            }));

                        }));

                    }));
                }
                else
                {
                    // For places 0 and 1, the copy travels to the current position of bot row
                    // m_botsCount-2 or m_botsCount-1. It goes via a middle point that lies
                    // 1/m_botsCount (or 1/(m_botsCount-1)) of the way from that target toward the
                    // end slot, and the content scrolls to the same fraction. With 10 bots and
                    // place 0 that is 0.1 over 2.25 s.
                    float middlePoint = 0f;
                    if (m_playerPlace == 0)
                    {
                        m_endPosition = m_botTransforms[m_botsCount - 2].position;
                        middlePoint = 1f / m_botsCount;
                        m_middlePosition = Vector3.Lerp(m_endPosition, m_lastPlaceholder.position, middlePoint);
                    }
                    else if (m_playerPlace == 1)
                    {
                        m_endPosition = m_botTransforms[m_botsCount - 1].position;
                        middlePoint = 1f / (m_botsCount - 1f);
                        m_middlePosition = Vector3.Lerp(m_endPosition, m_lastPlaceholder.position, middlePoint);
                    }
                    StartCoroutine(MovePlayer(m_lastPlaceholder.position + m_upperShift, 0.5f, false, delegate
                    {
                        // Scroll and move run in parallel with equal durations; only the move
                        // carries the continuation.
                        StartCoroutine(ScrollContent(middlePoint, (m_botsCount - m_playerPlace - 1) * 0.25f, false));
                        StartCoroutine(MovePlayer(m_middlePosition + m_upperShift, (m_botsCount - m_playerPlace - 1) * 0.25f, false, delegate
                        {
                            StartCoroutine(ScrollContent(0f, 0.5f, false));
                            StartCoroutine(MovePlayer(m_endPosition + m_upperShift, 0.5f, false, delegate
                            {
                                SetPlayerOnPlace();
                            }));
                            
                        }));
                    }));
                }
            }
            else
            {
                m_buttonOk.interactable = true;
                ActivateScroll(true);
            }
        }

        private void ActivateScroll(bool isActive)
        {
            m_leaderBord.horizontal = isActive;
            m_isScrollActive = isActive;
        }

        /// <summary>
        /// Stops ScrollPlayer, so it must already have been started by PlayerPortraitMove. It then
        /// sets the final numbers: the bot at the player's index becomes m_playerPlace + 2 and the
        /// player becomes m_playerPlace + 1.
        /// </summary>
        private void SetPlayerOnPlace()
        {
            StopCoroutine(m_scrollPlayerCoroutine);
            m_scrollPlayerCoroutine = null;

            m_animator.Play("MoveDown");
            m_playersInRating[m_playerPlace].SetPlace(m_playerPlace + 2);
            m_flyingPlayerRating.SetPlace(m_playerPlace + 1);

            // Collapsing the end slot while widening the inner slot over 0.25 s shifts the rows,
            // so the inner slot opens under the copy.
            StartCoroutine(ResizePortrait(m_lastPlaceholder, new Vector2(0f, m_portraitHeight), 0.25f));
            StartCoroutine(ResizePortrait(m_placeholder, new Vector2(m_portraitWidth, m_portraitHeight), 0.25f));
            // Drop by m_upperShift in 0.75 s; the second move to the same position only waits 2 s
            // before the crowns appear.
            StartCoroutine(MovePlayer(m_endPosition, 0.75f, false, delegate
            {
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Card Landing");

                StartCoroutine(MovePlayer(m_endPosition, 2f, false, delegate
                {
                    // Crown indices 0 to 2 go to the top three rows: the player's slot takes the
                    // crown of its place and the bot indices shift around it. The else branch
                    // needs at least three bots, and the garland sound plays only when the player
                    // is in the top three.
                    if(m_playerPlace == 0)
                    {
                        m_placeholderRaiting.SetCrown(0);
                        m_playersInRating[0].SetCrown(1);
                        m_playersInRating[1].SetCrown(2);
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
                    }
                    else if (m_playerPlace == 1)
                    {
                        m_playersInRating[0].SetCrown(0);
                        m_placeholderRaiting.SetCrown(1);
                        m_playersInRating[1].SetCrown(2);
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
                    }
                    else if (m_playerPlace == 2)
                    {
                        m_playersInRating[0].SetCrown(0);
                        m_playersInRating[1].SetCrown(1);
                        m_placeholderRaiting.SetCrown(2);
                        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
                    }
                    else
                    {
                        m_playersInRating[0].SetCrown(0);
                        m_playersInRating[1].SetCrown(1);
                        m_playersInRating[2].SetCrown(2);
                    }
                    // Reveal the real slot and remove the copy, then unlock the window.
                    m_placeholderRaiting.Initialize(true);

                    Destroy(m_flyingPlayer.gameObject);

                    m_buttonOk.interactable = true;
                    ActivateScroll(true);
                }));
            }));
        }

        /// <summary>
        /// Returns the new row through the ref parameters; a sizeDelta with x of 0 gives a
        /// collapsed slot.
        /// </summary>
        private void CreatePlayerInRaiting(Sprite sprite, string name, ref PlayerInRating playerInRating, ref RectTransform player, Transform parent, 
            int score, int place, bool isActive, float scale, Vector2 sizeDelta)
        {
            playerInRating = Instantiate(m_playerObject, parent).GetComponent<PlayerInRating>();
            player = playerInRating.GetComponent<RectTransform>();
            playerInRating.Initialize(sprite, name, score, place, isActive);
            player.localScale = Vector3.one * scale;
            player.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Maps 0..1 onto 0..1 along a decelerating curve: t of 0 gives 0, 0.5 gives about 0.618,
        /// and 1 gives 1.
        /// </summary>
        private float CalculateSlowDown(float t)
        {
            return (Mathf.Sqrt(1f + 8f * t) - 1f) / 2f;
        }

        /// <summary>
        /// Lerps the ScrollRect's normalized position by elapsed Time.time over scrollTime, then
        /// snaps to endPosition because the last frame stops short of 1. With a scrollTime of 0, as
        /// for place m_botsCount-1 in PlayerPortraitMove, it snaps at once; onFinish runs after the
        /// snap.
        /// </summary>
        private IEnumerator ScrollContent(float endPosition, float scrollTime, bool isSlowDown, Action onFinish = null) 
        {
            float startTime = Time.time;
            float startPosition = m_leaderBord.horizontalNormalizedPosition;
            while (Time.time < startTime + scrollTime)
            {
                if (isSlowDown)
                {
                    m_leaderBord.horizontalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, CalculateSlowDown((Time.time - startTime) / scrollTime));
                }
                else
                {
                    m_leaderBord.horizontalNormalizedPosition = Mathf.Lerp(startPosition, endPosition, (Time.time - startTime) / scrollTime);
                }
                yield return null;
            }
            m_leaderBord.horizontalNormalizedPosition = endPosition;
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Endless per-frame check, stopped only by SetPlayerOnPlace. Starting from the last bot,
        /// each time the copy's x falls left of the current target row, the player takes that row's
        /// number, the bot moves down one place, and the target steps one row up the ranking.
        /// </summary>
        private IEnumerator ScrollPlayer()
        {
            int currentTarget = m_botsCount - 1;
            while (true)
            {
                if ((m_flyingPlayer.position.x < m_botTransforms[currentTarget].position.x))
                {
                    m_flyingPlayerRating.SetPlace(currentTarget + 1);
                    m_playersInRating[currentTarget].SetPlace(currentTarget + 2);
                    --currentTarget;
                    m_animator.Play("MoveBack");
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("levelcomplete/Cards Click");
                }
                yield return null;
            }
        }

        /// <summary>
        /// Rebuilding the content layout every frame makes the neighbouring rows follow the size
        /// change.
        /// </summary>
        private IEnumerator ResizePortrait(RectTransform rect, Vector2 endSize, float resizeTime)
        {
            float startTime = Time.time;
            Vector2 startSize = rect.sizeDelta;
            while (Time.time < startTime + resizeTime)
            {
                rect.sizeDelta = Vector2.Lerp(startSize, endSize, (Time.time - startTime) / resizeTime);
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
                yield return null;
            }
            rect.sizeDelta = endSize;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_playersContent);
        }

        /// <summary>
        /// Same timing and final snap as ScrollContent, applied to the flying copy's world
        /// position.
        /// </summary>
        private IEnumerator MovePlayer(Vector3 endPosition, float moveTime, bool isSlowDown, Action onFinish = null)
        {
            float startTime = Time.time;
            Vector3 startPosition = m_flyingPlayer.position;
            while (Time.time < startTime + moveTime)
            {
                if (isSlowDown)
                {
                    m_flyingPlayer.transform.position = Vector3.Lerp(startPosition, endPosition, CalculateSlowDown((Time.time - startTime) / moveTime));
                }
                else
                {
                    m_flyingPlayer.transform.position = Vector3.Lerp(startPosition, endPosition, (Time.time - startTime) / moveTime);
                }
                yield return null;
            }
            m_flyingPlayer.transform.position = endPosition;
            if (onFinish != null)
            {
                onFinish();
            }
        }

		/// <summary>
		/// Counts up from 0 at 10,000 points per second of frame time, so 25,000 takes about 2.5 s.
		/// It then shows the exact end value and calls onFinish once; an end of 0 or less finishes
		/// on the first frame.
		/// </summary>
		private IEnumerator ScoreAnim(int end, Action onFinish)
		{
			bool Iscalculate = true;
			float curentscore = 0f;
			while(Iscalculate)
			{
				curentscore += Time.deltaTime*10000;
				m_levelScore.text = ((int)curentscore).ToString();
				
				if(curentscore>=end)
				{
					Iscalculate = false;
					m_levelScore.text = end.ToString();
					if(onFinish != null)
				        onFinish();
				}
				
				yield return null;
			}
		}

		#endregion

        #region PrivateClass

        /// <summary>
        /// Keeps an avatar and a name together so the shuffle moves them as a pair.
        /// </summary>
        private class BotData
        {
            public Sprite avatar;
            public string name;
        }

        #endregion
    }
}
