// A player at the start: a session of the game on a fresh PlayerPrefs folder, driven by the start's own commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class Play
{
    public readonly string Prefs;
    public readonly List<string> Log = new List<string>();
    public Session Session;

    public Play(string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Session = new Session(Prefs, null, Log.Add);
        Session.Start();
    }

    // Starts a new game and plays it until the intro is gone (consent given, version and server time checked).
    public static Play NewGame()
    {
        Play play = new Play();
        play.Do("press AgreeButton");
        play.Do("wait 12");
        return play;
    }

    // A new game whose tutorial is done, every dialog finished but those named, played until the intro is gone.
    public static Play PastTutorial(params DIALOG_SEQUENCE[] ahead)
    {
        Play play = new Play();
        foreach (DIALOG_SEQUENCE d in Enum.GetValues<DIALOG_SEQUENCE>().Distinct())
            if (d != DIALOG_SEQUENCE.NONE && Array.IndexOf(ahead, d) < 0) play.GS.DialogsFinished.Add((int)d);
        play.Do("press AgreeButton");
        play.Do("wait 12");
        return play;
    }

    // The lines printed by one command.
    public List<string> Do(string command)
    {
        int from = Log.Count;
        Session.Execute(command);
        return Log.Skip(from).ToList();
    }

    public List<string> Screen() { return Do("show"); }

    // The text of the first label on screen whose path ends with that name.
    public string Label(string name)
    {
        string line = Screen().FirstOrDefault(l => l.StartsWith("label ") && l.Contains("/" + name + ": "));
        return line == null ? null : line.Substring(line.IndexOf(": ", StringComparison.Ordinal) + 2);
    }

    public GameState GS { get { return UnityEngine.Object.FindObjectOfType<DataController>().GS; } }

    // Quits, and starts the game again on the same PlayerPrefs, as a new process would.
    public Play Restart()
    {
        Session.Quit();
        return new Play(Prefs);
    }
}
