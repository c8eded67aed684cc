/*
 * Redraws a single home-screen widget after its location changes. It finds the active widget with
 * the matching id and stores the new location for that id through MainApplication. It then picks
 * the widget class by the widget's type number and asks it to update only that id. It can also
 * finish the current activity on request.
 */
#region Using

using Android.App;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Droid.Widget;
using Plugin.CurrentActivity;
using System;

#endregion

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class AppWidgetService : IAppWidget
    {
        #region Idisable

        public void ReloadWidget(
            int widgetId,
            double lat,
            double lon,
            string name,
            string adminName,
            string countrycode)
        {
            var widgets = MainApplication.GetActiveWidgetIds();

            foreach (var widget in widgets)
            {
                // An id that is not among the active widgets does nothing, and no location is
                // saved for it.
                if (widget.Id == widgetId)
                {
                    MainApplication.SaveWidgetLocation(lat, lon, name, adminName, countrycode, widget.Id);

                    // A type outside 0 to 3 gets its location saved but no redraw.
                    switch (widget.Type)
                    {
                        case 0:
                            new WidgetHeute().UpdateWidget(Application.Context, new int[] { widget.Id });
                            break;

                        case 1:
                            new WidgetHeuteUhr().UpdateWidget(Application.Context, new int[] { widget.Id });
                            break;

                        case 2:
                            new WidgetDetail().UpdateWidget(Application.Context, new int[] { widget.Id });
                            break;

                        case 3:
                            new WidgetUebersicht().UpdateWidget(Application.Context, new int[] { widget.Id });
                            break;
                    }
                }
            }
        }

        #endregion Idisable

        public void CloseApplication()
        {
            CrossCurrentActivity.Current.Activity.Finish();
        }

        public void WriteLog(string message)
        {
        }
    }
}
