// The start: stands in for the engine's player loop. It loads the game's scenes on the engine stand-in
// and reads a player's commands from standard input ("help" lists them).
//   --prefs <folder>   where the PlayerPrefs (the save) live; default "prefs"
//   --server <url>     where the game's server is; default: the server stand-in, started here
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "prefs", server = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--prefs") prefs = args[i + 1];
            else if (args[i] == "--server") server = args[i + 1];
        }
        Session session = new Session(prefs, server, Console.WriteLine);
        session.Start();
        string line;
        while (!session.Ended && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            session.Execute(line);
        }
        session.Quit();
        return 0;
    }
}
