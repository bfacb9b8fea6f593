/*
 * Wraps the Facebook Unity SDK for the game. A lazily created shared instance initializes the SDK
 * once, logs in with read permissions, fetches the player's profile and picture through
 * FacebookGraphAPI, and keeps the player's friends in memory. Login state decides subscription to
 * EndSdk's Facebook connect channel, which is updated on load, login and logout. The friends list
 * is the shared state: getFriendList replaces its contents, loadFriendPicture stores each friend's
 * sprite, cachedFriendPictureWithId reads it back, and logout empties it. Call initialize and wait
 * for onFacebookLoadedEvent before using the SDK-backed methods.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using End;

namespace Facebook {
    public class FacebookManager {
        /// <summary>
        /// Raised once the SDK finishes initializing, before the connect-channel subscription is
        /// brought in line with the login state.
        /// </summary>
        public delegate void OnFacebookLoaded();
        public event OnFacebookLoaded onFacebookLoadedEvent;

        /// <summary>
        /// Raised after a friend's picture is downloaded and stored on that friend, after that
        /// call's own callback has run.
        /// </summary>
        public delegate void OnFacebookFriendPictureLoaded(FacebookFriend friend);
        public event OnFacebookFriendPictureLoaded onFacebookFriendPictureLoadedEvent;

        /// <summary>
        /// Created on the first sharedInstance call; the constructor is public, so other instances
        /// can still be made directly.
        /// </summary>
        private static FacebookManager _sharedInstance;
        /// <summary>
        /// Stops a second FB.Init while a first one is still pending; onLoaded clears it.
        /// </summary>
        private bool initializing;
        public readonly FacebookStatsLogger statsLogger;
        /// <summary>
        /// Readonly, so the list object never changes and only its contents are replaced; lists
        /// handed to callbacks are this same object and see later Clear and AddRange calls.
        /// </summary>
        public readonly List<FacebookFriend> friends;

        //Constructor
        public FacebookManager() {
            this.initializing = false;
            this.statsLogger = new FacebookStatsLogger();
            this.friends = new List<FacebookFriend>();
        }

        public static FacebookManager sharedInstance() {
            if (_sharedInstance == null) {
                _sharedInstance = new FacebookManager();
            }
            return _sharedInstance;
        }

        // Initialisation
        public void initialize() {
            // Repeated calls are no-ops once the SDK is up or an init is already in flight.
            if (!FB.IsInitialized && !this.initializing) {
                this.initializing = true;
                FB.Init(new InitDelegate(this.onLoaded));
            }
        }

        /// <summary>
        /// Init callback: reports app activation, notifies listeners, then matches the EndSdk
        /// channel to FB.IsLoggedIn, so a login already present after init gets subscribed.
        /// </summary>
        private void onLoaded() {
            FB.ActivateApp();

            if (this.onFacebookLoadedEvent != null) {
                this.onFacebookLoadedEvent();
            }

            this.initializing = false;

            if (sharedInstance().isLoggedIn()) {
                EndSdk.SubscribeToChannel(EndSdk.FacebookConnectChannelName);
            } else {
                EndSdk.UnsubscribeFromChannel(EndSdk.FacebookConnectChannelName);
            }
        }

        #region LOGIN LOGOUT

        // Login
        public bool isLoggedIn() {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Reports Failure at once with no network, and AlreadyLoggedIn without opening the dialog.
        /// Otherwise the outcome is read from FB.IsLoggedIn after the dialog closes, not from the
        /// ILoginResult, so a cancelled and a failed dialog both give Failure.
        /// </summary>
        public void login(Action<FacebookLoginResult> callback) {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                callback(FacebookLoginResult.Failure);
                return;
            }
            if (this.isLoggedIn()) {
                callback(FacebookLoginResult.AlreadyLoggedIn);
                return;
            }

            FB.LogInWithReadPermissions(FacebookLogin.ReadPermissions, delegate(ILoginResult result) {
                if (this.isLoggedIn()) {
                    // Subscribes before the callback, so the channel is already set when the
                    // caller reacts to Success.
                    EndSdk.SubscribeToChannel(EndSdk.FacebookConnectChannelName);
                    callback(FacebookLoginResult.Success);
                } else {
                    callback(FacebookLoginResult.Failure);
                }
            });
        }

        /// <summary>
        /// Clears the cached friends so nothing from the previous account remains, then leaves the
        /// connect channel.
        /// </summary>
        public void logout() {
            FB.LogOut();
            this.friends.Clear();

            EndSdk.UnsubscribeFromChannel(EndSdk.FacebookConnectChannelName);
        }

        #endregion


        #region PROFILE INFOS

        /// <summary>
        /// Asks the Graph API for the user's gender, name and birthday and parses the raw JSON with
        /// JsonUtility; a field missing from the response stays null.
        /// </summary>
        public void GetUserInfo(Action<SocialPackage.StandardResult, FacebookUserInfo> callback) {
            var fields = new[] {"gender", "name", "birthday"};
            var query = FacebookStringExtension.FacebookStringExtension.queryWithFields("/me", fields);

            FacebookGraphAPI.send(query, Facebook.Unity.HttpMethod.GET, (result) => {
                switch (result.response) {
                    case FacebookGraphAPIResponse.Failure:
                    case FacebookGraphAPIResponse.TimeOut:
                        callback(SocialPackage.StandardResult.Failure, null);
                        break;

                    case FacebookGraphAPIResponse.Success:
                        FacebookUserInfo userInfo = JsonUtility.FromJson<FacebookUserInfo>(result.resultObject.RawResult);

                        // A null parse result is reported as Failure rather than as Success with
                        // null.
                        if (userInfo == null) {
                            callback(SocialPackage.StandardResult.Failure, null);
                            return;
                        }

                        callback(SocialPackage.StandardResult.Success, userInfo);
                        break;
                }
            });
        }

        /// <summary>
        /// Two steps: the Graph call yields the large picture URL, then LoadImgFromURL downloads
        /// it. The callback fires only after the download, with whatever sprite that returns.
        /// </summary>
        public void getUserPicture(Action<SocialPackage.StandardResult, Sprite> callback) {
            var fields = new[] {"picture.type(large)"};
            var query = FacebookStringExtension.FacebookStringExtension.queryWithFields("/me", fields);

            FacebookGraphAPI.send(query, Facebook.Unity.HttpMethod.GET, (result) => {
                switch (result.response) {
                    case FacebookGraphAPIResponse.Failure:
                    case FacebookGraphAPIResponse.TimeOut:
                        callback(SocialPackage.StandardResult.Failure, null);
                        break;

                    case FacebookGraphAPIResponse.Success:
                        var pictureURL = GraphAPIUtils.DeserializePictureURL(result.resultObject.ResultDictionary);
                        GraphAPIUtils.LoadImgFromURL(pictureURL, (sprite) => {
                            callback(SocialPackage.StandardResult.Success, sprite);
                        });
                        break;
                }
            });
        }

        #endregion


        #region USER FRIENDS

        /// <summary>
        /// Opens the app invite dialog with a fixed app link and preview image; the callback runs
        /// whatever the dialog result, and the result itself is not passed on.
        /// </summary>
        public void inviteFriends(Action callback = null) {
            FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), new Uri("https://assets.game-backend.example/app-invite.png"), delegate (IAppInviteResult result) {
                if (callback != null) {
                    callback();
                }
            });
        }
            
        /// <summary>
        /// Fetches id, name and large picture URL for each friend the Graph API returns and
        /// rebuilds FacebookFriend objects. Pictures are not downloaded here; loadFriendPicture
        /// does that per friend.
        /// </summary>
        public void getFriendList(Action<SocialPackage.StandardResult, List<FacebookFriend>> callback = null) {
            var fields = new[] {"id", "name", "picture.type(large)"};
            var query = FacebookStringExtension.FacebookStringExtension.queryWithFields("/me/friends", fields);

            FacebookGraphAPI.send(query, Facebook.Unity.HttpMethod.GET, (result) => {
                switch (result.response) {
                    case FacebookGraphAPIResponse.Failure:
                    case FacebookGraphAPIResponse.TimeOut:
                        if (callback != null) {
                            // Failure passes a new empty list, not the cached one.
                            callback(SocialPackage.StandardResult.Failure, new List<FacebookFriend>());
                        }
                        break;

                    case FacebookGraphAPIResponse.Success:
                        object friendsAsObject;
                        var responseDictionary = result.resultObject.ResultDictionary;
                        bool succeeded = responseDictionary.TryGetValue("data", out friendsAsObject);

                        if (succeeded) {
                            // The casts expect the SDK's parsed JSON: a list of string-keyed
                            // dictionaries. An entry without id or name throws from the indexer.
                            List<object> friendsAsObjectList = (List<object>)friendsAsObject;
                            List<FacebookFriend> friends = new List<FacebookFriend>();

                            foreach (object friendAsObject in friendsAsObjectList) {
                                Dictionary<string, object> friendAsDic = (Dictionary<string, object>)friendAsObject;
                                var friend = new FacebookFriend((string)friendAsDic["id"]);
                                friend.name = (string)friendAsDic["name"];

                                // The whole entry is passed, since its picture field holds the
                                // URL.
                                var pictureURL = GraphAPIUtils.DeserializePictureURL(friendAsObject);
                                friend.pictureURL = pictureURL;

                                friends.Add(friend);
                            }

                            // Replaced only after every entry has parsed, so an exception part way
                            // through leaves the old list as it was.
                            this.friends.Clear();
                            this.friends.AddRange(friends);
                        }

                        // With no data key the cached list stays unchanged and is still reported
                        // with Success.
                        if (callback != null) {
                            callback(SocialPackage.StandardResult.Success, this.friends);
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Downloads the friend's stored pictureURL and keeps the sprite on the friend, where
        /// cachedFriendPictureWithId finds it. Offline it calls back with null and leaves the
        /// friend unchanged.
        /// </summary>
        public void loadFriendPicture(FacebookFriend friend, Action<Sprite> callback = null) {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                if (callback != null) {
                    callback(null);
                }
                return;
            }

            GraphAPIUtils.LoadImgFromURL(friend.pictureURL, (sprite) => {
                friend.pictureSprite = sprite;

                if (callback != null) {
                    callback(sprite);
                }

                if (this.onFacebookFriendPictureLoadedEvent != null) {
                    this.onFacebookFriendPictureLoadedEvent(friend);
                }
            });
        }

        /// <summary>
        /// Linear search by id; returns null for a null id, an unknown id, or a friend whose
        /// picture has not been loaded.
        /// </summary>
        public Sprite cachedFriendPictureWithId(string friendId) {
            if (friendId == null)        return null;

            foreach(FacebookFriend friend in this.friends) {
                if (friend.id == friendId) {
                    return friend.pictureSprite;
                }
            }
            return null;
        }

        #endregion


        #region UTILS

        string accessToken() {
            return AccessToken.CurrentAccessToken.TokenString;
        }

        /// <summary>
        /// No login check here; call it only once isLoggedIn is true.
        /// </summary>
        public string userID() {
            return AccessToken.CurrentAccessToken.UserId;
        }

        #endregion 
    }
}
