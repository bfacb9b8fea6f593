/*
 * Runs one play session of a music-driven runner: it loads the world handed over by the scene
 * bundle, parses its MIDI events into notes, pedals and track segments, and advances a play clock
 * each frame while Playing. Update prepares segments and friend markers five seconds ahead and
 * schedules notes and pedals a tenth of a second ahead, using forward-only index cursors that
 * SetupLevel and LoadNextWorld rewind. Taps pop the oldest queued action and score its timing
 * against the segment end, while checkpoint entries switch level, speed and camera. Death, win,
 * restart at a checkpoint, skip and world transitions all go back through SetupLevel and
 * ReInitForLevel, so the cursors, the action queue and the current level index have to stay
 * consistent with each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FendaVex.Hoverboard;
using User;
using CTime;
using CUtils;
using Facebook;
using GameScene;
using InApp;
using JetBrains.Annotations;
using Music.Midi;
using Newtonsoft.Json.Linq;
using Player;
using FenroVioApplication.Reporting;
using MainAssetBundle;
using Skins;
using FenroVioAds;
using Consumables;
using Score;
using InGameFriendProgress = Score.InGameFriendProgress;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace FendaVex
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// How far ahead of the play clock, in seconds, segments and friend markers are built, so
        /// the track exists before the player reaches it.
        /// </summary>
        private const float PrepareLookAheadTimeInSeconds = 5;
        /// <summary>
        /// Notes and pedals are handed to the music controller this many seconds before their
        /// start; RoutinePlayerWin also uses it as its first wait.
        /// </summary>
        private const float ScheduleLookAheadTimeInSeconds = 0.1f;

        /// <summary>
        /// Gap between the end of one world and the first segment of the next; used as the jump
        /// duration, the transition duration, and to offset the next world's start point and start
        /// time.
        /// </summary>
        private const float WorldTransitionTimeInSeconds = 3f;
        /// <summary>
        /// Part of the transition spent on a black sky; the rest is split evenly into a fade-out
        /// and a fade-in, 0.5 s each with these values.
        /// </summary>
        private const float BlackSkyboxDurationInSeconds = 2f;

        /// <summary>
        /// Seconds CreateDeathInterstitialTimeoutRoutine waits before hiding the loading screen.
        /// </summary>
        private const float DeathInterstitialTimeout = 8f;

        // Max difference between user action and ideal user action to have a perfect user action
        private const float PerfectUserActionThresholdInSeconds = 0.04f;

        // Max error for imperfect user actions
        private const float MaxUserActionErrorInSeconds = 0.11f;

        /// <summary>
        /// Singleton set in Awake; a second controller destroys its own game object, so this keeps
        /// pointing at the first.
        /// </summary>
        public static GameController Instance;

        /// <summary>
        /// Score of the last finished run: a fractional level position on death from ComputeScore,
        /// or the completed-level count on a win; -1 until a run ends.
        /// </summary>
        [HideInInspector]
        public float LastScore = -1f;

        /// <summary>
        /// When set, the death counters are shown, checkpoint speed is multiplied by four and the
        /// end of the popup flow restarts at once; Start turns it off in the tutorial universe.
        /// </summary>
        public bool IsTestingPopupFlow;

        /// <summary>
        /// Lets Update tap automatically whenever the head of the action queue is due, as decided
        /// by ShouldDoGodModeClickOnGlobalButton.
        /// </summary>
        public bool GodMode;
        /// <summary>
        /// Time factor applied while snail mode is active; the game report flags a snail run by
        /// comparing the current time factor with this value.
        /// </summary>
        public float SnailTimeFactor;

        public GameObject GameCamera;
        public GameObject MenuUICanvas;
        public GameObject MenuUiCamera;
        public Animator MenuUICanvasAnimator;
        public GameObject MenuTutoUICanvas;
        public Animator MenuTutoUICanvasAnimator;
        public GameObject MenuTutoUiSlider;

        public GameObject IngameUICanvas;
        public GameObject SkinChooser;
        public GameObject LoadingScreen;
        public PlayerBehaviour Unicorn;
        public float PlayerJumpForce;
        public GameObject CongratulationText;

        public DeathPoint DeathPoint;

        public TranslatedUIText NextWorldAnnouncementText;
        public TranslatedUIText NextWorldNameText;
        public ParticleSystem NextWorldParticleSystem;

        public GameTutoManager GameTutoManager;

        public BRAROTIAScreenRecorder screenRecorder;

        public UnicornUnlockPopupScript unicornUnlock;
        public FacebookBanner facebookBanner;

        public Button SnailRewardButton;
        public PopUpWinSnailBonus PopUpWinSnailBonus;

        public ScoreTopBar ScoreTopBarGameUi;
        public ScoreTopBar ScoreTopBarMenuUi;

        public NewSkinUnlockedPreview NewSkinUnlockedPreview;

        public EndGamePopupManager EndGamePopupManager;

        public TranslatedUIText InGameDeathCounter;
        public TranslatedUIText MenuDeathCounter;
        public TranslatedUIText SkipButtonText;

        /// <summary>
        /// Level and play time captured at StartGame; used for the score record and, with
        /// _gameEndTime, to give the death interstitial the length of the run.
        /// </summary>
        private Level _gameStartLevel;
        private float _gameStartTime;
        private float _gameEndTime;

        private GameSceneBundle _gameSceneBundle;

        /// <summary>
        /// Play clock in seconds on the same time axis as segments, MIDI events and friend markers;
        /// SetupLevel puts it at a checkpoint midpoint, it grows only while Playing, and a world
        /// change does not reset it.
        /// </summary>
        private float _currentPlayTime;

        /// <summary>
        /// True after a win, false after a death.
        /// </summary>
        [HideInInspector]
        public bool HasWin;

        /// <summary>
        /// Track segments of the current world in time order; checkpoint segments mark level
        /// boundaries, and the n-th checkpoint, counted from zero, opens level n.
        /// </summary>
        private List<GameSegment> _gameSegments;

        /// <summary>
        /// Friend progress markers built from the user's friends list; walked in list order by a
        /// forward cursor that stops at the first marker not yet due.
        /// </summary>
        private List<InGameFriendProgress> _inGameFriendProgresses;

        /// <summary>
        /// Pending tap actions, appended in segment order by PrepareGameSegment; each tap consumes
        /// the head whatever its timing, so the queue order must match the order of the segments.
        /// </summary>
        private List<CAction> _actionsToExecute;

        /// <summary>
        /// Notes and pedals walked in list order; each scheduling cursor stops at the first event
        /// not yet due, so later events wait behind it.
        /// </summary>
        private List<MusicNoteMidiEvent> _musicNotes;

        private List<MusicPedalMidiEvent> _musicPedals;

        /// <summary>
        /// Play time at which the current world ends, the midpoint of its last segment; passing it
        /// triggers the win or the next world in Update.
        /// </summary>
        private float _currentWorldEndTime;

        /// <summary>
        /// Cursors into the lists above: everything before each index has already been prepared or
        /// scheduled. They only move forward except when SetupLevel or LoadNextWorld rewinds them.
        /// </summary>
        private int _indexOfNextGameSegmentToPrepare;
        private int _indexOfNextInGameFriendProgressToPrepare;
        private int _indexOfNextMusicNoteToSchedule;
        private int _indexOfNextMusicPedalToSchedule;


        private World _currentWorld;
        /// <summary>
        /// Index into _currentWorld.Levels of the level being played.
        /// </summary>
        private int _indexOfCurrentLevel;
        /// <summary>
        /// Index of the level whose checkpoint was prepared last; it starts one below the start
        /// level so that the next checkpoint prepared is paired with the start level.
        /// </summary>
        private int _indexOfLastPreparedLevel;
        private GameUtils.State _currentGameState;

        /// <summary>
        /// Set from the moment the next world is loaded until the first checkpoint of that world is
        /// entered; taps are ignored meanwhile.
        /// </summary>
        private bool _isInWorldTransition;

        /// <summary>
        /// Guards taps and the menu buttons while UI flows run; cleared by StartGame, at the end of
        /// the death routine and on the non-tutorial win path.
        /// </summary>
        private bool _areUserActionsBlocked;

        /// <summary>
        /// Last skin id reported by the skin unlocked event.
        /// </summary>
        private string _lastUnlockedSkinId;

        /// <summary>
        /// Speed read by other components through GetCurrentPlayerSpeed; set from the level on
        /// checkpoints and world loads and adjusted after each tap by ComputeCurrentPlayerSpeed.
        /// </summary>
        private float _currentPlayerSpeed;

        /// <summary>
        /// Universe score read at StartGame, so OnCheckPointEntered can tell when this run crossed
        /// the evolve threshold.
        /// </summary>
        private float _lastSavedScoreUniverse = -1f;

        private IEnumerator _deathInterstitialTimeoutRoutine;

        /// <summary>
        /// True from SetupLevel until the first OnCheckPointEntered of the run, which then skips
        /// saving points and reporting completion for the level the player only spawned in.
        /// </summary>
        private bool _isEnteringFirstCheckpointOfGame;

        /// <summary>
        /// Points earned in the current level so far.
        /// </summary>
        private float _numberOfPointsForCurrentLevel;

        /// <summary>
        /// Value of one perfect tap: the per-level maximum divided by the number of taps in the
        /// level.
        /// </summary>
        private float _maxNumberOfPointsPerAction;

        private GameReportBuilder _gameReportBuilder;

        /// <summary>
        /// Taps left in the current level; with the perfect flag below it decides whether the level
        /// total is rounded up to the full maximum.
        /// </summary>
        private int _remainingUserActionsForCurrentLevel;

        private bool _hasPerformedOnlyPerfectActionsForCurrentLevel;

        /// <summary>
        /// Keeps the evolve preview from showing more than once for this controller.
        /// </summary>
        bool hasEvolveGiftPreviewBeenSeen = false;
        
        /// <summary>
        /// Keeps a single controller: the first one registers as Instance and initialises, any
        /// later one destroys its game object and returns before Init.
        /// </summary>
        private void Awake()
        {
            if (GameController.Instance == null)
            {
                GameController.Instance = this;
            }
            else if (GameController.Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Init();
        }

        /// <summary>
        /// Resets the scene to the level chosen in the scene bundle without rebuilding segments:
        /// controllers are cleared, SetupLevel repositions the player and rewinds the cursors, and
        /// with instantStart the first segments are prepared and a start is scheduled.
        /// worldHasChanged reapplies the world skin after a skip into another world.
        /// </summary>
        private void ReInitForLevel(bool instantStart = true, bool worldHasChanged = false)
        {
            var playerRigidBody = Unicorn.GetPlayerMover().GetComponent<Rigidbody>();
            _actionsToExecute = new List<CAction>();

            // Clearing the controllers removes what was placed for the previous attempt;
            // SetupLevel then rewinds the cursors so PrepareNextGameSegments builds it again from
            // the checkpoint.
            ApplicationGraph.GetIndicatorController().Reset();
            ApplicationGraph.GetPlatformController().Reset();
            ApplicationGraph.GetCheckPointController().Reset();

            ApplicationGraph.GetGravityController().RestoreDefaultGravity();


            User.UserManager user = UserManager.GetInstance();
            user.LastPlayedWorld = _currentWorld;


            // The body is kinematic with zero velocity while it is moved, so motion from the last
            // run does not carry into the repositioned player; it is made non-kinematic again at
            // the end of the method.
            playerRigidBody.isKinematic = true;
            playerRigidBody.velocity = Vector3.zero;
            Unicorn.GetPlayerMover().transform.eulerAngles = Vector3.zero;
            EndGamePopupManager.ResetState();

            // SetupLevel is called with false, but it does not use its parameter.
            SetupLevel(false);
            SyncUiLevel();
            SetupMenuUi();

            if(worldHasChanged)
            {
                 SkinForWorld();
            }

            GameCamera.GetComponent<CameraControler>().ResetCameraToStartPosition();

            if (instantStart)
            {
                // Preparing right away puts the checkpoint and the next five seconds of track in
                // place before the start coroutine runs.
                PrepareNextGameSegments();

                StartCoroutine(ScheduleStartGameCoroutine());
            }

            Unicorn.ClearTrail();

            playerRigidBody.isKinematic = false;

            // The death interstitial is preloaded again for each attempt, except for ad-free users
            // and in the tutorial universe.
            if (!UserManager.GetInstance().HasNoAds() && !_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE")) {
                ApplicationGraph.GetMediationManager().prepareInterstitialAd(AdsConstant.deathInterstitialPlacement);
            }
        }

        /// <summary>
        /// Applies the current world's skin: sky gradient on the camera, material and colours on
        /// platforms and checkpoints, and locked and unlocked tints on checkpoints and indicators.
        /// </summary>
        private void SkinForWorld() {
            WorldSkinManager worldSkin = ApplicationGraph.GetWorldSkinManager().WorldSkinForWorldId(_currentWorld.Id);

            CameraControler cameraController = GameCamera.GetComponent<CameraControler>();
            cameraController.InitSkyboxColor(worldSkin.ingameGradientTopColor, worldSkin.ingameGradientBottomColor);

            ApplicationGraph.GetPlatformController().SetPlatformMaterial(worldSkin.platformMaterial);
            ApplicationGraph.GetPlatformController().topPlatformColor = worldSkin.topPlatformColor;
            ApplicationGraph.GetPlatformController().bottomPlatformColor = worldSkin.bottomPlatformColor;
            ApplicationGraph.GetPlatformController().borderPlatformColor = worldSkin.borderPlatformColor;

            ApplicationGraph.GetCheckPointController().topPlatformColor = worldSkin.topPlatformColor;
            ApplicationGraph.GetCheckPointController().bottomPlatformColor = worldSkin.bottomPlatformColor;
            ApplicationGraph.GetCheckPointController().borderPlatformColor = worldSkin.borderPlatformColor;
            ApplicationGraph.GetCheckPointController().SetCheckpointMaterialAndColors(worldSkin.platformMaterial, worldSkin.ingameLockedPlatformTintColor, worldSkin.ingameUnlockedPlatformTintColor);
            ApplicationGraph.GetIndicatorController().SetWorldParameters(worldSkin.ingameUnlockedPlatformTintColor, worldSkin.ingameLockedPlatformTintColor);
        }
        /// <summary>
        /// Builds the session from the world in the scene bundle. Order matters: the world is
        /// loaded before MIDI parsing, segments are built from the MIDI events, friend markers and
        /// collectible times from the segments, and SetupLevel needs all of these to place the
        /// player and rewind the cursors.
        /// </summary>
        private void Init()
        {
            _gameReportBuilder = new GameReportBuilder();
            _gameSceneBundle = ApplicationGraph.GetGameSceneBundle();
            _actionsToExecute = new List<CAction>();

            _deathInterstitialTimeoutRoutine = CreateDeathInterstitialTimeoutRoutine();

            _currentWorld = LoadCurrentWorld();
            EndGamePopupManager.onFlowIsOver += OnPopupEndGameFlowOver;
            EndGamePopupManager.onSnailUsed += OnSnailFromPopupUsed;
            EndGamePopupManager.onGiftSkipLevelUsed += OnSkipUsed;
            // The tutorial universe runs without the banner.
            if (_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE")) {
                ApplicationGraph.GetAdManager().hideBanner(AdsConstant.defaultBannerPlacement);
                BannerUIManager.instance.BannerShown = false;
            }

            User.UserManager userManager = UserManager.GetInstance();
            userManager.LastPlayedWorld = _currentWorld;
            List<MidiEvent> midiEvents = null;
            // User music worlds are parsed from the world's JSON link; other worlds from the MIDI
            // asset named by ResourceName in the main asset bundle.
            if (_currentWorld.IsUserMusicWorld)
            {
                midiEvents = MidiEventParser.ParseMidiEvents(_currentWorld.LinkJSON);
            }
            else
            {
                var songAsset = LoadMidiSongAsset();
	            midiEvents = MidiEventParser.ParseMidiEvents(songAsset);
            }

            // Notes and pedals are split out for scheduling; the full event list still drives
            // segment creation.
            _musicNotes = midiEvents.OfType<MusicNoteMidiEvent>().ToList();
            _musicPedals = midiEvents.OfType<MusicPedalMidiEvent>().ToList();

            _gameSegments = new GameSegment.Builder()
                .Create(_currentWorld, midiEvents);

            List<FacebookFriend> facebookFriends = UserManager.GetInstance().SocialModule.FacebookFriends;
            _inGameFriendProgresses = InGameFriendProgress.From(facebookFriends, 
                _currentWorld, _gameSegments);
            // Collectible timing is computed from this segment list; LoadNextWorld recomputes it
            // because each world has its own list.
            ApplicationGraph.GetInGameCollectibleController().ComputeOverboardTime(_gameSegments, _currentWorld);
            ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible += OnCollectibleCatched;

            // SetupLevel moves these cursors to the start checkpoint right after.
            _indexOfNextGameSegmentToPrepare = 0;
            _indexOfNextMusicNoteToSchedule = 0;
            _indexOfNextMusicPedalToSchedule = 0;

            _currentPlayTime = 0;
            _indexOfCurrentLevel = 0;

            SetupLevel();
            SyncUiLevel();
            SetupMenuUi();
            SkinForWorld();

            ApplicationGraph.GetInGameFriendProgressController().Reset();

            ApplicationGraph.GetInGameCollectibleController().Reset();

            // Computed once the segments exist; Update compares the play clock with it each frame.
            _currentWorldEndTime = ComputeEndTime(_gameSegments);

            _currentGameState = GameUtils.State.ReadyToPlay;

            // The snail reward button appears only when the rewarder has at least one snail to
            // grant.
            int snailRewards = SnailBonusRewarder.sharedInstance().numSnailBonusToReward();
            if (snailRewards > 0) {
                SnailRewardButton.gameObject.SetActive(true);
            }

            // OnDestroy removes each of these subscriptions and the popup manager ones above.
            ApplicationGraph.GetInAppManager().SkipLevelProductBought += OnSkipLevelUseForLevel;
            
            UserManager.GetInstance().SkinUnlockedEvent += OnSkinUnlockedEvent;
            

            if (!UserManager.GetInstance().HasNoAds() && !_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE")) {
                ApplicationGraph.GetMediationManager().prepareInterstitialAd(AdsConstant.deathInterstitialPlacement);
            }
        }

        /// <summary>
        /// Shows the death counters only in popup-flow testing, which the tutorial universe turns
        /// off first.
        /// </summary>
        private void Start() {
            if (_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE"))
            {
                IsTestingPopupFlow = false;
            }    

            if (IsTestingPopupFlow)
            {
                InGameDeathCounter.gameObject.SetActive(true);
                var currentDeathCount = EndGamePopupManager.GetCurrentDeathCount();
                InGameDeathCounter.text = ("death").translate()  + " :" + currentDeathCount;
                MenuDeathCounter.gameObject.SetActive(true);
                MenuDeathCounter.text = ("death").translate() + " :" + currentDeathCount;
            } else
            {
                InGameDeathCounter.gameObject.SetActive(false);
                MenuDeathCounter.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            ApplicationGraph.GetInAppManager().SkipLevelProductBought -= OnSkipLevelUseForLevel;
            UserManager.GetInstance().SkinUnlockedEvent -= OnSkinUnlockedEvent;
            ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible -= OnCollectibleCatched;
            EndGamePopupManager.onFlowIsOver -= OnPopupEndGameFlowOver;
            EndGamePopupManager.onSnailUsed -= OnSnailFromPopupUsed;
			EndGamePopupManager.onGiftSkipLevelUsed -= OnSkipUsed;
		}

        /// <summary>
        /// Per-frame driver. The play clock and MIDI scheduling advance only while Playing, but
        /// segment and friend preparation run in every state, which is how the area around the
        /// start checkpoint is built before the game starts.
        /// </summary>
        private void Update()
        {
            if (_currentGameState == GameUtils.State.Playing)
            {
                ApplicationGraph.GetIndicatorController().PlayingUpdate();
                _currentPlayTime += TimeController.GetDeltaTime();
                // The world with id USER_MUSIC_WORLD does not schedule notes or pedals here.
                if (!_currentWorld.Id.Equals("USER_MUSIC_WORLD"))
                {
                    ScheduleNextMidiNote();
                    ScheduleNextMidiPedal();
                }
                GameTutoManager.SyncWithCurrentPlayTime(_currentPlayTime);
            }

            PrepareNextGameSegments();
            PrepareNextInGameFriendProgresses();

            // Once the clock passes the world end, the last world ends in a win, guarded by the
            // Ended state so it fires once; otherwise the next world is loaded, which moves
            // _currentWorldEndTime forward so this branch does not fire again on the next frame.
            if (_currentPlayTime > _currentWorldEndTime)
            {
                if (_currentWorld.NextWorld == null)
                {
                    if (_currentGameState != GameUtils.State.Ended)
                    {
                        SaveNumberOfPointForCurrentLevel();
                        PlayerWin();
                    }
                }
                else
                {
                    _isInWorldTransition = true;
                    SaveNumberOfPointForCurrentLevel();
                    LoadNextWorld(_currentWorld.NextWorld);
                }
            }

            // An instant start left in the bundle, as set by GoToLastCheckPoint, starts the game
            // by itself; ScheduleStartGameCoroutine switches to PlayScheduled at once, so this
            // fires once.
            if (_currentGameState == GameUtils.State.ReadyToPlay &&
                _gameSceneBundle.GetInstantStart())
            {
                StartCoroutine(ScheduleStartGameCoroutine());
            }

            if (GodMode && ShouldDoGodModeClickOnGlobalButton())
            {
                OnGlobalButtonClicked();
            }
        }

        /// <summary>
        /// Stops the play clock and scheduling by leaving the Playing state; only valid while
        /// Playing. UnFreeze returns to Playing from any state.
        /// </summary>
        public void Freeze()
        {
            if (_currentGameState != GameUtils.State.Playing)
            {
                throw new ArgumentException("Cannot freeze a game that is not playing. Found state: " +
                                            _currentGameState);
            }

            _currentGameState = GameUtils.State.Frozen;
        }

        public void UnFreeze()
        {
            _currentGameState = GameUtils.State.Playing;
        }

        public void BlockUserActions(bool blockUserActions)
        {
            _areUserActionsBlocked = blockUserActions;
        }

        /// <summary>
        /// Called when the player reaches checkpoint levelIndexWithinWorld. It saves the points of
        /// the level just finished, then switches to the new level: speed, taps left, value of a
        /// tap, score bars and unlock. An index equal to Levels.Length is the closing checkpoint of
        /// the world, which has no level of its own.
        /// </summary>
        public void OnCheckPointEntered(int levelIndexWithinWorld)
        {
            _isInWorldTransition = false;

            CameraControler cameraControler = GameCamera.GetComponent<CameraControler>();

            // Clamped so the closing checkpoint, whose index equals Levels.Length, uses the last
            // level's camera settings. Example: with 5 levels, index 5 reads Levels[4].
            Level levelEntered = _currentWorld.Levels[Mathf.Min(levelIndexWithinWorld, _currentWorld.Levels.Length - 1)];

            cameraControler.UpdateZoomParameters(levelEntered.ZoomReference, levelEntered.ZoomStep);

            // For reverse camera types the camera is moved only while Playing; every other type
            // resets any rotation.
            if ((levelEntered.CameraMovementType == Level.CameraMovementTypeEnum.ReverseRotate ||
                 levelEntered.CameraMovementType == Level.CameraMovementTypeEnum.Reverse ||
                 levelEntered.CameraMovementType == Level.CameraMovementTypeEnum.ReverseZoom))
            {
                if (_currentGameState == GameUtils.State.Playing)
                {
                    cameraControler.MoveCameraToReversePosition();
                }
            }
            else
            {
                cameraControler.ResetRotateCamera();
            }

            // _indexOfCurrentLevel still points at the previous level here, so its points are
            // saved and its completion reported before the index moves.
            if (!_isEnteringFirstCheckpointOfGame && levelIndexWithinWorld > 0)
            {
                // The user validated the previous level.
                SaveNumberOfPointForCurrentLevel();
				ApplicationGraph.GetLtvEventSender().SendLevelCompleted(_currentWorld.Levels[_indexOfCurrentLevel]);
            }

            if (levelIndexWithinWorld != _currentWorld.Levels.Length)
            {
                _indexOfCurrentLevel = levelIndexWithinWorld;
                // The level speed is multiplied by four in popup-flow testing.
                _currentPlayerSpeed = _currentWorld.Levels[_indexOfCurrentLevel].PlayerSpeed * (IsTestingPopupFlow ? 4 : 1);

                SyncUiLevel();

                UserManager.GetInstance().UnlockLevel(_currentWorld.Levels[_indexOfCurrentLevel]);

                GameSegment checkPointGameSegment = GetCheckPointGameSegment(_indexOfCurrentLevel);
                // Realigns the player onto the checkpoint's midpoint, giving it the time left
                // until the clock reaches that midpoint.
                FixPlayerPosition(checkPointGameSegment);

                _remainingUserActionsForCurrentLevel = GetNumberOfActionsForLevel(_indexOfCurrentLevel);
                _hasPerformedOnlyPerfectActionsForCurrentLevel = true;

                _numberOfPointsForCurrentLevel = 0;
                // Example: a level with 4 taps makes each perfect tap worth a quarter of
                // MaxNumberOfPointsPerLevel.
                _maxNumberOfPointsPerAction = GameUtils.MaxNumberOfPointsPerLevel / _remainingUserActionsForCurrentLevel;

                // On the spawn checkpoint SetupLevel has already filled the score bars, so they
                // are refreshed only for later checkpoints.
                if (!_isEnteringFirstCheckpointOfGame)
                {
                    float recordNumberOfPoints = UserManager.GetInstance().GetPointsEarned(_currentWorld.Levels[levelIndexWithinWorld]);

                    ScoreTopBarGameUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
                    ScoreTopBarGameUi.SetRecordPointsEarned(recordNumberOfPoints);

                    ScoreTopBarMenuUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
                    ScoreTopBarMenuUi.SetRecordPointsEarned(recordNumberOfPoints);
                }
            }


            // The evolve preview shows when this run crossed MandatoryMinimumScore in the
            // unlocking universe: the universe score is now at or above it, it was below it at
            // StartGame, and the evolved skin is not yet available.
            if (!_isEnteringFirstCheckpointOfGame) {
                UnlockEvolve unlockEvolve = GameModels.EvolveUnicorn;
                var scoreForUniverse = UserManager.GetInstance().GetScoreForUniverse(_currentWorld.UniverseId);
                if (!hasEvolveGiftPreviewBeenSeen && _currentWorld.UniverseId == unlockEvolve.UniverseUnlockId &&
                   scoreForUniverse >= unlockEvolve.MandatoryMinimumScore &&
                   _lastSavedScoreUniverse < unlockEvolve.MandatoryMinimumScore &&
                   !UserManager.GetInstance().IsSkinAvailable(ApplicationGraph.GetSkinSelector().GetSkinById(unlockEvolve.EvolvedSkinId)))
                {
                    NewSkinUnlockedPreview.OnSkinAvailableToEvolve(unlockEvolve.EvolvedSkinId);
                    hasEvolveGiftPreviewBeenSeen = true;
                }
            }

            // A snail flag stored in the bundle is consumed here to slow time; without it the time
            // factor returns to 1, so snail mode set earlier ends at the next checkpoint entered.
            if (_gameSceneBundle.GetSnailModeActiveState())
            {
                _gameSceneBundle.ConsumeSnailModeActiveState();
                ActivateSnailMode();
            }
            else
            {
                ResetSnailMode();
            }

            if (_isEnteringFirstCheckpointOfGame)
            {
                _isEnteringFirstCheckpointOfGame = false;
            }
        }

        public World getCurrentWorld()
        {
            return _currentWorld;
        }

        public float GetCurrentPlayerSpeed()
        {
            return _currentPlayerSpeed;
        }

        /// <summary>
        /// Ends a run on death. Points, the game report and the score are recorded straight away
        /// while _indexOfCurrentLevel and the clock still describe the death point; the menu and
        /// popups follow in RoutineShowMenuUiAfterPlayerLost.
        /// </summary>
        public void PlayerLost()
        {
            NewSkinUnlockedPreview.HidePreview();
            // The skip button shows GetLevelIndexWithinUniverse plus two, one more than the
            // completed-level count used on a win.
            SkipButtonText.text = string.Format(("ingame_skip_level_button").translate(), GameModels.GetLevelIndexWithinUniverse(_currentWorld.Levels[_indexOfCurrentLevel]) + 2);
            // Play time at death, used for the run length given to the death interstitial.
            _gameEndTime = _currentPlayTime;

            facebookBanner.OnGameDidLost();

            SaveNumberOfPointForCurrentLevel();

            CompleteGameReportAndSend();
            ApplicationGraph.GetMusicPlayer().logLostGame();

            HasWin = false;

            ResetSnailMode();

            // Interstitials are allowed again while dead; StartGame disables them for the next
            // run.
            ApplicationGraph.GetMediationManager().allowInterstitial();
            if (!UserManager.GetInstance().HasNoAds()) {
                AdManager.instance.recreateBannerIfNeeded();
            }

            MusicController.GetInstance().Stop();

            _currentGameState = GameUtils.State.Ended;

            // Lifting the rotation freeze that SetupLevel sets, together with heavy gravity, lets
            // the body fall and tumble; SetupLevel restores the constraints on the next attempt.
            Unicorn.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

            ApplicationGraph.GetGravityController().ApplyHugeGravity();
            DeathPoint.PutAt(Unicorn.transform.position);

            // Example: dying three quarters of the way into the level with universe index 3 gives
            // 3.75.
            var score = ComputeScore();
            LastScore = score;

            Level level = _currentWorld.Levels[_indexOfCurrentLevel];
            UserManager.GetInstance().OnNewScorePerformed(_currentWorld.UniverseId, score, _gameStartLevel, level);

            // Taps and buttons stay blocked until the death routine finishes, so the tap restart
            // for the Ended state cannot fire during the reveal.
            BlockUserActions(true);

            StartCoroutine(RoutineShowMenuUiAfterPlayerLost(level));
            MusicController.GetInstance().PlayPlayerLostEffect();
        }

        /// <summary>
        /// Timed reveal after death: banner, a 0.5 s pause, screenshot, 0.2 s, menu reveal and
        /// end-of-game popup, a random skin pick when that mode is on, 0.2 s, death interstitial
        /// with the run length, the popup flow, then one more frame before taps are unblocked.
        /// </summary>
        private IEnumerator RoutineShowMenuUiAfterPlayerLost(Level deathLevel)
        {
            bool displayBanner = !UserManager.GetInstance().HasNoAds() && !_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE");
            if (displayBanner) {
                ApplicationGraph.GetAdManager().displayBanner(AdsConstant.defaultBannerPlacement);
                BannerUIManager.instance.BannerShown = true;
            }
            yield return new WaitForSeconds(0.5f);
            screenRecorder.CaptureScreenshot();
            yield return new WaitForSeconds(0.2f);
            MenuUiCamera.SetActive(true);
            MenuUICanvas.SetActive(true);

            MenuUICanvasAnimator.SetTrigger("RevealTrigger");

            IngameUICanvas.SetActive(false);

            EndGamePopupManager.GameEnd(deathLevel);

            SkinSelector skinSelector = ApplicationGraph.GetSkinSelector();
            if (skinSelector.GetSelectionMode() == SkinSelector.SelectionMode.Random)
            {
                skinSelector.SelectRandomSkin();
            }

            yield return new WaitForSeconds(0.2f);

            DeathInterstitialController deathInterstitialController = DeathInterstitialController.sharedInstance();
            deathInterstitialController.onDeath(_gameEndTime - _gameStartTime);
            
            EndGamePopupManager.performPopupFlow();

            yield return null;
            BlockUserActions(false);
        }

        /// <summary>
        /// On a win LastScore is the number of levels of the universe completed:
        /// GetLevelIndexWithinUniverse of the current level plus one.
        /// </summary>
        private void PlayerWin()
        {
            HasWin = true;

            LastScore = GameModels.GetLevelIndexWithinUniverse(_currentWorld.Levels[_indexOfCurrentLevel]) + 1;
            CompleteGameReportAndSend();

            StartCoroutine(RoutinePlayerWin());
        }

        /// <summary>
        /// Blocks input, shows the congratulation text and orbits the camera for about five
        /// seconds, then stops the music. The tutorial universe is marked discovered and returns to
        /// universe selection; other universes record the completed-level count as score and show
        /// the menu.
        /// </summary>
        private IEnumerator RoutinePlayerWin()
        {
            _areUserActionsBlocked = true;

            if (_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE"))
            {
                UserManager.GetInstance().MarkTutorialAsDiscovered();
            }

            _currentGameState = GameUtils.State.Ended;

            CongratulationText.GetComponent<Text>().text = _currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE") ? "end_tuto_universe_message".translate() : "end_universe_message".translate();

            CongratulationText.SetActive(true);

            GameCamera.GetComponent<CameraControler>().FreeRotateAndZoom(420, 6, 20, 6);

            yield return new WaitForSeconds(ScheduleLookAheadTimeInSeconds);
            screenRecorder.CaptureScreenshot();
            yield return new WaitForSeconds(4.9f);

            MusicController.GetInstance().Stop();

            CongratulationText.SetActive(false);

            if (_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE"))
            {
                SceneManager.LoadScene(GameSceneConstants.UniverseSelectionSceneName);
            }
            else
            {
                int levelCompleted = GameModels.GetLevelIndexWithinUniverse(_currentWorld.Levels[_indexOfCurrentLevel]) + 1;
                Level level = _currentWorld.Levels[_indexOfCurrentLevel];

                UserManager.GetInstance().OnNewScorePerformed(_currentWorld.UniverseId, levelCompleted, _gameStartLevel, level);

                _areUserActionsBlocked = false;
                IngameUICanvas.SetActive(false);
                MenuUiCamera.SetActive(true);
                MenuUICanvas.SetActive(true);
            }
        }

        /// <summary>
        /// In popup-flow testing, the end of the popup flow restarts at once through
        /// OnStartClicked.
        /// </summary>
        private void OnPopupEndGameFlowOver()
        {
            if (IsTestingPopupFlow)
            {
                OnStartClicked();
            }
        }

        private void OnSnailFromPopupUsed()
        {
            OnStartWithSnailMode();
        }

        public GameUtils.State GetCurrentGameState()
        {
            return _currentGameState;
        }

        /// <summary>
        /// The single tap input. While Playing it consumes the head of the action queue whatever
        /// the timing and scores it by its distance from the segment end; after a run has Ended it
        /// restarts from the last checkpoint.
        /// </summary>
        public void OnGlobalButtonClicked()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }

            if (_currentGameState == GameUtils.State.Playing && _actionsToExecute.Count > 0 && !_isInWorldTransition)
            {
                //This is not the end of the level.

                CameraControler cameraControler = GameCamera.GetComponent<CameraControler>();
                CAction action = _actionsToExecute[0];
                _actionsToExecute.RemoveAt(0);

                _remainingUserActionsForCurrentLevel--;

                // Perfect taps land within 0.04 s of the segment end and earn a full share; on the
                // last tap of a level the total is set to the level maximum if no tap was
                // imperfect.
                if (Mathf.Abs(_currentPlayTime - action.GameSegment.EndTime) < PerfectUserActionThresholdInSeconds)
                {
                    action.Execute(Unicorn.GetPlayerMover(), cameraControler, _currentWorld.Levels[_indexOfCurrentLevel], true);
                    _numberOfPointsForCurrentLevel += _maxNumberOfPointsPerAction;
                    if(_remainingUserActionsForCurrentLevel == 0 && _hasPerformedOnlyPerfectActionsForCurrentLevel)
                    {
                        _numberOfPointsForCurrentLevel = GameUtils.MaxNumberOfPointsPerLevel;
                    }
                    ScoreTopBarGameUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
                    ScoreTopBarMenuUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
                }
                else
				{
                    _hasPerformedOnlyPerfectActionsForCurrentLevel = false;
					action.Execute(Unicorn.GetPlayerMover(), cameraControler, _currentWorld.Levels[_indexOfCurrentLevel], false);
					// Beyond the perfect window, points fall linearly and reach zero 0.11 s later.
					// Example: 0.095 s off gives delta 0.055 and ratio 0.5, so half a share; 0.15
					// s or more gives nothing.
					float delta = Mathf.Abs(_currentPlayTime - action.GameSegment.EndTime) - PerfectUserActionThresholdInSeconds;
					delta = Mathf.Clamp(delta, 0, MaxUserActionErrorInSeconds);

					float ratio = 1 - delta / MaxUserActionErrorInSeconds;
					float numberOfPointsForAction = _maxNumberOfPointsPerAction * ratio;

					_numberOfPointsForCurrentLevel += numberOfPointsForAction;
					ScoreTopBarGameUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
					ScoreTopBarMenuUi.SetPointsEarned(_numberOfPointsForCurrentLevel);
				}

                // The record on the bars follows the live total once it beats the saved best; the
                // best is saved on checkpoints, death and world end.
                Level level = _currentWorld.Levels[_indexOfCurrentLevel];
                float recordNumberOfPoints = UserManager.GetInstance().GetPointsEarned(level);
                if (recordNumberOfPoints < _numberOfPointsForCurrentLevel)
                {
                    ScoreTopBarGameUi.SetRecordPointsEarned(_numberOfPointsForCurrentLevel);
                    ScoreTopBarMenuUi.SetRecordPointsEarned(_numberOfPointsForCurrentLevel);
                }

                GameSegment gameSegment = action.GameSegment;
                // Speed is recomputed after each tap from the distance to the next tap point.
                _currentPlayerSpeed = ComputeCurrentPlayerSpeed(gameSegment);
            }
            else if (_currentGameState == GameUtils.State.Ended)
            {
                //This is the end of the level.
                GoToLastCheckPoint();
            }
        }

        /// <summary>
        /// Speed that covers the distance from the player to the end of the next tap segment, along
        /// that segment's axis, in the time left until that end, clamped to 2 % around the level
        /// speed. Example: level speed 10 and 21 units in 2 s give 10.5, clamped to 10.2. Without a
        /// further tap segment the plain level speed is returned.
        /// </summary>
        private float ComputeCurrentPlayerSpeed(GameSegment userActionGameSegment)
        {
            GameSegment nextUserActionGameSegment = GetNextGameSegmentWithUserAction(userActionGameSegment);
            if (nextUserActionGameSegment == null)
            {
                return _currentWorld.Levels[_indexOfCurrentLevel].PlayerSpeed;
            }

            GameUtils.Direction direction = nextUserActionGameSegment.Direction;
            float segmentDuration = nextUserActionGameSegment.EndTime - _currentPlayTime;

            Vector3 playerPosition = Unicorn.GetPlayerPosition();

            float referenceSpeed = _currentWorld.Levels[_indexOfCurrentLevel].PlayerSpeed;
            float minSpeed = referenceSpeed - referenceSpeed * 0.02f; // Max speed decrease of 2%
            float maxSpeed = referenceSpeed + referenceSpeed * 0.02f; // Max speed increase of 2%

            float speed;
            switch (direction)
            {
                case GameUtils.Direction.Forward:
                    speed = Math.Abs(nextUserActionGameSegment.EndPoint.z - playerPosition.z) / segmentDuration;
                    break;
                case GameUtils.Direction.Left:
                    speed = Math.Abs(nextUserActionGameSegment.EndPoint.x - playerPosition.x) / segmentDuration;
                    break;
                // Only Forward and Left segments are handled; the other directions throw.
                case GameUtils.Direction.Rigth:
                case GameUtils.Direction.Back:
                    throw new ArgumentException("Unsupported direction. Found: " + direction);
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return Mathf.Clamp(speed, minSpeed, maxSpeed);
        }

        /// <summary>
        /// Walks the segment chain past segments without a user action; null when none follow.
        /// </summary>
        [CanBeNull]
        private GameSegment GetNextGameSegmentWithUserAction(GameSegment gameSegment)
        {
            GameSegment nextGameSegment = gameSegment.GetNextGameSegment();

            while (nextGameSegment != null && nextGameSegment.UserAction == GameUtils.UserAction.None)
            {
                nextGameSegment = nextGameSegment.GetNextGameSegment();
            }

            return nextGameSegment;
        }

        /// <summary>
        /// Restart at the current level. The bundle is filled first because ReInitForLevel and
        /// SetupLevel read the start index from it, and instant start makes ReInitForLevel schedule
        /// the start; tutorial slides are marked seen so they do not show again.
        /// </summary>
        public void GoToLastCheckPoint()
        {
            _gameSceneBundle.SetWorldToLoad(_currentWorld);
            _gameSceneBundle.SetStartLevelIndex(_indexOfCurrentLevel);
            _gameSceneBundle.SetInstantStart(true);
            _gameSceneBundle._hasSeenTutorialSlides = true;
            ReInitForLevel();
        }

        /// <summary>
        /// Both skin chooser handlers clear the new-skin marks when the chooser opens or closes.
        /// </summary>
        public void ShowSkinChooser()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }
            UserManager.GetInstance().MarkAllSkinsAsNotNew();
            SkinChooser.SetActive(true);
        }

        public void HideSkinChooser()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }
            UserManager.GetInstance().MarkAllSkinsAsNotNew();
            SkinChooser.SetActive(false);
        }

        /// <summary>
        /// The reward popup and skin grant happen only when the invite callback reports a reward
        /// and the popup object exists.
        /// </summary>
        public void InviteFriends()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }

            UserManager.GetInstance().SocialModule.InviteFriends((bool shouldReward) =>
            {
                if (!shouldReward)
                {
                    return;
                }
                if (unicornUnlock == null)
                {
                    return;
                }

                unicornUnlock.gameObject.SetActive(true);
                unicornUnlock.ShowPopup(SkinConstants.FacebookLoginRewardSkinId);

                UserManager.GetInstance().OnRewardForFacebookLogin();
            });
        }

        public void ShowLeaderboard()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }

            GameCenterManager.ShowLeaderboardOrShowPopUp();
        }

        /// <summary>
        /// Blocks input at once so repeated taps cannot start twice; a ready game starts
        /// immediately, any other state restarts from the last checkpoint, and StartGame unblocks.
        /// </summary>
        public void OnStartClicked()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }

            _areUserActionsBlocked = true;

            if (_currentGameState == GameUtils.State.ReadyToPlay)
            {
                StartGame();
            }
            else
            {
                GoToLastCheckPoint();
            }
        }

        /// <summary>
        /// Spends one snail bonus, or shows a popup when none could be consumed. A ready game slows
        /// time now and starts; otherwise the snail flag goes into the bundle and
        /// OnCheckPointEntered applies it on the restart checkpoint.
        /// </summary>
        public void OnStartWithSnailMode()
        {
            if (_areUserActionsBlocked)
            {
                return;
            }

            if (!ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<Consumables.SnailBonus>().Consume())
            {
				MNPopup snailPopup = new MNPopup("nosnail_popup_title".translate(), "nosnail_popup_message".translate());
				snailPopup.AddAction("OK", null);
				snailPopup.Show();
                return;
            }

            ApplicationGraph.GetStatsManager().LogSnailBonusConsummed();

            if (_currentGameState == GameUtils.State.ReadyToPlay)
            {
                ActivateSnailMode();
                StartGame();
            }
            else
            {
                _gameSceneBundle.SetSnailMode(true);
                GoToLastCheckPoint();
            }
        }

        /// <summary>
        /// Hides the menu, shows the in-game UI, starts audio and moves to Playing. The universe
        /// score is read before play so the evolve check can detect a crossing; throws unless the
        /// state is ReadyToPlay or PlayScheduled.
        /// </summary>
        private void StartGame()
        {
            if (MenuUICanvas.activeSelf)
            {
                MenuUiCamera.SetActive(false);
                MenuUICanvas.SetActive(false);
            }

            if (!IngameUICanvas.activeSelf)
            {
                IngameUICanvas.SetActive(true);
            }

			_areUserActionsBlocked = false;
            ApplicationGraph.GetMusicPlayer().logStartGame();
            ApplicationGraph.GetMusicPlayer().forceStartAudio();

            ApplicationGraph.GetMediationManager().disableInterstitial();

            _lastSavedScoreUniverse = UserManager.GetInstance().GetScoreForUniverse(_currentWorld.UniverseId);
            if (!(_currentGameState == GameUtils.State.ReadyToPlay ||
                  _currentGameState == GameUtils.State.PlayScheduled))
            {
                throw new ApplicationException("Game is not ready to play. Found state: " + _currentGameState);
            }

            ApplicationGraph.GetStatsManager().LogGameStarted();
            _gameStartLevel = _currentWorld.Levels[_indexOfCurrentLevel];
            _gameStartTime = _currentPlayTime;
            // The report opened here is completed and sent by CompleteGameReportAndSend on death
            // or win.
            _gameReportBuilder
                .Reset()
                .SetUseSnailBonus(TimeController.GetTimeFactor() == SnailTimeFactor)
                .SetStartGameTime(_currentPlayTime)
                .SetStartLevel(_currentWorld.Levels[_indexOfCurrentLevel])
                .SetUniverseId(_currentWorld.UniverseId)
                .SetUnicornSkin(ApplicationGraph.GetSkinSelector().GetSelectedSkin());

            EndGamePopupManager.GameStart( _gameStartLevel, _currentWorld, _currentWorld.UniverseId);
            GameTutoManager.Setup(_currentWorld, _indexOfCurrentLevel, _gameSegments);

            _currentGameState = GameUtils.State.Playing;

            Unicorn.StartPlayerBehaviour();
        }

        /// <summary>
        /// This marks PlayScheduled at once, so Update does not schedule a second start, then waits
        /// one frame and 0.18 s for the fade before starting.
        /// </summary>
        private IEnumerator ScheduleStartGameCoroutine()
        {
            _currentGameState = GameUtils.State.PlayScheduled;

            yield return null;

            MenuUiCamera.SetActive(false);
            MenuUICanvas.SetActive(false);

            IngameUICanvas.SetActive(true);

            //wait for fade
            yield return new WaitForSeconds(0.18f);

            // Consuming the flag stops the next ReadyToPlay state from starting by itself.
            _gameSceneBundle.ConsumeInstantStart();

            StartGame();
        }

        /// <summary>
        /// Rewards one or two snails through a rewarded video: the rewarder's count picks the
        /// placement, and OnRewardedVideoSuccess maps the placement back to that count. The
        /// double-reward handler is removed before being added so repeated clicks leave a single
        /// subscription.
        /// </summary>
        public void OnSnailBonusVideoRewardClicked()
        {
            PopUpWinSnailBonus.doubleSnailRewardButtonClickedEvent -= OnSnailPopupDoubleRewardButtonClicked;
            PopUpWinSnailBonus.doubleSnailRewardButtonClickedEvent += OnSnailPopupDoubleRewardButtonClicked;
            SnailBonusRewarder snailBonusRewarder = SnailBonusRewarder.sharedInstance();

            switch (snailBonusRewarder.numSnailBonusToReward())
            {
                case 0:
                    break;
                case 1:
                    LoadingScreen.SetActive(true);
                    ApplicationGraph.GetMediationManager().displayRewardVideoAd(AdsConstant.singleAsticornRewardVideoPlacement, OnRewardedVideoSuccess, OnRewardedVideoFailure, OnRewardVideoStart);
                    break;
                case 2:
                    LoadingScreen.SetActive(true);
                    ApplicationGraph.GetMediationManager().displayRewardVideoAd(AdsConstant.doubleAsticornRewardVideoPlacement, OnRewardedVideoSuccess, OnRewardedVideoFailure, OnRewardVideoStart);
                    break;
                default:
                    throw new ArgumentException("GameController: Invalid number of bonuses to reward");
            }
        }

        /// <summary>
        /// Moves past the current level in one of three ways: if the next level is already
        /// unlocked, go to it; else spend an owned skip, which unlocks a level and enters it
        /// through OnSkipLevelUseForLevel; else start a purchase, whose result arrives at
        /// OnSkipLevelUseForLevel through SkipLevelProductBought. Nothing happens when there is no
        /// next level.
        /// </summary>
        public void OnSkipUsed() {
            if (_areUserActionsBlocked) {
                return;
            }

            var nextLevel = GameModels.GetNextLevel(_currentWorld.Levels[_indexOfCurrentLevel]);
            if (nextLevel == null)
            {
                return;
            }

            if (UserManager.GetInstance().IsLevelAvailable(nextLevel))
            {
                World nextWorld = GameModels.GetWorldById(nextLevel.WorldId);
                bool worldHasChanged = nextWorld.Id != _currentWorld.Id;
                if (worldHasChanged) {
                    // Load next world for UI, to get next world's world created when finishing
                    LoadNextWorld(nextWorld, false);
                }
                // Switching _currentWorld after LoadNextWorld pairs the rebuilt segments with
                // their world; ReInitForLevel then places the player without an instant start.
                _currentWorld = nextWorld;
                _gameSceneBundle.SetStartLevelIndex(nextLevel.Index);
                ReInitForLevel(false, true);
            }
            else if (ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SkipLevel>().CurrentAmount > 0)
            {
                Level skippedLevel = UserManager.GetInstance().ConsumeSkipLevelForUniverse(_currentWorld.UniverseId);
                OnSkipLevelUseForLevel(skippedLevel);

            }
            else if (ApplicationGraph.GetInAppManager().InitiatePurchase("FenroVioMusicSkipLevel", _currentWorld.UniverseId)
)
            {
                LoadingScreen.SetActive(true);
            }
        }
        
        /// <summary>
        /// Shared landing for a spent skip and a bought one: hides the loading screen, switches
        /// world if needed, returns the state to ReadyToPlay and re-initialises on the unlocked
        /// level. A null level only hides the loading screen.
        /// </summary>
        private void OnSkipLevelUseForLevel(Level levelUnlocked)
        {
            LoadingScreen.SetActive(false);
            if (levelUnlocked != null)
            {
                World nextWorld = GameModels.GetWorldById(levelUnlocked.WorldId);
                bool sameWorld = ReferenceEquals(nextWorld, _currentWorld);
                if (!sameWorld) {
                // Load next world for UI, to get next world's world created when finishing
                    LoadNextWorld(nextWorld, false);
                }
                _currentWorld = nextWorld;
                _gameSceneBundle.SetStartLevelIndex(levelUnlocked.Index);

				_currentGameState = GameUtils.State.ReadyToPlay;
                ReInitForLevel(false, true);
			}
		}

		private void OnSkinUnlockedEvent(string skinUnlockedId)
	    {
			_lastUnlockedSkinId = skinUnlockedId;
	    }

        /// <summary>
        /// Returns the n-th checkpoint segment, counting from zero in segment order; throws when
        /// the world has fewer checkpoints.
        /// </summary>
        private GameSegment GetCheckPointGameSegment(int targetCheckPointIndex)
        {
            int currentCheckPointIndex = 0;
            foreach (GameSegment gameSegment in _gameSegments)
            {
                if (gameSegment.SegmentType != GameSegment.Type.CheckPoint)
                {
                    continue;
                }
                if (currentCheckPointIndex == targetCheckPointIndex)
                {
                    return gameSegment;
                }
                currentCheckPointIndex++;
            }
            throw new ArgumentException("No check point found for index: " + targetCheckPointIndex);
        }

        /// <summary>
        /// Counts tap segments after a checkpoint up to the next checkpoint or the end of the
        /// chain. Example: checkpoint, turn, none, jump, checkpoint gives 2.
        /// </summary>
        private int GetNumberOfActionsForLevel(int levelIndex)
        {
            GameSegment checkPointGameSegment = GetCheckPointGameSegment(levelIndex);

            GameSegment nextGameSegment = checkPointGameSegment.GetNextGameSegment();

            int numberOfActions = 0;

            while (nextGameSegment != null && nextGameSegment.SegmentType != GameSegment.Type.CheckPoint)
            {
                if (nextGameSegment.UserAction != GameUtils.UserAction.None)
                {
                    numberOfActions += 1;
                }
                nextGameSegment = nextGameSegment.GetNextGameSegment();
            }

            return numberOfActions;
        }

        /// <summary>
        /// Stores the level's points only when they beat the saved best.
        /// </summary>
        private void SaveNumberOfPointForCurrentLevel()
        {
            Level level = _currentWorld.Levels[_indexOfCurrentLevel];

            float recordScoreForLevel = UserManager.GetInstance().GetPointsEarned(level);
            if (recordScoreForLevel < _numberOfPointsForCurrentLevel)
            {
                UserManager.GetInstance().SetPointsEarned(level, _numberOfPointsForCurrentLevel);
            }
        }

        /// <summary>
        /// Finishes the report with the current level, the clock and the index of the last tap
        /// before the clock counted from the current checkpoint, then sends it and resets the
        /// builder.
        /// </summary>
        private void CompleteGameReportAndSend()
        {
            GameSegment gameSegment = GetCheckPointGameSegment(_indexOfCurrentLevel);
            int indexOfLastUserAction =  GameSegmentUtils.GetIndexOfLastUserAction(gameSegment, _currentPlayTime);
            _gameReportBuilder
                .SetEndLevel(_currentWorld.Levels[_indexOfCurrentLevel])
                .SetEndGameTime(_currentPlayTime)
                .SetIndexOfLastUserAction(indexOfLastUserAction)
                .SendReport()
                .Reset();
        }

        /// <summary>
        /// The target is the checkpoint's midpoint; flyingTime is how long until the clock reaches
        /// that midpoint's time.
        /// </summary>
        private void FixPlayerPosition(GameSegment gameSegment)
        {
            Vector3 middleOfSegment = Vector3.Lerp(gameSegment.StartPoint, gameSegment.EndPoint, 0.5f);
            GameUtils.Direction direction = gameSegment.Direction;
            float middleOfSegmentTime = (gameSegment.StartTime + gameSegment.EndTime) / 2;

            float flyingTime = middleOfSegmentTime - _currentPlayTime;
            Unicorn.FixPosition(middleOfSegment, direction, flyingTime);
        }

        private void ResetSnailMode()
        {
            TimeController.SetTimeFactor(1);
        }

        private void ActivateSnailMode()
        {
            TimeController.SetTimeFactor(SnailTimeFactor);
        }

        /// <summary>
        /// Fractional level reached: the level's index within the universe plus the share of the
        /// level played, from its checkpoint midpoint to the next checkpoint midpoint or the world
        /// end, clamped to 0..1. Example: index 3, level from 40 s to 60 s, death at 55 s gives
        /// 3.75.
        /// </summary>
        private float ComputeScore()
        {
            Level level = _currentWorld.Levels[_indexOfCurrentLevel];

            int currentLevelIndex = GameModels.GetLevelIndexWithinUniverse(level);

            float startTime = GetLevelStartTime(level.Index);
            float endTime = GetLevelEndTime(level.Index);

            var progress = (_currentPlayTime - startTime) / (endTime - startTime);
            progress = Mathf.Clamp(progress, 0f, 1f);

            return currentLevelIndex + progress;
        }

        /// <summary>
        /// A level starts at its checkpoint's midpoint, which is also where SetupLevel puts the
        /// clock.
        /// </summary>
        private float GetLevelStartTime(int levelIndex)
        {
            GameSegment checkPointGameSegment = GetCheckPointGameSegment(levelIndex);
            return (checkPointGameSegment.StartTime + checkPointGameSegment.EndTime) / 2;
        }

        private float GetLevelEndTime(int levelIndex)
        {
            if (levelIndex == _currentWorld.Levels.Length - 1)
            {
                return _currentWorldEndTime;
            }

            return GetLevelStartTime(levelIndex + 1);
        }

        /// <summary>
        /// Prepares every segment that starts within five seconds of the clock, in order, along
        /// with its collectible; the cursor hands each segment over once until it is rewound.
        /// </summary>
        private void PrepareNextGameSegments()
        {
            while (ShouldPrepare(_gameSegments, _indexOfNextGameSegmentToPrepare))
            {
                PrepareGameSegment(_gameSegments[_indexOfNextGameSegmentToPrepare]);
                ApplicationGraph.GetInGameCollectibleController().PrepareOverboardForSegment(_gameSegments[_indexOfNextGameSegmentToPrepare], _currentWorld);
                _indexOfNextGameSegmentToPrepare++;
            }
        }

        private bool ShouldPrepare(List<GameSegment> gameSegments, int index)
        {
            if (index < 0 || index >= gameSegments.Count)
            {
                return false;
            }

            return gameSegments[index].StartTime <= _currentPlayTime + PrepareLookAheadTimeInSeconds;
        }

        /// <summary>
        /// Builds one segment's visuals and queues its tap action. A checkpoint segment is paired
        /// with the level after _indexOfLastPreparedLevel, and the counter stops at the last level
        /// so the closing checkpoint gets null. Example with 3 levels from level 0: the checkpoints
        /// get levels 0, 1, 2, then null.
        /// </summary>
        private void PrepareGameSegment(GameSegment gameSegment)
        {
            if (gameSegment.SegmentType == GameSegment.Type.CheckPoint)
            {
                Level nextLevel = _indexOfLastPreparedLevel + 1 < _currentWorld.Levels.Length
                   ? _currentWorld.Levels[_indexOfLastPreparedLevel + 1]
                   : null;
                ApplicationGraph.GetCheckPointController().PrepareGameSegment(gameSegment, _currentWorld, nextLevel);
                if (_indexOfLastPreparedLevel < _currentWorld.Levels.Length - 1)
                {
                    _indexOfLastPreparedLevel += 1;
                }
            }

            ApplicationGraph.GetPlatformController().PrepareGameSegment(gameSegment, _currentWorld.Levels[_indexOfCurrentLevel]);
            ApplicationGraph.GetIndicatorController().PrepareGameSegment(gameSegment);

            switch (gameSegment.UserAction)
            {
                case GameUtils.UserAction.TurnLeft:
                case GameUtils.UserAction.TurnRight:
                    GameUtils.Direction directionAfterAction =
                        GameUtils.GetDirectionAfterAction(gameSegment.Direction, gameSegment.UserAction);
                    _actionsToExecute.Add(
                        new ChangeDirectionAction(gameSegment, directionAfterAction, gameSegment.UserAction));
                    break;
                // A jump lasts as long as the following segment; a jump on the final segment
                // queues nothing.
                case GameUtils.UserAction.Jump:
                    GameSegment nextSegment = gameSegment.GetNextGameSegment();
                    if (nextSegment != null)
                    {
                        _actionsToExecute.Add(new JumpAction(gameSegment, nextSegment.EndTime - nextSegment.StartTime));
                    }
                    break;
                case GameUtils.UserAction.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void PrepareNextInGameFriendProgresses()
        {
            while (ShouldPrepare(_inGameFriendProgresses, _indexOfNextInGameFriendProgressToPrepare))
            {
                InGameFriendProgress inGameFriendProgress = _inGameFriendProgresses[_indexOfNextInGameFriendProgressToPrepare];
                ApplicationGraph.GetInGameFriendProgressController().PrepareInGameFriendProgressIndicator(
                    inGameFriendProgress, _currentWorld.Levels[_indexOfCurrentLevel]);
                _indexOfNextInGameFriendProgressToPrepare++;
            }
        }

        private bool ShouldPrepare(List<InGameFriendProgress> inGameFriendProgresses, int index)
        {
            if (index < 0 || index >= inGameFriendProgresses.Count)
            {
                return false;
            }

            return inGameFriendProgresses[index].Time <= _currentPlayTime + PrepareLookAheadTimeInSeconds;
        }

        /// <summary>
        /// Hands every note starting within 0.1 s of the clock to the music controller along with
        /// the current clock.
        /// </summary>
        private void ScheduleNextMidiNote()
        {
            while (ShouldScheduleNote(_musicNotes, _indexOfNextMusicNoteToSchedule))
            {
                MusicNoteMidiEvent musicNoteMidiEvent = _musicNotes[_indexOfNextMusicNoteToSchedule];
                MusicController.GetInstance().ScheduleMusicNoteMidiEvent(musicNoteMidiEvent, _currentPlayTime);
                _indexOfNextMusicNoteToSchedule++;
            }
        }

        private bool ShouldScheduleNote(List<MusicNoteMidiEvent> musicNotes, int index)
        {
            if (index < 0 || index >= musicNotes.Count)
            {
                return false;
            }

            return musicNotes[index].StartTime <= _currentPlayTime + ScheduleLookAheadTimeInSeconds;
        }

        private void ScheduleNextMidiPedal()
        {
            while (ShouldSchedulePedal(_musicPedals, _indexOfNextMusicPedalToSchedule))
            {
                MusicPedalMidiEvent musicPedalMidiEvent = _musicPedals[_indexOfNextMusicPedalToSchedule];
                MusicController.GetInstance().ScheduleMusicPedalMidiEvent(musicPedalMidiEvent, _currentPlayTime);
                _indexOfNextMusicPedalToSchedule++;
            }
        }

        private bool ShouldSchedulePedal(List<MusicPedalMidiEvent> musicPedal, int index)
        {
            if (index < 0 || index >= musicPedal.Count)
            {
                return false;
            }

            return musicPedal[index].StartTime <= _currentPlayTime + ScheduleLookAheadTimeInSeconds;
        }

        /// <summary>
        /// Places the run at the start checkpoint from the bundle: the segment cursor is left on
        /// that checkpoint so it is prepared again, the clock goes to its midpoint, and the note,
        /// pedal and friend cursors skip everything before that time. Throws when the world has
        /// fewer checkpoints than the index.
        /// </summary>
        private void SetupLevel(bool instantRotation = true)
        {
            // Only rotation about the vertical axis is allowed during play; PlayerLost lifts this.
            Unicorn.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

            int indexOfCheckpointToStart = _gameSceneBundle.GetStartLevelIndex();

            _indexOfNextGameSegmentToPrepare = 0;

            _indexOfNextMusicNoteToSchedule = 0;
            _indexOfNextMusicPedalToSchedule = 0;
            _indexOfLastPreparedLevel = indexOfCheckpointToStart - 1;

            int currentCheckpointIndex = 0;
            GameSegment levelGameSegment = null;
            foreach (GameSegment gameSegment in _gameSegments)
            {
                if (gameSegment.SegmentType == GameSegment.Type.CheckPoint)
                {
                    if (currentCheckpointIndex != indexOfCheckpointToStart)
                    {
                        currentCheckpointIndex++;
                    }
                    else
                    {
                        levelGameSegment = gameSegment;
                        break;
                    }
                }

                // Counts every segment before the target checkpoint; the break comes before the
                // increment, so the cursor ends on the checkpoint itself.
                _indexOfNextGameSegmentToPrepare++;
            }

            if (levelGameSegment == null)
            {
                throw new ArgumentException("Invalid checkPoint id: " + indexOfCheckpointToStart);
            }

            _currentPlayTime = (levelGameSegment.EndTime + levelGameSegment.StartTime) / 2;

            Vector3 middleOfGameSegment = Vector3.Lerp(levelGameSegment.StartPoint, levelGameSegment.EndPoint, 0.5f);
            PlayerMover player = Unicorn.GetPlayerMover();
            player.InitPosition(new Vector3(middleOfGameSegment.x, 2.5f, middleOfGameSegment.z));
            player.InitDirection(levelGameSegment.Direction);

            CameraControler cameraController = GameCamera.GetComponent<CameraControler>();
            cameraController.ResetCameraToPosition(new Vector3(middleOfGameSegment.x, 2.5f, middleOfGameSegment.z));
            if ( _currentWorld.Levels[indexOfCheckpointToStart].CameraMovementType == Level.CameraMovementTypeEnum.Reverse)
            {
                cameraController.MoveCameraToReversePosition(true, new Vector3(middleOfGameSegment.x, 2.5f, middleOfGameSegment.z));
            }

            _indexOfNextMusicNoteToSchedule = 0;
            foreach (MusicNoteMidiEvent musicNote in _musicNotes)
            {
                // Notes that start less than 0.00001 s before the clock are still scheduled rather
                // than skipped; the pedal loop below uses the same tolerance.
                if (musicNote.StartTime < _currentPlayTime - 0.00001f)
                {
                    _indexOfNextMusicNoteToSchedule++;
                }
                else
                {
                    break;
                }
            }

            _indexOfNextMusicPedalToSchedule = 0;
            foreach (var musicPedal in _musicPedals)
            {
                if (musicPedal.StartTime < _currentPlayTime-0.00001f)
                {
                    _indexOfNextMusicPedalToSchedule++;
                }
                else
                {
                    break;
                }
            }

            _indexOfNextInGameFriendProgressToPrepare = 0;
            foreach (InGameFriendProgress inGameFriendProgress in _inGameFriendProgresses)
            {
                if (inGameFriendProgress.Time < _currentPlayTime)
                {
                    _indexOfNextInGameFriendProgressToPrepare++;
                }
                else
                {
                    break;
                }
            }

            _indexOfCurrentLevel = indexOfCheckpointToStart;
            _currentPlayerSpeed = _currentWorld.Levels[_indexOfCurrentLevel].PlayerSpeed;
            // Marks the next checkpoint entry as the spawn checkpoint.
            _isEnteringFirstCheckpointOfGame = true;

            // The menu bar shows the saved best as both current and record; the in-game bar starts
            // from zero.
            float recordNumberOfPoints = UserManager.GetInstance().GetPointsEarned(_currentWorld.Levels[_indexOfCurrentLevel]);
            ScoreTopBarMenuUi.SetPointsEarned(recordNumberOfPoints);
            ScoreTopBarMenuUi.SetRecordPointsEarned(recordNumberOfPoints);
            ScoreTopBarGameUi.SetPointsEarned(0);
            ScoreTopBarGameUi.SetRecordPointsEarned(recordNumberOfPoints);
        }

        /// <summary>
        /// Reads the world the scene was opened with, then calls ConsumeWorldToLoad on the bundle.
        /// </summary>
        private World LoadCurrentWorld()
        {
            World world = _gameSceneBundle.GetWorldToLoad();

            _gameSceneBundle.ConsumeWorldToLoad();

            return world;
        }

        private TextAsset LoadMidiSongAsset()
        {
			return MainAssetBundleManager.instance.allMidiSongAsset[_currentWorld.ResourceName];
        }

        /// <summary>
        /// A world ends at its last segment's midpoint, just as levels start at checkpoint
        /// midpoints.
        /// </summary>
        private float ComputeEndTime(List<GameSegment> gameSegments)
        {
            GameSegment lastGameSegment = gameSegments.Last();
            return (lastGameSegment.EndTime + lastGameSegment.StartTime) / 2;
        }

        /// <summary>
        /// Replaces the segment, MIDI and friend data with the next world's, laid out to start
        /// WorldTransitionTimeInSeconds after the current clock and further along the last
        /// segment's direction, and rewinds every cursor to zero. With jump the player leaps across
        /// the gap while TransitionBetweenWorldsRoutine reskins and fades the sky; OnSkipUsed
        /// passes false to only rebuild the data.
        /// </summary>
        private void LoadNextWorld(World nextWorld, bool jump = true)
        {
            GameSegment lastGameSegment = _gameSegments.Last();
            GameUtils.Direction nextWorldDirection = lastGameSegment.Direction;

            //All actions are still there, so we need the latest GameSegments to calculate the first GameSegment of the next world.
            //i.e. We need to jump from the new world's level position at _currentPlayTime - 3;
            _currentPlayerSpeed = nextWorld.Levels[0].PlayerSpeed;

            // Example: last segment midpoint at z = 100, direction vector (0, 0, 1) and new speed
            // 8 put the new world's start at z = 100 + 3 × 8 = 124.
            Vector3 newWorldFirstSegmentStartPoint = Vector3.Lerp(lastGameSegment.StartPoint, lastGameSegment.EndPoint, 0.5f) +
                                       GameUtils.GetVectorFromDirection(nextWorldDirection) * WorldTransitionTimeInSeconds * _currentPlayerSpeed;

            //New level!
            _indexOfNextGameSegmentToPrepare = 0;

            _indexOfNextMusicNoteToSchedule = 0;
            _indexOfNextMusicPedalToSchedule = 0;

            _indexOfNextInGameFriendProgressToPrepare = 0;
            _indexOfLastPreparedLevel = -1;

            _indexOfCurrentLevel = 0;

            // Taps still queued for the old world are dropped; the queue refills as the new
            // segments are prepared.
            _actionsToExecute.Clear();

            World lastWorld = _currentWorld;
            _currentWorld = nextWorld;
            List< MidiEvent> midiEvents = null;
			//Need at least 3 seconds in advance.
			float nextWorldFirstSegmentStartTime = _currentPlayTime + WorldTransitionTimeInSeconds;
			if (_currentWorld.IsUserMusicWorld) {
				midiEvents = MidiEventParser.ParseMidiEvents (_currentWorld.LinkJSON, nextWorldFirstSegmentStartTime);
			} else {
				var songAsset = LoadMidiSongAsset();
				midiEvents = MidiEventParser.ParseMidiEvents(songAsset, nextWorldFirstSegmentStartTime);
			}

			_musicNotes = midiEvents.OfType<MusicNoteMidiEvent>().ToList();
            _musicPedals = midiEvents.OfType<MusicPedalMidiEvent>().ToList();

            _gameSegments = new GameSegment.Builder()
                .WithStartTime(nextWorldFirstSegmentStartTime)
                .WithStartPoint(newWorldFirstSegmentStartPoint)
                .Create(_currentWorld, midiEvents);

            _currentWorldEndTime = ComputeEndTime(_gameSegments);

            List<FacebookFriend> facebookFriends = UserManager.GetInstance().SocialModule.FacebookFriends;
            _inGameFriendProgresses = InGameFriendProgress.From(facebookFriends, _currentWorld, _gameSegments);
            ApplicationGraph.GetInGameCollectibleController().ComputeOverboardTime(_gameSegments, _currentWorld);

            if (jump)
            {
                StartCoroutine(TransitionBetweenWorldsRoutine(WorldTransitionTimeInSeconds, BlackSkyboxDurationInSeconds, lastWorld, nextWorld));
                Unicorn.GetPlayerMover().Jump(WorldTransitionTimeInSeconds);
            }
        }

        /// <summary>
        /// Maps the placement back to the number of snails to grant and shows the matching popup;
        /// the music player's audio is reset afterwards.
        /// </summary>
        private void OnRewardedVideoSuccess(string placementId) {
            LoadingScreen.SetActive(false);
        	SnailBonusRewarder snailBonusRewarder = SnailBonusRewarder.sharedInstance();
            snailBonusRewarder.onRewardingVideoDisplayed();
            if (placementId == AdsConstant.singleAsticornRewardVideoPlacement) {
                snailBonusRewarder.rewardSnails(1);
				PopUpWinSnailBonus.SetDisplayMode(PopUpWinSnailBonus.DisplayMode.RewardedSingleSnail);
				PopUpWinSnailBonus.Show();
			} else if (placementId == AdsConstant.doubleAsticornRewardVideoPlacement) {
                snailBonusRewarder.rewardSnails(2);
				PopUpWinSnailBonus.SetDisplayMode(PopUpWinSnailBonus.DisplayMode.RewardedDoubleSnail);
				PopUpWinSnailBonus.Show();
			}
            ApplicationGraph.GetMusicPlayer().resetAudio();
        }

        private void OnRewardedVideoFailure(string placementId) {
            LoadingScreen.SetActive(false);
			MNPopup snailPopup = new MNPopup("snail_error_title".translate(), "snail_error_message".translate());
			snailPopup.AddAction("OK", () => { return; });
			snailPopup.Show();
		}

        /// <summary>
        /// The loading screen is hidden as soon as the video begins, not only on success or
        /// failure.
        /// </summary>
        private void OnRewardVideoStart(string placementId) {
            LoadingScreen.SetActive(false);
        }

        private void OnSnailPopupDoubleRewardButtonClicked()
        {
            LoadingScreen.SetActive(true);
            ApplicationGraph.GetMediationManager().displayRewardVideoAd(AdsConstant.doubleAsticornRewardVideoPlacement, OnRewardedVideoSuccess, OnRewardedVideoFailure, OnRewardVideoStart);
		}

		/// <summary>
		/// Runs for duration seconds: fade the old sky to black while the announcement fades in,
		/// hold black, then fade to the new sky while the text fades out. Example: 3 s total with 2
		/// s of black gives fades at 0 to 0.5 s and 2.5 to 3 s. The new world's materials and
		/// colours are applied before the loop starts.
		/// </summary>
		private IEnumerator TransitionBetweenWorldsRoutine(float duration, float blackSkyboxDuration, World originWorld, World nextWorld)
        {
            float timer = 0f;
            float fadeDuration = (duration - blackSkyboxDuration) / 2;

            WorldSkinManager originWorldSkin = ApplicationGraph.GetWorldSkinManager().WorldSkinForWorldId(originWorld.Id);
            WorldSkinManager nextWorldSkin = ApplicationGraph.GetWorldSkinManager().WorldSkinForWorldId(nextWorld.Id);

            CameraControler cameraController = GameCamera.GetComponent<CameraControler>();

            ApplicationGraph.GetPlatformController().SetPlatformMaterial(nextWorldSkin.platformMaterial);
            ApplicationGraph.GetPlatformController().topPlatformColor = nextWorldSkin.topPlatformColor;
            ApplicationGraph.GetPlatformController().borderPlatformColor = nextWorldSkin.borderPlatformColor;
            ApplicationGraph.GetPlatformController().bottomPlatformColor = nextWorldSkin.bottomPlatformColor;

            ApplicationGraph.GetCheckPointController().SetCheckpointMaterialAndColors(nextWorldSkin.platformMaterial, nextWorldSkin.ingameLockedPlatformTintColor, nextWorldSkin.ingameUnlockedPlatformTintColor);
            ApplicationGraph.GetCheckPointController().topPlatformColor = nextWorldSkin.topPlatformColor;
            ApplicationGraph.GetCheckPointController().borderPlatformColor = nextWorldSkin.borderPlatformColor;
            ApplicationGraph.GetCheckPointController().bottomPlatformColor = nextWorldSkin.bottomPlatformColor;

            ApplicationGraph.GetIndicatorController().SetWorldParameters(nextWorldSkin.ingameUnlockedPlatformTintColor, nextWorldSkin.ingameLockedPlatformTintColor);

            ApplicationGraph.GetInGameFriendProgressController().Reset();
            ApplicationGraph.GetInGameCollectibleController().Reset();

            NextWorldParticleSystem.gameObject.SetActive(true);
            NextWorldParticleSystem.Play(false);

            NextWorldAnnouncementText.gameObject.SetActive(true);
            NextWorldAnnouncementText.GetComponent<Text>().color = ColorUtils.Clear;

            NextWorldNameText.gameObject.SetActive(true);
            NextWorldNameText.GetComponent<Text>().color = ColorUtils.Clear;
            NextWorldNameText.text = nextWorld.DisplayName;

            bool hasTriggerTuto = false;
            while (timer < duration)
            {
                if (timer < fadeDuration)
                {
                    float alphaPercentage = timer / fadeDuration;
                    cameraController.InitSkyboxColor(
                        Color.Lerp(originWorldSkin.ingameGradientTopColor, ColorUtils.Black, alphaPercentage),
                        Color.Lerp(originWorldSkin.ingameGradientBottomColor, ColorUtils.Black, alphaPercentage));
                    NextWorldAnnouncementText.GetComponent<Text>().color =
                        Color.Lerp(ColorUtils.Clear, ColorUtils.White, alphaPercentage);
                    NextWorldNameText.GetComponent<Text>().color =
                        Color.Lerp(ColorUtils.Clear, ColorUtils.White, alphaPercentage);
                }
                else if (timer < duration - fadeDuration)
                {
                    cameraController.InitSkyboxColor(ColorUtils.Black, ColorUtils.Black);
                }
                else
                {
                    // At the start of the last fade the tutorial manager is checked once; if it
                    // returns true the routine stops here, before the final colour and text
                    // restore below.
                    if (!hasTriggerTuto)
                    {
                        if (GameTutoManager.SyncWithEndOfWorld())
                        {
                            yield break;
                        }

                        hasTriggerTuto = true;
                    }

                    float alphaPercentage = (timer - (duration - fadeDuration)) / fadeDuration;
                    cameraController.InitSkyboxColor(
                        Color.Lerp(ColorUtils.Black, nextWorldSkin.ingameGradientTopColor, alphaPercentage),
                        Color.Lerp(ColorUtils.Black, nextWorldSkin.ingameGradientBottomColor, alphaPercentage));
                    NextWorldAnnouncementText.GetComponent<Text>().color =
                        Color.Lerp(ColorUtils.White, ColorUtils.Clear, alphaPercentage);
                    NextWorldNameText.GetComponent<Text>().color =
                        Color.Lerp(ColorUtils.White, ColorUtils.Clear, alphaPercentage);
                }
                yield return null;
                // The timer advances after the yield, so the first frame is drawn with timer 0.
                timer += Time.deltaTime;
            }

            cameraController.InitSkyboxColor(nextWorldSkin.ingameGradientTopColor, nextWorldSkin.ingameGradientBottomColor);
            NextWorldAnnouncementText.gameObject.SetActive(false);
            NextWorldAnnouncementText.GetComponent<Text>().color = ColorUtils.White;
            NextWorldNameText.gameObject.SetActive(false);
            NextWorldNameText.GetComponent<Text>().color = ColorUtils.White;
            NextWorldParticleSystem.Stop(false);
        }

        /// <summary>
        /// In the tutorial universe the tutorial canvas replaces MenuUICanvas and its animator for
        /// the rest of this controller's life and takes over the old canvas's visibility; the
        /// slides show only on the first level of the first tutorial world before they have been
        /// seen. Elsewhere the normal menu is shown and the skip label set.
        /// </summary>
        private void SetupMenuUi()
        {
            if (_currentWorld.UniverseId.Equals("TUTORIAL_UNIVERSE"))
            {
                MenuUiCamera.SetActive(MenuUICanvas.activeSelf);
                MenuTutoUICanvas.SetActive(MenuUICanvas.activeSelf);
                MenuUICanvas.SetActive(false);

                MenuUICanvas = MenuTutoUICanvas;
                MenuUICanvasAnimator = MenuTutoUICanvasAnimator;

                if (_currentWorld.Id.Equals(GameModels.TutorialUniverse.Worlds[0].Id) && _indexOfCurrentLevel == 0 && !_gameSceneBundle._hasSeenTutorialSlides)
                {
                    MenuTutoUiSlider.SetActive(true);
                }
                else
                {
                    MenuTutoUiSlider.SetActive(false);
                }
            }
            else {
                MenuUiCamera.SetActive(true);
                MenuTutoUICanvas.SetActive(false);
                MenuUICanvas.SetActive(true);
                IngameUICanvas.SetActive(false);
                SkipButtonText.text = string.Format(("ingame_skip_level_button").translate(), GameModels.GetLevelIndexWithinUniverse(_currentWorld.Levels[_indexOfCurrentLevel]) + 2);
            }
        }

        /// <summary>
        /// Both score bars show the level's index within the universe, not within the world.
        /// </summary>
        private void SyncUiLevel()
        {
            Level level = _currentWorld.Levels[_indexOfCurrentLevel];

            int currentLevelIndex = GameModels.GetLevelIndexWithinUniverse(level);
            ScoreTopBarGameUi.SetCurrentLevel(currentLevelIndex);
            ScoreTopBarMenuUi.SetCurrentLevel(currentLevelIndex);
        }

        /// <summary>
        /// Due when the head action's segment ends within 0.01 s or has already ended.
        /// </summary>
        private bool ShouldDoGodModeClickOnGlobalButton()
        {
            return _actionsToExecute.Count > 0 &&
                   (_actionsToExecute[0].GameSegment.EndTime - _currentPlayTime < 0.01f
                   || _actionsToExecute[0].GameSegment.EndTime < _currentPlayTime);
        }

        private IEnumerator CreateDeathInterstitialTimeoutRoutine()
        {
            yield return new WaitForSeconds(DeathInterstitialTimeout);
            LoadingScreen.SetActive(false);
        }

        /// <summary>
        /// A caught collectible's id is passed to the popup manager as an unlocked universe.
        /// </summary>
        private void OnCollectibleCatched(string id) {
            EndGamePopupManager.OnUniverseUnlocked(id);
        }
    }
}
