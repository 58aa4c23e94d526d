/*
 * Covers the source's lifecycle. A stream opened with explicit settings reports success, and a
 * refused rate reports the native error's name. A one-shot clip leaves the player list once
 * played. After disposal, every class reports Disposed and ignores later calls.
 */
using System;
using Xunit;
using static Oboe.Tests.Native;

namespace Oboe.Tests
{
    public class OboeAudioSourceTests
    {
        [Fact]
        public void OpensAStreamOrReportsTheRefusal()
        {
            using var source = new OboeAudioSource(48000, PerformanceMode.LowLatency, SharingMode.Exclusive, AudioApi.AAudio);
            Assert.True(source.Functional);
            Assert.Equal("OK", source.Message);

            var refused = new OboeAudioSource(1000);
            Assert.False(refused.Functional);
            Assert.Equal(MalfunctionCode.ErrorOnCreatingOboeAudioSource, refused.MalfunctionCode);
            // On refusal, Message holds the native error name instead of "OK".
            Assert.Equal("ErrorInvalidRate", refused.Message);
        }

        [Fact]
        public void DropsAOneShotOnceItHasPlayed()
        {
            using var clip   = new OboeAudioClip(Clip(12000, 1, 48000, i => 0.5f));
            using var source = new OboeAudioSource();

            // The one-shot counts as a player until its 12000 frames, 0.25 s at 48000 Hz, have
            // played.
            source.PlayOneShot(clip);
            Assert.Equal(1, source.PlayerCount);
            WaitFor(() => source.PlayerCount == 0);
        }

        [Fact]
        public void DisposedClassesReportItAndDoNothing()
        {
            var clip   = new OboeAudioClip(Clip(100, 2, 48000, i => i));
            var player = new OboeAudioClipPlayer(clip);
            var source = new OboeAudioSource();
            source.AddAudioPlayer(player);
            var all = new IDisposable[] { source, player, clip };

            // The source is disposed before the player and clip it holds.
            foreach (var each in all) each.Dispose();
            Assert.All(new[] { source.MalfunctionCode, clip.MalfunctionCode, player.MalfunctionCode },
                       code => Assert.Equal(MalfunctionCode.Disposed, code));
            Assert.False(source.Functional || clip.Functional || player.Functional);

            clip.Load();
            player.Play();
            source.AddAudioPlayer(player);
            source.PlayOneShot(clip);
            // Both at 0 means Load restored nothing and neither add reached the source.
            Assert.Equal(0, clip.Samples + source.PlayerCount);
            Assert.False(player.Playing);
            // A second Dispose on each object must not throw.
            foreach (var each in all) each.Dispose();
        }
    }
}
