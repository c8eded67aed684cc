// Stands in for Xamarin.CommunityToolkit's CornerRadiusEffect: the element keeps its corner radius; rounding the drawn corners is the renderer's, which this machine lacks.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusProperty, value);
    }
}
