// Stand-in for the Unity engine, not Unity itself: only the members that the Oboe library, its
// tests and its example call. It plays the part of Unity's Android player unless told otherwise.

using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    }

    /// <summary>
    /// Holds interleaved floats; samples counts frames, as in Unity.
    /// </summary>
    public class AudioClip
    {
        private float[] data;

        public int samples   { get; private set; }
        public int channels  { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                data      = new float[lengthSamples * channels],
                samples   = lengthSamples,
                channels  = channels,
                frequency = frequency
            };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, data.Length);
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, data.Length);
            return true;
        }
    }
}
