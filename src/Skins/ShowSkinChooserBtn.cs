/*
 * Keeps the button image showing the selected skin's preview sprite. It sets it once at Start and
 * again on each NewSkinSelected event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skins
{
    public class ShowSkinChooserBtn : MonoBehaviour
    {
        public Image SkinPreviewImage;

        void Start()
        {
            Skin selectedSkin = ApplicationGraph.GetSkinSelector().GetSelectedSkin();
            // Removing the handler before adding it keeps it registered only once. Removing a
            // handler that is not there does nothing for a C# event.
            ApplicationGraph.GetSkinSelector().NewSkinSelected -= OnNewSkinSelected;
            ApplicationGraph.GetSkinSelector().NewSkinSelected += OnNewSkinSelected;
            SyncWithSelectedSkin(selectedSkin);
        }

        void OnDestroy()
        {
            ApplicationGraph.GetSkinSelector().NewSkinSelected -= OnNewSkinSelected;
        }

        /// <summary>
        /// Only the skin matters here; the overboard argument is ignored.
        /// </summary>
        private void OnNewSkinSelected(Skin newSelectedSkin, OverboardSkin overboard)
        {
            SyncWithSelectedSkin(newSelectedSkin);
        }

        private void SyncWithSelectedSkin(Skin selectedSkin)
        {
            SkinPreviewImage.sprite = selectedSkin.Preview;
        }
    }
}
