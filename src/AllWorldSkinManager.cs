/*
 * Maps a world id to its skin by scanning allWorldSkin in order and returning the first match; an
 * unmatched USER_MUSIC_WORLD id reuses the skin of a randomly picked classical world, and any
 * other unmatched id throws ArgumentException.
 */
using System;
using UnityEngine;

public class AllWorldSkinManager : MonoBehaviour
{
    public WorldSkinManager[] allWorldSkin;

    public WorldSkinManager WorldSkinForWorldId(string worldId)
    {
        foreach (var worldSkin in allWorldSkin)
        {
            if (worldSkin.worldId.Equals(worldId))
            {
                return worldSkin;
            }
        }
        
        // Sending random world skin for userMusic
        if (worldId.Equals("USER_MUSIC_WORLD"))
        {
            var classicalMusicWorlds = FendaVex.GameModels.ClassicalMusicUniverse.Worlds;
            return WorldSkinForWorldId(classicalMusicWorlds[UnityEngine.Random.Range(0, classicalMusicWorlds.Length)].Id);
        }
        throw new ArgumentException("Unable to find skin with world Id: " + worldId);
    }
}
