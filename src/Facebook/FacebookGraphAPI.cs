/*
 * Wraps a Facebook Graph API call so the caller's callback gets a FacebookGraphAPIResult whose
 * response is Failure, Success or TimeOut. send fails at once when the network is unreachable or
 * the user is not logged in. Otherwise it starts a timeout coroutine alongside FB.API, and
 * whichever finishes first decides the outcome. A response that arrives after the coroutine has
 * completed is dropped, and an earlier response stops the coroutine. Failure and TimeOut results
 * carry a null graph result object.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public class FacebookGraphAPI
    {
        /// <summary>
        /// Seconds of accumulated frame time after which timeOut reports TimeOut.
        /// </summary>
        private const float TimeOutDelayInSec = 20;

        public static void send(string query, HttpMethod method, System.Action<FacebookGraphAPIResult> result = null)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (result != null)
                {
                    var failResult = FacebookGraphAPIResult.from(FacebookGraphAPIResponse.Failure, null);
                    result(failResult);
                }
                return;
            }

            if (!FacebookManager.sharedInstance().isLoggedIn())
            {
                if (result != null)
                {
                    var failResult = FacebookGraphAPIResult.from(FacebookGraphAPIResponse.Failure, null);
                    result(failResult);
                }
                return;
            }

            var timeOutCallback = Coroutiner.StartCoroutine(timeOut(result));

            FB.API(query, method, graphApiResult =>
            {
                // A completed timeout coroutine has already handed TimeOut to the caller, so this
                // late response returns without a second callback.
                if (timeOutCallback.DidComplete())
                {
                    //no retorno
                    return;
                }
                // Stopping the coroutine here keeps it from also delivering TimeOut after this
                // response.
                Coroutiner.StopCoroutine(timeOutCallback);

                // A non-empty Error string counts as failure, and the raw graph result is not
                // passed on.
                if (!string.IsNullOrEmpty(graphApiResult.Error))
                {
                    if (result != null)
                    {
                        var failResult = FacebookGraphAPIResult.from(FacebookGraphAPIResponse.Failure, null);
                        result(failResult);
                    }
                    return;
                }

                if (result != null)
                {
                    var successResult = FacebookGraphAPIResult.from(FacebookGraphAPIResponse.Success, graphApiResult);
                    result(successResult);
                }
            });
        }

        /// <summary>
        /// Adds Time.deltaTime once per frame, so the wait follows scaled game time rather than
        /// wall-clock time.
        /// </summary>
        static IEnumerator timeOut(System.Action<FacebookGraphAPIResult> result = null)
        {
            float timeSec = 0;
            while (timeSec < TimeOutDelayInSec)
            {
                timeSec += Time.deltaTime;
                yield return null;
            }
            if (result != null)
            {
                result(FacebookGraphAPIResult.from(FacebookGraphAPIResponse.TimeOut, null));
            }
        }
    }

    public class FacebookGraphAPIResult
    {
        public readonly FacebookGraphAPIResponse response;
        public readonly IGraphResult resultObject;

        public FacebookGraphAPIResult(FacebookGraphAPIResponse response, IGraphResult result)
        {
            this.response = response;
            resultObject = result;
        }

        public static FacebookGraphAPIResult from(FacebookGraphAPIResponse response, IGraphResult result)
        {
            return new FacebookGraphAPIResult(response, result);
        }
    }
}
