/*
 * Read-only models for game content. Universe holds its worlds in order and, optionally, the
 * progress needed to unlock it. World holds its universe id, level array, start direction, action
 * seed and an optional link to another world. The order of Worlds and Levels matters, because
 * InGameOverboardController counts levels across them in order.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FendaVex
{
	public class Universe
	{
		public readonly string Id;
		public readonly string Title;
		public readonly string LeaderboardId;
		public readonly World[] Worlds;
		/// <summary>
		/// InGameOverboardController reads this for the universes its collectibles unlock, so those
		/// universes must be built with a value.
		/// </summary>
		public readonly Score.UniverseProgressScore ProgressNeededToUnlock;

		internal Universe(string id, string title, string leaderboardId, World[] worlds, Score.UniverseProgressScore progressNeededToUnlock = null)
		{
			Id = id;
			Title = title;
			LeaderboardId = leaderboardId;
			Worlds = worlds;
			ProgressNeededToUnlock = progressNeededToUnlock;
		}
	}

	public class World
	{
		public readonly string Id;
		public readonly string UniverseId;
		public readonly string ResourceName;
		public readonly int UserActionSeed;
		public readonly string DisplayName;
		public readonly GameUtils.Direction StartDirection;
		public readonly Level[] Levels;

		[CanBeNull]
		public readonly World NextWorld;

		public bool IsUserMusicWorld;
		public string LinkJSON;

		internal World(string id, string universeId, string resourceName, int userActionSeed, string displayName, GameUtils.Direction startDirection, Level[] levels, World previousWorld = null, bool isUserMusicWorld = false, string linkJSON = null)
		{
			Id = id;
			UniverseId = universeId;
			ResourceName = resourceName;
			UserActionSeed = userActionSeed;
			DisplayName = displayName;
			StartDirection = startDirection;
			Levels = levels;
			NextWorld = previousWorld;

			IsUserMusicWorld = isUserMusicWorld;
			LinkJSON = linkJSON;
		}
	}

}
