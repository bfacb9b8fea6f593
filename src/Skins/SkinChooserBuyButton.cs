/*
 * Shows the buy content only for a previewed skin that the user does not own yet and that has an
 * in-app product id. A buy click shows the loading screen and starts the purchase. The screen
 * hides again if the purchase fails to start, or when a skin product bought event arrives. An
 * unlock of the previewed skin re-runs the check, which hides the content.
 */
using UnityEngine;

namespace Skins
{
    public class SkinChooserBuyButton : MonoBehaviour
    {
        public GameObject Content;

        public GameObject LoadingScreen;

        private Skin _currentSkin;

        void Start()
        {
            // Both subscriptions are removed again in OnDestroy.
            User.UserManager.GetInstance().SkinUnlockedEvent += OnSkinUnlockedEvent;
            ApplicationGraph.GetInAppManager().SkinProductBought += OnSkinProductBought;
        }

        void OnDestroy()
        {
            User.UserManager.GetInstance().SkinUnlockedEvent -= OnSkinUnlockedEvent;
            ApplicationGraph.GetInAppManager().SkinProductBought -= OnSkinProductBought;
        }

        public void SetPreviewedSkin(Skin skin)
        {
            _currentSkin = skin;
            SyncContentWithCurrentSkin();
        }

        public void OnBuyClicked()
        {
            LoadingScreen.SetActive(true);
            bool purchaseStarted = ApplicationGraph.GetInAppManager().InitiatePurchase(_currentSkin.InAppProductId, null);
            // If the purchase could not start, no bought event will follow, so the loading screen
            // is hidden right away. Otherwise it stays up until SkinProductBought fires.
            if (!purchaseStarted)
            {
                LoadingScreen.SetActive(false);
            }
        }

        private void SyncContentWithCurrentSkin()
        {
            // The checks run in order: no skin, already owned, no product id. Any one of them
            // hides the content.
            if (_currentSkin == null)
            {
                Content.SetActive(false);
                return;
            }

            //Skin already owned.
            if (User.UserManager.GetInstance().IsSkinAvailable(_currentSkin))
            {
                Content.SetActive(false);
                return;
            }

            // External ID is not set on the skin mean that there is no way to buy.
            if (string.IsNullOrEmpty(_currentSkin.InAppProductId))
            {
                Content.SetActive(false);
                return;
            }

            Content.SetActive(true);
        }

        private void OnSkinUnlockedEvent(string skinUnlockedId)
        {
            if (_currentSkin == null)
            {
                return;
            }

            // Unlocks of skins other than the previewed one are ignored.
            if (_currentSkin.Id.Equals(skinUnlockedId))
            {
                SyncContentWithCurrentSkin();
            }
        }

        private void OnSkinProductBought(string skinProductId)
        {
            // Hides the loading screen for any bought skin product, whatever its id.
            LoadingScreen.SetActive(false);
        }
    }
}
