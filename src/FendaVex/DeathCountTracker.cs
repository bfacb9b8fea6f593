/*
 * Counts player deaths per universe against fixed per-range targets and reports when a count lands
 * exactly on its target. The constructor picks a target table by category, loads the furthest
 * level per universe from the user manager, then restores saved counts from a JSON file.
 * SetNewDeath ignores levels behind the furthest one, resets a universe's counts when a further
 * level is reached, increments the range that holds the level's index and raises a flag on an
 * exact hit. Counts are written to one file shared by every category, only when a target is hit or
 * the furthest level advances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using User;
using Newtonsoft.Json;
using UnityEngine;

namespace FendaVex {
    /**
     * Juste DeathMap :
     *  - asticorn: exact 10, 20, 30, 40
     *  Key: ["CLASSICAL_MUSIC_UNIVERSE": [[(0,49),10], [(50,99),20], [(100,149),30], [(150,249),40]],
     *        "NEBULANE_UNIVERSE":        [[(0,49),10], [(50,99),20], [(100,149),30], [(150,249),40]],
     *        "COSMOS_UNIVERSE":          [[(0,49),20], [(50,99),30], [(100,149),40]],
     *       ]
     *
     * - gift asticorn: exact 20, 30, 40, 50
     * - gift skip level: exact 30, 40, 50, 60
     */

    public class DeathCountTracker {
        /// <summary>
        /// Inclusive level-index interval: for (0, 49), Contains(49) is true and Contains(50) is
        /// false.
        /// </summary>
        [Serializable]
        private struct Range
        {
            private readonly int Start;
            private readonly int End;

            internal Range(int start, int end) {
                Start = start;
                End = end;
            }

            internal bool Contains(int target) { return target >= Start && target <= End; }
        }

        /// <summary>
        /// One row of a target table: an index interval, the death count that triggers it, and the
        /// running count. The mutators change this instance and return it, so the LINQ projections
        /// below hold the same objects.
        /// </summary>
        [Serializable]
        private class DeathRange
        {
            internal Range LevelRange;
            internal int NumberOfDeathTarget;
            internal int CurrentNumberOfDeath;

            internal DeathRange() {
                LevelRange = new Range(0, 0);
                NumberOfDeathTarget = 0;
                CurrentNumberOfDeath = 0;
            }
            internal DeathRange(Range levelRange, int numberOfDeathTarget) {
                LevelRange = levelRange;
                NumberOfDeathTarget = numberOfDeathTarget;
            }

            /// <summary>
            /// Exact equality, so with a target of 10 this is true on the 10th death only; the 11th
            /// death makes it false again.
            /// </summary>
            internal bool IsExactNumberOfDeathReached() { return CurrentNumberOfDeath == NumberOfDeathTarget; }

            internal DeathRange IncrementCurrentNumberOfDeath() {
                CurrentNumberOfDeath++;
                return this;
            }

            internal DeathRange ResetCurrentNumberOfDeath() {
                CurrentNumberOfDeath = 0;
                return this;
            }

            internal DeathRange SetCurrentNumberOfDeath(int numberOfDeath) {
                CurrentNumberOfDeath = numberOfDeath;
                return this;
            }
        }

        /// <summary>
        /// Selects which target table DeathMapForCategorie builds; the level ranges are the same
        /// across categories, and only the targets differ.
        /// </summary>
        public enum Categorie
        {
            UseAsticorn,
            GiftAsticorn,
            GiftSkipLevel,
        }

        private Dictionary<string, DeathRange[]> _deathMap;
        private Dictionary<string, Level> _highestLevelMap;
        /// <summary>
        /// Result of the latest SetNewDeath call; it is cleared when a level is ignored.
        /// </summary>
        private bool _isAnyDeathTargetReached;
        /// <summary>
        /// Count of the range hit by the latest counted death, in whichever universe it was; it
        /// keeps its old value when no range holds the level index.
        /// </summary>
        private int _currentDeathCount;

        public readonly DeathCountTracker.Categorie _categorie;

        public DeathCountTracker(DeathCountTracker.Categorie categorie) {
            _categorie = categorie;
            // Both maps must be filled before ResetToLastSession, which looks up each saved
            // universe in them.
            _deathMap = DeathMapForCategorie(categorie);
            var userManager = UserManager.GetInstance();
            _highestLevelMap = new Dictionary<string, Level> {
                { "CLASSICAL_MUSIC_UNIVERSE", userManager.GetLastAvailableLevel("CLASSICAL_MUSIC_UNIVERSE") },
                { "NEBULANE_UNIVERSE", userManager.GetLastAvailableLevel("NEBULANE_UNIVERSE") },
                { "COSMOS_UNIVERSE", userManager.GetLastAvailableLevel("COSMOS_UNIVERSE") },
            };

            ResetToLastSession();
        }

        public DeathCountTracker SetNewDeath(Level level) {
            string universeId = GameModels.GetWorldById(level.WorldId).UniverseId;
            int levelIndex = GameModels.GetLevelIndexWithinUniverse(level);

            // Levels before the furthest recorded one, and universes not in the map, are not
            // counted.
            if (!ShouldConsiderLevel(level, universeId)) {
                _isAnyDeathTargetReached = false;
                return this;
            }

            // Runs before counting so that a death on a new furthest level starts from zero: with
            // a highest index of 12 and 7 deaths, a death at index 13 resets the count to 0 and
            // then counts 1.
            CheckLevelForward(level, universeId);

            DeathRange[] currentDeathMap = _deathMap[universeId];
            // Ranges do not overlap in the tables, so at most one is incremented; an index past
            // every range (250 in a four-range universe, 150 in the three-range one) matches none,
            // and the flag ends false.
            DeathRange[] updatedDeathMap = currentDeathMap.Select(c => {
                if (!c.LevelRange.Contains(levelIndex)) {
                    return c;
                }
                DeathRange updated = c.IncrementCurrentNumberOfDeath();
                _currentDeathCount = updated.CurrentNumberOfDeath;
                return updated;
            }).ToArray();
            _isAnyDeathTargetReached = updatedDeathMap.Where(c => c.LevelRange.Contains(levelIndex)).Any(c => c.IsExactNumberOfDeathReached());
            _deathMap[universeId] = updatedDeathMap;

            // Saves the hit count (e.g. 10), not zero; when a new tracker restores it, the count
            // is already at the target, so the next death moves it past.
            if (_isAnyDeathTargetReached) {
                SaveResetNumberOfDeathOfUniverse(_currentDeathCount, universeId);
            }

            return this;
        }

        /// <summary>
        /// The universeId argument is not used; the value comes from the latest counted death.
        /// </summary>
        public int GetCurrentDeathCount(string universeId) { return _currentDeathCount; }

        public bool GetIsAnyDeathTargetReached() { return _isAnyDeathTargetReached; }

        /// <summary>
        /// Replaces the furthest level without resetting counts or writing the file.
        /// </summary>
        public void SetHighestLevelFromUniverse(Level level, string universeId) { _highestLevelMap[universeId] = level; }

        private bool ShouldConsiderLevel(Level level, string universeId) {
            if (!_highestLevelMap.ContainsKey(universeId)) {
                return false;
            }

            Level currentLevel = _highestLevelMap[universeId];
            // Equal indices pass too, so deaths on the furthest level itself are tracked.
            return GameModels.GetLevelIndexWithinUniverse(currentLevel) <= GameModels.GetLevelIndexWithinUniverse(level);
        }

        private void CheckLevelForward(Level level, string universeId) {
            if (!_highestLevelMap.ContainsKey(universeId)) {
                return;
            }

            Level currentLevel = _highestLevelMap[universeId];
            // Strictly greater only, so replaying the furthest level leaves its counts intact.
            if (GameModels.GetLevelIndexWithinUniverse(currentLevel) < GameModels.GetLevelIndexWithinUniverse(level)) {
                DeathRange[] currentDeathMap = _deathMap[universeId];
                DeathRange[] updatedDeathMap = (from c in currentDeathMap select c.ResetCurrentNumberOfDeath()).ToArray();
                _deathMap[universeId] = updatedDeathMap;
                _highestLevelMap[universeId] = level;
                SaveResetNumberOfDeathOfUniverse(0, universeId);
            }
        }

        /// <summary>
        /// Writes each saved count into the range that holds the furthest level's index, and the
        /// other ranges stay at zero. Every saved key must also be a key of both maps, or the
        /// lookups throw.
        /// </summary>
        private void ResetToLastSession() {
            Dictionary<string, int> resetDeathByUniverses = GetResetNumberOfDeathOfUniverses();
            foreach (KeyValuePair<string, int> resetDeathByUniverse in resetDeathByUniverses) {
                DeathRange[] currentDeathMap = _deathMap[resetDeathByUniverse.Key];
                Level highestLevel = _highestLevelMap[resetDeathByUniverse.Key];
                int highestLevelIndex = GameModels.GetLevelIndexWithinUniverse(highestLevel);
                _deathMap[resetDeathByUniverse.Key] = (from c in currentDeathMap
                    select c.LevelRange.Contains(highestLevelIndex) ? c.SetCurrentNumberOfDeath(resetDeathByUniverse.Value) : c)
                    .ToArray();
            }
        }

        /// <summary>
        /// One path for all categories, so trackers of different categories read and overwrite the
        /// same universe entries.
        /// </summary>
        private static string ResetPersistentFilePath = Application.persistentDataPath + "/reset-game-death-tracking.dat";

        /// <summary>
        /// Reads the whole file, changes one universe entry and writes it all back, so the other
        /// universes keep their saved values.
        /// </summary>
        internal static void SaveResetNumberOfDeathOfUniverse(int numberOfDeath, string universeId) {
            Dictionary<string, int> resetDeathByUniverses = GetResetNumberOfDeathOfUniverses();
            resetDeathByUniverses[universeId] = numberOfDeath;

            File.WriteAllText(ResetPersistentFilePath, JsonConvert.SerializeObject(resetDeathByUniverses));
        }

        /// <summary>
        /// A missing file, malformed JSON or a JSON null all give an empty map; I/O errors while
        /// reading an existing file are not caught.
        /// </summary>
        internal static Dictionary<string, int> GetResetNumberOfDeathOfUniverses() {
            if (!File.Exists(ResetPersistentFilePath)) {
                return new Dictionary<string, int>();
            }

            try {
                Dictionary<string, int> dictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(ResetPersistentFilePath));
                return dictionary ?? new Dictionary<string, int>();
            } catch (JsonException) {
                return new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Builds fresh arrays on each call, so each tracker owns its counters. Targets grow with
        /// the level range: in the first table, index 75 falls in (50, 99) and fires at 20 deaths.
        /// </summary>
        private static Dictionary<string, DeathRange[]> DeathMapForCategorie(DeathCountTracker.Categorie categorie) {
            switch (categorie) {
                case DeathCountTracker.Categorie.UseAsticorn:
                    return new Dictionary<string, DeathRange[]> {
                        { "CLASSICAL_MUSIC_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 10), new DeathRange(new Range(50, 99), 20), new DeathRange(new Range(100, 149), 30), new DeathRange(new Range(150, 249), 40), } },
                        { "NEBULANE_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 10), new DeathRange(new Range(50, 99), 20), new DeathRange(new Range(100, 149), 30), new DeathRange(new Range(150, 249), 40), } },
                        { "COSMOS_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 20), new DeathRange(new Range(50, 99), 30), new DeathRange(new Range(100, 149), 40), } },
                    };
                case DeathCountTracker.Categorie.GiftAsticorn:
                    return new Dictionary<string, DeathRange[]> {
                        { "CLASSICAL_MUSIC_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 20), new DeathRange(new Range(50, 99), 30), new DeathRange(new Range(100, 149), 40), new DeathRange(new Range(150, 249), 50),} },
                        { "NEBULANE_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 20), new DeathRange(new Range(50, 99), 30), new DeathRange(new Range(100, 149), 40), new DeathRange(new Range(150, 249), 50),} },
                        { "COSMOS_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 30), new DeathRange(new Range(50, 99), 40), new DeathRange(new Range(100, 149), 50), } },
                    };
                case DeathCountTracker.Categorie.GiftSkipLevel:
                    return new Dictionary<string, DeathRange[]> {
                        { "CLASSICAL_MUSIC_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 30), new DeathRange(new Range(50, 99), 40), new DeathRange(new Range(100, 149), 50), new DeathRange(new Range(150, 249), 60),} },
                        { "NEBULANE_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 30), new DeathRange(new Range(50, 99), 40), new DeathRange(new Range(100, 149), 50), new DeathRange(new Range(150, 249), 60),} },
                        { "COSMOS_UNIVERSE", new[] {
                            new DeathRange(new Range(0, 49), 40), new DeathRange(new Range(50, 99), 50), new DeathRange(new Range(100, 149), 60),} },
                    };
            }

            // Reached only for a value outside the three enum members, such as a cast integer.
            throw new Exception("categorie not valide");
        }
    }
}
