/*
 * Routes interstitial and rewarded ad requests through an ordered list of advertisers taken from a
 * remotely fetched config. When no advertiser in that list can serve, it falls back to
 * ApplicationGraph.GetAdManager(). Awake keeps a single instance, adds the advertiser managers as
 * components, makes itself their eventDelegate, and starts a coroutine that polls ObdeRexQuery
 * until a config arrives; until then the default config is used. Preparing walks a placement's
 * advertisers in order through chained callbacks and records a per-placement loading state, so
 * repeated prepare calls don't restart work. Events from the managers and from the fallback are
 * forwarded to ObdeRexQuery with the config's mediation id and the placement's rule id.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenroVioAds;

public class ObdeRexManager : MonoBehaviour, BRAROTIAAdvertiserManagerEventDelegate
{
    /// <summary>
    /// Set by the first instance to wake. Later instances remove themselves.
    /// </summary>
    public static ObdeRexManager instance;

    /// <summary>
    /// A loading entry blocks further prepare calls. A loaded entry is checked again against real
    /// readiness before it is trusted.
    /// </summary>
    private enum ObdeRexPlacementLoadingStates
    {
        notLoaded,
        loading,
        loaded,
    }

    public ObdeRexQuery mediationQuery;

    /// <summary>
    /// Starts as the default config and is replaced by the first non-null fetched config. All
    /// placement and rule lookups read from it.
    /// </summary>
    public ObdeRexConfig currentConfig;

    private BRAROTIAVungleAdsManager vungleAdsManager;

    private BRAROTIAUnityAdsManager unityAdsManager;

    private BRAROTIAAppLovinAdsManager appLovinAdsManager;

    /// <summary>
    /// Used only for lookup by advertiserId. Priority comes from the order of advertisers in each
    /// config placement, not from this list.
    /// </summary>
    public List<BRAROTIAAdvertiserManager> allAdvertiserManagers;

    private bool hasFetchConfig = false;

    /// <summary>
    /// Seconds between fetch attempts.
    /// </summary>
    private float fetchMediationConfigTimeToRetry = 15f;

    /// <summary>
    /// Holds keys only for ObdeRexConstants.AllMediationPlacements. prepareInterstitialAd reads it
    /// through the indexer, which throws KeyNotFoundException for any other id.
    /// </summary>
    private Dictionary<string, ObdeRexPlacementLoadingStates> placementsLoadingStates = new Dictionary<string, ObdeRexPlacementLoadingStates>();

    void Awake()
    {
        // A duplicate removes its own component and returns before initialize, so it never adds
        // advertiser components or starts a fetch.
        if (instance == null) {
            instance = this;
        } else {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this);
        this.initialize();
    }

    void initialize()
    {
        // Fills every known placement first, because prepareInterstitialAd reads these entries
        // without checking that they exist.
        foreach (string placementId in ObdeRexConstants.AllMediationPlacements) {
            this.placementsLoadingStates[placementId] = ObdeRexPlacementLoadingStates.notLoaded;
        }
        this.mediationQuery = this.gameObject.AddComponent<ObdeRexQuery>();
        this.currentConfig = ObdeRexConfig.getDefaultConfig();
        this.vungleAdsManager = this.gameObject.AddComponent<BRAROTIAVungleAdsManager>();
        // Only two of the three managers get initialize calls with an app id and their placement
        // ids.
        this.vungleAdsManager.initialize(AdsConstant.vungleAppID, AdsConstant.VunglePlacement.Values.ToArray());
        this.unityAdsManager = this.gameObject.AddComponent<BRAROTIAUnityAdsManager>();
        this.appLovinAdsManager = this.gameObject.AddComponent<BRAROTIAAppLovinAdsManager>();
        this.appLovinAdsManager.initialize(AdsConstant.AppLovinSDKKey, AdsConstant.AppLovinPlacement.Values.ToArray());
        this.allAdvertiserManagers = new List<BRAROTIAAdvertiserManager>();
        this.allAdvertiserManagers.Add(this.vungleAdsManager);
        this.allAdvertiserManagers.Add(this.unityAdsManager);
        this.allAdvertiserManagers.Add(this.appLovinAdsManager);
        // From here on, every manager event reaches this object's sendMediationEvent.
        foreach (BRAROTIAAdvertiserManager adManager in this.allAdvertiserManagers) {
            adManager.eventDelegate = this;
        }
        // Started last, so the managers and the default config are in place before a fetched
        // config can replace it.
        this.StartCoroutine(this.fetchMediationConfig());
    }

    IEnumerator fetchMediationConfig()
    {
        // The callback is null only when the network is unreachable. Then nothing changes and the
        // loop tries again 15 s later. An HTTP or parse failure returns the default config, which
        // ends the loop. If a response takes longer than 15 s, a second request is sent.
        while (!this.hasFetchConfig) {
            this.mediationQuery.fetchObdeRexConfig(delegate(ObdeRexConfig config) {
                if (config != null) {
                    this.hasFetchConfig = true;
                    this.currentConfig = config;
                    // An empty placement list is reported once, when the config is accepted.
                    if (this.currentConfig.placements.Count == 0) {
                        this.sendEmptyMediationEvent();
                    }
                }
            });
            yield return new WaitForSeconds(this.fetchMediationConfigTimeToRetry);
        }
    }

    /// <summary>
    /// Linear search by placement id. Returns null when the config does not list the placement.
    /// </summary>
    ObdeRexPlacement mediationPlacementForPlacementId(string placementId)
    {
        List<ObdeRexPlacement> allPlacements = this.currentConfig.placements;
        foreach (ObdeRexPlacement mediationPlacement in allPlacements) {
            if (mediationPlacement.placement_id.Equals(placementId)) {
                return mediationPlacement;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an advertiser id the config names but no manager handles. Callers skip that
    /// advertiser and report it as unknown.
    /// </summary>
    BRAROTIAAdvertiserManager advertiserManagerForAdvertiserId(string advertiserId)
    {
        foreach (BRAROTIAAdvertiserManager adManager in this.allAdvertiserManagers) {
            if (adManager.advertiserId.Equals(advertiserId)) {
                return adManager;
            }
        }
        return null;
    }

    public void disableInterstitial()
    {
        // Only displayInterstitial reads this flag. Rewarded ads ignore it.
        AdManager.instance.inhibitInterstitials = true;
    }

    public void allowInterstitial()
    {
        AdManager.instance.inhibitInterstitials = false;
    }

    /// <summary>
    /// A loaded state can go stale if the ad expires or is shown elsewhere, so this asks each
    /// listed advertiser, in order, whether one is ready now.
    /// </summary>
    bool validateLoadedState(string placementId)
    {
        ObdeRexPlacement mediationPlacement = this.mediationPlacementForPlacementId(placementId);
        if (mediationPlacement == null) {
            return false;
        }
        for (int i = 0; i < mediationPlacement.advertisers.Count; i++) {
            BRAROTIAAdvertiserManager advertiserManager = this.advertiserManagerForAdvertiserId(mediationPlacement.advertisers[i].advertiser_id);
            if (advertiserManager == null) {
                continue;
            }
            bool isReady = advertiserManager.isReadyToDisplayInterstitial(placementId);
            if (isReady) {
                return true;
            }
        }
        return false;
    }

    public void prepareInterstitialAd(string placementId)
    {
        // Loaded and still ready means there is nothing to do. Loaded but no longer ready falls
        // through and prepares again.
        if (this.placementsLoadingStates[placementId] == ObdeRexPlacementLoadingStates.loaded) {
            if (this.validateLoadedState(placementId)) {
                return;
            }
        } else if (this.placementsLoadingStates[placementId] == ObdeRexPlacementLoadingStates.loading) {
            // A prepare already in flight is not restarted.
            return;
        }
        // The state is set before the asynchronous walk starts, so calls made while it runs return
        // early.
        this.placementsLoadingStates[placementId] = ObdeRexPlacementLoadingStates.loading;
        // Mopub Action
        Action prepareMopubAction = delegate {
            ApplicationGraph.GetAdManager().prepareInterstitialAd(placementId);
        };
        // Get Mediation Placement
        ObdeRexPlacement mediationPlacement = this.mediationPlacementForPlacementId(placementId);
        // A placement missing from the config is reported, then handed to the fallback.
        if (mediationPlacement == null) {
            sendPlacementUnknownEvent(placementId);
            prepareMopubAction();
            return;
        }
        // An empty advertiser list goes straight to the fallback. This also ensures index 0 exists
        // for the recursive walk.
        if (mediationPlacement.advertisers.Count == 0) {
            prepareMopubAction();
            return;
        }
        this.recursivePrepareInterstitialAd(mediationPlacement, 0, delegate(ObdeRexActionStatus status) {
            switch (status) {
                case ObdeRexActionStatus.fail:
                    prepareMopubAction();
                    break;
                case ObdeRexActionStatus.success:
                    // Only success marks the placement loaded. On the fallback path the entry
                    // stays loading, so later prepare calls return early until a display call
                    // resets it to notLoaded.
                    this.placementsLoadingStates[placementId] = ObdeRexPlacementLoadingStates.loaded;
                    break;
            }
        });
    }

    /// <summary>
    /// Tries advertisers[index] and moves to the next one on failure. For example, with three
    /// advertisers where the first is unknown and the other two fail, the walk goes 0 to 1 to 2,
    /// and nextIndex 3 is not below the count, so fail is reported. Callers must pass a non-empty
    /// list.
    /// </summary>
    void recursivePrepareInterstitialAd(ObdeRexPlacement mediationPlacement, int index, Action<ObdeRexActionStatus> completionAction)
    {
        string placementId = mediationPlacement.placement_id;
        List<ObdeRexAdvertiser> allAdvertisers = mediationPlacement.advertisers;
        ObdeRexAdvertiser advertiser = allAdvertisers[index];
        BRAROTIAAdvertiserManager advertiserManager = advertiserManagerForAdvertiserId(advertiser.advertiser_id);
        // The delegate captures this call's index, so each step moves forward by exactly one.
        Action goToNextIndexAction = delegate {
            int nextIndex = index + 1;
            if (nextIndex >= allAdvertisers.Count) {
                completionAction(ObdeRexActionStatus.fail);
            } else {
                this.recursivePrepareInterstitialAd(mediationPlacement, nextIndex, completionAction);
            }
        };
        if (advertiserManager == null) {
            sendAdvertiserUnknownEvent(advertiser.advertiser_id, mediationPlacement.rule_id);
            goToNextIndexAction();
            return;
        }
        // The per-advertiser timeout comes from the config entry.
        advertiserManager.prepareInterstitialAd(placementId, advertiser.interstitial_timeout, delegate(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus status) {
            switch (status) {
                // Loading counts as success and stops the walk. Waiting counts as failure and
                // moves on.
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.loading:
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.success:
                    completionAction(ObdeRexActionStatus.success);
                    break;
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.fail:
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.waiting:
                    goToNextIndexAction();
                    break;
            }
        });
    }

    public bool displayInterstitial(string placementId, IntersitialClosed intersitialClosedDelegate = null, IntersitialDisplayed intersitialDisplayedDelegate = null)
    {
        // When interstitials are blocked, this returns false without trying the fallback.
        if (AdManager.instance.inhibitInterstitials) {
            return false;
        }
        // The fallback display also resets the placement to notLoaded, so the next prepare starts
        // fresh.
        Func<bool> mopubDisplayInterstitialAd = delegate {
            bool displayed = ApplicationGraph.GetAdManager().displayInterstitial(placementId, intersitialClosedDelegate, intersitialDisplayedDelegate, false);
            this.placementsLoadingStates[placementId] = ObdeRexPlacementLoadingStates.notLoaded;
            return displayed;
        };
        // Unlike prepare, an unknown placement goes to the fallback without sending an event.
        ObdeRexPlacement mediationPlacement = this.mediationPlacementForPlacementId(placementId);
        if (mediationPlacement == null) {
            return mopubDisplayInterstitialAd();
        }
        bool shouldLaunchMopubDisplayInterstitial = true;
        // The first advertiser in config order that reports ready is shown. The rest are not
        // asked.
        for (int i = 0; i < mediationPlacement.advertisers.Count; i++) {
            BRAROTIAAdvertiserManager advertiserManager = this.advertiserManagerForAdvertiserId(mediationPlacement.advertisers[i].advertiser_id);
            if (advertiserManager == null) {
                continue;
            }
            bool isReady = advertiserManager.isReadyToDisplayInterstitial(placementId);
            if (isReady) {
                advertiserManager.displayInterstitial(placementId, intersitialClosedDelegate, intersitialDisplayedDelegate);
                // Reset so the next prepareInterstitialAd loads a new ad instead of trusting the
                // shown one.
                this.placementsLoadingStates[placementId] = ObdeRexPlacementLoadingStates.notLoaded;
                shouldLaunchMopubDisplayInterstitial = false;
                return true;
            }
        }
        // No listed advertiser was ready, so the fallback decides the return value.
        if (shouldLaunchMopubDisplayInterstitial) {
            return mopubDisplayInterstitialAd();
        }
        return false;
    }

    enum ObdeRexActionStatus
    {
        fail,
        success,
    }

    /// <summary>
    /// Rewarded ads skip the inhibit flag and the loading states. Each call walks the advertisers
    /// and shows at once.
    /// </summary>
    public void displayRewardVideoAd(string placementId, RewardAdFinishedWithSuccessDelegate successDelegate, RewardAdFinishedWithFailureDelegate failureDelegate, RewardAdStartDelegate startDelegate = null)
    {
        // Mopub Action
        Action displayRewardedMopubAction = delegate {
            ApplicationGraph.GetAdManager().displayRewardVideoAd(placementId, successDelegate, failureDelegate, startDelegate);
        };
        // Get Mediation Placement
        ObdeRexPlacement mediationPlacement = this.mediationPlacementForPlacementId(placementId);
        if (mediationPlacement == null) {
            sendPlacementUnknownEvent(placementId);
            displayRewardedMopubAction();
            return;
        }
        if (mediationPlacement.advertisers.Count == 0) {
            displayRewardedMopubAction();
            return;
        }
        this.recursiveDisplayRewardVideoAd(mediationPlacement, 0, successDelegate, failureDelegate, startDelegate, delegate(ObdeRexActionStatus status) {
            switch (status) {
                case ObdeRexActionStatus.fail:
                    displayRewardedMopubAction();
                    break;
                // The chosen advertiser already received the caller's delegates, so the viewing
                // result reaches the caller from there.
                case ObdeRexActionStatus.success:
                    // Nothing to do
                    break;
            }
        });
    }

    /// <summary>
    /// Same walk as recursivePrepareInterstitialAd, except that each advertiser is asked to show.
    /// The Unity Ads manager reports success at show time, so the walk ends at the first advertiser
    /// whose placement is Ready.
    /// </summary>
    void recursiveDisplayRewardVideoAd(ObdeRexPlacement mediationPlacement, int index, RewardAdFinishedWithSuccessDelegate successDelegate, RewardAdFinishedWithFailureDelegate failureDelegate, RewardAdStartDelegate startDelegate, Action<ObdeRexActionStatus> completionAction)
    {
        string placementId = mediationPlacement.placement_id;
        List<ObdeRexAdvertiser> allAdvertisers = mediationPlacement.advertisers;
        ObdeRexAdvertiser advertiser = allAdvertisers[index];
        BRAROTIAAdvertiserManager advertiserManager = advertiserManagerForAdvertiserId(advertiser.advertiser_id);
        Action goToNextIndexAction = delegate {
            int nextIndex = index + 1;
            if (nextIndex >= allAdvertisers.Count) {
                completionAction(ObdeRexActionStatus.fail);
            } else {
                this.recursiveDisplayRewardVideoAd(mediationPlacement, nextIndex, successDelegate, failureDelegate, startDelegate, completionAction);
            }
        };
        if (advertiserManager == null) {
            sendAdvertiserUnknownEvent(advertiser.advertiser_id, mediationPlacement.rule_id);
            goToNextIndexAction();
            return;
        }
        advertiserManager.displayRewardVideoAd(placementId, advertiser.rewarded_timeout, successDelegate, failureDelegate, startDelegate, delegate(BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus status) {
            switch (status) {
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.loading:
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.success:
                    completionAction(ObdeRexActionStatus.success);
                    break;
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.fail:
                case BRAROTIAAdvertiserManager.BRAROTIAAdvertiserCompletionStatus.waiting:
                    goToNextIndexAction();
                    break;
            }
        });
    }

    /// <summary>
    /// Called by every advertiser manager through the event delegate. The rule id is looked up from
    /// the mediation placement, with "noid" as the default.
    /// </summary>
    public void sendMediationEvent(string advertiser, string type, string value, string mediationPlacementId)
    {
        this.mediationQuery.SendMediationEvent(
            advertiser,
            type,
            value,
            this.currentConfig.mediation_id,
            this.ruleIdforMediationPlacementId(mediationPlacementId));
    }

    void sendAdvertiserUnknownEvent(string advertiser, string rule_id)
    {
        // The caller provides the rule id straight from the placement, since the advertiser itself
        // could not be resolved.
        this.mediationQuery.SendMediationEvent(advertiser, ObdeRexConstants.Type_Advertiser_Unknown, string.Empty, this.currentConfig.mediation_id, rule_id);
    }

    void sendPlacementUnknownEvent(string mediationPlacementId)
    {
        // There is no placement to take a rule id from, so the rule id is empty.
        this.mediationQuery.SendMediationEvent(string.Empty, ObdeRexConstants.Type_Mediation_Placement_Unknown, mediationPlacementId, this.currentConfig.mediation_id, string.Empty);
    }

    void sendEmptyMediationEvent()
    {
        // Uses the same "noid" rule id that the lookup returns when nothing matches.
        this.mediationQuery.SendMediationEvent(string.Empty, ObdeRexConstants.Type_Empty_Mediation, string.Empty, this.currentConfig.mediation_id, "noid");
    }

    /// <summary>
    /// A null or unmatched id gives "noid", because Equals on a listed id never matches null.
    /// </summary>
    string ruleIdforMediationPlacementId(string mediationPlacementId)
    {
        List<ObdeRexPlacement> allPlacements = this.currentConfig.placements;
        foreach (ObdeRexPlacement mediationPlacement in allPlacements) {
            if (mediationPlacement.placement_id.Equals(mediationPlacementId)) {
                return mediationPlacement.rule_id;
            }
        }
        return "noid";
    }

    public void sendMopubMediationEvent(string type, string value, string mopubPlacementId)
    {
        // An unmatched fallback id yields null, which then becomes the rule id "noid".
        string mediationPlacementId = this.MediationPlacementIdForMopubPlacementId(mopubPlacementId);
        this.sendMediationEvent(ObdeRexConstants.Advertiser_Mopub, type, value, mediationPlacementId);
    }

    string MediationPlacementIdForMopubPlacementId(string mopubPlacementId)
    {
        // Returns the first mediation key whose value equals the fallback id.
        foreach (KeyValuePair<string, string> kvp in AdsConstant.mopubPlacements) {
            if (kvp.Value.Equals(mopubPlacementId)) {
                return kvp.Key;
            }
        }
        return null;
    }
}
