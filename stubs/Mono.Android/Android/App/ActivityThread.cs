// Stands in for the Android system's part of running an app: its process makes the app's Application, starts its activities and drives their lifecycle, all on the main thread.
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Runtime;
using Xamarin.Forms;

namespace Android.App
{
    /// <summary>The phone and tests start the app here as a tap on its icon does, and bring it back after the user left it.</summary>
    public static class ActivityThread
    {
        private static Type _launcher;

        /// <summary>The activity on screen, or null when the app was closed.</summary>
        public static Activity Current { get; private set; }

        /// <summary>Makes the app's Application (once a process), then starts its launcher activity; waits until the main thread is idle.</summary>
        public static void Launch(Assembly apk) => Run(() =>
        {
            if (Application.Context == null)
            {
                var application = (Application)Activator.CreateInstance(apk.GetTypes().Single(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.Context = application;
                application.OnCreate();
            }
            _launcher = apk.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Start(_launcher);
        });

        /// <summary>Whether an activity of the app is on screen (not closed, nor left for the home screen).</summary>
        public static bool OnScreen => Current?.Stopped == false;

        /// <summary>The user leaves the app for the home screen.</summary>
        public static void Home() => Run(Leave);

        /// <summary>The user leaves the app and comes back to it; a closed app starts again.</summary>
        public static void Resume() => Run(() =>
        {
            if (Current == null)
            {
                Start(_launcher);
                return;
            }
            Leave();
            Start(Current.GetType());
        });

        private static void Leave()
        {
            if (!OnScreen)
                return;
            Current.OnPause();
            Current.OnStop();
            Current.Stopped = true;
        }

        internal static void Post(Action action) => Forms.UiThread.Post(action);

        /// <summary>The activity on screen comes to the front again; any other is made and started.</summary>
        internal static void Start(Type type)
        {
            var activity = Current;
            if (activity?.GetType() == type)
            {
                if (activity.Stopped)
                {
                    activity.Stopped = false;
                    activity.OnRestart();
                    activity.OnStart();
                }
                else
                    activity.OnPause();
                activity.OnResume();
                return;
            }
            Current?.Finish();
            Current = activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
        }

        internal static void Finish(Activity activity)
        {
            if (activity != Current)
                return;
            Current = null;
            if (!activity.Stopped)
            {
                activity.OnPause();
                activity.OnStop();
            }
            activity.OnDestroy();
        }

        /// <summary>Runs the action on the main thread and waits for it, then until the main thread is idle.</summary>
        private static void Run(Action action)
        {
            var done = new TaskCompletionSource();
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
            Forms.WaitIdle();
        }
    }
}
