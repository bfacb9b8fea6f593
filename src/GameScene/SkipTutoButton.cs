/*
 * Lets a player who has already discovered the tutorial skip it through a confirmation popup. Skip
 * marks the tutorial as discovered and loads the universe selection scene; Cancel does nothing.
 */
using User;
using UnityEngine.SceneManagement;

namespace GameScene
{
    public class SkipTutoButton : UnityEngine.MonoBehaviour
    {

        private void Start()
        {
            if (!UserManager.GetInstance().HasDiscoveredTutorial())
            {
                // Hidden for players who have not discovered the tutorial yet.
                gameObject.SetActive(false);
            }
        }

        public void OnSkipTutoButtonClicked()
        {
            MNPopup popup = new MNPopup("Tutorial", "skip_tutorial_message".translate() + "basic concept of the game. If you skip the tutorial you will jump directly into the full game. You can always come back to the tutorial from the settings.");
            popup.AddAction("Skip", () =>
            {
                UserManager.GetInstance().MarkTutorialAsDiscovered();
                SceneManager.LoadScene(GameSceneConstants.UniverseSelectionSceneName);
            });
            popup.AddAction("Cancel", () =>
            {
                
            });
            popup.Show();
        }
    }
}
