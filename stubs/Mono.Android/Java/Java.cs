// Stands in for the Java classes of Mono.Android that the app uses: objects and their classes, files, the locale.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public IntPtr Handle => IntPtr.Zero;

        public Class Class => Class.FromType(GetType());
    }

    /// <summary>A Java class, named as the stand-in names the class of a C# type: by its full name.</summary>
    public sealed class Class : Object
    {
        private Class(string name) => Name = name;

        public string Name { get; }

        public static Class FromType(Type type) => new Class(type.FullName);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = path;

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    /// <summary>The phone's language and country: those of the culture the phone set (PHONE_LANGUAGE for the phone stand-in).</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public static Locale Default => new Locale();

        public override string ToString() => CultureInfo.CurrentUICulture.Name.Replace('-', '_');
    }
}
