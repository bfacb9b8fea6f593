// UniverseSelectionScene: the universe list with its popup chain and the settings button.
using UnityEngine;

namespace Layouts
{
    public static class UniverseSelectionScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("UniverseSelectionCamera");
        }
    }
}
