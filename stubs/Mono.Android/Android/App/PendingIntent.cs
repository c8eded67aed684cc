// Stands in for the Android platform (Mono.Android): a pending intent, keeping the intent it sends for the app later.
using System;
using Android.Content;

namespace Android.App
{
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;

        private PendingIntent(Context context, Intent intent)
        {
            _context = context;
            Intent = intent;
        }

        public Intent Intent { get; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        public void Send() => _context.SendBroadcast(Intent);

        /// <summary>Sends the intent with the extras of the fill-in intent added, as a tapped list row sends its list's template.</summary>
        public void Send(Context context, int code, Intent intent) => context.SendBroadcast(new Intent(Intent).PutExtras(intent?.Extras));

        public override string ToString() => Intent.ToString();
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        Mutable = 0x02000000
    }
}
