using System;
using System.IO;

/// <summary>
/// The start: dotnet run --project host -- [--data FOLDER] [--video] [ACTIONS-FILE]
/// Actions come one a line from the file, or from standard input without one.
/// </summary>
public static class Program {
    public static int Main(string[] args) {
        string data = Path.Combine(Directory.GetCurrentDirectory(), "save"), file = null;
        bool video = false;
        for (int i = 0; i < args.Length; i++) {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--video") video = true;
            else file = args[i];
        }
        Host host = new Host(data, video).Boot();
        TextReader input = file == null ? Console.In : new StreamReader(file);
        string line;
        while (!UnityEngine.Engine.quitRequested && (line = input.ReadLine()) != null) host.Do(line);
        host.Quit();
        return 0;
    }
}
