using System.Net.Http;

using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit;
using SkiaSharp.Views.Forms;
using FENRATRA.Weather.Models;

using Xamarin.Forms.Xaml;
using ELNORO.RalnoRo.Dependencies;
using FreshMvvm;

namespace ELNORO.RalnoRo.Pages.Trend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherTrendPage : BasePage
    {
        #region CTOR
        public WeatherTrendPage()
        {
            // Builds the compiled XAML layout; named elements stay null until this runs, so keep
            // it first.
            InitializeComponent();
        }
        #endregion
    }
}
