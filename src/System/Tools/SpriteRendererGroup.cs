using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// A group of sprites under one object, shown, hidden or faded together (a star building item
    /// stage, a puzzle map layer).
    /// </summary>
    public class SpriteRendererGroup : MonoBehaviour
    {
        /// <summary>
        /// Whether the star building view scrolls to this group before it is upgraded.
        /// </summary>
        [SerializeField] private bool m_isNeedToScroll;

        public bool IsNeedToScroll
        {
            get { return m_isNeedToScroll; }
        }

        public void SetProgress()
        {
            gameObject.SetActive(true);
            SetAlpha(1f);
        }

        public void SetDeactivateProgress()
        {
            gameObject.SetActive(true);
            SetAlpha(1f);
        }

        public void Deactivate(float fadeTime)
        {
            SetUpgrade(null, fadeTime, null, false);
        }

        /// <summary>
        /// Fades the group in (isShow) or out over fadeTime, with the magic animation on it while it
        /// fades, then calls onFinish. A group faded out ends inactive.
        /// </summary>
        public void SetUpgrade(GameObject magicAnimation, float fadeTime, Action onFinish, bool isShow)
        {
            gameObject.SetActive(true);
            GameObject magic = magicAnimation != null ? Instantiate(magicAnimation, transform) : null;
            StartCoroutine(Fade(isShow ? 0f : 1f, isShow ? 1f : 0f, fadeTime, () =>
            {
                if (magic != null)
                {
                    Destroy(magic);
                }
                if (!isShow)
                {
                    gameObject.SetActive(false);
                }
                if (onFinish != null)
                {
                    onFinish();
                }
            }));
        }

        private IEnumerator Fade(float from, float to, float time, Action onFinish)
        {
            float elapsed = 0f;
            while (elapsed < time)
            {
                SetAlpha(from + (to - from) * elapsed / time);
                elapsed += Time.deltaTime;
                yield return null;
            }
            SetAlpha(to);
            onFinish();
        }

        private void SetAlpha(float alpha)
        {
            foreach (SpriteRenderer sprite in gameObject.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
            }
        }
    }
}
