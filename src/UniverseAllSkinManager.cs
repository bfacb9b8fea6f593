/*
 * Looks up the skin settings for a universe id among the UniverseSkinManager entries assigned in
 * the inspector.
 */
using System;
using UnityEngine;

public class UniverseAllSkinManager : MonoBehaviour
{
    public UniverseSkinManager[] allUniverseSkin;

    public UniverseSkinManager GetUniverseSkinForUniverseId(string universeID)
    {
        // Scans in array order, so with duplicate ids the first entry wins.
        foreach (var universeSkinManager in allUniverseSkin)
        {
            if (universeSkinManager.universeID.Equals(universeID))
            {
                return universeSkinManager;
            }
        }
        // The user music universe falls back to the classical music universe
        if (universeID.Equals("USER_MUSIC_UNIVERSE"))
        {
            // Recurses once; if the classical entry is missing too, the exception names
            // CLASSICAL_MUSIC_UNIVERSE.
            return GetUniverseSkinForUniverseId("CLASSICAL_MUSIC_UNIVERSE");
        }
        throw new ArgumentException("Unable to find universe with universe Id: " + universeID);
    }
}
