/*
 * Shows a gift popup for a collected hoverboard or key, choosing the text and the 3D object from
 * the collectible id. On close it hides the popup again, raising the will-close and did-close
 * events around that.
 */
using UnityEngine;
using FendaVex.Hoverboard;

namespace Skins {

public class UniverseUnlockPopupScript : MonoBehaviour {
	public delegate void OnPopupDidClose();

	public delegate void OnPopupWillClose();

	public event OnPopupWillClose onPopupWillCloseEvent;

	public event OnPopupDidClose onPopupDidCloseEvent;

        public Camera uiCamera;
		public GameObject uiCanvas;
		public Camera Camera3d;
		public TranslatedUIText GiftText;

		public GameObject Skate;
		public GameObject Key;

		/// <summary>
		/// Translated once when the component is created, not on each show.
		/// </summary>
		private string _skatePopupText = "skate_popup_text".translate();
		private string _keyPopupText = "key_popup_text".translate();

		/// <summary>
		/// Ids other than the two collectibles leave the text and objects as they were but still
		/// open the popup.
		/// </summary>
		public void ShowPopup(string id) 
		{
			if(id.Equals(FendaVex.Hoverboard.InGameOverboardController.Hoverboard_collectible_id))
			{
				this.GiftText.text = this._skatePopupText;
				this.Skate.SetActive(true);
				this.Key.SetActive(false);
			}
			else if(id.Equals(FendaVex.Hoverboard.InGameOverboardController.Key_collectible_id))
			{
				this.GiftText.text = this._keyPopupText;
				this.Key.SetActive(true);
				this.Skate.SetActive(false);
			}

			this.uiCamera.gameObject.SetActive(true);
			this.uiCanvas.gameObject.SetActive(true);
			this.Camera3d.gameObject.SetActive(true);
	    }

		public void OnClosePopupButtonPressed() {
			if (onPopupWillCloseEvent != null) {
				onPopupWillCloseEvent();
			}

			this.uiCamera.gameObject.SetActive (false);
			this.uiCanvas.gameObject.SetActive(false);
			this.Camera3d.gameObject.SetActive (false);

			if (this.onPopupDidCloseEvent != null) {
				this.onPopupDidCloseEvent();
			}
		}
	}
}
