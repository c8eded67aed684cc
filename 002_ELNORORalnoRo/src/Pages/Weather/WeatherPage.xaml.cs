/*
 * Builds the weather page and turns each entry bound into DayList into a tappable day summary
 * built entirely in code. The constructor loads the XAML and then installs the template that
 * CreateDayTemplate returns. For every day item, that template builds a fresh view tree: a header
 * strip with the day name, date and sunshine duration, and below it a row with the weather icon,
 * the maximum and minimum temperatures, and the precipitation and wind details. All text and
 * images bind to properties of the day item. A tap runs a command taken from the page's own
 * BindingContext, while press and release switch the item between the Selected and Normal visual
 * states for highlighting. Colors and styles come from application resources by key.
 */
using CarouselView.FormsPlugin.Abstractions;
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Styles;
using MR.Gestures;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;
using StackLayout = Xamarin.Forms.StackLayout;

namespace ELNORO.RalnoRo.Pages.Weather
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeatherPage : BasePage
    {

        public WeatherPage() : base()
        {
            // Must run before the template is attached, because DayList is created by the XAML
            // load; until then the field is not set.
            InitializeComponent();
            // Items in DayList's ItemsSource are rendered through this template, so each item gets
            // its own tree and its own BindingContext, which is the day object.
            BindableLayout.SetItemTemplate(DayList, CreateDayTemplate());
        }

        /// <summary>
        /// Raised by the gesture layout when a finger goes down on a day item; it puts the item
        /// into the Selected state so the highlight shows while the item is held.
        /// </summary>
        private void Element_OnDown(object sender, DownUpEventArgs e)
        {
            // Only visual elements can take visual states, so any other sender is ignored.
            if (sender is VisualElement element)
            {
                VisualStateManager.GoToState(element, "Selected");
            }
        }

        /// <summary>
        /// Counterpart of Element_OnDown that returns the item to Normal on release, so the
        /// highlight lasts only while the press lasts.
        /// </summary>
        private void Element_OnUp(object sender, DownUpEventArgs e)
        {
            if (sender is VisualElement element)
            {
                VisualStateManager.GoToState(element, "Normal");
            }
        }

        /// <summary>
        /// Returns a template whose factory lambda runs once per day item, so every handler
        /// subscription and binding below is created anew for each item rather than shared.
        /// </summary>
        private DataTemplate CreateDayTemplate()
        {
            return new DataTemplate(() =>
            {
                // The gesture-enabled StackLayout is the item root because it supplies the
                // TappedCommand properties and the Down/Up events used below; the plain
                // Xamarin.Forms StackLayout has none of these.
                var root = new MR.Gestures.StackLayout
                {
                    Margin = 0,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Gives each generated item its own name scope instead of sharing the page's
                // scope.
                Xamarin.Forms.Internals.NameScope.SetNameScope(root, new Xamarin.Forms.Internals.NameScope());

                // The item's BindingContext is the day object, so the command cannot be reached
                // from it; the binding instead reads DayForecastTabbedCommand from the
                // BindingContext of the element found by the name Page in the page's name scope.
                root.SetBinding(MR.Gestures.StackLayout.TappedCommandProperty, new Binding("BindingContext.DayForecastTabbedCommand", source: FindByName("Page")));
                // The command parameter uses the item's own context, so a tap passes that day's
                // Date to the page-level command.
                root.SetBinding(MR.Gestures.StackLayout.TappedCommandParameterProperty, "Date");

                var CommonStates = new VisualStateGroup() { Name = "CommonStates" };
                var Normal = new VisualState { Name = "Normal" };
                var setter = new Setter() { Property = StackLayout.BackgroundColorProperty };
                setter.Value = "Transparent";
                // The Normal state sets the background back to transparent, which removes the
                // highlight when Element_OnUp fires.
                setter.Value = Color.Transparent;
                Normal.Setters.Add(setter);
                CommonStates.States.Add(Normal);
                var Selected = new VisualState { Name = "Selected" };
                var selectedSetter = new Setter() { Property = StackLayout.BackgroundColorProperty };
                // A dynamic resource reference lets the highlight color follow whatever
                // SelectedDayItemColor holds in the current resources, instead of a color fixed
                // when the template runs.
                selectedSetter.Value = new Xamarin.Forms.Internals.DynamicResource("SelectedDayItemColor");
                Selected.Setters.Add(selectedSetter);
                CommonStates.States.Add(Selected);
                // The state names here must match the strings passed to GoToState in
                // Element_OnDown and Element_OnUp, or pressing changes nothing.
                VisualStateManager.GetVisualStateGroups(root).Add(CommonStates);

                // Down and Up only drive the highlight; the tap action comes from TappedCommand,
                // so these two handlers and the command work independently.
                root.Down += Element_OnDown;
                root.Up += Element_OnUp;

                // Layout: row 0 holds the header across all columns; row 1 holds the weather icon,
                // the temperatures and the details.
                var rootGrid = new Grid()
                {
                    Padding = 0,
                    BackgroundColor = Color.Transparent,
                    ColumnSpacing = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };

                rootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                rootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                // The first two columns share the leftover width equally after the third,
                // auto-sized details column has taken what it needs.
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                // Header strip of the item; the bottom margin of 10 separates it from the forecast
                // row.
                var datum = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(20, 4),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Margin = new Thickness(0, 0, 0, 10),
                    VerticalOptions = LayoutOptions.Center
                };
                // Bound as a dynamic resource so the header color updates if the resource changes
                // while the item is shown.
                datum.SetDynamicResource(VisualElement.BackgroundColorProperty, "GroupHeaderBackgroundColor");

                var dayLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                dayLabel.SetBinding(Label.TextProperty, "DayName");

                var dayNameSpan = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Span))
                };
                dayNameSpan.SetBinding(Span.TextProperty, "DayName");

                var dateSpan = new Span
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Span))
                };
                dateSpan.SetBinding(Span.TextProperty, "DateOutput");

                // The formatted text shows the bold DayName, a literal comma and space, then
                // DateOutput, each span bound against the same day item.
                dayLabel.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        dayNameSpan,
                        new Span
                        {
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Span)),
                            Text = ", "
                        },
                        dateSpan
                    }
                };
                datum.Children.Add(dayLabel);

                var sunGroup = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    Spacing = 3,
                    VerticalOptions = LayoutOptions.Center
                };
                // The sun group and its icon use the same header color so they blend into the
                // strip around them.
                sunGroup.SetDynamicResource(VisualElement.BackgroundColorProperty, "GroupHeaderBackgroundColor");

                var sunImage = new Image
                {
                    HeightRequest = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = "sonnenschein_dauer.png",
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 14
                };
                sunImage.SetDynamicResource(VisualElement.BackgroundColorProperty, "GroupHeaderBackgroundColor");
                sunGroup.Children.Add(sunImage);

                var sunLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Center
                };
                // The converter hides the sunshine label when its text is empty, so no blank gap
                // follows the sun icon. TryGetValue also searches the merged theme dictionaries.
                Application.Current.Resources.TryGetValue("StringToBoolConverter", out var stringToBool);
                sunLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllDay.SunText", converter: (IValueConverter)stringToBool));
                // Text and visibility read the same AllDay.SunText path, so the label appears
                // exactly when that converter reports usable text.
                sunLabel.SetBinding(Label.TextProperty, "AllDay.SunText");
                sunGroup.Children.Add(sunLabel);

                datum.Children.Add(sunGroup);
                rootGrid.Children.Add(datum, 0, 0);
                // The header spans all three columns so it runs across the full width above the
                // forecast row.
                Grid.SetColumnSpan(datum, 3);

                // Column 0: weather symbol above its description, both bound to the day's AllDay
                // values.
                var mainCellhoch = new StackLayout
                {
                    Margin = new Thickness(5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // TranslationY moves the icon up by 5 only when drawing; layout still reserves the
                // original position, so neighbors do not shift.
                var statusImage = new Image
                {
                    Margin = 4,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    TranslationY = -5,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 60
                };
                statusImage.SetBinding(Image.SourceProperty, "AllDay.StatusSymbol");
                mainCellhoch.Children.Add(statusImage);

                // Shifted up by 6, one more than the icon, so the caption tucks closer under the
                // image.
                var statusLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TranslationY = -6,
                    VerticalOptions = LayoutOptions.End
                };
                statusLabel.SetBinding(Label.TextProperty, "AllDay.StatusText");
                mainCellhoch.Children.Add(statusLabel);

                rootGrid.Children.Add(mainCellhoch, 0, 1);

                // Column 1: the maximum temperature sits above the minimum, with a spacing of 10
                // between the two rows.
                var mainCell = new StackLayout
                {
                    Margin = new Thickness(5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.Center
                };

                var maxTempLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                maxTempLabel.SetBinding(Label.TextProperty, "AllDay.MaxTempUnit");

                // Each temperature row puts a 7×7 arrow image in front of its label; the
                // EndAndExpand and StartAndExpand options push the two rows toward each other in
                // the middle of the cell.
                mainCell.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Children =
                    {
                        new Image
                        {
                            BackgroundColor = Color.Transparent,
                            HeightRequest = 7,
                            HorizontalOptions = LayoutOptions.Start,
                            Source = "pfeil_max.png",
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 7
                        },
                        maxTempLabel
                    }
                });

                var minTempLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                minTempLabel.SetBinding(Label.TextProperty, "AllDay.MinTempUnit");

                mainCell.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        new Image
                        {
                            BackgroundColor = Color.Transparent,
                            HeightRequest = 7,
                            HorizontalOptions = LayoutOptions.Start,
                            Source = "pfeil_min.png",
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 7
                        },
                        minTempLabel
                    }
                });

                rootGrid.Children.Add(mainCell, 1, 1);

                // Column 2: the right margin of 20 matches the header's horizontal padding, so the
                // right edge of the details lines up with the header text.
                var detailsStack = new StackLayout
                {
                    Margin = new Thickness(5, 0, 20, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };

                // Inner grid: rows 0 and 1 hold the precipitation texts, row 2 is a fixed 5-unit
                // gap, and row 3 holds the wind; both columns size to their content.
                var mainCellauto = new Grid
                {
                    Margin = 0,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                mainCellauto.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                mainCellauto.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                // A fixed-height row keeps a 5-unit gap between precipitation and wind, whatever
                // the text sizes.
                mainCellauto.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
                mainCellauto.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                mainCellauto.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                mainCellauto.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                var rainImage = new Image
                {
                    Margin = 4,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 18,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = "niederschlagsmenge.png",
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 18
                };
                mainCellauto.Children.Add(rainImage, 0, 0);
                // The rain icon spans rows 0 and 1 so that one icon sits beside both the
                // probability line and the amount line.
                Grid.SetRowSpan(rainImage, 2);

                var popLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                popLabel.SetBinding(Label.TextProperty, "AllDay.Precipitation.PoPText");
                mainCellauto.Children.Add(popLabel, 1, 0);

                var amountLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, 3),
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                // The bottom margin of 3 adds a little room above the spacer row.
                amountLabel.SetBinding(Label.TextProperty, "AllDay.Precipitation.AmountText");
                mainCellauto.Children.Add(amountLabel, 1, 1);

                var windImage = new Image
                {
                    Margin = 3,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 20
                };
                // Unlike the fixed rain icon, the wind icon comes from the day item, so it can
                // differ from one item to the next.
                windImage.SetBinding(Image.SourceProperty, "AllDay.WindSymbol");
                mainCellauto.Children.Add(windImage, 0, 3);

                var windLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Center
                };
                windLabel.SetBinding(Label.TextProperty, "AllDay.WindSpeed");
                mainCellauto.Children.Add(windLabel, 1, 3);

                detailsStack.Children.Add(mainCellauto);
                // Placing the details in the auto-width column lets the two star columns divide
                // only the width that remains.
                rootGrid.Children.Add(detailsStack, 2, 1);

                // The grid is added to the gesture root, so the whole grid surface is tappable and
                // gets highlighted.
                root.Children.Add(rootGrid);

                // The separator's look comes from the Separator style in the application
                // resources.
                Application.Current.Resources.TryGetValue("Separator", out var separatorStyle);
                // A one-unit line with a top margin of 10 closes each day item; because it is a
                // child of the root, it is part of the tap area too.
                var Seperator = new BoxView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 1,
                    Margin = new Thickness(0, 10, 0, 0),
                    Style = (Style)separatorStyle
                };
                root.Children.Add(Seperator);
                // The factory returns the root itself, and the layout uses it as the item view.
                return root;
            });
        }
    }
}
