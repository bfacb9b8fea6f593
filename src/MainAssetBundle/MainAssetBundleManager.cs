/*
 * Loads the main asset bundle at startup, reads one MIDI text asset per world into a dictionary,
 * makes sure an ApplicationGraph exists, and then leaves the start scene for the launch scene.
 * Only the first instance is kept. Scene callbacks create the settings menu when the universe
 * selection scene loads, destroy it when that scene unloads, and destroy the tutorial clips when
 * the game scene unloads. Loading runs as a coroutine, so allMidiSongAsset stays null until it
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

namespace MainAssetBundle
{
    public class MainAssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Static handle set by the first instance to wake.
        /// </summary>
        public static MainAssetBundleManager instance;
        
        public Dictionary<string, TextAsset> allMidiSongAsset { get; private set; }
        
        public GameObject settingsMenu { get; private set; }
        public VideoClip tutoTapAnyWhereVideo { get; private set; }
        public VideoClip tutoNoCircleVideo { get; private set; }
        public VideoClip tutoNoSwipeVideo { get; private set; }


        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // A later copy destroys only this component, not its GameObject, and subscribes to
                // nothing.
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(this);
            
            Init();

            StartCoroutine(LoadAndContinueToLaunchSceneIfNeeded());
        }

        void OnDestroy()
        {
            // Removes the handlers added in Init. Removing a handler that was never added has no
            // effect.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void Init()
        {
            settingsMenu = null;
            
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        private IEnumerator LoadAndContinueToLaunchSceneIfNeeded()
        {
            // The bundle and prefabs load first, because LoadObjects reads the bundle from the
            // same holder and throws if it is missing.
            yield return MainAssetBundlePrefabHolder.sharedInstance().LoadAllPrefabs();
            yield return LoadObjects();

            if (!ApplicationGraph.Exists())
            {
                Instantiate(MainAssetBundlePrefabHolder.sharedInstance().applicationGraphPrefab);
            }

            // The launch scene is loaded only when the game started in the start scene.
            if (SceneManager.GetActiveScene().name.Equals(GameSceneConstants.StartApplicationSceneName))
            {
                SceneManager.LoadSceneAsync(GameSceneConstants.LaunchSceneName);
            }
        }
        
        private IEnumerator LoadObjects()
        {
            var mainAssetBundle = MainAssetBundlePrefabHolder.sharedInstance().mainAssetBundle;

            if (mainAssetBundle == null)
            {
                throw new Exception("[MainAssetBundleManager] MainAssetBundle has not be loaded");
            }

            Dictionary<string, TextAsset> midiAssets = new Dictionary<string, TextAsset>();
            // One frame is yielded per world. Dictionary.Add throws if two worlds share a
            // ResourceName.
            foreach (FendaVex.World currentWorld in FendaVex.GameModels.AllWorlds)
            {
                midiAssets.Add(currentWorld.ResourceName, mainAssetBundle.LoadAsset<TextAsset>(currentWorld.ResourceName));
                yield return null;
            }

            // Assigned only after every world has been read, so readers never see a partly filled
            // dictionary.
            allMidiSongAsset = midiAssets;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Runs on every scene load, so an ApplicationGraph is created in any scene that lacks
            // one.
            if (!ApplicationGraph.Exists())
            {
                Instantiate(MainAssetBundlePrefabHolder.sharedInstance().applicationGraphPrefab);
            }

            if (scene.name.Equals(GameSceneConstants.UniverseSelectionSceneName))
            {
                // A new menu is made on each load of the universe selection scene and kept across
                // scene changes until that scene unloads.
                settingsMenu = Instantiate(MainAssetBundlePrefabHolder.sharedInstance().settingsMenuPrefab);
                DontDestroyOnLoad(settingsMenu);
            }
        }


        private void OnSceneUnloaded(Scene scene)
        {
            if (settingsMenu != null && scene.name.Equals(GameSceneConstants.UniverseSelectionSceneName))
            {
                DestroyImmediate(settingsMenu);
                settingsMenu = null;
            }

            // The clips are destroyed only when all three are set and the unloaded scene is the
            // game scene.
            if (tutoTapAnyWhereVideo != null
                && tutoNoCircleVideo != null
                && tutoNoSwipeVideo != null
                && scene.name.Equals(GameSceneConstants.GameSceneName))
            {
                DestroyImmediate(tutoTapAnyWhereVideo);
                tutoTapAnyWhereVideo = null;
                DestroyImmediate(tutoNoCircleVideo);
                tutoNoCircleVideo = null;
                DestroyImmediate(tutoNoSwipeVideo);
                tutoNoSwipeVideo = null;
            }
        }
    }
}
