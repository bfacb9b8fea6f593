// StartApplicationScene: the first scene; loads the native resources, then the main asset bundle.
using StartApplication;
using UnityEngine;
using UnityEngine.UI;

namespace Layouts
{
    public static class StartApplicationScene
    {
        /// <summary>
        /// The localization manager is added before the start object, which carries both the
        /// resources loader and the controller; the loading message is a plain Text, not a
        /// TranslatedUIText.
        /// </summary>
        public static void Build()
        {
            Layout.Add<LocalizationManager>("LocalizationManager");
            Layout.Add<Camera>("Main Camera");
            var canvas = Layout.Canvas("Canvas");
            var start = Layout.Object("StartApplication");
            start.AddComponent<RequiredResourcesLoader>();
            var controller = start.AddComponent<StartApplicationController>();
            controller.LoadingMessage = Layout.Text<Text>("LoadingMessage", canvas.transform, "");
        }
    }
}
