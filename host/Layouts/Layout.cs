// What the scene and prefab files would hold: objects, the project's components on them, and UI
// elements with placeholder art. Buttons' onClick listeners are the handlers the code names.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Layouts
{
    public static class Layout
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Object(name, parent, active).AddComponent<T>();
        }

        public static Button Button(string name, Transform parent, UnityAction onClick, bool active = true)
        {
            Button button = Add<Button>(name, parent, active);
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        public static T Text<T>(string name, Transform parent, string text, bool active = true) where T : Text
        {
            T label = Add<T>(name, parent, active);
            // A translated text holds its key, as the scene file does; Start translates it.
            if (label is TranslatedUIText translated) translated.rawText = text; else label.text = text;
            return label;
        }

        public static Canvas Canvas(string name, Transform parent = null, bool active = true)
        {
            Canvas canvas = Add<Canvas>(name, parent, active);
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>A scene's canvas, whose content the banner space raises while a banner is shown.</summary>
        public static Canvas BannerCanvas(string name)
        {
            Canvas canvas = Canvas(name);
            var banner = canvas.gameObject.AddComponent<BannerUIManager>();
            banner.ContentAboveBanner = canvas.gameObject.AddComponent<RectTransform>() as RectTransform;
            return canvas;
        }

        public static Sprite Sprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static Material Material(string name)
        {
            return new Material { name = name };
        }
    }
}
