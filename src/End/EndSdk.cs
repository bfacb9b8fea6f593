using UnityEngine;
using End.Installation;

namespace End
{
	public class EndSdk
	{
        public static string FacebookConnectChannelName = "fconnect";
        public static string NoAdsChannelName = "no-ads";
        
		private const string SdkVersion = "1.0.0";
		private const string EndPointVersion = "0.4";

		private static InstallationManager _installationManager;

		private static bool _initialized;

		/// <summary>
		/// Only the first call takes effect; later arguments are ignored.
		/// </summary>
		public static void Initialize(MonoBehaviour monoBehaviour, string appId, string appKey, string appIdentifier, bool debugMode)
		{
		    if (_initialized)
		    {
		        return;
		    }
		    // Set before building the manager, because RegisterToRemoteNotification below calls
		    // EnsureInitialized.
		    _initialized = true;
			_installationManager = new InstallationManager(monoBehaviour, appId, appKey, appIdentifier, debugMode, SdkVersion, EndPointVersion);
			
			RegisterToRemoteNotification();
		}

		public static string GetInstallationId()
		{
			return _installationManager.GetInstallationId();
		}

		/// <summary>
		/// Subscribe the user to a specific channel
		/// Call this method when the user have enabled a feature, or when a section of the application is reach
		/// </summary>
		/// <param name="channel">The name of the channel you want to suscribe the user, this needs to be created first in our dashboard.</param>
		public static void SubscribeToChannel(string channel)
		{
			EnsureInitialized();
			_installationManager.SubscribeToChannel(channel);
		}

		/// <summary>
		/// Unsubscribe the user from a specific channel
		/// Call this method when the user have disabled a feature
		/// </summary>
		/// <param name="channel">The name of the channel you want to unsuscribe the user, this needs to be created first in our dashboard.</param>
		public static void UnsubscribeFromChannel(string channel)
		{
			EnsureInitialized();
			_installationManager.UnsubscribeFromChannel(channel);
		}

		public static void SetupAdvertisingId(string advertisingId, bool limitAdTracking)
		{
			EnsureInitialized();
			_installationManager.SetupAdvertisingId(advertisingId, limitAdTracking);
		}

        /* Remote Notification */
		public static void RegisterToRemoteNotification()
		{
			EnsureInitialized();
			_installationManager.RegisterToRemoteNotifications();
		}

		public static bool ShouldRegisterToNotification()
		{
			// Always false.
			return false;
		}

		public static void HandleReceivedRemoteNotification()
		{

		}

		public static string getEndInstallationId()
		{
			EnsureInitialized();
			return _installationManager.GetEndInstallationId();
		}

		/// <summary>
		/// Every public call except Initialize and GetInstallationId throws ArgumentException
		/// before Initialize has run.
		/// </summary>
		private static void EnsureInitialized()
		{
			if (!_initialized)
			{
				throw new System.ArgumentException("End not initialized. Please call Initialized before doing anything.");
			}
		}
	}
}
