// The stand-in player: reads commands one a line and drives the scene the start built.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Reads text commands and reports each result as one line on the writer. Commands find objects
    /// under EngineHost.Roots by #instance id or by name.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Every reply and every error message goes to this writer.
        /// </summary>
        private readonly TextWriter m_out;

        public Player(TextWriter output)
        {
            m_out = output;
        }

        /// <summary>Runs commands until end of input, `quit` or Application.Quit.</summary>
        public void Run(TextReader input)
        {
            string line;
            // When input runs out, the loop ends the way quit does and prints quit once. If
            // Execute returns false, it has already printed quit, so Run returns without printing
            // a second one.
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    return;
                }
            }
            m_out.WriteLine("quit");
        }

        /// <summary>Runs one command; false once the game should end.</summary>
        public bool Execute(string line)
        {
            // Splits on spaces and tabs and drops empty entries, so "  click   Ok " gives "click"
            // and "Ok". A blank line does nothing: no output and no engine step.
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            // Commands that act on the scene are followed by one EngineHost.Step, so their effects
            // appear before the next command. wait and show turn this off: wait hands its time to
            // EngineHost.Run instead, and show only reads the scene.
            bool step = true;
            switch (words[0])
            {
                case "wait":
                    float seconds;
                    // The number is parsed with the invariant culture, so "0.5" reads the same on
                    // any locale. A missing or bad number prints an error and returns before any
                    // step.
                    if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        m_out.WriteLine("error: wait SECONDS");
                        return true;
                    }
                    EngineHost.Run(seconds);
                    m_out.WriteLine("waited " + Num(seconds) + "s");
                    step = false;
                    break;
                case "show":
                    Show();
                    step = false;
                    break;
                case "click":
                    Click(words);
                    break;
                case "set":
                    Set(words, line);
                    break;
                case "mouse":
                    Mouse(words);
                    break;
                case "quit":
                    m_out.WriteLine("quit");
                    // quit ends the run straight away, without a step.
                    return false;
                default:
                    m_out.WriteLine("error: unknown command " + words[0]);
                    // An unknown word prints an error and returns before the step, so the scene is
                    // left unchanged.
                    return true;
            }
            // No step runs once a quit has been requested. A quit requested by the command or by
            // the step ends the run, and quit is printed.
            if (step && !EngineHost.QuitRequested)
            {
                EngineHost.Step();
            }
            if (EngineHost.QuitRequested)
            {
                m_out.WriteLine("quit");
                return false;
            }
            return true;
        }

        private void Show()
        {
            // The screen mode prints first, then every active root tree, then the cursor texture
            // if one is set.
            m_out.WriteLine("screen " + (Screen.fullScreen ? "full" : "windowed"));
            foreach (GameObject root in EngineHost.Roots)
            {
                Show(root, 0);
            }
            if (EngineHost.CursorTexture != null)
            {
                m_out.WriteLine("cursor=" + EngineHost.CursorTexture.name);
            }
        }

        private void Show(GameObject go, int depth)
        {
            // An inactive object is skipped together with its whole subtree. So any object that
            // prints has only active ancestors.
            if (go == null || !go.activeSelf)
            {
                return;
            }
            var sb = new StringBuilder();
            // Each line is indented two spaces per level of depth: depth 2 gives four spaces, then
            // "#" followed by the instance id and the name.
            sb.Append(' ', depth * 2).Append('#').Append(go.GetInstanceID()).Append(' ').Append(go.name);
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                sb.Append(" \"").Append(text.text).Append('"');
            }
            TMPro.TextMeshPro tmp = go.GetComponent<TMPro.TextMeshPro>();
            if (tmp != null && tmp.enabled)
            {
                sb.Append(" \"").Append(tmp.text).Append('"');
            }
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled)
            {
                // An override sprite is shown in place of the image's own sprite.
                Sprite sprite = image.overrideSprite != null ? image.overrideSprite : image.sprite;
                if (sprite != null)
                {
                    sb.Append(" sprite=").Append(sprite.name);
                }
                // Fill prints only below 1, so a full image shows no fill.
                if (image.fillAmount < 1f)
                {
                    sb.Append(" fill=").Append(Num(image.fillAmount));
                }
            }
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            if (renderer != null && renderer.enabled && renderer.sprite != null)
            {
                sb.Append(" sprite=").Append(renderer.sprite.name);
            }
            // A match-three item off its resting scale 0.7 (the idle hint pulses it), and on another cell than its name
            // gives (a reshuffle moves items without renaming them).
            var item = go.GetComponent<Assets.Scripts.Core.Level.MatchThree.MatchThreeItem>();
            if (item != null && Mathf.Abs(go.transform.localScale.x - 0.7f) > 0.001f)
            {
                sb.Append(" scale=").Append(Num(go.transform.localScale.x));
            }
            // An item named "Chip_2_3" that sits on row 2, column 3 prints nothing. After it moves
            // to row 4, column 1, it prints cell=4_1.
            if (item != null && item.ItemCell != null && !go.name.EndsWith("_" + item.ItemCell.Row + "_" + item.ItemCell.Column))
            {
                sb.Append(" cell=").Append(item.ItemCell.Row).Append('_').Append(item.ItemCell.Column);
            }
            // A star building location scrolled off its centre.
            if (go.transform.parent != null && go.transform.parent.GetComponent<Assets.Scripts.Core.Level.StarBuildingController>() != null
                && go.transform.localPosition.x != 0f)
            {
                // Only an offset of exactly zero counts as centred; any other value prints.
                sb.Append(" x=").Append(Num(go.transform.localPosition.x));
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                // Slider, toggle, audio and input values print whether or not the component is
                // enabled.
                sb.Append(" value=").Append(Num(slider.value));
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                sb.Append(toggle.isOn ? " on" : " off");
            }
            AudioSource audio = go.GetComponent<AudioSource>();
            if (audio != null)
            {
                sb.Append(" volume=").Append(Num(audio.volume));
            }
            InputField input = go.GetComponent<InputField>();
            if (input != null)
            {
                sb.Append(" input=\"").Append(input.text).Append('"');
            }
            Selectable selectable = go.GetComponent<Selectable>();
            // Only interactable is checked here; the enabled flag that Usable also tests is not
            // shown.
            if (selectable != null && !selectable.interactable)
            {
                sb.Append(" disabled");
            }
            if (go.GetComponent<Button>() != null)
            {
                sb.Append(" [button]");
            }
            m_out.WriteLine(sb.ToString());
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                // Children are visited in transform order, depth first, which is the same order
                // Find uses to search by name.
                Show(t.GetChild(i).gameObject, depth + 1);
            }
        }

        private void Click(string[] words)
        {
            GameObject go = Target(words, 1);
            if (go == null)
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            // If an object has both a button and a toggle, the button wins. The toggle is flipped
            // through isOn, which raises its own change event, while a button's onClick is invoked
            // directly.
            if (button == null && toggle == null)
            {
                m_out.WriteLine("error: " + Label(go) + " is not a button or toggle");
                return;
            }
            // The cast gives both branches of the conditional the same type.
            if (!Usable(go, button != null ? (Selectable)button : toggle))
            {
                return;
            }
            if (button != null)
            {
                // The line is written before the handler runs.
                m_out.WriteLine("clicked " + Label(go));
                button.onClick.Invoke();
            }
            else
            {
                toggle.isOn = !toggle.isOn;
                m_out.WriteLine("toggled " + Label(go) + (toggle.isOn ? " on" : " off"));
            }
        }

        private void Set(string[] words, string line)
        {
            GameObject go = Target(words, 1);
            if (go == null)
            {
                return;
            }
            // The value is the rest of the line after the target.
            string rest = line.Trim().Substring(words[0].Length).TrimStart();
            // For "set Name  Jane Doe", rest is "Name  Jane Doe" and value is "Jane Doe", inner
            // spaces kept. With no word after the target, the value is empty.
            string value = words.Length > 2 ? rest.Substring(words[1].Length).TrimStart() : string.Empty;
            InputField input = go.GetComponent<InputField>();
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            // Controls are tried in this order: input field, slider, toggle. If one exists but is
            // not usable, Usable prints its error and the next kind is tried. The last branch
            // errors only when the object has none of the three.
            if (input != null && Usable(go, input))
            {
                input.text = value;
                // Setting text does not end an edit, so onEndEdit is invoked here for its
                // listeners. The echo reads the text back from the field.
                input.onEndEdit.Invoke(input.text);
                m_out.WriteLine("set " + Label(go) + " \"" + input.text + "\"");
            }
            else if (slider != null && Usable(go, slider))
            {
                float number;
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    m_out.WriteLine("error: not a number: " + value);
                    return;
                }
                // The slider clamps the value to its range, and the echo reads it back, so setting
                // 5 on a 0 to 1 slider prints 1.
                slider.value = number;
                m_out.WriteLine("set " + Label(go) + " " + Num(slider.value));
            }
            else if (toggle != null && Usable(go, toggle))
            {
                // Only "on", "true" or "1", matched exactly, turn the toggle on. Anything else,
                // including empty text or "On", turns it off.
                toggle.isOn = value == "on" || value == "true" || value == "1";
                m_out.WriteLine("set " + Label(go) + (toggle.isOn ? " on" : " off"));
            }
            else if (input == null && slider == null && toggle == null)
            {
                m_out.WriteLine("error: " + Label(go) + " has no input field, slider or toggle");
            }
        }

        private void Mouse(string[] words)
        {
            if (words.Length >= 2 && words[1] == "move")
            {
                float x, y;
                if (words.Length < 4 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    m_out.WriteLine("error: mouse move X Y");
                    return;
                }
                // mouse move only stores the position; no object is sent a message.
                EngineHost.MousePosition = new Vector3(x, y, 0f);
                m_out.WriteLine("mouse at " + Num(x) + " " + Num(y));
                return;
            }
            string[] messages;
            switch (words.Length >= 2 ? words[1] : string.Empty)
            {
                case "down": messages = new[] { "OnMouseDown" }; break;
                case "up": messages = new[] { "OnMouseUp" }; break;
                // click sends down, then up, then up-as-button, the sequence a press and release
                // on the same object produces.
                case "click": messages = new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" }; break;
                case "enter": messages = new[] { "OnMouseEnter" }; break;
                case "exit": messages = new[] { "OnMouseExit" }; break;
                default:
                    m_out.WriteLine("error: mouse down|up|click|enter|exit TARGET or mouse move X Y");
                    return;
            }
            GameObject go = Target(words, 2);
            if (go == null)
            {
                return;
            }
            // A #id lookup can return an inactive object, so activity is checked here as well.
            if (!go.activeInHierarchy)
            {
                m_out.WriteLine("error: " + Label(go) + " is not active");
                return;
            }
            // Unity's mouse reaches an object with colliders only through an enabled one; the mouse up goes to the
            // object that the mouse went down on, whatever its colliders are now.
            Collider[] colliders = go.GetComponents<Collider>();
            Collider2D[] colliders2D = go.GetComponents<Collider2D>();
            // An object with no colliders at all passes. One whose colliders are all disabled is
            // refused, except for up.
            if (words[1] != "up" && colliders.Length + colliders2D.Length > 0 && !Array.Exists(colliders, c => c.enabled) && !Array.Exists(colliders2D, c => c.enabled))
            {
                m_out.WriteLine("error: " + Label(go) + " has no enabled collider");
                return;
            }
            foreach (string message in messages)
            {
                EngineHost.SendMouse(go, message);
            }
            // The echo repeats the subcommand word as it was typed.
            m_out.WriteLine("mouse " + words[1] + " " + Label(go));
        }

        private bool Usable(GameObject go, Selectable selectable)
        {
            // activeInHierarchy fails if the object or any ancestor is inactive.
            if (!go.activeInHierarchy)
            {
                m_out.WriteLine("error: " + Label(go) + " is not active");
                return false;
            }
            // A disabled component is refused even when its interactable flag is set.
            if (!selectable.interactable || !selectable.enabled)
            {
                m_out.WriteLine("error: " + Label(go) + " is not interactable");
                return false;
            }
            return true;
        }

        /// <summary>#id, or the first active object of that name (depth first); prints an error if none.</summary>
        private GameObject Target(string[] words, int index)
        {
            // words[0] names the command in the message, for example "click needs a target".
            if (words.Length <= index)
            {
                m_out.WriteLine("error: " + words[0] + " needs a target (#id or name)");
                return null;
            }
            string key = words[index];
            GameObject found = null;
            int id;
            // A key that fails the integer parse, such as "#12x", falls back to a name search for
            // that text. Negative ids such as "#-5" parse and are looked up.
            if (key.StartsWith("#") && int.TryParse(key.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                found = EngineHost.FindByInstanceId(id);
            }
            else
            {
                // Roots are searched in order, and the first match stops the search.
                foreach (GameObject root in EngineHost.Roots)
                {
                    found = Find(root, key);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found == null)
            {
                m_out.WriteLine("error: no object " + key);
            }
            return found;
        }

        public static GameObject Find(GameObject go, string name)
        {
            // Inactive subtrees are skipped, so a hidden object can be reached only by #id.
            if (go == null || !go.activeSelf)
            {
                return null;
            }
            // "Ok" also matches an instantiated "Ok(Clone)", but a search for "Ok(Clone)" matches
            // only that exact name.
            if (go.name == name || go.name == name + "(Clone)")
            {
                return go;
            }
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject found = Find(t.GetChild(i).gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static string Label(GameObject go)
        {
            // Same "#id name" form as a show line, so a label can be pasted back as a target.
            return "#" + go.GetInstanceID() + " " + go.name;
        }

        private static string Num(float value)
        {
            // At most three decimals, trailing zeros dropped, invariant culture: 0.5 gives "0.5",
            // 1.23456 gives "1.235", 2 gives "2".
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
