/*
 * Builds the weather trend page entirely in code: toolbar items, a pull-to-refresh scroll area
 * with a location header, five chart sections, a banner and a busy overlay. Every element binds by
 * path to the page's binding context, so labels, commands and charts stay empty until a context
 * with those properties is set. Rotational views swap label text and hint images between portrait
 * and landscape.
 */
using System.Net.Http;

using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit;
using SkiaSharp.Views.Forms;
using FENRATRA.Weather.Models;

using Xamarin.Forms.Xaml;
using FreshMvvm;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.L10n;

namespace ELNORO.RalnoRo.Pages.Trend
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherTrendPage : BasePage
    {
        #region CTOR
        public WeatherTrendPage()
        {
            // Builds the layout in code; named elements stay null until this runs, so keep
            // it first.
            InitializeComponent();
        }
        #endregion

        private BasePage Page;

        /// <summary>
        /// The order of the Children.Add calls sets the on-screen order from the warnings bar down
        /// to the banner. The busy overlay is added to the grid after the refresh view, so it draws
        /// on top of it.
        /// </summary>
        private void InitializeComponent()
        {
            Page = this;
            if (StyleId == null)
                StyleId = "Page";

            this.SetBinding(TitleProperty, "Title");
            this.SetBinding(IsBusyProperty, "IsBusy");

            var infoItem = new ToolbarItem
            {
                IconImageSource = "info.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 2
            };
            infoItem.SetBinding(MenuItem.CommandProperty, "InfoTappedCommand");
            infoItem.Text = Translate("Legende");
            ToolbarItems.Add(infoItem);

            var settingsItem = new ToolbarItem
            {
                IconImageSource = "einstellungen.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1
            };
            settingsItem.SetBinding(MenuItem.CommandProperty, "SettingsTappedCommand");
            settingsItem.Text = Translate("Einstellungen");
            ToolbarItems.Add(settingsItem);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var scrollView = new ScrollView
            {
                Padding = new Thickness(0, 0, 0, 30),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var contentStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentStack.Children.Add(new WarningsBar());

            // Location header
            var locationStack = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            var cityLabel = new Label
            {
                Margin = new Thickness(15, 0),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            cityLabel.SetBinding(Label.TextProperty, "CurrentLocationCity");
            locationStack.Children.Add(cityLabel);

            var stateLabel = new Label
            {
                Margin = new Thickness(15, 0, 15, 15),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            stateLabel.SetBinding(Label.TextProperty, "CurrentLocationState");
            locationStack.Children.Add(stateLabel);

            var trendRangeView = new RotationalView
            {
                Margin = new Thickness(0, 5, 0, 0),
                Page = this,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            trendRangeView.Landscape = new Label
            {
                Margin = new Thickness(15, 0, 15, 10),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = Translate("/// Trend 10 Tage")
            };
            trendRangeView.Portrait = new Label
            {
                Margin = new Thickness(15, 0, 15, 10),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = Translate("/// Trend 2 Tage")
            };
            locationStack.Children.Add(trendRangeView);
            contentStack.Children.Add(locationStack);

            // Temperature
            var temperatureStack = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            var rotationHint = new RotationalView
            {
                Margin = new Thickness(0, 0, 20, 10),
                Page = this,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            rotationHint.Landscape = new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                Source = "rotation2.png",
                WidthRequest = 50
            };
            rotationHint.Portrait = new Image
            {
                Margin = new Thickness(0),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                Source = "rotation10.png",
                WidthRequest = 50
            };
            temperatureStack.Children.Add(rotationHint);
            temperatureStack.Children.Add(CreateHeaderLabel(Translate("Temperatur")));
            temperatureStack.Children.Add(CreateUnitLabel(new Span { Text = Translate("(°C)") }));
            contentStack.Children.Add(temperatureStack);
            contentStack.Children.Add(CreateChart("PaintTemperatureCommand"));

            // Precipitation
            var precipitationStack = new StackLayout
            {
                Margin = new Thickness(0, 50, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            precipitationStack.Children.Add(CreateHeaderLabel(Translate("Niederschlag")));
            precipitationStack.Children.Add(CreateUnitLabel(new Span { Text = Translate("(mm)") }));
            contentStack.Children.Add(precipitationStack);
            contentStack.Children.Add(CreateChart("PaintPrecipitationCommand"));

            // Mean wind
            var windStack = new StackLayout
            {
                Margin = new Thickness(0, 50, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            windStack.Children.Add(CreateHeaderLabel(Translate("Mittelwind")));
            var windUnitSpan = new Span();
            windUnitSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.WindSpeedHead", source: this));
            windStack.Children.Add(CreateUnitLabel(windUnitSpan));
            contentStack.Children.Add(windStack);
            contentStack.Children.Add(CreateChart("PaintWindCommand"));

            // Wind gusts
            var gustStack = new StackLayout
            {
                Margin = new Thickness(0, 50, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            gustStack.Children.Add(CreateHeaderLabel(Translate("Windböen")));
            var gustUnitSpan = new Span();
            gustUnitSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.WindGustsHead", source: this));
            gustStack.Children.Add(CreateUnitLabel(gustUnitSpan));
            contentStack.Children.Add(gustStack);
            contentStack.Children.Add(CreateChart("PaintGustCommand"));

            // Air pressure
            var pressureStack = new StackLayout
            {
                Margin = new Thickness(0, 50, 0, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            pressureStack.Children.Add(CreateHeaderLabel(Translate("Luftdruck")));
            pressureStack.Children.Add(CreateUnitLabel(new Span { Text = Translate("(hPa)") }));
            contentStack.Children.Add(pressureStack);
            contentStack.Children.Add(CreateChart("PaintPressureCommand"));

            // Banner
            var stoerer = new Stoerer
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            stoerer.SetBinding(MR.Gestures.Grid.DownCommandProperty, "StoererDownCommand");
            // TryGetValue also searches the merged theme dictionaries, which the indexer does not.
            Application.Current.Resources.TryGetValue("InvertBooleanConverter", out var invertBoolean);
            stoerer.SetBinding(VisualElement.IsVisibleProperty, new Binding("Settings.WelvaZo",
                converter: (IValueConverter)invertBoolean));
            stoerer.SetBinding(MR.Gestures.Grid.TappedCommandProperty, "StoererTabbedCommand");
            stoerer.SetBinding(MR.Gestures.Grid.UpCommandProperty, "StoererUpCommand");
            contentStack.Children.Add(stoerer);

            scrollView.Content = contentStack;
            refreshView.Content = scrollView;
            rootGrid.Children.Add(refreshView);

            // Loading overlay
            var busyOverlay = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.6,
                VerticalOptions = LayoutOptions.Start
            };
            busyOverlay.SetDynamicResource(VisualElement.BackgroundColorProperty, "ActivityIndicatorBackgroundColor");
            busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsDataRefreshing");

            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsDataRefreshing");
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsDataRefreshing");
            busyOverlay.Children.Add(activityIndicator);
            rootGrid.Children.Add(busyOverlay);

            Content = rootGrid;
        }

        private static string Translate(string text)
        {
            // Runs the localization markup extension outside XAML, passing a null service provider
            // and casting the result to string.
            return (string)new TranslateExtension { Text = text }.ProvideValue(null);
        }

        private static Label CreateHeaderLabel(string text)
        {
            return new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text
            };
        }

        private static Label CreateUnitLabel(Span span)
        {
            var formattedText = new FormattedString();
            formattedText.Spans.Add(span);
            // Wrapping the span in a formatted string lets a bound span, as for the wind units,
            // work the same as fixed text.
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                FormattedText = formattedText
            };
        }

        private static MR.Gestures.StackLayout CreateChart(string paintCommandPath)
        {
            var chartContainer = new MR.Gestures.StackLayout();
            // Tapping anywhere on a chart runs the same settings command as the toolbar item.
            chartContainer.SetBinding(MR.Gestures.StackLayout.TappedCommandProperty, "SettingsTappedCommand");

            var canvas = new BindableSkCanvasView
            {
                HeightRequest = 180,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Every chart binds the same forecast data, so only the paint command decides what a
            // chart draws.
            canvas.SetBinding(BindableSkCanvasView.DataProperty, "XlForecast");

            var paintBehavior = new PaintSurfaceCommandBehavior();
            // The path resolves against the inherited binding context; for example, the mean wind
            // chart uses PaintWindCommand.
            paintBehavior.SetBinding(PaintSurfaceCommandBehavior.CommandProperty, paintCommandPath);
            canvas.Behaviors.Add(paintBehavior);

            chartContainer.Children.Add(canvas);
            return chartContainer;
        }
    }
}
