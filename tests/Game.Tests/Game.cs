// Test helpers: the server stand-in in-process on a free loopback port, a fresh data folder, and the host's own start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public sealed class ServerFixture : IDisposable
    {
        public readonly ApiServer.Server Server = ApiServer.Server.Start("http://127.0.0.1:0/");
        public ServerFixture() { Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url); }
        public void Dispose() => Server.Stop();
    }

    /// <summary>Takes what is printed to the console until it is disposed.</summary>
    public sealed class ConsoleCapture : IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringWriter printed = new StringWriter();
        public ConsoleCapture() => Console.SetOut(TextWriter.Synchronized(printed));
        public override string ToString() => printed.ToString();
        public void Dispose() => Console.SetOut(console);
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>Each test starts the game from the host's start in an empty data folder.</summary>
    [Collection("game")]
    public abstract class GameTest : IDisposable
    {
        protected readonly ApiServer.Server Server;
        protected readonly StringWriter Output = new StringWriter();
        protected readonly HostCommands Host;

        protected GameTest(ServerFixture f)
        {
            Server = f.Server;
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Directory.CreateDirectory(Path.Combine(dir, "cache")); // FileSystem's static constructor makes it only in the first test's folder
            Host = new HostCommands(Output);
            Host.Start();
        }

        /// <summary>Runs commands as the host reads them.</summary>
        protected void Run(params string[] lines) { foreach (var l in lines) Host.Run(l); }

        protected static GameObject Find(string path) => HostCommands.Find(path, false);

        /// <summary>What the game prints to the console (Debug.Log, the native stand-in) while the commands run.</summary>
        protected string Printed(params string[] lines)
        {
            using var printed = new ConsoleCapture();
            Run(lines);
            return printed.ToString();
        }

        /// <summary>Runs frames until the condition holds; fails the test if it never does.</summary>
        protected static void Until(Func<bool> done, string what, int frames = 3000) => Assert.True(Engine.RunUntil(done, frames), "never happened: " + what);

        public virtual void Dispose() => Engine.Reset();
    }
}
