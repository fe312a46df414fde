using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fires a beam at the active monster every attackCooldown seconds while idle, and moves within a
/// band up to 300 units below the camera.
/// </summary>
public class LaserCrab : MonoBehaviour {

	private const float POSITIONX = 250.0f;
	private const float POSITIONY = -1143.0f;

	private const float POSITION_BOUND_TOP = 0;
	private const float POSITION_BOUND_BOTTOM = -300.0f;

	private const float MOVE_SPEED = 800.0f;

	public float attackCooldown = 3.0f;
	public float damageMultiplier = 10.0f;

	public tk2dSpriteAnimator[] bodyAnimators;
	public tk2dSpriteAnimator[] handsAnimators;
	public Transform[] handsTransforms;
	public tk2dSlicedSprite laserBeam;
	public ParticleSystem laserExplosion;
	public ParticleSystem handGlowEffect;

	private float previousAttackTime = 0.0f;
	private float previousMovementTime = 0.0f;

	private State currentState;

	private Transform thisTransform;
	private Transform cameraTransform;

	private tk2dSpriteAnimationClip moveSlowClip;
	private tk2dSpriteAnimationClip moveFastClip;

	void Awake() {
		this.thisTransform = transform;
		this.cameraTransform = GameManager.Instance.gameCameraContainerTransform;

		moveSlowClip = bodyAnimators[0].GetClipByName("laser_crab_move_slow");
		moveFastClip = bodyAnimators[0].GetClipByName("laser_crab_move_fast");
	}

	void OnEnable() {
		laserBeam.SetAlpha(0);
		PrepareHandsAttackAnimation().Play();
	}

	void Update() {
		if (this.currentState == State.Idle) {
			// The cooldown runs from the start of the previous attack. Attacks happen only in
			// Idle, so a move or an attack in progress delays the next one.
			if (this.previousAttackTime + this.attackCooldown <= Time.time) {
				Monster monster = MonsterSystem.Instance.ActiveMonster;

				if (monster != null && monster.CurrentState == Monster.State.Alive) {
					Attack(monster);
					this.previousAttackTime = Time.time;			
				}
			}
		}
	}

	/// <summary>
	/// True when the crab is between the camera's y and 300 units below it, both ends included.
	/// </summary>
	public bool CheckInsideBounds() {
		bool res = false;
		if (thisTransform.position.y <= cameraTransform.position.y) {
			if (thisTransform.position.y >= cameraTransform.position.y + POSITION_BOUND_BOTTOM) {
				res = true;				
			}
		}
		return res;
	}

	/// <summary>
	/// Starts a move only from Idle and only when the crab has dropped below that band. Returns
	/// true when a move was started.
	/// </summary>
	public bool CheckMoveForward() {
		if (this.currentState == State.Idle) {
			if (thisTransform.position.y < cameraTransform.position.y + POSITION_BOUND_BOTTOM) {
				currentState = State.Movement;
				this.PlayBodyAnimation();

				// SetSpeedBased turns MOVE_SPEED into 800 units per second rather than a duration.
				// The state returns to Idle only when the move completes.
				this.thisTransform.DOLocalMoveY(POSITIONY, MOVE_SPEED).SetSpeedBased().OnComplete(()=>{
					this.currentState = State.Idle;
					this.StopBodyAnimation();

					this.previousMovementTime = Time.time;
				});

				return true;
			}
		}
		return false;
	}

	public void Attack(Monster monster) {
		// The target is where the crab's up axis crosses 700 units above the camera. The beam is
		// stretched to reach it and the explosion is placed on it.
		Vector3 laserPosition = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, cameraTransform.position.y + 700);

		for(int i = 0; i < handsAnimators.Length; i++) {
			handsAnimators[i].Play();
		}

		this.laserBeam.SetDimensionY(MathUtils.CalculateXYDistance(laserPosition, laserBeam.transform.position));
		laserExplosion.transform.position = laserPosition;
		handGlowEffect.Play();

		currentState = State.Attack;
		// The hands snap in over 0.1 s, then the beam fades in and damage lands. The beam holds
		// for 0.5 s and fades out, and 0.1 s later the crab is Idle and the hands wind up again.
		DOTween.Sequence().Append(HandsAttackAnimation()).AppendCallback(() => {

			laserBeam.DOToAlpha(1, 0.1f);
			laserExplosion.Play();
			DealDamage(monster);

		}).AppendInterval(0.5f).AppendCallback(() => {

			laserBeam.DOToAlpha(0, 0.1f);

		}).AppendInterval(0.1f).AppendCallback(() => {

			currentState = State.Idle;

		}).Append(PrepareHandsAttackAnimation()).OnComplete(()=> {
			 
		});

		AudioManager.Instance.PlaySoundEffect(Audio.LASER_CRAB_ATTACK);
	}

	private Sequence PrepareHandsAttackAnimation() {
		Sequence seq = DOTween.Sequence();

		// The wind-up lasts attackCooldown - 0.5 s, which is 2.5 s with the default 3 s, so
		// attackCooldown must stay above 0.5.
		seq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, 10.0f), attackCooldown - 0.5f).SetEase(Ease.OutSine)).
			Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, -10.0f), attackCooldown - 0.5f).SetEase(Ease.OutSine));

		return seq;
	}

	private Sequence HandsAttackAnimation() {
		Sequence seq = DOTween.Sequence();

		seq.Append(handsTransforms[0].DOLocalRotate(new Vector3(0, 0, 0), 0.1f)).
			Join(handsTransforms[1].DOLocalRotate(new Vector3(0, 0, 0), 0.1f));

		return seq;
	}
		

	private void DealDamage(Monster monster) {
		BigNumber damageAmount = PlayerCreatureSystem.Instance.AverageDamage * damageMultiplier;

		bool isCrit = RandomEx.Chance(PlayerCreatureSystem.Instance.AverageCriticalChance);

		if(isCrit) {
			// Critical damage is a percentage: 250 gives x2.5. Values under 100 are raised to x1,
			// so a crit never lowers damage.
			damageAmount *= BigNumber.Max(PlayerCreatureSystem.Instance.AverageCriticalDamage / 100, BigNumber.ONE);
		}

		// At least 1 damage is always passed on.
		if(damageAmount < BigNumber.ONE) {
			damageAmount = BigNumber.ONE;
		}

		BigNumber damageDealt = monster.ReceiveDamage(damageAmount);

		// The hit animation and damage number appear only when the monster actually took damage.
		if(damageDealt > BigNumber.ZERO) {
			monster.animationController.PlayHitLeftAnimation();

			UIManager.Instance.DisplayDamageNumber(damageDealt, laserExplosion.transform.position, isCrit);
		}
	}

	public void PlayBodyAnimation() {
		for(int i = 0; i < bodyAnimators.Length; i++) {
			bodyAnimators[i].Play(moveFastClip);
		}
	}

	public void StopBodyAnimation() {
		for(int i = 0; i < bodyAnimators.Length; i++) {
			bodyAnimators[i].Play(moveSlowClip);
		}
	}

	public void DoIdleMovement() {
		currentState = State.Movement;
		// The target stays inside the bounds band: x from 0 to 300, y from the camera down to 300
		// below it.
		DOTween.Sequence().Append(thisTransform.DOMove(new Vector3(Random.Range(0.0f, 300.0f), Random.Range(cameraTransform.position.y, cameraTransform.position.y + POSITION_BOUND_BOTTOM), thisTransform.position.z), 2.0f)).OnComplete(()=>{
			currentState = State.Idle;
			previousMovementTime = Time.time;
		});
	}

	public void MoveToSide() {
		// DOKill also stops the endless sway started by MoveToCenter.
		thisTransform.DOKill();
		if (this.currentState == State.Movement) { this.currentState = State.Idle; this.StopBodyAnimation(); }
		thisTransform.DOLocalMoveX(450, 0.5f);
	}

	public void MoveToCenter() {
		thisTransform.DOLocalMoveX(200, 0.5f).OnComplete(()=>{
			// After reaching x 200, the crab sways between 200 and 300 forever, taking 1.3 to 1.5
			// s per leg.
			thisTransform.DOLocalMoveX(300.0f, Random.Range(1.3f, 1.5f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		});
	}

	private enum State {
		Idle,
		Movement,
		Attack
	}
}
