// The start: builds the boot scene's objects as Unity's player would load them, runs frames and feeds the
// player's input (click, key, wait, show). Tests call the same code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class Boot
    {
        /// <summary>The boot scene's roots: their Awake registers a static instance or they outlive scene loads.</summary>
        public static readonly string[] Roots =
            { "GameRoot", "UserManager", "GameManager", "AudioPlayer", "CytarenSdk", "TipManager", "UIFader", "MediaPlayerManager" };
        /// <summary>Singletons that do not keep themselves across scene loads: they sit under the GameRoot.</summary>
        public static readonly string[] UnderGameRoot =
            { "AdsManager", "Dialogues", "IntroductionManager", "UICameraClick", "GuideManager" };

        /// <summary>Starts the game as a new process would: fresh statics, the save folder, the boot scene, one frame.</summary>
        public static void Start(string saveFolder = null)
        {
            Engine.Reset();
            ResetStatics();
            if (saveFolder != null) Application.persistentDataPath = saveFolder;
            else PlayerPrefs.Load();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            GameObject gameRoot = null;
            foreach (var name in Roots)
            {
                var go = Engine.CreatePlaceholder(name, Engine.ProjectType(name));
                if (name == "GameRoot") gameRoot = go;
            }
            foreach (var name in UnderGameRoot)
                Engine.BlankChild(gameRoot, name).AddComponent(Engine.ProjectType(name));
            Engine.Step();
        }

        static Dictionary<FieldInfo, object> firstValues;

        /// <summary>What a new process has: every static field of the game's classes back at its first value
        /// (read once, before the game first runs; collections come back new and empty).</summary>
        static void ResetStatics()
        {
            var fields = typeof(GameRoot).Assembly.GetTypes()
                .Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .Concat(typeof(GameRoot).Assembly.GetTypes()
                    .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Helper.MonoSingleton<>))
                    .SelectMany(t => t.BaseType.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)));
            if (firstValues == null)
            {
                firstValues = new Dictionary<FieldInfo, object>();
                foreach (var f in fields) firstValues[f] = f.GetValue(null);
            }
            foreach (var pair in firstValues)
            {
                object v = pair.Value;
                if (v is System.Collections.ICollection && !(v is Array)) v = Activator.CreateInstance(v.GetType());
                pair.Key.SetValue(null, v);
            }
        }

        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>The active Button whose object has that name or path (ending), or null.</summary>
        public static Button FindButton(string name) =>
            UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name || PathOf(b.transform) == name || PathOf(b.transform).EndsWith("/" + name))
            ?? UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name.Equals(name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Clicks an active Button by name or path, then runs a frame. False when there is none.</summary>
        public static bool Click(string name)
        {
            var b = FindButton(name);
            if (b == null) { Console.WriteLine("no active button " + name); return false; }
            if (!b.Click()) { Console.WriteLine("button " + name + " does not take the click"); return false; }
            Engine.Step();
            return true;
        }

        /// <summary>A key down for one frame.</summary>
        public static void Key(KeyCode key)
        {
            Input.Press(key);
            Engine.Step();
            Input.Release(key);
        }

        public static void Wait(float seconds) => Engine.Run(seconds);

        /// <summary>The screen: the active UI objects with their texts, one a line.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
                Dump(go.transform, sb);
            return sb.ToString();
        }

        static void Dump(Transform t, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var text = t.GetComponents<Text>().FirstOrDefault(x => x.enabled);
            var button = t.GetComponents<Button>().FirstOrDefault(x => x.enabled);
            var group = t.GetComponents<CanvasGroup>().FirstOrDefault();
            if (group != null && group.alpha == 0) return;
            if (button != null) sb.AppendLine("[" + PathOf(t) + "]");
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.AppendLine(PathOf(t) + ": " + text.text);
            foreach (Transform c in t) Dump(c, sb);
        }

        /// <summary>Runs one input command; false for quit or once the game has asked to quit.</summary>
        public static bool Command(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "click": Click(arg); break;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode k)) Key(k); else Console.WriteLine("unknown key " + arg);
                    break;
                case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": Console.Write("---- screen ----\n" + Show() + "----------------\n"); break;
                case "quit": return false;
                default: Console.WriteLine("commands: click NAME, key KEYCODE, wait SECONDS, show, quit"); break;
            }
            return !Application.quitRequested;
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string save = null;
            for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--save") save = args[i + 1];
            Boot.Start(save);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Boot.Command(line)) break;
            return 0;
        }
    }
}
