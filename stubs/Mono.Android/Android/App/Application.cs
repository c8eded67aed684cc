// Stands in for the Android platform (Mono.Android): the app's Application, its activities, services and broadcast receivers.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Application, Activity and Service do no platform work here: lifecycle callbacks are empty
    /// and ActivityThread calls them, StartActivityForResult ignores its request code so no result
    /// comes back, and OnStartCommand returns Sticky, as Android's default does.
    /// </summary>
    public class Application : Context
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>The app's Application, made when its process starts.</summary>
        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>Android calls the lifecycle methods, here ActivityThread.</summary>
    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public LayoutInflater LayoutInflater { get; } = new LayoutInflater();

        public ScreenOrientation RequestedOrientation { get; set; }

        internal bool Stopped { get; set; }

        public void Finish() => ActivityThread.Finish(this);

        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        /// <summary>At the first activity, back leaves the app.</summary>
        public virtual void OnBackPressed() => Finish();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnStop()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }
    }

    public class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }
}

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
