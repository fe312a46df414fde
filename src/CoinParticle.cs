using UnityEngine;

public class CoinParticle : MonoBehaviour
{
	/// <summary>
	/// The coin value this particle carries, held as a BigNumber.
	/// </summary>
	public BigNumber amount = default(BigNumber);
}
