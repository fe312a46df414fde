/*
 * Drives two sprite tweens on Player's simulated clock, which the constructor resets, and reads
 * their alpha at chosen moments.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;

public class DOTweenTests
{
	public DOTweenTests()
	{
		Player.Reset();
	}

	[Fact]
	public void TransitionFadesInAndCompletesAtTheEndOfItsSequence()
	{
		var effect = new GameObject().AddComponent<CoopSceneTransitionInEffect>();
		bool done = false;
		effect.PlayEffect(() => done = true, null);
		Player.RunSeconds(0.25f);
		Assert.False(done);
		// A quarter second in, the fade is partway, so alpha lies between 0.3 and 0.9 and the
		// callback has not run yet.
		Assert.InRange(effect.sprite.color.a, 0.3f, 0.9f);
		Player.RunSeconds(0.3f);
		Assert.True(done);
		Assert.Equal(1f, effect.sprite.color.a);
	}

	[Fact]
	public void AlphaLoopGoesToMaxAndBackUntilDisabled()
	{
		var loop = new GameObject().AddComponent<AlphaLoopTween>();
		loop.minAlpha = 0.2f;
		loop.maxAlpha = 1f;
		loop.tweenDuration = 1f;
		loop.StartTween();
		Player.RunSeconds(1.25f);
		// At 1.25 s into a 1 s tween from 0.2 to 1, the loop is a quarter second into its way
		// back. 0.88 is compared to two decimal places.
		Assert.Equal(0.88f, loop.sprite.color.a, 2);
		loop.gameObject.SetActive(false);
		// Deactivating the object must stop every tween whose target is the component.
		Assert.False(DOTween.IsTweening(loop));
	}
}
