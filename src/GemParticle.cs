using UnityEngine;

/// <summary>
/// Carries only an integer amount and has no behaviour of its own.
/// </summary>
public class GemParticle : MonoBehaviour
{
    public int amount;
}
