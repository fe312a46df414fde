using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base for pooled pickups. State runs Active → PickUp → Inactive. Enabling resets to Active and
/// registers with DropsManager; disabling unregisters.
/// </summary>
public class Drop : MonoBehaviour
{
    public enum State
    {
        Active = 0,
        PickUp = 1,
        Inactive = 2,
    }

    public Collider2D thisCollider = null;

    public Transform thisTransform = null;

    private float time = 0.0f;

    /// <summary>
    /// Seconds before an untouched drop collects itself; zero or less turns this off.
    /// </summary>
    public float autoPickupTime = 3.0f;

    protected State currentState = State.Inactive;

    protected virtual void Awake()
    {

    }

    protected virtual void OnEnable()
    {
        // Pooled drops start each activation with a fresh timer.
        this.time = 0.0f;

        this.currentState = State.Active;

        this.thisCollider.enabled = true;

        MonoSingleton<DropsManager>.Instance.AddDrop(this);
    }

    protected virtual void OnDisable()
    {
        this.currentState = State.Inactive;

        this.thisCollider.enabled = false;

        if(MonoSingleton<DropsManager>.isInstanceReady == true)
        {
            MonoSingleton<DropsManager>.Instance.RemoveDrop(this);
        }
    }

    protected virtual void Update()
    {
        switch(this.currentState)
        {
            case State.Active:
            {
                this.Update_Active();
                break;
            }
            case State.Inactive:
            {
                this.Update_Inactive();
                break;
            }
            case State.PickUp:
            {
                this.Update_PickUp();
                break;
            }
        }
    }

    protected virtual void Update_Active()
    {
        if(this.autoPickupTime > 0f)
        {
            // Checked before adding deltaTime. The fake tap is one unit below the drop. Once
            // PickUp leaves Active, this stops firing.
            if(this.time >= this.autoPickupTime)
            {
                this.PickUp(this.thisTransform.position - Vector3.up);
            }

            this.time += Time.deltaTime;
        }
    }

    protected virtual void Update_Inactive()
    {

    }

    protected virtual void Update_PickUp()
    {

    }

    public virtual bool PickUp(Vector3 tapPosition)
    {
        // Only Active drops can be picked up, so a second tap or a late auto pickup returns false.
        if(this.currentState == State.Active)
        {
            this.thisTransform.DOKill();

            this.currentState = State.PickUp;

            this.thisCollider.enabled = false;

            return true;
        }

        return false;
    }

    public virtual bool PickUpImmediate()
    {
        // Inactive drops return false, so rewards in overrides run at most once per activation.
        if(this.currentState == State.Active || this.currentState == State.PickUp)
        {
            this.currentState = State.Inactive;

            this.thisCollider.enabled = false;

            return true;
        }

        return false;
    }

    public virtual void Kill()
    {

    }

    public virtual void Pause()
    {
        // Pausing collects the drop instead of freezing it; Fairy and OfferFairy override this.
        this.PickUpImmediate();
    }

    public virtual void Resume()
    {

    }
}
