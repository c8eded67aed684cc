/*
 * Turns a change of a bound value into a repaint: setting Data runs the property-changed callback,
 * which invalidates the canvas so its PaintSurface handlers draw again.
 */
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    /// <summary>
    /// A canvas that repaints whenever the data bound to Data changes, so charts follow new
    /// forecasts.
    /// </summary>
    public class BindableSkCanvasView : SKCanvasView
    {
        /// <summary>
        /// The callback runs only when the new value differs from the old one, so changing contents
        /// inside the same object leaves the chart as drawn.
        /// </summary>
        public static readonly BindableProperty DataProperty = BindableProperty.Create(nameof(Data),
                                                                                       typeof(object),
                                                                                       typeof(BindableSkCanvasView),
                                                                                       propertyChanged: (bindable, oldValue, newValue) =>
                                                                                           ((BindableSkCanvasView) bindable).InvalidateSurface());

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }
    }
}
