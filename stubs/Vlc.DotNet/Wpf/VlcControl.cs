// Stand-in for Vlc.DotNet.Wpf (the VLC player control), not served here: a plain stand-in (renderer)
// that shows the path of the media it plays instead of its picture.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcControl : ContentControl, IDisposable
    {
        public VlcControl()
        {
            SourceProvider = new VlcVideoSourceProvider(this);
        }

        public VlcVideoSourceProvider SourceProvider { get; private set; }

        public void Dispose()
        {
            SourceProvider.Dispose();
        }
    }

    public class VlcVideoSourceProvider : IDisposable
    {
        private readonly VlcControl control;

        internal VlcVideoSourceProvider(VlcControl control)
        {
            this.control = control;
        }

        /// <summary>
        /// Null until CreatePlayer, and again after Dispose.
        /// </summary>
        public VlcMediaPlayer MediaPlayer { get; private set; }

        /// <summary>
        /// The real player loads libvlc from libDirectory; this one needs nothing from it.
        /// </summary>
        public void CreatePlayer(DirectoryInfo libDirectory)
        {
            var player = new VlcMediaPlayer();
            player.MediaChanged += (s, e) => control.Dispatcher.BeginInvoke(new Action(() =>
            {
                control.Content = player.Media;
            }));
            MediaPlayer = player;
        }

        public void Dispose()
        {
            if (MediaPlayer != null)
            {
                MediaPlayer.Stop();
                MediaPlayer = null;
            }
        }
    }
}
