/*
 * Checks the object pools: a pooled damage number goes back to its pool once it fades, and a pool
 * created under a name already in use gets another name while the first pool keeps its own.
 */
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class PoolsTests
{
	public PoolsTests()
	{
		Player.Reset();
	}

	[Fact]
	public void DamageNumberGoesBackToItsPoolWhenItFades()
	{
		ObjectPoolManager pools = MonoSingleton<ObjectPoolManager>.Instance;
		// The pools load in a coroutine, and five seconds of play let it finish before a pool is
		// asked for.
		pools.StartCoroutine(pools.LoadAsyncCoroutine());
		Player.RunSeconds(5);
		GameObject text = pools.RequestObject("DamageNumber");
		text.SetActive(true);
		Player.RunSeconds(1);
		Assert.False(text.activeSelf);
		Assert.Empty(pools.GetPool("DamageNumber").GetAllActiveObjects());
	}

	[Fact]
	public void PoolWithATakenNameIsRenamedPastTheNamesAlsoTaken()
	{
		ObjectPoolManager pools = MonoSingleton<ObjectPoolManager>.Instance;
		GameObject prefab = new GameObject("Pooled");
		// The one pool holds the name a second pool of that name would be given.
		ObjectPool first = pools.CreatePool("ObjectPool2", prefab, isInit: false);
		// Run on another task with a five-second wait, so a renaming loop that never ends fails
		// the test instead of hanging it.
		Task<ObjectPool> adding = Task.Run(() => pools.CreatePool("ObjectPool2", prefab, isInit: false));
		Assert.True(adding.Wait(5000), "adding the pool hangs");
		Assert.Same(first, pools.GetPool("ObjectPool2"));
		// The new pool must be reachable under whatever name it was given, distinct from the first
		// pool's.
		Assert.Same(adding.Result, pools.GetPool(adding.Result.poolName));
	}
}
