// Stands in for the Android platform (Mono.Android): remote views, the layout of a home-screen widget and what is set on its views, recorded by view id.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class RemoteViews : Java.Lang.Object
    {
        public RemoteViews(string packageName, int layoutId)
        {
            Package = packageName;
            LayoutId = layoutId;
        }

        public string Package { get; }

        public int LayoutId { get; }

        /// <summary>For each view id, in the order first set: what is set (text, visibility, image, click...) and its value.</summary>
        public Dictionary<int, Dictionary<string, object>> Set { get; } = new Dictionary<int, Dictionary<string, object>>();

        public void SetTextViewText(int viewId, string text) => Record(viewId, "text", text);

        public void SetViewVisibility(int viewId, ViewStates visibility) => Record(viewId, "visibility", visibility);

        public void SetImageViewResource(int viewId, int srcId) => Record(viewId, "image", srcId);

        public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) => Record(viewId, "click", pendingIntent);

        public void SetOnClickFillInIntent(int viewId, Intent fillInIntent) => Record(viewId, "fillIn", fillInIntent);

        public void SetPendingIntentTemplate(int viewId, PendingIntent pendingIntentTemplate) => Record(viewId, "template", pendingIntentTemplate);

        public void SetRemoteAdapter(int viewId, Intent intent) => Record(viewId, "adapter", intent);

        /// <summary>A partial update sets its values over these.</summary>
        internal void Merge(RemoteViews views)
        {
            foreach (var view in views.Set)
                foreach (var value in view.Value)
                    Record(view.Key, value.Key, value.Value);
        }

        private void Record(int viewId, string what, object value)
        {
            if (!Set.TryGetValue(viewId, out var set))
                Set[viewId] = set = new Dictionary<string, object>();
            set[what] = value;
        }
    }

    public abstract class RemoteViewsService : Android.App.Service
    {
        public abstract IRemoteViewsFactory OnGetViewFactory(Intent intent);

        public interface IRemoteViewsFactory : Android.Runtime.IJavaObject
        {
            int Count { get; }

            RemoteViews LoadingView { get; }

            int ViewTypeCount { get; }

            bool HasStableIds { get; }

            long GetItemId(int position);

            RemoteViews GetViewAt(int position);

            void OnCreate();

            void OnDataSetChanged();

            void OnDestroy();
        }
    }
}
