/*
 * Shows a yes/no dialog on the current activity asking the user to rate the app. On yes, it opens
 * the app's Play Store page through a market URI. The button labels come from the resources
 * service resolved from the FreshMvvm container.
 */
using Android.App;
using Android.Content;
using Android.Net;
using ELNORO.RalnoRo.Bestimmer.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using Plugin.CurrentActivity;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    /// <inheritdoc />
    public class RateAppService : IRateApp
    {
        /// <inheritdoc />
        public void RateApp(string appId, IBoilerPlate boilerPlate, CommonColor tintColor)
        {
            var appActivity = CrossCurrentActivity.Current.Activity;
            // Without a current activity there is nowhere to show the dialog, so the call returns
            // quietly.
            if (appActivity == null)
                return;

            var builder = new AlertDialog.Builder(appActivity);
            builder
                .SetTitle(boilerPlate.RateAppPlayStoreHeader)
                .SetMessage(boilerPlate.RateAppPlayStoreText)
                .SetPositiveButton(FreshMvvm.FreshIOC.Container.Resolve<IResources>().GetString("Ja"),
                    (c, d) =>
                    {
                        appActivity.StartActivity(new Intent(Intent.ActionView,
                            Uri.Parse("market://details?id=" + appId)));
                    })
                .SetNegativeButton(FreshMvvm.FreshIOC.Container.Resolve<IResources>().GetString("Nein"), (c, d) => { })
                .Show();
        }
    }
}
