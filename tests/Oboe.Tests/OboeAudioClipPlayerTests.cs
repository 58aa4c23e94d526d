/*
 * Drives a player through play, pause, seek, stop and end, using a second looping player as a
 * clock whose movement proves that the device thread has run. A second test has the source write
 * its mixed output to a temporary file named by an environment variable, then reads it back as raw
 * floats to check that clips are summed and spread over channels.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using static Oboe.Tests.Native;

namespace Oboe.Tests
{
    public class OboeAudioClipPlayerTests
    {
        /// <summary>
        /// libc is called directly so that the variable reaches the native process environment,
        /// which Environment.SetEnvironmentVariable does not update on Unix.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc")]
        private static extern int unsetenv(string name);

        [Fact]
        public void PlaysPausesStopsSeeksAndEnds()
        {
            // Declared last, the source is disposed first, while its players still live.
            using var clip   = new OboeAudioClip(Clip(88200, 1, 44100, i => 0.1f));
            using var player = new OboeAudioClipPlayer(clip);
            // With both flags set, this player advances without a Play call and wraps at its end,
            // so any change in its sample position means a device callback ran.
            using var clock  = new OboeAudioClipPlayer(clip, true, true);
            using var source = new OboeAudioSource();
            source.AddAudioPlayer(clock);
            source.AddAudioPlayer(player);

            player.Play();
            WaitFor(() => player.CurrentSample > 0);
            Assert.True(player.Playing && player.Time > 0);

            player.Pause();
            var paused = player.CurrentSample;
            // After the pause, waiting for the clock to move guarantees that at least one callback
            // ran while the player stood still.
            var tick   = clock.CurrentSample;
            WaitFor(() => clock.CurrentSample != tick);
            Assert.Equal(paused, player.CurrentSample);

            player.Time = 1.5f;
            // 1.5 s at the clip's 44100 Hz is 66150 frames.
            Assert.Equal(66150, player.CurrentSample);
            Assert.Equal(1.5f, player.Time);

            player.Stop();
            Assert.False(player.Playing);
            // Unlike Pause, Stop rewinds the player to frame 0.
            Assert.Equal(0, player.CurrentSample);

            // From near the end, the looping clock wraps and goes on; the other player stops at 0.
            clock.CurrentSample  = 88100;
            // This leaves 100 of 88200 frames, about 2.3 ms at 44100 Hz.
            player.CurrentSample = 88100;
            player.Play();
            WaitFor(() => !player.Playing);
            Assert.Equal(0, player.CurrentSample);
            Assert.True(clock.Playing && clock.CurrentSample < 88100);
        }

        [Fact]
        public void TheSourceAddsEveryPlayingPlayerIntoItsOutput()
        {
            var path = Path.GetTempFileName();
            setenv("OBOE_STUB_OUTPUT", path, 1);
            var source = new OboeAudioSource();
            // The variable is set only around this one constructor.
            unsetenv("OBOE_STUB_OUTPUT");

            // Both step and i·step are exact powers-of-two fractions for i below 4096, so the
            // ramp's frame-to-frame differences can be compared with ==.
            const float step = 1f / 4096;
            using var stereo = new OboeAudioClip(Clip(4096, 2, 48000, i => i % 2 == 0 ? 0.25f : 0.5f));
            using var mono   = new OboeAudioClip(Clip(4096, 1, 48000, i => i * step));
            using var first  = new OboeAudioClipPlayer(stereo, true, true);
            using var second = new OboeAudioClipPlayer(mono, true, true);
            source.AddAudioPlayer(first);
            source.AddAudioPlayer(second);
            Assert.Equal(2, source.PlayerCount);
            // Both players are mixed for at least 1000 mono frames before the stereo one is
            // removed.
            WaitFor(() => second.CurrentSample > 1000);

            source.RemoveAudioPlayer(first);
            Assert.Equal(1, source.PlayerCount);
            var tick = second.CurrentSample;
            // Waiting for one more tick puts at least one mono-only callback into the file.
            WaitFor(() => second.CurrentSample != tick);
            // The source is disposed here, without a using, so that this happens before the file
            // is read.
            source.Dispose();

            var bytes  = File.ReadAllBytes(path);
            var output = new float[bytes.Length / sizeof(float)];
            System.Buffer.BlockCopy(bytes, 0, output, 0, output.Length * sizeof(float));
            File.Delete(path);

            // Both clips summed, the mono one on both channels, one clip frame per output frame.
            var frames = Enumerable.Range(0, output.Length / 2 - 1).Select(n => 2 * n);
            // For a mono sample m, left is 0.25 + m and right is 0.5 + m, so the offsets match.
            // The next frame adding exactly step on both channels shows one clip frame per output
            // frame, and output[n] > 0.25 skips frames where m is 0.
            Assert.Contains(frames, n => output[n] - 0.25f == output[n + 1] - 0.5f && output[n] > 0.25f
                                         && output[n + 2] - output[n] == step && output[n + 3] - output[n + 1] == step);
            // The mono clip alone once the stereo one is removed.
            Assert.Contains(frames, n => output[n] == output[n + 1] && output[n] > 0);
        }
    }
}
