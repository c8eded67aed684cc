/*
 * Static helpers for navigation, login state, unit conversion, permissions, HTML wrapping and push
 * registration, each resolving its own services from FreshIOC or DependencyService when called.
 * The login paths share state through ISettings: CheckUser stamps or clears WelvaZo and the
 * login-check times after asking Login for a token, and LogoutUser clears the same fields. The
 * wind helpers read the same settings' WindType, with GetWindSpeedVal converting a km/h value and
 * WindUnits giving the matching label. AddHtmlBody builds a complete HTML page whose colours come
 * from application resources, so those colour keys must exist as Color values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Pages;
using FreshMvvm;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Location = Xamarin.Essentials.Location;

namespace ELNORO.RalnoRo.Classes
{
	public static class Helper
	{
		/// <summary>
		/// On Android, every page except the first is removed from the navigation stack. The stack
		/// is copied with ToList first, so it is not changed while it is being enumerated. Other
		/// platforms call PopToRootAsync without animation and without awaiting it.
		/// </summary>
		public static void PopToRoot(this Page page)
		{
			if (Device.RuntimePlatform == Device.Android)
			{
				if (page.Navigation != null)
				{
					foreach (var p in page.Navigation.NavigationStack.Skip(1).ToList())
					{
						page.Navigation.RemovePage(p);
					}
				}
			}
			else
			{
				page.Navigation?.PopToRootAsync(false);
			}
		}

		/// <summary>
		/// Uses the stored card number and password with init set to false, so a failed check can
		/// expire old login state. A null settings service gives TokenResult(false, false) without
		/// any network call.
		/// </summary>
		public static async Task<TokenResult> CheckUser()
		{
			var settings = FreshIOC.Container.Resolve<ISettings>();
			return settings != null 
				? await Helper.CheckUser(settings.User.CardNum, settings.Login.Password, false) 
				: new TokenResult(false, false);
		}

		/// <summary>
		/// A valid token marks the user as logged in, sets both check times to the current UTC time
		/// and clears the XL cache. A failed check with init true changes nothing.
		/// </summary>
		public static async Task<TokenResult> CheckUser(string cardnumber, string password, bool init)
		{
			var settings = FreshIOC.Container.Resolve<ISettings>();
			var cache = FreshIOC.Container.Resolve<ICache>();

			var result = await settings.Login.UpdateTokenAndUser(cardnumber, password);
            if (result.TokenValid)
            {
                var now = DateTime.UtcNow;
                settings.WelvaZo = true;
                settings.LastLoginCheck = now;
                settings.LastLoginCheckSuccess = now;
                cache.DeleteXLCache();
            }
            else if (!init)
            {
                // State is reset only if the last successful check is more than 14 days old. After
                // a reset, LastLoginCheckSuccess is MinValue, so every later failure also meets
                // this condition.
                if (settings.LastLoginCheckSuccess < DateTime.Now.AddDays(-14))
                {
                    // last login success was completely invalid for 2 weeks

                    settings.WelvaZo = false;
                    settings.LastLoginCheck = DateTime.MinValue;
                    settings.LastLoginCheckSuccess = DateTime.MinValue;
                    cache.DeleteXLCache();
                }
            }

            return result;
		}

		/// <summary>
		/// An unrecognised WindType falls back to the km/h label, the same fallback GetWindSpeedVal
		/// uses by returning the raw value.
		/// </summary>
		public static string WindUnits()
		{
			var settings = FreshIOC.Container.Resolve<ISettings>();
			var resources = FreshIOC.Container.Resolve<IResources>();

			return settings.WindType switch
			{
				WindType.Kmh => resources.GetString("km/h"),
				WindType.Bft => resources.GetString("Bft"),
				WindType.Ms => resources.GetString("m/s"),
				_ => resources.GetString("km/h"),
			};
		}

		public static Stream GetStreamForEmbeddedResource(string resource)
		{
			try
			{
				string projName = "ELNORO.RalnoRo";

				// The name gets the root namespace in front, so "Data.a.json" is looked up as
				// "ELNORO.RalnoRo.Data.a.json". A missing resource or any exception gives null.
				return typeof(L10n.Resources).GetTypeInfo().Assembly.GetManifestResourceStream(projName + "." + resource);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Clears the same fields that CheckUser resets after 14 days, but does not delete the XL
		/// cache.
		/// </summary>
		public static void LogoutUser()
		{
			var settings = FreshIOC.Container.Resolve<ISettings>();

			settings.Login.Logout();
			settings.WelvaZo = false;
            settings.LastLoginCheck = DateTime.MinValue;
			settings.LastLoginCheckSuccess = DateTime.MinValue;
		}

		/// <summary>
		/// Encodes the string as UTF-8 bytes and then as Base64, so "hi" becomes "aGk=".
		/// </summary>
		public static string Base64Encode(string plainText)
		{ 
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
		}

		/// <summary>
		/// Both "fr" and any "fr-" culture such as "fr-CH" give "fr". Every other culture gives
		/// "de".
		/// </summary>
		public static string ServiceLangCode()
        {
            var currentCultureInfo = DependencyService.Get<IDeviceInfo>().GetCurrentCultureInfo();
            return currentCultureInfo == "fr" || currentCultureInfo.StartsWith("fr-") ? "fr" : "de";
        }

		/// <summary>
		/// Gets the string's bytes with Encoding.Default and reads those bytes back as UTF-8.
		/// </summary>
		public static string EncodeToUtf8(string value)
		{
			return System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Default.GetBytes(value));
		}

		/// <summary>
		/// Returns null when there is no cached position or when any exception is thrown, so
		/// callers must handle null rather than exceptions.
		/// </summary>
		public static async Task<Location> GetLastKnownLocationFromPhone()
        {
			Location location = null;
            try
            {
	            location = await Geolocation.GetLastKnownLocationAsync();
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }

            return location;
		}
		
		/// <summary>
		/// If the permission is already granted, it is returned without making a request.
		/// </summary>
		public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
        where T : Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                // On iOS 14 and later, the request is started without awaiting it. The status is
                // then checked every 50 ms and returned as soon as it is no longer Unknown.
                if (Device.RuntimePlatform == Device.iOS && DeviceInfo.Version.Major >= 14)
                {
                    _ = permission.RequestAsync();
                    while ((status = await permission.CheckStatusAsync()) == PermissionStatus.Unknown)
                    {
                        await Task.Delay(50);
                    }
                    return status;
                }

                status = await permission.RequestAsync();
            }
            return status;
        }

        public enum Direction
        {
            Up,
            Down
        }

		/// <summary>
		/// Rounds to a whole multiple of mod, stepping one integer at a time. For example, 7.2 with
		/// mod 5 gives 10 going Up and 5 going Down. A mod of 0 throws DivideByZeroException.
		/// </summary>
		public static double GetModValue(double value, int mod, Direction direction)
		{
            if (direction == Direction.Up)
            {
                int result = Convert.ToInt32(Math.Ceiling(value));
                while (result % mod != 0)
                {
                    result = result + 1;
                }
                return result;
            }
            else
            {
                int result = Convert.ToInt32(Math.Floor(value));
                // Going Down, a floor of 0 is moved to -1, so the result becomes -mod instead of
                // 0. For example, 0.4 with mod 5 gives -5. Because C# % keeps the sign of the
                // dividend, negative values keep stepping until they reach an exact negative
                // multiple.
                if (result == 0) result = -1;

                while (result % mod != 0)
                {
                    result = result - 1;
                }
                return result;
            }
		}

        /// <summary>
        /// Checks only modal NavigationPages whose root page is an AppNewsPage. A plain AppNewsPage
        /// pushed modally without a NavigationPage is not detected.
        /// </summary>
        public static bool AppNewsScreenPushed()
        {
            foreach (Page p in Application.Current.MainPage.Navigation.ModalStack.Where(p => p is NavigationPage))
            {
                if (((NavigationPage) p).RootPage is AppNewsPage)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes the converted text on with no custom CSS, so the default 20px body padding
        /// applies.
        /// </summary>
        public static string AddHtmlBodyUtf8(string value)
        {
	        return Helper.AddHtmlBody(EncodeToUtf8(value), null);
        }

		/// <summary>
		/// Null or empty content gives an empty string instead of an HTML page.
		/// </summary>
		public static string AddHtmlBody(string value, string css)
        {
            var webContent = "";
            var content = "";
            string bodyCss;

            if (value != null) {
                content = value;
            }

            string additionalCss = "";
			if (string.IsNullOrWhiteSpace(css))
			{
                bodyCss = @"
			    body {
				    padding: 20px;
			    }";
			}
            else
			{
                bodyCss = css;
			}

            if(Device.RuntimePlatform == Device.Android)
            {
	            // On Android, dark colours are added only when the app theme is Dark. Other
	            // platforms always include them inside a prefers-color-scheme media query.
	            if (App.AppTheme == Theme.Dark)
	            {
		            additionalCss = @"
                * {
                    font-family: sans-serif;
                color: " + ((Color)Application.Current.Resources["TextPrimaryColorDark"]).ToHexString() + @";
                    background-color: " + ((Color)Application.Current.Resources["BackgroundColorDark"]).ToHexString() + @";
		            }
		            th {
			            background-color: " + ((Color)Application.Current.Resources["GroupHeaderBackgroundColorDark"]).ToHexString() + @";
			            font-weight: bold;
			            padding: 4px;
		            }";
	            }
            }
			else
			{
				additionalCss = @"
			    @media (prefers-color-scheme:dark) {
	                * {
				        font-family: sans-serif;
				        color: " + ((Color)Application.Current.Resources["TextPrimaryColorDark"]).ToHexString() + @";
				        background-color: " + ((Color)Application.Current.Resources["BackgroundColorDark"]).ToHexString() + @";
				    }
				    th {
				        background-color: " + ((Color)Application.Current.Resources["GroupHeaderBackgroundColorDark"]).ToHexString() + @";
				        font-weight: bold;
				        padding: 4px;
				    }
			    }";
            }
            

            // The extra CSS and the body CSS come after the base rules. Since later CSS rules of
            // equal specificity win, they override the light colours and the body padding.
            if (!string.IsNullOrEmpty(content))
            {
                webContent = @"
<!DOCTYPE html>
<html lang=""en"">
    <head>
       <meta name=""viewport"" content=""width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;""/>
        <meta charset=""utf-8"">
          <style>
            body {
                margin: 0;
                padding: 0;
                font-size: 14px;
				-webkit-text-size-adjust: none;
		    }
            * {
                font-family: sans-serif;
                color: " + ((Color)Application.Current.Resources["TextPrimaryColorLight"]).ToHexString() + @";
                background-color: " + ((Color)Application.Current.Resources["BackgroundColorLight"]).ToHexString() + @"
            }
            h1 {
                font-size: 16px;
                margin-top: 10px;
                font-weight: bold;
            }
            h2 {
                font-size: 15px;
                margin-top: 8px;
                font-weight: bold;
            }
            h3 {
                font-size: 15px;
                margin-top: 6px;
            }
            th {
                background-color: " + ((Color)Application.Current.Resources["GroupHeaderBackgroundColorLight"]).ToHexString() + @"; 
                font-weight: bold;
                padding: 4px;
            }
             td {
                padding: 4px 2px;
            }

            " + additionalCss + @"
			" + bodyCss +  @"
        </style>
    </head>
    <body>
        " + content + @"
    </body>
</html>";
            }

            return webContent;
        }

        /// <summary>
        /// The input is in km/h. Kmh and any unknown type return it unchanged.
        /// </summary>
        public static Double? GetWindSpeedVal(Double? windspeed, ISettings settings)
        {
	        switch (settings.WindType)
	        {
		        case WindType.Kmh:
			        return windspeed;
		        case WindType.Bft:
                    // Converts to m/s and rounds to one decimal, so the Beaufort bands below leave
                    // no gaps between them. For example, 30 km/h is 8.3 m/s, which is Bft 5. A
                    // null speed counts as 0 and gives Bft 0.
                    var ms = Math.Round(windspeed.GetValueOrDefault() / 3.6, 1);
                    if (ms < 0.3) return 0;
                    if (ms >= 0.3 && ms <= 1.5) return 1;
			        if (ms >= 1.6 && ms <= 3.3) return 2;
			        if (ms >= 3.4 && ms <= 5.4) return 3;
			        if (ms >= 5.5 && ms <= 7.9) return 4;
			        if (ms >= 8 && ms <= 10.7) return 5;
			        if (ms >= 10.8 && ms <= 13.8) return 6;
			        if (ms >= 13.9 && ms <= 17.1) return 7;
			        if (ms >= 17.2 && ms <= 20.7) return 8;
			        if (ms >= 20.8 && ms <= 24.4) return 9;
			        if (ms >= 24.5 && ms <= 28.4) return 10;
			        if (ms >= 28.5 && ms <= 32.6) return 11;
			        if (ms >= 32.7) return 12;
			        return 0;
		        case WindType.Ms:
			        // Gives whole m/s, so 20 km/h (5.56 m/s) becomes 6. Null stays null.
			        return windspeed.HasValue ? Math.Round(windspeed.Value / 3.6, 0) : (double?)null;
		        default:
			        return windspeed;
	        }
        }

        /// <summary>
        /// Sends a synchronous form-encoded POST of the push token and device details. It returns
        /// true only when the response, ignoring case, is exactly "1". Exceptions from UploadString
        /// are not caught.
        /// </summary>
        public static bool RegisterPushWebwo(string token)
        {
            Console.WriteLine("RegisterPushEvvevik");
            // the url you are posting to
            string url = "https://push-service.example/service/register.php";
            string deviceName = DeviceInfo.Name;
            string deviceOs;

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    deviceOs = "Android";
                    break;
                case Device.iOS:
                    deviceOs = "iOS";
                    break;
                default:
                    deviceOs = "";
                    break;
            }

            using System.Net.WebClient client = new System.Net.WebClient();

            // set the content type of the request
            client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

            //send the request and get the response back
            string Resultat;

            // The token and the device name are URL-escaped, with a fixed suffix added to the
            // name. deviceOs is empty on platforms other than Android and iOS.
            Resultat = client.UploadString(url, "POST", "deviceId=" + Uri.EscapeDataString(token) + "&deviceName=" + Uri.EscapeDataString(deviceName + "_Wetter_DE") + "&deviceOs=" + deviceOs + "&type=Firebase");

            Console.WriteLine("deviceId=" + token + "&deviceName=" + deviceName + "&deviceOs=" + deviceOs + "&type=Firebase");
            Console.WriteLine(Resultat);

            return Resultat.ToLower().Equals("1");
        }
	}
}
