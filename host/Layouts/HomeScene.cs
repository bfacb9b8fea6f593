// HomeScene: the level selection of a world.
using UnityEngine;

namespace Layouts
{
    public static class HomeScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("HomeCamera");
        }
    }
}
