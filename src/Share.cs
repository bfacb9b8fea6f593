/*
 * Shares a message, and optionally a file, on Android by calling the static share method of a Java
 * helper class through Unity's JNI bridge. It passes the current Unity activity and a file
 * provider authority along with the message.
 */
using UnityEngine;

public class Share : MonoBehaviour {
    private const string URL_IOS_APP = "http://itunes.apple.com/app/idYOUR_APP_STORE_ID";
    private const string URL_ANDROID_APP = "https://play.google.com/store/apps/details?id=com.brarotia.taptapmusic";

    #region Static

    public static void share(string filePath, string message) {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass ShareUtils = new AndroidJavaClass("com.djitlabs.taptapmusic.unitylib.utils.ShareUtils"); 
        // A null filePath sends a null argument to the Java side in place of the path string.
        ShareUtils.CallStatic("share", jo, new AndroidJavaObject("java.lang.String", "com.brarotia.taptapmusic.fileprovider"), new AndroidJavaObject("java.lang.String", message), filePath != null ? new AndroidJavaObject("java.lang.String", filePath) : null);
    }

    #endregion
}
