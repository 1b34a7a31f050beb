// The start: Unity's host part, done in code because there is no engine (see README and DESIGN).
using System;
using System.IO;
using System.Reflection;
using SysaNex.Debugging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Run
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
            // The bound stops one short of the end, so args[i + 1] always exists. A trailing
            // "--data" or "--version" with no value after it is ignored. If a flag is repeated,
            // the last one wins. Example: { "--data", "x" } has length 2, so only i = 0 runs and
            // data becomes "x".
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--data")
                    data = args[i + 1];
                if (args[i] == "--version")
                    Application.version = args[i + 1];
            }

            // Boot must come before Run, because it installs the scene hooks and runs the
            // initializers. Quit runs however Run ends: end of input, #quit, or a quit request.
            var host = new Host(data);
            host.Boot();
            host.Run(Console.In, Console.Out);
            host.Quit();
            // Main returns 0 on every path that reaches this line.
            return 0;
        }
    }

    /// <summary>
    /// Boots the game assembly on the stand-in engine and feeds it input lines.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// The initializer phases in Boot search this assembly, the one that holds STR.GameState.
        /// </summary>
        public static readonly Assembly GameAssembly = typeof(STR.GameState).Assembly;

        readonly string m_DataPath;

        public Host(string dataPath)
        {
            // The path is resolved once, at construction. A relative --data is therefore taken
            // against the working directory at that moment.
            m_DataPath = Path.GetFullPath(dataPath);
        }

        public void Boot()
        {
            // The directory is created if it is missing; an existing one is left as it is.
            Directory.CreateDirectory(m_DataPath);
            Application.persistentDataPath = m_DataPath;

            // These hooks are set before any initializer or scene load, since LoadFirstScene and
            // later scene changes go through them.
            EngineHost.buildScenes = Scenes.BuildScenes;
            EngineHost.sceneBuilder = Scenes.Build;
            EngineHost.resourceProvider = Scenes.LoadResource;
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (from, to) => Console.WriteLine("active scene: " + to.name);

            // The phases run in Unity's RuntimeInitializeLoadType order. The first scene is loaded
            // between BeforeSceneLoad and AfterSceneLoad, so AfterSceneLoad initializers can see
            // its objects.
            EngineHost.RunInitializers(GameAssembly, RuntimeInitializeLoadType.SubsystemRegistration);
            EngineHost.RunInitializers(GameAssembly, RuntimeInitializeLoadType.AfterAssembliesLoaded);
            EngineHost.RunInitializers(GameAssembly, RuntimeInitializeLoadType.BeforeSplashScreen);
            EngineHost.RunInitializers(GameAssembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            EngineHost.LoadFirstScene();
            EngineHost.RunInitializers(GameAssembly, RuntimeInitializeLoadType.AfterSceneLoad);
            // One frame runs before any input line is read.
            Frames(1);
        }

        public void Frames(int count)
        {
            // Stops early once a quit has been requested. A count of zero or less runs no frame.
            for (int i = 0; i < count && !EngineHost.quitRequested; i++)
                EngineHost.Frame();
        }

        /// <summary>
        /// Reads lines until the end of input, #quit or Application.Quit.
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            string line;
            // The quit flag is checked before each read, so after a quit request no further line
            // is consumed.
            while (!EngineHost.quitRequested && (line = input.ReadLine()) != null)
            {
                if (!Execute(line.Trim(), output))
                    break;
            }
        }

        /// <summary>
        /// One input line; false ends the run.
        /// </summary>
        public bool Execute(string line, TextWriter output)
        {
            // Blank lines run no frame.
            if (line.Length == 0)
                return true;

            if (!line.StartsWith("#"))
            {
                // As the console window does on Enter.
                string answer = DevConsole.CallCommand(line);
                // The line is echoed with "> " only after the command has run. A null or empty
                // answer prints nothing.
                output.WriteLine("> " + line);
                if (!string.IsNullOrEmpty(answer))
                    output.WriteLine(answer);
                Frames(1);
                return true;
            }

            // A lone "#" gives no words, so the switch sees "" and reports an unknown host line.
            string[] words = line.Substring(1).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words.Length > 0 ? words[0] : "")
            {
                case "quit":
                    return false;
                case "wait":
                    // A missing or unparsable count waits one frame.
                    Frames(ParseInt(rest, 1));
                    break;
                case "key":
                    HoldKey(rest, output);
                    break;
                case "type":
                    InputHost.TypeText(rest);
                    Frames(1);
                    break;
                case "mouse":
                {
                    string[] d = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // A missing or unparsable coordinate becomes 0. For example, "#mouse 100"
                    // moves to (100, 0).
                    InputHost.MoveMouse(new Vector2(ParseFloat(d, 0), ParseFloat(d, 1)));
                    Frames(1);
                    break;
                }
                case "click":
                {
                    GameObject go = FindActive(rest);
                    // A name that is not found, or an object Click rejects, is reported, but the
                    // frame still runs.
                    if (!go || !UIHost.Click(go))
                        output.WriteLine("nothing to click: " + rest);
                    Frames(1);
                    break;
                }
                case "set":
                {
                    // The value keeps its own spaces: "#set Name a b" gives nv = { "Name", "a b"
                    // }. With no value, nv has one entry and the line is reported.
                    string[] nv = rest.Split(' ', 2);
                    GameObject go = FindActive(nv[0]);
                    if (!go || nv.Length < 2 || !UIHost.SetValue(go, nv[1]))
                        output.WriteLine("nothing to set: " + rest);
                    Frames(1);
                    break;
                }
                case "rclick":
                {
                    GameObject go = FindActive(rest);
                    if (!go || !UIHost.Click(go, PointerEventData.InputButton.Right))
                        output.WriteLine("nothing to click: " + rest);
                    Frames(1);
                    break;
                }
                case "scroll":
                    // Only the first word counts; a bad or missing number scrolls by 0.
                    InputHost.Scroll(ParseFloat(rest.Split(' '), 0));
                    Frames(1);
                    break;
                case "ui":
                    // Describing the UI or sounds runs no frame.
                    output.Write(UIHost.Describe());
                    break;
                case "sounds":
                    output.Write(FMOD.Studio.AudioHost.Describe());
                    break;
                default:
                    // Unknown lines are reported but still return true, so the run goes on.
                    output.WriteLine("unknown host line: " + line);
                    break;
            }
            return true;
        }

        /// <summary>
        /// An entry's index is the mouse button number passed to SetMouseButton: LeftButton 0,
        /// RightButton 1.
        /// </summary>
        static readonly string[] s_MouseButtons = { "LeftButton", "RightButton" };

        // "#key W+LeftShift 60" holds several keys at once; LeftButton and RightButton are the mouse's.
        void HoldKey(string rest, TextWriter output)
        {
            // k[0] holds the '+'-joined key names and k[1] the optional frame count.
            string[] k = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var hold = new System.Collections.Generic.List<Action<bool>>();
            // A single unknown name drops the whole list, so no key is pressed unless every name
            // resolves.
            foreach (string name in k.Length > 0 ? k[0].Split('+') : new string[0])
            {
                int button = Array.IndexOf(s_MouseButtons, name);
                if (button >= 0)
                    hold.Add(down => InputHost.SetMouseButton(button, down));
                else if (InputHost.TryParseKey(name, out Key key))
                    hold.Add(down => InputHost.SetKey(key, down));
                else
                    hold = null;
                if (hold == null)
                    break;
            }
            // An empty first word also ends up here.
            if (hold == null || hold.Count == 0)
            {
                output.WriteLine("unknown key: " + rest);
                return;
            }

            // All keys go down together, are held for the count (default 1) and released together.
            // One more frame lets the release be seen. "#key W+LeftShift 60" therefore runs 61
            // frames. Releases still happen if a quit cut the hold short.
            hold.ForEach(h => h(true));
            Frames(k.Length > 1 ? ParseInt(k[1], 1) : 1);
            hold.ForEach(h => h(false));
            Frames(1);
        }

        /// <summary>
        /// An active GameObject by name, or by path from a root ("Canvas/Panel/Button").
        /// </summary>
        static GameObject FindActive(string nameOrPath)
        {
            if (nameOrPath.Contains('/'))
                return GameObject.Find(nameOrPath);

            // "NAME#N" picks the N-th of several active objects of one name (1 = the first made).
            int n = 1;
            // hash > 0 keeps a leading '#' as part of the name. "Button#2" searches for "Button"
            // with n = 2. For "Button#x", TryParse fails and zeroes n, so n is reset to 1 and the
            // full text is the name.
            int hash = nameOrPath.LastIndexOf('#');
            if (hash > 0 && int.TryParse(nameOrPath.Substring(hash + 1), out n))
                nameOrPath = nameOrPath.Substring(0, hash);
            else
                n = 1;

            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                // --n runs only for active objects whose name matches, because && short-circuits.
                // With n = 0 or less it never reaches 0, so "Button#0" finds nothing.
                if (t.name == nameOrPath && t.gameObject.activeInHierarchy && --n == 0)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Surrounding spaces are trimmed before parsing; any failure gives the fallback.
        /// </summary>
        static int ParseInt(string s, int fallback) => int.TryParse(s.Trim(), out int v) ? v : fallback;

        static float ParseFloat(string[] words, int index)
        {
            // Invariant culture makes "0.5" parse the same under any locale. An index past the
            // end, or text that does not parse, gives 0.
            return index < words.Length && float.TryParse(words[index], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : 0f;
        }

        public void Quit()
        {
            // The quit request comes first, then one more frame, then a wait on pool work with a
            // limit of 10000 before Main returns.
            Application.Quit();
            Frames(1);
            Cysharp.Threading.Tasks.SwitchToThreadPoolAwaitable.WaitForPoolWork(10000);
        }
    }
}
