// Stand-in for SFML.Net's SFML.Audio namespace (the SFML binding is not served here): music
// streamed from a file through Debian's CSFML 2.5 (csfml-audio).
using System;
using System.Runtime.InteropServices;

namespace SFML.Audio
{
    public enum SoundStatus
    {
        Stopped,
        Paused,
        Playing
    }

    public class Music : IDisposable
    {
        private readonly IntPtr handle;

        /// <summary>A file that can't be opened throws, as the callers expect.</summary>
        public Music(string filename)
        {
            handle = sfMusic_createFromFile(filename);
            if (handle == IntPtr.Zero)
                throw new ArgumentException("Failed to load music from " + filename);
        }

        public SoundStatus Status => sfMusic_getStatus(handle);

        public void Play() => sfMusic_play(handle);

        public void Dispose() => sfMusic_destroy(handle);

        [DllImport("csfml-audio")] private static extern IntPtr sfMusic_createFromFile(string filename);
        [DllImport("csfml-audio")] private static extern void sfMusic_play(IntPtr music);
        [DllImport("csfml-audio")] private static extern SoundStatus sfMusic_getStatus(IntPtr music);
        [DllImport("csfml-audio")] private static extern void sfMusic_destroy(IntPtr music);
    }
}
