/*
 * Renders one skin tile in the chooser: SetModel fills the preview image, title and lock from the
 * skin's availability, and clicks are forwarded to a listener set by the owning view. The tile
 * listens to the user manager's unlock event and refreshes itself when its skin, or that skin's
 * next evolution, is unlocked.
 */
using System;
using FendaVex;
using User;
using Skins;

using EventSystems = UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace Skins
{
    public class SkinChooserItem : MonoBehaviour, EventSystems.IPointerClickHandler
    {
        public Image Image;
        public TranslatedUIText Title;
        public Image SelectedImage;
        public GameObject Lock;

        /// <summary>
        /// Kept from Start so that OnDestroy removes the handler from the same instance.
        /// </summary>
        private UserManager _userManager;

        private IOnSkinChooserItemClickListener _onSkinChooserItemClickListener;
        private Skin _skin;
        private string _titleText;

        #region Unity

        private void Start()
        {
            _userManager = UserManager.GetInstance();
            _userManager.SkinUnlockedEvent += UserManagerOnSkinUnlockedEvent;
        }

        private void OnDestroy()
        {
            _userManager.SkinUnlockedEvent -= UserManagerOnSkinUnlockedEvent;
        }

        #endregion

        /// <summary>
        /// Unlocked skins show their name and hide the lock; locked ones show the selector's unlock
        /// title instead. It can be called again at any time to redraw.
        /// </summary>
        public void SetModel(Skin skin)
        {
            _skin = skin;
            bool unlocked = UserManager.GetInstance().IsSkinAvailable(skin);
            Image.sprite = skin.Preview;
            Image.preserveAspect = true;
            _titleText = unlocked ? skin.Name : ApplicationGraph.GetSkinSelector().GetUnlockTitle(skin);
            Title.text = _titleText;
            Lock.SetActive(!unlocked);
        }

        public Skin GetModel()
        {
            return _skin;
        }

        public void SetSelected(bool selected)
        {
            SelectedImage.gameObject.SetActive(selected);
        }

        public void SetOnSkinChooserItemClickListener(IOnSkinChooserItemClickListener onSkinChooserItemClickListener)
        {
            _onSkinChooserItemClickListener = onSkinChooserItemClickListener;
        }

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            // With no listener set, clicks are ignored.
            if (_onSkinChooserItemClickListener != null)
            {
                _onSkinChooserItemClickListener.OnSkinChooserItemClicked(this);
            }
        }

        /// <summary>
        /// Ignores events until a model is set. An unlock of the shown skin redraws it as unlocked.
        /// An unlock of its direct evolution swaps the tile to that evolution: a tile showing A
        /// whose Evolution is A2 shows A2 once A2 unlocks.
        /// </summary>
        private void UserManagerOnSkinUnlockedEvent(string skinUnlockedId)
        {
            if (this._skin == null)
            {
                return;
            }

            if (this._skin.Id.Equals(skinUnlockedId))
            {
                SetModel(this._skin);
            }
            else if (this._skin.Evolution != null && this._skin.Evolution.Id.Equals(skinUnlockedId))
            {
                SetModel(this._skin.Evolution);
            }
        }
    }
}
