/*
 * Reads the night-mode bits of the app's configuration to tell shared code whether the system
 * theme is dark or light, returned as an already completed task.
 */
#region Using

using Android.App;
using Android.Content.Res;
using Android.OS;
using ELNORO.RalnoRo.AppServices;
using Plugin.CurrentActivity;
using AppTheme = ELNORO.RalnoRo.AppServices.Theme;
using System;
using System.Threading.Tasks;


#endregion Using

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class ThemeService : ITheme
    {
        public Task<AppTheme> GetOperatingSystemTheme()
        {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Froyo)
            {
                    // NightMask keeps only the night bits. When neither yes nor no is set, the
                    // value reaches the throw below; versions before Froyo get Light.
                    var uiMode = CrossCurrentActivity.Current.AppContext.Resources.Configuration.UiMode & UiMode.NightMask;

                    switch (uiMode)
                    {
                        case UiMode.NightYes:
                            return Task.FromResult(AppTheme.Dark);


                        case UiMode.NightNo:
                            return Task.FromResult(AppTheme.Light);
                    }

                   throw new NotSupportedException($"UiMode {uiMode} not supported");
                }

            return Task.FromResult(AppTheme.Light);
        }
    }
}
