/*
 * Runs one job for a single widget: it reads the widget id and widget type from the job extras
 * and, except on the widget's first run, redraws that widget with one of four widget classes. It
 * then cancels the job through MainApplication. Every path returns false from OnStartJob, which
 * tells the scheduler the work finished synchronously.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;

namespace ELNORO.RalnoRo.Droid.Widget
{
    [Service(Exported = true, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class OnlineNotifierJobService : JobService
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.StickyCompatibility;
        }

        public override bool OnStartJob(JobParameters args)
        {
            int widgetId = args.Extras.GetInt("widgetId", 0);

            // No default is given, so a missing type reads as 0 and the case 0 widget class
            // redraws the widget.
            int widgetType = args.Extras.GetInt("widgetType");

            // The first run only clears the flag and returns, so no redraw happens and the job is
            // not cancelled on that run.
            if (MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_isFirstRun", false))
            {
                ISharedPreferencesEditor editor = MainApplication.Preferences.Edit();
                editor.PutBoolean("widget_" + widgetId + "_isFirstRun", false);
                editor.Commit();
                // Nothing is left running on this path, so the job is reported done at once.
                return false;
            }

            switch (widgetType)
            {
                case 0:
                    //Heute
                    new WidgetHeute().UpdateWidget(this, new int[] { widgetId });
                    break;
                case 1:
                    //Uhr
                    new WidgetHeuteUhr().UpdateWidget(this, new int[] { widgetId });
                    break;
                case 2:
                    //Detail
                    new WidgetDetail().UpdateWidget(this, new int[] { widgetId });
                    break;
                case 3:
                    //Uebersicht
                    new WidgetUebersicht().UpdateWidget(this, new int[] { widgetId });
                    break;
            }

            // This is reached for any type, including values outside 0–3 that redrew nothing.
            MainApplication.CancelJob(widgetId);


            return false;
        }

        public override bool OnStopJob(JobParameters args)
        {
            // Returning false asks the scheduler not to reschedule a job that was stopped early.
            return false;
        }
    }
}
