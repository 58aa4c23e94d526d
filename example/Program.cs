/*
 * Plays two generated sine clips through one audio source: the one-second 440 Hz tone through a
 * player attached to the source, and the quarter-second 880 Hz blip as a one-shot. It prints the
 * source and clip state, then polls the player count and the tone player's time. It pauses and
 * stops that player, and disposes everything before printing the source's final malfunction code.
 */
using System;
using System.Threading;
using Oboe;
using UnityEngine;

// A game's part: two clips, a source, a player and a one-shot, then everything disposed.
var tone = Tone(48000, 2, 440);
// 12000 frames at the fixed 48000 Hz last 0.25 s, against 1 s for the 48000-frame tone.
var blip = Tone(12000, 1, 880);

var source = new OboeAudioSource();
Console.WriteLine($"source: Functional {source.Functional}, Message {source.Message}");

var toneClip = new OboeAudioClip(tone);
var blipClip = new OboeAudioClip(blip);
foreach (var clip in new[] { toneClip, blipClip })
{
    Console.WriteLine($"clip: Samples {clip.Samples}, Channels {clip.Channels}, Length {clip.Length}");
}

var player = new OboeAudioClipPlayer(toneClip);
source.AddAudioPlayer(player);
player.Play();
source.PlayOneShot(blipClip);

// Four polls of 200 ms span about 0.8 s, which is still inside the one-second tone.
for (var i = 0; i < 4; i++)
{
    Console.WriteLine($"PlayerCount {source.PlayerCount}, Time {player.Time}, Playing {player.Playing}");
    Thread.Sleep(200);
}

player.Pause();
Console.WriteLine($"paused: Time {player.Time}, Playing {player.Playing}");
player.Stop();
Console.WriteLine($"stopped: Time {player.Time}, Playing {player.Playing}");

// The source is disposed first, while its player and both clips still exist.
source.Dispose();
player.Dispose();
toneClip.Dispose();
blipClip.Dispose();
Console.WriteLine($"disposed: {source.MalfunctionCode}");

// A sine tone at 48000 Hz, the same on every channel.
static AudioClip Tone(int frames, int channels, float hertz)
{
    var clip = AudioClip.Create("tone", frames, channels, 48000, false);
    var data = new float[frames * channels];
    for (var i = 0; i < data.Length; i++)
    {
        // Integer division turns the interleaved index into a frame index, so each channel of a
        // frame gets the same value; with 2 channels, i = 6 and i = 7 both use frame 3.
        data[i] = 0.2f * MathF.Sin(2 * MathF.PI * hertz * (i / channels) / 48000);
    }
    clip.SetData(data, 0);
    return clip;
}
