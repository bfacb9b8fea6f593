/*
 * Shows a popup by switching on its UI camera, canvas and 3D camera, and switches them off again
 * when the close button is pressed.
 */
using Skins;
using UnityEngine;

namespace Skins
{
    public class SkateUnlockPopupScript : MonoBehaviour
    {
        public delegate void OnPopupWillClose();

        public delegate void OnPopupDidClose();

        public event OnPopupWillClose onPopupWillCloseEvent;
        public event OnPopupDidClose onPopupDidCloseEvent;


        public Camera uiCamera;
        public GameObject uiCanvas;
        public Camera Camera3d;
	

        public void ShowPopup()
        {
            uiCamera.gameObject.SetActive(true);
            uiCanvas.gameObject.SetActive(true);
            Camera3d.gameObject.SetActive(true);
        }

        /// <summary>
        /// Will-close fires while the popup is still visible and did-close after its three objects
        /// are switched off, so handlers can act on either side of the hide.
        /// </summary>
        public void OnClosePopupButtonPressed()
        {
            if (onPopupWillCloseEvent != null)
            {
                onPopupWillCloseEvent();
            }
            
            uiCamera.gameObject.SetActive(false);
            uiCanvas.gameObject.SetActive(false);
            Camera3d.gameObject.SetActive(false);

            if (onPopupDidCloseEvent != null)
            {
                onPopupDidCloseEvent();
            }
        }
    }
}
