/*
 * Implements IStatsLogger by sending named app events to Facebook analytics through
 * FB.LogAppEvent. Each method maps one game action to a fixed event name. Events that share a name
 * are told apart by a parameter value, such as the source of a unicorn upgrade or whether a snail
 * bonus reward was single or double. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using SocialPackage.Stats;
using Facebook.Unity;

namespace Facebook {
    public class FacebookStatsLogger : IStatsLogger {
        /// <summary>
        /// These strings are sent as-is, so renaming one starts a separate event series in the
        /// reports.
        /// </summary>
        private const string EventNameSnailBonusConsummed = "AsticornUsed";
        private const string EventNameUnicornSkinUnlocked = "UnicornUnlocked";
        private const string EventNameFConnect = "Fconnect";
        private const string EventNameGameStarted = "PlayGame";
        private const string EventNameLevelUnlocked = "LevelUnlocked";

        /// <summary>
        /// The level index parameter is sent 1-based.
        /// </summary>
        private const string ParamNameLevelIndexWithinUniverse1Based = "levelIndexWithinUniverse";
        private const string ParamNameUniverseId = "universeId";

        private const string EventUpgradeUnicorn = "UpgradeUnicorn";
        private const string ParamNameUpgradeUnicorn = "UpgradeUnicornFrom";
        private const string ParamUpgradeUnicornFromStore = "FromStore";
        private const string ParamUpgradeUnicornFromPopup = "FromPopup";

        private const string EventDisplayUpgradeUnicorn = "DisplayUpgradeUnicorn";

        private const string EventRewardSnailBonus = "RewardSnailBonus";
        private const string ParamNameRewardSnailBonus = "RewardSnailBonusType";
        private const string ParamRewardSnailBonusSingle = "Single";
        private const string ParamRewardSnailBonusDouble = "Double";


        //Constructor
        public FacebookStatsLogger() {

        }


        public void LogSnailBonusConsummed() {
            FB.LogAppEvent(EventNameSnailBonusConsummed);
        }


        public void LogUnicornSkinUnlocked() {
            FB.LogAppEvent(EventNameUnicornSkinUnlocked);
        }


        public void LogFConnect() {
            FB.LogAppEvent(EventNameFConnect);
        }


        public void LogGameStarted() {
            FB.LogAppEvent(EventNameGameStarted);
        }


        /// <summary>
        /// levelIndexWithinUniverse arrives 0-based and is sent plus one, so index 0 is logged as
        /// level 1. The null argument means the event has no value to sum.
        /// </summary>
        public void LogLevelUnlocked(string universeId, int levelIndexWithinUniverse) {
            var parameters = new Dictionary<string, object> {
                {ParamNameLevelIndexWithinUniverse1Based, levelIndexWithinUniverse + 1},
                {ParamNameUniverseId, universeId}
            };
            FB.LogAppEvent(EventNameLevelUnlocked, null, parameters);
        }

        public void LogUpgradeUnicornFromStore() {
            var parameters = new Dictionary<string, object> {
                {ParamNameUpgradeUnicorn, ParamUpgradeUnicornFromStore}
            };
            // Store and popup upgrades share one event name and differ only in the
            // UpgradeUnicornFrom value.
            FB.LogAppEvent(EventUpgradeUnicorn, null, parameters);
        }

        public void LogUpgradeUnicornFromPopup() {
            var parameters = new Dictionary<string, object> {
                {ParamNameUpgradeUnicorn, ParamUpgradeUnicornFromPopup}
            };
            FB.LogAppEvent(EventUpgradeUnicorn, null, parameters);
        }

        public void LogRewardSnailBonusSingle() {
            var parameters = new Dictionary<string, object> {
                {ParamNameRewardSnailBonus, ParamRewardSnailBonusSingle},
            };
            // Single and double rewards share one event name and differ only in the
            // RewardSnailBonusType value.
            FB.LogAppEvent(EventRewardSnailBonus, null, parameters);
        }

        public void LogRewardSnailBonusDouble() {
            var parameters = new Dictionary<string, object> {
                {ParamNameRewardSnailBonus, ParamRewardSnailBonusDouble},
            };
            FB.LogAppEvent(EventRewardSnailBonus, null, parameters);
        }

        public void LogDisplayUpgradeUnicorn() {
            FB.LogAppEvent(EventDisplayUpgradeUnicorn);
        }
    }
}
