// Stands in for the handlers Unity's inspector wires: public On...Click / On...Change methods no code registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class SceneBuilder
    {
        /// <summary>One wiring: the control field (null: a new Button child named Child) and an optional fixed argument.</summary>
        private sealed class Hook
        {
            /// <summary>
            /// Name of the script field that holds the control or controls; null when the hook
            /// instead asks for a new Button child.
            /// </summary>
            public string Field;
            /// <summary>
            /// Name given to the new child GameObject that receives a Button; only read when not
            /// null.
            /// </summary>
            public string Child;
            /// <summary>
            /// HasArg tells whether Arg is passed to the handler, because an Arg of 0 alone cannot
            /// tell "no argument" from "argument 0".
            /// </summary>
            public bool HasArg;
            public int Arg;
        }

        private static Hook To(string field, int? arg = null)
        {
            return new Hook { Field = field, HasArg = arg.HasValue, Arg = arg ?? 0 };
        }

        private static Hook NewButton(string child, int? arg = null)
        {
            return new Hook { Child = child, HasArg = arg.HasValue, Arg = arg ?? 0 };
        }

        /// <summary>
        /// Words dropped by Words before names are compared, so "OnPlayBtnClick" and "m_playButton"
        /// both reduce to just "play".
        /// </summary>
        private static readonly string[] s_noise = { "on", "click", "change", "changed", "checked", "button", "btn", "m", "toggle", "slider", "field" };

        private static bool IsHandler(MethodInfo m)
        {
            // Handlers must be void instance methods with at most one parameter, declared in the
            // game's own assembly.
            if (m.ReturnType != typeof(void) || m.GetParameters().Length > 1 || m.IsStatic || m.DeclaringType.Assembly != GameAssembly)
            {
                return false;
            }
            // Methods listed in s_codeHandlers are skipped, whether listed by base declaring type
            // plus name or by bare name.
            if (s_codeHandlers.Contains(m.GetBaseDefinition().DeclaringType.Name + "." + m.Name) || s_codeHandlers.Contains(m.Name))
            {
                return false;
            }
            string n = m.Name;
            // The && binds tighter than ||, so names in s_extraHandlers always count;
            // "OnVolumeChanged" does not pass, since it ends in "Changed" rather than "Change" and
            // does not start with "OnChange".
            return s_extraHandlers.Contains(n) || n.StartsWith("On") && (n.EndsWith("Click") || n.EndsWith("Change") || n.StartsWith("OnChange"));
        }

        private static List<string> Words(string name)
        {
            var words = new List<string>();
            // The regex splits on case changes: runs of capitals not followed by a lowercase
            // letter, capitalised or lowercase words, and digit runs, so "UIPanel2" gives "UI",
            // "Panel", "2".
            foreach (Match w in Regex.Matches(name, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+"))
            {
                string word = w.Value.ToLowerInvariant();
                if (Array.IndexOf(s_noise, word) < 0)
                {
                    words.Add(word);
                }
            }
            return words;
        }

        private static bool Same(string a, string b)
        {
            // Words of three or more letters also match when one is a prefix of the other, so
            // "vol" matches "volume" but "on" matches only "on".
            return a == b || a.Length >= 3 && b.Length >= 3 && (a.StartsWith(b) || b.StartsWith(a));
        }

        /// <summary>Wires the script's inspector handlers to the controls it holds (by name), else to Button children.</summary>
        private static void Wire(MonoBehaviour script, GameObject go)
        {
            // Nothing is wired for a missing script.
            if (script == null)
            {
                return;
            }
            Type type = script.GetType();
            var controls = new List<KeyValuePair<string, Component>>();
            foreach (FieldInfo f in SerializedFields(type))
            {
                object v = f.GetValue(script);
                if (v is Selectable)
                {
                    controls.Add(new KeyValuePair<string, Component>(f.Name, (Component)v));
                }
                else if (v is IList list && !(v is Array && ((Array)v).Rank != 1))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is Selectable)
                        {
                            controls.Add(new KeyValuePair<string, Component>(f.Name + "[" + i + "]", (Component)list[i]));
                        }
                    }
                }
            }
            List<MethodInfo> handlers = type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(IsHandler).ToList();

            // Scores every handler against every control by shared name words; best pairs first.
            var pairs = new List<Tuple<int, MethodInfo, string>>();
            foreach (MethodInfo m in handlers)
            {
                // Handlers with fixed hooks in s_hooks are left out of name matching and wired in
                // the later loop.
                if (s_hooks.ContainsKey(type.Name + "." + m.Name))
                {
                    continue;
                }
                List<string> hw = Words(m.Name);
                foreach (var control in controls)
                {
                    // The index suffix is stripped, so every element of a list scores as its
                    // field.
                    List<string> fw = Words(Regex.Replace(control.Key, "\\[.*", ""));
                    int common = hw.Count(w => fw.Any(x => Same(w, x)));
                    if (common > 0)
                    {
                        // Each word not shared costs one point, so shared words always outweigh
                        // the difference: OnSfxVolumeChange against sfxSlider gives 1*100-1=99,
                        // and against sfxVolumeSlider gives 200-0=200.
                        int extra = fw.Count + hw.Count - 2 * common;
                        pairs.Add(Tuple.Create(common * 100 - extra, m, control.Key));
                    }
                }
            }
            var usedHandlers = new HashSet<MethodInfo>();
            var usedControls = new HashSet<string>();
            var plan = new List<KeyValuePair<MethodInfo, Hook>>();
            // Greedy assignment from the highest score down, where each handler and each field
            // base name is used once; OrderByDescending is stable, so ties keep handler and then
            // control order.
            foreach (var p in pairs.OrderByDescending(p => p.Item1))
            {
                string baseName = Regex.Replace(p.Item3, "\\[.*", "");
                if (usedHandlers.Contains(p.Item2) || usedControls.Contains(baseName))
                {
                    continue;
                }
                usedHandlers.Add(p.Item2);
                usedControls.Add(baseName);
                // The hook targets the base name, so every element of a list field is connected
                // later.
                plan.Add(new KeyValuePair<MethodInfo, Hook>(p.Item2, To(baseName)));
            }
            // A change handler no name matches: the one value control left (toggle, slider or input field).
            var valueControls = controls.Where(c => !(c.Value is Button) && !usedControls.Contains(Regex.Replace(c.Key, "\\[.*", ""))).ToList();
            foreach (MethodInfo m in handlers)
            {
                // valueControls is computed once, so every unmatched change handler takes the same
                // single control; with zero or several left, none of them is wired here.
                if (!usedHandlers.Contains(m) && !s_hooks.ContainsKey(type.Name + "." + m.Name) && m.Name.Contains("Change") && valueControls.Count == 1)
                {
                    usedHandlers.Add(m);
                    plan.Add(new KeyValuePair<MethodInfo, Hook>(m, To(valueControls[0].Key)));
                }
            }
            foreach (MethodInfo m in handlers)
            {
                Hook[] hooks;
                // Fixed hooks are always added, even if the handler was also matched by name;
                // unmatched handlers without fixed hooks get a new Button child named after the
                // method.
                if (s_hooks.TryGetValue(type.Name + "." + m.Name, out hooks))
                {
                    foreach (Hook h in hooks)
                    {
                        plan.Add(new KeyValuePair<MethodInfo, Hook>(m, h));
                    }
                }
                else if (!usedHandlers.Contains(m))
                {
                    plan.Add(new KeyValuePair<MethodInfo, Hook>(m, NewButton(m.Name)));
                }
            }

            foreach (var step in plan)
            {
                Hook h = step.Value;
                if (h.Child != null)
                {
                    GameObject child = new GameObject(h.Child);
                    // The false argument keeps the child's local transform rather than its world
                    // position.
                    child.transform.SetParent(go.transform, false);
                    Connect(script, step.Key, child.AddComponent<Button>(), h.HasArg, h.Arg);
                    continue;
                }
                // A list of controls: each element passes its index to a handler taking an int.
                bool byIndex = step.Key.GetParameters().Length == 1 && step.Key.GetParameters()[0].ParameterType == typeof(int) && !h.HasArg;
                int n = 0;
                foreach (var control in controls)
                {
                    if (control.Key == h.Field || control.Key.StartsWith(h.Field + "["))
                    {
                        Connect(script, step.Key, control.Value, h.HasArg || byIndex, h.HasArg ? h.Arg : n++);
                    }
                }
                if (!controls.Any(c => c.Key == h.Field || c.Key.StartsWith(h.Field + "[")))
                {
                    // Controls the class holds as Images or plain objects: each gets a Button.
                    object v = FindField(type, h.Field).GetValue(script);
                    // A single value is wrapped in an array so one loop handles both cases; an
                    // existing Button on the target is reused instead of adding a second one.
                    IList targets = v is IList ? (IList)v : new[] { v };
                    for (int i = 0; i < targets.Count; i++)
                    {
                        GameObject target = targets[i] is Component ? ((Component)targets[i]).gameObject : targets[i] as GameObject;
                        Connect(script, step.Key, target.GetComponent<Button>() ?? target.AddComponent<Button>(), h.HasArg || byIndex, h.HasArg ? h.Arg : i);
                    }
                }
            }

            string[] group;
            // Toggle fields named in s_groups for this class share one ToggleGroup added to go, so
            // only one of them can be on at a time.
            if (s_groups.TryGetValue(type.Name, out group))
            {
                ToggleGroup tg = go.AddComponent<ToggleGroup>();
                foreach (string name in group)
                {
                    ((Toggle)FindField(type, name).GetValue(script)).group = tg;
                }
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            // The search walks from the class up through its base classes, so fields of a parent
            // class are found; null is returned when no class has the field.
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Declared);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static void Connect(MonoBehaviour script, MethodInfo m, Component control, bool hasArg, int arg)
        {
            // Every connection adds its own InspectorCall to the control's GameObject, holding the
            // target script, the method name and the optional argument; a control that is not a
            // Button, Toggle, Slider or InputField gets the component but no listener.
            InspectorCall call = control.gameObject.AddComponent<InspectorCall>();
            call.target = script;
            call.method = m.Name;
            call.hasArgument = hasArg;
            call.argument = arg;
            if (control is Button)
            {
                ((Button)control).onClick.AddListener(call.Call);
            }
            else if (control is Toggle)
            {
                ((Toggle)control).onValueChanged.AddListener(call.CallBool);
            }
            else if (control is Slider)
            {
                ((Slider)control).onValueChanged.AddListener(call.CallFloat);
            }
            else if (control is InputField)
            {
                ((InputField)control).onValueChanged.AddListener(call.CallString);
            }
        }
    }
}
