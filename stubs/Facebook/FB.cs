// Stand-in for the Facebook Unity SDK (Facebook.Unity): log-in for a local test user whose profile
// and friends are in test-user.json beside this file; the Graph API answers /me and /me/friends from
// that data. FB.LoginOutcome (or the FB_LOGIN environment variable: success, fail, cancel) makes
// log-in fail or be cancelled. Callbacks run on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }
    public enum LoginOutcome { Success, Fail, Cancel }
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { IList<object> ResultList { get; } }
    public interface IAppInviteResult : IResult { }

    internal class Result : ILoginResult, IGraphResult, IAppInviteResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IList<object> ResultList { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static LoginOutcome LoginOutcome = ParseOutcome(Environment.GetEnvironmentVariable("FB_LOGIN"));
        public static readonly List<string> LoggedEvents = new List<string>();
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        private static LoginOutcome ParseOutcome(string s)
        {
            return s == "fail" ? LoginOutcome.Fail : s == "cancel" ? LoginOutcome.Cancel : LoginOutcome.Success;
        }

        private static JObject Data
        {
            get { return JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Facebook", "test-user.json"))); }
        }

        /// <summary>The session is kept on the device, as the SDK does, and comes back at the next start.</summary>
        private static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook-session"); } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Engine.Later(() =>
            {
                IsInitialized = true;
                if (File.Exists(SessionFile))
                {
                    string userId = File.ReadAllText(SessionFile);
                    AccessToken.CurrentAccessToken = new AccessToken { TokenString = "test-token-" + userId, UserId = userId };
                }
                if (onInitComplete != null) onInitComplete();
            });
        }
        /// <summary>
        /// This stub does nothing here, while the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Engine.Later(() =>
            {
                var result = new Result { RawResult = "{}", ResultDictionary = new Dictionary<string, object>() };
                if (LoginOutcome == LoginOutcome.Success)
                {
                    AccessToken.CurrentAccessToken = new AccessToken { TokenString = "test-token-" + (string)Data["me"]["id"], UserId = (string)Data["me"]["id"], Permissions = permissions };
                    File.WriteAllText(SessionFile, AccessToken.CurrentAccessToken.UserId);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                else if (LoginOutcome == LoginOutcome.Cancel) result.Cancelled = true;
                else result.Error = "Login failed";
                Debug.Log("[facebook] log-in: " + LoginOutcome);
                if (callback != null) callback(result);
            });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; File.Delete(SessionFile); }

        /// <summary>Answers /me and /me/friends (with ?fields=...) from the test user's data.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Engine.Later(() =>
            {
                var result = new Result();
                string path = query.Split('?')[0].TrimEnd('/');
                // The method and formData are ignored, and no request is sent. Only /me and
                // /me/friends are answered, from the test data; any other path gets an error,
                // where the real SDK would pass the query on to the Graph API.
                JToken answer = !IsLoggedIn ? null : path == "/me" ? Data["me"] : path == "/me/friends" ? new JObject { { "data", Data["friends"] } } : null;
                if (answer == null) result.Error = IsLoggedIn ? "Unknown path " + path : "Not logged in";
                else
                {
                    result.RawResult = answer.ToString(Formatting.None);
                    result.ResultDictionary = (IDictionary<string, object>)Plain(answer);
                }
                if (callback != null) callback(result);
            });
        }

        /// <summary>JSON as the SDK hands it on: dictionaries, lists of objects and plain values.</summary>
        private static object Plain(JToken token)
        {
            if (token is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
            if (token is JArray a) return a.Select(Plain).ToList();
            return ((JValue)token).Value;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // valueToSum is dropped here, while the Facebook SDK sends it with the event.
            string line = logEvent + (parameters != null ? " " + JsonConvert.SerializeObject(parameters) : "");
            LoggedEvents.Add(line);
            Debug.Log("[facebook] app event " + line);
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Debug.Log("[facebook] app invite " + appLinkUrl);
                // No invite dialog is shown, and previewImageUrl is ignored. The callback always
                // reports didComplete as true.
                Engine.Later(() => { if (callback != null) callback(new Result { RawResult = "{\"didComplete\":true}", ResultDictionary = new Dictionary<string, object> { { "didComplete", true } } }); });
            }
        }
    }
}
