// Stands in for the Android platform (Xamarin.Forms.Platform.Android): the services Forms.Init installs.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly UiThread _uiThread;

        public AndroidPlatformServices(UiThread uiThread)
        {
            _uiThread = uiThread;
        }

        public bool IsInvokeRequired => !_uiThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light whatever the phone is set to, unlike Xamarin.Forms on Android, which
        /// follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _uiThread.Post(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    _uiThread.Post(Tick, interval);
            }
            _uiThread.Post(Tick, interval);
        }

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's text sizes in sp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14,
        };

        /// <summary>
        /// Every name gives Color.Default here, whereas Xamarin.Forms on Android maps its named
        /// platform colors to Android colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync(cancellationToken) : null;
        }

        /// <summary>
        /// Throws, unlike Xamarin.Forms on Android, which returns isolated storage that it uses to
        /// cache downloaded images.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Images are not drawn on this phone, so none are cached");

        /// <summary>The phone opens addresses in another app; here they are printed.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open {uri}");

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>No view is drawn, so none takes room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>Sends animation frames on the UI thread, 60 a second, while enabled.</summary>
    internal class AndroidTicker : Ticker
    {
        private int _run;

        protected override void EnableTimer()
        {
            var run = ++_run;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (run != _run)
                    return false;
                SendSignals();
                return true;
            });
        }

        protected override void DisableTimer() => _run++;
    }

    /// <summary>The screen of a common phone: 1080 x 2400 pixels at 2.625 pixels a unit, turned with the phone.</summary>
    internal class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => CurrentOrientation.IsLandscape() ? new Size(2400, 1080) : new Size(1080, 2400);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
