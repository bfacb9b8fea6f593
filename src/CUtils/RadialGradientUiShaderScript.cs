/*
 * Gives a background image its own copy of a radial gradient material. The copy is set up once, on
 * the first OnGUI call, with the rect's current size and fixed center and border colors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CUtils
{
    public class RadialGradientUiShaderScript : MonoBehaviour
    {
        public Material RadialGradientUiMaterial;
        public Image BackgroundImage;
        public RectTransform BackgroundRectTransform;

        private bool _isSetup;

        /// <summary>
        /// Property IDs are resolved once for the type instead of on every SetFloat or SetColor
        /// call.
        /// </summary>
        private static readonly int MaterialWidth = Shader.PropertyToID("_Width");
        private static readonly int MaterialHeight = Shader.PropertyToID("_Height");
        private static readonly int MaterialCenterColor = Shader.PropertyToID("_CenterColor");
        private static readonly int MaterialBorderColor = Shader.PropertyToID("_BorderColor");

        private static readonly Color DefaultCenterColor = new Color(0.0f, .3882353f, 0.4862745f);
        private static readonly Color DefaultBorderColor = new Color(0.09019608f, 0f, 0.1764706f);

        private void OnGUI()
        {
            // Later OnGUI calls return here, so size changes after the first call never reach the
            // shader.
            if (_isSetup) return;

            _isSetup = true;

            // Copying the material leaves the shared asset unchanged; 3000 is Unity's Transparent
            // render queue.
            BackgroundImage.material = new Material(RadialGradientUiMaterial)
            {
                renderQueue = 3000
            };
            BackgroundImage.material.SetFloat(MaterialWidth, BackgroundRectTransform.rect.width);
            BackgroundImage.material.SetFloat(MaterialHeight, BackgroundRectTransform.rect.height);
            BackgroundImage.material.SetColor(MaterialCenterColor, DefaultCenterColor);
            BackgroundImage.material.SetColor(MaterialBorderColor, DefaultBorderColor);
        }
    }
}
