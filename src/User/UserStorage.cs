/*
 * Persists each piece of user progress in its own file under Application.persistentDataPath, using
 * BinaryFormatter for both writing and reading. Every getter follows one pattern: a missing file
 * yields a default (null, false, or a new empty collection); otherwise the whole file is
 * deserialized and cast back to the saved type. Every saver replaces the file entirely through
 * File.Create, so the last save wins. Only the points-earned save runs off the calling thread; all
 * other methods block until the file is closed.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using JetBrains.Annotations;
using UnityEngine;

namespace User
{
    /// <summary>
    /// Holds no instance state: every path and the lock are static, so any instance reads and
    /// writes the same files.
    /// </summary>
    class UserStorage
    {
        /// <summary>
        /// File names are part of the saved format; renaming one makes previously written data
        /// unreachable, and the getter falls back to its default.
        /// </summary>
        static readonly string UnlockedLevelsFilePath =
            $"{Application.persistentDataPath}/user-unlocked-levels.dat";
        static readonly string UnlockedSkinIdsFilePath =
            $"{Application.persistentDataPath}/user-unlocked-skin-ids.dat";
        static readonly string NewSkinIdsFilePath =
            $"{Application.persistentDataPath}/user-new-skins-id.dat";
        static readonly string HighScoreFilePath =
            $"{Application.persistentDataPath}/user-high-score.dat";
        static readonly string WasRewardedForFacebookLoginFilePath =
            $"{Application.persistentDataPath}/user-was-rewarded-fb-connect.dat";
        static readonly string HasNoAdsFilePath =
            $"{Application.persistentDataPath}/user-has-no-ads.dat";
        static readonly string PointsEarnedFilePath =
            $"{Application.persistentDataPath}/points-earned";
        /// <summary>
        /// Monitor taken only by the background thread in SavePointsEarned, so two overlapping
        /// saves cannot write the points file at the same time.
        /// </summary>
        static readonly object PointsEarnedFileLock = new object();
        static readonly string TutorialFilePath =
            $"{Application.persistentDataPath}/tutorial";
        static readonly string ReadyForAdventureFilePath =
            $"{Application.persistentDataPath}/ready-for-adventure";
        static readonly string UserBirthdayFilePath =
            $"{Application.persistentDataPath}/user-birthday";

        /// <summary>
        /// Returns null when no birthday has been saved; BinaryFormatter needs UserBirthday to be
        /// serializable for both this read and the save below.
        /// </summary>
        [CanBeNull]
        internal UserBirthday GetSavedUserBirthday()
        {
            if (!File.Exists(UserBirthdayFilePath))
            {
                return null;
            }

            // The using block closes the file even when Deserialize throws on a corrupt or
            // truncated file, so the exception reaches the caller with no handle left open.
            using (var file = File.OpenRead(UserBirthdayFilePath))
            {
                var bf = new BinaryFormatter();
                // The cast throws InvalidCastException if the file holds a different type, for
                // example when the saved type is changed after files already exist.
                return (UserBirthday) bf.Deserialize(file);
            }
        }

        internal void SaveUserBirthday(UserBirthday userBirthday)
        {
            // File.Create truncates an existing file before writing, so a save that fails partway
            // can leave a partial file that the getter then fails to read.
            using (var file = File.Create(UserBirthdayFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, userBirthday);
            }
        }

        /// <summary>
        /// An absent file means the screen has not been seen; the flag becomes true only after a
        /// save writes it.
        /// </summary>
        internal bool GetHasSeenReadyForAdventureScreen()
        {
            if (!File.Exists(ReadyForAdventureFilePath))
            {
                return false;
            }

            using (var file = File.OpenRead(ReadyForAdventureFilePath))
            {
                var bf = new BinaryFormatter();
                return (bool) bf.Deserialize(file);
            }
        }

        internal void SaveHasSeenReadyForAdventureScreen(bool hasSeenReadyForAdventureScreen)
        {
            using (var file = File.Create(ReadyForAdventureFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, hasSeenReadyForAdventureScreen);
            }
        }

        internal List<string> GetSavedNewSkins()
        {
            if (!File.Exists(NewSkinIdsFilePath))
            {
                return new List<string>();
            }

            using (var file = File.OpenRead(NewSkinIdsFilePath))
            {
                var bf = new BinaryFormatter();
                return (List<string>) bf.Deserialize(file);
            }
        }

        internal void SaveNewSkins(List<string> newSkins)
        {
            using (var file = File.Create(NewSkinIdsFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, newSkins);
            }
        }

        internal List<string> GetSavedUnlockedSkinIds()
        {
            if (!File.Exists(UnlockedSkinIdsFilePath))
            {
                return new List<string>();
            }

            using (var file = File.OpenRead(UnlockedSkinIdsFilePath))
            {
                var bf = new BinaryFormatter();
                return (List<string>) bf.Deserialize(file);
            }
        }

        internal void SaveUnlockedSkinIds(List<string> skinIds)
        {
            using (var file = File.Create(UnlockedSkinIdsFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, skinIds);
            }
        }

        /// <summary>
        /// Returns the saved map from string keys to lists of ints, or a new empty map when nothing
        /// has been saved.
        /// </summary>
        internal Dictionary<string, List<int>> GetSavedUnlockedLevels()
        {
            if (!File.Exists(UnlockedLevelsFilePath))
            {
                return new Dictionary<string, List<int>>();
            }

            using (var file = File.OpenRead(UnlockedLevelsFilePath))
            {
                var bf = new BinaryFormatter();
                return (Dictionary<string, List<int>>) bf.Deserialize(file);
            }
        }

        internal void SaveUnlockedLevels(Dictionary<string, List<int>> unlockedLevels)
        {
            using (var file = File.Create(UnlockedLevelsFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, unlockedLevels);
            }
        }

        /// <summary>
        /// Writes the whole score table at once; entries missing from the passed dictionary are
        /// gone from the file after this call.
        /// </summary>
        internal void SaveScore(Dictionary<string, float> scoreTable)
        {
            using (var file = File.Create(HighScoreFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, scoreTable);
            }
        }

        internal Dictionary<string, float> GetScore()
        {
            if (!File.Exists(HighScoreFilePath))
            {
                return new Dictionary<string, float>();
            }

            using (var file = File.OpenRead(HighScoreFilePath))
            {
                var bf = new BinaryFormatter();
                return (Dictionary<string, float>) bf.Deserialize(file);
            }
        }

        /// <summary>
        /// Defaults to false, so a user with no saved record counts as not yet rewarded.
        /// </summary>
        internal bool GetWasRewardedForFacebookLogin()
        {
            if (!File.Exists(WasRewardedForFacebookLoginFilePath))
            {
                return false;
            }

            using (var file = File.OpenRead(WasRewardedForFacebookLoginFilePath))
            {
                var bf = new BinaryFormatter();
                return (bool) bf.Deserialize(file);
            }
        }

        internal void SaveWasRewardedForFacebookLogin(bool wasRewarded)
        {
            using (var file = File.Create(WasRewardedForFacebookLoginFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, wasRewarded);
            }
        }

        internal bool GetHasNoAds()
        {
            if (!File.Exists(HasNoAdsFilePath))
            {
                return false;
            }

            using (var file = File.OpenRead(HasNoAdsFilePath))
            {
                var bf = new BinaryFormatter();
                return (bool) bf.Deserialize(file);
            }
        }

        internal void SaveHasNoAds(bool hasNoAds)
        {
            using (var file = File.Create(HasNoAdsFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, hasNoAds);
            }
        }

        /// <summary>
        /// Because saves run in the background, a read right after SavePointsEarned can return the
        /// previous contents, or an empty map if the first save has not created the file yet.
        /// </summary>
        internal Dictionary<string, float> GetPointsEarned()
        {
            if (!File.Exists(PointsEarnedFilePath))
            {
                return new Dictionary<string, float>();
            }

            using (var file = File.OpenRead(PointsEarnedFilePath))
            {
                var bf = new BinaryFormatter();
                return (Dictionary<string, float>) bf.Deserialize(file);
            }
        }

        /// <summary>
        /// Written on a background thread and not joined: the method returns before the file is
        /// written. A copy of the dictionary is written, one save at a time.
        /// </summary>
        internal void SavePointsEarned(Dictionary<string, float> pointsEarned)
        {
            // The snapshot is taken on the calling thread, so later changes to the caller's
            // dictionary neither reach the file nor disturb the enumeration during serialization.
            var pointsEarnedCopy = new Dictionary<string, float>(pointsEarned);
            var saveThread = new Thread(delegate ()
            {
                // Without this lock, two quick saves would open the same file at once.
                lock (PointsEarnedFileLock)
                using (var file = File.Create(PointsEarnedFilePath))
                {
                    var bf = new BinaryFormatter();
                    bf.Serialize(file, pointsEarnedCopy);
                }
            });
            // Any exception thrown while writing stays on the background thread and never reaches
            // the caller of SavePointsEarned.
            saveThread.Start();
        }

        /// <summary>
        /// The tutorial flag reads false until SaveTutorialDiscovered(true) has written the file.
        /// </summary>
        internal bool GetTutorialDiscovered()
        {
            if (!File.Exists(TutorialFilePath))
            {
                return false;
            }

            using (var file = File.OpenRead(TutorialFilePath))
            {
                var bf = new BinaryFormatter();
                return (bool) bf.Deserialize(file);
            }
        }

        internal void SaveTutorialDiscovered(bool tutorialDiscovered)
        {
            using (var file = File.Create(TutorialFilePath))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(file, tutorialDiscovered);
            }
        }
    }
}
