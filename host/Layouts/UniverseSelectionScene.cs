// UniverseSelectionScene: the universe list's popups (congratulations, daily snail bonus, friends
// who joined, notification prompts), the new-universe markers and the settings button.
using Consumables;
using FendaVex;
using UniversesSelectionScene;
using UnityEngine;

namespace Layouts
{
    public static class UniverseSelectionScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("UniverseSelectionCamera");
            var canvas = Layout.BannerCanvas("UniverseSelectionCanvas");
            foreach (NewUniverseIndicator.NewUniverseId universe in new[] { NewUniverseIndicator.NewUniverseId.Universe2, NewUniverseIndicator.NewUniverseId.Universe3 })
            {
                var marker = Layout.Add<NewUniverseIndicator>("New" + universe, canvas.transform);
                marker.NewUniverseAreaId = NewUniverseIndicator.NewUniverseArea.UniverseSelection;
                marker.UniverseId = universe;
            }
            var settings = Layout.Button("SettingsButton", canvas.transform, null);
            settings.onClick.AddListener(settings.gameObject.AddComponent<SettingsButton>().OnSettingsButtonClicked);

            var flow = Layout.Add<UniversesSelectionScenePopupFlowController>("PopupFlow");
            var congratulations = Layout.Add<CongratulationsPopupHandler>("CongratulationsPopup", flow.transform);
            congratulations.Content = Layout.Canvas("CongratulationsContent", congratulations.transform, false).gameObject;
            Layout.Text<TranslatedUIText>("CongratulationsText", congratulations.Content.transform, "ready_for_adventure_message");
            Layout.Button("CongratulationsCloseButton", congratulations.Content.transform, congratulations.OnClosePopupButton);
            flow.CongratulationsPopup = congratulations.gameObject;
            flow.AfterCongratulationsAskPushRegistrationPopup = LaunchScene.NotificationPopup(flow.transform);
            flow.AskPushRegistrationPopup = LaunchScene.NotificationPopup(flow.transform);
            flow.SnailBonusCollector = Layout.Add<SnailBonusCollector>("SnailBonusCollector", flow.transform);
            flow.SnailBonusCollector.PopUpWinSnailBonus = GameScene.SnailBonusPopup(flow.transform);
            flow.NewFriendsConnectedPopup = GameScene.Reward("NewFriendsConnectedPopup", flow.transform);
        }
    }
}
