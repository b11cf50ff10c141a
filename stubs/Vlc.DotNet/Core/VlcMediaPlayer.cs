// Stand-in for Vlc.DotNet.Core (the VLC player), not served here: a plain stand-in (renderer) that decodes nothing.
// It keeps the player's state (the media set, playing/paused/stopped, time, volume) and raises the events for it.
using System;
using System.IO;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayer
    {
        private long time;

        public VlcMediaPlayer()
        {
            State = MediaStates.Stopped;
            Audio = new AudioManagement(this);
        }

        public event EventHandler<VlcMediaPlayerMediaChangedEventArgs> MediaChanged;

        public event EventHandler<VlcMediaPlayerTimeChangedEventArgs> TimeChanged;

        public event EventHandler<VlcMediaPlayerPlayingEventArgs> Playing;

        public event EventHandler<VlcMediaPlayerStoppedEventArgs> Stopped;

        public event EventHandler<VlcMediaPlayerAudioVolumeEventArgs> AudioVolume;

        /// <summary>
        /// The media (path or address) last given to Play.
        /// </summary>
        public string Media { get; private set; }

        public MediaStates State { get; private set; }

        /// <summary>
        /// Position in milliseconds.
        /// </summary>
        public long Time
        {
            get { return time; }
            set
            {
                time = value;
                Raise(TimeChanged, new VlcMediaPlayerTimeChangedEventArgs());
            }
        }

        /// <summary>
        /// Length in milliseconds; nothing is decoded here, so it stays 0.
        /// </summary>
        public long Length
        {
            get { return 0; }
        }

        public AudioManagement Audio { get; private set; }

        public void Play(FileInfo file)
        {
            Play(file.FullName);
        }

        /// <summary>
        /// Sets the media and plays it from the start.
        /// </summary>
        public void Play(string mrl)
        {
            Media = mrl;
            Raise(MediaChanged, new VlcMediaPlayerMediaChangedEventArgs());
            Time = 0;
            State = MediaStates.Playing;
            Raise(Playing, new VlcMediaPlayerPlayingEventArgs());
        }

        /// <summary>
        /// Plays the media set before from where it was paused.
        /// </summary>
        public void Play()
        {
            if (Media != null)
            {
                State = MediaStates.Playing;
                Raise(Playing, new VlcMediaPlayerPlayingEventArgs());
            }
        }

        public void Pause()
        {
            if (State == MediaStates.Playing)
            {
                State = MediaStates.Paused;
            }
        }

        internal void Stop()
        {
            State = MediaStates.Stopped;
            Raise(Stopped, new VlcMediaPlayerStoppedEventArgs());
        }

        internal void OnAudioVolume()
        {
            Raise(AudioVolume, new VlcMediaPlayerAudioVolumeEventArgs());
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public class AudioManagement
    {
        private readonly VlcMediaPlayer player;
        private int volume = 100;

        internal AudioManagement(VlcMediaPlayer player)
        {
            this.player = player;
        }

        public int Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                player.OnAudioVolume();
            }
        }
    }

    public class VlcMediaPlayerMediaChangedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerTimeChangedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerPlayingEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerStoppedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerAudioVolumeEventArgs : EventArgs
    {
    }
}

namespace Vlc.DotNet.Core.Interops.Signatures
{
    public enum MediaStates
    {
        Playing,
        Paused,
        Stopped
    }
}
