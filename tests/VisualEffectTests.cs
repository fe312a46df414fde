/*
 * Tests EffectsManager's queue with two hand-made, inactive effects registered as scene effects.
 * Running frames lets the manager act on each play and stop.
 */
using UnityEngine;
using Xunit;

public class VisualEffectTests
{
	public VisualEffectTests()
	{
		Player.Reset();
	}

	[Fact]
	public void QueuedEffectWaitsForThePreviousOneAndItsParentIsRestored()
	{
		EffectsManager effects = MonoSingleton<EffectsManager>.Instance;
		ParticleSystemEffect first = NewEffect(effects, EffectsManager.Effects.Prestige);
		ParticleSystemEffect second = NewEffect(effects, EffectsManager.Effects.Compensation);
		Transform holder = new GameObject("holder").transform;
		int completed = 0;
		// Prestige plays first, under holder. Compensation is queued behind it and stays inactive.
		effects.PlayEffect(EffectsManager.Effects.Prestige, parent: holder, queue: true, onComplete: () => completed++);
		effects.PlayEffect(EffectsManager.Effects.Compensation, queue: true);
		Player.RunFrames(2);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		Assert.Equal(holder, first.transform.parent);
		effects.StopEffect(EffectsManager.Effects.Prestige);
		// A second stop of the same effect must not run onComplete again, so completed stays at 1.
		effects.StopEffect(EffectsManager.Effects.Prestige);
		Player.RunFrames(3);
		Assert.Equal(1, completed);
		Assert.True(second.gameObject.activeSelf);
		// After stopping, the effect is back at the root, where it started with no parent.
		Assert.Null(first.transform.parent);
	}

	private static ParticleSystemEffect NewEffect(EffectsManager effects, EffectsManager.Effects type)
	{
		ParticleSystemEffect effect = new GameObject(type.ToString()).AddComponent<ParticleSystemEffect>();
		effect.gameObject.SetActive(false);
		effects.AddSceneEffect(type, effect);
		return effect;
	}
}
