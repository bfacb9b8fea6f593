/*
 * On each enable, labels the play button with the last available level of the current universe.
 * The level's zero-based index within the universe is shown plus one, so index 0 appears as "1"
 * after the translated prefix.
 */
using FendaVex;
using UnityEngine;
using UnityEngine.UI;
using User;

namespace HomeScene
{
    [RequireComponent(typeof(Text))]
    public class PlayButtonTextUpdater : MonoBehaviour
    {
        private TranslatedUIText _text;

        private void Awake()
        {
            _text = GetComponent<TranslatedUIText>();
        }

        private void OnEnable()
        {
            var lastAvailableLevel = UserManager.GetInstance().GetLastAvailableLevel(ApplicationGraph.GetUniverseManager().GetCurrentUniverseId());
            _text.text = "play_level_button".translate() + " " + (GameModels.GetLevelIndexWithinUniverse(lastAvailableLevel) + 1);
        }
    }
}
