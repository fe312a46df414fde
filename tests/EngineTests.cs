/*
 * Checks engine behaviour under Player's simulated time, which the constructor resets. The cases
 * are a CoroutineQueue running coroutines on a host component, deactivation and deferred
 * destruction, and AttachedEffect reparenting. Step records Time.time when its wait ends, so the
 * list of times shows both the order and the spacing of the steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EngineTests
{
	public EngineTests() { Player.Reset(); }

	static IEnumerator Step(List<float> done, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		done.Add(Time.time);
	}

	[Fact]
	public void CoroutineQueueRunsOneAfterAnotherAndStopsWithItsObject()
	{
		var host = new GameObject("host").AddComponent<AttachedEffect>();
		var done = new List<float>();
		var queue = new CoroutineQueue(host);
		queue.AddCoroutine(Step(done, 1f));
		queue.AddCoroutine(Step(done, 0.5f));
		Player.RunSeconds(1.6f);
		Assert.Equal(2, done.Count);
		// The first step ends near 1 s, and the second ends about 0.5 s after it rather than at
		// 0.5 s, which shows the two ran in sequence. The upper bounds allow for frame
		// granularity.
		Assert.InRange(done[0], 1f, 1.05f);
		Assert.InRange(done[1] - done[0], 0.5f, 0.52f);
		queue.AddCoroutine(Step(done, 0.1f));
		// The host goes inactive before the queued 0.1 s step can finish, so no time is added and
		// the count stays 2.
		host.gameObject.SetActive(false);
		Player.RunSeconds(1f);
		Assert.Equal(2, done.Count);
	}

	[Fact]
	public void DeactivationCascadesAndDestroyTakesEffectAtFrameEnd()
	{
		var parent = new GameObject("parent");
		var child = new GameObject("child").AddComponent<DisableEffectWhenParentDisabled>();
		child.stopEffect = false;
		child.transform.SetParent(parent.transform);
		parent.SetActive(false);
		parent.SetActive(true);
		// The child is off after the parent's deactivation, and reactivating the parent does not
		// turn it back on.
		Assert.False(child.gameObject.activeSelf);
		UnityEngine.Object.Destroy(parent);
		// Destroy is deferred, so Unity's null check still sees the object until a frame runs.
		Assert.True(child != null);
		Player.RunFrames(1);
		Assert.True(child == null);
	}

	[Fact]
	public void AttachedEffectTakesItsNewParentsPlaceAndGoesBack()
	{
		var home = new GameObject("home").transform;
		var target = new GameObject("target").transform;
		target.position = new Vector3(3, 4, 0);
		target.localScale = new Vector3(2, 2, 2);
		var effect = new GameObject("effect").AddComponent<AttachedEffect>();
		effect.transform.SetParent(home);
		effect.AttachTo(target);
		Assert.Equal(new Vector3(3, 4, 0), effect.transform.position);
		effect.transform.localPosition = new Vector3(1, 0, 0);
		// The target's scale of 2 doubles the local offset, so x = 3 + 2 × 1 = 5.
		Assert.Equal(new Vector3(5, 4, 0), effect.transform.position);
		effect.Remove();
		Assert.Same(home, effect.transform.parent);
		Assert.False(effect.gameObject.activeSelf);
	}
}
