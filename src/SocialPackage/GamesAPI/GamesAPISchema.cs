/*
 * Defines the backend URL scheme and the JSON payloads exchanged with it. GamesEndPoint joins a
 * fixed root, a resource key and a user id into each URL. The classes in SocialPackage.GamesAPI
 * are plain serializable payload types. Their snake_case field names must match the JSON keys,
 * because GamesQuery serializes and deserializes them with Json.NET by field name.
 */
using System;
using UnityEngine;

public static class GamesEndPoint
{
    /// <summary>
    /// Example: user id "u1" gives the root plus "user/u1"; the score and friend-score URLs insert
    /// their key between "user" and the id. userId is appended without escaping.
    /// </summary>
    public static string CreateOrUpdateUserURL(string userId)
    {
        return RootURL + UserKey + "/" + userId;
    }

    public static string GetUserScoreURL(string userId)
    {
        return RootURL + UserKey + "/" + ScoreKey + "/" + userId;
    }

    public static string GetUserFriendsScoreURL(string userId)
    {
        return RootURL + UserKey + "/" + FriendsScoreKey + "/" + userId;
    }

    public static string GetUserGiftsURL(string userId)
    {
        // Gift URLs sit directly under the root, not under "user".
        return RootURL + GiftKey + "/" + userId;
    }

    #region Constants
    public const string UserKey = "user";
    public const string ScoreKey = "score";
    public const string FriendsScoreKey = "friend_score";
    public const string GiftKey = "gift";
    #endregion Constants

    #region Private
    private const string RootURL = "https://api.game-backend.example/v1/";
    #endregion
}

namespace SocialPackage.GamesAPI
{
    [System.Serializable]
    public class UpdateUserScoreInput
    {
        public string universe_id;
        /// <summary>
        /// progress is the universe-wide newScore from GamesQuery.UpdateUserScore; per-level scores
        /// go in levels.
        /// </summary>
        public float progress;
        public UpdateUserScoreInputLevelDetail[] levels;
    }

    [Serializable]
    public class UpdateUserScoreInputLevelDetail
    {
        public string name;
        public int score;
    }

    /// <summary>
    /// Same shape as UpdateUserScoreInput.
    /// </summary>
    [System.Serializable]
    public class UpdateUserScoreResponse
    {
        public string universe_id;
        public float progress;
        public UpdateUserScoreResponseLevelDetail[] levels;
    }

    [Serializable]
    public class UpdateUserScoreResponseLevelDetail
    {
        public string name;
        public int score;
    }

    [System.Serializable]
    public class CreateOrUpdateInput
    {
        public string[] friend_ids;
        /// <summary>
        /// Carries the userVersion string passed to CreateOrUpdateUser.
        /// </summary>
        public string local_storage_id;
        public string advertising_id;
        public string user_name;
        public string end_installation_id;
    }

    [System.Serializable]
    public class CreateOrUpdateResponse
    {
        /// <summary>
        /// One entry per universe stored for the user, each with its progress and level scores.
        /// </summary>
        public CreateOrUpdateResponseUniverseDetails[] universes;
    }

    [Serializable]
    public class CreateOrUpdateResponseUniverseDetails
    {
        public string universe_id;
        public float progress;
        public CreateOrUpdateResponseUniverseDetailsLevel[] levels;
    }

    [Serializable]
    public class CreateOrUpdateResponseUniverseDetailsLevel
    {
        public string name;
        public int score;
    }

    [System.Serializable]
    public class UserFriendsScoreResponse
    {
        public UserFriendsScoreResponseFriend[] friend_scores;
    }

    [Serializable]
    public class UserFriendsScoreResponseFriend
    {
        /// <summary>
        /// Each friend's progress is listed per universe, with no per-level scores.
        /// </summary>
        public string friend_id;
        public UserFriendsScoreResponseUniverseScore[] universes;
    }

    [Serializable]
    public class UserFriendsScoreResponseUniverseScore
    {
        public string universe_id;
        public float progress;
    }

    [System.Serializable]
    public class UserGiftsResponse
    {
        public string[] new_friend_names;

        public int nb_new_asticorns;
    }
}
