/*
 * Handles pointer-down events on the skin chooser background with an empty handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Skins
{
	public class SkinChooserBackground : MonoBehaviour, IPointerDownHandler
    {
        public SkinChooserBackground()
		{
		}

        public void OnPointerDown(PointerEventData eventData)
        {

        }
    }
}
