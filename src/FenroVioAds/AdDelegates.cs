/*
 * Declares the callback types for interstitial, banner, rewarded video and cross-promo events, and
 * AdProvider, the contract that AdManager uses to try rewarded video networks one after another
 * until one plays.
 */
namespace FenroVioAds
{
    public delegate void IntersitialClosed(string adServiceName);

    public delegate void IntersitialDisplayed(string adServiceName);

    public delegate void IntersitialWillDisplay();

    public delegate void BannerDisplayed(string adServiceName);

    public delegate void RewardAdFinishedWithSuccessDelegate(string placement);

    public delegate void RewardAdFinishedWithFailureDelegate(string placement);

    public delegate void RewardAdStartDelegate(string placement);

    public delegate void OnCrossPromoDisplay(string id);

    public delegate void OnCrossPromoFailure();

    public delegate void OnCrossPromoClosed(string id);

    /// <summary>
    /// A rewarded video network: it plays a video for a placement and reports how it ended.
    /// </summary>
    public interface AdProvider
    {
        /// <summary>
        /// AdManager subscribes to all three events on each provider, and ignores any event that
        /// comes from a provider other than the one currently trying.
        /// </summary>
        event RewardAdFinishedWithSuccessDelegate rewardFinishedSuccessfullyEvent;
        event RewardAdStartDelegate rewardAdStartEvent;
        event RewardAdFinishedWithFailureDelegate rewardFinishedWithFailureEvent;

        void playRewardVideo(string placement);

        /// <summary>
        /// AdManager calls this on a provider right after that provider reports a failure, before
        /// it asks the next provider.
        /// </summary>
        void cancelRewardVideo();

        string adServiceName();
    }
}
