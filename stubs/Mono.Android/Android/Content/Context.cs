// Stands in for the Android platform (Mono.Android): an app's context; the app's data lives in the folder HOME names.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.Telephony;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string TelephonyService = "phone";
        public const string JobSchedulerService = "jobscheduler";

        internal static readonly JobScheduler Jobs = new JobScheduler();

        internal static string DataDir => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        /// <summary>Without a manifest package the build names the package after the app's assembly, in lower case.</summary>
        public string PackageName => Application.Context.GetType().Assembly.GetName().Name.ToLowerInvariant();

        public Context ApplicationContext => Application.Context;

        public Resources Resources => Resources.App;

        public PackageManager PackageManager { get; } = new PackageManager();

        public string GetString(int resId) => Resources.GetString(resId);

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            WindowService => new WindowManager(),
            TelephonyService => new TelephonyManager(),
            JobSchedulerService => Jobs,
            _ => null
        };

        public Java.IO.File GetExternalFilesDir(string type) => new Java.IO.File(Path.Combine(DataDir, type ?? ""));

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(Path.Combine(DataDir, "shared_prefs", name + ".json"));

        /// <summary>
        /// An intent for an activity of the app starts it, or brings it back; any other intent is
        /// for another app, which prints what it was asked to do.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Component?.Type?.IsSubclassOf(typeof(Activity)) == true)
                ActivityThread.Start(intent.Component.Type);
            else
                Console.WriteLine($"[activity] {intent}");
        }

        /// <summary>Delivers the intent to the receiver it names, on the main thread.</summary>
        public void SendBroadcast(Intent intent) => ActivityThread.Post(() =>
            ((BroadcastReceiver)Activator.CreateInstance(intent.Component.Type)).OnReceive(this, intent));
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public enum IntentUriType
    {
        None = 0,
        Scheme = 1,
        AndroidAppScheme = 2
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public class ActivityNotFoundException : Exception
    {
    }
}
