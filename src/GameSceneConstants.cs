/// <summary>
/// Holds five scene names as static read-only strings, so callers share one value for each scene.
/// </summary>
public class GameSceneConstants
{
    public static readonly string StartApplicationSceneName = "StartApplicationScene";
    public static readonly string LaunchSceneName = "LaunchScene";
    public static readonly string UniverseSelectionSceneName = "UniverseSelectionScene";
    public static readonly string HomeSceneName = "HomeScene";
    public static readonly string GameSceneName = "GameScene";
}
