using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Health is rounded and then clamped to zero or between one and maxHealth after every change.
/// OnHealthChanged fires after each change.
/// </summary>
public class Monster : MonoBehaviour
{
    private const float INVULNERABLE_TIME = 0.65f;

    public enum Type {
        Normal, MiniBoss, Boss, Golden, Offline, DailyBoss, GoldenBoss,
        CoopNormal, CoopBoss, Tutorial
    }

    public enum State {
        Alive, Dead, Inactive, Invulnerable, DefenseUp
    }

    public enum MovementState {
        Entering, Exiting, Stationary
    }

    public enum AttackType {
        TongueSwipe, FreezeWave, CrackerBomb, RollAttack
    }

    public BigNumber maxHealth = new BigNumber(1f, 0);
    public BigNumber goldAmount = default(BigNumber);
    public int level = 1;

    public Type type;
    public Tongue.TextureStyle tongueTexture;
    public float bodyRadius;
    public bool isHealEnabled;

    public MonsterAnimationController animationController;
    public CircleCollider2D circleCollider;
    public AttackType attackType;

    private BigNumber _currentHealth = new BigNumber(0);

    private Vector2? _circleColliderOffset;

    public System.Action<Monster> OnDied;
    public System.Action<Monster> OnDeactivated;
    public System.Action<Monster> OnHealthChanged;

    public System.Action<Monster, BigNumber> OnDamaged;

    public BigNumber CurrentHealth {
        get { return _currentHealth; }
    }

    public State CurrentState { get; private set; }
    public MovementState CurrentMovementState { get; set; }

    public bool IsPaused { get; set; }


    /// <summary>
    /// Starts at full health in Invulnerable. Unless isInvulnerable is set, the state becomes Alive
    /// after 0.65 s. Invoke looks the method up by name, so renaming DisableInvulnerable silently
    /// breaks this.
    /// </summary>
    public void PreEnable(bool isInvulnerable) {
        CurrentState = State.Invulnerable;
        SetCurrentHealth(maxHealth);

        if (!isInvulnerable) {
            Invoke("DisableInvulnerable", INVULNERABLE_TIME);
        }

        IsPaused = false;
    }

    private void OnEnable() {
        // The offset is cached once, so later edits to the collider offset are not picked up.
        if (_circleColliderOffset == null) {
            _circleColliderOffset = circleCollider.offset;
        }
    }

    private void OnDisable() {
        CurrentState = State.Inactive;
    }

    private void DisableInvulnerable() {
        // Only leaves Invulnerable. If the monster died or changed state in the meantime, that
        // state is kept.
        if (CurrentState == State.Invulnerable) {
            CurrentState = State.Alive;
        }
    }

    public Vector3 GetBodyPosition() {
        if (_circleColliderOffset == null) {
            _circleColliderOffset = circleCollider.offset;
        }

        return transform.position + ((Vector2) _circleColliderOffset).ToVector3(View2D.XY);
    }

    public Vector3 GetRandomPointOnBody() {
        if (_circleColliderOffset == null) {
            _circleColliderOffset = circleCollider.offset;
        }

        // Random point within half of bodyRadius of the collider centre. For example, radius 2
        // gives points up to 1 unit away.
        return transform.position + ((Vector2) _circleColliderOffset).ToVector3(View2D.XY) + (UnityEngine.Random.insideUnitCircle * bodyRadius / 2f).ToVector3(View2D.XY);
    }

    public float GetBodyRadius() {
        return bodyRadius;
    }

    public float GetHealthRatio() {
        // For example, 250 health out of 1000 gives 0.25.
        float result = (CurrentHealth / maxHealth).ToFloat();

        return result;
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        CollisionDetected(coll);
    }

    private void OnTriggerStay2D(Collider2D coll) {
        CollisionDetected(coll);
    }

    /// <summary>
    /// Dead and Inactive monsters ignore contact. OnTriggerStay2D also calls this, so it repeats
    /// every physics step while a creature overlaps.
    /// </summary>
    private void CollisionDetected(Collider2D coll) {
        if (CurrentState != State.Alive &&
            CurrentState != State.Invulnerable &&
            CurrentState != State.DefenseUp)
        {
            return;
        }

        if (coll.CompareTag("Creature"))
        {
            Creature creature = coll.gameObject.GetComponent<Creature>();
            if (creature != null)
            {
                if (creature.currentState == Creature.State.Alive)
                {
                    // A creature right of x = 0 plays hit_left, and one left of it plays
                    // hit_right.
                    if (coll.transform.position.x > 0)
                    {
                        animationController.PlayHitLeftAnimation();
                    }
                    else
                    {
                        animationController.PlayHitRightAnimation();
                    }
                }
                // Called whatever the creature's state, even when no hit animation played.
                creature.CollideWithMonster(this);
            }
            else
            {
                SpecialCreature specialCreature = coll.gameObject.GetComponent<SpecialCreature>();
                if (specialCreature != null)
                {
                    if (coll.transform.position.x > 0)
                    {
                        animationController.PlayHitLeftAnimation();
                    }
                    else
                    {
                        animationController.PlayHitRightAnimation();
                    }
                    specialCreature.CollideWithMonster(this);
                }
            }
        }
    }



    // Returns the actual amount of damage the monster received.
    public BigNumber ReceiveDamage(BigNumber damage) {
        // Only Alive takes the full damage. DefenseUp loses exactly one point per hit, whatever
        // the damage. Invulnerable, Dead, Inactive or paused take nothing and return ZERO. The
        // returned value is the damage passed in, even when it exceeds the remaining health.
        if ((CurrentState == State.Alive) && (!IsPaused))
        {
            SubtractCurrentHealth(damage);

            if (OnDamaged != null) {
                // OnDamaged fires before Die, so listeners see the hit before OnDied.
                OnDamaged(this, damage);
            }

            if (_currentHealth <= BigNumber.ZERO) {
                Die();
            }

            return damage;
        }else if (CurrentState == State.DefenseUp && !IsPaused)
        {
            SubtractCurrentHealth(BigNumber.ONE);
            if (OnDamaged != null)
            {
                OnDamaged(this, BigNumber.ONE);
            }

            if (_currentHealth <= BigNumber.ZERO)
            {
                Die();
            }

            return BigNumber.ONE;
        }

        return BigNumber.ZERO;
    }

    public BigNumber GainHealth(Creature creature) {
        if (isHealEnabled) {
            if (CurrentState == State.Alive || CurrentState == State.Invulnerable) {
                if (!IsPaused)
                {
                    // Heals 1% of maxHealth. For example, max 1000 gives 10 per call. The clamp to
                    // maxHealth can make the real gain smaller than the returned amount.
                    BigNumber healAmount = maxHealth * 0.01f;
                    AddCurrentHealth(healAmount);
                    return healAmount;
                }
            }
        }

        return BigNumber.ZERO;
    }

    public  bool Kill() {
        // Kill works through invulnerability but not in DefenseUp.
        if (CurrentState == State.Alive || CurrentState == State.Invulnerable) {
            if (!IsPaused) {
                SetCurrentHealth(BigNumber.ZERO);
                Die();
                return true;
            }
        }

        return false;
    }

    private void Die() {
        // Death runs at most once. While paused nothing happens, even if health is already zero.
        if (CurrentState != State.Dead) {
            if (!IsPaused)
            {
                CurrentState = State.Dead;
                animationController.StopAnimation();
                // Stops tweens on the transform so no movement continues on the hidden object.
                transform.DOKill();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_DEATH);
                // Deactivating triggers OnDisable, so OnDied listeners already see the state as
                // Inactive, not Dead.
                FadeOutMonster();
                if (OnDied != null)
                {
                    OnDied(this);
                }
            }
        }
    }

    public void FadeOutMonster() {
        gameObject.SetActive(false);
    }

    public void Activate() {
        // Sets Alive from any state, including Dead.
        CurrentState = State.Alive;
    }

    public void Deactivate() {
        CurrentState = State.Inactive;

        if (OnDeactivated != null) {
            OnDeactivated(this);
        }
    }

    public void SetInvulnerable() {
        if (CurrentState != State.Dead && CurrentState != State.Inactive) {
            CurrentState = State.Invulnerable;
            // Cancelling the pending call keeps the monster invulnerable until Activate is called.
            CancelInvoke("DisableInvulnerable");
        }
    }

    public void SetDefenseUp() {
        if (CurrentState != State.Dead && CurrentState != State.Inactive) {
            CurrentState = State.DefenseUp;
            CancelInvoke("DisableInvulnerable");
        }
    }

    private void AddCurrentHealth(BigNumber addValue) {
        _currentHealth = BigNumber.Round(_currentHealth + addValue);

        ValidateCurrentHealth();

        if (OnHealthChanged != null) {
            OnHealthChanged(this);
        }
    }

    private void SubtractCurrentHealth(BigNumber subtractValue) {
        _currentHealth = BigNumber.Round(_currentHealth - subtractValue);

        ValidateCurrentHealth();

        if (OnHealthChanged != null) {
            OnHealthChanged(this);
        }
    }

    public void SetCurrentHealth(BigNumber value) {
        _currentHealth = BigNumber.Round(value);

        ValidateCurrentHealth();

        if (OnHealthChanged != null) {
            OnHealthChanged(this);
        }
    }

    private void ValidateCurrentHealth() {
        // If current health is less than 1 set it to zero for display purposes only.
        if (_currentHealth < BigNumber.ONE) {
            _currentHealth = BigNumber.ZERO;
        }
        else if (_currentHealth > maxHealth) {
            _currentHealth = maxHealth;
        }
    }

}
