/*
 * Tracks whether a rewarded video can currently earn one snail, two snails or none, and grants
 * snails. A lazily created shared instance loads its state from a binary file. Watching a video in
 * single mode records the time and moves to double mode, and watching in double mode returns to
 * single. refresh, run by numSnailBonusToReward, returns to single once 24 hours have passed since
 * the last single-mode video. Mode changes raise onSnailRewardModeChangedEvent.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Consumables
{
public class SnailBonusRewarder
{
    private static readonly string FilePath = Application.persistentDataPath + "/snailBonusRewardPersistenceData.dat";
    /// <summary>
    /// Default last watch time for a fresh file, far enough back that the 24-hour wait has already
    /// passed.
    /// </summary>
    public static readonly DateTime OldDate = new DateTime(1987, 4, 23); // old date as hell

    private static SnailBonusRewarder _sharedInstance;

    public delegate void OnSnailRewardModeChanged(SnailBonusRewardMode mode);

    public event OnSnailRewardModeChanged onSnailRewardModeChangedEvent;

    public delegate void OnSnailRewarded();

    public event OnSnailRewarded onSnailRewardedEvent;

    private const double MinElapsedMinutesBetweenTwoSnailRewardingVideo = 1440; // 24h.

    private SnailBonusRewarderPersistenceFile persistenceFile;

    public SnailBonusRewarder()
    {
        persistenceFile = SnailBonusRewarderPersistenceFile.loadFromFile(FilePath);
    }

    public static SnailBonusRewarder sharedInstance()
    {
        // Built on first use; its constructor reads the persistence file.
        return _sharedInstance ?? (_sharedInstance = new SnailBonusRewarder());
    }

    public int numSnailBonusToReward()
    {
        refresh();
        // The count is the enum member's integer value, read after refresh.
        return (int) persistenceFile.rewardMode;
    }

    public void setRewardMode(SnailBonusRewardMode rewardMode)
    {
        // Changes the mode in memory only; the change reaches the file on the next saveChanges
        // call.
        persistenceFile.rewardMode = rewardMode;
        if (onSnailRewardModeChangedEvent != null)
        {
            onSnailRewardModeChangedEvent(rewardMode);
        }
    }

    public void onRewardingVideoDisplayed()
    {
        switch (persistenceFile.rewardMode)
        {
            case SnailBonusRewardMode.RewardNotAvailable:
                Debug.Log("SnailBonusRewarder: snail bonus reward video was displayed while in RewardNotAvailable mode");
                break;
            case SnailBonusRewardMode.RewardSingle:
                ApplicationGraph.GetStatsManager().LogRewardSnailBonusSingle();
                // Only single-mode videos stamp the time from which refresh measures the 24-hour
                // wait.
                persistenceFile.lastRewardSingleVideoWatchTime = DateTime.UtcNow;
                persistenceFile.rewardMode = SnailBonusRewardMode.RewardDouble;
                if (onSnailRewardModeChangedEvent != null)
                {
                    onSnailRewardModeChangedEvent(SnailBonusRewardMode.RewardDouble);
                }
                saveChanges();
                break;
            
            case SnailBonusRewardMode.RewardDouble:
                ApplicationGraph.GetStatsManager().LogRewardSnailBonusDouble();
                persistenceFile.rewardMode = SnailBonusRewardMode.RewardSingle;
                if (onSnailRewardModeChangedEvent != null)
                {
                    onSnailRewardModeChangedEvent(SnailBonusRewardMode.RewardSingle);
                }
                saveChanges();
                break;
        }
    }

    /// <summary>
    /// Adds the given count to the stored SnailBonus consumable, whose change event saves the
    /// consumable file, then notifies listeners.
    /// </summary>
    public void rewardSnails(int numSnailsToReward)
    {
        var snailBonus = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SnailBonus>();
        snailBonus.AddToAmount(numSnailsToReward);
        if (onSnailRewardedEvent != null)
        {
            onSnailRewardedEvent();
        }
    }

    private void refresh()
    {
        double elapsedMinutesSinceLastChallenge = Math.Max(0, (DateTime.UtcNow - persistenceFile.lastRewardSingleVideoWatchTime).TotalMinutes);

        switch (persistenceFile.rewardMode)
        {
            case SnailBonusRewardMode.RewardNotAvailable:
            case SnailBonusRewardMode.RewardDouble:
                // Suppose a single-mode video at 12:00 UTC switches to double. A refresh at 12:00
                // the next day sees exactly 1440 minutes and keeps double; one a minute later
                // returns to single and saves. A video watched in double mode switches back to
                // single directly, without waiting.
                if (elapsedMinutesSinceLastChallenge > MinElapsedMinutesBetweenTwoSnailRewardingVideo)
                {
                    persistenceFile.rewardMode = SnailBonusRewardMode.RewardSingle;
                    saveChanges();
                }
                break;
            case SnailBonusRewardMode.RewardSingle:
                break;
        }
    }

    private void saveChanges()
    {
        persistenceFile.saveToFile(FilePath);
    }
}

[Serializable]
public class SnailBonusRewarderPersistenceFile
{
    public DateTime lastRewardSingleVideoWatchTime;
    public SnailBonusRewardMode rewardMode;

    /// <summary>
    /// A fresh state starts in single mode with the old date as its last watch time.
    /// </summary>
    public SnailBonusRewarderPersistenceFile()
    {
        lastRewardSingleVideoWatchTime = SnailBonusRewarder.OldDate;
        rewardMode = SnailBonusRewardMode.RewardSingle;
    }

    public static SnailBonusRewarderPersistenceFile loadFromFile(string path)
    {
        if (File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(path, FileMode.Open))
            {
                // An existing file fully replaces the defaults.
                return (SnailBonusRewarderPersistenceFile) bf.Deserialize(file);
            }
        }
        return new SnailBonusRewarderPersistenceFile(); // No save file? Return a default one
    }

    public void saveToFile(string path)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream file = File.Create(path))
        {
            bf.Serialize(file, this);
        }
    }
}
}
