using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game keeps static singletons, so each test runs in a fresh load of the game's assemblies
    /// with its own persistentDataPath: a test starts with `if (Isolated()) return;`, which runs the
    /// same test again in its own load context and reports its outcome.
    /// </summary>
    public abstract class GameTest
    {
        private const string RestartData = "GAME_TEST_RESTART_DATA";
        private static readonly string[] GameAssemblies = { "Game", "Stubs", "Host", "Game.Tests" };

        private class TestContext : AssemblyLoadContext
        {
            public TestContext() : base("test", true) { }

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(GameAssemblies, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        protected bool Isolated([CallerMemberName] string test = null)
        {
            if (AssemblyLoadContext.GetLoadContext(GetType().Assembly).Name == "test")
            {
                Application.persistentDataPath = Environment.GetEnvironmentVariable(RestartData) ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
                return false;
            }
            RunInNewContext(test);
            return true;
        }

        /// <summary>Runs the named method as a new start of the game on the saved data of this one.</summary>
        protected void Restart(string method)
        {
            Environment.SetEnvironmentVariable(RestartData, Application.persistentDataPath);
            try { RunInNewContext(method); }
            finally { Environment.SetEnvironmentVariable(RestartData, null); }
        }

        private void RunInNewContext(string test)
        {
            var context = new TestContext();
            try
            {
                Type type = context.LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType(GetType().FullName);
                type.GetMethod(test, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }
    }
}
