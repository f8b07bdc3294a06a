/*
 * Code-behind for a view with a video player whose play/pause button switches between two symbols,
 * kept in step with playback through the _playing flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.App.ApplicationModule.Views
{
    /// <summary>
    /// Interaction logic for GettingStartedView.xaml
    /// </summary>
    public partial class GettingStartedView : UserControl
    {
        public static char PlaySymbol = '▶';
        public static string PauseSymbol = "❚❚";
        public static char StopSymbol = '■';

        public GettingStartedView()
        {
            InitializeComponent();
            video.MediaEnded += new RoutedEventHandler(OnMediaEnded);
        }

        /// <summary>
        /// Records whether the video was last started; every handler resets it together with the
        /// button symbol, so the two always agree.
        /// </summary>
        bool _playing = false;

        private void OnPlayPauseClick(object sender, RoutedEventArgs e)
        {
            // Pauses only when the video is playing and can be paused; otherwise Play runs again,
            // so a video that can't pause stays playing and keeps the pause symbol.
            if (video.CanPause && _playing)
            {
                video.Pause();
                _playing = false;
                playPauseBtn.Content = PlaySymbol;
            }
            else
            {
                video.Play();
                _playing = true;
                playPauseBtn.Content = PauseSymbol;
            }
        }

        private void OnStopClick(object sender, RoutedEventArgs e)
        {
            video.Stop();
            _playing = false;
            playPauseBtn.Content = PlaySymbol;
        }

        /// <summary>
        /// When the media ends the flag is reset, so the next click takes the Play branch.
        /// </summary>
        void OnMediaEnded(object sender, RoutedEventArgs e)
        {
            _playing = false;
            playPauseBtn.Content= GettingStartedView.PlaySymbol;
        }
    }
}
