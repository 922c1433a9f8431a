// The engine's part for one run of the game: a fresh engine, the game's scenes, the game server stand-in,
// frames on the engine's clock, and the player's typed commands standing in for the touch screen.
using System;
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
        "show                          what a touch reaches: the labels, buttons and sliders, with their addresses",
        "press <button>                press a button (its address, the end of its address, or its label)",
        "hold <button>                 hold a button for a second (its tooltip shows), then let go",
        "slide <slider> <value>        drag a slider to a value from 0 to 1",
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
        case "hold":
            Hold(rest);
            break;
        case "slide":
            Slide(rest);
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
        MoveServerClock(TimeSpan.Zero);     // kept for the next run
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

    // A finger held on the button through the tooltip delay; the tooltip that shows is printed before it lifts.
    void Hold(string key)
    {
        UIButton button = UIScreen.FindButton(key);
        if (button == null) { output("no button '" + key + "' to hold"); return; }
        UIScreen.Hold(button, seconds => Run(seconds, FRAME));
        foreach (string l in UIScreen.Read()) if (l.StartsWith("tooltip ")) output(l);
        UIScreen.Release();
    }

    void Slide(string rest)
    {
        int space = rest.LastIndexOf(' ');
        string name = space > 0 ? rest.Substring(0, space) : rest;
        UISlider slider = UIScreen.FindSlider(name);
        if (slider == null) output("no slider '" + name + "' to slide");
        else UIScreen.Slide(slider, float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture));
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
