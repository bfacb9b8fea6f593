// HomeScene: the level buttons of the current universe, play, leaderboard and back, the Facebook
// incitement popups and the banner space.
using FendaVex;
using HomeScene;
using Skins;
using UnityEngine;
using UnityEngine.UI;

namespace Layouts
{
    /// <summary>
    /// Builds the home scene in code, as its scene file would: a button for each level of the
    /// current universe, the play, leaderboard and back buttons, and the Facebook incitement
    /// popups.
    /// </summary>
    public static class HomeScene
    {
        /// <summary>
        /// Every level button and the play, leaderboard and back buttons send their clicks to the
        /// one ButtonController on the HomeController's object, so it is added before any of them
        /// is built.
        /// </summary>
        public static void Build()
        {
            Layout.Add<Camera>("HomeCamera");
            var canvas = Layout.BannerCanvas("HomeCanvas");
            var home = Layout.Add<HomeController>("HomeController");
            var buttons = home.gameObject.AddComponent<ButtonController>();
            // Built at the root and inactive; this one popup instance is also handed to each
            // Facebook connect popup below, so all of them share it with the home controller.
            home.unicornUnlock = LaunchScene.UnicornUnlockPopup(null);

            // The universe is read once, here, so the level buttons match whichever universe is
            // current when the scene is built.
            Universe universe = GameModels.GetUniverseById(ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
            // Buttons are added world by world, then level by level, so their order under Levels
            // follows the worlds and each world's levels.
            Transform levels = Layout.Object("Levels", canvas.transform).transform;
            foreach (World world in universe.Worlds)
            {
                foreach (Level level in world.Levels)
                {
                    LevelButton(levels, buttons, world, level);
                }
            }

            var play = Layout.Button("PlayButton", canvas.transform, buttons.PlayCurrentLevent);
            // The label is made with Add rather than Layout.Text, so no text key is set here;
            // PlayButtonTextUpdater sits on the same object.
            Layout.Add<TranslatedUIText>("PlayLabel", play.transform).gameObject.AddComponent<PlayButtonTextUpdater>();
            Layout.Button("LeaderboardButton", canvas.transform, buttons.GoLeaderboard);
            var back = Layout.Button("BackButton", canvas.transform, buttons.Back);
            // Only the area is set on this marker; its UniverseId keeps its default.
            Layout.Add<NewUniverseIndicator>("NewArea", back.transform).NewUniverseAreaId = NewUniverseIndicator.NewUniverseArea.Home;

            home.facebookIncitement = Layout.Add<FacebookIncitementManager>("FacebookIncitement");
            // Three connect popups, each built inactive and named FacebookConnectIncitement1 to
            // FacebookConnectIncitement3 from i + 1.
            home.facebookIncitement.fbConnectPopups = new FacebookConnectIncitement[3];
            for (int i = 0; i < home.facebookIncitement.fbConnectPopups.Length; i++)
            {
                var connect = Layout.Add<FacebookConnectIncitement>("FacebookConnectIncitement" + (i + 1), home.facebookIncitement.transform, false);
                connect.unicornUnlock = home.unicornUnlock;
                // Each connect popup gets its own notification popup as a child, unlike the
                // unicorn popup, which all three share.
                connect.NotifactionAskRegistrationPopupScript = LaunchScene.NotificationPopup(connect.transform);
                connect.PopupFBIncitement = GameScene.Reward("FacebookConnectPopup", connect.transform, "facebook_connect_popup_question");
                home.facebookIncitement.fbConnectPopups[i] = connect;
            }
            var invite = Layout.Add<FacebookInviteFriendsIncitement>("FacebookInviteIncitement", home.facebookIncitement.transform, false);
            invite.PopupFBInviteFriends = GameScene.Reward("FacebookInvitePopup", invite.transform, "facebook_invite_popup_question");
            home.facebookIncitement.inviteFriendsPopup = invite;
        }

        /// <summary>One level's button: its index, lock, stars, crown and current-level indicator.</summary>
        private static void LevelButton(Transform parent, ButtonController buttons, World world, Level level)
        {
            // The shown number is the level's index within the whole universe plus one, so index 0
            // gives "1" and the object name "Level1"; the button itself is identified by worldId
            // and level.Index.
            string number = (GameModels.GetLevelIndexWithinUniverse(level) + 1).ToString();
            var button = Layout.Add<LevelSelectionButton>("Level" + number, parent);
            button.worldId = world.Id;
            button.levelIndex = level.Index;
            button.buttonController = buttons;
            button.shouldHandleClick = true;
            button.button = button.gameObject.AddComponent<Button>();
            button.backgroundImage = button.gameObject.AddComponent<Image>();
            // Both index labels hold the number itself, not a translation key, which is why
            // forceDisableTranslation is set on each.
            button.availableIndex = Layout.Text<TranslatedUIText>("Index", button.transform, number);
            button.availableIndex.forceDisableTranslation = true;
            // The locked index, padlock and max-score border start inactive, while the available
            // index starts active.
            button.lockIndex = Layout.Text<TranslatedUIText>("LockIndex", button.transform, number, false);
            button.lockIndex.forceDisableTranslation = true;
            button.padlockImage = Layout.Add<Image>("Padlock", button.transform, false);
            button.scoreMaxBorderImage = Layout.Add<Image>("ScoreMaxBorder", button.transform, false);
            button.firstStarImage = Star("Star1", button.transform);
            button.secStarImage = Star("Star2", button.transform);
            button.thirdStarImage = Star("Star3", button.transform);
            // The indicator gets eight images for its user and friend variants, plus a mask
            // material and a placeholder sprite, all placeholder art made by Layout.
            var indicator = Layout.Add<CurrentLevelIndicator>("CurrentLevelIndicator", button.transform);
            indicator.UserImage = Layout.Add<Image>("UserImage", indicator.transform);
            indicator.SingleFriendBackgroundImage = Layout.Add<Image>("SingleFriendBackground", indicator.transform);
            indicator.SingleFriendMaskImage = Layout.Add<Image>("SingleFriendMask", indicator.transform);
            indicator.MainUserBackgroundImage = Layout.Add<Image>("MainUserBackground", indicator.transform);
            indicator.MainUserMaskImage = Layout.Add<Image>("MainUserMask", indicator.transform);
            indicator.MultipleFriendsBackgroundImage = Layout.Add<Image>("MultipleFriendsBackground", indicator.transform);
            indicator.MultipleFriendsMaskImage = Layout.Add<Image>("MultipleFriendsMask", indicator.transform);
            indicator.MainUserAndFriendBackgroundImage = Layout.Add<Image>("MainUserAndFriendBackground", indicator.transform);
            indicator.MainUserAndFriendMaskImage = Layout.Add<Image>("MainUserAndFriendMask", indicator.transform);
            indicator.MaskCircleMaterialPrefab = Layout.Material("MaskCircle");
            indicator.PlaceholderUserSprite = Layout.Sprite("PlaceholderUser");
            button.currentLevelIndicator = indicator;
        }

        /// <summary>
        /// Each call makes a new StarImage with its own Image and newly created 4x4 StarOn and
        /// StarOff sprites, so no two stars share sprite objects.
        /// </summary>
        private static StarImage Star(string name, Transform parent)
        {
            var star = Layout.Add<StarImage>(name, parent);
            star.image = star.gameObject.AddComponent<Image>();
            star.highlightedSprite = Layout.Sprite("StarOn");
            star.unhighlightedSprite = Layout.Sprite("StarOff");
            return star;
        }
    }
}
