/*
 * Shrinks a UI element while it is pressed and calls downEvent 0.1 seconds after the press.
 * Releasing the pointer restores full scale.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonDown :MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform rectTransform;
    public UnityEvent downEvent;

    public float scaleModifierWhenDown = 0.8f;
    public void OnPointerDown(PointerEventData eventData)
    {
        rectTransform.localScale = new Vector3(scaleModifierWhenDown, scaleModifierWhenDown, scaleModifierWhenDown);
        StartCoroutine(invokeDownEvent());
    }
    
    private IEnumerator invokeDownEvent()
    {
        yield return new WaitForSeconds(0.1f);
        // The delay gives the shrink a moment on screen before the event runs. If the component
        // was disabled during the delay, the event is skipped. Each press starts its own
        // coroutine.
        if(enabled) downEvent.Invoke();
    }
    
    public void OnPointerUp(PointerEventData eventData)    
    {
        rectTransform.localScale = new Vector3(1, 1, 1);
    }
}
