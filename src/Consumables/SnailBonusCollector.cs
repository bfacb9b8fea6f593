/*
 * Grants the daily snail bonus at most once per 12-hour window, using a UTC timestamp kept in a
 * binary file. Awake loads the last collection time, and ShouldCollectSnailBonus compares it with
 * the current time. CollectSnailBonus adds snails and saves the new time. It does not check the
 * window itself, so callers ask ShouldCollectSnailBonus first.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Consumables
{
public class SnailBonusCollector : MonoBehaviour
{
    public const int NumberOfSnailBonusWonOnBirthday = 4;

    public PopUpWinSnailBonus PopUpWinSnailBonus;

    /// <summary>
    /// 720 minutes is 12 hours.
    /// </summary>
    private const double MinElapsedMinutesBetweenTwoSnailBonus = 720;

    private string _lastSnailBonusCollectedTimePath;

    // Nullable : null => not set, never collected before OR never saved.
    private DateTime? _lastSnailBonusCollectedTime; // UTC!

    private void Awake()
    {
        _lastSnailBonusCollectedTimePath = Application.persistentDataPath + "/last-snail-bonus-collected-time.dat";
        _lastSnailBonusCollectedTime = RestoreLastSnailBonusCollectedTime();
    }

    public void CollectSnailBonus()
    {
        var snailBonus = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<SnailBonus>();
        // A birthday adds 4 snails; any other day adds 1.
        if (User.UserManager.GetInstance().IsUserBirthday())
        {
            snailBonus.AddToAmount(NumberOfSnailBonusWonOnBirthday);
        }
        else
        {
            snailBonus.AddToAmount(1);
        }
        _lastSnailBonusCollectedTime = DateTime.UtcNow;
        SaveLastSnailBonusCollectedTime((DateTime) _lastSnailBonusCollectedTime);
    }

    public bool ShouldCollectSnailBonus()
    {
        // With no record yet, the clock starts now and nothing is granted, so the first bonus
        // comes 12 hours after the first check.
        if (!_lastSnailBonusCollectedTime.HasValue)
        {
            _lastSnailBonusCollectedTime = DateTime.UtcNow;
            SaveLastSnailBonusCollectedTime((DateTime) _lastSnailBonusCollectedTime);
            return false;
        }

        // Clamped at 0 when the stored time is ahead of the clock. The wait is strict: after a
        // collection at 10:00 UTC, 22:00 gives 720 and false, while 22:01 gives 721 and true.
        var elapsedMinutesSinceLastChallenge = Math.Max(0, (DateTime.UtcNow - (DateTime) _lastSnailBonusCollectedTime).TotalMinutes);
        return elapsedMinutesSinceLastChallenge > MinElapsedMinutesBetweenTwoSnailBonus;
    }

    private DateTime? RestoreLastSnailBonusCollectedTime()
    {
        if (!File.Exists(_lastSnailBonusCollectedTimePath))
        {
            // No file, no record.
            return null;
        }

        using (var file = File.OpenRead(_lastSnailBonusCollectedTimePath))
        {
            var bf = new BinaryFormatter();
            return (DateTime) bf.Deserialize(file);
        }
    }

    private void SaveLastSnailBonusCollectedTime(DateTime time)
    {
        using (FileStream file = File.Create(_lastSnailBonusCollectedTimePath))
        {
            var bf = new BinaryFormatter();
            bf.Serialize(file, time);
        }
    }
}
}
