// Stands in for Plugin.PushNotification's CrossPushNotification: the one push client of the app.
namespace Plugin.PushNotification
{
    public static class CrossPushNotification
    {
        public static IPushNotification Current { get; } = new PushNotificationManager();
    }
}
