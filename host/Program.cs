// The player: what the Unity player does for this game (scene table, frames) and a command reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;

public static class GamePlayer
{
    // For each scene the game loads, the root components that drive it (notes: jobs-and-server.md §1.4),
    // with the values its inspector holds ("Type field=value").
    public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
    {
        { "SplashScreen", new[] { "GameManager", "RestIO", "HubClient", "SaveManager", "GCMRegister", "GplayManager", "EnergyMgr", "SoundManager", "PhotonGameNetwork", "PopUpManager", "SmoothSceneLoader", "GameLauncher" } },
        { "Loading", new[] { "TextureMemoryManager", "GameObjectMemoryManager", "PopUpManager" } },
        { "Main Menu", new[] { "PopUpManager", "MainMenuMgr", "MainMenuHolder menuName=MainMenu", "EquipmentSelectorManager menuName=Armory", "ShopManager menuName=Shop", "FriendManager menuName=Room", "PhasePre0Manager menuName=Arena", "GamblingMachineHolder menuName=GamblingMachine", "MenusNavigator" } },
        { "Phase0", new[] { "PopUpManager", "Phase0Manager", "Player2Mgr" } },
        { "SystemFight", new[] { "PopUpManager", "FaderIO", "FighterManager", "FightSystem", "FightSystemUI", "FightInterpretor", "DrawGameplayManager", "ComboManager", "RoundSetter" } },
        { "Phase4", new[] { "PopUpManager", "FightOptions", "Phase4Bonus", "RankManager" } },
    };

    public static string Server = "http://127.0.0.1:5080";

    // Registers the scene table with the engine; components whose class is not in the build are named and skipped.
    public static void RegisterScenes()
    {
        Assembly game = typeof(RestIO).Assembly;
        foreach (var scene in Scenes)
        {
            string[] roots = scene.Value;
            Engine.RegisterScene(scene.Key, () =>
            {
                foreach (string root in roots)
                {
                    string[] words = root.Split(' ');
                    Type type = game.GetType(words[0]);
                    if (type == null) { Console.WriteLine("[host] " + scene.Key + ": no class " + words[0] + " in the build"); continue; }
                    Component c = new GameObject(words[0]).AddComponent(type);
                    foreach (string[] pair in words.Skip(1).Select(w => w.Split('=')))
                        SetField(c, pair[0], Convert(pair[1], type.GetField(pair[0]).FieldType));
                }
            });
        }
        Engine.Configure = Configure;
    }

    // What the scene's inspector would hold: the server addresses.
    static void Configure(Component c)
    {
        if (Server == null) return;
        if (c is RestIO) { SetField(c, "url", Server); ((RestIO)c).connectedRequestInterval = 30; }
        else if (c is HubClient) SetField(c, "signalRUrl", Server + "/signalr/hubs");
    }

    static void SetField(object o, string name, object value)
    {
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    // call <Component>.<Method> [args]: what a scene-wired button does.
    public static string Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), method = target.Substring(dot + 1);
        Component component = Engine.AllObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Component>())
            .FirstOrDefault(c => c != null && c.GetType().Name == typeName && (!(c is Behaviour) || ((Behaviour)c).enabled));
        if (component == null) return "no active " + typeName;
        MethodInfo m = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null) return "no method " + target + " taking " + args.Length + " argument(s)";
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        object result = m.Invoke(m.IsStatic ? null : component, values);
        if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb) mb.StartCoroutine(routine);
        return "called " + target + (result != null ? " -> " + result : "");
    }

    static object Convert(string s, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(string)) return s;
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    // show [Component]: the active objects with the state of their UI widgets.
    public static string Show(string typeName)
    {
        var lines = new List<string>();
        foreach (GameObject g in Engine.AllObjects().Where(g => g.activeInHierarchy))
        {
            Component[] components = g.GetComponents<Component>();
            if (typeName != null && !components.Any(c => c != null && c.GetType().Name == typeName)) continue;
            string state = string.Join(" ", components.Select(Describe).Where(d => d != null));
            if (typeName == null && state.Length == 0 && g.transform.parent != null) continue;
            lines.Add(Path(g.transform) + " [" + string.Join(",", components.Where(c => c != null && !(c is Transform)).Select(c => c.GetType().Name)) + "] " + state);
        }
        return string.Join("\n", lines);
    }

    static string Describe(Component c)
    {
        if (c is Text t) return "text=\"" + t.text + "\"";
        if (c is InputField f) return "input=\"" + f.text + "\"";
        if (c is Slider s) return "value=" + s.value.ToString(CultureInfo.InvariantCulture);
        if (c is Toggle o) return "isOn=" + o.isOn;
        if (c is Button b) return "interactable=" + b.interactable;
        if (c is Image i) return "fill=" + i.fillAmount.ToString(CultureInfo.InvariantCulture) + (i.sprite != null ? " sprite=" + i.sprite.name : "");
        return null;
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    // Runs frames at the pace of the clock, so the server's answers come in the game time they take.
    static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (long frame = 1; !Engine.QuitRequested && frame * Engine.FrameStep <= seconds; frame++)
        {
            Engine.Frame();
            int ahead = (int)(frame * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    public static int Main(string[] argv)
    {
        float seconds = -1;
        for (int i = 0; i < argv.Length; i++)
        {
            switch (argv[i])
            {
                case "--server": Server = argv[++i].TrimEnd('/'); break;
                case "--seconds": seconds = float.Parse(argv[++i], CultureInfo.InvariantCulture); break;
                // What a first run of the game would have stored after the player typed them in.
                case "--email": PlayerPrefs.SetString("email", argv[++i]); PlayerPrefs.Save(); break;
                case "--password": PlayerPrefs.SetString("pwd", argv[++i]); PlayerPrefs.Save(); break;
            }
        }
        RegisterScenes();
        Engine.LoadScene("SplashScreen");
        bool commands = Console.IsInputRedirected;
        string line;
        while (commands && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "call": Console.WriteLine(Call(words[1], words.Skip(2).ToArray())); Engine.Frame(); break;
                    case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "show": Console.WriteLine(Show(words.Length > 1 ? words[1] : null)); break;
                    case "quit": Engine.QuitRequested = true; break;
                    default: Console.WriteLine("unknown command " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        if (!commands || seconds > 0)
            Wait(seconds > 0 ? seconds : float.MaxValue);
        Application.Quit();
        return 0;
    }
}
