// Stands in for Eazy Sound Manager (Hellmade.Sound): keeps each music and sound by id, with no audio device.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Hellmade.Sound
{
    public class Audio
    {
        public uint AudioID { get; }
        public float Volume { get; }
        public bool Loop { get; }
        public bool Persist { get; }
        public bool IsPlaying { get; private set; } = true;

        internal Audio(uint id, float volume, bool loop, bool persist)
        {
            AudioID = id;
            Volume = volume;
            Loop = loop;
            Persist = persist;
        }

        public void Pause()
        {
            IsPlaying = false;
        }
    }

    public static class EazySoundManager
    {
        private static readonly Dictionary<uint, Audio> musicAudio = new Dictionary<uint, Audio>();
        private static readonly Dictionary<uint, Audio> soundsAudio = new Dictionary<uint, Audio>();
        private static uint lastId;

        /// <summary>
        /// Nothing is played here: the clip and both fade times are ignored, and a record with a
        /// new id stands for the music.
        /// </summary>
        public static uint PlayMusic(AudioClip clip, float volume, bool loop, bool persist, float fadeInSeconds, float fadeOutSeconds)
        {
            foreach (var id in musicAudio.Where(m => !m.Value.Persist).Select(m => m.Key).ToList())
                musicAudio.Remove(id);
            var audio = new Audio(++lastId, volume, loop, persist);
            musicAudio[audio.AudioID] = audio;
            return audio.AudioID;
        }

        /// <summary>
        /// Sounds never end in this stub; IsPlaying stays true until Pause.
        /// </summary>
        public static uint PlaySound(AudioClip clip, float volume)
        {
            var audio = new Audio(++lastId, volume, false, false);
            soundsAudio[audio.AudioID] = audio;
            return audio.AudioID;
        }

        public static Audio GetMusicAudio(uint audioID)
        {
            Audio audio;
            return musicAudio.TryGetValue(audioID, out audio) ? audio : null;
        }

        public static Audio GetSoundAudio(uint audioID)
        {
            Audio audio;
            return soundsAudio.TryGetValue(audioID, out audio) ? audio : null;
        }
    }
}
