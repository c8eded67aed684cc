// Stands in for Android.Runtime of Mono.Android: the bridge to Java objects, which here are plain .NET objects.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public interface IJavaObject
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public class JavaList<T> : List<T>
    {
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance;
    }

    /// <summary>The resource ids of the designer are final here, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
