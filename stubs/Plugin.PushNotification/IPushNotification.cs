// Stands in for Plugin.PushNotification's IPushNotification: the token and the events the app listens to.
using System;

namespace Plugin.PushNotification
{
    public interface IPushNotification
    {
        string Token { get; }

        event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;

        event EventHandler OnNotificationReceived;

        event EventHandler<PushNotificationResponseEventArgs> OnNotificationAction;

        event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;

        event EventHandler OnNotificationError;

        event EventHandler OnNotificationDeleted;

        void RegisterForPushNotifications();

        void UnregisterForPushNotifications();
    }
}
