/*
 * Creates the favourites list factory for a widget. It reads the widget id from the standard
 * appWidgetId extra, using 0 when it is absent, and passes it with the application context to a
 * new ListProvider.
 */
using Android.App;
using Android.Content;
using ELNORO.RalnoRo.Droid.Widget.Providers;
using Widgets = Android.Widget;

namespace ELNORO.RalnoRo.Droid.Widget
{
	[Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
	public class WidgetFavoritesService : Widgets.RemoteViewsService
	{
		public override Widgets.RemoteViewsService.IRemoteViewsFactory OnGetViewFactory(Intent intent)
		{
			var widgetId = intent.GetIntExtra("appWidgetId", 0);
#pragma warning disable CS0618 // Typ oder Element ist veraltet
			return new ListProvider(ApplicationContext, widgetId);
#pragma warning restore CS0618 // Typ oder Element ist veraltet
		}
	}
}
