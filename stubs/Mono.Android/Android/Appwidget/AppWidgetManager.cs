// Stands in for the Android platform (Mono.Android): the widget host's manager, keeping which provider each placed widget belongs to and the views it shows, and widget providers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;

namespace Android.Appwidget
{
    public sealed class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ActionAppwidgetOptionsChanged = "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS";
        public const string ActionAppwidgetConfigure = "android.appwidget.action.APPWIDGET_CONFIGURE";
        public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
        public const string ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED";
        public const string ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED";
        public const string MetaDataAppwidgetProvider = "android.appwidget.provider";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const int InvalidAppwidgetId = 0;

        private static readonly AppWidgetManager Instance = new AppWidgetManager();
        private readonly Dictionary<int, string> _providers = new Dictionary<int, string>();
        private readonly Dictionary<int, RemoteViews> _views = new Dictionary<int, RemoteViews>();

        public static AppWidgetManager GetInstance(Context context) => Instance;

        /// <summary>The home screen places a widget of the provider under the id.</summary>
        public bool BindAppWidgetIdIfAllowed(int appWidgetId, ComponentName provider)
        {
            lock (_views)
                _providers[appWidgetId] = provider.ClassName;
            return true;
        }

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            lock (_views)
                return _providers.Where(p => p.Value == provider.ClassName).Select(p => p.Key).ToArray();
        }

        public void UpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            var shown = new RemoteViews(views.Package, views.LayoutId);
            shown.Merge(views);
            lock (_views)
                _views[appWidgetId] = shown;
        }

        /// <summary>Sets the views' values over those shown; before any full update they are what is shown.</summary>
        public void PartiallyUpdateAppWidget(int appWidgetId, RemoteViews views)
        {
            lock (_views)
                if (_views.TryGetValue(appWidgetId, out var shown))
                {
                    shown.Merge(views);
                    return;
                }
            UpdateAppWidget(appWidgetId, views);
        }

        /// <summary>The host asks a list's factory for its rows when it shows them, so nothing is kept here.</summary>
        public void NotifyAppWidgetViewDataChanged(int appWidgetId, int viewId)
        {
        }

        /// <summary>The views the widget shows, or null before its first update.</summary>
        public RemoteViews GetShownViews(int appWidgetId)
        {
            lock (_views)
                return _views.TryGetValue(appWidgetId, out var shown) ? shown : null;
        }

        /// <summary>The rows of a list the widget shows, as the host builds them: the service its adapter intent names makes the factory that gives them.</summary>
        public IList<RemoteViews> GetListRows(int appWidgetId, int viewId)
        {
            if (!(GetShownViews(appWidgetId)?.Set.GetValueOrDefault(viewId)?.GetValueOrDefault("adapter") is Intent intent))
                return new List<RemoteViews>();
            var factory = ((RemoteViewsService)Activator.CreateInstance(intent.Component.Type)).OnGetViewFactory(intent);
            factory.OnCreate();
            return Enumerable.Range(0, factory.Count).Select(factory.GetViewAt).ToList();
        }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case AppWidgetManager.ActionAppwidgetUpdate:
                    var ids = intent.Extras?.GetIntArray(AppWidgetManager.ExtraAppwidgetIds);
                    if (ids != null)
                        OnUpdate(context, AppWidgetManager.GetInstance(context), ids);
                    break;
                case AppWidgetManager.ActionAppwidgetDeleted:
                    OnDeleted(context, new[] { intent.Extras.GetInt(AppWidgetManager.ExtraAppwidgetId) });
                    break;
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
        }

        public virtual void OnDeleted(Context context, int[] appWidgetIds)
        {
        }
    }
}
