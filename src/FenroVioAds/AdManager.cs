using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenroVioAds
{
    /// <summary>
    /// The default ad network behind the mediation: MoPub serves the banner and the interstitials,
    /// and rewarded videos go to the providers in order (MoPub, AppLovin, Unity Ads) until one of
    /// them plays the video. Vungle is not among them: the mediation's Vungle adapter answers every
    /// end of a Vungle placement's video, so a second player of those placements would report each
    /// outcome twice. It also keeps the game time that paces the death interstitial.
    /// </summary>
    public class AdManager : MonoBehaviour
    {
        public static AdManager instance;

        public MoPubAdsManager MoPubAdsManager;
        public AppLovinAdManager AppLovinAdManager;
        public UnityAdsManager UnityAdsManager;
        public VungleAdsManager VungleAdsManager;

        /// <summary>
        /// Game time played since the last death interstitial.
        /// </summary>
        public float TimeSpentInGame;

        /// <summary>
        /// While true, interstitials are not shown (another ad is on screen).
        /// </summary>
        public bool inhibitInterstitials;

        public event IntersitialWillDisplay interstitialWillDisplay;

        private List<AdProvider> _rewardProviders;
        private int _rewardProviderIndex;
        private RewardAdFinishedWithSuccessDelegate _rewardSuccess;
        private RewardAdFinishedWithFailureDelegate _rewardFailure;
        private RewardAdStartDelegate _rewardStart;
        private IntersitialClosed _interstitialClosed;
        private IntersitialDisplayed _interstitialDisplayed;
        private string _shownBannerPlacement;

        void Awake()
        {
            instance = this;
            Dictionary<string, string> mopubRewardIds = AdsConstant.mopubPlacements.Where(p => AdsConstant.RewardVideoPlacements.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            MoPubAdsManager.Initialize(mopubRewardIds,
                new Dictionary<string, string> {{AdsConstant.deathInterstitialPlacement, AdsConstant.mopubPlacements[AdsConstant.deathInterstitialPlacement]}},
                new Dictionary<string, string> {{AdsConstant.defaultBannerPlacement, AdsConstant.mopubPlacements[AdsConstant.defaultBannerPlacement]}});
            AppLovinAdManager.Initialize(AdsConstant.AppLovinSDKKey, AdsConstant.AppLovinPlacement);
            UnityAdsManager.Initialize(AdsConstant.unityAdsPlacements);
            VungleAdsManager.Initialize(AdsConstant.vungleAppID, AdsConstant.VunglePlacement);

            MoPubAdsManager.intersitialWillDisplay += () =>
            {
                if (interstitialWillDisplay != null)
                {
                    interstitialWillDisplay();
                }
            };
            MoPubAdsManager.intersitialDisplayed += placement =>
            {
                MoPubAdsManager.onInterstitialDisplayed(MoPubAdsManager.adServiceName());
                if (_interstitialDisplayed != null)
                {
                    _interstitialDisplayed(placement);
                }
            };
            MoPubAdsManager.intersitialClosed += placement =>
            {
                if (_interstitialClosed != null)
                {
                    _interstitialClosed(placement);
                }
            };
            MoPubAdsManager.bannerDisplayed += placement => MoPubAdsManager.onBannerDisplayed(MoPubAdsManager.adServiceName());

            _rewardProviders = new List<AdProvider> {MoPubAdsManager, AppLovinAdManager, UnityAdsManager};
            foreach (AdProvider provider in _rewardProviders)
            {
                AdProvider rewardProvider = provider;
                provider.rewardAdStartEvent += placement => OnRewardStart(rewardProvider, placement);
                provider.rewardFinishedSuccessfullyEvent += placement => OnRewardSuccess(rewardProvider, placement);
                provider.rewardFinishedWithFailureEvent += placement => OnRewardFailure(rewardProvider, placement);
            }
        }

        public void displayBanner(string placement)
        {
            _shownBannerPlacement = placement;
            MoPubAdsManager.DisplayBanner(true, placement);
        }

        public void hideBanner(string placement)
        {
            _shownBannerPlacement = null;
            MoPubAdsManager.DisplayBanner(false, placement);
        }

        /// <summary>
        /// Creates the banner anew where one is wanted but none came on screen (its load failed); a
        /// banner on screen is left as it is.
        /// </summary>
        public void recreateBannerIfNeeded()
        {
            if (_shownBannerPlacement != null && !MoPubAdsManager.IsBannerCreated)
            {
                MoPubAdsManager.DisplayBanner(true, _shownBannerPlacement);
            }
        }

        public void prepareInterstitialAd(string placement)
        {
            MoPubAdsManager.prepareInterstitialAd(placement);
        }

        public void cancelInterstitial()
        {
            MoPubAdsManager.cancelLoadInterstitial();
        }

        /// <summary>
        /// True when the interstitial was shown, or, with waitForReady, will be shown once loaded.
        /// </summary>
        public bool displayInterstitial(string placement, IntersitialClosed intersitialClosedDelegate, IntersitialDisplayed intersitialDisplayedDelegate, bool waitForReady)
        {
            if (inhibitInterstitials)
            {
                return false;
            }
            _interstitialClosed = intersitialClosedDelegate;
            _interstitialDisplayed = intersitialDisplayedDelegate;
            return MoPubAdsManager.playInterstitialAd(placement, waitForReady);
        }

        public void displayRewardVideoAd(string placement, RewardAdFinishedWithSuccessDelegate successDelegate, RewardAdFinishedWithFailureDelegate failureDelegate, RewardAdStartDelegate startDelegate = null)
        {
            _rewardSuccess = successDelegate;
            _rewardFailure = failureDelegate;
            _rewardStart = startDelegate;
            _rewardProviderIndex = 0;
            _rewardProviders[0].playRewardVideo(placement);
        }

        private bool IsCurrentRewardProvider(AdProvider provider)
        {
            return _rewardProviderIndex < _rewardProviders.Count && _rewardProviders[_rewardProviderIndex] == provider;
        }

        private void OnRewardStart(AdProvider provider, string placement)
        {
            if (IsCurrentRewardProvider(provider) && _rewardStart != null)
            {
                _rewardStart(placement);
            }
        }

        private void OnRewardSuccess(AdProvider provider, string placement)
        {
            if (!IsCurrentRewardProvider(provider))
            {
                return;
            }
            _rewardProviderIndex = _rewardProviders.Count;
            if (_rewardSuccess != null)
            {
                _rewardSuccess(placement);
            }
        }

        /// <summary>
        /// The provider that failed is cancelled and the next one is asked; the failure is reported
        /// once no provider is left.
        /// </summary>
        private void OnRewardFailure(AdProvider provider, string placement)
        {
            if (!IsCurrentRewardProvider(provider))
            {
                return;
            }
            provider.cancelRewardVideo();
            _rewardProviderIndex++;
            if (_rewardProviderIndex < _rewardProviders.Count)
            {
                _rewardProviders[_rewardProviderIndex].playRewardVideo(placement);
            }
            else if (_rewardFailure != null)
            {
                _rewardFailure(placement);
            }
        }
    }
}
