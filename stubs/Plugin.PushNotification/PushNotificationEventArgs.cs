// Stands in for Plugin.PushNotification's event arguments: a new token, and the data of a notification.
using System;
using System.Collections.Generic;

namespace Plugin.PushNotification
{
    public class PushNotificationTokenEventArgs : EventArgs
    {
        public PushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public class PushNotificationResponseEventArgs : EventArgs
    {
        public PushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }
}
