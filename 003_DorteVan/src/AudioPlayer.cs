using SeldaTra;
using System;
using System.Media;
using System.Threading;

namespace DorteVan
{
    /// <summary>
    /// Plays one notification sound file (wav), once or looping, and tells whether it is playing.
    /// </summary>
    public class AudioPlayer
    {
        private readonly SoundPlayer player;
        private readonly bool loop;

        public bool IsPlaying { get; private set; }

        public AudioPlayer(string filePath, bool loop)
        {
            player = new SoundPlayer(filePath);
            this.loop = loop;
        }

        public void Play()
        {
            IsPlaying = true;
            if (loop)
            {
                try { player.PlayLooping(); }
                catch (Exception ex) { IsPlaying = false; Helper.WriteToLogFile("AudioPlayer Play " + ex.Message, LoggingLevel.Error); }
                return;
            }
            // Played on its own thread so the end of the sound is known.
            Thread thread = new Thread(() =>
            {
                try { player.PlaySync(); }
                catch (Exception ex) { Helper.WriteToLogFile("AudioPlayer Play " + ex.Message, LoggingLevel.Error); }
                finally { IsPlaying = false; }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            player.Stop();
            IsPlaying = false;
        }
    }
}
