// Stands in for LibVLCSharp.Forms' MediaPlayerElement: a plain view holding LibVLC and the player, showing its playback controls.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class MediaPlayerElement : ContentView
    {
        public static readonly BindableProperty LibVLCProperty = BindableProperty.Create(nameof(LibVLC), typeof(LibVLC), typeof(MediaPlayerElement));

        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(MediaPlayerElement),
            propertyChanged: (element, oldPlayer, newPlayer) => ((MediaPlayerElement)element).HandOnPlayer());

        public LibVLC LibVLC
        {
            get => (LibVLC)GetValue(LibVLCProperty);
            set => SetValue(LibVLCProperty, value);
        }

        public MediaPlayer MediaPlayer
        {
            get => (MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }

        public bool EnableRendererDiscovery { get; set; }

        /// <summary>
        /// Shown as the element's content; they get the element's player.
        /// </summary>
        public PlaybackControls PlaybackControls
        {
            get => (PlaybackControls)Content;
            set
            {
                Content = value;
                HandOnPlayer();
            }
        }

        private void HandOnPlayer()
        {
            if (PlaybackControls != null)
                PlaybackControls.MediaPlayer = MediaPlayer;
        }
    }
}
