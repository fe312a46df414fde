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
		pools.StartCoroutine(pools.LoadAsyncCoroutine());
		Player.RunSeconds(5);
		GameObject text = pools.RequestObject("DamageNumber");
		text.SetActive(true);
		Player.RunSeconds(1);
		Assert.False(text.activeSelf);
		Assert.Empty(pools.GetPool("DamageNumber").GetAllActiveObjects());
	}
}
