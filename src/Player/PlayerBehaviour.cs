/*
 * Thin facade over this object's PlayerMover and the skinned player and overboard assigned by the
 * skin adapter. StartPlayerBehaviour starts the mover and hides the player's own trail when an
 * overboard is used. ClearTrail clears the player trail, and the overboard's trail when an
 * overboard object is set. Position queries and fixes go straight to the mover.
 */
using Skins;
using UnityEngine;
using FendaVex;

namespace Player
{
    [RequireComponent (typeof (PlayerMover))]
    [RequireComponent (typeof (Rigidbody))]
    public class PlayerBehaviour : MonoBehaviour {
        
        private SkinnedPlayer _skinnedPlayer;
        
        private PlayerMover _playerMover;
        
        private bool _hasOverboard;
        
        private GameObject _overboard;
        
        void Awake() {
            _playerMover = GetComponent<PlayerMover>();
        }
        
        /// <summary>
        /// _hasOverboard and _skinnedPlayer come from SetSkinnedPlayer, which must run before this.
        /// </summary>
        public void StartPlayerBehaviour() {
            _playerMover.StartGame();
            if (_hasOverboard) {
                _skinnedPlayer.Trail.gameObject.SetActive(false);
            }
        }

        public void ClearTrail() {
            _skinnedPlayer.Trail.Clear();
            // SetOverBoard(null) in player-only mode makes this skip the overboard trail.
            if (_overboard != null) {
                TrailRenderer trail = _overboard.GetComponent<OverboardHandler>().trail;
                trail.Clear();
            }
        }
        
        public void SetSkinnedPlayer(SkinnedPlayer skinnedPlayer, bool hasOverboard)
        {
            this._skinnedPlayer = skinnedPlayer;
            _hasOverboard = hasOverboard;
        }

        public void SetOverBoard(GameObject overboard) {
            _overboard = overboard;
        }

        public PlayerMover GetPlayerMover()
        {
            return this._playerMover;
        }

        public Vector3 GetPlayerPosition() {
            return _playerMover.GetCurrentPlayerPosition();
        }
        
        public void FixPosition(Vector3 targetPosition, GameUtils.Direction direction, float duration) {
            _playerMover.FixPosition(targetPosition, duration);
        }
        
        /// <summary>
        /// Deactivates the whole player object, mover included.
        /// </summary>
        public void SetVisibility(bool visible) {
            gameObject.SetActive(visible);
        }
    }
}
