// GameScene: the game controller, the player, the camera and the in-game and menu canvases with
// their popups. The player's box rests on the platforms' boxes, whose tops are at y = 0.
using Consumables;
using FendaVex;
using GameScene;
using Player;
using Skins;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Video;

namespace Layouts
{
    /// <summary>
    /// Builds the game scene's objects at the scene root. Unlike ApplicationGraphPrefab.Build, it
    /// returns nothing.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            // Awake runs in this order: GameController's reads the banner space's instance and the
            // player's mover, and the camera's reads GameController's instance.
            var bannerSpace = Layout.Add<BannerUIManager>("BannerSpace");
            // Player() also adds the PlayerAnimationController that the skin adapter fetches
            // below, so it must run before that lookup.
            PlayerBehaviour player = Player();
            var game = Layout.Add<GameController>("GameController");
            game.Unicorn = player;
            // The skin adapter lives on GameController's object. Its SkinContainer is a child of
            // the player, so whatever is placed there moves with the player.
            var skin = game.gameObject.AddComponent<PlayerSkinAdapter>();
            skin.SkinContainer = Layout.Object("SkinContainer", player.transform);
            skin.PlayerAnimationController = player.GetComponent<PlayerAnimationController>();
            skin.PlayerBehaviour = player;
            skin.GameController = game;
            // SnailTimeFactor is fixed here at 0.7.
            game.SnailTimeFactor = 0.7f;
            game.gameObject.AddComponent<GameSceneController>();
            // GameSceneController and IngameButtonController share GameController's object.
            // buttons later receives the screen recorder and the loading screen, and it is passed
            // to every canvas builder.
            var buttons = game.gameObject.AddComponent<IngameButtonController>();

            game.GameCamera = Layout.Object("GameCamera");
            // "MainCamera" is the tag Unity's Camera.main searches for.
            game.GameCamera.tag = "MainCamera";
            game.GameCamera.AddComponent<Camera>();
            game.GameCamera.AddComponent<Skybox>();
            game.GameCamera.AddComponent<CameraControler>();
            // The ambient particles are a child of the game camera, so they follow it, and they
            // receive the player's GameObject.
            Layout.Add<AmbientParticlesContainer>("AmbientParticles", game.GameCamera.transform).player = game.Unicorn.gameObject;

            game.DeathPoint = Layout.Add<DeathPoint>("DeathPoint");
            // The death point's Content child starts inactive.
            game.DeathPoint.Content = Layout.Object("Content", game.DeathPoint.transform, false);
            game.DeathPoint.ParticleSystem = game.DeathPoint.gameObject.AddComponent<ParticleSystem>();
            game.DeathPoint.animator = game.DeathPoint.gameObject.AddComponent<Animator>();
            // The clip is a fresh, empty AnimationClip.
            game.DeathPoint.clip = new AnimationClip();

            game.screenRecorder = Layout.Add<BRAROTIAScreenRecorder>("ScreenRecorder");
            // The recorder captures only the game camera, at 720 × 1280 (width below height).
            // buttons gets the same recorder.
            game.screenRecorder.cameras = new[] { game.GameCamera.GetComponent<Camera>() };
            game.screenRecorder.captureWidth = 720;
            game.screenRecorder.captureHeight = 1280;
            buttons.screenRecorder = game.screenRecorder;

            game.MenuUiCamera = Layout.Add<Camera>("MenuUiCamera").gameObject;
            // One inactive loading canvas is shared by buttons, the skin buy button, the skin
            // offers, the no-ads button, the end-game popups and the evolve popup.
            game.LoadingScreen = Layout.Canvas("LoadingScreen", null, false).gameObject;
            buttons.loadingScreen = game.LoadingScreen;
            // With a null parent, LaunchScene's unlock popup sits at the scene root. The banner,
            // the skin offers and the end-game popups share it.
            game.unicornUnlock = LaunchScene.UnicornUnlockPopup(null);
            game.NextWorldParticleSystem = Layout.Add<ParticleSystem>("NextWorldParticles");

            // MenuCanvas sets game.MenuUICanvas, which the next line reads, and returns the start
            // button that Popups needs. SkinChooser runs last and reads LoadingScreen and
            // unicornUnlock, both set above.
            ButtonDown start = MenuCanvas(game, buttons);
            bannerSpace.ContentAboveBanner = game.MenuUICanvas.AddComponent<RectTransform>() as RectTransform;
            TutorialMenuCanvas(game, buttons);
            IngameCanvas(game);
            Popups(game, start);
            game.SkinChooser = SkinChooser(game, buttons);
        }

        /// <summary>
        /// The skin chooser: the scroll view of skin tiles (built from the tile prefabs when first
        /// drawn), the 3D preview with its lock, the buy button, the Facebook and video offers.
        /// </summary>
        private static GameObject SkinChooser(GameController game, IngameButtonController buttons)
        {
            // The skin chooser canvas is created inactive, and its root is the GameObject returned
            // to game.SkinChooser.
            Canvas canvas = Layout.Canvas("SkinChooser", null, false);
            canvas.gameObject.AddComponent<SkinChooserBackground>();
            Layout.Button("CloseSkinChooserButton", canvas.transform, buttons.OnCloseSkinChooserClicked);
            var scroll = Layout.Add<SkinChooserScrollView>("SkinScrollView", canvas.transform);
            // The scroll view's rect is 1080 × 300.
            scroll.RectTransform = scroll.gameObject.AddComponent<RectTransform>() as RectTransform;
            scroll.RectTransform.sizeDelta = new Vector2(1080, 300);
            scroll.ScrollViewContent = Layout.Object("Content", scroll.transform);
            scroll.ContentRectTransform = scroll.ScrollViewContent.AddComponent<RectTransform>() as RectTransform;
            // ScrollRect is fetched, not added, so it must already be on the scroll view's object
            // when Layout.Add returns. Its content is the Content child's RectTransform.
            scroll.GetComponent<ScrollRect>().content = scroll.ContentRectTransform;
            // The tile spacing of 20 and tile width of 200 are fixed here.
            scroll.XSpacing = 20;
            scroll.ItemWidth = 200;
            scroll.SkinChooserTitle = Layout.Text<TranslatedUIText>("SkinChooserTitle", canvas.transform, "");
            scroll.SkinChooserUnlockLevel = Layout.Text<TranslatedUIText>("SkinChooserUnlockLevel", canvas.transform, "");
            scroll.SkinChooser3DPreview = Layout.Add<SkinChooser3DPreview>("SkinPreview3D", canvas.transform);
            scroll.SkinChooser3DPreview.Skybox = Layout.Add<Skybox>("PreviewSky", scroll.SkinChooser3DPreview.transform);
            // The lock and the random preview start inactive.
            scroll.SkinChooserLock = Layout.Add<SkinChooserLock>("SkinLock", canvas.transform, false);
            scroll.RandomPreview = Layout.Object("RandomPreview", canvas.transform, false);
            scroll.BuyButton = Layout.Add<SkinChooserBuyButton>("Buy", canvas.transform);
            // BuyButton's Content is its own child button, whose click goes to OnBuyClicked.
            scroll.BuyButton.Content = Layout.Button("BuyButton", scroll.BuyButton.transform, scroll.BuyButton.OnBuyClicked).gameObject;
            scroll.BuyButton.LoadingScreen = game.LoadingScreen;
            // The skin tile prefab has an Image on its root; its Selected image and Lock child
            // start inactive.
            scroll.SkinChooserItemPrefab = Engine.Prefab(() =>
            {
                var item = Layout.Add<SkinChooserItem>("SkinTile");
                item.gameObject.AddComponent<RectTransform>();
                item.Image = item.gameObject.AddComponent<Image>();
                item.Title = Layout.Text<TranslatedUIText>("SkinTileTitle", item.transform, "");
                item.SelectedImage = Layout.Add<Image>("Selected", item.transform, false);
                item.Lock = Layout.Object("Lock", item.transform, false);
                return item.gameObject;
            });
            // The random tile mirrors the skin tile but has no title and no lock.
            scroll.RandomChooserItemPrefab = Engine.Prefab(() =>
            {
                var item = Layout.Add<RandomChooserItem>("RandomTile");
                item.gameObject.AddComponent<RectTransform>();
                item.Image = item.gameObject.AddComponent<Image>();
                item.SelectedImage = Layout.Add<Image>("Selected", item.transform, false);
                return item.gameObject;
            });

            // Each offer container starts inactive and holds one button wired to the controller's
            // matching handler.
            var offers = Layout.Add<SkinChooserController>("SkinChooserController", canvas.transform);
            offers.FacebookConnectContainer = Layout.Object("FacebookConnectOffer", offers.transform, false);
            Layout.Button("SkinFacebookConnectButton", offers.FacebookConnectContainer.transform, offers.OnFbConnect);
            offers.VideoRewardContainer = Layout.Object("VideoRewardOffer", offers.transform, false);
            Layout.Button("SkinVideoButton", offers.VideoRewardContainer.transform, offers.OnRewardedVideo);
            offers.UnlockUnicornPopup = game.unicornUnlock.gameObject;
            offers.LoadingScreen = game.LoadingScreen;
            return canvas.gameObject;
        }

        /// <summary>The player: a box whose bottom is 2.5 below its pivot, so it runs at y = 2.5.</summary>
        private static PlayerBehaviour Player()
        {
            // The player object is named "Unicorn".
            var player = Layout.Add<PlayerBehaviour>("Unicorn");
            var box = player.gameObject.AddComponent<BoxCollider>();
            // A centre of -1.25 and a height of 2.5 make the box span y -2.5..0 around the pivot.
            // Resting on platform tops at y = 0, the pivot sits at 2.5, the value given to
            // YReference below.
            box.center = new Vector3(0, -1.25f, 0);
            box.size = new Vector3(0.5f, 2.5f, 0.5f);
            // The Rigidbody and PlayerMover are fetched, not added, so they must already be on the
            // object when Layout.Add returns. Freezing rotation keeps collisions from tipping the
            // box.
            player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            var mover = player.GetComponent<PlayerMover>();
            mover.JumpHeight = 3f;
            mover.YReference = 2.5f;
            // The animation controller is added here and given to the mover; the skin adapter
            // later fetches this same component.
            mover.AnimationController = player.gameObject.AddComponent<PlayerAnimationController>();
            return player;
        }

        private static ButtonDown MenuCanvas(GameController game, IngameButtonController buttons)
        {
            // This is the one top-level canvas in this scene built without the false argument.
            Canvas canvas = Layout.Canvas("MenuUICanvas");
            Transform menu = canvas.transform;
            game.MenuUICanvas = canvas.gameObject;
            game.MenuUICanvasAnimator = canvas.gameObject.AddComponent<Animator>();
            // MakeScoreTopBar builds a separate bar per call; IngameCanvas builds the other one.
            game.ScoreTopBarMenuUi = MakeScoreTopBar("MenuScoreTopBar", menu);
            game.MenuDeathCounter = Layout.Text<TranslatedUIText>("MenuDeathCounter", menu, "");

            // The label's text is the key "ingame_start_button".
            ButtonDown start = StartButton("StartButton", menu, buttons);
            Layout.Text<TranslatedUIText>("Label", start.transform, "ingame_start_button");

            // The snail start's click lives on its SnailButton child. The label and the bonus
            // animator belong to the StartWithSnailButton object.
            var snail = Layout.Add<StartWithSnailModeButton>("StartWithSnailButton", menu);
            snail.Button = Layout.Button("SnailButton", snail.transform, buttons.OnStartWithSnailModeClicked);
            snail.LabelText = Layout.Text<TranslatedUIText>("SnailLabel", snail.transform, "");
            snail.AvailableSnailBonusAnimator = snail.gameObject.AddComponent<Animator>();

            // SkipLevelButton is added to the button's own object, and its count indicator is a
            // child. The button's text is stored on game.SkipButtonText, not on the component.
            var skip = Layout.Button("SkipLevelButton", menu, buttons.UseSkip).gameObject.AddComponent<SkipLevelButton>();
            game.SkipButtonText = Layout.Text<TranslatedUIText>("SkipButtonText", skip.transform, "");
            skip.NumberSkipIndicator = Layout.Object("NumberSkipIndicator", skip.transform);
            skip.NumberSkipLabelText = Layout.Text<TranslatedUIText>("NumberSkipLabel", skip.NumberSkipIndicator.transform, "");

            // The snail reward button starts inactive. The SnailBonusRewardButton on its object
            // holds the multiplier label.
            game.SnailRewardButton = Layout.Button("SnailRewardButton", menu, buttons.OnSnailBonusVideoRewardClicked, false);
            game.SnailRewardButton.gameObject.AddComponent<SnailBonusRewardButton>().buttonBonusMultiplicatorText =
                Layout.Text<TranslatedUIText>("SnailRewardLabel", game.SnailRewardButton.transform, "");

            var skinButton = Layout.Button("SkinChooserButton", menu, buttons.OnOpenSkinChooserClicked);
            // The preview image is a child of the skin chooser button, and the NewSkinBadge object
            // sits beside it under the same button.
            skinButton.gameObject.AddComponent<ShowSkinChooserBtn>().SkinPreviewImage = Layout.Add<Image>("SkinPreview", skinButton.transform);
            Layout.Object("NewSkinBadge", skinButton.transform).AddComponent<NewSkinBadge>();
            var home = Layout.Button("HomeButton", menu, buttons.GoBackHome);
            // The home button carries a NewUniverseIndicator set to the Level area.
            Layout.Add<NewUniverseIndicator>("NewArea", home.transform).NewUniverseAreaId = NewUniverseIndicator.NewUniverseArea.Level;
            Layout.Button("LeaderboardButton", menu, buttons.Leaderboard);
            Layout.Button("ShareButton", menu, buttons.ShareScore);
            Layout.Button("InviteButton", menu, buttons.InviteFriends);

            var noAds = Layout.Add<NoAdsButton>("NoAds", menu);
            // NoAds's Container is its own object, and the button inside it calls its
            // OnNoAdsButtonClick.
            noAds.Container = noAds.gameObject;
            noAds.LoadingScreen = game.LoadingScreen;
            Layout.Button("NoAdsButton", noAds.transform, noAds.OnNoAdsButtonClick);

            var volume = Layout.Add<VolumeSwitch>("VolumeSwitch", menu);
            volume.ImageBtn = volume.gameObject.AddComponent<Image>();
            // The volume switch swaps its own Image between the sprites named Mute and Sound.
            volume.SpriteWhenMute = Layout.Sprite("Mute");
            volume.SpriteWhenNotMute = Layout.Sprite("Sound");

            var banner = Layout.Add<FacebookBanner>("FacebookBanner", menu);
            // The banner's connect, connecting, leaderboard and reload objects all start inactive.
            banner.facebookConnectUI = Layout.Object("FacebookConnect", banner.transform, false);
            banner.facebookConnectingUI = Layout.Object("FacebookConnecting", banner.transform, false);
            var leaderboard = Layout.Add<FacebookLeaderBoardBar>("FacebookLeaderboard", banner.transform, false);
            // The bar's bounds are fixed here: x from 0 to 1015, a size of 100 and a minimum
            // margin of 10.
            leaderboard.minPosX = 0;
            leaderboard.maxPosX = 1015;
            leaderboard.size = 100;
            leaderboard.minMargin = 10;
            // In the leaderboard entry prefab, the score text and the rank background start
            // inactive. Both texts set forceDisableTranslation, unlike the other TranslatedUIText
            // fields built in this scene.
            leaderboard.friendPrefab = Engine.Prefab(() =>
            {
                var friend = Layout.Add<PlayerImageScript>("LeaderboardPlayer");
                friend.gameObject.AddComponent<RectTransform>();
                friend.gameObject.AddComponent<Image>();
                friend.topText = Layout.Text<TranslatedUIText>("LeaderboardScore", friend.transform, "", false);
                friend.topText.forceDisableTranslation = true;
                friend.bottomText = Layout.Text<TranslatedUIText>("LeaderboardRank", friend.transform, "");
                friend.bottomText.forceDisableTranslation = true;
                friend.backgroundBottom = Layout.Add<Image>("RankBackground", friend.transform, false);
                return friend.gameObject;
            });
            banner.facebookLeaderbordUI = leaderboard.gameObject;
            banner.facebookReloadUI = Layout.Object("FacebookReload", banner.transform, false);
            // The notification popup from LaunchScene is a child of the banner.
            banner.NotifactionAskRegistrationPopupScript = LaunchScene.NotificationPopup(banner.transform);
            banner.unicornUnlock = game.unicornUnlock;
            game.facebookBanner = banner;
            return start;
        }

        /// <summary>A start button: it starts the game when pressed down.</summary>
        private static ButtonDown StartButton(string name, Transform parent, IngameButtonController buttons)
        {
            // The RectTransform is stored on the ButtonDown, and a fresh UnityEvent gets
            // buttons.ClickedStart as its one listener. The menu and tutorial start buttons both
            // come from here, so both run the same handler.
            var start = Layout.Add<ButtonDown>(name, parent);
            start.rectTransform = start.gameObject.AddComponent<RectTransform>() as RectTransform;
            start.downEvent = new UnityEngine.Events.UnityEvent();
            start.downEvent.AddListener(buttons.ClickedStart);
            return start;
        }

        private static void TutorialMenuCanvas(GameController game, IngameButtonController buttons)
        {
            // The tutorial canvas is created inactive.
            Canvas canvas = Layout.Canvas("MenuTutoUICanvas", null, false);
            game.MenuTutoUICanvas = canvas.gameObject;
            game.MenuTutoUICanvasAnimator = canvas.gameObject.AddComponent<Animator>();
            StartButton("TutoStartButton", canvas.transform, buttons);
            // The button is built with a null action because its handler belongs to a
            // SkipTutoButton. That component has to be added to the button's object first, and
            // only then subscribed to onClick.
            Button skipTuto = Layout.Button("SkipTutoButton", canvas.transform, null);
            skipTuto.onClick.AddListener(skipTuto.gameObject.AddComponent<SkipTutoButton>().OnSkipTutoButtonClicked);

            // The slides start inactive and are also stored as game.MenuTutoUiSlider.
            var slides = Layout.Add<TutoScrollSnap>("TutoSlides", canvas.transform, false);
            game.MenuTutoUiSlider = slides.gameObject;
            slides.MyHorizontalScrollSnap = slides.gameObject.AddComponent<HorizontalScrollSnap>();
            // The pages are children of Pages, which is the scroll snap's Content.
            slides.MyHorizontalScrollSnap.Content = Layout.Object("Pages", slides.transform).transform;
            string[] videos = { TutoSlideVideoLinker.TapAnyWhereVideoName, TutoSlideVideoLinker.NoCircleVideoName, TutoSlideVideoLinker.NoSwipeVideoName };
            var players = new VideoPlayer[3];
            var images = new Image[3];
            // Index i builds image "Slide" + (i + 1) with a "Video" child whose linker gets
            // videos[i]. The arrays keep that index, so the First/Second/Third fields below match
            // the videos' order.
            for (int i = 0; i < 3; i++)
            {
                images[i] = Layout.Add<Image>("Slide" + (i + 1), slides.MyHorizontalScrollSnap.Content);
                players[i] = Layout.Add<VideoPlayer>("Video", images[i].transform);
                players[i].gameObject.AddComponent<TutoSlideVideoLinker>().VideoFileName = videos[i];
            }
            slides.FirstVideoPlayer = players[0];
            slides.SecondVideoPlayer = players[1];
            slides.ThirdVideoPlayer = players[2];
            slides.FirstBackgroundImage = images[0];
            slides.SecondBackgroundImage = images[1];
            slides.ThirdBackgroundImage = images[2];
            // The sprites follow the videos' order: tap anywhere, no circle, no swipe.
            slides.FirstSprite = Layout.Sprite("TapAnywhere");
            slides.SecondSprite = Layout.Sprite("NoCircle");
            slides.ThirdSprite = Layout.Sprite("NoSwipe");
            // Next advances the HorizontalScrollSnap one screen; close calls CloseTuto on the
            // slides.
            Layout.Button("NextSlideButton", slides.transform, slides.MyHorizontalScrollSnap.NextScreen);
            Layout.Button("CloseSlidesButton", slides.transform, slides.CloseTuto);
        }

        /// <summary>
        /// The in-game canvas: the score bar and the full-screen touch area; above it, while the
        /// tutorial shows a step, the tutorial's own touch area with the hand.
        /// </summary>
        private static void IngameCanvas(GameController game)
        {
            // The in-game canvas is created inactive.
            Canvas canvas = Layout.Canvas("IngameUICanvas", null, false);
            game.IngameUICanvas = canvas.gameObject;
            game.ScoreTopBarGameUi = MakeScoreTopBar("GameScoreTopBar", canvas.transform);
            game.InGameDeathCounter = Layout.Text<TranslatedUIText>("InGameDeathCounter", canvas.transform, "");
            // The full-screen touch area routes every tap to game.OnGlobalButtonClicked.
            Layout.Button("TouchArea", canvas.transform, game.OnGlobalButtonClicked);
            game.GameTutoManager = Layout.Add<GameTutoManager>("GameTuto", canvas.transform);
            // The tutorial's touch area and its hand start inactive. This is a second object named
            // TouchArea, under GameTuto rather than directly under the canvas.
            game.GameTutoManager.Content = Layout.Add<Image>("TouchArea", game.GameTutoManager.transform, false).gameObject;
            game.GameTutoManager.HandElements = new[] { Layout.Add<Image>("Hand", game.GameTutoManager.Content.transform, false).gameObject };
            // The announcement's text is the key "ingame_next_world".
            game.NextWorldAnnouncementText = Layout.Text<TranslatedUIText>("NextWorldAnnouncement", canvas.transform, "ingame_next_world");
            game.NextWorldNameText = Layout.Text<TranslatedUIText>("NextWorldName", canvas.transform, "");
            // Both are clear until a world transition fades them in.
            game.NextWorldAnnouncementText.color = game.NextWorldNameText.color = Color.clear;
            // The congratulation text is a plain UI Text that starts inactive.
            game.CongratulationText = Layout.Text<Text>("CongratulationText", canvas.transform, "", false).gameObject;
        }

        private static ScoreTopBar MakeScoreTopBar(string name, Transform parent)
        {
            // The three texts are empty TranslatedUIText children of the bar.
            var bar = Layout.Add<ScoreTopBar>(name, parent);
            bar.TextCurrentPointsEarned = Layout.Text<TranslatedUIText>("PointsEarned", bar.transform, "");
            bar.TextRecordPointsEarned = Layout.Text<TranslatedUIText>("RecordPoints", bar.transform, "");
            bar.TextLevelProgressText = Layout.Text<TranslatedUIText>("LevelProgress", bar.transform, "");
            bar.ImageStar1 = Layout.Add<Image>("Star1", bar.transform);
            bar.ImageStar2 = Layout.Add<Image>("Star2", bar.transform);
            bar.ImageStar3 = Layout.Add<Image>("Star3", bar.transform);
            // Each star gets its own Animator.
            foreach (Image star in new[] { bar.ImageStar1, bar.ImageStar2, bar.ImageStar3 }) star.gameObject.AddComponent<Animator>();
            return bar;
        }

        /// <summary>The end-of-game popups, the snail bonus popup and the new skin preview.</summary>
        private static void Popups(GameController game, ButtonDown start)
        {
            // The popup manager sits at the scene root, active, and receives the start button that
            // MenuCanvas returned.
            var popups = Layout.Add<EndGamePopupManager>("EndGamePopupManager");
            game.EndGamePopupManager = popups;
            popups.startButton = start;
            popups.LoadingScreen = game.LoadingScreen;
            popups.unicornUnlock = game.unicornUnlock;
            // All six snail and gift popups come from Reward, each with its own question key and
            // starting inactive.
            popups.useSnailPopup = Reward("UseSnailPopup", popups.transform, "use_snail_popup_question");
            popups.inviteFriendsForSnailPopup = Reward("InviteFriendsForSnailPopup", popups.transform, "invite_friends_for_snail_popup_question");
            popups.watchVideoForSnailPopup = Reward("WatchVideoForSnailPopup", popups.transform, "watch_video_for_snail_popup_question");
            popups.useSnailPopupAfterVideo = Reward("UseSnailAfterVideoPopup", popups.transform, "use_snail_after_video_popup_question");
            popups.giftSnailPopup = Reward("GiftSnailPopup", popups.transform, "gift_snail_popup_question");
            popups.giftSkipLevelPopup = Reward("GiftSkipLevelPopup", popups.transform, "gift_skip_level_popup_question");

            // The evolve popup starts inactive. Its canvas is added without the false argument,
            // under the inactive popup.
            var evolve = Layout.Add<EvolvePopupController>("EvolvePopup", popups.transform, false);
            evolve.StartSkinContainer = Layout.Object("StartSkin", evolve.transform);
            evolve.EndSkinContainer = Layout.Object("EndSkin", evolve.transform);
            evolve.LoadingScreen = game.LoadingScreen;
            evolve.starsParticles = Layout.Add<ParticleSystem>("Stars", evolve.transform);
            evolve.HaloParticles = Layout.Add<ParticleSystem>("Halo", evolve.transform);
            evolve.InternalCanvas = Layout.Canvas("EvolveCanvas", evolve.transform);
            // The raycaster is fetched, not added, so Layout.Canvas must already put a
            // GraphicRaycaster on the canvas.
            evolve.InternalGraphicRaycaster = evolve.InternalCanvas.GetComponent<GraphicRaycaster>();
            evolve.EvolveAnimator = evolve.gameObject.AddComponent<Animator>();
            // The clip is a fresh, empty AnimationClip.
            evolve.EndTutoAnimationClip = new AnimationClip();
            // The skip, collect and video buttons sit on the evolve popup's own canvas.
            Layout.Button("EvolveSkipButton", evolve.InternalCanvas.transform, evolve.OnSkipClicked);
            Layout.Button("EvolveCollectButton", evolve.InternalCanvas.transform, evolve.OnCollectClicked);
            Layout.Button("EvolveVideoButton", evolve.InternalCanvas.transform, evolve.OnWatchVideoButtonClicked);
            popups.EvolvePopupController = evolve;

            var universe = Layout.Add<UniverseUnlockPopupScript>("UniverseUnlockPopup", popups.transform);
            // Both cameras, the canvas, Skate and Key start inactive.
            universe.uiCamera = Layout.Add<Camera>("UniverseUnlockUiCamera", universe.transform, false);
            universe.Camera3d = Layout.Add<Camera>("UniverseUnlockCamera3d", universe.transform, false);
            universe.uiCanvas = Layout.Canvas("UniverseUnlockCanvas", universe.transform, false).gameObject;
            universe.GiftText = Layout.Text<TranslatedUIText>("GiftText", universe.uiCanvas.transform, "");
            universe.Skate = Layout.Object("Skate", universe.transform, false);
            universe.Key = Layout.Object("Key", universe.transform, false);
            Layout.Button("UniverseUnlockCloseButton", universe.uiCanvas.transform, universe.OnClosePopupButtonPressed);
            popups.UniverseUnlockPopup = universe;

            // With a null parent, the snail bonus popup sits at the scene root rather than under
            // the popup manager.
            game.PopUpWinSnailBonus = SnailBonusPopup(null);

            var preview = Layout.Add<NewSkinUnlockedPreview>("NewSkinUnlockedPreview");
            // The preview shows its skin through an Image on its own object; the overboard and
            // platform previews are sprites looked up by name.
            preview.SkinPreview = preview.gameObject.AddComponent<Image>();
            preview.OverboardPreview = Layout.Sprite("OverboardPreview");
            preview.PlatformUniverse2Preview = Layout.Sprite("PlatformUniverse2Preview");
            game.NewSkinUnlockedPreview = preview;
        }

        /// <summary>
        /// With a null parent, the popup goes to the scene root, and it is always created inactive.
        /// DoubleBonusButton is stored on the popup; the continue button is not.
        /// </summary>
        public static PopUpWinSnailBonus SnailBonusPopup(Transform parent)
        {
            var snail = Layout.Add<PopUpWinSnailBonus>("PopUpWinSnailBonus", parent, false);
            snail.TitleText = Layout.Text<TranslatedUIText>("SnailTitle", snail.transform, "");
            snail.DescriptionText = Layout.Text<TranslatedUIText>("SnailDescription", snail.transform, "");
            snail.CountText = Layout.Text<TranslatedUIText>("SnailCount", snail.transform, "");
            snail.DoubleBonusButton = Layout.Button("DoubleBonusButton", snail.transform, snail.OnDoubleBonusVideoRewardButtonClicked);
            Layout.Button("SnailContinueButton", snail.transform, snail.OnContinueButtonClicked);
            return snail;
        }

        /// <summary>A yes/no reward popup, its question and answers held as English keys.</summary>
        public static PopupGenericReward Reward(string name, Transform parent, string question)
        {
            var popup = Layout.Add<PopupGenericReward>(name, parent, false);
            // DelayInteractionEnablingAfterFirstAppear is set on every popup this helper builds.
            popup.DelayInteractionEnablingAfterFirstAppear = true;
            popup.Count = Layout.Text<TranslatedUIText>("Count", popup.transform, "");
            // Description gets the question key passed in. The positive text is stored on the
            // popup; the "popup_no" text is not stored.
            popup.Description = Layout.Text<TranslatedUIText>("Description", popup.transform, question);
            popup.PositiveAnswerText = Layout.Text<TranslatedUIText>("PositiveAnswer", popup.transform, "popup_yes");
            Layout.Text<TranslatedUIText>("NegativeAnswer", popup.transform, "popup_no");
            // The buttons are named after the popup, e.g. "GiftSnailPopupYes" and
            // "GiftSnailPopupNo".
            Layout.Button(name + "Yes", popup.transform, popup.OnPositiveAnswerClicked);
            Layout.Button(name + "No", popup.transform, popup.OnNegativeAnswerClicked);
            return popup;
        }
    }
}
