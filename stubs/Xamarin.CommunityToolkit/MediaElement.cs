// Stands in for Xamarin.CommunityToolkit's MediaElement: a player view keeping its source and settings; playing is the renderer's, which this machine lacks.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement));

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect { get; set; }

        public bool AutoPlay { get; set; }

        public bool IsLooping { get; set; }

        public bool KeepScreenOn { get; set; }

        public bool ShowsPlaybackControls { get; set; }
    }

    public class MediaSource
    {
        public Uri Uri { get; private set; }

        public static implicit operator MediaSource(string source) => new MediaSource { Uri = new Uri(source) };
    }
}
