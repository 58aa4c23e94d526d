/*
 * Checks that a clip wrapper copies the engine clip's interleaved floats into native memory
 * unchanged, both at construction and after Load. It also checks the buffer at sizes that don't
 * split evenly, and that Unload clears the reported shape.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using static Oboe.Tests.Native;

namespace Oboe.Tests
{
    public class OboeAudioClipTests
    {
        [Fact]
        public void LoadCopiesTheClipIntoNativeMemory()
        {
            // 10000 stereo frames are 20000 floats: four whole chunks of 4096 and a tail.
            using var clip = new OboeAudioClip(Clip(10000, 2, 48000, i => i));
            var data       = Enumerable.Range(0, 20000).Select(i => (float)i).ToArray();

            Assert.Equal(10000, clip.Samples);
            Assert.Equal(2, clip.Channels);
            // 10000 frames at 48000 Hz give about 0.208 s.
            Assert.Equal(10000f / 48000, clip.Length);
            Assert.Equal(data, Buffer(clip));

            clip.Load();
            Assert.Equal(data, Buffer(clip));

            clip.Unload();
            Assert.Equal(0, clip.Samples + clip.Channels);

            // 3 channels do not divide 4096.
            using var three = new OboeAudioClip(Clip(5000, 3, 48000, i => i));
            // 5000 frames × 3 channels are 15000 floats, with no chunk boundary falling between
            // frames.
            Assert.Equal(Enumerable.Range(0, 15000).Select(i => (float)i), Buffer(three));
        }

        private static float[] Buffer(OboeAudioClip clip)
        {
            // The size comes from Samples × Channels, so it reflects whatever shape the clip
            // reports at the time.
            var data = new float[clip.Samples * clip.Channels];
            Marshal.Copy(Wrapper.OboeAudioClip_GetBuffer(clip.Instance), data, 0, data.Length);
            return data;
        }
    }
}
