/*
 * Declares the status and configuration enums shared by the wrapper classes, and the P/Invoke
 * entry points into the native oboeunity library. Each native object is an opaque nint handle: a
 * Ctor call returns it, the other calls take it as their first argument, and a Dtor call destroys
 * it. Three kinds of native object appear here: the source with its renderer list, the clip with
 * its sample buffer, and the clip renderer holding playback state over one clip.
 */
using System.Runtime.InteropServices;

namespace Oboe
{
    public enum MalfunctionCode
    {
        /// <summary>
        /// Zero is the default, so a wrapper that never records a malfunction reports Functional.
        /// </summary>
        Functional = 0,
        PlatformIsNotAndroid,
        ErrorOnCreatingOboeAudioSource,
        Disposed
    }

    /// <summary>
    /// These explicit values cross the native boundary as integers and have to match the values the
    /// native side expects.
    /// </summary>
    public enum PerformanceMode
    {
        None        = 10,
        PowerSaving = 11,
        LowLatency  = 12
    }

    /// <summary>
    /// Values are passed by position: Exclusive is 0 and Shared is 1.
    /// </summary>
    public enum SharingMode
    {
        Exclusive,
        Shared
    }

    /// <summary>
    /// Sent to Create as Unspecified 0, OpenSLES 1 and AAudio 2.
    /// </summary>
    public enum AudioApi
    {
        Unspecified,
        OpenSLES,
        AAudio
    }
    
    public static class Wrapper
    {
        [DllImport("oboeunity")]
        public extern static nint OboeAudioSource_Ctor();

        /// <summary>
        /// OboeAudioSource treats a nonzero return as failure; message points to a caller-owned
        /// buffer of bufferSize bytes.
        /// </summary>
        [DllImport("oboeunity")]
        public extern static int OboeAudioSource_Create(nint oboeAudioSource, int sampleRate, PerformanceMode performanceMode, SharingMode sharingMode, AudioApi audioApi,
                                                         nint message, int bufferSize);

        [DllImport("oboeunity")]
        public extern static void OboeAudioSource_Dtor(nint oboeAudioSource);

        [DllImport("oboeunity")]
        public extern static void OboeAudioSource_AddRenderer(nint oboeAudioSource, nint oboeAudioClipRenderer);

        [DllImport("oboeunity")]
        public extern static void OboeAudioSource_RemoveRenderer(nint oboeAudioSource, nint oboeAudioClipRenderer);

        [DllImport("oboeunity")]
        public extern static int OboeAudioSource_GetRendererCount(nint oboeAudioSource);


        [DllImport("oboeunity")]
        public extern static nint OboeAudioClip_Ctor();

        [DllImport("oboeunity")]
        public extern static void OboeAudioClip_Dtor(nint oboeAudioClip);

        /// <summary>
        /// frames is per channel; Load then fills frames × channels interleaved floats.
        /// </summary>
        [DllImport("oboeunity")]
        public extern static void OboeAudioClip_Alloc(nint oboeAudioClip, int frames, int channels);

        [DllImport("oboeunity")]
        public extern static int OboeAudioClip_GetFrames(nint oboeAudioClip);

        [DllImport("oboeunity")]
        public extern static int OboeAudioClip_GetChannels(nint oboeAudioClip);

        /// <summary>
        /// Points to the interleaved float buffer from Alloc, which Load writes into with
        /// Marshal.Copy.
        /// </summary>
        [DllImport("oboeunity")]
        public extern static nint OboeAudioClip_GetBuffer(nint oboeAudioClip);

        [DllImport("oboeunity")]
        public extern static void OboeAudioClip_Free(nint oboeAudioClip);


        /// <summary>
        /// Default argument values apply only at the C# call site, and OboeAudioClipPlayer passes
        /// all three explicitly.
        /// </summary>
        [DllImport("oboeunity")]
        public extern static nint OboeAudioClipRenderer_Ctor(nint oboeAudioClip, bool rendering = false, bool looping = false, bool oneShot = false);

        [DllImport("oboeunity")]
        public extern static void OboeAudioClipRenderer_Dtor(nint oboeAudioClipRenderer);

        [DllImport("oboeunity")]
        public extern static void OboeAudioClipRenderer_SetLooping(nint oboeAudioClipRenderer, bool looping);

        [DllImport("oboeunity")]
        public extern static bool OboeAudioClipRenderer_GetLooping(nint oboeAudioClipRenderer);

        [DllImport("oboeunity")]
        public extern static void OboeAudioClipRenderer_SetRendering(nint oboeAudioClipRenderer, bool rendering);

        [DllImport("oboeunity")]
        public extern static bool OboeAudioClipRenderer_GetRendering(nint oboeAudioClipRenderer);

        [DllImport("oboeunity")]
        public extern static nint OboeAudioClipRenderer_GetAudioClip(nint oboeAudioClipRenderer);

        /// <summary>
        /// Frame positions are per channel, matching OboeAudioClip_GetFrames.
        /// </summary>
        [DllImport("oboeunity")]
        public extern static void OboeAudioClipRenderer_SetCurrentFrame(nint oboeAudioClipRenderer, int frame);

        [DllImport("oboeunity")]
        public extern static int OboeAudioClipRenderer_GetCurrentFrame(nint oboeAudioClipRenderer);
    }
}
