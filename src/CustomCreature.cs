using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// A creature assembled from part data. It swings its legs while moving, spreads its aim across a
/// monster's body, and can dodge or block hits.
/// </summary>
public class CustomCreature : Creature {

  //
  // Editor
  //
  public tk2dBaseSprite bodySprite;
  public tk2dSpriteAnimator leftClawAnimator;
  public tk2dSpriteAnimator rightClawAnimator;
  public tk2dBaseSprite leftLegSprite;
  public tk2dBaseSprite rightLegSprite;
  public Transform[] legTransforms;
  public float legsAnimationTime = 0.1f;

  private const float RETARGET_VARIANCE = 100f;

  //
  // Privates
  //
  private float lastAnimateTime;
  private Vector3 lastEulerAngle = Vector3.zero;
  private bool isAnimating;

  // Leg animation.
  private static Vector3 rotatedLegsEulerAngles = new Vector3(0f, 0f, 10f);

  /// <summary>
  /// Both legs share the single legs sprite from the data.
  /// </summary>
  public void AssembleCustomCreature(CustomCreatureData customCreatureData) {
    bodySprite.SetSprite(customCreatureData.bodyPartSettings.sprite);
    leftClawAnimator.Play(customCreatureData.leftClawPartSettings.animationClip);
    rightClawAnimator.Play(customCreatureData.rightClawPartSettings.animationClip);
    leftLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
    rightLegSprite.SetSprite(customCreatureData.legsPartSettings.sprite);
  }

  protected override void Update() {
    base.Update();

    // Legs flip between 0 and 10 degrees on z once per legsAnimationTime while moving or
    // animating. At 0.1 that is ten flips, or five full swings, per second.
    if (legTransforms.Length > 0 && (IsMovementEnabled || isAnimating)) {
      if (lastAnimateTime + legsAnimationTime < Time.time) {
        lastEulerAngle = (lastEulerAngle == Vector3.zero) ? rotatedLegsEulerAngles : Vector3.zero;
        for (var i = 0; i < legTransforms.Length; i++) {
          legTransforms[i].localEulerAngles = lastEulerAngle;
        }

        lastAnimateTime = Time.time;
      }
    }
  }

  public override void RetargetMonster(Monster monster, bool forceRetarget = false) {
    if (monster == null) { return; }

    // Calculate the position the crab looks to.
    var monsterPosition = monster.GetBodyPosition();
    // This is the point along the creature's facing direction at the monster's height.
    var newLookAtPosition = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, monsterPosition.y);

    // Calculate the maximum X value mosnter will be able to go.
    var xMaximum = CoopGameManager.Instance.ScreenSize.x;
    // Screen position maps across the monster's width. With ScreenSize.x 500 and creature x 250, t
    // is 0.75, so a monster at x 0 with radius 400 gives a look x of 200.
    var xMinimum = -CoopGameManager.Instance.ScreenSize.x;

    // If targets are forced to refresh, assume each creature icon as a monster.
    // Calculate new retarget position based on other icon positions.
    if (forceRetarget) {
      // Calculate new retarget X position based on player position.
      newLookAtPosition.x = Mathf.Lerp(monsterPosition.x - monster.GetBodyRadius(),
                                          monsterPosition.x + monster.GetBodyRadius(),
                                          Mathf.InverseLerp(xMinimum, xMaximum, thisTransform.position.x));

      // Clamp the move distance.
      if (newLookAtPosition.x - RETARGET_VARIANCE < monsterPosition.x - monster.GetBodyRadius()) {
        // The bounds are pulled in by RETARGET_VARIANCE so the random spread below stays within
        // the body. With radius 400 at x 0, the result lies in -400..400.
        newLookAtPosition.x = monsterPosition.x - monster.GetBodyRadius() + RETARGET_VARIANCE;
      } else if (newLookAtPosition.x + RETARGET_VARIANCE > monsterPosition.x + monster.GetBodyRadius()) {
        newLookAtPosition.x = monsterPosition.x + monster.GetBodyRadius() - RETARGET_VARIANCE;
      }

      // Calculate new target position.
      newLookAtPosition.x = Random.Range(newLookAtPosition.x - RETARGET_VARIANCE, newLookAtPosition.x + RETARGET_VARIANCE);

      // Look at the position.
      LookAt(newLookAtPosition);
      // Only a forced retarget changes the aim. Otherwise this method leaves the current look
      // direction alone.
      return;
    }
  }

  protected override void OnEnable() {
    // Register to active creature list.
    if (CustomCreatureManager.isInstanceReady) { CustomCreatureManager.Instance.AddActiveCustomCreature(this); }

    // Reset variables.
    EnableMovement();

    // A creature re-enabled during a cinematic stays in that state.
    if (currentState != State.Cinematic) { currentState = State.Alive; }

    // Set the color.
    if (sprite != null) {
      // Clones are drawn as translucent black so they stand apart from the real creature.
      if (isClone) {
        sprite.color = new Color(0f, 0f, 0f, 0.5f);
      }
      else {
        sprite.color = Color.white;
      }
    }
  }

  protected override void OnDisable() {
    // Remove from active creature list.
    if (CustomCreatureManager.isInstanceReady) { CustomCreatureManager.Instance.RemoveActiveCustomCreature(this); }

    // Reset variables.
    DisableMovement();
    // Per-life flags are cleared on disable so the next enable starts without them.
    isClone = false;
    hasBubbleShield = false;
    isInvincible = false;
    isMutated = false;

    // A creature disabled while frozen gets its collider and claw animation back before reuse.
    if (currentState == State.Frozen) {
      CrabCollider.enabled = true;
      EnableAnimation();
    }
  }

  protected override void CriticalShakeCamera() {
    // Shake the camera.
    CoopGameManager.Instance.ShakeCamera(0.2f, 15f, 20, 40);
  }

  protected override float GetBubbleShieldMultiplier() {
    // Custom creature bubble shield be added to modular upgrade.
    return 1f + (GlobalStatSystem.Instance.CustomCreatureBubbleShield / 100f);
  }

  // Custom creature can dodge and hit blocked.
  public override bool AttackedByMonster() {
    // True means the attack counted. Cinematic returns true but leaves the creature untouched.
    var attackSuccess = true;
    // If crab is in cinematic mode, the crab does not receive damage.
    if (currentState == State.Cinematic) { return true; }

    // If crab is not alive, the crab will not receive damage.
    if (currentState != State.Alive) { return false; }

    var result = CheckHitResult();
    if (result == HitResult.Dodged || result == HitResult.Invincible) {
      attackSuccess = false;
      // Display text.
      UIManager.Instance.DisplayDodgeText(thisTransform.position);
      // Invincible counts as a dodge here. Only the player's own slot, with a positive
      // dodge-damage stat, fires a bullet back.
      if (OriginCreatureSlot == CustomCreatureManager.Instance.PlayerCustomCreatureSlot && GlobalStatSystem.Instance.CustomCreatureDodgeDamage > 0) {
        CoopGameManager.Instance.LaunchDodgeBullet(thisTransform.position, thisTransform.up, OriginCreatureSlot);
      }
    } else if (result == HitResult.Blocked) {
      attackSuccess = false;
      UIManager.Instance.DisplayBlockText(thisTransform.position);
    } else {
      // Disable crab.
      DisableMovement();
      // Any hit that lands disables the creature outright. There is no health pool.
      currentState = State.Disabled;
    }

    return attackSuccess;
  }

  public override void EnableAnimation() {
    isAnimating = true;
    if (leftClawAnimator != null) { leftClawAnimator.PlayFrom(0); }
    if (rightClawAnimator != null) { rightClawAnimator.PlayFrom(0); }
  }

  public override void DisableAnimation() {
    isAnimating = false;
    if (leftClawAnimator != null) { leftClawAnimator.StopAndResetFrame(); }
    if (rightClawAnimator != null) { rightClawAnimator.StopAndResetFrame(); }
  }
}
