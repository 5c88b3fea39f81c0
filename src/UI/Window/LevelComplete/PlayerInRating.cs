/*
 * Shows one leaderboard card. The full Initialize fills in avatar, name, score and place, while
 * the one-argument Initialize only toggles the content object, which lets a row serve as a hidden
 * placeholder. SetPlace renumbers the card, SetCrown sets a crown sprite by index and fades it in,
 * and OnDestroy stops that fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelComplete
{
    public class PlayerInRating : MonoBehaviour
    {
        #region ObjectField

        [SerializeField]
        private Image m_avatar;
        [SerializeField]
        private Image m_crowm;
        [SerializeField]
        private Text m_name;
        [SerializeField]
        private Text m_score;
        [SerializeField]
        private Text m_place;
        [SerializeField]
        private List<Sprite> m_crowmsTexture;
        [SerializeField]
        private GameObject m_content;

        #endregion

        #region PrivateField

        private int m_scoreCount;
        private int m_placeCount;
        private Coroutine m_fadeCoroutine;

        #endregion

        #region PublicProperty

        public int Score { get { return m_scoreCount; } }

        #endregion

        #region PublicMethods

        public void Initialize(Sprite avatar, string name, int score, int place, bool isActive)
        {
            m_avatar.sprite = avatar;
            m_name.text = name;
            m_scoreCount = score;
            m_score.text = m_scoreCount.ToString();
            m_placeCount = place;
            m_place.text = m_placeCount.ToString();
            // Only m_content is toggled; the row's own GameObject stays active.
            m_content.SetActive(isActive);
        }

        public void Initialize(bool isActive)
        {
            m_content.SetActive(isActive);
        }

        /// <summary>
        /// A negative index hides the crown; any other index must lie within m_crowmsTexture, and
        /// the crown then fades from transparent to white over 1 s.
        /// </summary>
        public void SetCrown(int index)
        {
            if (index < 0)
            {
                m_crowm.gameObject.SetActive(false);
            }
            else
            {
                m_crowm.sprite = m_crowmsTexture[index];
                m_crowm.gameObject.SetActive(true);
                // Only the latest fade is kept, for OnDestroy to stop.
                m_fadeCoroutine = StartCoroutine(ShowFromFade(1f));
            }
        }

        public void SetPlace(int place)
        {
            m_placeCount = place;
            m_place.text = m_placeCount.ToString();
        }

        #endregion

        #region PrivateMethods

        private IEnumerator ShowFromFade(float fadeTime)
        {
            float startTime = Time.time;
            while (Time.time < startTime + fadeTime)
            {
                // Alpha rises linearly with elapsed time and ends exactly white after the loop.
                m_crowm.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, 1f, (Time.time - startTime) / fadeTime));
                yield return null;
            }
            m_crowm.color = Color.white;
        }

		#endregion

        #region MonoBehaviour

		private void OnDestroy()
		{
            if (m_fadeCoroutine != null)
            {
                StopCoroutine(m_fadeCoroutine);
                m_fadeCoroutine = null;
            }
        }

        #endregion
    }
}
