// Stand-in for Unity's engine: UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text).
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		Color m_color = Color.white;
		bool m_raycastTarget = true;
		float m_crossFadeAlpha = 1f;

		public Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}

		public bool raycastTarget
		{
			get { return m_raycastTarget; }
			set { m_raycastTarget = value; }
		}

		// Alpha that the last CrossFadeAlpha faded to.
		public float crossFadeAlpha
		{
			get { return m_crossFadeAlpha; }
		}

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			// Sets the target at once, ignoring duration and time scale; Unity fades the
			// renderer's alpha over time.
			m_crossFadeAlpha = alpha;
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		Sprite m_sprite;
		Sprite m_overrideSprite;
		float m_fillAmount = 1f;
		bool m_preserveAspect;

		public Sprite sprite
		{
			get { return m_sprite; }
			set { m_sprite = value; }
		}

		public Sprite overrideSprite
		{
			get { return m_overrideSprite != null ? m_overrideSprite : m_sprite; }
			set { m_overrideSprite = value; }
		}

		public float fillAmount
		{
			get { return m_fillAmount; }
			set { m_fillAmount = Mathf.Clamp01(value); }
		}

		public bool preserveAspect
		{
			get { return m_preserveAspect; }
			set { m_preserveAspect = value; }
		}

		public void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s != null)
				rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}
}
