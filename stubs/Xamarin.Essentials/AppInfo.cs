// Stands in for Xamarin.Essentials AppInfo: the installed version is that of the program that runs the app, the package that of the app on the phone.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version.ToString(3);

        public static Version Version => Version.Parse(VersionString);

#if NET
        // On the phone the package is the app's, as its context names it.
        public static string PackageName => Android.App.Application.Context.PackageName;
#else
        public static string PackageName => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Name;
#endif
    }
}
