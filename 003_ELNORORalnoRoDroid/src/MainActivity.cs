using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ELNORO.RalnoRo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/icon", MainLauncher = true, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // The place of the widget that started the app is shown as the app starts.
            MainApplication.App = new App { WidgetLocation = MainApplication.WidgetWeatherLocation };
            LoadApplication(MainApplication.App);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // A running App got the widget's place from the widget itself.
            MainApplication.WidgetWeatherLocation = null;
            if (MainApplication.WidgetLocationRequest != null)
            {
                MainApplication.App.OpenSearchPage(MainApplication.WidgetLocationRequest);
                MainApplication.WidgetLocationRequest = null;
            }
        }
    }
}
