namespace Consumables
{
    /// <summary>
    /// How many snails the next rewarded video gives; the values are saved as 0, 1 and 2.
    /// </summary>
    public enum SnailBonusRewardMode
    {
        RewardNotAvailable = 0,
        RewardSingle = 1,
        RewardDouble = 2
    }
}
