// Stand-in for Unity's engine: the host loop (frames, messages, coroutines, destroys, triggers) that the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>
		/// Each Step moves time forward by exactly this amount, where Unity uses the measured
		/// length of each frame.
		/// </summary>
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly Dictionary<int, GameObject> s_byId = new Dictionary<int, GameObject>();
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
		static HashSet<(int, int)> s_overlaps = new HashSet<(int, int)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static bool BuildingPrefabs { get; set; }
		public static Vector3 MousePosition { get; set; }
		public static bool QuitRequested { get; private set; }
		public static event Action Quitting;
		public static Texture2D CursorTexture { get; internal set; }

		public static IReadOnlyList<GameObject> Roots
		{
			get { return s_objects.FindAll(go => (object)go.m_transform.m_parent == null && !go.m_destroyed); }
		}

		internal static List<GameObject> SceneObjects
		{
			get { return s_objects; }
		}

		public static void Reset(int seed)
		{
			foreach (GameObject go in s_objects)
				MarkDestroyed(go);
			foreach (GameObject go in s_prefabs.Values)
				MarkDestroyed(go);
			s_objects.Clear();
			s_byId.Clear();
			s_prefabs.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_overlaps.Clear();
			BuildingPrefabs = false;
			MousePosition = Vector3.zero;
			QuitRequested = false;
			CursorTexture = null;
			Object.ResetIds();
			Time.s_time = 0;
			Time.s_unscaledTime = 0;
			Time.s_frameCount = 0;
			Time.s_timeScale = 1f;
			Random.InitState(seed);
			Camera.Reset();
			Screen.Reset();
			Application.ClearLogHandlers();
			PlayerPrefs.Reload();
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
				c.m_destroyed = true;
			foreach (Transform t in go.m_transform.m_children)
				MarkDestroyed(t.m_gameObject);
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			s_prefabs[path] = prefab;
		}

		internal static GameObject GetPrefab(string path)
		{
			GameObject go;
			return s_prefabs.TryGetValue(path, out go) && go != null ? go : null;
		}

		public static GameObject FindByInstanceId(int id)
		{
			GameObject go;
			return s_byId.TryGetValue(id, out go) && !go.m_destroyed ? go : null;
		}

		public static void SendMouse(GameObject go, string message)
		{
			if (go == null || go.m_asset || !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed)
					Send(mb, message);
			}
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < n && !QuitRequested; i++)
				Step();
		}

		public static void Step()
		{
			Time.s_frameCount++;
			Time.s_unscaledTime += FrameTime;
			Time.s_time += (double)FrameTime * Time.s_timeScale;
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.m_live && !mb.m_started)
				{
					mb.m_started = true;
					Send(mb, "Start");
				}
			}
			if (Time.s_frameCount == 1)
			{
				// The player gains focus at launch.
				foreach (MonoBehaviour mb in live)
				{
					if (mb.m_live)
						Send(mb, "OnApplicationFocus", true);
				}
			}
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.m_live && mb.m_started)
					Send(mb, "Update");
			}
			RunCoroutines();
			TickAnimators();
			// Trigger contacts are checked here, after Update and coroutines, whereas Unity sends
			// OnTriggerEnter2D from its physics step, which runs before Update.
			CheckTriggers();
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.m_live && mb.m_started)
					Send(mb, "LateUpdate");
			}
			ProcessDestroys();
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
				{
					if (c is MonoBehaviour mb && mb.m_live)
						list.Add(mb);
				}
			}
			return list;
		}

		internal static void Register(GameObject go)
		{
			if (go.m_asset)
				return;
			s_objects.Add(go);
			s_byId[go.m_id] = go;
		}

		internal static void RequestQuit()
		{
			QuitRequested = true;
			Action h = Quitting;
			if (h != null)
				h();
		}

		// Messages

		static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			var key = (type, name, args.Length);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != args.Length)
						continue;
					bool ok = true;
					for (int i = 0; i < ps.Length; i++)
					{
						if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
							ok = false;
					}
					if (ok)
					{
						found = m;
						break;
					}
				}
			}
			s_methods[key] = found;
			return found;
		}

		// Calls a message on one behaviour; an exception is logged. False when it has no such method.
		internal static bool Send(Behaviour target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name, args);
			if (m == null)
				return false;
			try
			{
				object r = m.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb && mb.InScene && mb.m_gameObject.activeInHierarchy)
					StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		// SendMessage: every MonoBehaviour on the object that has the method.
		internal static void SendToObject(GameObject go, string name)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed)
					received |= Send(mb, name);
			}
			if (!received)
				Debug.LogError("AnimationEvent '" + name + "' has no receiver!");
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is Behaviour b)
					b.Sync();
			}
			foreach (Transform t in go.m_transform.m_children.ToArray())
				SyncTree(t.m_gameObject);
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (ReferenceEquals(co.m_owner, owner) && (routine == null || ReferenceEquals(co.m_routine, routine)))
					co.Stop();
			}
		}

		static void RunCoroutines()
		{
			// Repeated so that a coroutine waiting on one that just finished resumes this frame.
			for (bool advanced = true; advanced;)
			{
				advanced = false;
				foreach (Coroutine co in s_coroutines.ToArray())
				{
					if (co.m_done)
						continue;
					MonoBehaviour owner = co.m_owner;
					if (!owner.InScene || !owner.m_gameObject.activeInHierarchy)
					{
						co.Stop();
						continue;
					}
					if (co.Ready)
					{
						co.Advance();
						advanced = true;
					}
				}
			}
			s_coroutines.RemoveAll(co => co.m_done);
		}

		// Animators and triggers

		static void TickAnimators()
		{
			float dt = Time.deltaTime;
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components.ToArray())
				{
					if (c is Animator a && a.m_live)
						a.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Any two live BoxCollider2D boxes that begin to overlap get OnTriggerEnter2D, without the
		/// Rigidbody2D, isTrigger and layer conditions Unity applies, and no stay or exit messages
		/// are sent.
		/// </summary>
		static void CheckTriggers()
		{
			List<BoxCollider2D> cols = new List<BoxCollider2D>();
			List<Bounds> bounds = new List<Bounds>();
			foreach (GameObject go in s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
				{
					if (c is BoxCollider2D b && b.m_live)
					{
						cols.Add(b);
						bounds.Add(b.bounds);
					}
				}
			}
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			List<(BoxCollider2D, BoxCollider2D)> entered = new List<(BoxCollider2D, BoxCollider2D)>();
			int[] order = new int[cols.Count];
			for (int i = 0; i < order.Length; i++)
				order[i] = i;
			Array.Sort(order, (p, q) => bounds[p].min.x.CompareTo(bounds[q].min.x));
			for (int oi = 0; oi < order.Length; oi++)
			{
				int i = order[oi];
				Bounds a = bounds[i];
				for (int oj = oi + 1; oj < order.Length; oj++)
				{
					int j = order[oj];
					Bounds b = bounds[j];
					if (b.min.x >= a.max.x)
						break;
					if (a.min.y < b.max.y && a.max.y > b.min.y)
					{
						var key = cols[i].m_id < cols[j].m_id ? (cols[i].m_id, cols[j].m_id) : (cols[j].m_id, cols[i].m_id);
						now.Add(key);
						if (!s_overlaps.Contains(key))
							entered.Add(cols[i].m_id < cols[j].m_id ? (cols[i], cols[j]) : (cols[j], cols[i]));
					}
				}
			}
			s_overlaps = now;
			foreach (var pair in entered)
			{
				SendTrigger(pair.Item1, pair.Item2);
				SendTrigger(pair.Item2, pair.Item1);
			}
		}

		static void SendTrigger(Collider2D self, Collider2D other)
		{
			if (self.m_destroyed || !self.m_gameObject.activeInHierarchy)
				return;
			foreach (Component c in self.m_gameObject.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed)
					Send(mb, "OnTriggerEnter2D", other);
			}
		}

		// Destroy

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (obj.m_destroyPending)
				return;
			obj.m_destroyPending = true;
			s_destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
		}

		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				List<Object> due = new List<Object>();
				s_destroys.RemoveAll(p =>
				{
					if (p.Value > Time.s_time + 1e-5)
						return false;
					due.Add(p.Key);
					return true;
				});
				if (due.Count == 0)
					return;
				foreach (Object o in due)
					DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.m_destroyed)
				return;
			if (o is GameObject go)
			{
				Teardown(go);
				if ((object)go.m_transform.m_parent != null)
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				go.m_transform.m_parent = null;
				Forget(go);
			}
			else if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				o.m_destroyPending = false;
			}
			else if (o is Component c)
			{
				TeardownComponent(c);
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
			}
			else
				o.m_destroyed = true;
		}

		static void Teardown(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				TeardownComponent(c);
			foreach (Transform t in go.m_transform.m_children.ToArray())
				Teardown(t.m_gameObject);
		}

		static void TeardownComponent(Component c)
		{
			if (!(c is Behaviour b))
				return;
			if (b.m_live)
			{
				b.m_live = false;
				b.OnEngineDisable();
				if (b is MonoBehaviour)
					Send(b, "OnDisable");
			}
			if (b is MonoBehaviour mb)
			{
				StopCoroutines(mb, null);
				if (mb.m_awoken)
					Send(mb, "OnDestroy");
			}
		}

		static void Forget(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
				c.m_destroyed = true;
			s_objects.Remove(go);
			s_byId.Remove(go.m_id);
			foreach (Transform t in go.m_transform.m_children)
				Forget(t.m_gameObject);
		}
	}
}
