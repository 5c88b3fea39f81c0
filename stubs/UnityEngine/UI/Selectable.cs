// Stand-in for Unity's engine: UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, InputField, ScrollRect).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		bool m_interactable = true;

		public bool interactable
		{
			get { return m_interactable; }
			set { m_interactable = value; }
		}
	}

	/// <summary>
	/// Has no pointer or submit handlers, unlike Unity's Button, which invokes onClick from them.
	/// </summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_onClick; }
			set { m_onClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		bool m_isOn;
		ToggleGroup m_group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				if (m_group != null)
					m_group.m_toggles.Remove(this);
				m_group = value;
				if (m_group != null && isActiveAndEnabled)
				{
					m_group.Register(this);
					if (m_isOn)
						m_group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_isOn; }
			set { Set(value, true); }
		}

		internal void Set(bool value, bool sendCallback)
		{
			if (m_isOn == value)
				return;
			m_isOn = value;
			if (m_group != null && m_group.isActiveAndEnabled && isActiveAndEnabled)
			{
				if (m_isOn || (!m_group.AnyTogglesOn() && !m_group.allowSwitchOff))
				{
					m_isOn = true;
					m_group.NotifyToggleOn(this);
				}
			}
			if (sendCallback)
				onValueChanged.Invoke(m_isOn);
		}

		void OnEnable()
		{
			if (m_group != null)
				m_group.Register(this);
		}

		void OnDisable()
		{
			if (m_group != null)
				m_group.m_toggles.Remove(this);
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		bool m_allowSwitchOff;
		[NonSerialized] internal List<Toggle> m_toggles = new List<Toggle>();

		public bool allowSwitchOff
		{
			get { return m_allowSwitchOff; }
			set { m_allowSwitchOff = value; }
		}

		internal void Register(Toggle t)
		{
			if (!m_toggles.Contains(t))
				m_toggles.Add(t);
		}

		internal bool AnyTogglesOn()
		{
			return m_toggles.Exists(t => t.isOn);
		}

		internal void NotifyToggleOn(Toggle on)
		{
			foreach (Toggle t in m_toggles.ToArray())
			{
				if (t != on)
					t.isOn = false;
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float>
		{
		}

		float m_minValue;
		float m_maxValue = 1f;
		bool m_wholeNumbers;
		float m_value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue
		{
			get { return m_minValue; }
			set { m_minValue = value; Set(m_value); }
		}

		public float maxValue
		{
			get { return m_maxValue; }
			set { m_maxValue = value; Set(m_value); }
		}

		public bool wholeNumbers
		{
			get { return m_wholeNumbers; }
			set { m_wholeNumbers = value; Set(m_value); }
		}

		public float value
		{
			get { return m_value; }
			set { Set(value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_minValue, m_maxValue);
			if (m_wholeNumbers)
				v = (float)Math.Round(v);
			if (v == m_value)
				return;
			m_value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public class SubmitEvent : UnityEvent<string>
		{
		}

		string m_text = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? "";
				if (v == m_text)
					return;
				m_text = v;
				onValueChanged.Invoke(v);
			}
		}

		/// <summary>
		/// Does nothing here; Unity gives the field focus and starts editing.
		/// </summary>
		public void ActivateInputField()
		{
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		bool m_horizontal = true;
		float m_horizontalNormalizedPosition;
		RectTransform m_content;

		public bool horizontal
		{
			get { return m_horizontal; }
			set { m_horizontal = value; }
		}

		// Read from and written to the content's place in its parent, the viewport (centre pivot):
		// 0 shows the content's left end, 1 its right end.
		public float horizontalNormalizedPosition
		{
			get
			{
				if (m_content == null)
					return m_horizontalNormalizedPosition;
				float view = ((RectTransform)m_content.parent).sizeDelta.x, hidden = m_content.sizeDelta.x - view;
				float contentMin = m_content.localPosition.x - m_content.pivot.x * m_content.sizeDelta.x;
				if (hidden <= 0f)
					return -view / 2f > contentMin ? 1f : 0f;
				return (-view / 2f - contentMin) / hidden;
			}
			set
			{
				m_horizontalNormalizedPosition = value;
				if (m_content == null)
					return;
				float view = ((RectTransform)m_content.parent).sizeDelta.x, hidden = m_content.sizeDelta.x - view;
				Vector3 p = m_content.localPosition;
				m_content.localPosition = new Vector3(-view / 2f - value * hidden + m_content.pivot.x * m_content.sizeDelta.x, p.y, p.z);
			}
		}

		public RectTransform content
		{
			get { return m_content; }
			set { m_content = value; }
		}
	}
}
