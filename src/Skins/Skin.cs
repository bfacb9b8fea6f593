/*
 * Data for one skin: ids, display name, preview assets, preview and in-game prefabs, and an
 * optional evolution skin.
 */
using UnityEngine;

namespace Skins
{
	public class Skin : MonoBehaviour
	{
		public string Id;

		public string Name;

		public bool DefaultSkin;

		public string InAppProductId;

		public Sprite Preview;

        public Material PreviewSkyboxMaterial;

		public GameObject SkinnedPlayerPrefab;

        public GameObject InGameSkinnedPlayerPrefab;

        public Skin Evolution;

		void Awake()
		{
			// Name holds the translated text after Awake, so read it only after that.
			Name = Name.translate();
		}
	}
}
