using UnityEngine;

namespace FendaVex
{
    /// <summary>
    /// Contains all information to override the game settings and start a game properly:
    /// the world to load, the level index to start from, and a few one-shot flags.
    /// </summary>
    public class GameSceneBundle : MonoBehaviour
    {
        private World _worldToLoad;
        private int _startLevelIndex;
        private bool _instantStart;
        private bool _snailModeActive;

        public bool _hasSeenTutorialSlides;

        private void Awake()
        {
            // Every new instance starts from the defaults, with no instant start, no snail mode
            // and no tutorial slides seen, at the first world and level 0.
            ResetData();
        }

        public void ResetData()
        {
            _instantStart = false;
            _snailModeActive = false;
            _hasSeenTutorialSlides = false;
            
            // Resolves the first world of the first universe at reset, so the bundle always names
            // a world to load until ConsumeWorldToLoad clears it.
            _worldToLoad = GameModels.GetUniverseById(GameModels.GetFirstUniverseId()).Worlds[0];
            _startLevelIndex = 0;
        }

        public void SetWorldToLoad(World newWorld)
        {
            _worldToLoad = newWorld;
        }

        public void SetStartLevelIndex(int startLevelIndex)
        {
            _startLevelIndex = startLevelIndex;
        }
        
        public World GetWorldToLoad()
        {
            return _worldToLoad;
        }

        public int GetStartLevelIndex()
        {
            return _startLevelIndex;
        }
        
        /// <summary>
        /// Removes the world information from this info holder.
        /// Invoking GetWorldToLoad after this is equal to executing "return null"
        /// </summary>
        public void ConsumeWorldToLoad()
        {
            // After this call, readers have to handle a null world, since nothing restores it
            // except SetWorldToLoad or ResetData.
            _worldToLoad = null;
        }
        
        /// <summary>
        /// Removes the start level index information from this info holder.
        /// Invoking GetStartLevelIndex after this is equal to executing "return -1"
        /// </summary>
        public void ConsumeStartLevelIndex()
        {
            // The value -1 marks "no start level"; readers must check for it before using the
            // value as a level index.
            _startLevelIndex = Level.InvalidIndex;
        }
        
        /// <summary>
        /// We need to have an instant start boolean to force the game to start instantly, without any delay.
        /// This is used on certain cases, such as when:
        /// Starting a level from the level progression (Level progression UI)
        /// Restarting a level
        /// We can set it from outisde, and is consumed on the SceneController or GameController
        /// </summary>
        /// <param name="instantStart">Exactly what you think it is. The equivalent of GameController.StartPlayInstantlyWhenButtonClicked property.</param>
        public void SetInstantStart(bool instantStart)
        {
            _instantStart = instantStart;
        }

        /// <returns>If an instant start is set</returns>
        public bool GetInstantStart()
        {
            return _instantStart;
        }

        /// <summary>
        /// This is pretty important, once consumed, the info is gone.
        /// This is useful for the Scene controller, which consumes the value, to set the game insrance to start instantly on the current scene. It also clears it to avoid the current level to be restarted instantly every time it is restarted...
        /// </summary>
        public void ConsumeInstantStart()
        {
            _instantStart = false;
        }
        
        public void SetSnailMode(bool activeSnailMode)
        {
            _snailModeActive = activeSnailMode;
        }

        public bool GetSnailModeActiveState()
        {
            return _snailModeActive;
        }
        
        /// <summary>
        /// This is pretty important, once consumed, the info is gone.
        /// This can be consumed by the SceneController or the GameController, to activate the "Snail mode"
        /// </summary>
        public void ConsumeSnailModeActiveState()
        {
            _snailModeActive = false;
        }
    }
}
