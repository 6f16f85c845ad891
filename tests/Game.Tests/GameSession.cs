using System;
using System.IO;
using Player;
using Stubs;
using UnityEngine;
using Xunit;

// The engine stand-in is one static runtime, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One play session in a fresh save folder, driven through the player's own Host.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        public readonly string DataDir;
        public readonly Host Host;

        public GameSession(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Host = new Host(DataDir);
            Host.Start();
        }

        /// <summary>A first launch, through the logo and the story's start button, into the game.</summary>
        public static GameSession NewGame()
        {
            var s = new GameSession();
            s.Run("wait 3");
            s.Run("click Canvas/startGame");
            s.Run("wait 1");
            Assert.Equal("game", Runtime.SceneName);
            return s;
        }

        /// <summary>Quits this session and launches again on the same save; logo goes straight to the game.</summary>
        public GameSession Relaunch()
        {
            if (!Host.HasQuit) Run("quit");
            var s = new GameSession(DataDir);
            s.Run("wait 3");
            Assert.Equal("game", Runtime.SceneName);
            return s;
        }

        public string Run(string command)
        {
            return Host.Run(command);
        }

        public GameObject Find(string path)
        {
            var go = Runtime.Find(path);
            Assert.True(go != null, "no object " + path);
            return go;
        }

        public T Get<T>(string path)
        {
            return Find(path).GetComponent<T>();
        }

        public string Text(string path)
        {
            return Get<UnityEngine.UI.Text>(path).text;
        }

        public static Manager Game { get { return Manager.instace; } }

        /// <summary>Fails with the game's exceptions, if it threw any.</summary>
        public void AssertNoErrors()
        {
            Assert.True(Runtime.Exceptions.Count == 0, string.Join("\n", Runtime.Exceptions));
        }

        public void Dispose()
        {
            Billing.answerPaid = false;
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
