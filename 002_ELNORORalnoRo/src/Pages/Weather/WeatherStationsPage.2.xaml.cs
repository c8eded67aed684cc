using FENRATRA.Weather.Models;
using ELNORO.Helpers;
using ELNORO.RalnoRo.Gestures;
using ELNORO.RalnoRo.Helpers;
using ELNORO.RalnoRo.Library.DataProtection;
using ELNORO.RalnoRo.Library.Library;
using ELNORO.RalnoRo.Library.Models.Domain.Base;
using ELNORO.RalnoRo.Library.Models.Domain.Weather;
using ELNORO.RalnoRo.Library.Models.Domain.Weather.Base;
using ELNORO.RalnoRo.Library.Models.Domain.Weather.DataTableModel;
using ELNORO.RalnoRo.Library.Models.Domain.Weather.LayerModels;
using ELNORO.RalnoRo.Library.Models.Domain.Weather.Models;
using ELNORO.RalnoRo.Library.Services.Map;
using ELNORO.RalnoRo.Library.Services.Weather;
using ELNORO.RalnoRo.Messages.Map;
using ELNORO.RalnoRo.Pages.Base;
using FreshMvvm;
using Xamarin.Forms;
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Logging;
using Mapsui.Projection;
using Mapsui.Rendering.Skia;
using Mapsui.Styles;
using Mapsui.UI.Forms;
using Mapsui.Utilities;
using MR.Gestures;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Timers;

namespace ELNORO.RalnoRo.Pages.Weather
{
    public partial class WeatherStationsPage : BasePage
    { 
        private BasePage Page;

        /// <summary>
        /// Loads the page's layout at runtime, then binds the named root element to a field.
        /// Loading must come first: until the layout has been applied to this page, no name lookup
        /// can find the element.
        /// </summary>
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(WeatherStationsPage));
            // FindByName returns null when no element carries the name "Page", so the field stays
            // null and later uses of Page would fail.
            this.Page = this.FindByName<BasePage>("Page");
        }
    }
}
