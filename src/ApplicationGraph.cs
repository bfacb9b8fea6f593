/*
 * Keeps one persistent instance of itself that gives the rest of the game static access to core
 * managers assigned in the inspector. Awake keeps the first instance, destroys later copies, marks
 * it to survive scene loads and runs Init. Init creates the advertising-id provider, adds an audio
 * listener, starts EndSdk and sets the frame rate. It then checks most assigned components for
 * null and activates their GameObjects in a fixed order, and decides whether the device is
 * low-end. Start follows with Facebook setup and the application start event. The static GetX
 * accessors and IsLowEndDevice all read through Get, so they throw until an instance has run
 * Awake.
 */
using System;
using CAdvertisingId;
using FendaVex;
using FendaVex.Hoverboard;
using CQualityConfig;
using End;
using Facebook;
using Facebook.Unity;
using Gravity;
using InApp;
using Ltv;
using SocialPackage.Stats;
using FenroVioAds;
using User;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.GameCenter;

public class ApplicationGraph : MonoBehaviour
{
    /// <summary>
    /// Like most component fields below, assigned in the inspector; Init throws ArgumentException
    /// if it is null, activates its GameObject and hands it to UserManager as the social module.
    /// </summary>
    public UserSocialModule UserSocialModule;
    
    public InAppManager InAppManager;

    public PlatformController PlatformController;

    public Checkpoint.CheckPointController CheckPointController;

    public IndicatorController IndicatorController;

    public InGameFriendProgressController InGameFriendProgressController;

    public FendaVex.Hoverboard.InGameOverboardController InGameOverboardController;

    public Skins.SkinSelector SkinSelector;

    public AllWorldSkinManager AllWorldSkinManager;

    public GravityController GravityController;

    public ConsumablesManager ConsumablesManager;

    public MusicPlayer MusicPlayer;

    public StatsManager StatsManager;

    public GameCenterManager GameCenterManager;

    public LtvEventSender LtvEventSender;

    public AdManager AdManager;

    public GlobalInputController GlobalInputController;

    /// <summary>
    /// Exposed as GetMediationManager; Init throws if it is unassigned.
    /// </summary>
    public ObdeRexManager MediationManager;

    public UniverseManager UniverseManager;

    public GameSceneBundle GameSceneBundle;

    public EventSystem EventSystem;

    public LocalNotificationManager LocalNotificationManager;

    public QualityConfigSelector QualityConfigSelector;

    /// <summary>
    /// Set by the first ApplicationGraph to run Awake; being static, it stays reachable across
    /// scene loads.
    /// </summary>
    private static ApplicationGraph _sInstance;

    /// <summary>
    /// Created at the start of Init, so it is null only if Init has not run yet.
    /// </summary>
    private IAdvertisingIdProvider _advertisingIdProvider;

    /// <summary>
    /// Computed in Init from the system and graphics memory sizes; it stays false if Init throws
    /// before reaching that step.
    /// </summary>
    private bool _lowEndDevice;

    /// <summary>
    /// Returns the application graph.
    /// </summary>
    /// <returns>The application graph.</returns>
    public static ApplicationGraph Get()
	{
		// Reached when a script calls an accessor before this component's Awake, for example from
		// an Awake that Unity happens to run earlier.
		if (_sInstance == null)
		{
			throw new Exception("Application graph not instanciated. The application graph behaviour must be attached to a game object of the very first scene of the app.");
		}

		return _sInstance;
	}

    /// <summary>
    /// Lets callers test for the instance without triggering the exception thrown by Get.
    /// </summary>
    public static bool Exists()
    {
        return (_sInstance != null);
    }

    public static IAdvertisingIdProvider GetAdvertisingIdProvider()
    {
        return Get()._advertisingIdProvider;
    }

    public static InAppManager GetInAppManager()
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

    /// <summary>
    /// Returns the InGameOverboardController field despite the accessor's name.
    /// </summary>
    public static FendaVex.Hoverboard.InGameOverboardController GetInGameCollectibleController()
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

    public static GravityController GetGravityController()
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

    public static StatsManager GetStatsManager()
    {
        return Get().StatsManager;
    }

    public static GameCenterManager GetGameCenterManager()
    {
        return Get().GameCenterManager;
    }

    public static LtvEventSender GetLtvEventSender()
    {
        return Get().LtvEventSender;
    }

    public static AdManager GetAdManager()
    {
        return Get().AdManager;
    }

    public static ObdeRexManager GetMediationManager()
    {
        return Get().MediationManager;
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

    public static QualityConfigSelector GetQualityConfigSelector()
    {
        return Get().QualityConfigSelector;
    }

    public static LocalNotificationManager GetLocalNotificationManager()
    {
        return Get().LocalNotificationManager;
    }

    /// <summary>
    /// Only meaningful after Init has reached the low-end check; if Init threw earlier, this
    /// reports false.
    /// </summary>
    public static bool IsLowEndDevice()
    {
        return Get()._lowEndDevice;
    }

    private void Awake()
    {
        // The first instance wins; a second ApplicationGraph, for example from reloading the first
        // scene, destroys its own GameObject and returns before Init, so initialization runs once.
        if (_sInstance == null)
        {
            _sInstance = this;
        }
        else if (_sInstance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Keeps the object across scene loads so the static reference and the added AudioListener
        // stay valid.
        DontDestroyOnLoad(this);

        Init();
    }

    private void Start()
    {
        // Initializes Facebook only when the SDK reports it is not yet initialized, so a second
        // initialization is avoided.
        if (!FB.IsInitialized)
        {
            FacebookManager.sharedInstance().initialize();
        }

        // Start runs after Awake, so by now Init has checked LtvEventSender and activated its
        // GameObject.
        GetLtvEventSender().SendApplicationStartEvent();
    }

    /// <summary>
    /// Instanciate required components
    /// </summary>
    private void Init()
    {
        _advertisingIdProvider = AdvertisingIdUtils.CreateAdvertisingIdProvider();
        // The listener lives on this persistent object, so audio keeps a listener in every scene.
        gameObject.AddComponent<AudioListener>();

        InitEndSdk();

        // GetTargetFrameRate returns 50; the value is written only when it differs. A low-end
        // device later lowers it to 35.
        int targetFrameRate = GetTargetFrameRate();
        if (Application.targetFrameRate != targetFrameRate)
        {
            Application.targetFrameRate = targetFrameRate;
        }

        if (!End.EndSdk.ShouldRegisterToNotification())
        {
            End.EndSdk.HandleReceivedRemoteNotification();
        }

        // Each block below follows one pattern: a null field throws ArgumentException, which
        // aborts Init. The later components stay inactive, and the notification and low-end steps
        // do not run. Awake has already stored _sInstance, so Get still returns this partly
        // initialized graph.
        if (EventSystem == null)
        {
            throw new ArgumentException("An event system must be provided to the application graph");
        }
        // Activating an inactive GameObject runs its components' Awake and OnEnable right away, so
        // the order of these blocks is the order in which those components start.
        EventSystem.gameObject.SetActive(true);

        if (UserSocialModule == null)
        {
            throw new ArgumentException("A user social module must be provided to the application graph");
        }
        UserSocialModule.gameObject.SetActive(true);
        // Set only after the module's GameObject is active, so UserManager receives a component
        // that has already run Awake.
        UserManager.GetInstance().SocialModule = this.UserSocialModule;

        if (InAppManager == null)
        {
            throw new ArgumentException("An in-app manager must be provided to the application graph");
        }
        InAppManager.gameObject.SetActive(true);

        if (UniverseManager == null)
        {
            throw new ArgumentException("An UniverseManager must be provided to the application graph");
        }
        UniverseManager.gameObject.SetActive(true);

        if (PlatformController == null)
        {
            throw new ArgumentException("A platform controller must be provided to the appliation graph");
        }
        PlatformController.gameObject.SetActive(true);

        if (CheckPointController == null)
        {
            throw new ArgumentException("A checkpoint controller must be provided to the appliation graph");
        }
        CheckPointController.gameObject.SetActive(true);

        if (IndicatorController == null)
        {
            throw new ArgumentException("An indicator controller must be provided to the appliation graph");
        }
        IndicatorController.gameObject.SetActive(true);

        if (InGameFriendProgressController == null)
        {
            throw new ArgumentException("An InGameFriendProgressController must be provided to the appliation graph");
        }
        InGameFriendProgressController.gameObject.SetActive(true);

        if (InGameOverboardController == null)
        {
            throw new ArgumentException("An InGameOverboardController must be provided to the appliation graph");
        }
        InGameOverboardController.gameObject.SetActive(true);

        if (SkinSelector == null)
        {
            throw new ArgumentException("A skin selector must be provided to the application graph");
        }
        SkinSelector.gameObject.SetActive(true);

        if (AllWorldSkinManager == null)
        {
            throw new ArgumentException("An all world skin manager must be provided to the application graph");
        }
        AllWorldSkinManager.gameObject.SetActive(true);

        if (GravityController == null)
        {
            throw new ArgumentException("A gravity controller must be provided to the application graph");
        }
        GravityController.gameObject.SetActive(true);

        if (ConsumablesManager == null)
        {
            throw new ArgumentException("A consumables manager must be provided to the application graph");
        }
        ConsumablesManager.gameObject.SetActive(true);

        if (MusicPlayer == null)
        {
            throw new ArgumentException("A music player must be provided to the application graph");
        }
        MusicPlayer.gameObject.SetActive(true);

        if (StatsManager == null)
        {
            throw new ArgumentException("A stats manager must be provided to the application graph");
        }
        StatsManager.gameObject.SetActive(true);

        if (GameCenterManager == null)
        {
            throw new ArgumentException("A game center manager must be provided to the application graph");
        }
        GameCenterManager.gameObject.SetActive(true);

        if (LtvEventSender == null)
        {
            throw new ArgumentException("An ltv event sender must be provided to the application graph");
        }
        LtvEventSender.gameObject.SetActive(true);

        if (AdManager == null)
        {
            throw new ArgumentException("An AdManager must be provided to the application graph");
        }
        AdManager.gameObject.SetActive(true);

        if (GlobalInputController == null)
        {
            throw new ArgumentException("A global input controller must be provided to the application graph");
        }
        GlobalInputController.gameObject.SetActive(true);

        if (MediationManager == null)
        {
            throw new ArgumentException("An MediationManager must be provided to the application graph");
        }
        MediationManager.gameObject.SetActive(true);
        
        if (GameSceneBundle == null)
        {
            throw new ArgumentException("A game scene bundle must be provided to the application graph");
        }
        GameSceneBundle.gameObject.SetActive(true);


        LocalNotificationManager.ScheduleApplicationLaunch();

        // Sizes are in megabytes. 768 MB of RAM is low-end. 2048 MB of RAM with 256 MB of graphics
        // memory is also low-end, because the graphics test uses <=. 2048 MB with 512 MB is not.
        _lowEndDevice = SystemInfo.systemMemorySize < 1000 || SystemInfo.graphicsMemorySize <= 256;
        if (_lowEndDevice)
        {
            Debug.LogError(" --- Low End device mode detected --- ");
            // Overrides the 50 set earlier in Init.
            Application.targetFrameRate = 35;
        }

        // Checked after the low-end decision, so when this selector is activated it can already
        // read IsLowEndDevice.
        if (QualityConfigSelector == null)
        {
            throw new ArgumentException("A quality config selector must be provided to the application graph");
        }
        QualityConfigSelector.gameObject.SetActive(true);
    }

    private void InitEndSdk()
    {
        string App_id = "YOUR_END_APP_ID";
        string Abtest_id = "YOUR_END_ABTEST_ID";
        string App_section = "com.brarotia.taptapmusic";

        // Passes this behaviour as the host together with the three identifier strings.
        EndSdk.Initialize(this, App_id, Abtest_id, App_section, false);
    }

    private int GetTargetFrameRate()
    {
        return 50;
    }

    /// <summary>
    /// Returns a boolean indicating if particles should be optmized or not.
    /// </summary>
    public bool OptimizeParticles()
    {
        return true;
    }
}
