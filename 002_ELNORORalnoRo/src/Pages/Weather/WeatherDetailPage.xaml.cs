/*
 * Builds the day tabs of a weather detail page in code. After the XAML loads, each item in DayTabs
 * becomes a tappable stack that holds its date label. Tab colors follow the item's IsSelected
 * through converters found in page or application resources. The tap command and the tab width
 * come from Page's binding context.
 */
using FENRATRA.Weather.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Pages.Weather {
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class WeatherDetailPage : BasePage {
        public WeatherDetailPage() {
            InitializeComponent();
            // Must run after InitializeComponent, because DayTabs is only created when the XAML
            // loads.
            BindableLayout.SetItemTemplate(DayTabs, CreateDayTabTemplate());
        }

        private DataTemplate CreateDayTabTemplate()
        {
            return new DataTemplate(() =>
            {
                var dayLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                dayLabel.SetBinding(Label.TextProperty, new Binding("Date"));
                dayLabel.SetBinding(Label.TextColorProperty,
                    new Binding("IsSelected", converter: FindConverter("SelectedToTextColorConverter")));

                var dayTab = new MR.Gestures.StackLayout
                {
                    Padding = new Thickness(0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                dayTab.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsSelected", converter: FindConverter("SelectedToBgColorConverter")));
                // The tab's own BindingContext is the day item, so the command and width are
                // reached through Page's BindingContext instead.
                dayTab.SetBinding(MR.Gestures.StackLayout.TappedCommandProperty,
                    new Binding("BindingContext.DayChangeTabbedCommand", source: Page));
                // "." binds the day item itself, so the command receives the tapped day.
                dayTab.SetBinding(MR.Gestures.StackLayout.TappedCommandParameterProperty, new Binding("."));
                dayTab.SetBinding(VisualElement.WidthRequestProperty,
                    new Binding("BindingContext.ButtonWidth", source: Page));

                dayTab.Children.Add(dayLabel);
                return dayTab;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources are checked first. A page entry that is not an IValueConverter yields
            // null and never falls through to the application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as IValueConverter;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as IValueConverter;
            }

            // A null converter makes the binding pass the raw IsSelected value.
            return null;
        }
    }
}
