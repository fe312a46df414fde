using UnityEngine;
using System;
using DG.Tweening;

public class GunnerCrab : MonoBehaviour {
  private const float POSITIONX = -250f;
  private const float POSITIONY = -1143f;
  private const float POSITION_BOUND_TOP = 0f;
  private const float POSITION_BOUND_BOTTOM = -100f;
  private const float TELEPORT_POSITION = -600f;
  private const float MOVE_SPEED = 800f;

  public tk2dSpriteAnimator[] bodyAnimators;
  public Transform[] handsTransform;
  public Transform[] gunPointTransform;
  public ObjectPool bulletObjectPool;

  private int currentHandIndex;
  private State currentState;
  private Transform thisTransform;
  private Transform cameraTransform;
  private tk2dSpriteAnimationClip moveSlowClip;
  private tk2dSpriteAnimationClip moveFastClip;

  public float damageMultiplier = 0.5f;

  private static Audio[] CRAB_HIT_SOUNDS = new Audio[]{
    Audio.CRAB_HIT_1,
    Audio.CRAB_HIT_2,
    Audio.CRAB_HIT_3
  };

  private enum State {
    Idle,
    Movement,
    Attack
  }

  private void Awake() {
    thisTransform = transform;
    cameraTransform = GameManager.Instance.gameCameraContainerTransform;
    moveSlowClip = bodyAnimators[0].GetClipByName("gunner_crab_move_slow");
    moveFastClip = bodyAnimators[0].GetClipByName("gunner_crab_move_fast");
  }

  private void OnEnable() {
    // Every attack is driven by player creature spawns. The handler is removed in OnDisable so it
    // never runs while disabled.
    CreatureSpawnManager.Instance.OnPlayerCreatureSpawn += CreatureSpawnManagerPlayerCreatureSpawnHandler;
  }

  private void OnDisable() {
    if (CreatureSpawnManager.isInstanceReady) { CreatureSpawnManager.Instance.OnPlayerCreatureSpawn -= CreatureSpawnManagerPlayerCreatureSpawnHandler; }

    // The name string must match the method, or renaming it leaves pending invokes running.
    CancelInvoke("CheckMoveForward");
  }

  private void CreatureSpawnManagerPlayerCreatureSpawnHandler(Creature creature) {
    Attack();
  }

  /// <summary>
  /// Starting at -10 means the 3 s idle check is already met on the first frame.
  /// </summary>
  private float previousAttackTime = -10f;

  private void Update() {
    // The idle sequence carries id this, so IsTweening stops it from being restarted every frame.
    if (previousAttackTime + 3f <= Time.time && !DOTween.IsTweening(this)) {
      PlayIdleAnimation();
    }
  }

  public bool CheckMoveForward() {
    if (currentState == State.Idle) {
      // Moves only when the crab has dropped more than 100 below the camera. It goes to local y
      // -1143.
      if (thisTransform.position.y < cameraTransform.position.y + POSITION_BOUND_BOTTOM) {
        currentState = State.Movement;
        PlayBodyAnimation();
        // SetSpeedBased makes 800 a speed in units per second, not a duration.
        thisTransform.DOLocalMoveY(POSITIONY, MOVE_SPEED).SetSpeedBased().OnComplete(() => {
          currentState = State.Idle;
          StopBodyAnimation();
        });
        return true;
      }
      return false;
    }
    return false;
  }

  public void Attack() {
    // Kill all tweens.
    this.DOKill();
    // Hands 0 and 1 are used directly, so at least two hands and matching gun points are assumed.
    handsTransform[0].localEulerAngles = Vector3.zero;
    handsTransform[1].localEulerAngles = Vector3.zero;
    // Finishing the previous hand tween first keeps the relative -10 dip from stacking.
    handsTransform[currentHandIndex].DOComplete();

    // Hand up animation.
    handsTransform[currentHandIndex].DOLocalMoveY(-10, 0.1f).SetRelative().SetLoops(2, LoopType.Yoyo).SetId(handsTransform[currentHandIndex]);

    // Create bullet.
    var bulletObject = bulletObjectPool.RequestObject();

    // The bullet flies along the gun's up direction to 700 above the camera.
    var launchPosition = MathUtils.CalculateLinearPositionAtY(gunPointTransform[currentHandIndex].position,
                                                              gunPointTransform[currentHandIndex].up,
                                                              cameraTransform.position.y + 700f);

    // Converted into the parent's space because DOLocalMove expects local coordinates.
    var launchPositionInLocalSpace = bulletObject.transform.parent.InverseTransformPoint(launchPosition);
    bulletObject.transform.position = gunPointTransform[currentHandIndex].position;

    // Move up.
    bulletObject.transform.DOLocalMove(launchPositionInLocalSpace, 0.5f)
    .OnComplete(() => {
      // Deactivate bullet.
      bulletObject.SetActive(false);

      // Play particle effect.
      EffectsManager.Instance.PlayEffect(EffectsManager.Effects.GunnerCrabHit, bulletObject.transform.position);

      // Assume the monster as the active monster.
      var monster = MonsterSystem.Instance.ActiveMonster;

      // Deal damage after monster is determined.
      // Monster may not be active when the bullet is created and moving up.
      if (monster != null && monster.CurrentState == Monster.State.Alive) {
        // The monster is checked on arrival, 0.5 s after firing, because it may have died or
        // changed in flight.
        DealDamage(monster, bulletObject.transform.position);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(CRAB_HIT_SOUNDS.Choice(), false, 1f);
      }
    });

    // Activate bullet.
    bulletObject.SetActive(true);

    // Increment hand index.
    currentHandIndex = (currentHandIndex + 1) % handsTransform.Length;
    previousAttackTime = Time.time;
  }

  public void PlayIdleAnimation() {
    handsTransform[0].localEulerAngles = Vector3.zero;
    handsTransform[1].localEulerAngles = Vector3.zero;
    DOTween.Sequence()
          .Append(handsTransform[0].DOLocalRotate(new Vector3(0f, 0f, 10f), 1f, RotateMode.Fast).SetEase(Ease.InOutSine))
          .Join(handsTransform[1].DOLocalRotate(new Vector3(0f, 0f, -10f), 1f, RotateMode.Fast).SetEase(Ease.InOutSine))
          .SetLoops(-1, LoopType.Yoyo)
          .SetId(this);
  }

  private void DealDamage(Monster monster, Vector3 position) {
    // For example, an average damage of 1000 times 0.5 gives 500. A crit with critical damage 200
    // doubles that to 1000, while values under 100 leave it at ×1.
    var damage = PlayerCreatureSystem.Instance.AverageDamage * damageMultiplier;

    // Calculate critical hit chance.
    var criticalHit = RandomEx.Chance(PlayerCreatureSystem.Instance.AverageCriticalChance, 100);
    if (criticalHit) {
      damage *= BigNumber.Max(PlayerCreatureSystem.Instance.AverageCriticalDamage / 100f, BigNumber.ONE);
    }

    // Apply damage.
    // Must do a sanity check because some boss will override ReceiveDamage and return BigNumber.ZERO.
    if (damage < BigNumber.ONE) { damage = BigNumber.ONE; }
    var actualDamage = monster.ReceiveDamage(damage);
    // No hit animation or number is shown when the monster takes nothing.
    if (actualDamage > BigNumber.ZERO) {
      monster.animationController.PlayHitRightAnimation();
      UIManager.Instance.DisplayDamageNumber(actualDamage, position, criticalHit);
    }
  }

  public void PlayBodyAnimation()
  {
    for (int i = 0; i < bodyAnimators.Length; i++)
    {
      bodyAnimators[i].Play(moveFastClip);
    }
  }

  public void StopBodyAnimation()
  {
    for (int i = 0; i < bodyAnimators.Length; i++)
    {
      bodyAnimators[i].Play(moveSlowClip);
    }
  }

  public void MoveToSide() {
    // This also kills the endless sway started by MoveToCenter.
    thisTransform.DOKill();
    if (currentState == State.Movement) { currentState = State.Idle; StopBodyAnimation(); }
    thisTransform.DOLocalMoveX(-450, 0.5f);
  }

  public void MoveToCenter() {
    // Goes to -300 first, then sways between -300 and -200 with no end until killed.
    thisTransform.DOLocalMoveX(-300, 0.5f).OnComplete( () => {
      thisTransform.DOLocalMoveX(-200, UnityEngine.Random.Range(1.3f, 1.5f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    });
  }
}
