/*
 * Runs a map video page. Init reads a MapVideo from navigation, sets the title and URL, and on
 * Android builds a LibVLC instance and a MediaPlayer for that URL with hardware decoding. The view
 * binds to LibVLC and MediaPlayer. Appearing starts playback and rebuilds the player if
 * disappearing released it. Disappearing clears both properties, stops the player and disposes
 * both. On other platforms no player is made, and only Fullscreen, Title and VideoUrl change.
 */
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models.Maps;
using FreshMvvm;
using LibVLCSharp.Shared;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.Maps
{
    public class VideoPageModel : BasePageModel
    {
        private string _videoUrl;
        private bool _fullscreen;
        /// <summary>
        /// Stays null when initData is not a MapVideo, and the legend command then passes null on.
        /// </summary>
        private MapVideo _mapVideo;

        private ICommand _showLegendTappedCommand;

        public string VideoUrl
        {
            get => _videoUrl;
            set
            {
                // The static string.Equals accepts nulls, so setting null over null raises no
                // change notification.
                if (string.Equals(_videoUrl, value))
                    return;
                _videoUrl = value;
                RaisePropertyChanged(nameof(VideoUrl));
            }
        }

        public bool Fullscreen
        {
            get => _fullscreen;
            set
            {
                if (_fullscreen == value)
                    return;
                _fullscreen = value;
                RaisePropertyChanged(nameof(Fullscreen));
            }
        }

        /// <summary>
        /// The command is built on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand ShowLegendTappedCommand => _showLegendTappedCommand ??= new Command(async () =>
            await CoreMethods.PushPageModel<MapLegendPageModel>(_mapVideo));

        public VideoPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {

        }

        
        private LibVLC _libVLC;
        public LibVLC LibVLC
        {
            get => _libVLC;
            private set
            {
                if (_libVLC == value)
                    return;
                _libVLC = value;

                RaisePropertyChanged(nameof(LibVLC));
            }
        }

        private MediaPlayer _mediaPlayer;
        public MediaPlayer MediaPlayer
        {
            get => _mediaPlayer;
            private set
            {
                if (Equals(_mediaPlayer, value))
                    return;

                _mediaPlayer = value;

                RaisePropertyChanged(nameof(MediaPlayer));
            }
        }

        private void Initialize(string videoUrl)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Runs on every call, both from Init and on each reappearance after a release.
                Core.Initialize();
                LibVLC = new LibVLC();

                // new Uri throws if VideoUrl is null or not an absolute URI, for example when Init
                // got no MapVideo.
                var media = new Media(LibVLC, new Uri(videoUrl));

                MediaPlayer = new MediaPlayer(media)
                {
                    EnableHardwareDecoding = true
                };
                // The player keeps its own reference to the media.
                media.Dispose();
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (Device.RuntimePlatform == Device.Android)
            {
                // MediaPlayer only exists on Android, where Init creates it and appearing again
                // creates it anew after ViewIsDisappearing released it, so the same platform
                // check guards Play.
                if (MediaPlayer == null)
                    Initialize(VideoUrl);
                MediaPlayer.Play();
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // The view lets go of the player before it is stopped and released with LibVLC.
                var mediaPlayer = MediaPlayer;
                var libVLC = LibVLC;
                MediaPlayer = null;
                LibVLC = null;
                mediaPlayer.Stop();
                mediaPlayer.Dispose();
                libVLC.Dispose();
            }
            base.ViewIsDisappearing(sender, e);
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Fullscreen is true only on Android, the one platform that gets a player.
            Fullscreen = Device.RuntimePlatform == Device.Android;
            // Default title, kept when initData carries no MapVideo.
            Title = "Video";

            if (initData is MapVideo mapVideo)
            {
                _mapVideo = mapVideo;
                Title = _mapVideo.MapType.Name;
                VideoUrl = _mapVideo.Url;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                // Because the player is built here, the first ViewIsAppearing finds MediaPlayer
                // set and only calls Play.
                Initialize(VideoUrl);
            }
        }
    }
}
