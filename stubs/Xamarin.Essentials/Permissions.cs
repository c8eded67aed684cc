// Stands in for Xamarin.Essentials Permissions (the phone has granted what the app asks for) and the feature exceptions the app catches (never thrown here).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public abstract class BasePermission
        {
            public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
