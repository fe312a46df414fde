/*
 * Checks that a looping sound stopped with a one-second fade is still playing, quieter, half way
 * through the fade and has stopped once the fade is over.
 */
using UnityEngine;
using Xunit;

public class AudioManagerTests
{
	public AudioManagerTests()
	{
		Player.Reset();
	}

	[Fact]
	public void LoopKeepsPlayingThroughItsFadeOutThenStops()
	{
		AudioManager audio = MonoSingleton<AudioManager>.Instance;
		audio.startLoadData(() => { });
		// Three frames give the load started above time to finish before any sound is played.
		Player.RunFrames(3);
		Assert.True(audio.IsAudioManagerReady);
		audio.PlayLoopSound(LoopAudio.FAIRY_LOOP, 0f);
		audio.StopLoopSound(LoopAudio.FAIRY_LOOP, 1f);
		Player.RunSeconds(0.5f);
		AudioSource loop = audio.GetLoopSoundSource(LoopAudio.FAIRY_LOOP);
		Assert.True(loop.isPlaying && loop.volume < 1f);
		Player.RunSeconds(0.6f);
		Assert.False(loop.isPlaying);
	}
}
