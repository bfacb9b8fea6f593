// Stand-in for Firebase Cloud Messaging: a registration token is raised on the frame after a
// listener subscribes.
using System;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public const string DeviceToken = "host-fcm-token-0001";
        private static EventHandler<TokenReceivedEventArgs> tokenReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add { tokenReceived += value; Engine.Later(() => value(null, new TokenReceivedEventArgs(DeviceToken))); }
            remove { tokenReceived -= value; }
        }
    }
}
