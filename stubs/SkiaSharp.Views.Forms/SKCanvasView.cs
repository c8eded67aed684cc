// Stands in for SkiaSharp.Views.Forms' SKCanvasView: invalidating paints, on the next turn of the UI thread, into a raster surface of the view's size in pixels.
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        private static int _paintCount;
        private bool _paintPending;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints on the next turn of the UI thread, as a frame would: the laid-out size, else the
        /// requested size, else a phone's, times the screen density. With the environment variable
        /// SKCANVAS_DIR set, each paint is saved there as a PNG.
        /// </summary>
        public void InvalidateSurface()
        {
            if (_paintPending)
                return;
            _paintPending = true;
            Device.BeginInvokeOnMainThread(Paint);
        }

        private void Paint()
        {
            _paintPending = false;
            var info = new SKImageInfo(Pixels(Width, WidthRequest, 360), Pixels(Height, HeightRequest, 640));
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                var dir = Environment.GetEnvironmentVariable("SKCANVAS_DIR");
                if (string.IsNullOrEmpty(dir))
                    return;
                Directory.CreateDirectory(dir);
                var name = $"{AutomationId ?? ClassId ?? "canvas"}-{Interlocked.Increment(ref _paintCount):D4}.png";
                using (var image = surface.Snapshot())
                using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(Path.Combine(dir, name)))
                    png.SaveTo(file);
            }
        }

        // Being shown paints, as on the phone.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                InvalidateSurface();
        }

        private static int Pixels(double laidOut, double requested, int phone)
            => (int)Math.Ceiling((laidOut > 0 ? laidOut : requested > 0 ? requested : phone) * Device.Info.ScalingFactor);
    }
}
