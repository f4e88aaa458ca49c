// Shared by the tests: a fresh save folder and a boot of the game through the host's own code.
using System;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    public abstract class Play : IDisposable
    {
        protected readonly string Save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Starts the game as a new process on this test's save folder.</summary>
        protected void Start() => Boot.Start(Save);

        protected static string Screen => Boot.Show();
        protected static void Click(string name) => Assert.True(Boot.Click(name), "no active button " + name);
        protected static void Wait(float seconds) => Boot.Wait(seconds);
        protected static void Key(KeyCode k) => Boot.Key(k);

        public void Dispose()
        {
            try { Directory.Delete(Save, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
