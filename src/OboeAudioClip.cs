/*
 * Copies a Unity AudioClip's samples into a buffer held by a native clip object, where native
 * renderers can read them. The constructor creates the native object and loads at once unless told
 * not to. Load frees any earlier buffer, allocates one sized by frames and channels, then fills it
 * from GetData in chunks. Every member checks Functional first; it is set only on Android and
 * cleared by Dispose, so elsewhere each call does nothing and the getters return 0.
 */
#region

using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AudioClip = UnityEngine.AudioClip;

#endregion

namespace Oboe
{
    public class OboeAudioClip : IDisposable
    {
        public nint Instance { get; private set; }
        public UnityEngine.AudioClip AudioClip { get; private set; }
        /// <summary>
        /// Counts frames (values per channel) as reported by the native side, not interleaved
        /// floats.
        /// </summary>
        public int Samples => Functional ? Wrapper.OboeAudioClip_GetFrames(Instance) : 0;
        public int Channels => Functional ? Wrapper.OboeAudioClip_GetChannels(Instance) : 0;
        /// <summary>
        /// For example, 96000 frames at 48000 Hz gives 2.0 seconds.
        /// </summary>
        public float Length => Functional ? (float)Samples / AudioClip.frequency : 0;
        public bool Functional { get; private set; }
        public MalfunctionCode MalfunctionCode { get; private set; }

        public OboeAudioClip(UnityEngine.AudioClip audioClip, bool load = true)
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                MalfunctionCode = MalfunctionCode.PlatformIsNotAndroid;
                Functional = false;
                return;
            }

            Instance = Wrapper.OboeAudioClip_Ctor();
            Functional = true;

            AudioClip = audioClip;

            if (load) Load();
        }

        public void Load()
        {
            if (!Functional) return;

            Unload();

            // Unity's samples is frames per channel, so the native buffer is sized for samples ×
            // channels interleaved floats.
            Wrapper.OboeAudioClip_Alloc(Instance, AudioClip.samples, AudioClip.channels);

            var buffer = Wrapper.OboeAudioClip_GetBuffer(Instance);
            // Whole frames per chunk, so the frame offsets are exact.
            var            chunk  = 4096 / AudioClip.channels * AudioClip.channels;
            var            count  = AudioClip.samples * AudioClip.channels;
            // For example, 10000 stereo frames give chunk 4096, count 20000, parts 4 (16384
            // floats) and remain 3616.
            var            parts  = count / chunk;
            var            remain = count % chunk;
            var            tmp    = new float[chunk];
            for (var i = 0; i < parts; i++)
            {
                // GetData takes a frame offset, so the float offset is divided by channels; in
                // stereo, chunk 2 starts at frame 4096.
                AudioClip.GetData(tmp, i * chunk / AudioClip.channels);
                // The destination address advances in bytes, four per float, to the same position
                // as the source chunk.
                Marshal.Copy(tmp, 0, new IntPtr(buffer.ToInt64() + i * chunk * sizeof(float)), chunk);
            }

            // The tail of fewer than chunk floats goes into an array sized to fit and lands right
            // after the last full chunk.
            tmp = new float[remain];
            AudioClip.GetData(tmp, parts * chunk / AudioClip.channels);
            Marshal.Copy(tmp, 0, new IntPtr(buffer.ToInt64() + parts * chunk * sizeof(float)), remain);
        }

        public void Unload()
        {
            if (!Functional) return;

            Wrapper.OboeAudioClip_Free(Instance);
        }

        public void Dispose()
        {
            if (!Functional) return;

            Wrapper.OboeAudioClip_Dtor(Instance);

            MalfunctionCode = MalfunctionCode.Disposed;
            Functional      = false;
        }
    }
}
