// The SettingsMenu prefab of the main asset bundle: hidden until the settings button shows it.
using CQualityConfig;
using CSettings;
using InApp;
using UnityEngine;
using UnityEngine.UI;

namespace Layouts
{
    /// <summary>
    /// Builds the SettingsMenu asset that Program registers under mainassetsbundle/SettingsMenu;
    /// Build returns the menu's root GameObject.
    /// </summary>
    public static class SettingsMenuPrefab
    {
        public static GameObject Build()
        {
            // The root is inactive with no parent, so its canvas and buttons, though active
            // themselves, stay hidden until the menu object is activated.
            var menu = Layout.Add<SettingsMenu>("SettingsMenu", null, false);
            menu.UiCamera = Layout.Add<Camera>("UiCamera", menu.transform, false);
            var canvas = Layout.Canvas("SettingsCanvas", menu.transform).transform;
            Layout.Text<TranslatedUIText>("Title", canvas, "settings_title");
            Layout.Button("CloseButton", canvas, menu.OnCloseButtonClick);
            Layout.Button("RestoreButton", canvas, menu.OnRestoreButtonClick);
            Layout.Button("TutorialButton", canvas, menu.OnTutorialButtonClick);
            menu.NoAdsButton = Layout.Button("NoAdsButton", canvas, menu.OnNoAdsButtonClick);
            // One hidden loading screen is shared by the menu and the restore component below.
            menu.LoadingScreen = Layout.Object("LoadingScreen", canvas, false);
            // The restore component sits on the menu object itself, not on RestoreButton.
            var restore = menu.gameObject.AddComponent<StoreRestoreTransactionsButton>();
            restore.LoadingScreen = menu.LoadingScreen;
            restore.Content = Layout.Object("RestoreContent", canvas);

            var quality = Layout.Add<QualityConfigContainer>("QualityConfig", canvas);
            quality.SelectedColor = Color.green;
            quality.UnselectedColor = Color.white;
            // GetComponent returns the Image that Layout.Button added as the target graphic, the
            // only Image on each quality button's object.
            quality.LowConfigImage = Layout.Button("LowQualityButton", quality.transform, quality.OnLowConfigButtonClicked).GetComponent<Image>();
            quality.MidConfigImage = Layout.Button("MidQualityButton", quality.transform, quality.OnMidConfigButtonClicked).GetComponent<Image>();
            quality.HighConfigImage = Layout.Button("HighQualityButton", quality.transform, quality.OnHighConfigButtonClicked).GetComponent<Image>();
            menu.QualityConfigContainer = quality;
            return menu.gameObject;
        }
    }
}
