// Stands in for the boot scene and the prefabs Unity's editor would hold: builds them and fills their serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.System.Application;
using Object = UnityEngine.Object;

namespace Start
{
    public static partial class SceneBuilder
    {
        /// <summary>
        /// DeclaredOnly makes each type in a chain give only its own fields. SerializedFields then
        /// walks the base types itself to reach inherited fields.
        /// </summary>
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// This limits how deep objects are nested inside objects. Past this depth, Make returns
        /// null for GameObject and Component fields, and those fields keep whatever they held.
        /// </summary>
        private const int MaxDepth = 16;

        /// <summary>
        /// Only types from this assembly get their fields filled, get wired and get their
        /// after-actions run. Engine components are only added.
        /// </summary>
        private static Assembly GameAssembly { get { return typeof(ApplicationContainer).Assembly; } }
        // Indexes of the list elements being built, outermost first (the table's values read them).
        private static readonly List<int> s_index = new List<int>();

        /// <summary>Builds the prefabs and instantiates the boot scene's root (ApplicationContainer).</summary>
        public static GameObject Build()
        {
            // The flag is cleared in the finally block, so it is reset even when building a prefab
            // throws.
            EngineHost.BuildingPrefabs = true;
            GameObject prefab;
            try
            {
                // The root prefab has no table spec and starts at depth 0. Its own fields lead to
                // every other controller prefab through s_table.
                prefab = NewPrefab("ApplicationContainer", new[] { typeof(ApplicationContainer) }, null, 0);
                foreach (KeyValuePair<string, Spec> path in PathPrefabs())
                {
                    // Each path prefab is named after the last segment of its path (for example
                    // "Prefabs/Match3/hammer" becomes "hammer") and registered under the full
                    // path.
                    EngineHost.RegisterPrefab(path.Key, NewPrefab(Leaf(path.Key), path.Value.Types, path.Value, 0));
                }
            }
            finally
            {
                EngineHost.BuildingPrefabs = false;
            }
            GameObject scene = Object.Instantiate(prefab);
            // The name is set explicitly after instantiating, so the scene root always carries
            // this exact name.
            scene.name = "ApplicationContainer";
            return scene;
        }

        /// <summary>What the scene holds in one serialized field (or for one path).</summary>
        private sealed class Spec
        {
            public bool Prefab;                // a prefab asset the code instantiates, not a child
            public Type[] Types = new Type[0]; // components on the object made for the field
            /// <summary>
            /// The object is deactivated in Dress before any component is added to it.
            /// </summary>
            public bool Inactive;
            public bool Empty;                 // left empty in the inspector (the code sets it)
            /// <summary>
            /// The count is read at build time, so it can depend on the list indexes that Index
            /// reports.
            /// </summary>
            public Func<int> Count;            // list / array length
            public Func<int, Spec> Item;       // spec of each list element
            public Func<object> Value;         // a fixed value
            public string State;               // Animator default state
            public object[] Events;            // Animator events: state, message, time, ...
            public Func<Spec> Wrap;            // the element sits in a container object of this spec
            public bool Self;                  // the component sits on the script's own object
            public Action<GameObject> Setup;   // placing and sizing done after the components
        }

        /// <summary>
        /// The new object has no parent. Only Make's Child calls give an object a parent.
        /// </summary>
        private static GameObject NewPrefab(string name, Type[] types, Spec spec, int depth)
        {
            GameObject go = new GameObject(name);
            Dress(go, types, spec, depth);
            return go;
        }

        /// <summary>
        /// The steps run in order: deactivate, add components, set up the Animator, then Setup.
        /// Setup runs last so it can reach components and fields that are already filled.
        /// </summary>
        private static void Dress(GameObject go, Type[] types, Spec spec, int depth)
        {
            if (spec != null && spec.Inactive)
            {
                go.SetActive(false);
            }
            foreach (Type type in types)
            {
                AddAndFill(go, type, depth);
            }
            if (spec != null && (spec.State != null || spec.Events != null))
            {
                // An Animator that is already there is reused, for example one added through
                // s_extras. This keeps the object from getting a second Animator.
                Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
                animator.defaultState = spec.State;
                // Events are flat triples of state, message and time, and an incomplete trailing
                // group is ignored. For example, 7 entries give i = 0 and 3; at i = 6, 8 is not
                // less than 7, so the loop stops.
                for (int i = 0; spec.Events != null && i + 2 < spec.Events.Length; i += 3)
                {
                    // Convert.ToSingle accepts the time as an int, a float or a double.
                    animator.AddEvent((string)spec.Events[i], (string)spec.Events[i + 1], Convert.ToSingle(spec.Events[i + 2]));
                }
            }
            if (spec != null && spec.Setup != null)
            {
                spec.Setup(go);
            }
        }

        /// <summary>
        /// Returns the component already on the object if there is one. In that case its fields are
        /// not filled again and its after-action does not run a second time.
        /// </summary>
        private static Component AddAndFill(GameObject go, Type type, int depth)
        {
            type = Concrete(type);
            if (type == null)
            {
                return null;
            }
            Component existing = go.GetComponent(type);
            if (existing != null)
            {
                return existing;
            }
            Component c = go.AddComponent(type);
            // Components the code gets from the script's own object (colliders, the animator...).
            for (Type t = type; t != null; t = t.BaseType)
            {
                Type[] extras;
                if (s_extras.TryGetValue(t.Name, out extras))
                {
                    foreach (Type extra in extras)
                    {
                        if (go.GetComponent(extra) == null)
                        {
                            go.AddComponent(extra);
                        }
                    }
                }
            }
            // Fields are filled before Wire and the s_after action run, because those actions read
            // the filled fields through GetField.
            if (type.Assembly == GameAssembly)
            {
                FillFields(c, type, go, depth);
                Wire(c as MonoBehaviour, go);
                Action<Component> after;
                if (s_after.TryGetValue(type.Name, out after))
                {
                    after(c);
                }
            }
            return c;
        }

        /// <summary>
        /// Maps engine base types to a type that can be added: Collider2D becomes BoxCollider2D,
        /// Graphic becomes Image, Renderer becomes SpriteRenderer. It returns null for abstract
        /// types, interfaces and Transform, since every object already has a Transform.
        /// </summary>
        private static Type Concrete(Type type)
        {
            if (type == typeof(Collider2D))
            {
                return typeof(BoxCollider2D);
            }
            if (type == typeof(Graphic) || type == typeof(MaskableGraphic))
            {
                return typeof(Image);
            }
            if (type == typeof(Renderer))
            {
                return typeof(SpriteRenderer);
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(Transform))
            {
                return null;
            }
            return type;
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField], instance, of a serializable type.</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            // The chain is built base type first (Insert at 0), so base fields are filled before
            // derived ones. The walk stops at the first type outside the game assembly.
            for (Type t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // Fields that are readonly, const or marked NonSerialized are skipped.
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    // A field that is not public is kept only if it carries [SerializeField].
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    // Delegate, interface and Dictionary fields are skipped, because the scene
                    // would not hold values for them.
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface)
                    {
                        continue;
                    }
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    {
                        continue;
                    }
                    yield return f;
                }
            }
        }

        private static void FillFields(object target, Type type, GameObject go, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                Spec spec;
                // The concrete type's name is looked up first, then the declaring type's. For
                // example, a LevelHO field declared in LevelBase uses "LevelHO.m_bgImages" if
                // present and otherwise falls back to "LevelBase.m_bgImages".
                if (!s_table.TryGetValue(type.Name + "." + f.Name, out spec))
                {
                    s_table.TryGetValue(f.DeclaringType.Name + "." + f.Name, out spec);
                }
                // An Empty spec leaves the field exactly as the script initialized it.
                if (spec != null && spec.Empty)
                {
                    continue;
                }
                // The field's current value is passed along, so strings and serializable classes
                // keep what their initializers set.
                object value = Make(f.FieldType, f.Name, spec, go, depth, f.GetValue(target));
                // A null result never overwrites the field. This covers the depth cutoff, assets
                // that cannot be made and unhandled types.
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>A value for a field (or list element) of the given type, named after the field.</summary>
        private static object Make(Type type, string name, Spec spec, GameObject owner, int depth, object current)
        {
            // A fixed value takes precedence over every other rule, lists included.
            if (spec != null && spec.Value != null)
            {
                return spec.Value();
            }
            // Arrays and List<T> both go through MakeList. Any other generic collection falls
            // through to the later cases.
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                return MakeList(type, name, spec, owner, depth);
            }
            if (type == typeof(string))
            {
                // A string keeps its initializer, or becomes empty if it has none.
                return current ?? string.Empty;
            }
            if (type == typeof(GameObject))
            {
                if (depth > MaxDepth)
                {
                    return null;
                }
                Type[] types = spec != null ? spec.Types : new Type[0];
                // A prefab is a parentless object. It is named after its first component type, or
                // after the field name without "m_".
                if (spec != null && spec.Prefab)
                {
                    return NewPrefab(PrefabName(name, types), types, spec, depth + 1);
                }
                // A plain GameObject field gets a child of the owner, named after the field.
                GameObject child = Child(owner, name, spec);
                Dress(child, types, spec, depth + 1);
                return child;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                GameObject child = Child(owner, name, spec);
                Dress(child, spec != null ? spec.Types : new Type[0], spec, depth + 1);
                return type == typeof(RectTransform) ? (object)(child.transform as RectTransform) : child.transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // The spec's first component type takes precedence over the field's declared type.
                // Otherwise Concrete picks the type, and null means nothing can be added.
                Type concrete = spec != null && spec.Types.Length > 0 ? spec.Types[0] : Concrete(type);
                if (concrete == null || depth > MaxDepth)
                {
                    return null;
                }
                // With Self, the component goes onto the owner itself. Dress reuses it if the
                // owner already has one.
                if (spec != null && spec.Self)
                {
                    Dress(owner, new[] { concrete }, spec, depth + 1);
                    return owner.GetComponent(type);
                }
                // A script that points at a script of its own kind higher up means that one.
                for (Transform t = owner.transform; t != null; t = t.parent)
                {
                    Component up = t.GetComponent(type);
                    if (up != null && type.Assembly == GameAssembly)
                    {
                        return up;
                    }
                }
                GameObject child = Child(owner, name, spec);
                // A prefab spec's object is made as a child and then detached, so it ends up as a
                // root like NewPrefab's objects.
                if (spec != null && spec.Prefab)
                {
                    child.transform.SetParent(null);
                }
                Dress(child, spec != null && spec.Types.Length > 0 ? spec.Types : new[] { concrete }, spec, depth + 1);
                // The component is fetched by the field's type, so the returned component matches
                // the field even when the spec added a more specific type.
                return child.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Other engine object types, such as sprites, textures and clips, get a blank
                // placeholder asset.
                return Asset(type, name);
            }
            if (type.IsClass && type.Assembly == GameAssembly && type.IsDefined(typeof(SerializableAttribute), false))
            {
                // A game [Serializable] class reuses the existing instance, or is created through
                // a non-public constructor if needed, and then has its own fields filled.
                object plain = current ?? Activator.CreateInstance(type, true);
                FillFields(plain, type, owner, depth + 1);
                return plain;
            }
            // Anything else (numbers, enums, structs) returns null, so the field keeps its
            // initializer.
            return null;
        }

        private static object MakeList(Type type, string name, Spec spec, GameObject owner, int depth)
        {
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            // Without a spec or a Count, the count is 0 and the result is an empty array or list.
            // This is why spec is dereferenced only inside the loop.
            int count = spec != null && spec.Count != null ? spec.Count() : 0;
            IList list = type.IsArray ? (IList)Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
            for (int i = 0; i < count; i++)
            {
                Spec item = spec.Item != null ? spec.Item(i) : null;
                GameObject parent = owner;
                // With Wrap, each element gets its own container child named name_i, dressed by
                // the Wrap spec. The element is then built inside that container.
                if (spec.Wrap != null)
                {
                    parent = Child(owner, name + "_" + i, null);
                    Dress(parent, spec.Wrap().Types, spec.Wrap(), depth + 1);
                }
                // The element's index is pushed before Make and popped after it. This lets the
                // Count, Value and Setup lambdas of nested specs read it through Index, for
                // example m_itemImages_2 building at index 2.
                s_index.Add(i);
                // depth is passed unchanged, because Make itself adds one when it creates an
                // object.
                object value = Make(element, name + "_" + i, item, parent, depth, null);
                s_index.RemoveAt(s_index.Count - 1);
                if (type.IsArray)
                {
                    list[i] = value;
                }
                else
                {
                    list.Add(value);
                }
            }
            return list;
        }

        private static GameObject Child(GameObject owner, string name, Spec spec)
        {
            GameObject child = new GameObject(name);
            // worldPositionStays is false, so the child keeps its local position, rotation and
            // scale under the owner.
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        private static string PrefabName(string name, Type[] types)
        {
            // For example, no types with "m_arrow" gives "arrow", and types {TutorialPanelUI} give
            // "TutorialPanelUI".
            return types.Length > 0 ? types[0].Name : name.StartsWith("m_") ? name.Substring(2) : name;
        }

        private static string Leaf(string path)
        {
            // A path with no slash has LastIndexOf equal to -1, so the whole string is returned.
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>A blank placeholder asset (sprite, texture, clip, material, atlas...) named after the field.</summary>
        private static object Asset(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite))
            {
                // The sprite covers the whole 100x100 texture and has its pivot at the centre.
                asset = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D))
            {
                asset = new Texture2D(32, 32);
            }
            else if (type.IsAbstract || type == typeof(GameObject))
            {
                // Abstract types and GameObject get no placeholder, so the field is left
                // untouched.
                return null;
            }
            else
            {
                try
                {
                    // Other asset types are built through any parameterless constructor, public or
                    // not. A type without one gives null.
                    asset = (Object)Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            }
            // Placeholders are named after the field (or after name_i for list elements).
            asset.name = name;
            return asset;
        }

        /// <summary>The index of the list element being built, 0 = innermost.</summary>
        private static int Index(int up = 0)
        {
            // up counts outward from the innermost list. With s_index = [1, 3]: Index() = 3,
            // Index(1) = 1, and Index(2) is out of range, so it gives 0.
            int at = s_index.Count - 1 - up;
            return at >= 0 ? s_index[at] : 0;
        }
    }
}
