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
                Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
                return false;
            }
            var context = new TestContext();
            try
            {
                Type type = context.LoadFromAssemblyName(new AssemblyName("Game.Tests")).GetType(GetType().FullName);
                type.GetMethod(test).Invoke(Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
            return true;
        }
    }
}
