// Stands in for Plugin.PushNotification's platform client: no push service is at hand, so the phone stand-in hands out tokens (RefreshToken) and opens notifications (OpenNotification).
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.PushNotification
{
    public class PushNotificationManager : IPushNotification
    {
        // The token outlives the app, as the push service's does: it is kept beside the app's data.
        static readonly string TokenPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "push_token.txt");

        public string Token
        {
            get => File.Exists(TokenPath) ? File.ReadAllText(TokenPath) : null;
            private set
            {
                if (value == null)
                    File.Delete(TokenPath);
                else
                    File.WriteAllText(TokenPath, value);
            }
        }

        public event EventHandler<PushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationOpened;

        // Notifications are only opened on this phone: it neither shows them in the foreground,
        // nor offers actions, nor fails or drops them.
        public event EventHandler OnNotificationReceived { add { } remove { } }

        public event EventHandler<PushNotificationResponseEventArgs> OnNotificationAction { add { } remove { } }

        public event EventHandler OnNotificationError { add { } remove { } }

        public event EventHandler OnNotificationDeleted { add { } remove { } }

        // The token comes later from the push service, that is from RefreshToken.
        public void RegisterForPushNotifications()
        {
        }

        public void UnregisterForPushNotifications() => Token = null;

        public void RefreshToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        public void OpenNotification(IDictionary<string, object> data) => OnNotificationOpened?.Invoke(this, new PushNotificationResponseEventArgs(data));
    }
}
