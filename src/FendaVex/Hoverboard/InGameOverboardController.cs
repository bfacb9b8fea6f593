/*
 * Places the collectibles that unlock other universes (a key and a hoverboard) on a run's track,
 * and records when the player catches one. Init builds the two entries, each tied to the universe
 * it unlocks. ComputeOverboardTime has to run before PrepareOverboardForSegment, because it sets
 * the track time that each segment is checked against. Both public methods start from
 * GetCollectibleForWorld, which picks the entry, if any, that belongs to the current world. A
 * spawned indicator's caught event is saved through UniverseUnlockInGameStorage and raised again
 * as HasCatchedCollectible. Reset unsubscribes from spawned indicators, destroys them and zeroes
 * their times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVex;
using JetBrains.Annotations;
using UnityEngine;

#pragma warning disable CS0618

namespace FendaVex.Hoverboard
{
	public class InGameOverboardController : MonoBehaviour
	{
		public HoverboardIndicator HoverboardIndicator;
		public KeyToSecondUniverseIndicator KeyIndicator;

		/// <summary>
		/// Init replaces this with a new instance on Awake, so any value assigned in the inspector
		/// is overwritten.
		/// </summary>
		public UniverseUnlockInGameStorage UniverseUnlockInGameStorage;

		public static readonly string Hoverboard_collectible_id = "hoverboard";
		public static readonly string Key_collectible_id = "key_to_universe_2";
		
		/// <summary>
		/// Order matters: GetCollectibleForWorld returns the first entry that matches, so the key
		/// is checked before the hoverboard.
		/// </summary>
		private List<CollectibleObject> _objectsToCollect;

		public delegate void OnHasCatchedCollectible(string id);

		public event OnHasCatchedCollectible HasCatchedCollectible;

		/// <summary>
		/// TimeInWorld stays 0 until ComputeOverboardTime sets it. A non-null
		/// instantiateCollectible marks the entry as already spawned, which blocks a second spawn.
		/// </summary>
		private class CollectibleObject
		{
			public string id;
			public MonoBehaviour CollectiblePrefab;
			public Universe UniverseToUnlock;
			public World WorldToCollectFrom;
			public float TimeInWorld;
			public GameObject instantiateCollectible;

			public CollectibleObject(string id, MonoBehaviour collectiblePrefab, Universe universeToUnlock)
			{
				this.id = id;
				this.CollectiblePrefab = collectiblePrefab;
				this.UniverseToUnlock = universeToUnlock;
			}
		}

		private void Awake()
		{
			Init();
		}

		private void Init()
		{
			_objectsToCollect  = new List<CollectibleObject>();
			UniverseUnlockInGameStorage = new UniverseUnlockInGameStorage();
			
			// KeyIndicator and HoverboardIndicator serve as prefabs and are read here during
			// Awake, so they must already be assigned in the inspector.
			_objectsToCollect.Add(new CollectibleObject(Key_collectible_id, KeyIndicator, GameModels.GetUniverseById("NEBULANE_UNIVERSE")));
			_objectsToCollect.Add(new CollectibleObject(Hoverboard_collectible_id, HoverboardIndicator, GameModels.GetUniverseById("COSMOS_UNIVERSE")));
		}
		
		/// <summary>
		/// Spawns the collectible in the one segment whose time range holds TimeInWorld, at the
		/// matching point along the segment. Example: StartTime 10, EndTime 14 and TimeInWorld 11
		/// give a fraction of 0.25, a quarter of the way from StartPoint to EndPoint.
		/// </summary>
		public void PrepareOverboardForSegment(GameSegment gameSegment, World world)
		{
			CollectibleObject collectibleObject = GetCollectibleForWorld(world);

			if(collectibleObject == null) return;

			// The range is half-open, so a time that falls exactly on a boundary spawns only in
			// the later segment.
			if (gameSegment.StartTime > collectibleObject.TimeInWorld || gameSegment.EndTime <= collectibleObject.TimeInWorld)
			{
				return;
			}

			if (collectibleObject.instantiateCollectible != null)
			{
				return;
			}

			float segmentTimeLength = gameSegment.EndTime - gameSegment.StartTime;
			Vector3 collectiblePosition = Vector3.Lerp(gameSegment.StartPoint, gameSegment.EndPoint,
				(collectibleObject.TimeInWorld - gameSegment.StartTime) / segmentTimeLength);

			collectibleObject.instantiateCollectible = Instantiate(collectibleObject.CollectiblePrefab.gameObject, collectiblePosition,
				collectibleObject.CollectiblePrefab.gameObject.transform.rotation);
			
			if (collectibleObject.instantiateCollectible.GetComponent<HoverboardIndicator>() != null)
			{
				// Only x and z come from the interpolated point. The height becomes half the mesh
				// height plus 0.2, so a mesh 1 unit tall sits at y 0.7.
				Vector3 hoverboardPosition = new Vector3(collectiblePosition.x,
					collectibleObject.instantiateCollectible.GetComponent<HoverboardIndicator>().hoverboard.GetComponent<MeshRenderer>().bounds
						.size.y * .5f + 0.2f, collectiblePosition.z);
				collectibleObject.instantiateCollectible.transform.position = hoverboardPosition;

				// This subscription is removed again in Reset.
				collectibleObject.instantiateCollectible.GetComponent<HoverboardIndicator>().HasCatchedOverboard +=
					InternalOnHasCatchedCollectible;
			}

			if (collectibleObject.instantiateCollectible.GetComponent<KeyToSecondUniverseIndicator>() != null)
			{
				Vector3 keyPosition = new Vector3(collectiblePosition.x,
					collectibleObject.instantiateCollectible.GetComponent<KeyToSecondUniverseIndicator>().key.GetComponentInChildren<MeshRenderer>().bounds.size.y *
					.5f + 0.2f, collectiblePosition.z);
				collectibleObject.instantiateCollectible.transform.position = keyPosition;
				// The idle particle is turned on here, and KeyToSecondUniverseIndicator turns it
				// off again when the key is caught.
				collectibleObject.instantiateCollectible.GetComponent<KeyToSecondUniverseIndicator>().IdlParticle
					.gameObject.SetActive(true);
				collectibleObject.instantiateCollectible.GetComponent<KeyToSecondUniverseIndicator>().HasCatchedItem +=
					InternalOnHasCatchedCollectible;
				collectibleObject.instantiateCollectible.SetActive(true);
			}
		}

		public void Reset(World world = null)
		{
			for (int i = 0; i < _objectsToCollect.Count; i++)
			{
				var gameObject = _objectsToCollect[i].instantiateCollectible;
				if (gameObject != null)
				{
					if (gameObject.GetComponent<HoverboardIndicator>() != null)
					{
						gameObject.GetComponent<HoverboardIndicator>().HasCatchedOverboard -= InternalOnHasCatchedCollectible;

						Destroy(gameObject);
					}
					if (gameObject.GetComponent<KeyToSecondUniverseIndicator>())
					{
						gameObject.GetComponent<KeyToSecondUniverseIndicator>().HasCatchedItem -= InternalOnHasCatchedCollectible;

						Destroy(gameObject);
					}

					_objectsToCollect[i].instantiateCollectible = null;
					_objectsToCollect[i].TimeInWorld = 0;
				}
			}
		}

		/// <summary>
		/// Converts the unlock requirement (a level index across the universe plus a progress
		/// fraction within that level) into a track time. Example: required level 5 and a world
		/// starting at universe level 3 target this world's checkpoint 2. If that level's first and
		/// last segment midpoints are 20 and 40, progress 0.5 gives 30.
		/// </summary>
		public void ComputeOverboardTime(List<GameSegment> gameSegments, World world)
		{
			CollectibleObject collectibleObject = GetCollectibleForWorld(world);

			if(collectibleObject == null) return;

			int worldIndex = GameModels.GetLevelIndexWithinUniverse(world.Levels[0]);
			
			Score.UniverseProgressScore requiredScore = collectibleObject.UniverseToUnlock.ProgressNeededToUnlock;
			int requiredCheckpointIndex = requiredScore.levelIndex;

			// Subtracting the world's first-level index turns a universe-wide level index into a
			// checkpoint index within this world's segment list.
			int targetLevelIndex = requiredCheckpointIndex - worldIndex;
			
			GameSegment targetLevelStartGameSegment =  GetCheckPointGameSegment(gameSegments, targetLevelIndex);
			GameSegment targetLevelEndGameSegment = GetLastGameSegmentOfLevel(targetLevelStartGameSegment);
			
			float targetLevelStartTime = (targetLevelStartGameSegment.StartTime + targetLevelStartGameSegment.EndTime) / 2f;
			float targetLevelEndTime = (targetLevelEndGameSegment.StartTime + targetLevelEndGameSegment.EndTime) / 2f;
			float targetLevelLength = targetLevelEndTime - targetLevelStartTime;

			collectibleObject.TimeInWorld = targetLevelStartTime + targetLevelLength * requiredScore.levelProgress;
		}

		/// <summary>
		/// Walks the candidate's universe world by world and level by level with a running counter.
		/// Returns whether the world holding the levelIndex-th level is the candidate. Example:
		/// worlds of 3 and 4 levels with levelIndex 4 select the second world. An index past the
		/// last level gives false.
		/// </summary>
		private static bool IsWorldCandidateContainingCollectible(Score.UniverseProgressScore progress, World worldCandidate)
		{
			Universe universe = GameModels.GetUniverseById(worldCandidate.UniverseId);

			int i = 0;
			foreach (World world in universe.Worlds)
			{
				foreach (Level level in world.Levels)
				{
					if (i == progress.levelIndex)
					{
						return world.Id.Equals(worldCandidate.Id);
					}
					i++;
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the next links from a checkpoint until the list ends or the next segment is
		/// another checkpoint, so it returns the last segment of that level. A checkpoint followed
		/// directly by another checkpoint returns itself.
		/// </summary>
		private static GameSegment GetLastGameSegmentOfLevel(GameSegment checkPointGameSegment)
		{
			if (checkPointGameSegment.SegmentType != GameSegment.Type.CheckPoint)
			{
				throw new ArgumentException(
					"GameSegment type expected was " + GameSegment.Type.CheckPoint + ". Found: " +
					checkPointGameSegment.SegmentType);
			}

			while (checkPointGameSegment.GetNextGameSegment() != null &&
			       checkPointGameSegment.GetNextGameSegment().SegmentType != GameSegment.Type.CheckPoint)
			{
				checkPointGameSegment = checkPointGameSegment.GetNextGameSegment();
			}

			return checkPointGameSegment;
		}

		/// <summary>
		/// Counts only checkpoint segments, starting from zero. A negative index, or one at or past
		/// the checkpoint count, never matches and throws.
		/// </summary>
		private static GameSegment GetCheckPointGameSegment(IEnumerable<GameSegment> gameSegments, int targetCheckPointIndex)
		{
			int counter = 0;

			foreach (GameSegment gameSegment in gameSegments)
			{
				if (gameSegment.SegmentType != GameSegment.Type.CheckPoint)
				{
					continue;
				}

				if (counter == targetCheckPointIndex)
				{
					return gameSegment;
				}

				counter++;
			}

			throw new ArgumentException("No check point found for index: " + targetCheckPointIndex);
		}

		/// <summary>
		/// Saves the catch under the id of the universe this collectible unlocks, then passes the
		/// id on to HasCatchedCollectible subscribers such as NewUniverseIndicator.
		/// </summary>
		private void InternalOnHasCatchedCollectible(string id)
		{
			var collectibleObject = _objectsToCollect.Where(c => c.id == id).First();
			if (collectibleObject != null)
			{
				Universe universeToUnlock = collectibleObject.UniverseToUnlock;
				
				UniverseUnlockInGameStorage.SaveHasCatchItemToUnlockUniverse(universeToUnlock.Id);
			}
			
			if (HasCatchedCollectible != null)
				HasCatchedCollectible(id);
		}

		/// <summary>
		/// Skips any entry whose universe the user has already unlocked, whose requirement names a
		/// different universe (unless it says "ANY_UNIVERSE"), or whose required level is not in
		/// this world. Returns the first remaining entry, or null.
		/// </summary>
		private CollectibleObject GetCollectibleForWorld(World world)
		{
			for (int i = 0; i < _objectsToCollect.Count; i++)
			{
				CollectibleObject collectibleObject = _objectsToCollect[i];
				
				// not display when universe unlocked
				if (User.UserManager.GetInstance().HasUnlockedUniverse(collectibleObject.UniverseToUnlock.Id))
				{
					continue;
				}
				

				if (!collectibleObject.UniverseToUnlock.ProgressNeededToUnlock.universeId.Equals("ANY_UNIVERSE") && world.UniverseId != collectibleObject.UniverseToUnlock.ProgressNeededToUnlock.universeId)
				{
					continue;
				}

				if (!IsWorldCandidateContainingCollectible(collectibleObject.UniverseToUnlock.ProgressNeededToUnlock, world))
				{
					continue;
				}

				return collectibleObject;
			}
			return null;
		}
	}
}
