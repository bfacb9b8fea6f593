/*
 * Forwards gameplay and store events to the statsLogger of the shared FacebookManager, one method
 * per event. Only LogLevelUnlocked does more: it turns the level into its world's universe id and
 * the level's index within that universe before logging.
 */
using UnityEngine;
using FendaVex;
using CUtils;
using Facebook;
using User;

namespace SocialPackage.Stats
{
    public class StatsManager : MonoBehaviour
    {
        public void LogSnailBonusConsummed()
        {
            FacebookManager.sharedInstance().statsLogger.LogSnailBonusConsummed();
        }

        public void LogUnicornSkinUnlocked()
        {
            FacebookManager.sharedInstance().statsLogger.LogUnicornSkinUnlocked();
        }

        public void LogFConnect()
        {
            FacebookManager.sharedInstance().statsLogger.LogFConnect();
        }

        public void LogGameStarted()
        {
            FacebookManager.sharedInstance().statsLogger.LogGameStarted();
        }

        public void LogLevelUnlocked(FendaVex.Level level)
        {
            // Both lookups go through GameModels, so the level's WorldId has to name a world
            // GameModels can return.
            World world = GameModels.GetWorldById(level.WorldId);
            int levelIndex = GameModels.GetLevelIndexWithinUniverse(level);
            FacebookManager.sharedInstance().statsLogger.LogLevelUnlocked(world.UniverseId, levelIndex);
        }

        public void LogUpgradeUnicornFromStore()
        {
            FacebookManager.sharedInstance().statsLogger.LogUpgradeUnicornFromStore();
        }

        public void LogUpgradeUnicornFromPopup()
        {
            FacebookManager.sharedInstance().statsLogger.LogUpgradeUnicornFromPopup();
        }

        public void LogRewardSnailBonusSingle()
        {
            FacebookManager.sharedInstance().statsLogger.LogRewardSnailBonusSingle();
        }

        public void LogRewardSnailBonusDouble()
        {            
            FacebookManager.sharedInstance().statsLogger.LogRewardSnailBonusDouble();
        }

        public void LogDisplayUpgradeUnicorn()
        {
            FacebookManager.sharedInstance().statsLogger.LogDisplayUpgradeUnicorn();
        }
    }
}
