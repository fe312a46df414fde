using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Pooled gold drop. A pickup moves it into UI camera space and sends it flying to the gold icon.
/// Gold is credited only in PickUpImmediate: when the flight arrives, or when the coin is killed or
/// paused.
/// </summary>
public class Coin : Drop
{
    public ExplosionParticle explosionParticle = null;
    public tk2dBaseSprite sprite = null;
	[FormerlySerializedAs("renderer")]
    public Renderer coinRenderer = null;

    private bool isInit = false;

    public BigNumber amount = new BigNumber();

    /// <summary>
    /// -1 means no layer captured yet. Awake stores the prefab's layer so OnEnable can undo the
    /// switch to the UI layer made on pickup.
    /// </summary>
    private ObjectLayer defaultLayer = (ObjectLayer)(-1);

    private bool hasShownFloatingText = true;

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

        // Reset the hasShownFloatingText.
        this.hasShownFloatingText = false;

        if(this.defaultLayer >= 0)
            this.gameObject.layer = (int)this.defaultLayer;

        // A reused coin must not keep the icon target from its previous flight.
        this.explosionParticle.SetTarget(null);
    }

    public override bool PickUp(Vector3 tapPosition)
    {
        if(base.PickUp(tapPosition) == true)
        {
            // Runs before the coin is moved, so the text appears at its game-world position.
            this.ShowFloatingText();

            // The steps below keep the coin's offset from the camera when moving into UI space.
            // For example, coin (3, 2, 10) with game camera (0, 0, -10) gives offset (3, 2, 20);
            // with the UI camera at (100, 0, -10) the coin lands at (103, 2, 10).
            Transform goldCoinIcon = MonoSingleton<CoinManager>.Instance.goldCoinIcon;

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

            // PickUpImmediate removes this handler, and PickUp only gets here from Active, so it
            // is added once per flight.
            this.explosionParticle.OnTargetReached += this.ParticleTargetReached;
            this.explosionParticle.SetTarget(goldCoinIcon);

            // The burst side depends on which side of x = 0 the coin is on; the particle then
            // homes on the icon.
            if(thisTransform.position.x > 0f)
            {
                this.explosionParticle.SetExplosion(Vector3.up + Vector3.right, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }
            else
            {
                explosionParticle.SetExplosion(Vector3.up + Vector3.left, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GOLD);

            return true;
        }

        return false;
    }

    /// <summary>
    /// The handler is detached before the state check, so even a rejected call leaves none behind.
    /// Removing an absent handler does nothing.
    /// </summary>
    public override bool PickUpImmediate()
    {
        // Unbubscribe from the event.
        this.explosionParticle.OnTargetReached -= this.ParticleTargetReached;

        if(base.PickUpImmediate() == true)
        {
            // Pick up at 100%
            MonoSingleton<CoinManager>.Instance.PoolGold(amount);

            this.ShowFloatingText();

            // Back to the pool.
            gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    public override void Kill()
    {
        // Killing a coin still credits its gold.
        this.PickUpImmediate();
    }

    public void SetPosition(Vector3 position)
    {
        this.thisTransform.position = position;
    }

    /// <summary>
    /// Shows at most once per activation; OnEnable clears the flag.
    /// </summary>
    private void ShowFloatingText()
    {
        // This effect should be shown by default, even if the gold has been drawn to the in-game gold location.
        if(hasShownFloatingText == false)
        {
            MonoSingleton<UIManager>.Instance.DisplayGoldText(this.thisTransform.position, this.amount);

            this.hasShownFloatingText = true;
        }
    }

    private void ParticleTargetReached(ExplosionParticle explosionParticle)
    {
        this.PickUpImmediate();
    }
}
