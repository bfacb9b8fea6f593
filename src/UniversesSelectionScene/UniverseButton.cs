using FendaVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UniversesSelectionScene
{
    /// <summary>
    /// The button of one universe in the list: open once the universe is unlocked, it makes that
    /// universe the current one and shows its levels.
    /// </summary>
    public class UniverseButton : MonoBehaviour
    {
        public string UniverseId;

        private void Start()
        {
            GetComponent<Button>().interactable = User.UserManager.GetInstance().HasUnlockedUniverse(UniverseId);
        }

        public void OnUniverseButtonClicked()
        {
            ApplicationGraph.GetUniverseManager().SetCurrentUniverseId(UniverseId);
            ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage.SaveHasAccessNewArea(UniverseUnlockInGameStorage.NewAreaUniverseSelectionKey);
            SceneManager.LoadScene(GameSceneConstants.HomeSceneName);
        }
    }

}
