/*
 * Sets up a native audio source with a sample rate, performance mode, sharing mode and audio API,
 * and keeps a native list of renderers that players are added to and removed from. Construction
 * runs two native steps, Ctor then Create; Create's return code decides whether the source becomes
 * functional, and its text is kept in Message. Players are attached by their native handle.
 * PlayOneShot builds a playing, non-looping, one-shot player for a clip and attaches it in one
 * call.
 */
using System;
using System.Runtime.InteropServices;

namespace Oboe
{
    public class OboeAudioSource : IDisposable
    {
        public nint Instance { get; private set; }
        /// <summary>
        /// Counts renderers in the native list, including any added by PlayOneShot.
        /// </summary>
        public int PlayerCount => Functional ? Wrapper.OboeAudioSource_GetRendererCount(Instance) : 0;
        public bool Functional { get; private set; }
        public MalfunctionCode MalfunctionCode { get; private set; }
        public string Message { get; private set; }

        public OboeAudioSource(int sampleRate = 48000,
                               PerformanceMode performanceMode = PerformanceMode.LowLatency,
                               SharingMode sharingMode = SharingMode.Shared,
                               AudioApi audioApi = AudioApi.OpenSLES)
        {
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
            {
                MalfunctionCode = MalfunctionCode.PlatformIsNotAndroid;
                return;
            }

            Instance = Wrapper.OboeAudioSource_Ctor();
            // A 384-byte unmanaged buffer for the native message; the same size goes to Create as
            // its limit.
            var message      = Marshal.AllocCoTaskMem(16 * 24);
            var resultCode   = Wrapper.OboeAudioSource_Create(Instance, sampleRate, performanceMode, sharingMode, audioApi, message, 16 * 24);
            // The text is copied out before the buffer is freed, so Message can be read whether or
            // not Create succeeded.
            Message = Marshal.PtrToStringAuto(message);
            Marshal.FreeCoTaskMem(message);
            // The native handle already exists here even on failure; Functional stays false, so
            // Dispose skips it and it is destroyed here.
            if (resultCode != 0)
            {
                Wrapper.OboeAudioSource_Dtor(Instance);
                MalfunctionCode = MalfunctionCode.ErrorOnCreatingOboeAudioSource;
                return;
            }

            Functional = true;
        }

        public void AddAudioPlayer(OboeAudioClipPlayer player)
        {
            if (!Functional) return;

            // Only the player's native handle is passed; this class keeps no list of managed
            // players.
            Wrapper.OboeAudioSource_AddRenderer(Instance, player.Instance);
        }

        public void RemoveAudioPlayer(OboeAudioClipPlayer player)
        {
            if (!Functional) return;

            Wrapper.OboeAudioSource_RemoveRenderer(Instance, player.Instance);
        }

        public void PlayOneShot(OboeAudioClip clip)
        {
            if (!Functional) return;

            // The new player wrapper is not stored, so nothing in this class disposes it later.
            var player = new OboeAudioClipPlayer(clip, true, false, true);
            AddAudioPlayer(player);
        }

        public void Dispose()
        {
            if (!Functional) return;

            Wrapper.OboeAudioSource_Dtor(Instance);

            MalfunctionCode = MalfunctionCode.Disposed;
            Functional      = false;
        }
    }
}
