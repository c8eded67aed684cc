// Stands in for the Android platform (Mono.Android): colours, paints and shapes that native views would draw with.
namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public int ToArgb() => _argb;
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }

        public Style CurrentStyle { get; private set; }

        public void SetStyle(Style style) => CurrentStyle = style;

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Stroke = new Style();
        }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            public static readonly Mode SrcIn = new Mode();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class ShapeDrawable : Drawable
    {
        /// <summary>
        /// The shape is ignored here, while Android's ShapeDrawable keeps it and draws it.
        /// </summary>
        public ShapeDrawable(Shapes.Shape shape)
        {
        }

        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object
    {
    }

    public class RectShape : Shape
    {
    }
}
