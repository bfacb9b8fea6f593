/*
 * Shows this badge only while the user manager reports new skins. It applies the state once at
 * Start and then on each HasNewSkinsChanged event.
 */
using UnityEngine;

namespace Skins
{
    public class NewSkinBadge : MonoBehaviour
    {
        private User.UserManager _userManager;

        void Awake()
        {
            _userManager = User.UserManager.GetInstance();
        }

        void Start()
        {
            UpdateBadge(_userManager.HasNewSkins());
            // The subscription still runs after the badge hides itself above. Because OnDestroy is
            // the only place that unsubscribes, later events can turn the badge back on.
            _userManager.HasNewSkinsChanged += UserManagerOnHasNewSkinsChanged;
        }

        void OnDestroy()
        {
            _userManager.HasNewSkinsChanged -= UserManagerOnHasNewSkinsChanged;
        }

        private void UserManagerOnHasNewSkinsChanged(bool hasNewSkins)
        {
            UpdateBadge(hasNewSkins);
        }

        private void UpdateBadge(bool hasNewSkins)
        {
            gameObject.SetActive(hasNewSkins);
        }
    }
}
