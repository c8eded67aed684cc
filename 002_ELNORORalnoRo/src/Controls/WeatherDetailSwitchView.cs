/*
 * Shows one of two assigned views, a graph or a table, chosen by the two-way bindable ShowType.
 * Changing ShowType swaps Content to the matching view. GraphView and TableView are plain
 * properties, so assigning them does not update Content by itself.
 */
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    public class WeatherDetailSwitchView : ContentView
    {
        /// <summary>
        /// Defaults to Graph. The propertyChanged callback does not run for the default value, so
        /// Content is first set only when ShowType changes.
        /// </summary>
        public static readonly BindableProperty ShowTypeProperty = BindableProperty.Create(nameof(ShowType),
                                                                                            typeof(WeatherDetailViewType),
                                                                                            typeof(WeatherDetailSwitchView),
                                                                                            WeatherDetailViewType.Graph,
                                                                                            defaultBindingMode: BindingMode.TwoWay,
                                                                                            propertyChanged: ViewChanged);

        private View graphView;
        private View tableView;

        /// <summary>
        /// Runs only when ShowType changes. If the target view is still null, the current Content
        /// stays in place; for example, switching to Table before TableView is set keeps the graph
        /// shown.
        /// </summary>
        private static void ViewChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var item = bindable as WeatherDetailSwitchView;
            if (item == null)
                return;

            // Any value outside the two cases below leaves Content unchanged.
            var value = (WeatherDetailViewType) newvalue;
            switch (value)
            {
                case WeatherDetailViewType.Graph:
                    if (item.GraphView != null)
                        item.Content = item.GraphView;
                    break;
                case WeatherDetailViewType.Table:
                    if (item.TableView != null)
                        item.Content = item.TableView;
                    break;
            }
        }

        public WeatherDetailViewType ShowType
        {
            get => (WeatherDetailViewType) GetValue(ShowTypeProperty);
            set
            {
                if (ShowType == value)
                    return;
                SetValue(ShowTypeProperty, value);
                OnPropertyChanged();
            }
        }

        public View GraphView
        {
            get => graphView;
            set
            {
                if (Equals(graphView, value)) return;
                graphView = value;
                OnPropertyChanged();
            }
        }

        public View TableView
        {
            get => tableView;
            set
            {
                if (Equals(tableView, value)) return;
                tableView = value;
                OnPropertyChanged();
            }
        }
    }
}
