/*
 * Relays the popup's close button click to any subscribers of OnPopupCloseButtonEvent.
 */
using UnityEngine;

namespace UniversesSelectionScene
{
    public class CongratulationsPopupHandler : MonoBehaviour
    {
        public GameObject Content;

        public delegate void OnPopupCloseButton();

        public event OnPopupCloseButton OnPopupCloseButtonEvent;

        public void OnClosePopupButton()
        {
            // With no subscribers the event is null, so Invoke is skipped.
            if (OnPopupCloseButtonEvent != null)
            {
                OnPopupCloseButtonEvent.Invoke();
            }
        }
    }
}
