/*
 * Mute toggle button. A click flips the music controller's mute state. The button's color and
 * sprite are set only in Start and in the MuteStateChangedEvent handler, so the image follows mute
 * changes made anywhere, not just from this button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameScene
{
    public class VolumeSwitch : MonoBehaviour, IPointerClickHandler
    {
        public Image ImageBtn;
        
        public Color ColorWhenMute;
        public Color ColorWhenNotMute;
        
        public Sprite SpriteWhenMute;
        public Sprite SpriteWhenNotMute;

        private MusicController _musicController;
        
        private void Start()
        {
            _musicController = MusicController.GetInstance();
            // Applies the current state at once instead of waiting for the first change event.
            SyncImageBtnColor(_musicController.IsMute());
            
            _musicController.MuteStateChangedEvent += MusicControllerOnMuteStateChangedEvent;
        }

        private void OnDestroy()
        {
            _musicController.MuteStateChangedEvent -= MusicControllerOnMuteStateChangedEvent;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The image is not touched here; it updates only when the change event reaches the
            // handler below.
            if (_musicController.IsMute())
            {
                _musicController.Unmute();
            }
            else
            {
                _musicController.Mute();
            }
        }

        private void MusicControllerOnMuteStateChangedEvent(bool isMute)
        {
            SyncImageBtnColor(isMute);
        }

        private void SyncImageBtnColor(bool isMute)
        {
            ImageBtn.color = isMute ? ColorWhenMute : ColorWhenNotMute;
            // Color and sprite switch together, so the two always match the same state.
            ImageBtn.sprite = isMute ? SpriteWhenMute : SpriteWhenNotMute;
        }
    }
}
