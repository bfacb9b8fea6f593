/*
 * Drives the store's restore button. Start hides the Content object; a click shows the loading
 * screen, asks the in-app manager to restore, shows a translated success or error popup for the
 * callback's result and hides the loading screen again.
 */
using UnityEngine;

namespace InApp
{
    public class StoreRestoreTransactionsButton : MonoBehaviour
    {
        public GameObject Content;
        public GameObject LoadingScreen;

        // Use this for initialization
        private void Start()
        {
            Content.SetActive(false);
        }

        public void OnRestoreTransactionsButtonClicked()
        {
            LoadingScreen.SetActive(true);
            // The callback hides the loading screen on both outcomes, and with the manager shown
            // here it runs before RestoreTransactions returns.
            ApplicationGraph.GetInAppManager().RestoreTransactions(success =>
            {
                if (success)
                {
                    MNPopup popUp = new MNPopup(
                        "restore_success_title".translate(),
                        "restore_success_message".translate()
                    );
                    popUp.AddAction("OK", () => { });
                    popUp.Show();
                }
                else
                {
                    MNPopup popUp = new MNPopup(
                        "restore_error_title".translate(),
                        "restore_error_message".translate()
                    );
                    popUp.AddAction("OK", () => { });
                    popUp.Show();
                }
                LoadingScreen.SetActive(false);
            });
        }
    }
}
