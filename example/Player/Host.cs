// The host example: does Unity's part (scene, frame loop, taps, typing, back key) and prints the screen.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Drives the app's scene without a device. BuildScene creates the Canvas and the GameFacade
    /// object, then RunScript reads commands line by line, and Run splits each one into a command
    /// word, a path and the rest. Paths are walked down from the Canvas by Find and Child, and
    /// Usable decides whether a control could take a tap. Action commands change a control and then
    /// Settle steps PlayerLoop until it has been idle for ten frames. Show prints the topmost open
    /// panel and each visible child as a path that click, type and the other commands accept again.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Where Show and every error message write.
        /// </summary>
        readonly TextWriter output;
        /// <summary>
        /// Set only by the quit command; RunScript checks it before reading another line.
        /// </summary>
        bool quit;

        public Host(TextWriter output)
        {
            this.output = output;
        }

        public void BuildScene()
        {
            PlayerLoop.Reset();
            var canvas = new GameObject("Canvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            var go = new GameObject("GameFacade");
            // The object stays inactive while its components and the item are added, so their
            // Awake runs only at SetActive(true), when all of them and NoMoreContentItem already
            // exist.
            go.SetActive(false);
            go.AddComponent<GameFacade>();
            go.AddComponent<UmengManager>();
            go.AddComponent<PushManager>();
            var item = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UIItem/NoMoreContentItem"), go.transform);
            // Renamed so that lookups for NoMoreContentItem match it instead of the "(Clone)" name
            // Instantiate gives.
            item.name = "NoMoreContentItem";
            item.SetActive(false);
            go.SetActive(true);
        }

        public void Settle(double maxSeconds = 10)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            // The loop ends after ten frames in a row with nothing busy, after maxSeconds of real
            // time, or when a quit is requested.
            for (int idle = 0; idle < 10 && clock.Elapsed.TotalSeconds < maxSeconds && !PlayerLoop.QuitRequested;)
            {
                // While a request is on its way, frames take the real time it takes, as on the phone.
                double now = clock.Elapsed.TotalSeconds;
                PlayerLoop.Step(PlayerLoop.Busy ? (float)(now - last) : 0.05f);
                last = now;
                Thread.Sleep(2);
                // Busy is read after the step, so a request started by this frame resets the
                // count; with nothing busy, ten fixed 0.05 s frames pass half a second of game
                // time.
                idle = PlayerLoop.Busy ? 0 : idle + 1;
            }
        }

        public void Advance(double seconds)
        {
            // The small margin absorbs rounding in t: ten additions of 0.1 give
            // 0.9999999999999999, which would otherwise allow an eleventh step for Advance(1).
            for (double t = 0; t < seconds - 1e-6 && !PlayerLoop.QuitRequested; t += 0.1)
            {
                PlayerLoop.Step(0.1f);
                Thread.Sleep(1);
            }
        }

        void Wait(double seconds)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            // Steps by the real time that passed, once every 33 ms, until the clock reaches
            // seconds; so "wait 1" gives about thirty frames whose sizes add up to at least one
            // second.
            while (last < seconds && !PlayerLoop.QuitRequested)
            {
                Thread.Sleep(33);
                double now = clock.Elapsed.TotalSeconds;
                PlayerLoop.Step((float)(now - last));
                last = now;
            }
        }

        public void RunScript(TextReader reader)
        {
            string line;
            // The quit checks come before ReadLine, so no line after a quit is read.
            while (!quit && !PlayerLoop.QuitRequested && (line = reader.ReadLine()) != null)
            {
                Run(line);
            }
        }

        public void Run(string commandLine)
        {
            string line = commandLine.Trim();
            // Blank lines and lines starting with # are skipped.
            if (line.Length == 0 || line.StartsWith("#")) return;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            // For "type Panel/Input hello world", cmd is "type", path is "Panel/Input" and rest is
            // "hello world".
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string path = TakePath(ref rest);
            // Only these three parsing and indexing errors become a message; any other exception
            // leaves Run and RunScript.
            try { Do(cmd, path, rest); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                output.WriteLine("error: bad arguments: " + line);
            }
        }

        void Do(string cmd, string path, string rest)
        {
            switch (cmd)
            {
                // The number arrives as the path, and the invariant culture makes "0.5" parse the
                // same on every locale.
                case "wait": Wait(double.Parse(path, System.Globalization.CultureInfo.InvariantCulture)); return;
                case "show": Show(); return;
                case "quit": quit = true; return;
                // A relative path is made absolute against the current directory.
                case "photo": PhotoPicker.Next = Path.GetFullPath(path); return;
                case "key":
                    if (path != "escape") { output.WriteLine("error: unknown key " + path); return; }
                    // Escape is the only key accepted.
                    PlayerLoop.PressKey(KeyCode.Escape);
                    // This one extra frame sees the pressed key before Settle runs its own frames.
                    PlayerLoop.Step(0.05f);
                    break;
                case "click":
                    var button = Get<Button>(path);
                    if (button == null) return;
                    // A disabled, hidden or raycast-blocked button is reported and left untouched.
                    if (!Usable(button, button.interactable)) { output.WriteLine("not clickable: " + path); return; }
                    button.onClick.Invoke();
                    break;
                case "type":
                    var input = Get<InputField>(path);
                    if (input == null) return;
                    if (!Usable(input, input.interactable)) { output.WriteLine("not editable: " + path); return; }
                    input.text = rest;
                    // Setting text does not raise onEndEdit, so it is invoked by hand with the new
                    // text, as when a user finishes typing.
                    input.onEndEdit.Invoke(input.text);
                    break;
                case "toggle":
                    var toggle = Get<Toggle>(path);
                    if (toggle == null) return;
                    if (!Usable(toggle, toggle.interactable)) { output.WriteLine("not clickable: " + path); return; }
                    // Any word other than "on", and no word at all, turns the toggle off.
                    toggle.isOn = rest == "on";
                    break;
                case "scroll":
                    var scroll = Get<ScrollRect>(path);
                    if (scroll == null) return;
                    if (!Usable(scroll, true)) { output.WriteLine("not scrollable: " + path); return; }
                    // Two numbers are needed: one number makes xy[1] throw, which Run reports as
                    // bad arguments, and a third number is ignored.
                    var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    scroll.normalizedPosition = new Vector2(xy[0], xy[1]);
                    break;
                case "select":
                    var drop = Get<Dropdown>(path);
                    if (drop == null) return;
                    if (!Usable(drop, drop.interactable)) { output.WriteLine("not clickable: " + path); return; }
                    // The rest must be an integer option index.
                    drop.value = int.Parse(rest);
                    break;
                default: output.WriteLine("error: unknown command " + cmd); return;
            }
            // Only commands that break out of the switch get here; wait, show, quit, photo,
            // unknown commands and failed lookups return without stepping.
            Settle();
        }

        // A path is the first word, or a double-quoted string when it holds spaces.
        static string TakePath(ref string rest)
        {
            // For a quoted path, the end is the closing quote searched from index 1; otherwise it
            // is the first space.
            int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
            // With no closing quote or no space, the whole rest becomes the path.
            if (end < 0) end = rest.Length;
            string path = rest.Substring(0, end).Trim('"');
            // Substring(end + 1) skips the closing quote or the space: for "\"My Panel/Btn\" x"
            // the path is My Panel/Btn and the rest is "x".
            rest = end < rest.Length ? rest.Substring(end + 1).Trim() : "";
            return path;
        }

        static bool Usable(Behaviour b, bool interactable)
        {
            // A control must be active, enabled and interactable.
            if (!b.gameObject.activeInHierarchy || !b.enabled || !interactable) return false;
            // The walk goes from the control itself up to the root, so a CanvasGroup with
            // blocksRaycasts off on any ancestor also makes it unusable.
            for (var t = b.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
            }
            return true;
        }

        static bool NameIs(Transform t, string name)
        {
            // Also accepts the "(Clone)" suffix Instantiate appends, so a script can name prefabs
            // without it.
            return t.name == name || t.name == name + "(Clone)";
        }

        static Transform Child(Transform parent, string segment)
        {
            int open = segment.LastIndexOf('[');
            // A segment such as "Item[2]" selects child index 2 and succeeds only if that child is
            // named Item; open > 0 means a bare "[2]" is treated as a plain name.
            if (open > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(open + 1, segment.Length - open - 2), out int k))
            {
                if (k < 0 || k >= parent.childCount) return null;
                var c = parent.GetChild(k);
                return NameIs(c, segment.Substring(0, open)) ? c : null;
            }
            // Without an index, the first active child with the name wins, and failing that the
            // first inactive one.
            Transform found = null;
            for (int i = 0; i < parent.childCount; i++)
            {
                var c = parent.GetChild(i);
                if (!NameIs(c, segment)) continue;
                if (c.gameObject.activeInHierarchy) return c;
                if (found == null) found = c;
            }
            return found;
        }

        Transform Find(string path)
        {
            var canvas = GameObject.Find("Canvas");
            Transform t = canvas == null ? null : canvas.transform;
            foreach (var segment in path.Split('/'))
            {
                // Once a segment fails, t stays null, so Get reports the whole path as missing.
                if (t == null) break;
                t = Child(t, segment);
            }
            return t;
        }

        T Get<T>(string path) where T : Component
        {
            var t = Find(path);
            var c = t == null ? null : t.GetComponent<T>();
            // Reports both a missing path and a missing component in this one message.
            if (c == null) output.WriteLine("error: no " + typeof(T).Name + " at " + path);
            return c;
        }

        static string Clean(string s)
        {
            // Carriage returns are dropped and newlines become a literal \n, so every printed
            // value stays on one output line.
            return (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        }

        void Show()
        {
            var canvas = GameObject.Find("Canvas").transform;
            Transform top = null;
            Text message = null;
            for (int i = 0; i < canvas.childCount; i++)
            {
                var c = canvas.GetChild(i);
                // The message text is read whether or not the MessagePanel is active, and that
                // child is never a candidate for top.
                if (c.GetComponent<MessagePanel>() != null)
                {
                    var m = c.Find("MessageBG/Text");
                    if (m != null) message = m.GetComponent<Text>();
                    continue;
                }
                // Only active BasePanels count, and a LoadingPanel is never reported as the top.
                if (!c.gameObject.activeInHierarchy || c.GetComponent<BasePanel>() == null || c.GetComponent<LoadingPanel>() != null) continue;
                var group = c.GetComponent<CanvasGroup>();
                // A later sibling overwrites an earlier one, so top is the last panel in child
                // order whose CanvasGroup blocks raycasts.
                if (group != null && group.blocksRaycasts) top = c;
            }
            output.WriteLine("panel " + (top == null ? "none" : top.name.Replace("(Clone)", "")));
            if (top != null) ShowChildren(top, "");
            if (message != null && !string.IsNullOrEmpty(message.text)) output.WriteLine("message: " + Clean(message.text));
        }

        void ShowChildren(Transform parent, string prefix)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var c = parent.GetChild(i);
                if (!c.gameObject.activeInHierarchy) continue;
                var seen = c.GetComponent<CanvasGroup>();
                // A CanvasGroup at alpha 0 hides its whole subtree, and none of it is printed.
                if (seen != null && seen.alpha == 0) continue;
                string segment = c.name;
                // The child's index is added only when another sibling shares its name, giving
                // "Item[0]" and "Item[1]" in the form Child parses back.
                for (int j = 0; j < parent.childCount; j++)
                    if (j != i && parent.GetChild(j).name == c.name) segment = c.name + "[" + i + "]";
                string path = prefix + segment;
                ShowObject(c, path);
                ShowChildren(c, path + "/");
            }
        }

        void ShowObject(Transform t, string path)
        {
            var text = t.GetComponent<Text>();
            if (text != null && text.enabled) output.WriteLine("Text " + path + " = " + Clean(text.text));
            var input = t.GetComponent<InputField>();
            if (input != null) output.WriteLine("InputField " + path + " = " + Clean(input.text));
            var button = t.GetComponent<Button>();
            // Shows [on] only when the button is both interactable and enabled.
            if (button != null) output.WriteLine("Button " + path + (button.interactable && button.enabled ? " [on]" : " [off]"));
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null) output.WriteLine("Toggle " + path + (toggle.isOn ? " [on]" : " [off]"));
            var drop = t.GetComponent<Dropdown>();
            if (drop != null)
            {
                // An out-of-range value prints its number with an empty option text.
                string option = drop.value >= 0 && drop.value < drop.options.Count ? drop.options[drop.value].text : "";
                output.WriteLine("Dropdown " + path + " = " + drop.value + " " + Clean(option));
            }
            var raw = t.GetComponent<RawImage>();
            // Prints the texture's width and height, or none when no texture is set.
            if (raw != null) output.WriteLine("RawImage " + path + " = " + (raw.texture == null ? "none" : raw.texture.width + "x" + raw.texture.height));
        }
    }
}
