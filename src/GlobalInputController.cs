/*
 * Asks the player to confirm quitting: each Escape press starts a coroutine that waits 0.15
 * seconds and then shows a translated popup, whose positive action quits the application and whose
 * negative action only closes it.
 */
using System.Collections;
using UnityEngine;

public class GlobalInputController : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(ExecuteAfterTime(0.15f));
        }
    }

    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        var popupQuitAppMessage = "popup_quit_app_message".translate();
        var popupQuitAppPositiveAction = "popup_quit_app_positive_action".translate();
        var popupQuitAppNegativeAction = "popup_quit_app_negative_action".translate();
        MNPopup popUp = new MNPopup("FenroVio Music", popupQuitAppMessage);
        popUp.AddAction(popupQuitAppPositiveAction, () => { Application.Quit(); });
        popUp.AddAction(popupQuitAppNegativeAction, () => { });
        popUp.Show();
    }
}
