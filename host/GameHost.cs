// The host: does the Unity player's part. Registers the scene and prefab builders, loads LoadingScene,
// runs frames, and turns typed commands into touches, clicks, text input and a text print of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        public const float FrameTime = 1f / 30f;

        public GameHost() {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            Scenes.Register();
        }

        public void Start() {
            Engine.LoadScene("LoadingScene");
            Frame();
        }

        /// <summary>
        /// One frame; the server's replies to requests sent so far arrive first, so a piped script plays
        /// the same every time.
        /// </summary>
        public static void Frame() {
            Engine.WaitForWork(TimeSpan.FromSeconds(10));
            Engine.RunFrame(FrameTime);
        }

        /// <summary>Runs one command line; returns false on quit.</summary>
        public bool Run(string line, TextWriter output) {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0]) {
                case "tap":
                    if (words.Length == 2) {
                        GameObject target = FindActive(words[1]);
                        if (target == null) output.WriteLine("no active object named " + words[1]);
                        else Tap(ScreenPoint(target));
                        break;
                    }
                    Tap(words.Length >= 3 ? new Vector2(Number(words[1]), Number(words[2])) : new Vector2(Screen.width / 2f, Screen.height / 2f));
                    break;
                case "click":
                    Click(words[1], output);
                    break;
                case "type":
                    Type(words[1], words.Length > 2 ? words[2] : "", output);
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "screen":
                    output.Write(ScreenText());
                    break;
                case "quit":
                    Engine.Pause(true);
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        private static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

        public void Tap(Vector2 point) {
            Engine.SetTouch(0, point, TouchPhase.Began);
            Frame();
            Engine.SetTouch(0, point, TouchPhase.Ended);
            Frame();
        }

        public void Wait(float seconds) {
            for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Frame();
        }

        public bool Click(string name, TextWriter output = null) {
            GameObject go = FindActive(name);
            Button button = go == null ? null : go.GetComponent<Button>();
            Toggle toggle = go == null ? null : go.GetComponent<Toggle>();
            bool done = false;
            if (button != null && button.isActiveAndEnabled && button.interactable) { Guard(button.onClick.Invoke); done = true; }
            else if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable) { Guard(() => toggle.isOn = !toggle.isOn); done = true; }
            if (!done && output != null) output.WriteLine("no active button named " + name);
            Frame();
            return done;
        }

        public bool Type(string name, string text, TextWriter output = null) {
            if (name == "keyboard") {
                bool typed = TouchScreenKeyboard.Submit(text);
                if (!typed && output != null) output.WriteLine("no open keyboard");
                Frame();
                return typed;
            }
            GameObject go = FindActive(name);
            Dropdown dropdown = go == null ? null : go.GetComponent<Dropdown>();
            if (dropdown != null && dropdown.isActiveAndEnabled && dropdown.interactable) {
                int option = dropdown.options.FindIndex(o => o.text == text);
                if (option >= 0) dropdown.value = option;
                else if (output != null) output.WriteLine("no option " + text + " in " + name);
                Frame();
                return option >= 0;
            }
            InputField field = go == null ? null : go.GetComponent<InputField>();
            bool done = field != null && field.isActiveAndEnabled && field.interactable;
            if (done) {
                field.text = text;
                Guard(() => field.onEndEdit.Invoke(field.text));
            } else if (output != null) output.WriteLine("no active input field named " + name);
            Frame();
            return done;
        }

        /// <summary>As in Unity, an exception in an input handler is logged and the game goes on.</summary>
        static void Guard(Action handler) {
            try { handler(); } catch (Exception e) { Engine.LogException(e); }
        }

        /// <summary>
        /// Finds an active object by name, or by a path A/B whose last parts name it and its parents: the
        /// newest such object, or with NAME#N the N-th from the oldest (rows of a list share one name).
        /// </summary>
        public static GameObject FindActive(string name) {
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            string[] parts = name.Split('/');
            GameObject[] found = Engine.LiveObjects().Where(go => Shown(go) && PathEndsWith(go, parts)).ToArray();
            return n > 0 ? found.ElementAtOrDefault(n - 1) : found.LastOrDefault();
        }

        /// <summary>Active, and not in a panel that has moved out (to the out position of its UILocationInfo, off the screen).</summary>
        private static bool Shown(GameObject go) {
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent) {
                UILocationInfo location = t.GetComponent<UILocationInfo>();
                if (location != null && !location.isIn && location.Pos_OUT != location.Pos_IN) return false;
            }
            return true;
        }

        private static bool PathEndsWith(GameObject go, string[] parts) {
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent) {
                if (t == null || t.gameObject.name != parts[i]) return false;
            }
            return true;
        }

        public static string PathOf(GameObject go) {
            List<string> names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        /// <summary>Where an object of the stage stands on the screen.</summary>
        static Vector2 ScreenPoint(GameObject go) { return Singleton<MainCamera>.instance.camera.WorldToScreenPoint(go.transform.position); }

        /// <summary>
        /// Each text shown (a dropdown's chosen option too) as `path: text`, then the active touchable objects of the stage with their screen
        /// points, then the active buttons' names.
        /// </summary>
        public static string ScreenText() {
            StringBuilder sb = new StringBuilder();
            List<string> buttons = new List<string>(), touchables = new List<string>();
            foreach (GameObject go in Engine.LiveObjects()) {
                if (!Shown(go)) continue;
                foreach (string text in Texts(go)) sb.Append(PathOf(go)).Append(": ").AppendLine(text.Replace("\n", "\\n"));
                Button button = go.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled) buttons.Add(go.name);
                TouchableObject touchable = go.GetComponent<TouchableObject>();
                if (touchable != null && touchable.isActiveAndEnabled) {
                    Vector2 point = ScreenPoint(go);
                    touchables.Add(go.name + " " + point.x.ToString("0") + " " + point.y.ToString("0"));
                }
            }
            sb.Append("touchables: ").AppendLine(string.Join(", ", touchables));
            sb.Append("buttons: ").AppendLine(string.Join(", ", buttons));
            return sb.ToString();
        }

        private static IEnumerable<string> Texts(GameObject go) {
            Text text = go.GetComponent<Text>();
            if (text != null && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)) yield return text.text;
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text)) yield return mesh.text;
            tk2dTextMesh tk = go.GetComponent<tk2dTextMesh>();
            if (tk != null && tk.isActiveAndEnabled && !string.IsNullOrEmpty(tk.text)) yield return tk.text;
            InputField field = go.GetComponent<InputField>();
            if (field != null && field.isActiveAndEnabled) yield return field.text ?? "";
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null && dropdown.isActiveAndEnabled && dropdown.options.Count > 0) yield return dropdown.options[dropdown.value].text;
        }
    }
}
