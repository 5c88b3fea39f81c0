// Stand-in for Unity's engine: Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return (object)m_gameObject == null ? null : m_gameObject.m_transform; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_live;
		[NonSerialized] internal bool m_started;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				Sync();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_live; }
		}

		internal bool InScene
		{
			get { return (object)m_gameObject != null && !m_gameObject.m_asset && !m_destroyed && !m_gameObject.m_destroyed; }
		}

		// Brings Awake/OnEnable/OnDisable up to date with the object's state.
		internal void Sync()
		{
			if (!InScene)
				return;
			if (!m_awoken && m_gameObject.activeInHierarchy)
			{
				m_awoken = true;
				if (this is MonoBehaviour)
					EngineHost.Send(this, "Awake");
			}
			bool want = InScene && m_enabled && m_gameObject.activeInHierarchy;
			if (want && !m_live)
			{
				m_live = true;
				OnEngineEnable();
				if (this is MonoBehaviour)
					EngineHost.Send(this, "OnEnable");
			}
			else if (!want && m_live)
			{
				m_live = false;
				OnEngineDisable();
				if (this is MonoBehaviour)
					EngineHost.Send(this, "OnDisable");
			}
			if (this is MonoBehaviour mb && !m_gameObject.activeInHierarchy)
				EngineHost.StopCoroutines(mb, null);
		}

		internal virtual void OnEngineEnable()
		{
		}

		internal virtual void OnEngineDisable()
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!InScene || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				EngineHost.StopCoroutines(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null);
		}
	}
}
