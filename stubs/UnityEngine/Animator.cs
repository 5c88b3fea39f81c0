// Stand-in for Unity's engine: Animator with placeholder clips that send declared animation events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		class ClipEvent
		{
			public string message;
			public float time;
		}

		// Played on OnEnable and by Rebind (the start declares it).
		public string defaultState;
		Dictionary<string, List<ClipEvent>> m_events = new Dictionary<string, List<ClipEvent>>();
		[NonSerialized] string m_state;
		[NonSerialized] float m_stateTime;
		[NonSerialized] int m_fired;
		[NonSerialized] int m_playId;

		public void AddEvent(string state, string message, float time)
		{
			List<ClipEvent> list;
			if (!m_events.TryGetValue(state, out list))
				m_events[state] = list = new List<ClipEvent>();
			list.Add(new ClipEvent { message = message, time = time });
			list.Sort((a, b) => a.time.CompareTo(b.time));
		}

		public void Play(string stateName)
		{
			m_state = stateName;
			m_stateTime = 0f;
			m_fired = 0;
			m_playId++;
		}

		/// <summary>
		/// Jumps straight to the state named like the trigger, unlike Unity, where SetTrigger only
		/// sets a parameter that the controller's transitions read.
		/// </summary>
		public void SetTrigger(string name)
		{
			Play(name);
		}

		public void Rebind()
		{
			Play(defaultState);
		}

		internal string CurrentState
		{
			get { return m_state; }
		}

		internal override void OnEngineEnable()
		{
			Play(defaultState);
		}

		// Called once a frame while active and enabled.
		internal void Tick(float dt)
		{
			List<ClipEvent> list;
			if (m_state == null || !m_events.TryGetValue(m_state, out list))
				return;
			int playId = m_playId;
			m_stateTime += dt;
			while (m_live && m_playId == playId && m_fired < list.Count && list[m_fired].time <= m_stateTime + 1e-4f)
			{
				string message = list[m_fired].message;
				m_fired++;
				EngineHost.SendToObject(m_gameObject, message);
			}
		}
	}
}
