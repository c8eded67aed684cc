// Stands in for LibVLCSharp.Forms' PlaybackControls: a plain templated view with the properties its control template binds.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class PlaybackControls : TemplatedView
    {
        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(PlaybackControls));

        public MediaPlayer MediaPlayer
        {
            get => (MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }

        /// <summary>
        /// These are plain properties in this stub, unlike LibVLCSharp.Forms, where they are
        /// bindable properties, so a data binding cannot target them here.
        /// </summary>
        public bool IsAspectRatioButtonVisible { get; set; } = true;

        public bool ShowAndHideAutomatically { get; set; } = true;

        public bool IsSeekBarVisible { get; set; } = true;

        public string ErrorMessage { get; set; }

        /// <summary>
        /// From 0 to 1 while the player buffers.
        /// </summary>
        public float BufferingProgress { get; set; }

        public View ButtonBarStartArea { get; set; }

        public View ButtonBarEndArea { get; set; }

        public Style MessageStyle { get; set; }

        public Style BufferingProgressBarStyle { get; set; }

        public Style ControlsPanelStyle { get; set; }

        public Style ElapsedTimeLabelStyle { get; set; }

        public Style RemainingTimeLabelStyle { get; set; }

        public Style SeekBarStyle { get; set; }

        public Style ButtonBarStyle { get; set; }

        public Style AudioTracksSelectionButtonStyle { get; set; }

        public Style ClosedCaptionsSelectionButtonStyle { get; set; }

        public Style RewindButtonStyle { get; set; }

        public Style PlayPauseButtonStyle { get; set; }

        public Style StopButtonStyle { get; set; }

        public Style SeekButtonStyle { get; set; }

        public Style AspectRatioButtonStyle { get; set; }

        public Style CastButtonStyle { get; set; }
    }
}
