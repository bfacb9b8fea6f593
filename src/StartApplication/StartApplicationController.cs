/*
 * Drives the first loading screen. In Start it either waits on RequiredResourcesLoader.Load, which
 * writes progress into LoadingMessage, or goes straight to the final step. The final step shows a
 * translated starting message and creates a GameObject carrying MainAssetBundleManager.
 * RequireComponent makes the loader present for Awake's GetComponent.
 */
using System.Collections;
using MainAssetBundle;
using UnityEngine;
using UnityEngine.UI;

namespace StartApplication
{
    [RequireComponent(typeof(RequiredResourcesLoader))]
    public class StartApplicationController : MonoBehaviour
    {
        public Text LoadingMessage;
        private RequiredResourcesLoader _requiredResourcesLoader;

        private void Awake()
        {
            _requiredResourcesLoader = GetComponent<RequiredResourcesLoader>();
        }

        private void Start()
        {
            LoadRequiredResourcesIfNeeded();
        }

        private void LoadRequiredResourcesIfNeeded()
        {
            if (_requiredResourcesLoader.NeedToBeLoaded())
            {
                StartCoroutine(LoadRequiredResources());
            }
            else
            {
                StartCoroutine(OnRequiredResourcesLoaded());
            }
        }

        private IEnumerator LoadRequiredResources()
        {
            string loadingText = "start_application_loading".translate();
            LoadingMessage.text = loadingText;
            // Yielding an IEnumerator runs it as a nested coroutine, so the next step starts only
            // after Load has finished.
            yield return GetComponent<RequiredResourcesLoader>().Load(LoadingMessage, loadingText);
            yield return OnRequiredResourcesLoaded();
        }

        private IEnumerator OnRequiredResourcesLoaded()
        {
            LoadingMessage.text = "start_application_starting".translate();

            // Runs after the starting message is set; each call creates a new container object.
            InstantiateMainAssetBundleManager();

            yield return null;
        }

        private static void InstantiateMainAssetBundleManager()
        {
            GameObject mainAssetBundleManagerContainer = new GameObject("MainAssetBundleManagerContainer");
            mainAssetBundleManagerContainer.AddComponent<MainAssetBundleManager>();
        }
    }
}
