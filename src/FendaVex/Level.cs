/*
 * Immutable settings for one level: its index within a world, player speed, camera movement style,
 * an optional skin to unlock, and zoom and platform tuning. Omitted arguments default to zoom
 * reference 35, zoom step 10 and small-platform width 0.5. UniqueKey joins world id and index, so
 * world "w1" with index 2 gives "key_w1_2".
 */
using JetBrains.Annotations;
using UnityEngine;

namespace FendaVex
{
	public class Level
	{
		public const int InvalidIndex = -1;
		public readonly string UniqueKey;
		public readonly int Index;
		public readonly string WorldId;
		public readonly float PlayerSpeed;
		public readonly CameraMovementTypeEnum CameraMovementType;
		public readonly string IdOfSkinToUnlock;
		public readonly bool DefaultLevel;
		public readonly float ZoomReference;
		public readonly float ZoomStep;
		public readonly float SmallPlatformRelativeWidth;

		public Level(int index, string worldId, float playerSpeed, CameraMovementTypeEnum cameraMovementType, string idOfSkinToUnlock = null, bool defaultLevel = false, float zoomRef = 35f, float zoomStep = 10f, float smallPlatformRelativeWidth = .5f)
		{
			UniqueKey = MakeUniqueKey(worldId, index);
			Index = index;
			WorldId = worldId;
			PlayerSpeed = playerSpeed;
			CameraMovementType = cameraMovementType;
			IdOfSkinToUnlock = idOfSkinToUnlock;
			DefaultLevel = defaultLevel;
			ZoomReference = zoomRef;
			ZoomStep = zoomStep;
			SmallPlatformRelativeWidth = smallPlatformRelativeWidth;
		}

		public enum CameraMovementTypeEnum
		{
			Zoom,
			Rotate,
			Reverse,
			ReverseZoom,
			ReverseRotate,
			None
		}

		private static string MakeUniqueKey(string worldId, int index)
		{
			return "key_" + worldId + "_" + index;
		}
	}
}
