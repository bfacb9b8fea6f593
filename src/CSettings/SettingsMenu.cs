/*
 * Settings screen controller that wires buttons to purchasing, transaction restore, the tutorial
 * and closing the menu. The No Ads button and its two event subscriptions are set up only while
 * the user lacks the no-ads entitlement. The unlocked event hides the button and the bought event
 * hides the loading screen. Enabling or disabling the menu switches its UI camera on or off with
 * it.
 */
using static FendaVex.GameModels;
using InApp;
using User;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CSettings
{
    public class SettingsMenu : MonoBehaviour
    {
        public Camera UiCamera;
        public Button NoAdsButton;

        public GameObject LoadingScreen;

        public QualityConfigContainer QualityConfigContainer;

        void Start()
        {
            if (UserManager.GetInstance().HasNoAds())
            {
                NoAdsButton.gameObject.SetActive(false);
            }
            else
            {
                NoAdsButton.gameObject.SetActive(true);
                // Subscriptions are made only in this branch. OnDestroy removes them in every
                // case, which is harmless for handlers that were never added.
                UserManager.GetInstance().NoAdsProductUnlocked += OnNoAdsProductUnlocked;
                ApplicationGraph.GetInAppManager().NoAdsProductBought += OnNoAdsProductBought;
            }
        }

        void OnDestroy()
        {
            UserManager.GetInstance().NoAdsProductUnlocked -= OnNoAdsProductUnlocked;
            ApplicationGraph.GetInAppManager().NoAdsProductBought -= OnNoAdsProductBought;
        }

        void OnEnable()
        {
            UiCamera.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            UiCamera.gameObject.SetActive(false);
        }

        public void OnCloseButtonClick()
        {
            gameObject.SetActive(false);
        }

        public void OnRestoreButtonClick()
        {
            GetComponent<StoreRestoreTransactionsButton>().OnRestoreTransactionsButtonClicked();
        }

        public void OnTutorialButtonClick()
        {
            var gameSceneBundle = ApplicationGraph.GetGameSceneBundle();
            // The bundle is filled before LoadScene so the game scene can read the tutorial world
            // and level 0 when it starts.
            gameSceneBundle.SetInstantStart(false);
            gameSceneBundle.SetStartLevelIndex(0);
            gameSceneBundle.SetWorldToLoad(TutorialUniverse.Worlds[0]);
            SceneManager.LoadScene(GameSceneConstants.GameSceneName);
        }

        public void OnNoAdsButtonClick()
        {
            LoadingScreen.SetActive(true);
            
            var success = ApplicationGraph.GetInAppManager().InitiatePurchase("FenroVioMusicNoAds", null);
            // If the purchase fails to start, the loading screen is hidden at once; otherwise it
            // stays up until NoAdsProductBought fires.
            if (!success)
            {
                LoadingScreen.SetActive(false);
            }
        }
        
        private void OnNoAdsProductUnlocked()
        {
            NoAdsButton.gameObject.SetActive(false);
        }

        private void OnNoAdsProductBought(bool completed)
        {
            // The completed flag is ignored, so the loading screen closes whether or not the
            // purchase succeeded.
            LoadingScreen.SetActive(false);
        }
    }
}
