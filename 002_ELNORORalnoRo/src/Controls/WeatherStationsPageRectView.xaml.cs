/*
 * Wraps one station in a tappable view: StationListArea becomes the binding context of the XAML
 * content, and a tap gesture runs ListingTapCommand with that same object.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ELNORO.RalnoRo.Controls
{
	/// <summary>
	/// One station of the stations page; a tap hands the station to ListingTapCommand.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WeatherStationsPageRectView : ContentView
	{
		public static readonly BindableProperty StationListAreaProperty = BindableProperty.Create(nameof(StationListArea),
			typeof(object), typeof(WeatherStationsPageRectView),
			propertyChanged: (bindable, oldValue, newValue) => ((WeatherStationsPageRectView)bindable).Content.BindingContext = newValue);

		public static readonly BindableProperty ListingTapCommandProperty = BindableProperty.Create(nameof(ListingTapCommand),
			typeof(ICommand), typeof(WeatherStationsPageRectView));

		public object StationListArea
		{
			get => GetValue(StationListAreaProperty);
			set => SetValue(StationListAreaProperty, value);
		}

		public ICommand ListingTapCommand
		{
			get => (ICommand)GetValue(ListingTapCommandProperty);
			set => SetValue(ListingTapCommandProperty, value);
		}

		public WeatherStationsPageRectView()
		{
			InitializeComponent();
			var tap = new TapGestureRecognizer();
			// Both bindings use this view as their source, so they read its properties rather than
			// the recognizer's context and follow later changes of either.
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(ListingTapCommand), source: this));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(StationListArea), source: this));
			GestureRecognizers.Add(tap);
		}
	}
}
