using FendaVex;
using UnityEngine;

/// <summary>
/// Knows the universe being played, from the world the game scene is asked to load or the choice
/// in the universe list, and hands out that universe's skin.
/// </summary>
public class UniverseManager : MonoBehaviour
{
    public UniverseAllSkinManager UniverseAllSkinManager;

    private string _currentUniverseId;

    /// <summary>
    /// The universe of the world to load; once that world is taken, the last one seen or chosen; before any,
    /// the first universe.
    /// </summary>
    public string GetCurrentUniverseId()
    {
        World worldToLoad = ApplicationGraph.GetGameSceneBundle().GetWorldToLoad();
        if (worldToLoad != null)
        {
            _currentUniverseId = worldToLoad.UniverseId;
        }
        return _currentUniverseId ?? GameModels.GetFirstUniverseId();
    }

    /// <summary>The universe chosen in the universe list, in place of any world left to load.</summary>
    public void SetCurrentUniverseId(string universeId)
    {
        ApplicationGraph.GetGameSceneBundle().ConsumeWorldToLoad();
        _currentUniverseId = universeId;
    }

    public UniverseSkinManager GetCurrentUniverseSkin()
    {
        return UniverseAllSkinManager.GetUniverseSkinForUniverseId(GetCurrentUniverseId());
    }
}
