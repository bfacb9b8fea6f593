/*
 * Lock overlay for the previewed skin: visible only while that skin is unavailable, and hidden
 * whenever random mode is picked.
 */
using User;

using UnityEngine;

namespace Skins
{
    public class SkinChooserLock : MonoBehaviour
    {
        public void SetModel(Skin skin)
        {
            bool unlocked = UserManager.GetInstance().IsSkinAvailable(skin);
            gameObject.SetActive(!unlocked);
        }

        public void OnRandomModelSelected()
        {
            gameObject.SetActive(false);
        }
    }
}
