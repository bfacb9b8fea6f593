/*
 * Fetches gifts earned from friends who joined the game, adds them to local storage, and reports
 * the outcome through a bool callback. A request goes out only for a logged-in Facebook user with
 * an id and a ready gameQuery. A coroutine reports false if no response arrives within
 * TimeOutDuration seconds, and a response that comes later is dropped. A successful response
 * appends the new friend names and snail count to the shared UserGiftStorage.
 */
using SocialPackage;
using System;
using System.Collections;
using UnityEngine;

namespace UserGift
{
    public class UserGiftModule
    {
        public readonly UserGiftStorage storage;

        private static UserGiftModule _sInstance;
        
        /// <summary>
        /// Measured in seconds of frame time by SoftTimeOut.
        /// </summary>
        private static int TimeOutDuration = 2;

        private UserGiftModule()
        {
            this.storage = new UserGiftStorage();
        }

        public static UserGiftModule GetInstance()
        {
            return _sInstance ?? (_sInstance = new UserGiftModule());
        }

        public void SendUserGiftsRequest(Action<bool> callback)
        {
            if (!Facebook.FacebookManager.sharedInstance().isLoggedIn())
            {
                // Logged-out users get false and no request is sent.
                callback(false);
                return;
            }
            
            var userId = Facebook.FacebookManager.sharedInstance().userID();
            if (userId == null)
            {
                // The callback gets false before the throw, so the caller has its answer even
                // though the exception propagates.
                callback(false);
                throw new Exception("UserGiftModule: invalid Facebook identifier");
            }

            // The timeout coroutine starts after the gameQuery check, so a throw there leaves no
            // timeout to call the callback a second time.
            if(User.UserManager.GetInstance().SocialModule.gameQuery == null)
            {
                callback(false);
                throw new Exception("UserGiftModule: gameQuery not ready");
            }

            var softTimeOutCallback = Coroutiner.StartCoroutine(SoftTimeOut(callback));
            
            User.UserManager.GetInstance().SocialModule.gameQuery.GetUserGifts(
                userId, 
                (result, giftsResponse) =>
                {
                    // The coroutine completes only after SoftTimeOut has called back with false,
                    // so a late response stops here.
                    if (softTimeOutCallback.DidComplete())
                    {
                        return;
                    }
                    
                    // Stops the timeout so it cannot call back with false after this answer.
                    Coroutiner.StopCoroutine(softTimeOutCallback);

                    if (result == StandardResult.Failure)
                    {
                        callback(false);
                        return;
                    }

                    var newFriendsNames = new System.Collections.Generic.List<string>();
                    for (var index = 0; index < giftsResponse.new_friend_names.Length; index++)
                    {
                        newFriendsNames.Add(giftsResponse.new_friend_names[index]);
                    }

                    // Adds to any reward still pending in storage rather than replacing it.
                    this.storage.Append(
                        newFriendsNames,
                        giftsResponse.nb_new_asticorns
                    );
                    
                    callback(true);
                    return;
                }
            );
        }

        private static IEnumerator SoftTimeOut(Action<bool> callback)
        {
            var timeSec = 0.0f;
            while (timeSec < TimeOutDuration)
            {
                // Time.deltaTime adds each frame's duration, so with a value of 2 the false result
                // comes after about two seconds of frames.
                timeSec += Time.deltaTime;
                yield return null;
            }
            
            callback(false);
        }
    }
}
