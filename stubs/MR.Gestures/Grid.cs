// Stands in for MR.Gestures.Grid: a Xamarin.Forms Grid with press, release and tap commands and events; Tap() does what a finger's tap does.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MR.Gestures
{
    /// <summary>
    /// A Xamarin.Forms Grid with press, release and tap commands and Down and Up events, which fire
    /// only when code calls Tap, unlike MR.Gestures, where touches raise them.
    /// </summary>
    public class Grid : Xamarin.Forms.Grid
    {
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(Grid));
        public static readonly BindableProperty TappedCommandParameterProperty = BindableProperty.Create(nameof(TappedCommandParameter), typeof(object), typeof(Grid));
        public static readonly BindableProperty DownCommandProperty = BindableProperty.Create(nameof(DownCommand), typeof(ICommand), typeof(Grid));
        public static readonly BindableProperty UpCommandProperty = BindableProperty.Create(nameof(UpCommand), typeof(ICommand), typeof(Grid));

        public event EventHandler<DownUpEventArgs> Down;

        public event EventHandler<DownUpEventArgs> Up;

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public object TappedCommandParameter
        {
            get => GetValue(TappedCommandParameterProperty);
            set => SetValue(TappedCommandParameterProperty, value);
        }

        public ICommand DownCommand
        {
            get => (ICommand)GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        public ICommand UpCommand
        {
            get => (ICommand)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        public void Tap() => Gesture.Tap(this, Down, Up, DownCommand, UpCommand, TappedCommand, TappedCommandParameter);
    }
}
