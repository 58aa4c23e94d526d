/*
 * Wraps one native renderer that plays an OboeAudioClip, exposing looping, play state and position
 * as properties that read and write the native object directly. The renderer is attached to an
 * OboeAudioSource separately, through AddAudioPlayer. Like the clip, it works only on Android and
 * ignores every call after Dispose. Disposing drops the clip reference but does not dispose the
 * clip, which stays with its caller.
 */
using System;

namespace Oboe
{
    public class OboeAudioClipPlayer : IDisposable
    {
        public nint       Instance        { get; private set; }
        public OboeAudioClip OboeAudioClip { get; private set; }
        public bool       Functional      { get; private set; }
        public MalfunctionCode MalfunctionCode { get; private set; }

        public bool Looping
        {
            get => Functional && Wrapper.OboeAudioClipRenderer_GetLooping(Instance);
            set
            {
                if (!Functional) return;
                Wrapper.OboeAudioClipRenderer_SetLooping(Instance, value);
            }
        }
        public bool Playing
        {
            get => Functional && Wrapper.OboeAudioClipRenderer_GetRendering(Instance);
            set
            {
                if (!Functional) return;
                Wrapper.OboeAudioClipRenderer_SetRendering(Instance, value);
            }
        }
        /// <summary>
        /// Position is in frames, the same unit as OboeAudioClip.Samples.
        /// </summary>
        public int CurrentSample
        {
            get => Functional ? Wrapper.OboeAudioClipRenderer_GetCurrentFrame(Instance) : 0;
            set
            {
                if (!Functional) return;
                Wrapper.OboeAudioClipRenderer_SetCurrentFrame(Instance, value);
            }
        }
        public float Time
        {
            // After Dispose, Functional is false, so this returns 0 without touching the cleared
            // clip reference.
            get => Functional ? (float)CurrentSample / OboeAudioClip.AudioClip.frequency : 0;
            set
            {
                if (!Functional) return;
                // Seconds become frames by truncation toward zero: 1.5 s at 48000 Hz gives frame
                // 72000, and 0.00001 s gives frame 0.
                CurrentSample = (int)(value * OboeAudioClip.AudioClip.frequency);
            }
        }

        public OboeAudioClipPlayer(OboeAudioClip oboeAudioClip, bool playing = false, bool looping = false, bool oneShot = false)
        {
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
            {
                MalfunctionCode = MalfunctionCode.PlatformIsNotAndroid;
                return;
            }

            OboeAudioClip = oboeAudioClip;
            // The clip's native handle is passed in, so the clip has to be constructed before the
            // player.
            Instance      = Wrapper.OboeAudioClipRenderer_Ctor(oboeAudioClip.Instance, playing, looping, oneShot);
            Functional    = true;
        }

        public void Play()
        {
            if (!Functional) return;

            Playing = true;
        }

        public void Pause()
        {
            if (!Functional) return;

            Playing = false;
        }

        public void Stop()
        {
            if (!Functional) return;

            // Stop is Pause plus a rewind to frame 0.
            Playing         = false;
            CurrentSample = 0;
        }

        public void Dispose()
        {
            if (!Functional) return;

            Wrapper.OboeAudioClipRenderer_Dtor(Instance);
            // Only the reference is dropped; the clip itself is not disposed here.
            OboeAudioClip = null;

            MalfunctionCode = MalfunctionCode.Disposed;
            Functional      = false;
        }
    }
}
