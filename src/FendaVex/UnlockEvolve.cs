/*
 * Holds the data that evolves a base skin into its evolved skin: a universe unlock id and a
 * minimum score. Each value is set only by the constructor.
 */
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using UnityEngine;

namespace FendaVex {
  public class UnlockEvolve {

    public UnlockEvolve(string baseSkinId, string evolvedSkinId, string universeUnlockId, float mandatoryMinimumScore){
      BaseSkinId = baseSkinId;
      EvolvedSkinId = evolvedSkinId;
      UniverseUnlockId = universeUnlockId;
      MandatoryMinimumScore = mandatoryMinimumScore;
    }

    public string BaseSkinId {get; private set;}
    public string EvolvedSkinId {get; private set; }
    public string UniverseUnlockId {get; private set; }
    public float MandatoryMinimumScore { get; private set; }
  }
}
