/*
 * Turns each friend's saved universe progress into a run time, a world point and a segment on the
 * current world's run. From keeps only friends whose level index lies within this world's levels,
 * converts each one and sorts the results by time. For each friend, the level index relative to
 * the world's first level picks the matching checkpoint segment. The time is interpolated by level
 * progress between the midpoint of that checkpoint and the midpoint of the level's last segment.
 * The point is interpolated inside the segment holding that time. The Test methods check the
 * helpers on hand-built segments and throw on a mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook;
using FendaVex;

namespace Score
{
    public class InGameFriendProgress
    {
        public readonly FacebookFriend FacebookFriend;

        /// <summary>
        /// Run time of the friend's position, used as the sort key.
        /// </summary>
        public readonly float Time;
        
        public readonly Vector3 Point;
        
        /// <summary>
        /// Segment containing Time. The marker controller reads its direction and user action.
        /// </summary>
        public readonly GameSegment GameSegment;

        public InGameFriendProgress(FacebookFriend facebookFriend, float time, Vector3 point, GameSegment gameSegment)
        {
            FacebookFriend = facebookFriend;
            Time = time;
            Point = point;
            GameSegment = gameSegment;
        }

        /// <summary>
        /// gameSegments must be in run order, because checkpoints are counted by position, and
        /// linked through GetNextGameSegment, because the helpers walk those links. An empty friend
        /// list gives an empty result.
        /// </summary>
        public static List<InGameFriendProgress> From(List<FacebookFriend> friends, World world, List<GameSegment> gameSegments)
        {
            IEnumerable<FacebookFriend> friendsForWorld = FilterForWorld(friends, world);
            List<InGameFriendProgress> results = friendsForWorld
                .Select(friend => From(friend, world, gameSegments))
                .ToList();
            // Ascending by time, so the friend furthest behind comes first. List.Sort is not
            // stable, so friends with equal times may come in either order.
            results.Sort((progress1, progress2) => progress1.Time.CompareTo(progress2.Time));
            return results;
        }
        
        private static IEnumerable<FacebookFriend> FilterForWorld(IEnumerable<FacebookFriend> friends, World world)
        {
            // Example: if the first level has universe index 5 and the world has 3 levels, friends
            // at level indices 5 to 7 are kept.
            Level firstLevel = world.Levels[0];
            //Get overall level index
            int firstLevelIndexWithinUniverse = GameModels.GetLevelIndexWithinUniverse(firstLevel);
            int lastLevelIndexWithinUniverse = firstLevelIndexWithinUniverse + world.Levels.Length - 1;
            string universeId = GameModels.GetUniverseById(world.UniverseId).Id;
            //Filter friends
            return friends.Where(candidate => candidate.universeProgressById(universeId) != null &&
                                              candidate.universeProgressById(universeId).levelIndex >= firstLevelIndexWithinUniverse &&
                                              candidate.universeProgressById(universeId).levelIndex <= lastLevelIndexWithinUniverse);
        }

        private static InGameFriendProgress From(FacebookFriend friend, World world, IEnumerable<GameSegment> gameSegments)
        {
            //Compute
            UniverseProgressScore universeProgress = friend.universeProgressById(GameModels.GetUniverseById(world.UniverseId).Id);
            int firstLevelIndex = GameModels.GetLevelIndexWithinUniverse(world.Levels[0]);
            int friendLevelIndex = universeProgress.levelIndex;
            // Example: friend level index 6 and first level index 5 give 1, so the second
            // checkpoint segment is used.
            int friendLevelRelativeIndex = friendLevelIndex - firstLevelIndex;
            GameSegment friendCheckpointGameSegment = GetCheckPointGameSegment(gameSegments, friendLevelRelativeIndex);
            GameSegment friendLevelLastGameSegment = GetLastGameSegmentOfLevel(friendCheckpointGameSegment);
            // Example: checkpoint 10..20 has midpoint 15, and the level's last segment 40..50 has
            // midpoint 45, so the duration is 30. A levelProgress of 0.5 gives time 30, 0 gives 15
            // and 1 gives 45.
            float friendLevelCheckpointTime = (friendCheckpointGameSegment.StartTime + friendCheckpointGameSegment.EndTime) / 2;
            float friendLevelLastGameSegmentTime = (friendLevelLastGameSegment.StartTime + friendLevelLastGameSegment.EndTime) / 2;
            float levelDuration = friendLevelLastGameSegmentTime - friendLevelCheckpointTime;
            float friendProgressTime = friendLevelCheckpointTime + levelDuration * universeProgress.levelProgress;
            // Walks forward from the checkpoint, because the progress time is never before the
            // checkpoint's midpoint when levelProgress is 0 or more.
            GameSegment friendProgressGameSegment = GetFriendProgressGameSegment(friendCheckpointGameSegment, friendProgressTime);
            Vector3 friendProgressPoint = GetFriendProgressPoint(friendProgressGameSegment, friendProgressTime);
            return new InGameFriendProgress(friend, friendProgressTime, friendProgressPoint, friendProgressGameSegment);
        }

        /// <summary>
        /// Throws if the start is not a checkpoint, or if the links run out before reaching a
        /// segment that ends at or after the time.
        /// </summary>
        private static GameSegment GetFriendProgressGameSegment(GameSegment checkPointGameSegment, float friendProgressTime)
        {
            if (checkPointGameSegment.SegmentType != GameSegment.Type.CheckPoint)
            {
                throw new ArgumentException("GameSegment type expected was CheckPoint. Found: " + checkPointGameSegment.SegmentType);
            }
            GameSegment candidate = checkPointGameSegment;
            // Uses strict less-than, so a time equal to a segment's EndTime stays in that segment:
            // time 20 in segment 10..20 returns that segment.
            while (candidate.EndTime < friendProgressTime)
            {
                candidate = candidate.GetNextGameSegment();
                if (candidate == null)
                {
                    throw new ArgumentException("Unable to find a game segment for the progress time " + friendProgressTime);
                }
            }
            return candidate;
        }

        private static Vector3 GetFriendProgressPoint(GameSegment friendProgressGameSegment, float friendProgressTime)
        {
            float numerator = (friendProgressTime - friendProgressGameSegment.StartTime);
            float denominator = friendProgressGameSegment.EndTime - friendProgressGameSegment.StartTime;
            // Example: segment 10..20 at time 17 gives 7 / 10 = 0.7, which is 70% of the way from
            // StartPoint to EndPoint.
            float relativeFriendProgress = numerator / denominator;
            // A value outside 0..1 is logged and clamped, so the point stays on the segment's
            // ends.
            if (relativeFriendProgress < 0 || relativeFriendProgress > 1)
            {
                Debug.LogError("Relative progress not in  [0;1] range. Found: "+ relativeFriendProgress);
                relativeFriendProgress = Mathf.Clamp(relativeFriendProgress, 0, 1);
            }
            return Vector3.Lerp(friendProgressGameSegment.StartPoint, friendProgressGameSegment.EndPoint, relativeFriendProgress);
        }

        /// <summary>
        /// Returns the segment just before the next checkpoint, or the last linked segment. It
        /// returns the checkpoint itself when the checkpoint is followed directly by another
        /// checkpoint or by nothing.
        /// </summary>
        private static GameSegment GetLastGameSegmentOfLevel(GameSegment checkPointGameSegment)
        {
            if (checkPointGameSegment.SegmentType != GameSegment.Type.CheckPoint)
            {
                throw new ArgumentException("GameSegment type expected was CheckPoint. Found: " + checkPointGameSegment.SegmentType);
            }
            // Example from the test: in CP, P, P, CP, P, starting at the first CP returns the
            // third segment, and starting at the second CP returns the fifth.
            while (checkPointGameSegment.GetNextGameSegment() != null && checkPointGameSegment.GetNextGameSegment().SegmentType != GameSegment.Type.CheckPoint)
            {
                checkPointGameSegment = checkPointGameSegment.GetNextGameSegment();
            }
            return checkPointGameSegment;
        }

        /// <summary>
        /// Zero-based count over checkpoint segments only; other segments are skipped. It throws
        /// when the list has fewer checkpoints than the index needs.
        /// </summary>
        private static GameSegment GetCheckPointGameSegment(IEnumerable<GameSegment> gameSegments, int targetCheckPointIndex)
        {
            int currentCheckPointIndex = 0;
            foreach (var gameSegment in gameSegments)
            {
                if (gameSegment.SegmentType != GameSegment.Type.CheckPoint)
                {
                    continue;
                }
                if (currentCheckPointIndex == targetCheckPointIndex)
                {
                    return gameSegment;
                }
                currentCheckPointIndex++;
            }
            throw new ArgumentException("No check point found for index: " + targetCheckPointIndex);
        }

        public static void TestGetCheckPointGameSegment()
        {
            // The segments are not linked here, because this helper only iterates the list.
            GameSegment gameSegment1 = new GameSegment(GameSegment.Type.CheckPoint, 0, 1, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 0, Vector3.forward * 1);
            GameSegment gameSegment2 = new GameSegment(GameSegment.Type.Platform, 1, 2, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 1, Vector3.forward * 2);
            GameSegment gameSegment3 = new GameSegment(GameSegment.Type.Platform, 2, 3, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 2, Vector3.forward * 3);
            GameSegment gameSegment4 = new GameSegment(GameSegment.Type.CheckPoint, 3, 4, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 3, Vector3.forward * 4);
            GameSegment gameSegment5 = new GameSegment(GameSegment.Type.Platform, 4, 5, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 4, Vector3.forward * 5);
            List<GameSegment> gameSegments = new List<GameSegment>() {gameSegment1, gameSegment2, gameSegment3, gameSegment4, gameSegment5};
            GameSegment gameSegmentResult1 = GetCheckPointGameSegment(gameSegments, 0);
            if (gameSegmentResult1 != gameSegment1)
            {
                throw new ArgumentException("GetCheckPointGameSegment failed");
            }
            GameSegment gameSegmentResult2 = GetCheckPointGameSegment(gameSegments, 1);
            if (gameSegmentResult2 != gameSegment4)
            {
                throw new ArgumentException("GetCheckPointGameSegment failed");
            }
        }

        public static void TestGetLastGameSegmentOfLevel()
        {
            GameSegment gameSegment1 = new GameSegment(GameSegment.Type.CheckPoint, 0, 1, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 0, Vector3.forward * 1);
            GameSegment gameSegment2 = new GameSegment(GameSegment.Type.Platform, 1, 2, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 1, Vector3.forward * 2);
            GameSegment gameSegment3 = new GameSegment(GameSegment.Type.Platform, 2, 3, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 2, Vector3.forward * 3);
            GameSegment gameSegment4 = new GameSegment(GameSegment.Type.CheckPoint, 3, 4, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 3, Vector3.forward * 4);
            GameSegment gameSegment5 = new GameSegment(GameSegment.Type.Platform, 4, 5, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 4, Vector3.forward * 5);
            // Links are set here, because GetLastGameSegmentOfLevel follows GetNextGameSegment.
            gameSegment1.SetNextGameSegment(gameSegment2);
            gameSegment2.SetPreviousGameSegment(gameSegment1);
            gameSegment2.SetNextGameSegment(gameSegment3);
            gameSegment3.SetPreviousGameSegment(gameSegment2);
            gameSegment3.SetNextGameSegment(gameSegment4);
            gameSegment4.SetPreviousGameSegment(gameSegment3);
            gameSegment4.SetNextGameSegment(gameSegment5);
            gameSegment5.SetPreviousGameSegment(gameSegment4);
            GameSegment gameSegmentResult1 = GetLastGameSegmentOfLevel(gameSegment1);
            if (gameSegmentResult1 != gameSegment3)
            {
                throw new ArgumentException("TestGetLastGameSegmentOfLevel failed");
            }
            GameSegment gameSegmentResult2 = GetLastGameSegmentOfLevel(gameSegment4);
            if (gameSegmentResult2 != gameSegment5)
            {
                throw new ArgumentException("TestGetLastGameSegmentOfLevel failed");
            }
        }

        public static void TestGetFriendProgressPoint()
        {
            // The segment runs from z 10 to z 20 over time 10 to 20, so times 10, 20 and 17 must
            // give z 10, 20 and 17.
            GameSegment gameSegment1 = new GameSegment(GameSegment.Type.CheckPoint, 10, 20, GameUtils.Direction.Forward, GameUtils.UserAction.None, Vector3.forward * 10, Vector3.forward * 20);
            if (!GetFriendProgressPoint(gameSegment1, 10).Equals(Vector3.forward * 10))
            {
                throw new ArgumentException("GetFriendProgressPoint failed for progress time = 10");
            }
            if (!GetFriendProgressPoint(gameSegment1, 20).Equals(Vector3.forward * 20))
            {
                throw new ArgumentException("GetFriendProgressPoint failed for progress time = 20");
            }
            if (!GetFriendProgressPoint(gameSegment1, 17).Equals(Vector3.forward * 17))
            {
                throw new ArgumentException("GetFriendProgressPoint failed for progress time = 17");
            }
        }
    }
}
