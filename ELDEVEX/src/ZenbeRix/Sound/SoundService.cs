using SFML.Audio;
using PelraTra.Entities;
using System.IO;
using System.Threading.Tasks;

namespace ZenbeRix.Sound
{
    public class SoundService
    {
        public static void PlaySound(string soundPath)
        {
            // When sound is disabled in the config, nothing is played and no task is started.
            if (ELDEVEXMainConfig.CONFIG_SOUND_ENABLE)
                Task.Factory.StartNew(() => PlayMusic(soundPath));
        }

        private static void PlayMusic(string soundPath)
        {
            try
            {
                // Files are resolved relative to the res folder under the current working
                // directory.
                using (Music music = new Music(Path.Combine("res/" , soundPath)))
                {
                    music.Play();
                    // Polls every 100 ms until playback ends, then the music and its file are
                    // released. Only the background task waits.
                    while (music.Status == SoundStatus.Playing)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }

            }
            catch { }
        }
    }
}
