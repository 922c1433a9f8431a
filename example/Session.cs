// The engine's part for one run of the game: a fresh engine, the game's scenes, the game server stand-in,
// frames on the engine's clock, and the player's typed commands standing in for the touch screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Session
{
    public const float FRAME = 0.1f;
    // A player's pace: frames that pass after each command, so tweens and panels settle as on a screen.
    public const float SETTLE = 1f;

    public static readonly string[] Help = {
        "show                          the active labels and buttons, with their paths",
        "press <button>                press a button (its path, the end of its path, or its label)",
        "call <object> <Method> [args] run a public method that the scene's wiring would call (<object>: a class or a path)",
        "type <text>                   type on the on-screen keyboard (or into the open text input)",
        "key <KeyCode>                 press a key (Escape)",
        "wait <seconds>                let time pass",
        "pause | resume                send the app to the background and back",
        "clock <hours>                 move the game server's clock forward",
        "clipboard [text]              show or set the device's clipboard",
        "notifications                 the local notifications scheduled",
        "quit                          quit the game",
    };

    readonly Action<string> output;
    readonly string serverClockFile;
    public bool Ended { get; private set; }

    public Session(string prefsFolder, string serverUrl, Action<string> output)
    {
        this.output = output;
        EngineHost.Reset();
        ServiceStandIns.Reset();
        ResetGameStatics();
        EngineHost.Log = output;
        PlayerPrefs.Folder = prefsFolder;
        if (serverUrl == null)
        {
            serverClockFile = Path.Combine(prefsFolder, "server clock.txt");
            GameServerStandIn.Offset = File.Exists(serverClockFile)
                ? new TimeSpan(long.Parse(File.ReadAllText(serverClockFile), CultureInfo.InvariantCulture)) : TimeSpan.Zero;
            GameServerStandIn.LatestVersion = GameScenes.GAME_VERSION;
            serverUrl = GameServerStandIn.BaseUrl ?? GameServerStandIn.Start();
        }
        // The game's only requests off this machine are for its own server.
        UnityEngine.Networking.UnityWebRequest.HostMap["*"] = serverUrl;
        GameScenes.Register();
    }

    // Loads the splash scene, which loads "Game Portrait", and runs frames until the game's scene is up.
    public void Start()
    {
        EngineHost.LoadScene(GameScenes.SPLASH);
        for (int i = 0; i < 100 && EngineHost.ActiveScene != GameScenes.GAME; i++) Run(FRAME, FRAME);
        Run(SETTLE, FRAME);
    }

    public void Execute(string line)
    {
        string[] words = (line ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0].ToLowerInvariant())
        {
        case "show":
            foreach (string l in UIScreen.Read()) output(l);
            return;
        case "press":
            if (!UIScreen.Press(rest)) output("no button '" + rest + "' to press");
            break;
        case "call":
            Call(rest);
            break;
        case "type":
            Type(rest);
            break;
        case "key":
            EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
            break;
        case "wait":
            Wait(float.Parse(rest, CultureInfo.InvariantCulture));
            return;
        case "pause":
            EngineHost.ApplicationPause(true);
            return;
        case "resume":
            EngineHost.ApplicationPause(false);
            break;
        case "clock":
            MoveServerClock(TimeSpan.FromHours(double.Parse(rest, CultureInfo.InvariantCulture)));
            output("server time: " + GameServerStandIn.Now.ToString("u"));
            return;
        case "clipboard":
            if (rest.Length > 0) UniPasteBoard.SetClipBoardString(rest);
            else output(UniPasteBoard.GetClipBoardString());
            return;
        case "notifications":
            foreach (var n in UTNotifications.Manager.Instance.ScheduledNotifications) output(n.ToString());
            return;
        case "quit":
            Quit();
            return;
        default:
            foreach (string h in Help) output(h);
            return;
        }
        Run(SETTLE, FRAME);
        if (EngineHost.QuitRequested) Quit();
    }

    public void Wait(float seconds)
    {
        // Long waits go in longer frames: the game splits long deltas itself.
        float step = seconds > 600 ? 1f : FRAME;
        Run(seconds, step);
    }

    // The engine's frames run faster than the machine's clock; the server stand-in's clock moves on with each frame
    // of the game's time, so that it never runs behind what the game has seen, even inside a long wait (the start
    // keeps it beside the PlayerPrefs, for the next run).
    void Run(float seconds, float step)
    {
        for (float t = 0f; t < seconds - 1e-6f; t += step)
        {
            float frame = Math.Min(step, seconds - t);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            EngineHost.Frame(frame);
            if (serverClockFile != null) GameServerStandIn.Offset += TimeSpan.FromSeconds(frame) - watch.Elapsed;
        }
        MoveServerClock(TimeSpan.Zero);
    }

    void MoveServerClock(TimeSpan by)
    {
        GameServerStandIn.Offset += by;
        if (serverClockFile == null) return;
        Directory.CreateDirectory(Path.GetDirectoryName(serverClockFile));
        File.WriteAllText(serverClockFile, GameServerStandIn.Offset.Ticks.ToString(CultureInfo.InvariantCulture));
    }

    public void Quit()
    {
        if (Ended) return;
        EngineHost.ApplicationQuit();
        Ended = true;
    }

    void Type(string text)
    {
        if (TouchScreenKeyboard.visible)
        {
            EngineHost.TypeText(text);
            return;
        }
        UIInput input = UnityEngine.Object.FindObjectsOfType<UIInput>().FirstOrDefault();
        if (input == null) { output("no keyboard or text input is open"); return; }
        input.value = text;
        input.Submit();
    }

    // call <class or path> <Method> [args]: what the scene's inspector wiring would run on a tap.
    void Call(string rest)
    {
        string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 2) { output("call <object> <Method> [args]"); return; }
        string[] args = parts.Skip(2).ToArray();
        foreach (Component c in Targets(parts[0]))
        {
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(mi => mi.Name == parts[1] && mi.GetParameters().Length == args.Length);
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType);
            UIButton.current = c.GetComponent<UIButton>();
            try { m.Invoke(c, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            finally { UIButton.current = null; }
            return;
        }
        output("no " + parts[0] + " with a public " + parts[1] + "(" + args.Length + " arguments)");
    }

    static IEnumerable<Component> Targets(string name)
    {
        GameObject go = name.Contains("/") || GameObject.Find(name) != null ? GameObject.Find(name) : null;
        if (go != null) return go.GetComponents<Component>();
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        if (type == null) return new Component[0];
        return UnityEngine.Object.FindObjectsOfType(type).Cast<Component>();
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(string)) return text;
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // The engine starts each run in a fresh process; in one process (tests), the game's static state is reset instead.
    public static void ResetGameStatics()
    {
        foreach (Type t in typeof(GameController).Assembly.GetTypes())
        {
            for (Type b = t; b != null; b = b.BaseType)
            {
                if (!b.IsGenericType || b.GetGenericTypeDefinition() != typeof(Singleton<>) || b.ContainsGenericParameters) continue;
                b.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                b.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            }
        }
        // The store's connection.
        foreach (string field in new[] { "controller", "extensions" })
            typeof(IAPController).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
