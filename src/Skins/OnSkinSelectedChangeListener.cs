/*
 * Base for components that react to the selected skin and overboard. Start delivers the current
 * selection once and then subscribes to NewSkinSelected. OnDestroy unsubscribes.
 */
using UnityEngine;

namespace Skins
{
    public abstract class OnSkinSelectedChangeListener : MonoBehaviour
    {
        protected abstract void OnSelectedSkinChanged(Skin newSkin, OverboardSkin overboard);

        protected void Start()
        {
            Skin selectedSkin = ApplicationGraph.GetSkinSelector().GetSelectedSkin();
            OverboardSkin overboardSkin = ApplicationGraph.GetSkinSelector().GetOverboardSkin();
            // The initial call comes before the subscription, so subclasses get the current skin
            // even if no selection event ever fires.
            OnSelectedSkinChanged(selectedSkin, overboardSkin);
            ApplicationGraph.GetSkinSelector().NewSkinSelected += OnSelectedSkinChanged;
        }

        void OnDestroy()
        {
            ApplicationGraph.GetSkinSelector().NewSkinSelected -= OnSelectedSkinChanged;
        }
    }
}
