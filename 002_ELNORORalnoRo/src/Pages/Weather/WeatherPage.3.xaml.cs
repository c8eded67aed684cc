using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BigTed;

using ELNORO.RalnoRo.ViewModels.Weather;
using FENRATRA.Weather.Models;
using System.Json;
using System.Threading.Tasks.Sources;
using static ELNORO.RalnoRo.Models.Dialog;
using static ELNORO.RalnoRo.Models.Tools;
using System.Net.Http;
using ELNORO.RalnoRo.PageModels.Weather;
using BruTile.Tms;

namespace ELNORO.RalnoRo.Pages.Weather;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WeatherPage : BasePage
{
    private bool _selectModus = false;

    #region --- constructor / destructor ---
    public WeatherPage()
    {
        InitializeComponent();

        if (Device.RuntimePlatform == Device.Android)
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }

    protected override async void OnAppearing()
    {
        // Until the weather data is initialised nothing is built, and base.OnAppearing is skipped
        // as well.
        if (!Config.InitWeather)
            return;

        base.OnAppearing();

        // This first view goes in row 2 and is passed to every station view in row 1; only it
        // raises StationTapped here.
        ELNORO.RalnoRo.Elements.Weather.StationView sv = new();
        sv.StationTapped += StationTapped;
        StationGrid.Children.Add(sv,0,2);

        // Batching defers layout until all station views are added, so the grid is not measured
        // again for each station.
        StationGrid.BatchBegin();
        foreach (WeatherStationNear ws in ((WeatherViewModel)Page.BindingContext).WeatherStationCollection)
        {
            ELNORO.RalnoRo.Elements.Weather.StationView gridView = new(StationView: sv, Station: ws);
            StationGrid.Children.Add(gridView, 0, 1);
        }
        StationGrid.BatchCommit();

        MessagingCenter.Send<string>(Strings.STR_MESSAGING_CENTER_CHECK_REGISTRATION, Strings.STR_MESSAGING_CENTER_CHECK_REGISTRATION);
    }
    #endregion

    protected override bool OnBackButtonPressed()
    {
        // In selection mode, back only leaves that mode: the station count label comes back, every
        // station view expands again, and returning true stops the navigation.
        if (_selectModus)
        {
            PNum_WS.IsVisible = true;
            _selectModus = false;
            foreach (ELNORO.RalnoRo.Elements.Weather.StationView stationView in StationGrid.Children)
                stationView.Compressed_Out();
            return true;
        }
        else
        {
            // With more than one page on the Shell stack, returning false lets the platform pop
            // the page; on the root page the app asks before leaving, and returning true keeps it
            // open until the answer arrives.
            var _canGoBack = Shell.Current.Navigation.NavigationStack.Count > 1;
            if (_canGoBack)
            {
                base.OnBackButtonPressed();
                return false;
            }
            else
                Dialog_YesNo(_YesNoDialog_BackPress);
            return true;
        }
    }

    private void _YesNoDialog_BackPress(bool answer)
    {
        // Declining only hides the loading view; agreeing runs the default back handling.
        if (!answer)
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowLoadingView(false);
            });
        else
            base.OnBackButtonPressed();
    }

    public async void OnStationSelected(object sender, WeatherStationNear Station)
    {
        Dialog_ShowLoadingAlert(Strings.STR_DATA_LOADED, MaskType.Black);
        ((WeatherViewModel)Page.BindingContext).WeatherStationSelected = null;

        //-- zu eine Station gehen
        {

            var jo = new JsonObject();
            jo.Add("id", Station.Id);
            // The station is fetched through the API before being read back by Id, so the detail
            // screen shows its latest data.
            await ELNORO.RalnoRo.Data.RalnoRo.Api_WeatherStation(jo);

            Weatherstation? WS = ELNORO.RalnoRo.Data.RalnoRo.WeatherStation_Get(Station.Id);
            if (WS != null)
                ((WeatherViewModel)Page.BindingContext).WeatherStationSelected = WS;

            // Navigation and hiding the loading view touch the UI, so they run on the main thread
            // after the awaited load.
            Device.BeginInvokeOnMainThread(() =>
            {
                Shell.Current.GoToAsync(Routing.GetRoute(Routing.RoutesId.WeatherStation));
                ShowLoadingView(false);
            });
        }
    }
    private async void StationTapped(object sender, EventArgs e)
    {
        _selectModus = true;
        PNum_WS.IsVisible = false;
        // Every child except the tapped one is collapsed; this cast assumes the grid holds only
        // StationView children.
        foreach (ELNORO.RalnoRo.Elements.Weather.StationView stationView in StationGrid.Children)
            if (stationView!=sender)
                stationView.Compress();
    }
}
