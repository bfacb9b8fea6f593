/*
 * Holds the app's long-lived controllers as one scene-wide singleton and hands them out through
 * static getters. Awake keeps the first instance, destroys later copies of this component and
 * marks the survivor to persist across scene loads. Init then sets up the advertising id provider,
 * the End SDK, the frame rate and notifications, checks that each assigned controller is present
 * and switches its game object on. Each getter goes through Get, so calling one before the first
 * Awake has run throws. Start starts Facebook if needed and sends the application start event.
 */
using UnityEngine;
using User;
using FendaVex;
using Facebook;
using Facebook.Unity;
using CAdvertisingId;
using CQualityConfig;

namespace FenroVioApplication
{
    public class ApplicationGraph : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake and never cleared in this class; read by Get and Exists.
        /// </summary>
        private static ApplicationGraph _sInstance = null;


        public UserSocialModule UserSocialModule;
        public InApp.InAppManager InAppManager;
        public PlatformController PlatformController;
        public Checkpoint.CheckPointController CheckPointController;
        public IndicatorController IndicatorController;
        public InGameFriendProgressController InGameFriendProgressController;
        public InGameOverboardController InGameOverboardController;
        public Skins.SkinSelector SkinSelector;
        public AllWorldSkinManager AllWorldSkinManager;
        public Gravity.GravityController GravityController;
        public ConsumablesManager ConsumablesManager;
        public MusicPlayer MusicPlayer;
        public SocialPackage.Stats.StatsManager StatsManager;
        public GameCenterManager GameCenterManager;
        public Ltv.LtvEventSender LtvEventSender;
        public FenroVioAds.AdManager AdManager;

        public GlobalInputController GlobalInputController;

        public UniverseManager UniverseManager;
        public GameSceneBundle GameSceneBundle;
        public UnityEngine.EventSystems.EventSystem EventSystem;
        public LocalNotificationManager LocalNotificationManager;
        
        public QualityConfigSelector QualityConfigSelector;

        /// <summary>
        /// Created in Init and returned by GetAdvertisingIdProvider.
        /// </summary>
        private IAdvertisingIdProvider _advertisingIdProvider;
        /// <summary>
        /// False until Init reaches the memory check; read through IsLowEndDevice.
        /// </summary>
        private bool _lowEndDevice;

        public static ApplicationGraph Get()
        {
            // Throwing here instead of returning null makes a graph missing from the first scene
            // fail at the first lookup.
            if (_sInstance == null)
            {
                throw new System.Exception("Application graph not instanciated. The application graph behaviour must be attached to a game object of the very first scene of the app.");
            }

            return _sInstance;
        }

        /// <summary>
        /// Lets callers test for the graph without the exception Get throws.
        /// </summary>
        public static bool Exists()
        {
            return _sInstance != null;
        }

        public static IAdvertisingIdProvider GetAdvertisingIdProvider()
        {
            return Get()._advertisingIdProvider;
        }

        public static InApp.InAppManager GetInAppManager()
        {
            return Get().InAppManager;
        }

        public static PlatformController GetPlatformController()
        {
            return Get().PlatformController;
        }

        public static Checkpoint.CheckPointController GetCheckPointController()
        {
            return Get().CheckPointController;
        }

        public static IndicatorController GetIndicatorController()
        {
            return Get().IndicatorController;
        }

        public static InGameFriendProgressController GetInGameFriendProgressController()
        {
            return Get().InGameFriendProgressController;
        }
        
        public static InGameOverboardController GetInGameOverboardController()
        {
            return Get().InGameOverboardController;
        }

        public static Skins.SkinSelector GetSkinSelector()
        {
            return Get().SkinSelector;
        }

        public static AllWorldSkinManager GetWorldSkinManager()
        {
            return Get().AllWorldSkinManager;
        }

        public static Gravity.GravityController GetGravityController()
        {
            return Get().GravityController;
        }

        public static ConsumablesManager GetConsumablesManager()
        {
            return Get().ConsumablesManager;
        }

        public static MusicPlayer GetMusicPlayer()
        {
            return Get().MusicPlayer;
        }

        public static SocialPackage.Stats.StatsManager GetStatsManager()
        {
            return Get().StatsManager;
        }

        public static GameCenterManager GetGameCenterManager()
        {
            return Get().GameCenterManager;
        }

        public static Ltv.LtvEventSender GetLtvEventSender()
        {
            return Get().LtvEventSender;
        }

        public static FenroVioAds.AdManager GetAdManager()
        {
            return Get().AdManager;
        }

        public static GlobalInputController GetGlobalInputController()
        {
            return Get().GlobalInputController;
        }

        public static UniverseManager GetUniverseManager()
        {
            return Get().UniverseManager;
        }

        public static GameSceneBundle GetGameSceneBundle()
        {
            return Get().GameSceneBundle;
        }
        
        public static QualityConfigSelector GetQualityConfigSelector () {
            return Get().QualityConfigSelector;
        }

        public static LocalNotificationManager GetLocalNotificationManager()
        {
            return Get().LocalNotificationManager;
        }

        public static bool IsLowEndDevice () {
            return Get()._lowEndDevice;
        }

        /// <summary>
        /// Destroy(this) removes only this component from a duplicate, leaving the rest of its game
        /// object in place.
        /// </summary>
        void Awake()
        {
            if (_sInstance == null)
            {
                _sInstance = this;
            } else if (_sInstance != this)
            {
                GameObject.Destroy(this);
                return;
            }

            // Passing the component applies to its game object, so the graph and its children
            // survive scene changes.
            GameObject.DontDestroyOnLoad(this);

            // Init runs only for the kept instance, since a duplicate returns above.
            this.Init();
        }
		
		/// <summary>
		/// Unity calls Start after Awake, so Init has already set up the graph before the start
		/// event is sent.
		/// </summary>
		void Start ()
		{
			// Starts the Facebook SDK only when it reports itself not yet initialized.
			if (!FB.IsInitialized) {
				FacebookManager.sharedInstance().initialize();
			}

			GetLtvEventSender ().SendApplicationStartEvent ();	
		}

        void Init()
        {
            _advertisingIdProvider = AdvertisingIdUtils.CreateAdvertisingIdProvider();

            // The listener lives on the graph's object, which persists across scene loads.
            gameObject.AddComponent<AudioListener>();

            this.InitEndSdk();
            // The rate changes only when it differs from the current one; a low-end device later
            // overrides it with 30.
            var targetFPS = GetTargetFrameRate();
            if (UnityEngine.Application.targetFrameRate != targetFPS)
            {
                UnityEngine.Application.targetFrameRate = targetFPS;
            }

            // When the End SDK reports it needs no notification registration, a received remote
            // notification is handled now.
            if (!End.EndSdk.ShouldRegisterToNotification())
            {
                End.EndSdk.HandleReceivedRemoteNotification();
            }

            // Each required reference below is checked and its game object switched on in this
            // order, so objects left inactive in the scene wake in this order. A missing one
            // throws ArgumentException and leaves the later ones as they were.
            if (EventSystem == null)
            {
                throw new System.ArgumentException("An event system must be provided to the application graph");
            }
            EventSystem.gameObject.SetActive(true);

            if (UserSocialModule == null)
            {
                throw new System.ArgumentException("A user social module must be provided to the application graph");
            }
            UserSocialModule.gameObject.SetActive(true);
            // Also hands the social module to the user manager singleton so the user layer uses
            // this instance.
            UserManager.GetInstance().SocialModule = this.UserSocialModule;

            if (InAppManager == null)
            {
                throw new System.ArgumentException("An in-app manager must be provided to the application graph");
            }
            InAppManager.gameObject.SetActive(true);

            if (UniverseManager == null)
            {
                throw new System.ArgumentException("An UniverseManager must be provided to the application graph");
            }
            UniverseManager.gameObject.SetActive(true);

            if (PlatformController == null)
            {
                throw new System.ArgumentException("A platform controller must be provided to the appliation graph");
            }
            PlatformController.gameObject.SetActive(true);

            if (CheckPointController == null)
            {
                throw new System.ArgumentException("A checkpoint controller must be provided to the appliation graph");
            }
            CheckPointController.gameObject.SetActive(true);


            if (IndicatorController == null)
            {
                throw new System.ArgumentException("An indicator controller must be provided to the appliation graph");
            }
            IndicatorController.gameObject.SetActive(true);

            if (InGameFriendProgressController == null)
            {
                throw new System.ArgumentException("An InGameFriendProgressController must be provided to the appliation graph");
            }
            InGameFriendProgressController.gameObject.SetActive(true);
            
            if (InGameOverboardController == null)
            {
                throw new System.ArgumentException("An InGameOverboardController must be provided to the appliation graph");
            }
            InGameOverboardController.gameObject.SetActive(true);

            if (SkinSelector == null)
            {
                throw new System.ArgumentException("A skin selector must be provided to the application graph");
            }
            SkinSelector.gameObject.SetActive(true);

            if (AllWorldSkinManager == null)
            {
                throw new System.ArgumentException("An all world skin manager must be provided to the application graph");
            }
            AllWorldSkinManager.gameObject.SetActive(true);

            if (GravityController == null)
            {
                throw new System.ArgumentException("A gravity controller must be provided to the application graph");
            }
            GravityController.gameObject.SetActive(true);


            if (ConsumablesManager == null)
            {
                throw new System.ArgumentException("A consumables manager must be provided to the application graph");
            }
            ConsumablesManager.gameObject.SetActive(true);

            if (MusicPlayer == null)
            {
                throw new System.ArgumentException("A music player must be provided to the application graph");
            }
            MusicPlayer.gameObject.SetActive(true);

            if (StatsManager == null)
            {
                throw new System.ArgumentException("A stats manager must be provided to the application graph");
            }
            StatsManager.gameObject.SetActive(true);

            if (GameCenterManager == null)
            {
                throw new System.ArgumentException("A game center manager must be provided to the application graph");
            }
            GameCenterManager.gameObject.SetActive(true);

            if (LtvEventSender == null)
            {
                throw new System.ArgumentException("An ltv event sender must be provided to the application graph");
            }
            LtvEventSender.gameObject.SetActive(true);

            if (AdManager == null)
            {
                throw new System.ArgumentException("An AdManager must be provided to the application graph");
            }
            AdManager.gameObject.SetActive(true);

            if (GlobalInputController == null)
            {
                throw new System.ArgumentException("A global input controller must be provided to the application graph");
            }
            GlobalInputController.gameObject.SetActive(true);

            if (GameSceneBundle == null)
            {
                throw new System.ArgumentException("A game scene bundle must be provided to the application graph");
            }
			GameSceneBundle.gameObject.SetActive(true);

            // Schedules the launch notification after the controllers above have been switched on.
            LocalNotificationManager.ScheduleApplicationLaunch();

            //Detect low end devices
            _lowEndDevice = SystemInfo.systemMemorySize < 1000 || SystemInfo.graphicsMemorySize <= 256;
            // Unity reports both sizes in megabytes: for example 3000 MB of RAM with 256 MB of
            // graphics memory counts as low end, since the graphics test uses <=, and 999 MB of
            // RAM counts on its own.
            if (_lowEndDevice) {
                Debug.LogError (" --- Low End device mode detected --- ");
                // Overrides the 50 frames per second set earlier in Init.
                Application.targetFrameRate = 30;
                // Switches to the lowest quality level; true also applies the expensive changes
                // such as anti-aliasing.
                UnityEngine.QualitySettings.SetQualityLevel(0, true);
            }

            // Checked and switched on last, after any low-end quality change above.
            if (QualityConfigSelector == null) {
                throw new System.ArgumentException("A quality config selector must be provided to the application graph");
            }
            QualityConfigSelector.gameObject.SetActive (true);
        }

        /// <summary>
        /// Called from Init before the notification step, which queries the End SDK.
        /// </summary>
        void InitEndSdk()
        {
            End.EndSdk.Initialize(this, "YOUR_END_SDK_APP_ID", "YOUR_END_SDK_APP_SECRET", "com.example.rhythmgame", false);
        }

        /// <summary>
        /// Fixed at 50; Init applies it before the low-end check can lower it to 30.
        /// </summary>
        int GetTargetFrameRate()
        {
            return 50;
        }

        /// <summary>
        /// Always true; as an instance method, callers need the graph itself, not the static
        /// getters.
        /// </summary>
        public bool OptimizeParticles()
        {
            return true;
        }
    }
}
