/*
 * Offers the no-ads purchase and hides itself once the user owns it. If the user already has no
 * ads at Start, the container is hidden and no events are subscribed. Otherwise it listens for the
 * unlock, which hides the container, and for the purchase result, which drops the loading screen.
 */
using InApp;
using UnityEngine;
using User;

namespace GameScene
{
    public class NoAdsButton : MonoBehaviour
    {
        public GameObject LoadingScreen;
        public GameObject Container;

        private void Start()
        {
            if (UserManager.GetInstance().HasNoAds())
            {
                Container.SetActive(false);
            }
            else
            {
                Container.SetActive(true);
                UserManager.GetInstance().NoAdsProductUnlocked += OnNoAdsProductUnlocked;
                ApplicationGraph.GetInAppManager().NoAdsProductBought += OnNoAdsProductBought;
            }
        }

        public void OnNoAdsButtonClick()
        {
            LoadingScreen.SetActive(true);
            
            // If the purchase cannot be started, the loading screen is hidden at once. Otherwise
            // it stays up until NoAdsProductBought fires.
            if (!ApplicationGraph.GetInAppManager().InitiatePurchase("FenroVioMusicNoAds", null))
            {
                LoadingScreen.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            UserManager.GetInstance().NoAdsProductUnlocked -= OnNoAdsProductUnlocked;
            ApplicationGraph.GetInAppManager().NoAdsProductBought -= OnNoAdsProductBought;
        }

        private void OnNoAdsProductUnlocked()
        {
            Container.SetActive(false);
        }
        
        private void OnNoAdsProductBought(bool completed)
        {
            // Clears the loading screen whether or not the purchase completed. Hiding the
            // container is left to the unlock event.
            LoadingScreen.SetActive(false);
        }
    }
}
