/*
 * Drives the Facebook connection for the game and keeps local progress in step with the game
 * server. A successful login, an already-connected start, or ReloadData each run one chain: record
 * the user id, mark the module connected, load the profile picture, fetch user info and friends,
 * create or update the server user, apply the server's universe progress and level scores locally,
 * and then fetch friend scores. Status properties and events are updated at each step, so
 * listeners can show progress or failure. Score uploads go through gameQuery and need a logged-in
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using User;
using SocialPackage;
using SocialPackage.GamesAPI;
using SocialPackage.Utils;
using FendaVex;
using Facebook;
using UnityEngine;
using Level = FendaVex.Level;
using World = FendaVex.World;

public class UserSocialModule : MonoBehaviour
{
    /// <summary>
    /// Both queries are used during the connection chain, so they must be set before any success
    /// path runs.
    /// </summary>
    public GamesQuery gameQuery;
    public TitanQuery titanQuery;

    public enum ConnectionStatus
    {
        notConnected, connecting, connected
    }

    public enum FriendsRetrievingStatus
    {
        notRetrieved, retrieving, retrieved
    }

    /// <summary>
    /// In FacebookConnect this moves from notConnected to connecting to connected, falling back to
    /// notConnected on any failure; an already-logged-in start jumps straight to connected.
    /// </summary>
    public ConnectionStatus connectionStatus { get; private set; }
    public FriendsRetrievingStatus friendsRetrievingStatus { get; private set; }
    public Sprite userSprite { get; private set; }
    /// <summary>
    /// Reads the FacebookManager list on each access, so it reflects friends updated in place by
    /// RetrieveFriendScores.
    /// </summary>
    public List<FacebookFriend> FacebookFriends { get { return FacebookManager.sharedInstance().friends; } }
    /// <summary>
    /// Evaluated at every use, so each reward decision sees the flag as it is stored at that
    /// moment.
    /// </summary>
    private bool userHasBeenRewardedForFacebookConnect { get { return UserManager.GetInstance().WasRewardedForFacebookLogin(); } }

    public delegate void OnFacebookStartConnecting();
    public event OnFacebookStartConnecting facebookStartConnectingDelegate;

    public delegate void OnFacebookDidConnect();
    public event OnFacebookDidConnect facebookDidConnectDelegate;

    public delegate void OnFacebookDidFailedConnect();
    public event OnFacebookDidFailedConnect facebookDidFailedConnectDelegate;

    public delegate void OnFacebookStartRetrievingFriends();
    public event OnFacebookStartRetrievingFriends facebookStartRetrievingFriendsDelegate;

    public delegate void OnFacebookDidRetrievedFriends(List<FacebookFriend> friends);
    public event OnFacebookDidRetrievedFriends facebookDidRetrievedFriendsDelegate;

    public delegate void OnFacebookDidFailedRetrievedFriends();
    public event OnFacebookDidFailedRetrievedFriends facebookDidFailedRetrievedFriendsDelegate;

    public delegate void OnFacebookDidRetrieveUserPicture(Sprite picture);
    public event OnFacebookDidRetrieveUserPicture facebookDidRetrieveUserPictureDelegate;

    private void Awake()
    {
        userSprite = null;
        connectionStatus = ConnectionStatus.notConnected;
        friendsRetrievingStatus = FriendsRetrievingStatus.notRetrieved;
    }

    /// <summary>
    /// The reward callback runs right after the connection chain is started, before the chain's
    /// callbacks have necessarily run; a start without a connection never rewards.
    /// </summary>
    public void onFacebookLoaded(bool isConnected, Action<bool> shouldRewardUser)
    {
        if (isConnected)
        {
            OnFacebookConnectionSucceeded();
            shouldRewardUser(!userHasBeenRewardedForFacebookConnect);
        }
        else
        {
            shouldRewardUser(false);
        }
    }

    public void FacebookConnect(Action<FConnectResponse> callback = null)
    {
        // With no network the login is never attempted: the popup shows, the failure event fires,
        // and the callback receives a response with both flags false.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NoInternetConnectionPopUp.Show();
            connectionStatus = ConnectionStatus.notConnected;

            if (facebookDidFailedConnectDelegate != null)
            {
                facebookDidFailedConnectDelegate();
            }

            var response = new FConnectResponse(false, false);
            if (callback != null) callback(response);
            return;
        }

        connectionStatus = ConnectionStatus.connecting;
        if (facebookStartConnectingDelegate != null)
        {
            facebookStartConnectingDelegate();
        }

        FacebookManager.sharedInstance().login(result =>
        {
            if (result != FacebookLoginResult.Success)
            {
                connectionStatus = ConnectionStatus.notConnected;
                if (facebookDidFailedConnectDelegate != null)
                {
                    facebookDidFailedConnectDelegate();
                }

                var response = new FConnectResponse(false, false);
                if (callback != null) callback(response);
                return;
            }

            // Success is logged to stats before the connection chain starts; the reward flag in
            // the response is true only while UserManager reports that no reward has been given,
            // and this method does not record one itself.
            ApplicationGraph.GetStatsManager().LogFConnect();
            OnFacebookConnectionSucceeded();

            var successResponse = new FConnectResponse(true, !userHasBeenRewardedForFacebookConnect);
            if (callback != null) callback(successResponse);
        });
    }

    /// <summary>
    /// Reruns the whole connection chain, refetching the user, friends and scores, without checking
    /// whether the user is still logged in.
    /// </summary>
    public void ReloadData()
    {
        OnFacebookConnectionSucceeded();
    }

    /// <summary>
    /// A user who is already logged in never earns the reward here; only a user who connects
    /// through this call can, and only once inviteFriends calls back.
    /// </summary>
    public void InviteFriends(Action<bool> shouldRewardUser)
    {
        if (FacebookManager.sharedInstance().isLoggedIn())
        {
            FacebookManager.sharedInstance().inviteFriends(() =>
            {
                shouldRewardUser(false);
            });
        }
        else
        {
            FacebookConnect(connectionResponse =>
            {
                if (!connectionResponse.connectionSucceeded)
                {
                    shouldRewardUser(false);
                    return;
                }

                FacebookManager.sharedInstance().inviteFriends(() =>
                {
                    shouldRewardUser(connectionResponse.shouldReward);
                });
            });
        }
    }

    /// <summary>
    /// Fails immediately when logged out; otherwise it sends the universe total plus per-level
    /// points from gameStartLevel through gameEndLevel, and a null server response counts as
    /// failure.
    /// </summary>
    public void UpdateUserScore(string universeId, float score, Level gameStartLevel, Level gameEndLevel,
            Action<StandardResult, Score.UniverseProgressScore> callback)
    {
        if (!FacebookManager.sharedInstance().isLoggedIn())
        {
            callback(StandardResult.Failure, null);
            return;
        }

        var universe = GameModels.GetUniverseById(universeId);
        var levelScores = GetLevelScoreKeyValues(gameStartLevel, gameEndLevel, universe);
        gameQuery.UpdateUserScore(universeId, score, levelScores, (result, updateUserScoreResponse) =>
        {

            if (result == StandardResult.Failure || updateUserScoreResponse == null)
            {
                callback(StandardResult.Failure, null);
                return;
            }

            var universeProgressScore = Score.UniverseProgressScore.fromScore(updateUserScoreResponse.progress, updateUserScoreResponse.universe_id);
            callback(StandardResult.Success, universeProgressScore);
        });
    }

    /// <summary>
    /// Walks the universe's levels in world order and collects every level from the first one
    /// matching gameStartLevel through the first one matching gameEndLevel, inclusive. For example,
    /// levels A, B, C, D with start B and end C give [B, C]; a start equal to the end gives one
    /// entry; an end key before the start key, or an absent start key, gives an empty list.
    /// </summary>
    private static List<KeyValuePair<string, int>> GetLevelScoreKeyValues(Level gameStartLevel, Level gameEndLevel, Universe universe)
    {
        var userManager = UserManager.GetInstance();

        var allLevels = new List<Level>();

        foreach (var world in universe.Worlds)
        {
            allLevels.AddRange(world.Levels);
        }

        var levels = new List<KeyValuePair<string, int>>();
        var startIndexReached = false;

        foreach (var level in allLevels)
        {
            if (level.UniqueKey.Equals(gameStartLevel.UniqueKey))
            {
                startIndexReached = true;
            }
            if (startIndexReached)
            {
                var levelScore = userManager.GetPointsEarned(level);
                // Points are stored as float and cut to int by the cast, so 12.9 points are sent
                // as 12.
                var keyValue = new KeyValuePair<string, int>(level.UniqueKey, (int)levelScore);
                levels.Add(keyValue);
            }

            if (level.UniqueKey.Equals(gameEndLevel.UniqueKey))
            {
                break;
            }
        }
        
        return levels;
    }

    private void OnFacebookConnectionSucceeded()
    {
        // The user id goes to gameQuery before any gameQuery call made later in this chain.
        String userId = FacebookManager.sharedInstance().userID();
        gameQuery.setUserID(userId);
        SocialUtils.NativeSendFacebookId(userId);

        connectionStatus = ConnectionStatus.connected;
        if (facebookDidConnectDelegate != null)
        {
            facebookDidConnectDelegate();
        }

        // The picture loads independently of the friends chain below, so its event may come before
        // or after the friend events.
        LoadUserSprite();

        friendsRetrievingStatus = FriendsRetrievingStatus.retrieving;
        if (facebookStartRetrievingFriendsDelegate != null)
        {
            facebookStartRetrievingFriendsDelegate();
        }

        UpdateUser((result, createOrUpdateResponse) =>
        {
            if (result == StandardResult.Failure || createOrUpdateResponse == null)
            {
                friendsRetrievingStatus = FriendsRetrievingStatus.notRetrieved;
                if (facebookDidFailedRetrievedFriendsDelegate != null)
                {
                    facebookDidFailedRetrievedFriendsDelegate();
                }
                return;
            }

            var levels = new List<KeyValuePair<string, int>>();

            // Universes the server reports but GameModels.AllUniverses lacks are skipped entirely:
            // no unlock, no score, and none of their level scores.
            foreach (var universeDetails in createOrUpdateResponse.universes)
            {
                var validUniverseIds = GameModels.AllUniverses.Select(universe => universe.Id).ToList();
                if (!validUniverseIds.Contains(universeDetails.universe_id)) continue;

                var score = universeDetails.progress;
                var universeId = universeDetails.universe_id;
                var universeProgressScore = Score.UniverseProgressScore.fromScore(score, universeId);
                // Levels are unlocked from the server's progress before the score is stored, so
                // local unlocks reach the level that the progress points to.
                UnlockLevelsIfNeededFromScore(universeProgressScore);
                UserManager.GetInstance().SetScoreForUniverse(universeId, score);

                var allUniverseLevels = universeDetails.levels;
                foreach (var currentLevel in allUniverseLevels)
                {
                    levels.Add(new KeyValuePair<string, int>(currentLevel.name, currentLevel.score));
                }
            }

            UserManager.GetInstance().SetPointsEarned(levels);

            // Friend scores are fetched only after the user update succeeded;
            // friendsRetrievingStatus becomes retrieved only at the end of that fetch.
            RetrieveFriendScores((scoreRetrievingResult, updatedFriends) =>
            {
                if (scoreRetrievingResult == StandardResult.Failure)
                {
                    friendsRetrievingStatus = FriendsRetrievingStatus.notRetrieved;
                    if (facebookDidFailedRetrievedFriendsDelegate != null)
                    {
                        facebookDidFailedRetrievedFriendsDelegate();
                    }
                    return;
                }

                friendsRetrievingStatus = FriendsRetrievingStatus.retrieved;
                if (facebookDidRetrievedFriendsDelegate != null)
                {
                    facebookDidRetrievedFriendsDelegate(updatedFriends);
                }
            });
        });

        // Called as soon as UpdateUser returns, without waiting for its callback, so it does not
        // depend on the outcome of the friends chain.
        titanQuery.SendFacebookInfo(gameQuery);
    }

    /// <summary>
    /// Chains the user info fetch, the friend list fetch, friend picture loading and the server
    /// create-or-update call; a failure at either fetch stops the chain and passes a null response
    /// on.
    /// </summary>
    private void UpdateUser(Action<StandardResult, CreateOrUpdateResponse> callback)
    {
        FacebookManager.sharedInstance().GetUserInfo((userInfoCallback, facebookUserInfo) =>
        {
            if (userInfoCallback == StandardResult.Failure)
            {
                callback(userInfoCallback, null);
                return;
            }

            String userName = facebookUserInfo.name;
            RetrieveFacebookFriends((result, friends) =>
            {
                if (result == StandardResult.Failure)
                {
                    callback(result, null);
                    return;
                }

                // Pictures are requested for the FacebookManager list rather than the friends
                // argument, and the create-or-update call does not wait for them.
                LoadFacebookFriendPicturesFrom(FacebookManager.sharedInstance().friends);
                UpdateOrCreateUser(friends, userName, callback);
            });
        });
    }

    private void RetrieveFacebookFriends(Action<StandardResult, List<FacebookFriend>> callback)
    {
        FacebookManager.sharedInstance().getFriendList((result, friends) =>
        {
            if (result == StandardResult.Failure)
            {
                callback(result, friends);
                return;
            }
            callback(result, friends);
        });
    }

    private void LoadFacebookFriendPicturesFrom(List<FacebookFriend> friends)
    {
        foreach (var friend in friends)
        {
            FacebookManager.sharedInstance().loadFriendPicture(friend);
        }
    }

    private void UpdateOrCreateUser(List<FacebookFriend> friends, String userName, Action<StandardResult, CreateOrUpdateResponse> callback)
    {
        // A new GUID is generated on every call, so each create-or-update call sends a different
        // app id.
        var appUniqueId = Guid.NewGuid().ToString();
        var friendIds = new List<FacebookFriend>(friends).Select(friend => friend.id);
        gameQuery.CreateOrUpdateUser(friendIds.ToList(), userName, appUniqueId, callback);
    }

    /// <summary>
    /// Updates FacebookManager's friends in place: each friend takes the universe progress of the
    /// first score entry with a matching id, and friends with no entry keep what they had. The
    /// callback then receives that same shared list.
    /// </summary>
    private void RetrieveFriendScores(Action<StandardResult, List<FacebookFriend>> callback = null)
    {
        gameQuery.GetUserFriendScores((result, friendScores) =>
        {
            if (result == StandardResult.Failure || friendScores == null)
            {
                if (callback != null) callback(StandardResult.Failure, null);
                return;
            }

            foreach (var friend in FacebookManager.sharedInstance().friends)
            {
                foreach (var friendScore in friendScores)
                {
                    if (!friendScore.friend_id.Equals(friend.id)) continue;
                    var updatedFriendUniverseScores = friendScore.universes.Select(universeScore => Score.UniverseProgressScore.fromScore(universeScore.progress, universeScore.universe_id));
                    friend.UpdateUniverseProgresses(updatedFriendUniverseScores.ToList());
                    break;
                }
            }

            if (callback != null) callback(StandardResult.Success, FacebookManager.sharedInstance().friends);
        });
    }

    private void UnlockLevelsIfNeededFromScore(Score.UniverseProgressScore score)
    {
        var levelsToUnlock = GameModels.GetUniverseLevelsUntil(score.universeId, score.levelIndex);
        UserManager.GetInstance().UnlockLevels(levelsToUnlock);
    }

    private void LoadUserSprite()
    {
        // The result value is not examined; whatever sprite the callback carries is stored in
        // userSprite and passed to listeners.
        FacebookManager.sharedInstance().getUserPicture((result, sprite) =>
        {
            userSprite = sprite;
            if (facebookDidRetrieveUserPictureDelegate != null)
            {
                facebookDidRetrieveUserPictureDelegate(sprite);
            }
        });
    }
}
