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
    /// The universe of the world being played, else of a world set for the game scene and still to load; once
    /// none is, the last one seen or chosen; before any, the first universe. The bundle's reset default (the
    /// first universe's first world, left by Home) is no choice.
    /// </summary>
    public string GetCurrentUniverseId()
    {
        GameController game = GameController.Instance;
        World world = game != null ? game.getCurrentWorld() : null;
        if (world == null)
        {
            world = ApplicationGraph.GetGameSceneBundle().GetWorldToLoad();
            if (world == GameModels.GetUniverseById(GameModels.GetFirstUniverseId()).Worlds[0])
            {
                world = null;
            }
        }
        if (world != null)
        {
            _currentUniverseId = world.UniverseId;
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
