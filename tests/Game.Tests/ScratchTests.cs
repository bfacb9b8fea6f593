using System.Linq;
using FendaVex;
using Servers;
using UnityEngine;
using User;
using Xunit;
namespace Game.Tests
{
    public class ScratchTests : GameTest
    {
        [Fact]
        public void Scratch()
        {
            if (Isolated()) return;
            Boot();
            var g = OpenLevel(GameModels.ClassicalMusicUniverse.Worlds[0], 0);
            Program.Show();
            Program.Command("click FacebookBanner");
            Engine.Run(2);
            Program.Show();
            foreach (var kv in WebServers.Received) foreach (var r in kv.Value) System.Console.Error.WriteLine("REQ " + kv.Key + " " + (r.Length > 200 ? r.Substring(0, 200) : r));
            foreach (var e in Engine.Exceptions) System.Console.Error.WriteLine(e);
        }
    }
}
