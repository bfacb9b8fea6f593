/*
 * Defines the placement names and, for each network, a dictionary from each placement to that
 * network's id, built by putting a network prefix in front of the placement name; AdManager passes
 * these dictionaries to the network managers.
 */
using System.Collections.Generic;

namespace FenroVioAds
{
    /// <summary>
    /// The game's ad placements and, for each network, the ids that serve them.
    /// </summary>
    public static class AdsConstant
    {
        public const string singleAsticornRewardVideoPlacement = "single_asticorn_reward_video";
        public const string doubleAsticornRewardVideoPlacement = "double_asticorn_reward_video";
        public const string endTutoRewardVideoPlacement = "end_tuto_reward_video";
        public const string snailAfterMultipleFails = "snail_after_multiple_fails";
        public const string deathInterstitialPlacement = "death_interstitial";
        public const string defaultBannerPlacement = "default_banner";

        /// <summary>
        /// Keep this above the dictionaries: static fields are initialized in textual order, so Ids
        /// would otherwise loop over a null array and the type initializer would throw. AdManager
        /// also filters mopubPlacements by this list to get the reward ids.
        /// </summary>
        public static readonly string[] RewardVideoPlacements =
        {
            singleAsticornRewardVideoPlacement,
            doubleAsticornRewardVideoPlacement,
            endTutoRewardVideoPlacement,
            snailAfterMultipleFails
        };

        public const string AppLovinSDKKey = "applovin-sdk-key";
        public const string vungleAppID = "vungle-app-id";

        /// <summary>
        /// Each dictionary has six entries; for example, mopubPlacements maps death_interstitial to
        /// mopub-death_interstitial.
        /// </summary>
        public static readonly Dictionary<string, string> mopubPlacements = Ids("mopub-");
        public static readonly Dictionary<string, string> unityAdsPlacements = Ids("unityads-");
        public static readonly Dictionary<string, string> VunglePlacement = Ids("vungle-");
        public static readonly Dictionary<string, string> AppLovinPlacement = Ids("applovin-");

        /// <summary>
        /// Every placement with the id that a network knows it by.
        /// </summary>
        private static Dictionary<string, string> Ids(string networkPrefix)
        {
            var ids = new Dictionary<string, string>();
            foreach (string placement in RewardVideoPlacements)
            {
                ids[placement] = networkPrefix + placement;
            }
            // This uses indexer assignment, not Add, so a name listed both as a reward placement
            // and here overwrites its entry instead of throwing.
            ids[deathInterstitialPlacement] = networkPrefix + deathInterstitialPlacement;
            ids[defaultBannerPlacement] = networkPrefix + defaultBannerPlacement;
            return ids;
        }
    }
}
