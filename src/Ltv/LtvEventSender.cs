/*
 * Builds analytics events and posts them to one endpoint. Each public method puts its fields into
 * a parameter dictionary and passes it to Send. Send adds the event name, the installation id and
 * the current Unix time in seconds, serializes the result with Json.NET and starts a coroutine
 * that POSTs it as JSON. The installation id comes from LtvInstallationIdProvider, which creates a
 * GUID on first use and keeps it in PlayerPrefs. Three static classes hold the popup, ad service
 * and placement names that callers send as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using FendaVex;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Ltv
{
    /// <summary>
    /// Posts the player's lifetime-value events (start, ads, popups, purchases, levels, reports) to
    /// the analytics server, each with this installation's id and the time it happened. Offline,
    /// an event is dropped.
    /// </summary>
    public class LtvEventSender : MonoBehaviour
    {
        /// <summary>
        /// All events go to this single URL; the event name travels in the JSON body, not in the
        /// path.
        /// </summary>
        public const string EventsURL = "https://ltv.example/v1/events";

        /// <summary>
        /// The provider is fixed at construction, but it reads the id from PlayerPrefs on each
        /// call, so every event from one installation carries the same id.
        /// </summary>
        public readonly LtvInstallationIdProvider _ltvInstallationIdProvider = new LtvInstallationIdProvider();

        public void SendApplicationStartEvent()
        {
            // Null parameters are acceptable here, because Send substitutes an empty dictionary,
            // so the JSON still has an empty params object.
            Send("application_start", null);
        }

        public void SendAdvertisingId(string advertisingId)
        {
            Send("advertising_id", new Dictionary<string, object> {{"advertising_id", advertisingId}});
        }

        public void SendAdRequestedEvent(string adId)
        {
            Send("ad_requested", new Dictionary<string, object> {{"ad_id", adId}});
        }

        public void SendAdDisplayedEvent(string adId)
        {
            Send("ad_displayed", new Dictionary<string, object> {{"ad_id", adId}});
        }

        public void SendInterstitialShowEvent(string adServiceName, string placementName)
        {
            Send("interstitial_show", new Dictionary<string, object> {{"ad_service", adServiceName}, {"placement", placementName}});
        }

        public void SendBannerShowEvent(string adServiceName, string placementName)
        {
            Send("banner_show", new Dictionary<string, object> {{"ad_service", adServiceName}, {"placement", placementName}});
        }

        public void SendCrossPromoVideoDisplayedEvent(string crossPromoId)
        {
            Send("cross_promo_displayed", new Dictionary<string, object> {{"cross_promo_id", crossPromoId}});
        }

        public void SendCrossPromoVideoClickedEvent(string crossPromoId, bool duringVideo)
        {
            // duringVideo goes into the JSON as a boolean, not as a string.
            Send("cross_promo_clicked", new Dictionary<string, object> {{"cross_promo_id", crossPromoId}, {"during_video", duringVideo}});
        }

        public void SendCrossPromoVideoDismissedEvent(string crossPromoId, bool duringVideo)
        {
            Send("cross_promo_dismissed", new Dictionary<string, object> {{"cross_promo_id", crossPromoId}, {"during_video", duringVideo}});
        }

        public void SendPopupDisplayEvent(string popupPlacementName)
        {
            Send("popup_display", new Dictionary<string, object> {{"placement", popupPlacementName}});
        }

        public void SendPopupActionEvent(string popupPlacementName)
        {
            Send("popup_action", new Dictionary<string, object> {{"placement", popupPlacementName}});
        }

        public void SendPopupDismissEvent(string popupPlacementName)
        {
            Send("popup_dismiss", new Dictionary<string, object> {{"placement", popupPlacementName}});
        }

        public void SendInAppPurchasedEvent(string productId)
        {
            Send("in_app_purchased", new Dictionary<string, object> {{"product_id", productId}});
        }

        public void SendLevelCompleted(Level level)
        {
            // The three level values are read at send time, so the event reflects the level object
            // as it is when this is called.
            Send("level_completed", new Dictionary<string, object> {{"world_id", level.WorldId}, {"level_index", level.Index}, {"level_key", level.UniqueKey}});
        }

        public void SendGameReport(string gameReportJson)
        {
            // The report is already a JSON string and is nested as a string value, so Json.NET
            // escapes it instead of embedding it as an object.
            Send("game_report", new Dictionary<string, object> {{"report", gameReportJson}});
        }

        private void Send(string eventName, Dictionary<string, object> parameters)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }
            // local_ts comes from the device clock in whole seconds since the Unix epoch, so a
            // wrong device clock shifts it. params is never null in the payload.
            var ltvEvent = new Dictionary<string, object>
            {
                {"event", eventName},
                {"installation_id", _ltvInstallationIdProvider.GetInstallationId()},
                {"local_ts", DateTimeOffset.UtcNow.ToUnixTimeSeconds()},
                {"params", parameters ?? new Dictionary<string, object>()}
            };
            // Serialization happens synchronously here, so the coroutine carries only the finished
            // string. Each event starts its own request, so several requests can be in flight at
            // once.
            StartCoroutine(Post(JsonConvert.SerializeObject(ltvEvent)));
        }

        private IEnumerator Post(string json)
        {
            // The body is the UTF-8 bytes of the JSON; the buffer download handler receives the
            // response, which is never read.
            var request = new UnityWebRequest(EventsURL, UnityWebRequest.kHttpVerbPOST)
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json)),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", "application/json");
            yield return request.SendWebRequest();
            // Transport errors and HTTP error statuses (400 and above) only log a warning; the
            // event is not retried and is lost.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogWarning("LTV event not sent: " + request.error);
            }
        }
    }

    /// <summary>
    /// The id that the LTV events carry: made once per installation and kept in PlayerPrefs.
    /// </summary>
    public class LtvInstallationIdProvider
    {
        private const string InstallationIdKey = "ltv_installation_id";

        public string GetInstallationId()
        {
            // The HasKey check keeps the id stable: the first call stores a new GUID, and later
            // calls and later runs return the stored one.
            if (!PlayerPrefs.HasKey(InstallationIdKey))
            {
                PlayerPrefs.SetString(InstallationIdKey, Guid.NewGuid().ToString());
            }
            return PlayerPrefs.GetString(InstallationIdKey);
        }
    }

    /// <summary>
    /// These literal strings are what the popup events send, so changing a value changes what is
    /// sent for that popup.
    /// </summary>
    public static class PopupPlacementName
    {
        public const string connectFBIncitement1Popup = "connect_fb_incitement_1";
        public const string connectFBIncitement2Popup = "connect_fb_incitement_2";
        public const string connectFBIncitement3Popup = "connect_fb_incitement_3";
        public const string giftSkipLevelAfterFailPopup = "gift_skip_level_after_fail";
        public const string giftSnailAfterFailPopup = "gift_snail_after_fail";
        public const string giftSnailForFriendsJoiningGame = "gift_snail_for_friends_joining_game";
        public const string inviteFriendsAfterFailPopup = "invite_friends_after_fail";
        public const string useSnailAfterFailPopup = "use_snail_after_fail";
        public const string useSnailAfterVideoPopup = "use_snail_after_video";
        public const string winSnailRewardVideoAfterFailPopup = "win_snail_reward_video_after_fail";
    }

    /// <summary>
    /// These lowercase service names are sent as they are; changing one changes the value that the
    /// events carry.
    /// </summary>
    public static class AdServiceName
    {
        public const string AppLovinAdServiceName = "applovin";
        public const string MopubAdServiceName = "mopub";
        public const string UnityAdsAdServiceName = "unityads";
        public const string VungleAdServiceName = "vungle";
    }

    public static class AdServicePlacementName
    {
        public const string Banner = "banner";
        public const string DeathInterstitial = "death_interstitial";
    }
}
