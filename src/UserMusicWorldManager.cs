/*
 * Builds the single-level world used for user-supplied music, which carries the given JSON, and
 * wraps it in its own universe. Each builder also stores its result in a GameModels static field,
 * so calling getWorldForJSON again replaces the current user world.
 */
using FendaVex;
using User;
using UnityEngine;
using Level = FendaVex.Level;
using World = FendaVex.World;

public class UserMusicWorldManager : MonoBehaviour
{
    public World getWorldForJSON(string json)
    {
        var userWorld = new World("USER_MUSIC_WORLD",
            "USER_MUSIC_UNIVERSE",
            string.Empty, 
            6512435,
            "UserTrackName",
            GameUtils.Direction.Forward,
            new[] {new Level(0, "USER_MUSIC_WORLD", 45, Level.CameraMovementTypeEnum.None, null, true, 30, 2, 0.50f)},
            null,
            true,
            json);
        GameModels.currentUserMusicWorld = userWorld;
        return userWorld;
    }

    public Universe getUserUniverseForWorld(World userWorld)
    {
        var userUniverse = new Universe("USER_MUSIC_UNIVERSE", "User Music Universe", string.Empty, new []{ userWorld }, null);
        GameModels.currentUserMusicUniverse = userUniverse;
        return userUniverse;
    }
}
