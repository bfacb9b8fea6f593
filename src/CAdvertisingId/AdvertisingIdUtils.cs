/*
 * Supplies the advertising identifier and the tracking flag through IAdvertisingIdProvider. The
 * factory always returns the Android provider. That provider starts an asynchronous platform
 * request when it is built, caches the result in the callback, and asks again from
 * GetAdvertisingId when the cached id is still empty and no request is pending. The editor
 * provider returns fixed values.
 */
using UnityEngine;

namespace CAdvertisingId
{
    public static class AdvertisingIdUtils
    {
        public static IAdvertisingIdProvider CreateAdvertisingIdProvider()
        {
            return new AndroidAdvertisingIdProvider();
        }
    }

    internal class AndroidAdvertisingIdProvider : IAdvertisingIdProvider
    {
        private string _advertisingId;
        private bool _trackingEnabled;
        private bool _isRequestingAdvertisingId;


        internal AndroidAdvertisingIdProvider()
        {
            _advertisingId = string.Empty;
            _trackingEnabled = true;
            // The provider is marked as requesting before the call, so GetAdvertisingId does not
            // start a second request while this one is pending. Until the callback runs, the id is
            // empty and tracking reads true.
            _isRequestingAdvertisingId = true;

            Application.RequestAdvertisingIdentifierAsync(RequestAdvertisingIdCallback);
        }

        private void RequestAdvertisingIdCallback(
            string advertisingId,
            bool trackingEnabled,
            string errorMsg)
        {
            _isRequestingAdvertisingId = false;
            _advertisingId = advertisingId;
            _trackingEnabled = trackingEnabled;
        }

        public string GetAdvertisingId()
        {
            // The cached value is returned at once and may be empty. A retry started here only
            // updates the cache for later calls.
            if (string.IsNullOrEmpty(_advertisingId) && !_isRequestingAdvertisingId)
            {
                _isRequestingAdvertisingId = true;
                Application.RequestAdvertisingIdentifierAsync(RequestAdvertisingIdCallback);
            }

            return _advertisingId;
        }

        public bool IsTrackingEnabled()
        {
            return _trackingEnabled;
        }
    }

    public class UnityEditorAdvertisingIdProvider : IAdvertisingIdProvider
    {
        public string GetAdvertisingId()
        {
            return "unity-editor-advertising-id";
        }

        public bool IsTrackingEnabled()
        {
            return true;
        }
    }
}
