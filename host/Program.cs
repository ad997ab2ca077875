// The host, "the start": stands in for the engine's player and the native app around the game.
// It starts the server stand-in on GAME_SERVER_URL, registers the two scenes, loads the first and
// reads typed commands, one a line, until the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        var server = ApiServer.Server.Start(null);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        var host = new HostCommands(Console.Out);
        host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { host.Run(line); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        server.Stop();
        return 0;
    }
}
