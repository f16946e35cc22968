// A stand-in of the Unity engine: audio clips keep their samples, and sources keep what they are
// told to play. There is no sound device, so nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public sealed class AudioSource : Component
    {
        private bool playing;
        private float oneShotEnd;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>
        /// A one-shot counts as playing for its clip's length.
        /// </summary>
        public bool isPlaying => playing || Time.time < oneShotEnd;

        /// <summary>
        /// Not a Unity API: the clip of the one-shot still sounding, for the start to show.
        /// </summary>
        public AudioClip oneShotClip => Time.time < oneShotEnd ? lastOneShot : null;

        /// <summary>
        /// Not a Unity API: the volume scale that the sounding one-shot was given.
        /// </summary>
        public float oneShotVolumeScale { get; private set; }

        private AudioClip lastOneShot;

        public void Play() => playing = clip != null;

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = clip;
            oneShotVolumeScale = volumeScale;
            oneShotEnd = Time.time + clip.length;
        }
    }
}
