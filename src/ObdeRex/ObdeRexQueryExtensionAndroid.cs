/*
 * Answers device queries on Android by calling static methods of a Java utility class through JNI.
 * The device generation is always reported as -1.
 */
using UnityEngine;

namespace ObdeRex
{
    public class ObdeRexQueryExtensionAndroid : IObdeRexQueryExtension
    {
        public int	GetDeviceGeneration()
		{
			return -1;
		}

		public string GetDeviceType()
		{
			return "android";
		}

		public string GetOsVersion()
		{
			AndroidJavaClass paymentClass = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.end.EndUtils");
			// Each call builds a new AndroidJavaClass and then calls the static method by name.
			return paymentClass.CallStatic<string>("getOsVersion");
		}

		public string GetVendorId()
		{
			AndroidJavaClass paymentClass = new AndroidJavaClass("com.obleren.taptapmusic.unitylib.end.EndUtils");
			// The vendor id reported here is the value of getDeviceBrand.
			return paymentClass.CallStatic<string>("getDeviceBrand");
		}
    }
}
