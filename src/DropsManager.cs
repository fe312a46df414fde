using System.Collections.Generic;
using UnityEngine;


public class DropsManager : MonoSingleton<DropsManager>
{
    public LayerMask dropsLayerMask;

    public float pickUpRadius;

    public float explosionForce = 1000f;

    public float explosionForceVariance = 200f;

    /// <summary>
    /// OverlapCircleNonAlloc fills at most this many, so one tap picks up no more than 100 drops.
    /// </summary>
    private Collider2D[] dropsCollider = new Collider2D[100];

    private  List<Drop> allActiveDrops = new  List<Drop>();

    private void Start()
    {
        MonoSingleton<InputManager>.Instance.OnTap += OnTapHandler;
        MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;
    }

    private void GameManagerGameResumedHandler()
    {
         // Copied so Resume can add or remove drops without breaking the loop.
         List<Drop> drops = new  List<Drop>(allActiveDrops);
        for (int i = 0; i < drops.Count; i++)
        {
            drops[i].Resume();
        }
    }

    private void GameManagerGamePausedHandler()
    {
         // Copied so Pause can add or remove drops without breaking the loop.
         List<Drop> drops = new  List<Drop>(allActiveDrops);
        for (int i = 0; i < drops.Count; i++)
        {
            drops[i].Pause();
        }
    }

    private void OnTapHandler(Vector3 tapPosition)
    {
        Vector2 point = new Vector2(tapPosition.x, tapPosition.y);
        // Only colliders with z between -1 and 1 are found. Every collider on dropsLayerMask needs
        // a Drop component.
        int hitCount = Physics2D.OverlapCircleNonAlloc(point, pickUpRadius, dropsCollider, dropsLayerMask.value, -1f, 1f);
        for (int i = 0; i < hitCount && i < dropsCollider.Length; i++)
        {
            Drop drop = dropsCollider[i].GetComponent<Drop>();
            drop.PickUp(tapPosition);
            // Cleared so the buffer holds no reference to a picked-up drop.
            dropsCollider[i] = null;
        }
    }

    /// <summary>
    /// Adds the drop.
    /// </summary>
    /// <param name='drop'>
    /// The drop.
    /// </param>
    public void AddDrop(Drop drop)
    {
        if (!allActiveDrops.Contains(drop))
        {
            allActiveDrops.Add(drop);
        }
    }

    /// <summary>
    /// Removes the drop.
    /// </summary>
    /// <param name='drop'>
    /// The drop.
    /// </param>
    public void RemoveDrop(Drop drop)
    {
        if (allActiveDrops.Contains(drop))
        {
            allActiveDrops.Remove(drop);
        }
    }

    /// <summary>
    /// Kills all active drops.
    /// </summary>
    public void KillAllActive()
    {
        // Iterates a copy since Kill may call RemoveDrop. The list is cleared afterwards either
        // way.
        Drop[] drops = allActiveDrops.ToArray();
        foreach (Drop drop in drops)
        {
            drop.Kill();
        }
        allActiveDrops.Clear();
    }

    public float GetExplosionForce()
    {
        // With the defaults the force falls between 800 and 1200.
        return explosionForce + Random.Range(0f - explosionForceVariance, explosionForceVariance);
    }
}
