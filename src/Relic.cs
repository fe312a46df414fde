using UnityEngine;

/// <summary>
/// Pooled relic drop. It makes the same flight as Gem but targets the relic icon, and credits
/// AddDisplayedRelics on arrival, kill or pause.
/// </summary>
public class Relic : Drop
{
    public ExplosionParticle explosionParticle = null;

    public int amount = 0;

    private bool isInit = false;

    /// <summary>
    /// -1 means no layer captured yet. Awake records the prefab layer so OnEnable can undo the
    /// UI-layer switch made on pickup.
    /// </summary>
    private ObjectLayer defaultLayer = (ObjectLayer)(-1);

    protected override void Awake()
    {
        base.Awake();

        this.defaultLayer = (ObjectLayer)this.gameObject.layer;

        this.isInit = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if(this.isInit != true)
        {
            return;
        }

        if(this.defaultLayer >= 0)
            this.gameObject.layer = (int)this.defaultLayer;

        // Clears the icon target left over from the previous flight.
        this.explosionParticle.SetTarget(null);
    }

    public override bool PickUp(Vector3 tapPosition)
    {
        if(base.PickUp(tapPosition) == true)
        {
            // The steps below keep the relic's offset from the camera when moving into UI space.
            // For example, an offset of (3, 2, 20) from a UI camera at (100, 0, -10) puts it at
            // (103, 2, 10).
            Transform relicIcon = MonoSingleton<CoinManager>.Instance.relicIcon;

            // Get the offset.
            Vector3 tapOffset = thisTransform.position - GameManager.Instance.gameCamera.transform.position;

            // Set our position to the new offset.
            thisTransform.position = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + tapOffset;

            // Move ourselves to the raycast layer.
            gameObject.layer = (int)MonoSingleton<UIManager>.Instance.uiLayer;

            // Get our new offset.
            tapOffset = tapPosition - GameManager.Instance.gameCamera.transform.position;

            // Set the position to be where we are currently.
            tapPosition = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + tapOffset;
            tapPosition.Set(tapPosition.x, tapPosition.y, this.thisTransform.position.z);

            // Removed again in PickUpImmediate. PickUp only gets here from Active, so there is one
            // handler per flight.
            this.explosionParticle.OnTargetReached += this.ParticleTargetReached;
            this.explosionParticle.SetTarget(relicIcon);
            
            // Burst direction depends on the side of x = 0; the particle then homes on the icon.
            if(thisTransform.position.x > 0f)
            {
                this.explosionParticle.SetExplosion(Vector3.down + Vector3.right, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }
            else
            {
                explosionParticle.SetExplosion(Vector3.down + Vector3.left, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }

            MonoSingleton<UIManager>.Instance.ShowPlayerRelicText();

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GEM);

            return true;
        }

        return false;
    }

    /// <summary>
    /// The handler is detached before the state check, so every call leaves none behind; removing
    /// an absent one does nothing.
    /// </summary>
    public override bool PickUpImmediate()
    {
        // Unbubscribe from the event.
        this.explosionParticle.OnTargetReached -= this.ParticleTargetReached;

        if(base.PickUpImmediate() == true)
        {
            // Drops don't give off floating text when picked up, instead they add to a numeric and give off a glow.
            // When the particle reaches its destination.
            
            PlayerSystem.Instance.AddDisplayedRelics(this.amount);

            gameObject.SetActive(false);
            
            return true;
        }

        return false;
    }

    public override void Kill()
    {
        // Killing a relic still credits its amount.
        this.PickUpImmediate();
    }

    public void SetPosition(Vector3 position)
    {
        this.thisTransform.position = position;
    }

    private void ParticleTargetReached(ExplosionParticle explosionParticle)
    {
        this.PickUpImmediate();
    }
}
