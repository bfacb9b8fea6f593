/*
 * Holds the player's progress in one shared, lazily created instance: unlocked levels and skins,
 * new-skin markers, per-universe scores, points per level, birthday, and the no-ads and tutorial
 * flags. The constructor loads every collection from UserStorage once. Each mutator then updates
 * memory and writes the changed collection back. Unlocking a level can raise the universe score to
 * that level's position, unlock a skin and refresh a per-universe cache of the last available
 * level. Listeners learn of changes through events for new levels, unlocked skins, the new-skin
 * flag and the no-ads purchase.
 */
using Skins;
using End;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FendaVex;
using FenroVioAds;

namespace User
{
    public class UserManager
    {
        private static UserManager _sInstance;
        
        private readonly UserStorage _userStorage;

        public FendaVex.World LastPlayedWorld;

        /// <summary>
        /// Keyed by world id; each list holds the unlocked level indexes within that world. Default
        /// levels, and the first level of an unlocked universe, count as available without
        /// appearing here.
        /// </summary>
        private readonly Dictionary<string, List<int>> _unlockedLevels;

        /// <summary>
        /// Keyed by Level.UniqueKey.
        /// </summary>
        private readonly Dictionary<string, float> _pointsEarned;

        private readonly List<string> _unlockedSkinIds;

        /// <summary>
        /// Skins unlocked but not yet marked as seen; HasNewSkins is true while this list has
        /// entries.
        /// </summary>
        private readonly List<string> _newSkinIds;

        /// <summary>
        /// A cache filled on demand by GetLastAvailableLevel and never persisted.
        /// RecomputeLastAvailableLevel refreshes only universes already in it.
        /// </summary>
        private readonly Dictionary<string, Level> _lastAvailableLevelByUniverse;

        /// <summary>
        /// Keyed by universe id. Level unlocks raise the value to a level's index within the
        /// universe, and HasFinishedUniverse compares its truncated value with the last level's
        /// index.
        /// </summary>
        private readonly Dictionary<string, float> _scores;

        private UserBirthday _userBirthday;

        private bool _tutorialDiscovered;
        private bool _readyForAdventureScreenSeen;
        private bool _hasNoAds;

        public UserSocialModule SocialModule;

        /// <summary>
        /// Returns the live list, so callers see the stored collection directly and can change it.
        /// </summary>
        public List<string> newSkinIds
        {
            get
            {
                return _newSkinIds;
            }
        }

        /// <summary>
        /// Private, so instances come only from GetInstance. LastPlayedWorld and SocialModule are
        /// not set here and stay null until assigned from outside; OnNewScorePerformed calls
        /// SocialModule.
        /// </summary>
        private UserManager()
        {
            _userStorage = new UserStorage();

            _unlockedLevels = _userStorage.GetSavedUnlockedLevels();
            _unlockedSkinIds = _userStorage.GetSavedUnlockedSkinIds();
            _newSkinIds = _userStorage.GetSavedNewSkins();
            _scores = _userStorage.GetScore();
            _hasNoAds = _userStorage.GetHasNoAds();
            _pointsEarned = _userStorage.GetPointsEarned();
            _userBirthday = _userStorage.GetSavedUserBirthday();

            _tutorialDiscovered = _userStorage.GetTutorialDiscovered();
            _readyForAdventureScreenSeen = _userStorage.GetHasSeenReadyForAdventureScreen();
            
            _lastAvailableLevelByUniverse = new Dictionary<string, Level>();
        }

        public static UserManager GetInstance()
        {
            // Created on the first call and reused afterwards, so every caller shares one loaded
            // state.
            return _sInstance ?? (_sInstance = new UserManager());
        }

        public bool IsUserBirthday()
        {
            if (_userBirthday == null)
            {
                return false;
            }

            // Uses the device's local date. A birthday stored as February 29 matches only in leap
            // years.
            var now = System.DateTime.Now;

            return now.Month == _userBirthday.Month && now.Day == _userBirthday.Day;
        }

        public void SetUserBirthday(int month, int day)
        {
            _userBirthday = new UserBirthday(month, day);
            _userStorage.SaveUserBirthday(_userBirthday);
        }

        public bool HasSeenReadyForAdventureScreen()
        {
            return _readyForAdventureScreenSeen;
        }

        public void MarkReadyForAdventureScreenAsSeen()
        {
            // The early return means storage is written at most once per instance.
            if (_readyForAdventureScreenSeen)
            {
                return;
            }

            _readyForAdventureScreenSeen = true;
            _userStorage.SaveHasSeenReadyForAdventureScreen(true);
        }

        public bool HasDiscoveredTutorial()
        {
            return _tutorialDiscovered;
        }

        public void MarkTutorialAsDiscovered()
        {
            if (_tutorialDiscovered)
            {
                return;
            }
            _tutorialDiscovered = true;
            _userStorage.SaveTutorialDiscovered(true);
        }

        public float GetPointsEarned(Level level)
        {
            // Levels that were never scored return 0.
            return _pointsEarned.ContainsKey(level.UniqueKey) ? _pointsEarned[level.UniqueKey] : 0;
        }

        public void SetPointsEarned(Level level, float pointsEarned)
        {
            _pointsEarned[level.UniqueKey] = pointsEarned;
            _userStorage.SavePointsEarned(_pointsEarned);
        }
        
        /// <summary>
        /// The bulk variant is keyed by level unique-key strings. Int values are stored as floats,
        /// a later entry with the same key overwrites an earlier one, and storage is written once
        /// after the loop.
        /// </summary>
        public void SetPointsEarned(List<KeyValuePair<string, int>> pointsPerLevel)
        {
            foreach (var pointsPerSingleLevel in pointsPerLevel)
            {
                _pointsEarned[pointsPerSingleLevel.Key] = pointsPerSingleLevel.Value;
            }
            _userStorage.SavePointsEarned(_pointsEarned);
        }

        public bool HasNewSkins()
        {
            return _newSkinIds.Count > 0;
        }

        public event OnHasNewSkinsChanged HasNewSkinsChanged;

        /// <summary>
        /// A skin already in the list is ignored. HasNewSkinsChanged fires only when the flag goes
        /// from false to true: adding the first new skin raises it with true, adding a second does
        /// not.
        /// </summary>
        private void MarkSkinAsNew(string skinId)
        {
            if (_newSkinIds.Contains(skinId))
            {
                return;
            }
            var hasNewSkinsBefore = HasNewSkins();
            _newSkinIds.Add(skinId);
            _userStorage.SaveNewSkins(_newSkinIds);
            var hasNewSkinsAfter = HasNewSkins();
            if (hasNewSkinsBefore != hasNewSkinsAfter)
            {
                TriggerHasNewSkinsChangedEvent(hasNewSkinsAfter);
            }
        }

        public void MarkAllSkinsAsNotNew()
        {
            // Past this return the list had entries, so clearing it flips the flag and the event
            // is raised with false.
            if (_newSkinIds.Count == 0)
            {
                return;
            }
            var hasNewSkinsBefore = HasNewSkins();
            _newSkinIds.Clear();
            _userStorage.SaveNewSkins(_newSkinIds);
            var hasNewSkinsAfter = HasNewSkins();
            if (hasNewSkinsBefore != hasNewSkinsAfter)
            {
                TriggerHasNewSkinsChangedEvent(hasNewSkinsAfter);
            }
        }

        public bool IsSkinAvailable(Skin skin)
        {
            // Default skins are available without an entry in the unlocked list.
            return skin.DefaultSkin || HasUnlockedSkin(skin.Id);
        }

        /// <summary>
        /// Returns false with no side effects when the skin is already unlocked. Otherwise the
        /// steps run in this order: persist, mark as new (which may raise HasNewSkinsChanged),
        /// raise SkinUnlockedEvent, then log the stat.
        /// </summary>
        public bool UnlockSkin(string skinId)
        {
            if (_unlockedSkinIds.Contains(skinId))
            {
                return false;
            }
            _unlockedSkinIds.Add(skinId);
            _userStorage.SaveUnlockedSkinIds(_unlockedSkinIds);
            MarkSkinAsNew(skinId);

            TriggerSkinUnlocked(skinId);
            ApplicationGraph.GetStatsManager().LogUnicornSkinUnlocked();

            return true;
        }

        public event OnSkinUnlocked SkinUnlockedEvent;

        public event OnNewLevelsUnlocked NewLevelUnlocked;

        public bool IsLevelAvailable(Level level)
        {
            return level.DefaultLevel || HasUnlockedLevel(level.WorldId, level.Index);
        }

        /// <summary>
        /// Returns false for default or already unlocked levels; otherwise UnlockLevelInternal does
        /// the work and raises NewLevelUnlocked for this one level.
        /// </summary>
        public bool UnlockLevel(Level level)
        {
            if (IsLevelAvailable(level))
            {
                return false;
            }
            return UnlockLevelInternal(level);
        }

        public void UnlockLevels(List<Level> levels)
        {
            // Filtered eagerly with ToList before the batch runs.
            var levelsToProcess = from level in levels where !IsLevelAvailable(level) select level;
            UnlockLevelsInternal(levelsToProcess.ToList());
        }

        public event OnNoAdsProductUnlocked NoAdsProductUnlocked;

        /// <summary>
        /// There is no guard against repeat calls: each call saves again, raises
        /// NoAdsProductUnlocked again, cancels the interstitial, hides the banner and subscribes to
        /// the channel again.
        /// </summary>
        public void UnlockNoAds()
        {
            _hasNoAds = true;
            _userStorage.SaveHasNoAds(true);

            if (NoAdsProductUnlocked != null)
            {
                NoAdsProductUnlocked();
            }

            ApplicationGraph.GetAdManager().cancelInterstitial();

            // _hasNoAds was set to true above, so this line sets BannerShown to false.
            BannerUIManager.instance.BannerShown = !_hasNoAds;
            
            EndSdk.SubscribeToChannel(EndSdk.NoAdsChannelName);
        }

        public bool HasNoAds()
        {
            return _hasNoAds;
        }

        /// <summary>
        /// Returns null and spends nothing when no skip is left. The consumable is spent after
        /// SkipLevelForUniverse even when that level was already available.
        /// </summary>
        public Level ConsumeSkipLevelForUniverse(string universeId)
        {
            var skipLevel = ApplicationGraph.GetConsumablesManager().GetOrCreateConsumable<Consumables.SkipLevel>();
            
            if (skipLevel.CurrentAmount <= 0)
            {
                return null;
            }
            
            Level skippedLevel = SkipLevelForUniverse(universeId);
            skipLevel.Consume();

            return skippedLevel;
        }

        public Level SkipLevelForUniverse(string universeId)
        {
            Level lastAvailableLevel = GetLastAvailableLevel(universeId);
            // The level after the end of the unbroken run of available levels. UnlockLevel returns
            // false if that level is already available, but the level is returned either way.
            Level nextLevelToUnlock = GameModels.GetNextLevel(lastAvailableLevel);
            UnlockLevel(nextLevelToUnlock);
            return nextLevelToUnlock;
        }

        private bool HasUnlockedSkin(string skinId)
        {
            return _unlockedSkinIds.Contains(skinId);
        }

        private bool HasUnlockedLevel(string worldId, int levelIndex)
        {
            var world = GameModels.GetWorldById(worldId);
            var universe = GameModels.GetUniverseById(world.UniverseId);
            
            // The first level of a universe's first world is available as soon as the universe is
            // unlocked, with no entry in _unlockedLevels. Level 0 of any later world still needs
            // an entry.
            if (levelIndex == 0 &&
                HasUnlockedUniverse(universe.Id) &&
                universe.Worlds[0].Id.Equals(worldId))
            {
                return true;
            }

            if (!_unlockedLevels.ContainsKey(worldId))
            {
                return false;
            }
            
            return _unlockedLevels[worldId].Contains(levelIndex);
        }

        private bool UnlockLevelInternal(Level level)
        {
            var levelIndex = level.Index;
            var worldId = level.WorldId;
            if (HasUnlockedLevel(worldId, levelIndex))
            {
                return false;
            }
            if (!_unlockedLevels.ContainsKey(worldId))
            {
                _unlockedLevels[worldId] = new List<int>();
            }

            // Example: unlocking the level at position 5 in its universe while the universe score
            // is 3 raises the score to 5.
            var universeId = GameModels.GetWorldById(worldId).UniverseId;
            SyncUserProgressWithJustUnlockedLevel(universeId, level);

            _unlockedLevels[worldId].Add(levelIndex);
            _userStorage.SaveUnlockedLevels(_unlockedLevels);

            // Refreshes the cached last available level if this universe is cached, so a later
            // SkipLevelForUniverse starts from the new position.
            RecomputeLastAvailableLevel(universeId);

            ApplicationGraph.GetStatsManager().LogLevelUnlocked(level);

            if (level.IdOfSkinToUnlock != null)
            {
                // A level may carry a skin reward; UnlockSkin ignores skins that are already
                // owned.
                UnlockSkin(level.IdOfSkinToUnlock);
            }

            // Raised once per single-level unlock, after storage and the cache are updated.
            TriggerNewLevelsUnlockedEvent();
            return true;
        }

        private void UnlockLevelsInternal(IEnumerable<Level> levels)
        {
            // The query is lazy, so each level is tested when the loop reaches it, after earlier
            // iterations have added their indexes. A level listed twice is therefore processed
            // once.
            var notAlreadyUnlockedLevels = from level in levels where !HasUnlockedLevel(level.WorldId, level.Index) select level;
            var anyLevelNotPreviouslyUnlocked = false;
            var impactedUniverses = new List<string>();
            foreach (var level in notAlreadyUnlockedLevels)
            {
                var worldId = level.WorldId;
                if (!_unlockedLevels.ContainsKey(worldId))
                {
                    _unlockedLevels[worldId] = new List<int>();
                }
                _unlockedLevels[worldId].Add(level.Index);
                anyLevelNotPreviouslyUnlocked = true;

                if (level.IdOfSkinToUnlock != null)
                {
                    UnlockSkin(level.IdOfSkinToUnlock);
                }
                
                var universeId = GameModels.GetWorldById(worldId).UniverseId;
                if (!impactedUniverses.Contains(universeId))
                {
                    impactedUniverses.Add(universeId);
                }

                SyncUserProgressWithJustUnlockedLevel(universeId, level);
            }
            // The level write, the cache refreshes and the event happen once for the whole batch,
            // and only if at least one level was new. An empty or fully unlocked list changes
            // nothing.
            if (anyLevelNotPreviouslyUnlocked)
            {
                _userStorage.SaveUnlockedLevels(_unlockedLevels);
                foreach (var universeId in impactedUniverses)
                {
                    RecomputeLastAvailableLevel(universeId);
                }
                TriggerNewLevelsUnlockedEvent();
            }
        }

        /// <summary>
        /// Raises the universe score to the level's index within the universe and never lowers it.
        /// Example: index 7 with a score of 4.0 stores 7.0; with a score of 9.0 nothing changes.
        /// </summary>
        private void SyncUserProgressWithJustUnlockedLevel(string universeId, Level level)
        {
            var levelPlayIndex = GameModels.GetLevelIndexWithinUniverse(level);
            var levelScore = (float)levelPlayIndex;
            
            var currentUniverseScore = GetScoreForUniverse(universeId);
            
            if (levelScore > currentUniverseScore)
            {
                SetScoreForUniverse(universeId, levelScore);
            }
        }

        /// <summary>
        /// Computed on the first request for each universe and then served from the cache; the
        /// unlock paths refresh cached entries.
        /// </summary>
        public Level GetLastAvailableLevel(string universeId)
        {
            if (_lastAvailableLevelByUniverse.ContainsKey(universeId))
            {
                return _lastAvailableLevelByUniverse[universeId];
            }

            var lastAvailableLevel = ComputeLastAvailableLevel(universeId);
            _lastAvailableLevelByUniverse.Add(universeId, lastAvailableLevel);
            return lastAvailableLevel;
        }

        public float GetScoreForUniverse(string universeId)
        {
            if (_scores.ContainsKey(universeId))
            {
                return _scores[universeId];
            }
            return 0f;
        }

        public void SetScoreForUniverse(string universeId, float score)
        {
            _scores[universeId] = score;
            _userStorage.SaveScore(_scores);
        }

        /// <summary>
        /// Reports the score through SocialModule, settles the stored score inside its callback,
        /// then posts the resulting level index.
        /// </summary>
        public void OnNewScorePerformed(string universeId, float score, Level startLevel, Level endLevel)
        {
            SocialModule.UpdateUserScore(
                universeId, 
                score, 
                startLevel, 
                endLevel, 
                (result, universeProgressScore) =>
                {
                    // When the service fails or returns no progress, the local score can only
                    // rise: a new 12 over a stored 10 stores 12, while a new 8 keeps 10.
                    if(result == SocialPackage.StandardResult.Failure || universeProgressScore == null)
                    {
                        var currentScore = GetScoreForUniverse(universeId);
                        if (score > currentScore)
                        {
                            SetScoreForUniverse(universeId, score);
                        }
                    }
                    else
                    {
                        // On success the service value replaces the local score as it is, even
                        // when it is lower than the stored one.
                        SetScoreForUniverse(universeId, universeProgressScore.formattedValue);
                    }

                    // Reads back whichever value was stored above, converts it to a level index
                    // and posts that; the post result is ignored.
                    var totalScoreReported = GetScoreForUniverse(universeId);
                    var levelIndexReported = Score.UniverseProgressScore.fromScore(totalScoreReported, universeId).levelIndex;
                    ApplicationGraph.GetGameCenterManager().postScore(levelIndexReported, universeId, (success) => {});
                });
        }

        /// <summary>
        /// A universe with no requirement counts as unlocked. The universe id "ANY_UNIVERSE"
        /// accepts any universe's score reaching the threshold, including this universe's own;
        /// otherwise the named universe's score must reach it.
        /// </summary>
        public bool HasUnlockedUniverse(string universeId)
        {
            var universe = GameModels.GetUniverseById(universeId);
            if (universe.ProgressNeededToUnlock == null)
            {
                return true;
            }
            if (universe.ProgressNeededToUnlock.universeId.Equals("ANY_UNIVERSE"))
            {
                foreach (var universeToCheck in GameModels.GetAllUniverses())
                {
                    if (GetScoreForUniverse(universeToCheck.Id) >= universe.ProgressNeededToUnlock.formattedValue)
                    {
                        return true;
                    }
                }
                return false;
            }
            return GetScoreForUniverse(universe.ProgressNeededToUnlock.universeId) >= universe.ProgressNeededToUnlock.formattedValue;
        }

        public bool HasFinishedUniverse(string universeId)
        {
            // Example: a universe whose last level is at index 19 needs a score of at least 20. A
            // score of 19.9 truncates to 19 and does not count.
            var score = _scores.ContainsKey(universeId) ? _scores[universeId] : 0;
            var universe = GameModels.GetUniverseById(universeId);
            var lastWorld = universe.Worlds[universe.Worlds.Length - 1];
            var lastLevel = lastWorld.Levels[lastWorld.Levels.Length - 1];
            var levelIndex = GameModels.GetLevelIndexWithinUniverse(lastLevel);
            return (int)score >= levelIndex + 1;
        }

        private void TriggerHasNewSkinsChangedEvent(bool hasNewSkins)
        {
            if (HasNewSkinsChanged != null)
            {
                HasNewSkinsChanged(hasNewSkins);
            }
        }

        private void TriggerSkinUnlocked(string skinId)
        {
            if (SkinUnlockedEvent != null)
            {
                SkinUnlockedEvent(skinId);
            }
        }

        private void TriggerNewLevelsUnlockedEvent()
        {
            if (NewLevelUnlocked != null)
            {
                NewLevelUnlocked();
            }
        }

        private void RecomputeLastAvailableLevel(string universeId)
        {
            // Universes never requested stay uncached; GetLastAvailableLevel computes them fresh
            // when first asked.
            if (!_lastAvailableLevelByUniverse.ContainsKey(universeId))
            {
                return;
            }

            var lastAvailableLevel = ComputeLastAvailableLevel(universeId);
            _lastAvailableLevelByUniverse[universeId] = lastAvailableLevel;
        }

        private Level ComputeLastAvailableLevel(string universeId)
        {
            var universe = GameModels.GetUniverseById(universeId);
            var worlds = universe.Worlds;
            return GetLastAvailableLevel(worlds);
        }

        /// <summary>
        /// Walks the worlds and their levels in order and stops at the first unavailable level,
        /// returning the one before it. Example: if levels 0 to 2 of the first world are available
        /// and level 3 is not, the result is level 2, even when later levels are available. If the
        /// very first level is unavailable, it is still returned.
        /// </summary>
        private Level GetLastAvailableLevel(World[] worlds)
        {
            Level bestLevelSoFar = worlds.First().Levels.First();
            foreach (var world in worlds)
            {
                foreach (var level in world.Levels)
                {
                    if (!IsLevelAvailable(level))
                    {
                        return bestLevelSoFar;
                    }
                    bestLevelSoFar = level;
                }
            }
            return bestLevelSoFar;
        }

        public bool WasRewardedForFacebookLogin()
        {
            return _userStorage.GetWasRewardedForFacebookLogin();
        }

        /// <summary>
        /// Marks the reward as given, then unlocks the skin; UnlockSkin does nothing if the skin is
        /// already owned.
        /// </summary>
        public void OnRewardForFacebookLogin()
        {
            _userStorage.SaveWasRewardedForFacebookLogin(true);
            UnlockSkin(SkinConstants.FacebookLoginRewardSkinId);
        }

        public delegate void OnHasNewSkinsChanged(bool hasNewSkins);

        public delegate void OnNewLevelsUnlocked();

        public delegate void OnNoAdsProductUnlocked();

        public delegate void OnSkinUnlocked(string skinUnlockedId);
    }
}
