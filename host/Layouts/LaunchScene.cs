// LaunchScene: the launch controller with its first-launch choice, the Facebook reward popup, the
// notification prompt and the cross-promo interstitial.
using FenroVioAds;
using Skins;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Layouts
{
    /// <summary>
    /// Builds the launch scene in code and also supplies the unicorn unlock and notification popups
    /// that the home and universe selection scenes reuse.
    /// </summary>
    public static class LaunchScene
    {
        public static void Build()
        {
            Layout.Add<Camera>("Main Camera");
            var launch = Layout.Add<LaunchController>("LaunchController");
            var canvas = Layout.Canvas("Canvas").transform;
            // The main text and both buttons start inactive while the loader starts active; their
            // labels are built active, so they show once their buttons are activated.
            launch.mainText = Layout.Text<TranslatedUIText>("MainText", canvas, "launch_facebook_message", false);
            launch.facebookConnectButton = Layout.Button("FacebookConnectButton", canvas, launch.OnFaceBookButtonPressed, false);
            Layout.Text<TranslatedUIText>("Label", launch.facebookConnectButton.transform, "launch_facebook_button");
            launch.continueWithoutLoginButton = Layout.Button("SkipButton", canvas, launch.OnSkipButtonPressed, false);
            Layout.Text<TranslatedUIText>("Label", launch.continueWithoutLoginButton.transform, "launch_skip_button");
            launch.Loader = Layout.Add<Image>("Loader", canvas).gameObject;

            // The launch controller keeps the popup's GameObject, while the home scene keeps the
            // script itself.
            launch.unicornUnlock = UnicornUnlockPopup(null).gameObject;
            launch.NotifactionAskRegistrationPopupScript = NotificationPopup(null);
            launch.CrossPromoInterstitialManager = CrossPromo();
        }

        /// <summary>The reward popup: its cameras, the model's parent and a canvas with the close button.</summary>
        public static UnicornUnlockPopupScript UnicornUnlockPopup(Transform parent)
        {
            // With a null parent the popup sits at the scene root; it, its cameras and its canvas
            // are all built inactive, so none of them runs or renders until activated.
            var popup = Layout.Add<UnicornUnlockPopupScript>("UnicornUnlock", parent, false);
            popup.animationStateName = "Reward";
            popup.unicornCamera = Layout.Add<Camera>("UnicornCamera", popup.transform, false);
            popup.uiCamera = Layout.Add<Camera>("UiCamera", popup.transform, false);
            popup.unicornParent = Layout.Object("UnicornParent", popup.transform);
            popup.uiCanvas = Layout.Canvas("UnicornCanvas", popup.transform, false).gameObject;
            popup.Title = Layout.Text<TranslatedUIText>("Title", popup.uiCanvas.transform, "");
            Layout.Button("CloseButton", popup.uiCanvas.transform, popup.OnClosePopupButtonPressed);
            return popup;
        }

        /// <summary>
        /// Each call builds a separate inactive popup with its own camera and canvas; the universe
        /// selection scene calls it twice and the home scene once per connect popup.
        /// </summary>
        public static NotifactionAskRegistrationPopupScript NotificationPopup(Transform parent)
        {
            var popup = Layout.Add<NotifactionAskRegistrationPopupScript>("NotificationPopup", parent, false);
            popup.Camera = Layout.Add<Camera>("NotificationCamera", popup.transform, false);
            popup.Canvas = Layout.Canvas("NotificationCanvas", popup.transform, false);
            Layout.Text<TranslatedUIText>("Message", popup.Canvas.transform, "notification_ask_message");
            Layout.Button("OkButton", popup.Canvas.transform, popup.OnOkButtonClick);
            Layout.Button("NoButton", popup.Canvas.transform, popup.OnNoButtonClick);
            return popup;
        }

        /// <summary>
        /// Unlike the popups, the interstitial manager is built active at the root, while its video
        /// container canvas starts inactive.
        /// </summary>
        private static CrossPromoInterstitialManager CrossPromo()
        {
            var crossPromo = Layout.Add<CrossPromoInterstitialManager>("CrossPromoInterstitial");
            crossPromo.VideoContainer = Layout.Canvas("VideoContainer", crossPromo.transform, false).gameObject;
            // The video player and the redirect and close buttons sit under the container, so they
            // appear only with it; the end image is inactive besides.
            crossPromo.VideoPlayer = Layout.Add<VideoPlayer>("VideoPlayer", crossPromo.VideoContainer.transform);
            crossPromo.EndImage = Layout.Add<Image>("EndImage", crossPromo.VideoContainer.transform, false);
            Layout.Button("RedirectButton", crossPromo.VideoContainer.transform, crossPromo.OnRedirectClicked);
            Layout.Button("CloseInterstitialButton", crossPromo.VideoContainer.transform, crossPromo.CloseInterstitial);
            return crossPromo;
        }
    }
}
