// Stands in for Plugin.PushNotification's platform client: no push service is at hand, so the phone stand-in hands out tokens (RefreshToken) and opens notifications (OpenNotification).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.PushNotification
{
    public class PushNotificationManager : IPushNotification
    {
        // The token is kept with the app's data, so a later start still has it.
        private static string TokenFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "push-token");

        public string Token
        {
            get => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;
            private set
            {
                if (value == null)
                    File.Delete(TokenFile);
                else
                    File.WriteAllText(TokenFile, value);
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

        // The push service drops the token after a round trip, so it can still be read for a moment;
        // a token handed out in the meantime stays.
        public void UnregisterForPushNotifications()
        {
            var token = Token;
            Task.Delay(500).ContinueWith(t => { if (Token == token) Token = null; });
        }

        public void RefreshToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new PushNotificationTokenEventArgs(token));
        }

        public void OpenNotification(IDictionary<string, object> data) => OnNotificationOpened?.Invoke(this, new PushNotificationResponseEventArgs(data));
    }
}
