/*
 * Asks Android's package manager which activity would handle a view intent for the URI. It reports
 * whether one exists or, when a package name is given, whether that handler belongs to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using ELNORO.RalnoRo.AppServices;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    /// <inheritdoc />
    public class AppLinkService : IAppLink
    {
        public bool CanOpenUri(string uri, string expectedPackageName)
        {
            var resolveInfo = Application.Context.PackageManager.ResolveActivity(
                new Intent(Intent.ActionView, Uri.Parse(uri)),
                PackageInfoFlags.MatchDefaultOnly
            );

            // Both names are lowered before comparing; a null or empty expected name falls back to
            // the existence check.
            if (!string.IsNullOrEmpty(expectedPackageName) && resolveInfo != null)
            {
                // Check if the expected package is active package
                return expectedPackageName.ToLower().Equals(resolveInfo.ActivityInfo.PackageName.ToLower());
            }
            else
            {
                // Otherwise, just check for first activity for intent view
                return resolveInfo != null;
            }
        }
    }
}
