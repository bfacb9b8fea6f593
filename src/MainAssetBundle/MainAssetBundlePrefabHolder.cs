/*
 * A lazily created shared holder that loads the main asset bundle from streaming assets and takes
 * the ApplicationGraph and SettingsMenu prefabs out of it. LoadAllPrefabs is a coroutine that
 * yields a frame between steps and returns at once after it has finished.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace MainAssetBundle
{
    public class MainAssetBundlePrefabHolder
    {
        private const string ApplicationGraphPrefabName = "ApplicationGraph";
        private const string SettingsMenuPrefabName = "SettingsMenu";
        
        private static MainAssetBundlePrefabHolder _sInstance;

        private bool prefabsLoaded;

        public GameObject applicationGraphPrefab;
        public GameObject settingsMenuPrefab;

        public MainAssetBundlePrefabHolder()
        {
            prefabsLoaded = false;
        }

        public static MainAssetBundlePrefabHolder sharedInstance()
        {
            return _sInstance ?? (_sInstance = new MainAssetBundlePrefabHolder());
        }

        public AssetBundle mainAssetBundle { get; private set;}

        public IEnumerator LoadAllPrefabs()
        {
            // prefabsLoaded becomes true only at the end of a load that completes.
            if (prefabsLoaded)
            {
                yield break;
            }

            var bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "mainassetsbundle"));

            if (bundle == null)
            {
                // A missing bundle throws inside the coroutine and ends it before any prefab is
                // assigned.
                throw new Exception("[MainAssetBundlePrefabHolder] Failed to load AssetBundle");
            }

            // Exposed so MainAssetBundleManager can read the MIDI assets from the same bundle.
            mainAssetBundle = bundle;

            yield return null;

            applicationGraphPrefab = mainAssetBundle.LoadAsset<GameObject>(ApplicationGraphPrefabName);
            yield return null;
            settingsMenuPrefab = mainAssetBundle.LoadAsset<GameObject>(SettingsMenuPrefabName);

            prefabsLoaded = true;
        }
    }
}
