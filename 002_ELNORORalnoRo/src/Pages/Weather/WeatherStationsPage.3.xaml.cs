using ELNORO.RalnoRo.Controls.Extensions;
using ELNORO.RalnoRo.Data;
using ELNORO.RalnoRo.DT;
using ELNORO.RalnoRo.L10n;
using ELNORO.WeatherDataProvider.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeatherStationsPage : BasePage
	{
		public WeatherStationsPage()
		{
			InitializeComponent();
		}

		private DataTemplate CreateStationTemplate()
		{
			// The factory is invoked once per list item, so every station gets its own freshly
			// built view tree and nothing is shared between entries.
			return new DataTemplate(CreateStationView);
		}

		private View CreateStationView()
		{
			var layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start
			};

			var nameLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)) };
			nameLabel.SetBinding(Label.TextProperty, "Name");
			layout.Children.Add(nameLabel);

			// The caption text is a translation key, so the visible wording depends on the current
			// language resources.
			layout.Children.Add(CreateCaptionLabel(NamedSize.Micro, "Entfernung:", "DistText"));

			var measureTimeSpan = new Span();
			measureTimeSpan.SetBinding(Span.TextProperty, "MeasureTime");
			var measureTimeLabel = new Label
			{
				Margin = new Thickness(0, 0, 0, 10),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalTextAlignment = TextAlignment.Start,
				FormattedText = new FormattedString { Spans = { measureTimeSpan } }
			};
			layout.Children.Add(measureTimeLabel);

			var mainGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 10,
				VerticalOptions = LayoutOptions.Start
			};
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// Three equal star columns split the width into thirds, so the 80-point temperature
			// text is limited to one third of the width.
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var statusImage = new Image
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			statusImage.SetBinding(Image.SourceProperty, "StatusSymbol");
			Grid.SetRow(statusImage, 0);
			Grid.SetColumn(statusImage, 0);
			mainGrid.Children.Add(statusImage);

			var descriptionLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// The dotted path binds through the item's WeatherSymbol object rather than to a
			// property on the item itself.
			descriptionLabel.SetBinding(Label.TextProperty, "WeatherSymbol.Description");
			Grid.SetRow(descriptionLabel, 1);
			Grid.SetColumn(descriptionLabel, 0);
			mainGrid.Children.Add(descriptionLabel);

			var temperatureLabel = new Label
			{
				FontSize = 80,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Start
			};
			temperatureLabel.SetBinding(Label.TextProperty, "TempText");
			Grid.SetRow(temperatureLabel, 0);
			Grid.SetColumn(temperatureLabel, 1);
			mainGrid.Children.Add(temperatureLabel);

			var detailGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start
			};
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			// The detail block occupies column 2 across both rows, while column 0 stacks the
			// status image over its description and column 1 holds only the temperature in row 0.
			Grid.SetRow(detailGrid, 0);
			Grid.SetRowSpan(detailGrid, 2);
			Grid.SetColumn(detailGrid, 2);

			var windLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Start
			};
			// Setting no column leaves the wind row in column 0, the only column the detail grid
			// has.
			Grid.SetRow(windLayout, 0);

			windLayout.Children.Add(CreateCaptionLabel(NamedSize.Small, "Wind:", "Wind.WindSpeedText"));

			var windImage = new Image
			{
				Margin = new Thickness(8, 3),
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.Start,
				TranslationY = -8,
				WidthRequest = 30
			};
			windImage.SetBinding(Image.SourceProperty, "Wind.WindSymbol");
			windLayout.Children.Add(windImage);

			var windDirectionSpan = new Span();
			windDirectionSpan.SetBinding(Span.TextProperty, "Wind.WindDirectionText");
			var windDirectionLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FormattedText = new FormattedString { Spans = { windDirectionSpan } }
			};
			windLayout.Children.Add(windDirectionLabel);
			detailGrid.Children.Add(windLayout);

			var humidityLabel = CreateCaptionLabel(NamedSize.Small, "Rel. Feuchte:", "RelativeHumidityText");
			Grid.SetRow(humidityLabel, 1);
			detailGrid.Children.Add(humidityLabel);

			var dewLabel = CreateCaptionLabel(NamedSize.Small, "Taubildung:", "Dew.DewValueLongText");
			Grid.SetRow(dewLabel, 2);
			detailGrid.Children.Add(dewLabel);

			var precipitationLabel = CreateCaptionLabel(NamedSize.Small, "Niederschlag:", "PrecipitationText");
			Grid.SetRow(precipitationLabel, 3);
			detailGrid.Children.Add(precipitationLabel);

			mainGrid.Children.Add(detailGrid);
			layout.Children.Add(mainGrid);

			var separator = new BoxView
			{
				Style = FindStyle("Separator"),
				Margin = new Thickness(0, 15),
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.Fill
			};
			layout.Children.Add(separator);

			return layout;
		}

		/// <summary>
		/// Returns a single label with a bold, translated caption followed by a span bound to
		/// valuePath on the item's binding context, so caption and value wrap together as one text.
		/// </summary>
		private static Label CreateCaptionLabel(NamedSize fontSize, string captionKey, string valuePath)
		{
			var captionSpan = new Span
			{
				FontAttributes = FontAttributes.Bold,
				Text = Translate(captionKey)
			};
			var valueSpan = new Span();
			valueSpan.SetBinding(Span.TextProperty, valuePath);

			return new Label
			{
				FontSize = Device.GetNamedSize(fontSize, typeof(Label)),
				FormattedText = new FormattedString { Spans = { captionSpan, valueSpan } }
			};
		}

		private static string Translate(string key)
		{
			// ProvideValue receives a null service provider, so the extension has to resolve the
			// text from its key alone, outside of XAML.
			return (string)new TranslateExtension { Text = key }.ProvideValue(null);
		}

		/// <summary>
		/// Page resources take precedence over application resources; a key found in neither makes
		/// the application indexer throw rather than return null.
		/// </summary>
		private Style FindStyle(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Style)value;
			return (Style)Application.Current.Resources[key];
		}
	}
}
