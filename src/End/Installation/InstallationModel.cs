/*
 * Holds the app and device description sent for an installation, fills it from the running
 * environment and merges two copies field by field. SyncWithDevice overwrites fields in place,
 * from fixed editor values or from the Android runtime, and returns the same instance so the call
 * can be chained after construction. Combine only fills gaps in the destination from the second
 * model, so values already set are never replaced. The class is Serializable, and its public
 * fields are what the JSON serializer reads and writes.
 */
using System;
using System.Linq;

using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;




namespace End.Installation
{
	[Serializable]
	public class InstallationModel
	{
		/// <summary>
		/// Null until the server assigns an id; SendUpdateQuery refuses a model whose id is still
		/// null.
		/// </summary>
		public string InstallationID;

		public string AppName;
		public string AppVersion;
        public string BuildVersion;
        public string SdkVersion;
		public string DeviceType;
		public string DeviceBrand;
		public string DeviceModel;
		public string EndVersion;
		public string Language;
		public string Country;
		public string Timezone;
		public string OSVersion;
		/// <summary>
		/// Combine treats 0 or less as unset for the screen sizes, while the string fields use
		/// null.
		/// </summary>
		public int ScreenWidth;
		public int ScreenHeight;
		/// <summary>
		/// Combine treats both null and an empty array as unset.
		/// </summary>
		public string[] Channels;
		public string DeviceToken;
		public string AdvertisingID;
		/// <summary>
		/// On device this is the negation of the provider's tracking-enabled flag, so true means
		/// tracking is off.
		/// </summary>
		public bool LimitAdTracking;

		/// <summary>
		/// Returns this same instance after the in-place sync, so it can follow `new
		/// InstallationModel()` directly.
		/// </summary>
		public InstallationModel SyncWithDevice ()
		{
			SyncWithDevice(this);
			return this;
		}

		/// <summary>
		/// Copies a field from supplimentary only when the destination's is unset. Timezone and
		/// LimitAdTracking are not touched, and a null supplimentary value leaves the field null.
		/// Example: destination AppName "A" with supplimentary "B" keeps "A"; destination
		/// ScreenWidth 0 with supplimentary 900 becomes 900.
		/// </summary>
		internal static void Combine(InstallationModel destination, InstallationModel supplimentary)
		{
			if(destination.InstallationID==null)
			    destination.InstallationID = supplimentary.InstallationID;

			if(destination.AppName==null)
			    destination.AppName = supplimentary.AppName;

			if(destination.AppVersion==null)
			    destination.AppVersion = supplimentary.AppVersion;
		    
		    
		    if(destination.BuildVersion==null)
		        destination.BuildVersion = supplimentary.BuildVersion;
		    
		    
			if(destination.SdkVersion == null)
			    destination.SdkVersion = supplimentary.SdkVersion;
			
			if(destination.DeviceType==null)
			    destination.DeviceType = supplimentary.DeviceType;

			if(destination.DeviceBrand==null)
			    destination.DeviceBrand = supplimentary.DeviceBrand;

			if(destination.DeviceModel==null)
			    destination.DeviceModel = supplimentary.DeviceModel;

			if(destination.EndVersion==null)
			    destination.EndVersion = supplimentary.EndVersion;

			if(destination.Language==null)
			    destination.Language = supplimentary.Language;

			if(destination.Country==null)
			    destination.Country = supplimentary.Country;

			if(destination.OSVersion==null)
			    destination.OSVersion = supplimentary.OSVersion;

			if (destination.ScreenHeight <=0)
			    destination.ScreenHeight = supplimentary.ScreenHeight;

			if(destination.ScreenWidth <=0)
			    destination.ScreenWidth = supplimentary.ScreenWidth;

			// An empty destination array stays in place, rather than becoming null, when
			// supplimentary has no channels.
			if(destination.Channels==null || destination.Channels.Count()==0)
			{
				if (supplimentary.Channels != null) {
				    destination.Channels = supplimentary.Channels;
				}
			}

			if(destination.DeviceToken==null)
			    destination.DeviceToken = supplimentary.DeviceToken;

			if(destination.AdvertisingID==null)
			    destination.AdvertisingID = supplimentary.AdvertisingID;
		}

        /// <summary>
        /// Editor runs get fixed values, and any other runtime takes the Android path.
        /// </summary>
        private static void SyncWithDevice(InstallationModel installationModel) {
            if (installationModel == null) {
                throw new ArgumentException("Installation model cannot be null.");
            }
            if (Application.isEditor) {
                SyncWithUnityEditorDevice(installationModel);
            } else {
                SyncWithAndroidDevices(installationModel);
            }
        }

        /// <summary>
        /// Overwrites every field it sets, even when the model already had values. AppVersion and
        /// BuildVersion both take Application.version. DeviceToken is not set here, so it keeps
        /// what the model held.
        /// </summary>
        private static void SyncWithAndroidDevices(InstallationModel installationModel) {

            var advertisingProvider = ApplicationGraph.GetAdvertisingIdProvider();
            installationModel.AdvertisingID = advertisingProvider.GetAdvertisingId();
            installationModel.LimitAdTracking = !advertisingProvider.IsTrackingEnabled();

            installationModel.AppName = Application.productName;
			installationModel.AppVersion = Application.version;
			installationModel.BuildVersion =Application.version;

		    // Each value below comes from a static call on a Java helper class. Dispose releases
		    // the Java-side reference after the last call, so any new call must go before it.
		    var endUtils = new AndroidJavaClass ("com.obleren.taptapmusic.unitylib.end.EndUtils");

		    installationModel.DeviceType = "android";
		    installationModel.OSVersion = endUtils.CallStatic<string>("getOsVersion");
		    installationModel.DeviceBrand = endUtils.CallStatic<string>("getDeviceBrand");
		    installationModel.DeviceModel = endUtils.CallStatic<string>("getDeviceModel");
		    installationModel.Country = endUtils.CallStatic<string> ("getCountryCode");
		    installationModel.Language = endUtils.CallStatic<string> ("getLanguageCode");
		    installationModel.Timezone = endUtils.CallStatic<string> ("getTimezone");
		    endUtils.Dispose();
		    
		    // These are the current pixel dimensions, which change with orientation.
		    installationModel.ScreenWidth = Screen.width;
		    installationModel.ScreenHeight = Screen.height;
		}

		/// <summary>
		/// Gives editor runs a complete model, including DeviceToken and a 900 x 1600 screen, so
		/// queries can run without a device.
		/// </summary>
		private static void SyncWithUnityEditorDevice(InstallationModel installationModel) {

			installationModel.AdvertisingID = "unity-editor-ad-id";

			installationModel.AppName = "unity-editor-app-name";
			installationModel.AppVersion = "unity-editor-app-version";
			installationModel.BuildVersion = "unity-editor-build-version";

			installationModel.Country = "FR";

			installationModel.DeviceBrand = "unity-editor-device-brand";
			installationModel.DeviceModel = "unity-editor-device-modeal";
			installationModel.DeviceToken = "unity-editor-device-token";
			installationModel.DeviceType = "ios";

			installationModel.Language = "fr";
			installationModel.LimitAdTracking = false;

			installationModel.ScreenWidth = 900;
			installationModel.ScreenHeight = 1600;
			installationModel.Timezone = "Europe/Paris";
			installationModel.OSVersion = "unity-editor-os-version";
		}
	}
}
