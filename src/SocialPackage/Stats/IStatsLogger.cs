namespace SocialPackage.Stats
{
    /// <summary>
    /// A sink for the player's usage events; FacebookStatsLogger sends them to Facebook.
    /// </summary>
    public interface IStatsLogger
    {
    }
}
