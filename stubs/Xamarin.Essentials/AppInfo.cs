// Stands in for Xamarin.Essentials AppInfo: the installed version and package are those of the program that runs the app.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version.ToString(3);

        public static Version Version => Version.Parse(VersionString);

        public static string PackageName => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Name;
    }
}
