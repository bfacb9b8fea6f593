/*
 * Starts a native initializer through JNI and keeps a loading label showing the progress reported
 * by a second native object until the first one says it is initialized. Load is a coroutine that
 * StartApplicationController waits on. It polls every 0.2 seconds and writes the label only when
 * the progress value has changed. NeedToBeLoaded returns true, so the loading path is always
 * taken.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace StartApplication
{
    public class RequiredResourcesLoader : MonoBehaviour
    {
        public IEnumerator Load(Text LoadingMessage, string defaultText)
        {
            AndroidJavaClass unityPlayerActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityPlayerActivity = unityPlayerActivityClass.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass synthesizerAppManagerClass = new AndroidJavaClass("com.brarotia.sdk.synthesizer.SynthesizerAppManager");
            AndroidJavaObject synthesizerAppManager = synthesizerAppManagerClass.CallStatic<AndroidJavaObject>("getInstance");

            AndroidJavaClass soundExtractorManagerInstanceClass = new AndroidJavaClass("com.bravolor.android.sdk.extractor.SoundExtractorManager$Instance");
            AndroidJavaObject soundExtractorManager = soundExtractorManagerInstanceClass.CallStatic<AndroidJavaObject>("get", unityPlayerActivity);

            AndroidJavaClass launchAppActivityClass = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.LaunchAppActivity");
            // The handles are obtained before launching, so polling can start at once.
            launchAppActivityClass.CallStatic("launchSynthesizerInitializer", unityPlayerActivity);

            float progress = 0;
            // Starting at -1 makes the first loop pass write the label, because progress starts at
            // 0.
            float lastUiUpdateProgress = -1;

            // Checked before the first wait; if the initializer is already done, the label keeps
            // the text the caller set.
            while (!synthesizerAppManager.Call<bool>("isInitialized"))
            {
                if (progress != lastUiUpdateProgress)
                {
                    // A string argument ignores the d specifier, and 0% multiplies by 100 and
                    // rounds. With defaultText "Loading" and progress 0.37, the label reads
                    // "Loading 37%".
                    LoadingMessage.text = string.Format("{0:d} {1:0%}", defaultText, progress);
                    lastUiUpdateProgress = progress;
                }

                yield return new WaitForSeconds(0.2f);

                AndroidJavaObject progressJava = soundExtractorManager.Call<AndroidJavaObject>("getExtractFromAssetsProgress");
                progress = progressJava.Call<float>("getProgressPercent");
                // Releases the Java reference obtained on each poll so none pile up during the
                // loop.
                progressJava.Dispose();
            }
            yield return null;
        }

        public bool NeedToBeLoaded()
        {
            return true;
        }
    }
}
