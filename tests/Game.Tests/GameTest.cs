using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using FendaVex;
using UnityEngine;
using UnityEngine.SceneManagement;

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
        // The BinaryFormatter keeps a cache of the types it has read: each load needs its own.
        private static readonly string[] GameAssemblies = { "Game", "Stubs", "Host", "Game.Tests", "System.Runtime.Serialization.Formatters" };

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
                // BinaryFormatter finds the game's types by name: they must come from this load.
                using (context.EnterContextualReflection())
                {
                    type.GetMethod(test, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);
                }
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
    
        /// <summary>Read after the boot, once the texts that GameModels translates are loaded.</summary>
        protected static World FirstClassicalWorld { get { return GameModels.ClassicalMusicUniverse.Worlds[0]; } }

        protected static string Text(string name)
        {
            return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>The installation as the End SDK keeps it on the device.</summary>
        protected static Newtonsoft.Json.Linq.JObject Installation()
        {
            return Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Application.persistentDataPath + "/end-sdk-installation"));
        }

        /// <summary>The LTV events the analytics server received, in order.</summary>
        protected static System.Collections.Generic.IEnumerable<Newtonsoft.Json.Linq.JObject> LtvEvents()
        {
            return Servers.WebServers.Received["ltv.example"].Select(r => Newtonsoft.Json.Linq.JObject.Parse(r.Substring(r.IndexOf('{'))));
        }

        protected static bool Loaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        /// <summary>Starts the host and runs it until the launch scene has loaded the next one.</summary>
        protected static void Boot()
        {
            Program.Start();
            Expect(Engine.RunUntil(() => Loaded(GameSceneConstants.GameSceneName) || Loaded(GameSceneConstants.UniverseSelectionSceneName), 10), "the launch loads the next scene" + string.Concat(Engine.Exceptions.Select(e => "; " + e)));
        }

        /// <summary>Opens the game scene on a level, as the home scene's level buttons do.</summary>
        protected static GameController OpenLevel(World world, int levelIndex)
        {
            ApplicationGraph.GetGameSceneBundle().SetWorldToLoad(world);
            ApplicationGraph.GetGameSceneBundle().SetStartLevelIndex(levelIndex);
            SceneManager.LoadScene(GameSceneConstants.GameSceneName);
            Engine.Run(0.5f);
            return GameController.Instance;
        }

        /// <summary>
        /// Runs frames while the game plays and taps (the host's `tap`) on the frame nearest the
        /// time of each action of the track, offset by the given seconds, and where the tutorial
        /// waits for a tap, after it has waited the given frames, until done() holds.
        /// </summary>
        protected static bool PlayInTime(Func<bool> done, float maxSeconds, float offset = 0, int frozenFrames = 1)
        {
            int frozen = 0;
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo actions = typeof(GameController).GetField("_actionsToExecute", flags);
            FieldInfo playTime = typeof(GameController).GetField("_currentPlayTime", flags);
            for (float t = 0; t < maxSeconds; t += Engine.FrameTime)
            {
                if (done()) return true;
                GameController game = GameController.Instance;
                frozen = game && game.GetCurrentGameState() == GameUtils.State.Frozen ? frozen + 1 : 0;
                bool tap = frozen >= frozenFrames;
                if (game && game.GetCurrentGameState() == GameUtils.State.Playing)
                {
                    var queue = (System.Collections.IList)actions.GetValue(game);
                    if (queue.Count > 0)
                    {
                        object next = queue[0];
                        float due = ((GameSegment)next.GetType().GetField("GameSegment").GetValue(next)).EndTime + offset;
                        tap = due - (float)playTime.GetValue(game) < Engine.FrameTime * 0.51f;
                    }
                }
                // The tap command runs its own frame.
                if (tap) Program.Command("tap");
                else Engine.Frame();
            }
            return done();
        }

        private static void Expect(bool condition, string what)
        {
            if (!condition) throw new Exception("Expected: " + what);
        }
    }
}
