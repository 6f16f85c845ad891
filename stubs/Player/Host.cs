// The player's command interpreter, the engine's part of a play session: it loads the first
// scene and turns each command line into input and frames. Program and the tests both drive the
// game through it. Commands (PATH is an object's path from its scene root; a segment name[N] is
// the N-th, from 0, of the objects of that name there):
//   click PATH        the object's Button.onClick, if it is active and interactable; mouse button
//                     0 is down during the next frame; then runs one frame
//   press PATH        pointer-down handlers and EventTrigger entries; mouse button 0 down; a frame
//   release PATH      pointer-up handlers and EventTrigger entries; a frame
//   drag PATH DX DY   adds DX, DY to the object's anchoredPosition (a scroll list's content); a frame
//   type PATH TEXT    sets the InputField's text to the rest of the line; a frame
//   key escape        Input.GetKey(KeyCode.Escape) is true during the next frame; runs it
//   wait SECONDS      runs frames for that much game time
//   show [PATH]       the active objects under PATH (or every root), indented, with each Text's text
//   pause / resume    OnApplicationPause(true / false) to all; resume also runs a frame
//   quit              OnApplicationQuit to all; the session ends (as it does when the game quits)
// Each command's reply says what it did, then any exception the game threw since the last reply.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Stubs;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed class Host
    {
        public const string FirstScene = "logo";
        readonly string dataDir;
        int reported;

        public Host(string dataDir)
        {
            this.dataDir = dataDir;
        }

        /// <summary>True after quit, by the command or by the game.</summary>
        public bool HasQuit { get { return Runtime.HasQuit; } }

        /// <summary>Resets the runtime, points game data at the data folder, starts the time
        /// server if it is not running and loads the first scene. Returns the reply text.</summary>
        public string Start()
        {
            Runtime.Reset();
            Runtime.PersistentDataPath = dataDir;
            reported = 0;
            TimeServer.Start();
            Runtime.LoadScene(FirstScene);
            return Reply("loaded " + FirstScene);
        }

        /// <summary>Runs one command line and returns the text it prints.</summary>
        public string Run(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            if (line.Length == 0) return "";
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string said;
            bool running = !HasQuit;
            try
            {
                said = Command(line, words);
            }
            catch (FormatException)
            {
                said = "bad number in: " + line;
            }
            if (running && HasQuit && words[0] != "quit") said += "\nthe game quit";
            return Reply(said);
        }

        string Command(string line, string[] words)
        {
            string path = words.Length > 1 ? words[1] : null;
            GameObject go = path == null ? null : Runtime.Find(path);
            string missing = path == null ? "missing PATH" : "no object " + path;
            switch (words[0])
            {
                case "click":
                {
                    if (go == null) return missing;
                    var why = Runtime.Click(go);
                    Runtime.MouseDown();
                    Runtime.Step();
                    return why == null ? "clicked " + path : "did not click " + path + ": " + why;
                }
                case "press":
                {
                    if (go == null) return missing;
                    int n = Runtime.PointerDown(go);
                    Runtime.MouseDown();
                    Runtime.Step();
                    return Pointer("press", path, n);
                }
                case "release":
                {
                    if (go == null) return missing;
                    int n = Runtime.PointerUp(go);
                    Runtime.Step();
                    return Pointer("release", path, n);
                }
                case "drag":
                {
                    if (go == null) return missing;
                    if (words.Length < 4) return "usage: drag PATH DX DY";
                    float dx = float.Parse(words[2], CultureInfo.InvariantCulture);
                    float dy = float.Parse(words[3], CultureInfo.InvariantCulture);
                    var rt = (RectTransform)go.transform;
                    rt.anchoredPosition = rt.anchoredPosition + new Vector2(dx, dy);
                    Runtime.Step();
                    return "dragged " + path + " to " + rt.anchoredPosition;
                }
                case "type":
                {
                    if (go == null) return missing;
                    var field = go.GetComponent<InputField>();
                    if (field == null) return path + " has no InputField";
                    if (!go.activeInHierarchy) return "did not type into " + path + ": it is not active";
                    int at = line.IndexOf(path, line.IndexOf(' ')) + path.Length;
                    string text = at < line.Length ? line.Substring(at + 1) : "";
                    field.text = text;
                    Runtime.Step();
                    return "typed \"" + text + "\" into " + path;
                }
                case "key":
                    if (path != "escape") return "unknown key: " + path;
                    Runtime.KeyDown(KeyCode.Escape);
                    Runtime.Step();
                    return "pressed escape";
                case "wait":
                {
                    if (path == null) return "usage: wait SECONDS";
                    double seconds = double.Parse(path, CultureInfo.InvariantCulture);
                    int frames = Runtime.Run(seconds);
                    return "waited " + path + " s (" + frames + " frames)";
                }
                case "show":
                {
                    var sb = new StringBuilder();
                    if (path == null)
                    {
                        foreach (var r in Runtime.Roots) Show(r, 0, sb);
                    }
                    else if (go == null) return missing;
                    else if (!go.activeInHierarchy) return path + " is not active";
                    else Show(go, 0, sb);
                    return sb.ToString().TrimEnd('\n');
                }
                case "pause":
                    Runtime.SendPause(true);
                    return "paused";
                case "resume":
                    Runtime.SendPause(false);
                    Runtime.Step();
                    return "resumed";
                case "quit":
                    Runtime.Quit();
                    return "quit";
                default:
                    return "unknown command: " + words[0];
            }
        }

        static string Pointer(string verb, string path, int handlers)
        {
            if (handlers < 0) return "did not " + verb + " " + path + ": it is not active";
            if (handlers == 0) return "did not " + verb + " " + path + ": it has no pointer-" + (verb == "press" ? "down" : "up") + " handler";
            return verb + (verb == "press" ? "ed " : "d ") + path;
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            var text = go.GetComponent<Text>();
            if (text != null) sb.Append(" \"").Append(text.text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            sb.Append('\n');
            for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1, sb);
        }

        /// <summary>The text, then each exception not yet reported.</summary>
        string Reply(string said)
        {
            var sb = new StringBuilder();
            if (said.Length > 0) sb.Append(said).Append('\n');
            for (; reported < Runtime.Exceptions.Count; reported++) sb.Append(Describe(Runtime.Exceptions[reported])).Append('\n');
            return sb.ToString();
        }

        /// <summary>Type, message and the top stack frame in the game's own code.</summary>
        static string Describe(Exception e)
        {
            var s = "exception: " + e.GetType().FullName + ": " + e.Message;
            var frames = new StackTrace(e, true).GetFrames();
            StackFrame top = null;
            foreach (var f in frames)
            {
                var m = f.GetMethod();
                if (m == null || m.DeclaringType == null) continue;
                if (top == null) top = f;
                if (m.DeclaringType.Assembly.GetName().Name == "Game")
                {
                    top = f;
                    break;
                }
            }
            if (top == null) return s;
            var method = top.GetMethod();
            s += "\n  at " + method.DeclaringType.FullName + "." + method.Name;
            if (top.GetFileName() != null) s += " (" + Path.GetFileName(top.GetFileName()) + ":" + top.GetFileLineNumber() + ")";
            return s;
        }
    }
}
