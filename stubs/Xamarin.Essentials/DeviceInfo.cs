// Stands in for Xamarin.Essentials DeviceInfo: the device is this machine, standing for an Android phone.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;

        public static string Name => Environment.MachineName;

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static Version Version => Environment.OSVersion.Version;

        public static string VersionString => Version.ToString();

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    public enum DevicePlatform
    {
        Unknown,
        Android
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }
}
