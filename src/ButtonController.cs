/*
 * Forwards home-screen button clicks to the HomeController singleton. Back also saves the new-area
 * access state under the home key, and it does so after navigating back.
 */
using FendaVex;

public class ButtonController : UnityEngine.MonoBehaviour {
    public void GoToLevelButton(string worldId, int levelindex) {
        HomeController.GetInstance().GoToSpecificLevel(worldId, levelindex);
    }

    public void GoLeaderboard() {
        HomeController.GetInstance().GoToLeaderboard();
    }

    public void PlayCurrentLevent() {
        HomeController.GetInstance().PlayCurrentLevel();
    }
    
    public void Back() {
        HomeController.GetInstance().Back();
        ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage.SaveHasAccessNewArea(UniverseUnlockInGameStorage.NewAreaHomeKey);
    }
}
