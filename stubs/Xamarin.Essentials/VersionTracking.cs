// Stands in for Xamarin.Essentials VersionTracking: the versions launched so far are kept in a file beside the app's cache database.
using System;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "versions.txt");

        // The launch is recorded once, when the class is first used.
        static VersionTracking()
        {
            IsFirstLaunchForCurrentVersion = !File.Exists(FilePath) || !File.ReadAllLines(FilePath).Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
                File.AppendAllLines(FilePath, new[] { CurrentVersion });
        }

        public static void Track()
        {
        }

        public static bool IsFirstLaunchForCurrentVersion { get; }

        public static string CurrentVersion => AppInfo.VersionString;
    }
}
