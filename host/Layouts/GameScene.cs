// GameScene: the game controller, the player, the camera and the in-game and menu canvases.
using UnityEngine;

namespace Layouts
{
    public static class GameScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("GameCamera");
        }
    }
}
