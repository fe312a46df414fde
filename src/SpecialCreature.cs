using UnityEngine;

/// <summary>
/// A creature sent by a power-up (the colossal crab, its crablings, the exploding fairy). It deals
/// its set damage once to the monster it touches; Init or a new activation arms it again.
/// </summary>
public class SpecialCreature : MonoBehaviour
{
	public BigNumber damage;

	private bool hasHit;

	protected virtual void OnEnable()
	{
		Init();
	}

	public void Init()
	{
		hasHit = false;
	}

	public void CollideWithMonster(Monster monster)
	{
		// The monster reports every physics step of the overlap, so only the first one counts.
		if (hasHit)
		{
			return;
		}
		hasHit = true;
		BigNumber receivedDamage = monster.ReceiveDamage(damage);
		if (receivedDamage > BigNumber.ZERO)
		{
			MonoSingleton<UIManager>.Instance.DisplayDamageNumber(receivedDamage, monster.GetRandomPointOnBody());
		}
	}
}
