/*
 * Helpers shared by the tests. Clip builds an engine clip whose floats come from a function of the
 * interleaved index. WaitFor blocks until the audio device's thread has made a condition true.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Oboe.Tests
{
    public static class Native
    {
        public static AudioClip Clip(int frames, int channels, int frequency, Func<int, float> sample)
        {
            var clip = AudioClip.Create("clip", frames, channels, frequency, false);
            var data = new float[frames * channels];
            // The function receives the interleaved index, not the frame index; for stereo, index
            // 2n is the left sample of frame n.
            for (var i = 0; i < data.Length; i++) data[i] = sample(i);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>
        /// Polls until the device's thread has made the condition true, for five seconds at most.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // When five seconds pass, the failed assertion throws, which ends the loop and
                // fails the test.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), "timed out waiting for the device");
                Thread.Sleep(1);
            }
        }
    }
}
