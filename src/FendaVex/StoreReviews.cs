/*
 * Android only: gets the current Unity activity through JNI and passes it to the static askReview
 * method of a bundled Java helper class.
 */
using UnityEngine;

namespace FendaVex
{
	public static class StoreReviews
	{
		public static void RequestReview()
		{
			AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass ratingUtils = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.utils.RatingUtils");
			ratingUtils.CallStatic("askReview", currentActivity);
		}
	}
}
