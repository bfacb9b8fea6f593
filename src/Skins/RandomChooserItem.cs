/*
 * Chooser item that toggles its selection image and forwards pointer clicks to the listener set
 * through SetOnRandomChooserItemClickListener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Skins
{
	public class RandomChooserItem : MonoBehaviour, IPointerClickHandler
	{
		public Image Image;

		public Image SelectedImage;

		private IOnRandomChooserItemClickListener _onRandomChooserItemClickListener;

		public RandomChooserItem()
		{
		}

		public void SetOnRandomChooserItemClickListener(IOnRandomChooserItemClickListener onRandomChooserItemClickListener)
		{
			_onRandomChooserItemClickListener = onRandomChooserItemClickListener;
		}

		public void SetSelected(bool selected)
		{
			SelectedImage.gameObject.SetActive(selected);
		}

		#region IPointerClickHandler implementation

		public void OnPointerClick(PointerEventData eventData)
		{
			// Clicks that arrive before a listener is set are ignored.
			if (_onRandomChooserItemClickListener == null)
			{
				return;
			}

			// Passes itself, so one listener can tell which of several items was clicked.
			_onRandomChooserItemClickListener.OnRandomChooserItemClicked(this);
		}

		#endregion
	}
}
