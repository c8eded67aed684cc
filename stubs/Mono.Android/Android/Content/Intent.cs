// Stands in for the Android platform (Mono.Android): intents, holding their action, data, target class and extras.
using System;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;

        public Intent(Context packageContext, System.Type type) => Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Package = o.Package;
            Flags = o.Flags;
            Component = o.Component;
            PutExtras(o.Extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public string Package { get; set; }

        public ActivityFlags Flags { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>Null until an extra is put.</summary>
        public Bundle Extras { get; private set; }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public Intent SetAction(string action) { Action = action; return this; }

        /// <summary>
        /// Android's setData also clears any type that was set, but this stub keeps the type.
        /// </summary>
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        /// <summary>
        /// Android's setType also clears the data, but this stub keeps the data.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, int[] value) => Put(name, value);

        public Intent PutExtra(string name, double value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, Intent value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            foreach (var extra in extras?.Values ?? new System.Collections.Generic.Dictionary<string, object>())
                Put(extra.Key, extra.Value);
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;

        /// <summary>
        /// Android marks each extra by its type (for example i. for an int, B. for a bool) and
        /// names the component by package and class; here every extra is written with S. and the
        /// component by its class name alone.
        /// </summary>
        public string ToUri(IntentUriType flags) => $"intent:{Data}#Intent;{(Action == null ? "" : $"action={Action};")}{(Component == null ? "" : $"component={Component.ClassName};")}"
            + string.Concat(Extras?.Values.Select(e => $"S.{e.Key}={e.Value};") ?? Enumerable.Empty<string>()) + "end";

        /// <summary>
        /// Android prints only "(has extras)" for extras, but this stub prints each extra's name
        /// and value.
        /// </summary>
        public override string ToString() => "Intent {" + (Action == null ? "" : $" act={Action}") + (Data == null ? "" : $" dat={Data}") + (Type == null ? "" : $" typ={Type}")
            + (Component == null ? "" : $" cmp={Component.ClassName}") + string.Concat(Extras?.Values.Select(e => $" {e.Key}={e.Value}") ?? Enumerable.Empty<string>()) + " }";

        private Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Values[name] = value;
            return this;
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg.PackageName, cls.Name)
        {
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The class of the app this component names.</summary>
        internal Type Type => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ClassName)).FirstOrDefault(t => t != null);
    }
}
