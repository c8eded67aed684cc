/*
 * Answers device questions for shared code from Android APIs. Screen size comes from
 * MainApplication's stored display size, and free space from a StatFs query on the app's external
 * files folder. Language comes from the default Java locale, density from the default display, and
 * the carrier from the telephony service.
 */
#region Using

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using ELNORO.RalnoRo.AppServices;
using Java.Util;
using Plugin.CurrentActivity;
using Resource = Android.Resource;

#endregion Using

namespace ELNORO.RalnoRo.Droid.AppServices
{
    internal class DeviceService : IDeviceInfo
    {
        #region Members

        public int GetDeviceHeight()
        {
            return MainApplication.DisplaySize.Height;
        }

        public int GetDeviceWidth()
        {
            return MainApplication.DisplaySize.Width;
        }

        public long GetSystemFreeSize()
        {
            var stat = new StatFs(Application.Context.GetExternalFilesDir("").AbsolutePath);

            // Free bytes are available blocks times block size. Long values avoid overflow:
            // 1,000,000 blocks of 4096 bytes is about 4.1 GB.
            return (stat.AvailableBlocksLong * stat.BlockSizeLong);
        }

        public string GetCurrentCultureInfo()
        {
            var localeId = Locale.Default.ToString();
            // A locale such as "de_DE" yields "de". One without an underscore, or starting with
            // one, comes back whole.
            if (localeId.IndexOf("_", System.StringComparison.Ordinal) > 0)
                return localeId.Split('_')[0];

            return localeId;
        }

        public int GetDeviceDensity()
        {
            var windowManagerService = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var display = windowManagerService.DefaultDisplay;
            var metrics = new DisplayMetrics();

            display.GetMetrics(metrics);

            return (int)metrics.DensityDpi;
        }

        public string GetCarrierName()
        {
            var telephonyManager = (Android.Telephony.TelephonyManager)Application.Context.GetSystemService(Context.TelephonyService);

            // Yields null when no telephony service is returned.
            return telephonyManager?.NetworkOperatorName;
        }

        #endregion Members
    }
}
