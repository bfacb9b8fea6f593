/*
 * Puts shared game state into a known starting point when the game scene starts: default gravity,
 * stopped music, and reset platform, checkpoint and indicator controllers. On destroy it resets
 * the same three controllers again but leaves gravity and music as they are.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneController : MonoBehaviour
{
    private void Start()
    {
        ApplicationGraph.GetGravityController().RestoreDefaultGravity();
        ApplicationGraph.GetPlatformController().Reset();
        MusicController.GetInstance().Stop();

        ApplicationGraph.GetCheckPointController().Reset();
        ApplicationGraph.GetIndicatorController().Reset();
    }

    private void OnDestroy()
    {
        ApplicationGraph.GetPlatformController().Reset();
        ApplicationGraph.GetCheckPointController().Reset();
        ApplicationGraph.GetIndicatorController().Reset();
    }
}
