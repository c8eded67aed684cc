/*
 * Opens the Google Play page for a store id by sending a market URI view intent from the current
 * activity. Nothing happens when no activity is current.
 */
using Android.Content;
using Android.Net;
using ELNORO.RalnoRo.AppServices;
using Plugin.CurrentActivity;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    internal class OpenPlayStoreService : IOpenStore
    {
        public void OpenStoreLink(string storeId)
        {
            // Google Play store id
            CrossCurrentActivity.Current.Activity?.StartActivityForResult(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + storeId)), 1);
        }
    }
}
