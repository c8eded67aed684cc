// Stands in for SkiaSharp.Extended.Svg's SKSvg: Svg.Skia reads the SVG, which is then fitted to the canvas size.
using System;
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly SKSize _canvasSize;

        public SKSvg(SKSize canvasSize)
        {
            _canvasSize = canvasSize;
        }

        public SKPicture Picture { get; private set; }

        /// <summary>
        /// The picture is scaled to fit the canvas size, keeping its aspect ratio, so its CullRect
        /// is at most that size.
        /// </summary>
        public SKPicture Load(Stream stream)
        {
            using (var svg = new global::Svg.Skia.SKSvg())
            using (var recorder = new SKPictureRecorder())
            {
                var bounds = svg.Load(stream).CullRect;
                var scale = Math.Min(_canvasSize.Width / bounds.Width, _canvasSize.Height / bounds.Height);
                var canvas = recorder.BeginRecording(new SKRect(0, 0, bounds.Width * scale, bounds.Height * scale));
                canvas.Scale(scale);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.DrawPicture(svg.Picture);
                return Picture = recorder.EndRecording();
            }
        }
    }
}
