// UniverseSelectionScene: the universe list's popups (congratulations, daily snail bonus, friends
// who joined, notification prompts), the universe list with its new-universe markers and the
// settings button.
using Consumables;
using FendaVex;
using UniversesSelectionScene;
using UnityEngine;

namespace Layouts
{
    /// <summary>
    /// Builds the universe selection scene in code: one button per universe, a settings button, and
    /// the popup flow controller with the popups it holds.
    /// </summary>
    public static class UniverseSelectionScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("UniverseSelectionCamera");
            var canvas = Layout.BannerCanvas("UniverseSelectionCanvas");
            foreach (Universe universe in GameModels.GetAllUniverses())
            {
                // The button is made with no handler because its listener belongs to the
                // UniverseButton added next, which first gets the universe's Id.
                var button = Layout.Button(universe.Id + "Button", canvas.transform, null);
                var universeButton = button.gameObject.AddComponent<UniverseButton>();
                universeButton.UniverseId = universe.Id;
                button.onClick.AddListener(universeButton.OnUniverseButtonClicked);
                // The universe's Title is stored as the label's text, and forceDisableTranslation
                // is set on it.
                Layout.Text<TranslatedUIText>("Title", button.transform, universe.Title).forceDisableTranslation = true;
                // Nebulane maps to Universe2 and CosmosUniverse to Universe3; every other universe
                // gets Unknown and no marker. For Nebulane the marker child is named "New" +
                // Universe2, that is NewUniverse2.
                NewUniverseIndicator.NewUniverseId marker = universe == GameModels.Nebulane ? NewUniverseIndicator.NewUniverseId.Universe2
                    : universe == GameModels.CosmosUniverse ? NewUniverseIndicator.NewUniverseId.Universe3 : NewUniverseIndicator.NewUniverseId.Unknown;
                // Continue skips only the marker; the button for that universe is already built.
                if (marker == NewUniverseIndicator.NewUniverseId.Unknown) continue;
                var indicator = Layout.Add<NewUniverseIndicator>("New" + marker, button.transform);
                indicator.NewUniverseAreaId = NewUniverseIndicator.NewUniverseArea.UniverseSelection;
                indicator.UniverseId = marker;
            }
            // Same pattern as the universe buttons: the listener is the SettingsButton added to
            // the button's own object.
            var settings = Layout.Button("SettingsButton", canvas.transform, null);
            settings.onClick.AddListener(settings.gameObject.AddComponent<SettingsButton>().OnSettingsButtonClicked);

            var flow = Layout.Add<UniversesSelectionScenePopupFlowController>("PopupFlow");
            var congratulations = Layout.Add<CongratulationsPopupHandler>("CongratulationsPopup", flow.transform);
            // The congratulations content is an inactive canvas, so its text and close button stay
            // hidden until it is activated.
            congratulations.Content = Layout.Canvas("CongratulationsContent", congratulations.transform, false).gameObject;
            Layout.Text<TranslatedUIText>("CongratulationsText", congratulations.Content.transform, "ready_for_adventure_message");
            Layout.Button("CongratulationsCloseButton", congratulations.Content.transform, congratulations.OnClosePopupButton);
            flow.CongratulationsPopup = congratulations.gameObject;
            // Two separate notification popups, one shown after the congratulations and one on its
            // own, each with its own camera and canvas.
            flow.AfterCongratulationsAskPushRegistrationPopup = LaunchScene.NotificationPopup(flow.transform);
            flow.AskPushRegistrationPopup = LaunchScene.NotificationPopup(flow.transform);
            flow.SnailBonusCollector = Layout.Add<SnailBonusCollector>("SnailBonusCollector", flow.transform);
            flow.SnailBonusCollector.PopUpWinSnailBonus = GameScene.SnailBonusPopup(flow.transform);
            flow.NewFriendsConnectedPopup = GameScene.Reward("NewFriendsConnectedPopup", flow.transform, "");
            Layout.Text<TranslatedUIText>("Title", flow.NewFriendsConnectedPopup.transform, "friends_joined_popup_title");
        }
    }
}
