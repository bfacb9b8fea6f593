/*
 * Talks to the game backend over HTTP from a MonoBehaviour. Each public call builds a typed input
 * from SocialPackage.GamesAPI, serializes it with Json.NET, and starts a coroutine that runs GET
 * or POST against a GamesEndPoint URL. Both request helpers attach the same app headers and wrap
 * the outcome in a GamesQueryResult.Result, which the calling method turns into a StandardResult
 * plus a deserialized response. Calls for the current user read userID, so call setUserID first;
 * hasValidUser tells whether that has happened. The coroutines run on this component, so its
 * GameObject must stay active until responses arrive.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using SocialPackage.GamesAPI;
using Newtonsoft.Json;
using SocialPackage;

public class GamesQuery : MonoBehaviour
{
    /// <summary>
    /// Set in the inspector; sent as X-App-Id on every request.
    /// </summary>
    public string gameID;
    /// <summary>
    /// Backend user id placed in request URLs; null until setUserID.
    /// </summary>
    private string userID;

    private string internalGameID
    {
        get
        {
            return this.gameID;
        }
    }

    public bool hasValidUser()
    {
        return userID != null;
    }

    public void setUserID(string id)
    {
        this.userID = id;
    }

    /// <summary>
    /// Registers or refreshes the user with friend ids, name, a local storage version, the
    /// advertising id and the EndSdk installation id, which becomes an empty string when null. The
    /// callback is optional and on success gets the user's stored universes.
    /// </summary>
    public void CreateOrUpdateUser(List<string> friendIDs, string userName, string userVersion, Action<StandardResult, CreateOrUpdateResponse> callback = null)
    {
        CreateOrUpdateInput input = new CreateOrUpdateInput
        {
            friend_ids = friendIDs.ToArray(),
            local_storage_id = userVersion,
            user_name = userName,
            advertising_id = ApplicationGraph.GetAdvertisingIdProvider().GetAdvertisingId(),
            end_installation_id = End.EndSdk.GetInstallationId() ?? string.Empty
        };

        string uri = GamesEndPoint.CreateOrUpdateUserURL(this.userID);
        string requestBody = JsonConvert.SerializeObject(input);

        StartCoroutine(POST(uri, requestBody, (result) => {

            if (result.isSuccess == false)
            {
                if (callback != null)
                {
                    callback(StandardResult.Failure, null);
                }
                return;
            }

            CreateOrUpdateResponse response = JsonConvert.DeserializeObject<CreateOrUpdateResponse>(result.responseString);

            if (callback != null)
            {
                callback(StandardResult.Success, response);
            }
        }));
    }

    public void UpdateUserScore(string universeId, float newScore, List<KeyValuePair<string, int>> levelScores, Action<StandardResult, UpdateUserScoreResponse> callback)
    {
        // Copies each (level name, score) pair into the array the payload needs, keeping list
        // order.
        UpdateUserScoreInputLevelDetail[] inputs = new UpdateUserScoreInputLevelDetail[levelScores.Count];
        for (int index = 0; index < inputs.Length; ++index)
        {
            var keyValuePair = levelScores[index];
            inputs[index] = new UpdateUserScoreInputLevelDetail
            {
                name = keyValuePair.Key,
                score = keyValuePair.Value
            };
        }

        UpdateUserScoreInput updateUserScoreInput = new UpdateUserScoreInput
        {
            universe_id = universeId,
            progress = newScore,
            levels = inputs
        };

        // Unlike CreateOrUpdateUser, this callback is invoked without a null check, so it must be
        // supplied.
        string uri = GamesEndPoint.GetUserScoreURL(this.userID);
        string requestBody = JsonConvert.SerializeObject(updateUserScoreInput);

        StartCoroutine(POST(uri, requestBody, (result) => {

            if (result.isSuccess == false)
            {
                callback(StandardResult.Failure, null);
                return;
            }

            UpdateUserScoreResponse response = JsonConvert.DeserializeObject<UpdateUserScoreResponse>(result.responseString);

            callback(StandardResult.Success, response);
        }));
    }

    public void GetUserFriendScores(Action<StandardResult, UserFriendsScoreResponseFriend[]> callback)
    {
        string uri = GamesEndPoint.GetUserFriendsScoreURL(this.userID);

        StartCoroutine(GET(uri, (result) => {

            if (result.isSuccess == false)
            {
                // Failure hands back an empty array rather than null.
                callback(StandardResult.Failure, new UserFriendsScoreResponseFriend[0]);
                return;
            }

            var response = JsonConvert.DeserializeObject<UserFriendsScoreResponse>(result.responseString);

            callback(StandardResult.Success, response.friend_scores);
        }));
    }

    /// <summary>
    /// Uses the userId argument instead of the stored userID.
    /// </summary>
    public void GetUserGifts(string userId, Action<StandardResult, UserGiftsResponse> callback)
    {
        string uri = GamesEndPoint.GetUserGiftsURL(userId);

        StartCoroutine(GET(uri, (result) => {

            if (result.isSuccess == false)
            {
                // Failure returns a default UserGiftsResponse: new_friend_names null and
                // nb_new_asticorns 0.
                callback(StandardResult.Failure, new UserGiftsResponse());
                return;
            }

            var response = JsonConvert.DeserializeObject<UserGiftsResponse>(result.responseString);

            callback(StandardResult.Success, response);
        }));
    }

    #region Web Requests

    /// <summary>
    /// Sends a GET with the common headers. A network or HTTP error becomes a failed Result
    /// carrying request.error; otherwise the body text is passed on. The request is disposed once
    /// the callback returns.
    /// </summary>
    public IEnumerator GET(string uri, Action<GamesQueryResult.Result> callback, Action<UnityWebRequest> customHeadersCallback = null)
    {
        UnityWebRequest request = UnityWebRequest.Get(uri);
        AddCustomHeaders(request);
        using (request)
        {
            yield return request.Send();
            if (request.isNetworkError || request.isHttpError)
            {
                callback(new GamesQueryResult.Result(false, request.error));
            }
            else
            {
                callback(new GamesQueryResult.Result(true, request.downloadHandler.text));
            }
        }
    }

    /// <summary>
    /// Sends the string body as UTF-8 with method POST, adding the common headers and then any
    /// caller-supplied ones. Both callbacks are optional.
    /// </summary>
    public IEnumerator POST(string uri, string parameters, Action<GamesQueryResult.Result> callback = null, Action<UnityWebRequest> customHeadersCallback = null)
    {
        UnityWebRequest request = new UnityWebRequest(uri)
        {
            uploadHandler = new UploadHandlerRaw(new System.Text.UTF8Encoding().GetBytes(parameters)),
            downloadHandler = new DownloadHandlerBuffer(),
            method = "POST"
        };
        AddCustomHeaders(request);
        if (customHeadersCallback != null)
        {
            customHeadersCallback(request);
        }
        using (request)
        {
            // The yield suspends the coroutine until the request completes or fails.
            yield return request.Send();
            if (request.isNetworkError || request.isHttpError)
            {
                if (callback != null)
                {
                    callback(new GamesQueryResult.Result(false, request.error));
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(new GamesQueryResult.Result(true, request.downloadHandler.text));
                }
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Every request is marked as JSON and carries the app id, the application version string, a
    /// fixed integer version and the device type.
    /// </summary>
    private void AddCustomHeaders(UnityWebRequest request)
    {
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("X-App-Id", this.internalGameID);
        request.SetRequestHeader("X-App-Version", Application.version);
        request.SetRequestHeader("X-App-Version-Int", 10116.ToString());
        request.SetRequestHeader("X-Device-Type", GetDeviceType());
    }

    /// <summary>
    /// Returns a constant, with no platform check.
    /// </summary>
    private static string GetDeviceType()
    {
        return "android";
    }

    #endregion
}

namespace GamesQueryResult
{
    /// <summary>
    /// Holds one request outcome: on success the text goes into responseString, otherwise into
    /// errorString, and the other field stays null.
    /// </summary>
    public class Result
    {
        public string responseString;
        public string errorString;
        public bool isSuccess;

        public Result(bool isSuccess, string resultString)
        {
            this.isSuccess = isSuccess;
            if (this.isSuccess)
            {
                this.responseString = resultString;
            }
            else
            {
                this.errorString = resultString;
            }
        }
    }
}
