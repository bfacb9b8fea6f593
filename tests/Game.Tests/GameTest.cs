using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Each test starts the engine afresh with its own persistentDataPath.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Engine.Reset();
            Application.persistentDataPath = DataPath;
        }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
