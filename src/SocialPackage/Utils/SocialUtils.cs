/*
 * Passes a Facebook id or an installation id to a static Java helper class on Android through JNI.
 */
using UnityEngine;

namespace SocialPackage.Utils
{
    public static class SocialUtils
    {
        public static void NativeSendFacebookId(string facebookId)
        {
            AndroidJavaClass unityAndroidUtils = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.utils.SocialUtils");
            unityAndroidUtils.CallStatic("setFacebookId", facebookId);
        }

        public static void NativeSendInstallationId(string installationId)
        {
            AndroidJavaClass unityAndroidUtils = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.utils.SocialUtils");
            // The installation id reaches the Java side through the method named setUserId.
            unityAndroidUtils.CallStatic("setUserId", installationId);
        }
    }
}
