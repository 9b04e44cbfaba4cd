// Stand-in for Windows Media Player's COM library (WMPLib), with only the members the app
// calls. It hands on to WPF's own System.Windows.Media.MediaPlayer.
using System;
using System.IO;
using System.Windows.Media;

namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        private readonly MediaPlayer player = new MediaPlayer();
        public readonly Settings settings;
        public readonly Controls controls;

        public WindowsMediaPlayer()
        {
            settings = new Settings(player);
            controls = new Controls(player);
            player.MediaEnded += (sender, e) =>
            {
                if (settings.loop)
                {
                    player.Position = TimeSpan.Zero;
                    player.Play();
                }
            };
        }

        /// <summary>
        /// Opens the file; a relative path is taken from the current folder.
        /// </summary>
        public string URL
        {
            set { player.Open(new Uri(Path.GetFullPath(value))); }
        }

        public class Settings
        {
            private readonly MediaPlayer player;
            internal bool loop;

            internal Settings(MediaPlayer player) { this.player = player; }

            public void setMode(string mode, bool value)
            {
                if (mode == "loop")
                {
                    loop = value;
                }
            }

            /// <summary>
            /// 0 to 100, as WMP takes it.
            /// </summary>
            public int volume
            {
                set { player.Volume = value / 100.0; }
            }
        }

        public class Controls
        {
            private readonly MediaPlayer player;

            internal Controls(MediaPlayer player) { this.player = player; }

            public void play() { player.Play(); }

            public void stop() { player.Stop(); }
        }
    }
}
