// Stand-in for UnityEngine.Video, UnityEngine.SocialPlatforms (the local user signs in through the
// Google Play Games stand-in when it is activated) and UnityEngine.Assertions.Comparers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public class VideoClip : Object { public double length = 1; }
    public enum VideoSource { VideoClip, Url }
    /// <summary>Plays a clip or URL by counting its length in game time, then raises loopPointReached.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event EventHandler loopPointReached, prepareCompleted, started;
        public event ErrorEventHandler errorReceived;
        public VideoClip clip;
        public string url;
        public bool isLooping, playOnAwake, waitForFirstFrame;
        public VideoSource source;
        public RenderTexture targetTexture;
        public double time;
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double length { get { return clip != null ? clip.length : 1; } }
        /// <summary>
        /// Preparing finishes at once and prepareCompleted fires before Prepare returns in this
        /// stub, while Unity prepares in the background and raises the event on a later frame.
        /// </summary>
        public void Prepare() { isPrepared = true; if (prepareCompleted != null) prepareCompleted(this); }
        public void Play()
        {
            if (clip == null && string.IsNullOrEmpty(url)) { if (errorReceived != null) errorReceived(this, "No video to play"); return; }
            if (!string.IsNullOrEmpty(url) && !System.IO.File.Exists(url.Replace("file://", ""))) { if (errorReceived != null) errorReceived(this, "Cannot read file " + url); return; }
            isPlaying = true; time = 0;
            if (started != null) started(this);
        }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0; }
        private void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= length)
            {
                if (isLooping) time = 0; else isPlaying = false;
                if (loopPointReached != null) loopPointReached(this);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { void Authenticate(Action<bool> callback); bool authenticated { get; } string userName { get; } string id { get; } }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
    public class LocalUserOffline : ILocalUser
    {
        public void Authenticate(Action<bool> callback) { callback(false); }
        public bool authenticated { get { return false; } }
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
    }
    public class OfflinePlatform : ISocialPlatform
    {
        public ILocalUser localUser { get; } = new LocalUserOffline();
        public void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
        public void ShowLeaderboardUI() { }
    }
}
namespace UnityEngine.SocialPlatforms.GameCenter { public class GameCenterPlatform { } }

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.OfflinePlatform();
        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.Assertions.Comparers
{
    public class FloatComparer : IEqualityComparer<float>
    {
        public const float kEpsilon = 1E-05f;
        public bool Equals(float a, float b) { return AreEqual(a, b, kEpsilon); }
        public int GetHashCode(float f) { return f.GetHashCode(); }
        public static bool AreEqual(float expected, float actual, float error) { return Math.Abs(actual - expected) <= error; }
        public static bool AreEqualRelative(float expected, float actual, float error) { return expected == actual || Math.Abs(actual - expected) <= error * Math.Max(Math.Abs(actual), Math.Abs(expected)); }
    }
}
