/*
 * Switches the engine's platform away from Android and checks that each Oboe class then does
 * nothing. They report PlatformIsNotAndroid and return zero or false from each queried property,
 * and Dispose keeps that code. The platform is restored in finally, because it is shared static
 * state.
 */
using UnityEngine;
using Xunit;

// Application.platform is static: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oboe.Tests
{
    public class OffAndroidTests
    {
        [Fact]
        public void EveryClassDoesNothingOffAndroid()
        {
            // The engine clip is built before the switch, while the platform is still Android.
            var audioClip = AudioClip.Create("tone", 100, 2, 48000, false);
            Application.platform = RuntimePlatform.LinuxPlayer;
            try
            {
                var source = new OboeAudioSource();
                var clip   = new OboeAudioClip(audioClip);
                var player = new OboeAudioClipPlayer(clip, true, true);

                clip.Load();
                player.Play();
                player.Time = 1;
                source.AddAudioPlayer(player);
                source.PlayOneShot(clip);

                Assert.All(new[] { source.MalfunctionCode, clip.MalfunctionCode, player.MalfunctionCode },
                           code => Assert.Equal(MalfunctionCode.PlatformIsNotAndroid, code));
                Assert.False(source.Functional || clip.Functional || player.Functional);
                Assert.False(player.Playing || player.Looping);
                Assert.Equal(0, source.PlayerCount + clip.Samples + clip.Channels + player.CurrentSample);
                // Length and Time are floats, so 0 here means both are exactly zero.
                Assert.Equal(0, clip.Length + player.Time);

                source.Dispose();
                clip.Dispose();
                player.Dispose();
                // Disposing does not replace PlatformIsNotAndroid with Disposed.
                Assert.Equal(MalfunctionCode.PlatformIsNotAndroid, source.MalfunctionCode);
            }
            finally
            {
                // The following tests, run one at a time, expect Android again.
                Application.platform = RuntimePlatform.Android;
            }
        }
    }
}
