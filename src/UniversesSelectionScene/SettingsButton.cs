/*
 * Shows the settings menu held by MainAssetBundleManager.instance when clicked.
 */
using UnityEngine;

namespace UniversesSelectionScene
{
    public class SettingsButton : MonoBehaviour
    {
        public void OnSettingsButtonClicked()
        {
            MainAssetBundle.MainAssetBundleManager.instance.settingsMenu.SetActive(true);
        }
    }

}
