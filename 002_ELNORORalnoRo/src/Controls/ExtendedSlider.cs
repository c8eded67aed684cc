/*
 * Snaps the slider by rewriting Value inside its own ValueChanged handler.
 */
using System;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Controls
{
    /// <summary>
    /// A slider whose value snaps to multiples of StepValue.
    /// </summary>
    public class ExtendedSlider : Slider
    {
        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue),
                                                                                            typeof(double),
                                                                                            typeof(ExtendedSlider),
                                                                                            1.0);

        public double StepValue
        {
            get => (double) GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public ExtendedSlider()
        {
            // The rewrite raises ValueChanged once more, but the snapped value rounds to itself,
            // so it stops there. Math.Round rounds halves to even: with StepValue 0.5, 1.3 gives
            // 2.6, rounds to 3, so 1.5; 1.25 gives 2.5, rounds to 2, so 1.0.
            ValueChanged += (sender, args) => Value = Math.Round(args.NewValue / StepValue) * StepValue;
        }
    }
}
