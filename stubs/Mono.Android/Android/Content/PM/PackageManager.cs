// Stands in for the Android platform (Mono.Android): the package manager and the screen orientations an activity asks for.
namespace Android.Content.PM
{
    /// <summary>Addresses of other apps are opened by Android's chooser, which prints them (see Context.StartActivity).</summary>
    public class PackageManager : Java.Lang.Object
    {
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => new ResolveInfo();
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; } = new ActivityInfo();
    }

    public class ActivityInfo : Java.Lang.Object
    {
        public string PackageName => "android";
    }

    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}
