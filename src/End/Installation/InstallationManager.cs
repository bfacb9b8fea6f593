/*
 * Keeps one installation record for this device in step between local storage and a remote server.
 * The constructor builds a record from the device and the SDK versions, merges any stored record
 * into it, then asks for a push. Every change goes through CommitChanges, which saves the record
 * locally and then schedules a debounced server query, run as a coroutine on the supplied
 * MonoBehaviour. The query creates the record on the server while it has no ID and updates it
 * afterwards. Push tokens come from Firebase Messaging once the Play Services check passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using Newtonsoft.Json;
using UnityEngine;

namespace End.Installation
{
    public class InstallationManager
    {
        private readonly InstallationStorage _storage;
        private readonly InstallationQuery _installationqueQuery;
        private readonly MonoBehaviour _monoBehaviour;
        private readonly InstallationModel _installation;
        private readonly bool _debugMode;

        /// <summary>
        /// True while a ScheduledServerQuery coroutine is counting down, so later requests only
        /// reset the delay instead of starting a second coroutine.
        /// </summary>
        private bool _isAQueryScheduled;
        /// <summary>
        /// Seconds left before the scheduled query fires, reset to 0.1 on every request so a burst
        /// of changes becomes one query.
        /// </summary>
        private float _scheduledRemainingTime;
        /// <summary>
        /// True from sending a query until its result is handled, which blocks a second query from
        /// running at the same time.
        /// </summary>
        private bool _isQueryRunning;
        /// <summary>
        /// Marks changes not yet sent: set on commit and on failure, cleared when a query is sent.
        /// </summary>
        private bool _installationShouldBePush;

        internal InstallationManager(MonoBehaviour monoBehaviour,string appId, string appKey, string appIdentifier, bool debugMode,
            string sdkVersion, string endPointVersion)
        {
            _monoBehaviour = monoBehaviour;
            _storage = new InstallationStorage();
            _debugMode = debugMode;
            _installationqueQuery = new InstallationQuery(monoBehaviour, appId, appKey, appIdentifier, debugMode);

            // Both branches start from a device-synced model with the current versions and no
            // channels, and a stored record is then merged into it with Combine.
            var storedInstallation = _storage.Fetch();
            if (storedInstallation == null)
            {
                _installation = new InstallationModel
                {
                    SdkVersion = sdkVersion,
                    EndVersion = endPointVersion,
                    Channels = new string[] { }
                };
                _installation.SyncWithDevice();
            }
            else
            {
                _installation = new InstallationModel
                {
                    SdkVersion = sdkVersion,
                    EndVersion = endPointVersion,
                    Channels = new string[] { }
                };
                _installation.SyncWithDevice();
                InstallationModel.Combine(_installation, storedInstallation);
            }

            _installationShouldBePush = false;
            _isAQueryScheduled = false;
            _scheduledRemainingTime = 0f;
            RequestInstallationUpdate();
        }

        public string GetInstallationId()
        {
            return _installation.InstallationID;
        }

        public string GetDeviceToken()
        {
            return _installation.DeviceToken;
        }
        
        /// <summary>
        /// Returns the same value as GetInstallationId.
        /// </summary>
        public string GetEndInstallationId()
        {
            return _installation.InstallationID;
        }

        public void RegisterToRemoteNotifications()
        {
            if (IsPlayServicesAvailable())
            {
                StartFirebaseRequestToken();
            }
        }

        public void SubscribeToChannel(string channelName)
        {
            // A name already present is ignored, so nothing is saved or pushed, and null Channels
            // counts as empty; for example ["news"] plus "sports" becomes ["news","sports"].
            if (_installation.Channels != null && _installation.Channels.Contains(channelName))
            {
                return;
            }

            if (_installation.Channels == null)
            {
                _installation.Channels = new[] { channelName };
            }
            else
            {
                _installation.Channels = _installation.Channels.Concat(new[] { channelName }).ToArray();
            }

            CommitChanges();
        }

        public void UnsubscribeFromChannel(string channelName)
        {
            if (_installation.Channels == null || !_installation.Channels.Contains(channelName))
            {
                return;
            }

            // Drops every entry equal to the name, not just the first one.
            _installation.Channels = _installation.Channels.Where(c => c != channelName).ToArray();
            CommitChanges();
        }

        public void SetupAdvertisingId(string advertisingId, bool limitAdTracking)
        {
            // Commits only when the ID or the flag differs from the current value.
            if (_installation.AdvertisingID == advertisingId &&
                _installation.LimitAdTracking == limitAdTracking)
            {
                return;
            }

            _installation.AdvertisingID = advertisingId;
            _installation.LimitAdTracking = limitAdTracking;
            CommitChanges();
        }

        public void RegisterDeviceToken(string deviceToken)
        {
            if (_installation.DeviceToken == deviceToken)
            {
                return;
            }

            _installation.DeviceToken = deviceToken;
            CommitChanges();
        }

        internal void RequestInstallationUpdate()
        {
            _installationShouldBePush = true;
            PerformLifeCycle();
        }

        private void PerformLifeCycle()
        {
            if (_installationShouldBePush)
            {
                PerformServeurJobs();
            }
        }

        private void CommitChanges()
        {
            // Saving comes before the push, so the local copy is current even if the server query
            // fails.
            _storage.Save(_installation);
            _installationShouldBePush = true;
            PerformLifeCycle();
        }

        private void PerformServeurJobs()
        {
            // Debounce: for two commits 0.05s apart, the first starts the countdown at 0.1 and the
            // second resets it to 0.1, so the query fires about 0.15s after the first commit.
            if (_isAQueryScheduled)
            {
                _scheduledRemainingTime = 0.1f;
                return;
            }

            _scheduledRemainingTime = 0.1f;
            _isAQueryScheduled = true;
            _monoBehaviour.StartCoroutine(ScheduledServerQuery());
        }

        private IEnumerator ScheduledServerQuery()
        {
            // Counts down by frame delta time, checking once per frame.
            while (_scheduledRemainingTime > 0)
            {
                _scheduledRemainingTime -= Time.deltaTime;
                yield return null;
            }

            // A null ID means the server has not created this installation yet.
            if (_installation.InstallationID == null)
            {
                PerformServerQuery(QueryKind.Create);
            }
            else
            {
                PerformServerQuery(QueryKind.Update);
            }

            // The flag is cleared only after sending, and commits made during the send start a new
            // schedule.
            _isAQueryScheduled = false;
        }

        private enum QueryKind
        {
            Create,
            Update
        }

        private void PerformServerQuery(QueryKind kind)
        {
            // The pending flag stays set here, and the PerformLifeCycle call after a successful
            // update picks those changes up.
            if (_isQueryRunning)
            {
                return;
            }

            _isQueryRunning = true;
            // Cleared before sending, so changes committed while the request is in flight set it
            // again.
            _installationShouldBePush = false;
            switch (kind)
            {
                case QueryKind.Create:
                    _installationqueQuery.SendCreateQuery(_installation, HandleServerQueryResult);
                    break;
                case QueryKind.Update:
                    _installationqueQuery.SendUpdateQuery(_installation, HandleServerQueryResult);
                    break;
            }
        }

        private void HandleServerQueryResult(InstallationQuery.InstallationRequestResult result)
        {
            if (result.IsSuccess)
            {
                HandleServerQuerySuccess(result.InstallationRequestResponse);
            }
            else
            {
                HandleServerQueryFailure();
            }
        }

        private void HandleServerQuerySuccess(InstallationQuery.InstallationRequestResponse response)
        {
            _isQueryRunning = false;
            // After the first create, CommitChanges saves the returned id and schedules an Update
            // push of the record.
            if (_installation.InstallationID == null)
            {
                _installation.InstallationID = response.id;
                CommitChanges();
            }
            else
            {
                PerformLifeCycle();
            }

            // The ID is passed to the native social layer after every successful query.
            if (_installation.InstallationID != null)
            {
                SocialPackage.Utils.SocialUtils.NativeSendInstallationId(_installation.InstallationID);
            }
        }

        private void HandleServerQueryFailure()
        {
            // Leaves the push pending but schedules nothing; the next commit or
            // RequestInstallationUpdate retries.
            _isQueryRunning = false;
            _installationShouldBePush = true;
        }

        // ReSharper disable once UnusedMember.Local
        private IEnumerator WaitForRemoteNotificationToken()
        {
            yield return null;
        }

        private void StartFirebaseRequestToken()
        {
            // Tokens delivered through this event go to RegisterDeviceToken, which skips a token
            // that has not changed.
            FirebaseMessaging.TokenReceived += OnTokenReceived;
        }
        
        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            if (_debugMode)
            {
                Debug.Log("hl/debug : Received Registration Token: " + token.Token);
            }
            
            RegisterDeviceToken(token.Token);
        }

        /// <summary>
        /// Android-only: asks GoogleApiAvailability, through the Java bridge, about the current
        /// Unity activity; 0 is the success result code.
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            var googleApi = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
            var instance = googleApi.CallStatic<AndroidJavaObject>("getInstance");
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            int result = instance.Call<int>("isGooglePlayServicesAvailable", currentActivity);
            return result == 0;
        }
    }
}
