/*
 * Talks to the mediation backend over HTTP. fetchObdeRexConfig posts a JSON description of the app
 * and device and returns a parsed config, and SendMediationEvent posts one JSON event record
 * without waiting for a reply. Both go through postQuery, which runs a coroutine on this
 * component, so the GameObject has to stay active for a request to finish. Device fields come from
 * the extension that ObdeRexQueryExtensions.CreateExtension picks for the editor or the device.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;
using ObdeRex;

public class ObdeRexQuery : MonoBehaviour
{
    public delegate void ObdeRexConfigCallback(ObdeRexConfig config);

    private static string configAPIURL = "https://api.mediation-config.example/mediation";

    private static string eventAPIURL = "https://ev.mediation-config.example/mediation";

    /// <summary>
    /// Used as the Unix epoch for the event timestamp.
    /// </summary>
    private readonly DateTime _epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    private readonly IObdeRexQueryExtension _queryExtension = ObdeRexQueryExtensions.CreateExtension();
    
    /// <summary>
    /// Checks only the platform's reachability flag. It sends no request.
    /// </summary>
    public static bool IsNetworkReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void fetchObdeRexConfig(ObdeRexConfigCallback callback)
    {
        if (!IsNetworkReachable()) {
            // This is the only path that yields null, and it happens synchronously. ObdeRexManager
            // treats null as a reason to retry.
            callback(null);
            return;
        }
        ObdeRexFetchConfigRequest request = new ObdeRexFetchConfigRequest();
        request.app_id = Application.identifier;
        request.app_version = Application.version;
        request.device_gen = _queryExtension.GetDeviceGeneration();;
        request.device_type = _queryExtension.GetDeviceType();
        request.os_version = _queryExtension.GetOsVersion();
        string json = JsonUtility.ToJson(request);
        this.postQuery(ObdeRexQuery.configAPIURL, json, delegate(UnityWebRequest rq) {
            // The same environment header is set on both the config and the event requests, before
            // the request is sent.
            rq.SetRequestHeader("X-Env", "prod");
        }, delegate(GamesQueryResult.Result result) {
            if (result.isSuccess) {
                ObdeRexConfig config;
                try {
                    config = JsonUtility.FromJson<ObdeRexConfig>(result.responseString);
                } catch (Exception) {
                    config = ObdeRexConfig.getDefaultConfig();
                }
                callback(config);
            } else {
                // An HTTP or network error also yields the default config rather than null.
                callback(ObdeRexConfig.getDefaultConfig());
            }
        });
    }

    public void SendMediationEvent(string advertiser, string type, string value, string mediation_id, string rule_id)
    {
        // When the network is unreachable, the event is dropped and nothing is queued.
        if (!IsNetworkReachable()) {
            return;
        }
        ObdeRexEventRequest request = new ObdeRexEventRequest();
        request.advertiser = advertiser;
        request.type = type;
        request.value = value;
        // Whole seconds since the epoch, truncated. For example, 90.7 elapsed seconds gives 90.
        request.local_ts = (long)(DateTime.UtcNow.Subtract(_epochDateTime)).TotalSeconds;
        // The advertising id and the installation id both come from ApplicationGraph services.
        request.advertising_id = ApplicationGraph.GetAdvertisingIdProvider().GetAdvertisingId();
        request.vendor_id = _queryExtension.GetVendorId();
        request.installation_id = ApplicationGraph.GetLtvEventSender()._ltvInstallationIdProvider.GetInstallationId();
        request.mediation_id = mediation_id;
        request.rule_id = rule_id;
        string json = JsonUtility.ToJson(request);
        // There is no result callback, so a failed event post is not noticed.
        this.postQuery(ObdeRexQuery.eventAPIURL, json, delegate(UnityWebRequest rq) {
            rq.SetRequestHeader("X-Env", "prod");
        }, null);
    }

    #region Queries

    public void postQuery(string uri, string parameters, Action<UnityWebRequest> customHeadersCallback, Action<GamesQueryResult.Result> callback)
    {
        this.StartCoroutine(this.postRoutine("POST", uri, parameters, customHeadersCallback, callback));
    }

    IEnumerator postRoutine(string method, string uri, string parameters, Action<UnityWebRequest> customHeadersCallback, Action<GamesQueryResult.Result> callback = null)
    {
        // The body is the JSON string encoded as UTF-8, and the response is buffered so it can be
        // read as text.
        UnityWebRequest request = new UnityWebRequest(uri)
        {
            uploadHandler = new UploadHandlerRaw(new UTF8Encoding().GetBytes(parameters)),
            downloadHandler = new DownloadHandlerBuffer(),
            method = method
        };
        // Headers are applied before Send, while the request can still be changed.
        if (customHeadersCallback != null) {
            customHeadersCallback(request);
        }
        // The using block disposes the request once the response has been read.
        using (request)
        {
            yield return request.Send();
            // Either kind of error is reported as a failed result carrying the error text, and a
            // success carries the response body.
            if (request.isNetworkError || request.isHttpError)
            {
                if (callback != null) {
                    callback(new GamesQueryResult.Result(false, request.error));
                }
            } else {
                if (callback != null) {
                    callback(new GamesQueryResult.Result(true, request.downloadHandler.text));
                }
            }
        }
    }

    #endregion
}
