// Stand-in for Unity's engine: the deep copy behind Object.Instantiate (serialized fields, references remapped into the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

		class RefComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if ((object)original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original is GameObject g ? g : original is Component c ? c.m_gameObject : null;
			if (srcRoot == null)
			{
				Object copy = (Object)CopyObject(original, original.GetType(), new Dictionary<Object, Object>(new RefComparer()), 0, true);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Build(srcRoot, map, pairs);
			root.m_name = srcRoot.m_name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, p.Key.GetType(), map);
			if (parent != null)
				root.m_transform.SetParent(parent, false);
			else if ((object)srcRoot.m_transform.m_parent != null)
			{
				root.m_transform.m_localPosition = srcRoot.m_transform.position;
				root.m_transform.m_localRotation = srcRoot.m_transform.rotation;
			}
			EngineHost.SyncTree(root);
			Object result;
			return map.TryGetValue(original, out result) ? result : root;
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_name, true);
			dst.m_activeSelf = src.m_activeSelf;
			map[src] = dst;
			RectTransform st = src.m_transform, dt = dst.m_transform;
			map[st] = dt;
			dt.m_localPosition = st.m_localPosition;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			dt.m_sizeDelta = st.m_sizeDelta;
			dt.m_pivot = st.m_pivot;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
					((Behaviour)n).m_enabled = b.m_enabled;
				dst.AttachComponent(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.m_children)
			{
				GameObject cc = Build(child.m_gameObject, map, pairs);
				cc.m_transform.m_parent = dt;
				dt.m_children.Add(cc.m_transform);
			}
			return dst;
		}

		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (s_fields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engine;
				if (!engine && t.Assembly != type.Assembly && !IsUserAssembly(t.Assembly))
					break;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (IsSerialized(f, engine))
						list.Add(f);
				}
			}
			s_fields[type] = list;
			return list;
		}

		static bool IsUserAssembly(Assembly a)
		{
			string n = a.GetName().Name;
			return !(n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard");
		}

		// Engine types copy all their state; a script's field is copied where Unity would serialize it.
		static bool IsSerialized(FieldInfo f, bool engine)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly && !engine)
				return false;
			return engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			// Any struct passes here, even one without [Serializable], which Unity's serializer
			// leaves out.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
				return false;
			// Arrays and lists nested in one another pass here when their innermost element does,
			// while Unity serializes neither a jagged array nor a list of lists.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return false;
			return t.Assembly == s_engine || IsUserAssembly(t.Assembly) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(type))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0, f.DeclaringType.Assembly == s_engine));
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (v == null)
			{
				if (engine || depth > 7)
					return null;
				if (declared == typeof(string))
					return "";
				if (declared.IsArray)
					return Array.CreateInstance(declared.GetElementType(), 0);
				if (!typeof(Object).IsAssignableFrom(declared) && declared.IsClass && declared != typeof(string) && declared.GetConstructor(Type.EmptyTypes) != null)
					return Activator.CreateInstance(declared);
				return null;
			}
			Type t = v.GetType();
			if (v is Object o)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			// A struct comes back unchanged, so an Object reference inside it still points into
			// the original, where Unity would redirect references to objects of the cloned
			// hierarchy.
			if (t.IsValueType || v is string)
				return v;
			if (v is Delegate d)
				return Rebind(d, map);
			if (depth > 10)
				return null;
			if (v is Array arr)
			{
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					na.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, depth + 1, engine), i);
				return na;
			}
			if (t.Assembly != s_engine && !t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>))))
				return v;
			return CopyObject(v, t, map, depth + 1, engine);
		}

		static object CopyObject(object v, Type t, Dictionary<Object, Object> map, int depth, bool inEngine)
		{
			object n;
			try
			{
				n = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				n = RuntimeHelpers.GetUninitializedObject(t);
			}
			if (v is IDictionary sd && n is IDictionary nd)
			{
				nd.Clear();
				foreach (DictionaryEntry e in sd)
					nd[CopyValue(e.Key, typeof(object), map, depth, true)] = CopyValue(e.Value, typeof(object), map, depth, true);
			}
			else if (v is IList sl && n is IList nl && !t.IsArray)
			{
				nl.Clear();
				Type et = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
				foreach (object e in sl)
					nl.Add(CopyValue(e, et, map, depth, inEngine));
			}
			for (Type b = t; b != null && b != typeof(object) && (b.Assembly == s_engine || IsUserAssembly(b.Assembly)); b = b.BaseType)
			{
				bool engine = b.Assembly == s_engine;
				foreach (FieldInfo f in b.GetFields(Fields))
				{
					if (IsSerialized(f, engine))
						f.SetValue(n, CopyValue(f.GetValue(v), f.FieldType, map, depth, engine));
				}
			}
			return n;
		}

		static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				Delegate p = part;
				Object m;
				if (part.Target is Object target && map.TryGetValue(target, out m))
					p = Delegate.CreateDelegate(part.GetType(), m, part.Method);
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}
}
