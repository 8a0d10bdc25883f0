// Starts the app: dotnet run --project example -- [--data DIR] [--script FILE]
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, script = null;
        // Arguments are read as flag-and-value pairs, so an odd final word has no partner and is
        // dropped, and an unknown flag is skipped together with its value.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--script") script = args[i + 1];
        }
        Host.Start(data);
        Console.WriteLine("data folder: " + Host.DataDir);
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        // Reading stops when the engine is quitting, when the input runs out, or when Actions.Run
        // returns false for a quit line.
        while (!UnityEngine.EngineLoop.quitting && (line = input.ReadLine()) != null)
        {
            try
            {
                if (!Actions.Run(line)) break;
            }
            catch (Exception e)
            {
                // A failing action is reported and the loop goes on with the next line.
                Console.WriteLine("action failed: " + line + ": " + e.Message);
            }
        }
        Host.Stop();
        return 0;
    }
}
