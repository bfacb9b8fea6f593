/*
 * Shows a reward popup for an unlocked skin: it turns on its cameras and canvas, spawns the skin's
 * player prefab, titles it with the skin name and starts the prefab's animation after a fixed
 * delay. Closing raises the will-close event, hides everything, stops the pending animation,
 * destroys the spawned prefab and then raises the did-close event.
 */
using System.Collections;

using UnityEngine;

namespace Skins
{
    public class UnicornUnlockPopupScript: MonoBehaviour
    {
        public delegate void OnPopupDidClose();

        public delegate void OnPopupWillClose();

        public event OnPopupWillClose onPopupWillCloseEvent;

        public event OnPopupDidClose onPopupDidCloseEvent;

        public Camera unicornCamera;
        public Camera uiCamera;
        public GameObject uiCanvas;
        public GameObject unicornParent;
        public TranslatedUIText Title;
        public string animationStateName;

        /// <summary>
        /// Seconds waited before the spawned prefab's animation state is played.
        /// </summary>
        private static float AnimationStartTimerOffset = 1.15f;

        /// <summary>
        /// Holds only the latest spawned prefab, so each ShowPopup needs a close before the next
        /// one, or earlier instances are no longer tracked for destruction.
        /// </summary>
        private SkinnedPlayer unicornObject;

        public void ShowPopup(string skinId)
        {
            unicornCamera.gameObject.SetActive(true);
            uiCamera.gameObject.SetActive(true);
            uiCanvas.gameObject.SetActive(true);

            // Unknown ids throw from GetSkinById before anything is spawned, after the cameras and
            // canvas are already on.
            Skin skin = ApplicationGraph.Get().SkinSelector.GetSkinById(skinId);

            GameObject prefabObject = Instantiate(skin.SkinnedPlayerPrefab, unicornParent.transform);
            unicornObject = prefabObject.GetComponent<SkinnedPlayer>();

            Title.text = "unlocked_skin_text".translate() + " " + skin.Name;

            StartCoroutine(StartAnimationDelayed(AnimationStartTimerOffset));

            MusicController.GetInstance().PlayUnicornRewardEffect();
        }

        public void OnClosePopupButtonPressed()
        {
            if (onPopupWillCloseEvent != null)
            {
                onPopupWillCloseEvent();
            }

            unicornCamera.gameObject.SetActive(false);
            uiCamera.gameObject.SetActive(false);
            uiCanvas.gameObject.SetActive(false);
            // Stopping the coroutine before destroying keeps the delayed Play from reaching the
            // destroyed instance.
            StopAllCoroutines();
            Destroy(unicornObject.gameObject);

            if (onPopupDidCloseEvent != null)
            {
                onPopupDidCloseEvent();
            }
        }

        private IEnumerator StartAnimationDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            unicornObject.GetAnimator().Play(animationStateName);
        }
    }
}
