// Stand-ins for the Java classes that the game reaches through AndroidJavaClass: the Unity player
// activity, the synthesizer and sound-extractor managers (the extraction runs for a second of
// real time), the device facts of EndUtils (answered from this machine), local notifications, share,
// review, social ids and Google Play services. They print what they are asked and keep it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Android
{
    public static class AndroidDevice
    {
        public static readonly List<string> Requests = new List<string>();
        internal static void Print(string what) { Requests.Add(what); Debug.Log("[device] " + what); }

        internal static void RegisterAll()
        {
            AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", new UnityPlayer());
            AndroidJavaObject.Register("com.brarotia.sdk.synthesizer.SynthesizerAppManager", new SynthesizerAppManager());
            AndroidJavaObject.Register("com.bravolor.android.sdk.extractor.SoundExtractorManager$Instance", new SoundExtractorManagerInstance());
            AndroidJavaObject.Register("com.obleren.taptapmusic.unitylib.LaunchAppActivity", new LaunchAppActivity());
            AndroidJavaObject.Register("com.obleren.taptapmusic.unitylib.end.EndUtils", new EndUtils());
            AndroidJavaObject.Register("com.obleren.taptapmusic.unitylib.utils.LocalNotificationUtils", new LocalNotificationUtils());
            AndroidJavaObject.Register("com.djitlabs.taptapmusic.unitylib.utils.ShareUtils", new ShareUtils());
            AndroidJavaObject.Register("com.obleren.taptapmusic.unitylib.utils.RatingUtils", new RatingUtils());
            AndroidJavaObject.Register("com.obleren.taptapmusic.unitylib.utils.SocialUtils", new SocialUtils());
            AndroidJavaObject.Register("com.google.android.gms.common.GoogleApiAvailability", new GoogleApiAvailability());
        }
    }

    public class Activity
    {
        public JavaFile getFilesDir() { return new JavaFile(Application.persistentDataPath); }
    }
    public class JavaFile
    {
        private readonly string path;
        public JavaFile(string path) { this.path = path; }
        public string getAbsolutePath() { return path; }
    }
    public class UnityPlayer { public Activity currentActivity { get; } = new Activity(); }

    /// <summary>The sound extraction: started by the launcher, done after one second of real time.</summary>
    public class SoundExtractorManager
    {
        internal static float? startedAt;
        public Progress getExtractFromAssetsProgress() { return new Progress(); }
        public class Progress
        {
            public float getProgressPercent() { return startedAt == null ? 0f : Mathf.Clamp01(Time.realtimeSinceStartup - startedAt.Value); }
        }
    }
    public class SoundExtractorManagerInstance { public SoundExtractorManager get(Activity activity) { return new SoundExtractorManager(); } }
    public class SynthesizerAppManager
    {
        public SynthesizerAppManager getInstance() { return this; }
        public bool isInitialized() { return new SoundExtractorManager.Progress().getProgressPercent() >= 1f; }
    }
    public class LaunchAppActivity
    {
        public void launchSynthesizerInitializer(Activity activity)
        {
            SoundExtractorManager.startedAt = Time.realtimeSinceStartup;
            AndroidDevice.Print("synthesizer initializer launched");
        }
    }

    public class EndUtils
    {
        public string getOsVersion() { return Environment.OSVersion.VersionString; }
        public string getDeviceBrand() { return "host"; }
        public string getDeviceModel() { return Environment.MachineName; }
        public string getCountryCode() { string n = CultureInfo.CurrentCulture.Name; return n.Contains("-") ? n.Substring(n.IndexOf('-') + 1) : "US"; }
        public string getLanguageCode() { string l = CultureInfo.CurrentCulture.TwoLetterISOLanguageName; return l == "iv" ? "en" : l; }
        public string getTimezone() { return TimeZoneInfo.Local.Id; }
    }

    public class LocalNotificationUtils
    {
        public void scheduleLocalMessageNotification(string id, string title, string body, int delaySeconds)
        {
            AndroidDevice.Print("notification " + id + " in " + delaySeconds + " s: " + body);
        }
    }
    public class ShareUtils
    {
        public void share(Activity activity, string authority, string message, string filePath)
        {
            AndroidDevice.Print("share \"" + message + "\"" + (filePath != null ? " with " + Path.GetFileName(filePath) : ""));
        }
    }
    public class RatingUtils { public void askReview(Activity activity) { AndroidDevice.Print("store review asked"); } }
    public class SocialUtils
    {
        public void setFacebookId(string id) { AndroidDevice.Print("facebook id " + id); }
        public void setUserId(string id) { AndroidDevice.Print("user id " + id); }
    }
    public class GoogleApiAvailability
    {
        public GoogleApiAvailability getInstance() { return this; }
        /// <summary>
        /// This stub always answers 0, which is ConnectionResult.SUCCESS in Google Play services,
        /// whatever the device. The real call reports whether Play services are actually present
        /// and up to date.
        /// </summary>
        public int isGooglePlayServicesAvailable(Activity activity) { return 0; }
    }
}
