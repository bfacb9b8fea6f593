// Stand-in for Unity UI Extensions' HorizontalScrollSnap: its pages are the children of the content;
// GoToScreen, NextScreen and PreviousScreen change the page and raise OnSelectionPageChangedEvent.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public Transform Content;
        public int StartingScreen;
        public int CurrentPage { get; private set; }
        public int ChildObjects { get { return Content != null ? Content.childCount : transform.childCount; } }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= ChildObjects || screenIndex == CurrentPage) return;
            CurrentPage = screenIndex;
            OnSelectionPageChangedEvent.Invoke(CurrentPage);
        }
        public void NextScreen() { GoToScreen(CurrentPage + 1); }
        public void PreviousScreen() { GoToScreen(CurrentPage - 1); }
    }
}
