/*
 * Shows one skin model at a time in the chooser. SetModel replaces the previous instance with the
 * skin's preview prefab under this object, sets the skybox and plays the animator state "Rear".
 */
using UnityEngine;

namespace Skins
{
	public class SkinChooser3DPreview : MonoBehaviour
    {
        public Skybox Skybox;

        private GameObject _currentSkinnedPlayer;

        public SkinChooser3DPreview()
		{
		}

		public void SetModel(Skin skin)
		{
			if (this._currentSkinnedPlayer != null)
			{
				// Destroy is deferred to the end of the frame, so the old and new models briefly
				// exist together.
				Object.Destroy(this._currentSkinnedPlayer);
			}

            _currentSkinnedPlayer = Instantiate(skin.SkinnedPlayerPrefab, transform);
            Skybox.material = skin.PreviewSkyboxMaterial;
            _currentSkinnedPlayer.GetComponent<SkinnedPlayer>().GetAnimator().Play("Rear");
		}
	}
}
