using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Co-op boss battle mode! Kill normal reptile bosses & the main reptile
/// </summary>
public class CoopGameManager : MonoSingleton<CoopGameManager> {
	/// <summary>
	/// Taps spawn creatures only in Started, Revived and Tutorial. Deaths and time up count only in
	/// Started and Revived.
	/// </summary>
	public enum GameState{
		PreGame,
		Started,
		TimeUp,
		Revived,
		Ended,
		Tutorial
	};

	private static Audio[] CRAB_SPAWN_SOUNDS = new Audio[] { Audio.CRAB_SPAWN_A, Audio.CRAB_SPAWN_B, Audio.CRAB_SPAWN_C };
	public const float COOP_BATTLE_DURATION = 30f;
	public const float COOP_REVIVE_DURATION = 30f;

	private const int ATTACK_COUNT = 3;
	private const float ATTACK_MIN_INTERVAL = 2f;		// seconds
	private const float ATTACK_START_DELAY = 3f;		// seconds
	private const float LIGHTNING_BUG_X = 400f;
	private const float LIGHTNING_BUG_Y = 700f;
	private const float LIGHTNING_BUG_SPEED = 6000f;
	private const float LIGHTNING_BUG_CORNER_X = 800f;
	private const float LIGHTNING_BUG_CORNER_Y = 1300f;
	private const float LIGHTNING_BUG_WAIT_DURATION = 1f;
	private const int VOLTRON_RELEASE_CHARGES = 5;
	private const int BUBBLE_SHIELD_COUNT = 6;
	private const int BOOST_TAP_COUNT = 75;

	public event Action<Monster> OnCoopMonsterDied;
	public event Action OnEnterCoopMode;
	public event Action OnCoopMonsterRevive;

	public GameState CurrentGameState {get; private set;}
	public Vector2 ScreenSize {get; private set;}
	public bool IsAdFight {get; private set;}
	public int noOfCracker = 5;

	[Header("Cameras")]
	public Camera[] normalModeCameras;
	public Camera[] coopModeCameras;
	public Camera transitionCamera;
	public Transform coopContainerTransform;

	[Header("Monster")]
	public Vector3 monsterSpawnPosition;
	public float monsterHeight;			// Used for spawning and despawning.

	public Tongue tongue;
	public GameObject monsterDeathExplosionEffect;
	public CrackerUtility crackerUtil;
	public RollAttackUtil rollAttackUtil;

	[Header("Creatures")]
	public float playerCustomCreatureSpawnCooldown;
	public Transform playerStartPosition;
	public Transform[] helperStartPositions;
	
	[Header("Others")]
	public SpriteButton teleportButton;
	public VoltronCrabEffect voltronCrabEffect;
	public CoopBoostSpecialPowerUp boostPowerUp;
	public LightningController lightning;

	[Header("UI - HUD")]
	public tk2dTextMesh monsterLevelText;
	public tk2dUIProgressBar monsterHealthBar;
	public tk2dTextMesh monsterHealthText;
	public SectionedProgressBar monsterCooldownBar;
	public tk2dTextMesh monsterTimerText;
	public VoltronProgressBar voltronProgressBar;

	[Header("UI")]
	public GameObject coopUiContainer;
	public GameObject voltronBarObject;

	[Header("Tutorial")]
	public GameObject tutorialContainer;
	public CinematicText cinematicText;
	public CustomCreature[] tutorialHelperCreatures;
	public Area autoSpawnArea;
	public BossMessage tutorialBossMessage;
	public Transform tutorialVictoryTransform;
	public ParticleSystem tutorialStarsParticleEffect;
	public WaitForTapEffect tutorialWaitForTapEffect;

	public Monster ActiveMonster { get { return activeMonster; } }
	private Monster activeMonster;
	private float previousSpawnTime;
	private float[] attackTimes;
	private bool isTimerFrozen;
	private int voltronCharges;
	private int playerCrabCount;
	private int playerTapCount;
	private Coroutine lightningBugCoroutine;
	private ObjectPool LightningBugPool {
		get {
			if ( lightningBugPool == null ) {
				lightningBugPool = ObjectPoolManager.Instance.GetPool( "LightningBug" );
			}
			return lightningBugPool;
		}
	}
	private ObjectPool lightningBugPool;

	private int attackCount;

	protected override void init() {
		base.init();
		CurrentGameState = GameState.PreGame;

		// Both utilities are recreated here, replacing any inspector values, and are tied to the
		// first coop camera.
		crackerUtil = new CrackerUtility();
		crackerUtil.Setup(coopModeCameras[0]);

		rollAttackUtil = new RollAttackUtil();
		rollAttackUtil.Setup(coopModeCameras[0]);
	}

	private void Start() {
		coopUiContainer.SetActive(false);
		// Read from the first coop camera before the cameras are deactivated.
		ScreenSize = coopModeCameras[0].GetViewportSize();
		for ( int i = 0; i < coopModeCameras.Length; i++ ) {
			coopModeCameras[i].gameObject.SetActive(false);
		}

		CoopInputManager.Instance.OnTap += CoopInputManagerTapHandler;
	}

	private void CoopInputManagerTapHandler( Vector3 tapPosition ) {
		if ( CurrentGameState == GameState.Started || CurrentGameState == GameState.Revived ) {
			// Taps are counted before the cooldown check, so taps during cooldown still count
			// toward the boost. Every 75th tap activates it and the count restarts.
			if ( GlobalStatSystem.Instance.CustomCreatureBoost > 0 ) {
				playerTapCount++;
				if ( playerTapCount >= BOOST_TAP_COUNT ) {
					boostPowerUp.Activate();
					playerTapCount = 0;
				}
			}

			if ( previousSpawnTime + playerCustomCreatureSpawnCooldown <= Time.time ) {
				Vector3 spawnPosition;
				// Taps above the container keep their x but move to a random height 0 to 660 units
				// below the container's position.
				if ( tapPosition.y > coopContainerTransform.position.y ) {
					spawnPosition = new Vector3(tapPosition.x, coopContainerTransform.position.y + UnityEngine.Random.Range(0f, -660f), 0f);
				} else {
					spawnPosition = new Vector3(tapPosition.x, tapPosition.y, 0f);
				}

				int spawnCount = 1;
				if ( GlobalStatSystem.Instance.ExtraCustomCreature > 0 ) {
					// Each full 100 of ExtraCustomCreature adds a guaranteed creature, and the
					// remainder is a percent chance of one more. Example: 250 gives 1 + 2
					// creatures plus a 50% chance of a fourth.
					spawnCount += GlobalStatSystem.Instance.ExtraCustomCreature / 100;
					spawnCount += RandomEx.Chance(GlobalStatSystem.Instance.ExtraCustomCreature % 100, 100) ? 1 : 0;
				}

				EffectsManager.Effects spawnEffect = EffectsManager.Effects.AutoCreature_Spawn_A;
				for ( int i = 0; i < spawnCount; i++ ) {
					// Each extra creature is shifted 20 units right so they don't stack on one
					// point.
					Vector3 xOffset = Vector3.right * 20 * i;
					Creature creature = CustomCreatureManager.Instance.SpawnPlayerCustomCreature(spawnPosition + xOffset);
					// Only the last creature's spawn effect is kept, and it is played once at the
					// tap point below.
					spawnEffect = creature.spawnEffect;

					// Bubbleshield check
					if ( GlobalStatSystem.Instance.CustomCreatureBubbleShield > 0 ) {
						// Counts creatures, not taps, and carries over between taps, so every
						// sixth creature spawned gets a bubble shield. It is reset when the mode
						// is entered or restarted.
						playerCrabCount++;
						if ( playerCrabCount >= BUBBLE_SHIELD_COUNT ) {
							creature.hasBubbleShield = true;

							// Attach effect
							GameObject bubbleShieldObject = ObjectPoolManager.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
							creature.AttachEffect("GeneticSplit_BubbleShield", bubbleShieldObject.GetComponent<AttachedEffect>(), false);
							bubbleShieldObject.SetActive(true);

							playerCrabCount = 0;
						}
					}

					if ( boostPowerUp.IsActive ) {
						GameObject boostAuraObject = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura_King").RequestObject();
						creature.AttachEffect("ColossalCrab_CommanderAura", boostAuraObject.GetComponent<AttachedEffect>(), true);
						boostAuraObject.SetActive(true);
					}
				}

				EffectsManager.Instance.PlayEffect(spawnEffect, spawnPosition, null, null, null, false, null, null);
				AudioManager.Instance.PlaySoundEffect(RandomEx.Choice(CRAB_SPAWN_SOUNDS), false, 1f);

				previousSpawnTime = Time.time;
			}
		} else if ( CurrentGameState == GameState.Tutorial ) {
			if ( previousSpawnTime + playerCustomCreatureSpawnCooldown <= Time.time ) {
				Vector3 spawnPosition;
				if ( tapPosition.y > coopContainerTransform.position.y ) {
					spawnPosition = new Vector3(tapPosition.x, coopContainerTransform.position.y + UnityEngine.Random.Range(0f, -660f), 0f);
				} else {
					spawnPosition = new Vector3(tapPosition.x, tapPosition.y, 0f);
				}
				Creature creature = CreatureSpawnManager.Instance.SpawnPlayerCreature(spawnPosition);

				// Families other than these three spawn without an effect.
				switch (creature.OriginCreatureSlot.CreatureFamily) {
					case Creature.Family.Krill:
						EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_A, spawnPosition);
						break;
					case Creature.Family.Crab:
						EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_B, spawnPosition);
						break;
					case Creature.Family.Lobster:
						EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_C, spawnPosition);
						break;
				}
				AudioManager.Instance.PlaySoundEffect(RandomEx.Choice(CRAB_SPAWN_SOUNDS), false, 1f);

				previousSpawnTime = Time.time;
			}
		}
	}


	/// <summary>
	/// Unsubscribing first makes each bug pay out once. Hiding the object tells SpawnLightningBug
	/// the bug was caught, so no exit sound plays.
	/// </summary>
	private void LightningBugTapHandler(LightningBug lightningBug) {
		lightningBug.OnTap -= LightningBugTapHandler;
		lightningBug.gameObject.SetActiveWithCheck(false);
		ShowChainLightning(lightningBug.GetTransform().position, activeMonster.GetBodyPosition(), 0.3f);
		AudioManager.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_HIT);
		// Do damage on monster
		activeMonster.ReceiveDamage(CustomCreatureManager.Instance.PlayerCustomCreatureDamage * 5);
		voltronCharges++;
		UpdateVoltronProgressBar(voltronCharges);
		// Every fifth catch fires the combined attack and restarts the count. The attack freezes
		// both countdowns until its effect calls DeactivateVoltron.
		if (voltronCharges >= VOLTRON_RELEASE_CHARGES) {
			ActivateVoltron();
			voltronCharges = 0;
		}
	}


	public void EnterCoopMode() {
		StartCoroutine(EnterCoopModeCoroutine());
	}

	/// <summary>
	/// The transition covers the screen before the cameras switch. PreGame keeps taps ignored and
	/// lets TriggerGameStart run once set-up ends. Per-session counters are reset here, and this is
	/// the only place IsAdFight is cleared.
	/// </summary>
	private IEnumerator EnterCoopModeCoroutine() {
		bool isEffectComplete = false;

		// Transition in
		transitionCamera.gameObject.SetActive(true);
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}

		// Switch active cameras
		for ( int i = 0; i < normalModeCameras.Length; i++ ) {
			normalModeCameras[i].gameObject.SetActive(false);
		}
		for ( int i = 0; i < coopModeCameras.Length; i++ ) {
			coopModeCameras[i].gameObject.SetActive(true);
		}

		CurrentGameState = GameState.PreGame;
		IsAdFight = false;
		voltronCharges = 0;
		playerCrabCount = 0;
		playerTapCount = 0;
		yield return StartCoroutine(GameManager.Instance.LeaveNormalGame());

		// The pools must exist before the spawns below.
		yield return StartCoroutine(CustomCreatureManager.Instance.CreatePlayerCustomCreaturePool());
		if ( GlobalStatSystem.Instance.CustomCreatureAutoSpawn > 0 ) {
			CustomCreatureManager.Instance.CreateShadowCustomCreatureSlot();
			yield return StartCoroutine(CustomCreatureManager.Instance.CreateShadowCustomCreaturePool());
		}
		yield return StartCoroutine(CustomCreatureManager.Instance.CreateHelperCustomCreaturePool(CoopManager.Instance.CoopHelpersList));

		// Spawn creatures before popup shows
		CustomCreature playerCustomCreature = CustomCreatureManager.Instance.SpawnPlayerCustomCreature(playerStartPosition.position);
		playerCustomCreature.DisableMovement();
		CustomCreature[] helperCustomCreatures = new CustomCreature[CoopManager.Instance.CoopHelpersList.Count];
		for ( int i = 0; i < CoopManager.Instance.CoopHelpersList.Count; i++ ) {
			helperCustomCreatures[i] = CustomCreatureManager.Instance.SpawnHelperCustomCreature( helperStartPositions[i].position, i );
			helperCustomCreatures[i].DisableMovement();
		}

		// Show coop ui
		coopUiContainer.SetActiveWithCheck(true);
		voltronBarObject.SetActiveWithCheck(true);

		// Attack times and bar markers use COOP_BATTLE_DURATION, as the countdown does.
		attackTimes = GetRandomBossAttackTimes(COOP_BATTLE_DURATION);
		SetMonsterTimerBar(attackTimes, COOP_BATTLE_DURATION);

		monsterLevelText.SetLanguageFormatText("ui_textformat_reptilelevel", "Game", CoopManager.Instance.SelectedDifficulty);
		UpdateMonsterHealthUI(null);
		UpdateMonsterTimerBar(1f);
		UpdateMonsterTimerText(COOP_BATTLE_DURATION);
		UpdateVoltronProgressBar(voltronCharges);

		// Hide blocking popups
		PopUpManager.Instance.HideAllPopUps();
		UIManager.Instance.HideProcessingOverlay();

		isEffectComplete = false;
		// Transition out
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}
		transitionCamera.gameObject.SetActive(false);

		// Five normal kills make this a boss fight.
		bool isBossMonster = CoopManager.Instance.NormalReptileKillCount >= 5;
		// Spawns monsterHeight above its spot and slides down the same distance over 1 s, becoming
		// stationary when it lands.
		activeMonster = MonsterSystem.Instance.SpawnCoopMonster(monsterSpawnPosition + new Vector3(0, monsterHeight, 0), isBossMonster ? Monster.Type.CoopBoss : Monster.Type.CoopNormal, CoopManager.Instance.SelectedDifficulty, EventsManager.Instance.CheckIsEventActive("EASTER2018_COOPMONSTER"));
		tongue.ChangeTongueTexture(activeMonster.tongueTexture);
		UpdateMonsterHealthUI(activeMonster);
		activeMonster.transform.DOMoveY(-monsterHeight, 1f)
			.SetRelative()
			.SetEase(Ease.InOutSine)
			.OnComplete(() => {
				activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
			});
		activeMonster.OnDied += MonsterDiedHandler;
		activeMonster.OnHealthChanged += MonsterHealthChanged;

		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_BATTLE_START, true);
		var coopBattleStartPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_BATTLE_START) as CoopBattleStartPopUp;
		// The fight starts only after the start popup closes.
		yield return StartCoroutine(coopBattleStartPopUp.WaitForStateClosed());

		// Activate creatures
		playerCustomCreature.RetargetMonster(activeMonster, true);
		playerCustomCreature.EnableMovement();
		for ( int i = 0; i < helperCustomCreatures.Length; i++ ) {
			helperCustomCreatures[i].RetargetMonster(activeMonster, true);
			helperCustomCreatures[i].EnableMovement();
		}

		TriggerGameStart();
	}

	public void LeaveCoopMode() {
		StartCoroutine(LeaveCoopModeCoroutine());
	}

	/// <summary>
	/// Ended is set first, so the tap, death and time-up handlers ignore the teardown.
	/// </summary>
	public IEnumerator LeaveCoopModeCoroutine() {
		CurrentGameState = GameState.Ended;

		bool isEffectComplete = false;

		// Transition in
		transitionCamera.gameObject.SetActive(true);
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}

		for ( int i = 0; i < normalModeCameras.Length; i++ ) {
			normalModeCameras[i].gameObject.SetActive(true);
		}
		for ( int i = 0; i < coopModeCameras.Length; i++ ) {
			coopModeCameras[i].gameObject.SetActive(false);
		}

		// OnDied is unhooked before destroying. Deactivating also stops the countdowns running on
		// the monster.
		activeMonster.OnDied -= MonsterDiedHandler;
		activeMonster.gameObject.SetActive(false);
		Destroy(activeMonster.gameObject);
		activeMonster = null;

		CustomCreatureManager.Instance.KillAllActiveCustomCreatures();
		CustomCreatureManager.Instance.DestroyPlayerCustomCreaturePool();
		CustomCreatureManager.Instance.DestroyHelperCustomCreaturePool();
		CustomCreatureManager.Instance.DestroyShadowCustomCreatureSlot();
		CustomCreatureManager.Instance.DestroyShadowCustomCreaturePool();
		ClearAllObstacles();

		coopUiContainer.SetActiveWithCheck(false);
		CoopInputManager.Instance.IsEnabled = false;

		yield return StartCoroutine(GameManager.Instance.ReturnToNormalGame());
		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_MAIN, true);

		isEffectComplete = false;
		// Transition out
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}
		transitionCamera.gameObject.SetActive(false);
	}

	public void RestartCoopMode() {
		StartCoroutine(RestartCoopModeCoroutine());
	}

	private IEnumerator RestartCoopModeCoroutine() {
		bool isEffectComplete = false;

		// Transition in
		transitionCamera.gameObject.SetActive(true);
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}

		// Restart rebuilds only the helper pool and keeps the player pool from entry.
		activeMonster.OnDied -= MonsterDiedHandler;
		activeMonster.gameObject.SetActive(false);
		Destroy(activeMonster.gameObject);
		activeMonster = null;

		CustomCreatureManager.Instance.KillAllActiveCustomCreatures();
		ClearAllObstacles();
		CustomCreatureManager.Instance.DestroyHelperCustomCreaturePool();

		CoopInputManager.Instance.IsEnabled = false;
		CurrentGameState = GameState.PreGame;
		voltronCharges = 0;
		playerCrabCount = 0;
		playerTapCount = 0;

		yield return StartCoroutine(CustomCreatureManager.Instance.CreateHelperCustomCreaturePool(CoopManager.Instance.CoopHelpersList));

		// Spawn creatures before popup shows
		CustomCreature playerCustomCreature = CustomCreatureManager.Instance.SpawnPlayerCustomCreature(playerStartPosition.position);
		playerCustomCreature.DisableMovement();
		CustomCreature[] helperCustomCreatures = new CustomCreature[CoopManager.Instance.CoopHelpersList.Count];
		for ( int i = 0; i < CoopManager.Instance.CoopHelpersList.Count; i++ ) {
			helperCustomCreatures[i] = CustomCreatureManager.Instance.SpawnHelperCustomCreature( helperStartPositions[i].position, i );
			helperCustomCreatures[i].DisableMovement();
		}

		attackTimes = GetRandomBossAttackTimes(COOP_BATTLE_DURATION);
		SetMonsterTimerBar(attackTimes, COOP_BATTLE_DURATION);

		monsterLevelText.SetLanguageFormatText("ui_textformat_reptilelevel", "Game", CoopManager.Instance.SelectedDifficulty);
		UpdateMonsterHealthUI(null);
		UpdateMonsterTimerBar(1f);
		UpdateMonsterTimerText(COOP_BATTLE_DURATION);
		UpdateVoltronProgressBar(voltronCharges);
		UIManager.Instance.HideProcessingOverlay();

		isEffectComplete = false;
		// Transition out
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}
		transitionCamera.gameObject.SetActive(false);

		// Unlike entry, an ad fight never becomes a boss fight here.
		bool isBossMonster = CoopManager.Instance.NormalReptileKillCount >= 5 && !IsAdFight;
		activeMonster = MonsterSystem.Instance.SpawnCoopMonster(monsterSpawnPosition + new Vector3(0, monsterHeight, 0), isBossMonster ? Monster.Type.CoopBoss : Monster.Type.CoopNormal, CoopManager.Instance.SelectedDifficulty, EventsManager.Instance.CheckIsEventActive("EASTER2018_COOPMONSTER"));
		tongue.ChangeTongueTexture(activeMonster.tongueTexture);
		UpdateMonsterHealthUI(activeMonster);
		activeMonster.transform.DOMoveY(-monsterHeight, 1f)
			.SetRelative()
			.SetEase(Ease.InOutSine)
			.OnComplete(() => {
				activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
			});
		activeMonster.OnDied += MonsterDiedHandler;
		activeMonster.OnHealthChanged += MonsterHealthChanged;

		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_BATTLE_START, true);
		var coopBattleStartPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_BATTLE_START) as CoopBattleStartPopUp;
		yield return StartCoroutine(coopBattleStartPopUp.WaitForStateClosed());

		// Activate creatures
		playerCustomCreature.RetargetMonster(activeMonster, true);
		playerCustomCreature.EnableMovement();
		for ( int i = 0; i < helperCustomCreatures.Length; i++ ) {
			helperCustomCreatures[i].RetargetMonster(activeMonster, true);
			helperCustomCreatures[i].EnableMovement();
		}

		TriggerGameStart();
	}

	/// <summary>
	/// Scripted tutorial. The Tutorial state sends taps to the simple spawner, and the regular
	/// death and time-up handlers ignore it.
	/// </summary>
	public IEnumerator EnterCoopTutorialCoroutine() {
		// Setup for coop mode transition
		tutorialContainer.SetActive(true);
		cinematicText.SetBackgroundAlpha(0);
		cinematicText.SetTextAlpha(0);
		bool isEffectComplete = false;

		// Transition in
		transitionCamera.gameObject.SetActive(true);
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}

		// Switch active cameras
		for ( int i = 0; i < normalModeCameras.Length; i++ ) {
			normalModeCameras[i].gameObject.SetActive(false);
		}
		for ( int i = 0; i < coopModeCameras.Length; i++ ) {
			coopModeCameras[i].gameObject.SetActive(true);
		}

		// Enter coop mode
		CurrentGameState = GameState.Tutorial;

		yield return StartCoroutine(GameManager.Instance.LeaveNormalGame());

		yield return StartCoroutine(CustomCreatureManager.Instance.CreatePlayerCustomCreaturePool());

		// Show coop ui
		coopUiContainer.SetActiveWithCheck(true);
		monsterLevelText.SetLanguageFormatText("ui_textformat_reptilelevel", "Game", 1);
		UpdateMonsterHealthUI(null);
		monsterCooldownBar.gameObject.SetActive(false);
		monsterTimerText.gameObject.SetActive(false);
		UpdateVoltronProgressBar(0);

		isEffectComplete = false;
		// Transition out
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}
		transitionCamera.gameObject.SetActive(false);

		bool isMonsterDead = false;
		Action<Monster> onTutorialMonsterDiedHandler = (Monster m) => {
			DoMonsterExplosion(activeMonster, null);
			isMonsterDead = true;
		};

		// Level 1 normal monster with raised defence. Its death goes to the local handler, so no
		// exp or kill count is recorded.
		activeMonster = MonsterSystem.Instance.SpawnCoopMonster(monsterSpawnPosition + new Vector3(0, monsterHeight, 0), Monster.Type.CoopNormal, 1);
		activeMonster.SetDefenseUp();
		activeMonster.OnHealthChanged += MonsterHealthChanged;
		activeMonster.OnDied += onTutorialMonsterDiedHandler;
		tongue.ChangeTongueTexture(activeMonster.tongueTexture);
		UpdateMonsterHealthUI(activeMonster);
		activeMonster.transform.DOMoveY(-monsterHeight, 1f)
			.SetRelative()
			.SetEase(Ease.InOutSine)
			.OnComplete(() => {
				activeMonster.CurrentMovementState = Monster.MovementState.Stationary;
			});

		// Do tutorial text here
		Sequence cinemSequence = DOTween.Sequence();
		{
			float t = 0;
			cinemSequence
				.InsertCallback(t, () => {
					cinematicText.GetTransform().SetLocalPositionY(300);
					cinematicText.SetBackgroundAlpha(0);
					cinematicText.SetTextAlpha(0);
					cinematicText.SetText(Language.Get("tutorial_coop_cinematic1", "Tutorial"));
				})
				.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(0.5f, 0.3f))
				.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1))
				.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
				.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0, 1));
		}
		cinemSequence.Play();

		yield return cinemSequence.WaitForCompletion();

		CoopInputManager.Instance.IsEnabled = true;
		tutorialWaitForTapEffect.PlayEffect();
		// Waits until the player's taps remove at least 0.15% of health, then input is disabled
		// again.
		while (activeMonster.GetHealthRatio() > 0.9985f) {
			yield return null;
		}
		tutorialWaitForTapEffect.StopEffect();
		CoopInputManager.Instance.IsEnabled = false;

		cinemSequence = DOTween.Sequence();
		{
			float t = 0;
			// All helpers share one slot with fixed damage 2250 and base speed.
			CustomCreatureSlot helperSlot = new CustomCreatureSlot();
			helperSlot.BaseSetting = CreatureSettings.Instance.customCrabBaseSetting;
			helperSlot.CreatureType = UpgradeSystem.CreatureUpgradeType.CustomCreature;
			helperSlot.FinalDamage = new BigNumber(2250);
			helperSlot.FinalSpeed = helperSlot.BaseSetting.baseSpeed;
			for (int i = 0; i < tutorialHelperCreatures.Length; i++ ) {
				tutorialHelperCreatures[i].OriginCreatureSlot = helperSlot;
			}
			cinemSequence
				.InsertCallback(t, () => {
					cinematicText.GetTransform().SetLocalPositionY(300);
					cinematicText.SetTextAlpha(0);
					cinematicText.SetText(Language.Get("tutorial_coop_cinematic2", "Tutorial"));
				})
				.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(0.5f, 0.3f))
				.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1))
				.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
				.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0, 1));

			// Text 2 fades out from 5.5 to 6.5 s. At 6.5 s the monster activates and helpers
			// appear 0.1 s apart in shuffled order. Text 3 runs from 7.5 s to about 14 s.
			t = 6.5f;
			// Start battle here
			cinemSequence.InsertCallback(t, () => {
				activeMonster.Activate();
			});

			tutorialHelperCreatures = tutorialHelperCreatures.Shuffle();
			for ( int i = 0; i < tutorialHelperCreatures.Length; i++ ) {
				// Copied into a loop-local so each callback captures its own creature rather than
				// the shared index.
				CustomCreature tutorialHelperCustomCreature = tutorialHelperCreatures[i];
				cinemSequence.InsertCallback(t + (i * 0.1f), () => {
					EffectsManager.Instance.PlayEffect(tutorialHelperCustomCreature.unlockEffect, tutorialHelperCustomCreature.transform.position, null, null, null, false, null, () => {
						EffectsManager.Instance.PlayEffect(tutorialHelperCustomCreature.spawnEffect, tutorialHelperCustomCreature.transform.position, null, null, null, false, null, null);

						tutorialHelperCustomCreature.RetargetMonster(activeMonster, true);
						tutorialHelperCustomCreature.gameObject.SetActive(true);
						// Helpers stay still until the whole sequence completes.
						tutorialHelperCustomCreature.DisableMovement();
					});
					AudioManager.Instance.PlaySoundEffect(Audio.QUEEN_UNLOCK);
				});
			}

			t = 7.5f;
			cinemSequence
				.InsertCallback(t, () => {
					cinematicText.GetTransform().SetLocalPositionY(300);
					cinematicText.SetTextAlpha(0);
					cinematicText.SetText(Language.Get("tutorial_coop_cinematic3", "Tutorial"));
				})
				.Insert(t + 0.2f, cinematicText.GetBackgroundAlphaTween(0.5f, 0.3f))
				.Insert(t + 0.5f, cinematicText.GetTextAlphaTween(1f, 1))
				.Insert(t + 5.5f, cinematicText.GetBackgroundAlphaTween(0, 1))
				.Insert(t + 5.5f, cinematicText.GetTextAlphaTween(0, 1));
		}
		cinemSequence.Play();

		yield return cinemSequence.WaitForCompletion();

		for ( int i = 0; i < tutorialHelperCreatures.Length; i++ ) {
			tutorialHelperCreatures[i].EnableMovement();
		}

		while ( !isMonsterDead ) {
			yield return null;
		}

		// The victory banner grows over 0.5 s, stars play for 3 s, and it shrinks over 0.2 s.
		tutorialVictoryTransform.localScale = Vector3.zero;
		tutorialVictoryTransform.gameObject.SetActive(true);
		AudioManager.Instance.PlaySoundEffect(Audio.DAILY_DUNGEON_SUCCESS);
		cinemSequence = DOTween.Sequence();
		{
			cinemSequence
				.Append(tutorialVictoryTransform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack))
				.AppendInterval(0.2f)
				.AppendCallback(() => {
					tutorialStarsParticleEffect.Play();
				})
				.AppendInterval(3)
				.AppendCallback(() => {
					tutorialStarsParticleEffect.Stop();
				})
				.Append(tutorialVictoryTransform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutCubic));
		}
		cinemSequence.Play();

		yield return cinemSequence.WaitForCompletion();

		// Leave coop mode
		isEffectComplete = false;
		// Transition in
		transitionCamera.gameObject.SetActive(true);
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionIn, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}

		for ( int i = 0; i < normalModeCameras.Length; i++ ) {
			normalModeCameras[i].gameObject.SetActive(true);
		}
		for ( int i = 0; i < coopModeCameras.Length; i++ ) {
			coopModeCameras[i].gameObject.SetActive(false);
		}

		// Clean monster & creatures
		activeMonster.OnDied -= onTutorialMonsterDiedHandler;
		activeMonster.gameObject.SetActive(false);
		Destroy(activeMonster.gameObject);
		activeMonster = null;

		coopUiContainer.SetActiveWithCheck(false);
		CoopInputManager.Instance.IsEnabled = false;
		CurrentGameState = GameState.Ended;

		yield return StartCoroutine(GameManager.Instance.ReturnToNormalGame());

		isEffectComplete = false;
		// Transition out
		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.CoopSceneTransitionOut, null, null, null, null, false, () => {
			isEffectComplete = true;
		}, null);
		while ( !isEffectComplete ) {
			yield return null;
		}
		transitionCamera.gameObject.SetActive(false);
		// Restores the bars hidden at tutorial start.
		monsterCooldownBar.gameObject.SetActive(true);
		monsterTimerText.gameObject.SetActive(true);
		tutorialContainer.SetActive(false);
	}


	/// <summary>
	/// Spawns at random points of autoSpawnArea every interval seconds until count runs out, never
	/// before the first interval. The inner loop catches up: with interval 0.5, a 1.2 s frame
	/// spawns twice on the next frame.
	/// </summary>
	private IEnumerator AutoSpawnPlayerCustomCreatures( float interval, int count = 100000 ) {
		float t = 0;
		float nextInterval = interval;
		while ( count > 0 ) {
			while ( t >= nextInterval ) {
				Vector3 spawnPosition = autoSpawnArea.GetRandomPosition();
				CustomCreatureManager.Instance.SpawnPlayerCustomCreature(spawnPosition);
				EffectsManager.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_A, spawnPosition, null, null, null, false, null, null);

				nextInterval += interval;
				count--;
			}
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Runs as a coroutine of the monster, so deactivating or destroying the monster ends it. Time
	/// advances only while the monster isn't paused and no combined attack is active. On reaching
	/// seconds it calls TriggerTimeUp, which ignores states other than Started and Revived.
	/// </summary>
	private IEnumerator StartBossTimerCountdown( float seconds ) {
		float elapsedTime = 0f;
		while ( elapsedTime < seconds ) {
			while ( isTimerFrozen ) {
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();

			if ( !activeMonster.IsPaused ) {
				elapsedTime += Time.deltaTime;
				UpdateMonsterTimerBar(elapsedTime / seconds);
				UpdateMonsterTimerText(seconds - elapsedTime);
			}
		}

		TriggerTimeUp();
	}

	/// <summary>
	/// Only isTimerFrozen halts this countdown, not monster pause. An attack fires once elapsed
	/// time strictly passes its mark, and at most one step runs per frame.
	/// </summary>
	private IEnumerator StartBossAttackCountdown( float[] attackTimes, Monster monster ) {
		float elapsedTime = 0f;
		int step = 0;
		while ( step < attackTimes.Length ) {
			while ( isTimerFrozen ) {
				yield return new WaitForEndOfFrame();
			}

			if ( elapsedTime > attackTimes[step] ) {
				StartBossAttack(monster);
				step++;
			}

			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Draws ATTACK_COUNT times in the range ATTACK_START_DELAY to totalTime - ATTACK_MIN_INTERVAL.
	/// If any two fall within ATTACK_MIN_INTERVAL of each other (the bound counts as too close),
	/// the whole set is redrawn. With 30 s the range is 3 to 28 s, so three attacks at least 2 s
	/// apart fit easily. Settings where that many attacks cannot fit would make the loop never end.
	/// </summary>
	private float[] GetRandomBossAttackTimes( float totalTime ) {
		float[] attackTimes;
		bool isConflicting;

		do {
			attackTimes = new float[ATTACK_COUNT];
			isConflicting = false;
			for ( int i = 0; i < attackTimes.Length; i++ ) {
				attackTimes[i] = UnityEngine.Random.Range(ATTACK_START_DELAY, totalTime - ATTACK_MIN_INTERVAL);
				for ( int j = 0; j < i; j++ ) {
					var c = attackTimes[i] - attackTimes[j];
					if ( c <= ATTACK_MIN_INTERVAL && c >= -ATTACK_MIN_INTERVAL ) {
						isConflicting = true;
					}
				}
			}
		} while ( isConflicting );

		// Sorting is required. StartBossAttackCountdown walks the times in order, and
		// SetMonsterTimerBar expects them ascending.
		Array.Sort(attackTimes);
		return attackTimes;
	}

	/// <summary>
	/// Every attack attempt in Normal state raises attackCount, including a tongue swipe skipped
	/// for a missing tongue. RollAttack receives the count.
	/// </summary>
	public void StartBossAttack( Monster monster ) {
		if ( monster.CurrentState == Monster.State.Alive ) {
			// Do attack check here...
			attackCount++;
			switch ( monster.attackType ) {
				case Monster.AttackType.TongueSwipe:
					if ( tongue == null ) {
						return;
					}
					tongue.RandomizeTongueAttackAnimation();
					tongue.StartTongueAttack();
					AudioManager.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK);
					break;
				case Monster.AttackType.FreezeWave:
					EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Monster_FreezeWave, monster.GetBodyPosition(), null, null, null, false, null, null);
					AudioManager.Instance.PlaySoundEffect(Audio.DAILY_BOSS_ROAR);
					break;
				case Monster.AttackType.CrackerBomb:
					// Started on the monster, so the volley stops with it.
					monster.StartCoroutine(LaunchRoutine(monster, 0.1f));
					break;
				case Monster.AttackType.RollAttack:
					rollAttackUtil.DoRollAttack(monster, attackCount);
					break;
			}
		}
	}

	/// <summary>
	/// Launches one cracker per point with interval seconds between launches. With 5 crackers and
	/// 0.1 s the volley spans about 0.5 s.
	/// </summary>
	private IEnumerator LaunchRoutine(Monster monster, float interval) {
		var points = crackerUtil.CrackerPoints(coopModeCameras[0], noOfCracker);
		AudioManager.Instance.PlaySoundEffect(Audio.FIREWORK_LAUNCH);
		for ( int i = 0; i < points.Length; i++ ) {
			var cracker = ObjectPoolManager.Instance.GetPool("Cracker").RequestObject();
			cracker.transform.position = monster.transform.position;

			var crackerBomb = cracker.GetComponent<CrackerBomb>();

			// Bombs leave from 0.95 body radius below the monster's centre. The third argument is
			// the height 1.5 radii below the centre.
			Vector3 mouthPos = monster.transform.position - new Vector3(0, monster.GetBodyRadius() * 0.95f, 0);
			Vector3 targetPos = points[i];
			crackerBomb.LaunchBomb(mouthPos, targetPos, monster.transform.position.y - (monster.GetBodyRadius() * 1.5f));
			cracker.SetActive(true);
			yield return new WaitForSeconds(interval);
		}
	}

	public void StopBossAttack() {
		if ( tongue == null ) {
			return;
		}
		if ( tongue.IsAttacking ) {
			tongue.StopTongueAttack();
		}
	}

	/// <summary>
	/// Runs death handling once. State becomes Ended before any side effect, and deaths after time
	/// up, after leaving or in the tutorial are ignored.
	/// </summary>
	private void MonsterDiedHandler( Monster monster ) {
		if ( (CurrentGameState != GameState.Started && CurrentGameState != GameState.Revived) || activeMonster == null ) {
			return;
		}
		CurrentGameState = GameState.Ended;
		// Stop boss attack
		StopBossAttack();

		DoMonsterExplosion(activeMonster, null);

		// Disable input manager
		CoopInputManager.Instance.IsEnabled = false;

		// Stop spawn creatures
		CustomCreatureManager.Instance.DisableAllAutoSpawns();

		// Store EXP in pending EXP
		int exp = Convert.ToInt32(FormulaCalculations.CalculateMonsterExp(CoopManager.Instance.SelectedDifficulty, monster.type) * (1f + (GlobalStatSystem.Instance.CoopEXPMultiplier / 10000f)));
		if ( EventsManager.Instance.CheckIsEventActive("2XEXP") ) {
			exp *= 2;
		}
		CoopManager.Instance.PoolExp(exp);

		// A boss kill resets the normal-kill count and a normal kill raises it. At 5 the next
		// fight is a boss, so every sixth fight is a boss.
		if ( monster.type == Monster.Type.CoopBoss ) {
			CoopManager.Instance.ResetReptileKillCount();
		} else {
			CoopManager.Instance.IncreaseReptileKillCount();
		}
		StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.HighestCoopLevelDefeated, CoopManager.Instance.SelectedDifficulty);

		// Raised after exp is pooled and kill counts change, before the save.
		if ( OnCoopMonsterDied != null ) {
			OnCoopMonsterDied(monster);
		}

		// Saved before the delayed win popup and event effects.
		GameManager.Instance.SaveGame(includePersistent: true);

		Action showBattleWinPopUpCallback = () => {
			PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_BATTLE_WIN, false);
		};
		// The win popup waits 1 s for the explosion. During seasonal events the trigger effects
		// play first and show it from their completion callback.
		DOVirtual.DelayedCall(1f, () => {
			if ( EventsManager.Instance.CheckIsEventActive("EASTER2018_COOPMONSTER") ) {
				bool isEventComplete = false;
				if ( EventsManager.Instance.CheckIsEventActive("EASTER2018_COOP") && !MissionManager.Instance.CoopEventMission.IsMissionComplete ) {
					EffectsManager.Effects bossEffect = (monster.type == Monster.Type.CoopBoss) ? EffectsManager.Effects.CoopEventTriggerDouble : EffectsManager.Effects.CoopEventTrigger;
					EffectsManager.Instance.PlayEffect(bossEffect, null, null, null, null, false, showBattleWinPopUpCallback, null);
				} else if ( EventsManager.Instance.CheckIsEventActive("CNY2018_COOP2") && !MissionManager.Instance.Coop2EventMission.IsMissionComplete ) {
					// Check if event mission is complete
					if ( MissionManager.Instance.Coop2EventMission.CurrentProgress >= MissionManager.Instance.Coop2EventMission.FinalTarget ) {
						EventsManager.Instance.CompleteEvent("EASTER2018_COOPMONSTER");
						isEventComplete = true;
					}
					EffectsManager.Effects bossEffect = (monster.type == Monster.Type.CoopBoss) ? EffectsManager.Effects.Coop2EventTriggerDouble : EffectsManager.Effects.Coop2EventTrigger;
					EffectsManager.Instance.PlayEffect(bossEffect, null, null, null, null, false, () => {
						if ( isEventComplete ) {
							EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Coop2EventComplete, null, null, null, null, false, showBattleWinPopUpCallback, null);
						} else {
							showBattleWinPopUpCallback();
						}
					}, null);
				} else {
					showBattleWinPopUpCallback();
				}
			} else {
				showBattleWinPopUpCallback();
			}
		});
	}

	private void MonsterHealthChanged( Monster monster ) {
		UpdateMonsterHealthUI(monster);
	}

	public void TriggerGameStart() {
		if ( CurrentGameState != GameState.PreGame || activeMonster == null ) {
			return;
		}
		CurrentGameState = GameState.Started;
		activeMonster.Activate();
		// Both countdowns run on the monster, so they end when Leave or Restart deactivate it.
		activeMonster.StartCoroutine(StartBossTimerCountdown(COOP_BATTLE_DURATION));
		activeMonster.StartCoroutine(StartBossAttackCountdown(attackTimes, activeMonster));
		// The earliest attack is at least 3 s in, so this reset always happens before the first
		// attack.
		attackCount = 0;

		CoopInputManager.Instance.IsEnabled = true;

		CustomCreatureManager.Instance.EnableAllAutoSpawns();
		lightningBugCoroutine = StartCoroutine( SpawnLightningBug() );

		if ( OnEnterCoopMode != null ) {
			OnEnterCoopMode();
		}
	}

	/// <summary>
	/// The monster is made invulnerable so damage still in flight cannot kill it once time is up.
	/// </summary>
	public void TriggerTimeUp() {
		if ( (CurrentGameState != GameState.Started && CurrentGameState != GameState.Revived) || activeMonster == null ) {
			return;
		}

		CurrentGameState = GameState.TimeUp;
		activeMonster.SetInvulnerable();

		EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Monster_Roar, activeMonster.GetBodyPosition());
		AudioManager.Instance.PlaySoundEffect(Audio.DAILY_BOSS_ROAR);

		CoopInputManager.Instance.IsEnabled = false;
		CustomCreatureManager.Instance.DisableAllAutoSpawns();

		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_BATTLE_FAIL, false);

		if ( lightningBugCoroutine != null ) {
			StopCoroutine( lightningBugCoroutine );
		}
	}

	/// <summary>
	/// Allowed only from TimeUp. The state stays TimeUp until the start popup closes, so taps are
	/// ignored meanwhile.
	/// </summary>
	public void TriggerRevive() {
		if ( CurrentGameState != GameState.TimeUp || activeMonster == null ) {
			return;
		}

		if ( OnCoopMonsterRevive != null ) {
			OnCoopMonsterRevive();
		}

		StartCoroutine(TriggerReviveCoroutine());
	}

	private IEnumerator TriggerReviveCoroutine() {
		// Spawn creatures before popup shows
		CustomCreature playerCustomCreature = CustomCreatureManager.Instance.SpawnPlayerCustomCreature(playerStartPosition.position);
		playerCustomCreature.DisableMovement();
		CustomCreature[] helperCustomCreatures = new CustomCreature[CoopManager.Instance.CoopHelpersList.Count];
		for ( int i = 0; i < CoopManager.Instance.CoopHelpersList.Count; i++ ) {
			helperCustomCreatures[i] = CustomCreatureManager.Instance.SpawnHelperCustomCreature( helperStartPositions[i].position, i );
			helperCustomCreatures[i].DisableMovement();
		}

		// A revive draws fresh attack times and restarts the timer at COOP_REVIVE_DURATION.
		attackTimes = GetRandomBossAttackTimes(COOP_REVIVE_DURATION);
		SetMonsterTimerBar(attackTimes, COOP_REVIVE_DURATION);

		PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_BATTLE_START, true);
		var coopBattleStartPopUp = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_BATTLE_START) as CoopBattleStartPopUp;
		yield return StartCoroutine(coopBattleStartPopUp.WaitForStateClosed());

		CurrentGameState = GameState.Revived;
		activeMonster.Activate();
		activeMonster.StartCoroutine(StartBossTimerCountdown(COOP_REVIVE_DURATION));
		activeMonster.StartCoroutine(StartBossAttackCountdown(attackTimes, activeMonster));

		// Activate creatures
		playerCustomCreature.RetargetMonster(activeMonster, true);
		playerCustomCreature.EnableMovement();
		for ( int i = 0; i < helperCustomCreatures.Length; i++ ) {
			helperCustomCreatures[i].RetargetMonster(activeMonster, true);
			helperCustomCreatures[i].EnableMovement();
		}

		CoopInputManager.Instance.IsEnabled = true;
		CustomCreatureManager.Instance.EnableAllAutoSpawns();

		lightningBugCoroutine = StartCoroutine( SpawnLightningBug() );
	}

	public void TriggerAdFight() {
		IsAdFight = true;
	}
	/// <summary>
	/// Runs only while the fight is Started or Revived, and TriggerTimeUp also stops it directly.
	/// Each bug is awaited until it has flown off, so at most one bug is out at a time. The first
	/// bug comes after 1 to 4 s.
	/// </summary>
	private IEnumerator SpawnLightningBug() {
		float t = 0f;
		float cd = UnityEngine.Random.Range(1f, 4f);
		while ( CurrentGameState == GameState.Started || CurrentGameState == GameState.Revived ) {
			while ( t < cd ) {
				t += Time.deltaTime;
				yield return null;
			}
			// Show effect here
			var lightningBug = LightningBugPool.RequestObject().GetComponent<LightningBug>();
			lightningBug.OnTap += LightningBugTapHandler;
			Vector3 position = new Vector3(UnityEngine.Random.Range(-LIGHTNING_BUG_X, LIGHTNING_BUG_X), UnityEngine.Random.Range(-LIGHTNING_BUG_Y, LIGHTNING_BUG_Y), -0.1f);
			// The entry corner lies in the quadrant opposite the target, so the bug crosses the
			// field (Mathf.Sign gives +1 for 0). The exit is where the same line reaches y =
			// -inCorner.y. Example: target (200, 300) gives entry (-800, -1300) and exit (825,
			// 1300).
			Vector3 inCorner = new Vector3(LIGHTNING_BUG_CORNER_X * Mathf.Sign(-position.x), LIGHTNING_BUG_CORNER_Y * Mathf.Sign(-position.y), -0.1f);
			Vector3 outCorner = MathUtils.CalculateLinearPositionAtY(inCorner, position - inCorner, -inCorner.y);
			// Durations are distance divided by 6000 units/s. In the example that is about 0.31 s
			// in and 0.20 s out.
			float inDuration = (position - inCorner).magnitude / LIGHTNING_BUG_SPEED;
			float outDuration = (outCorner - position).magnitude / LIGHTNING_BUG_SPEED;

			// Atan2(dx, dy) measures from +Y, and the negated angle about Z turns the sprite's up
			// axis along the flight path.
			float angle = Mathf.Atan2(position.x - inCorner.x, position.y - inCorner.y) * Mathf.Rad2Deg;
			lightningBug.GetTransform().rotation = Quaternion.AngleAxis(-angle, Vector3.forward);

			lightningBug.GetTransform().localPosition = inCorner;
			lightningBug.gameObject.SetActiveWithCheck(true);
			yield return DOTween.Sequence()
				.AppendCallback(() => {
					AudioManager.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_IN, false, 1);
				})
				.Append(lightningBug.GetTransform().DOLocalMove(position, inDuration).SetEase(Ease.OutSine))
				.AppendCallback(() => {
					// The bug can be tapped only during its LIGHTNING_BUG_WAIT_DURATION hover.
					lightningBug.SetActive(true);
				})
				.AppendInterval(LIGHTNING_BUG_WAIT_DURATION)
				.AppendCallback(() => {
					lightningBug.SetActive(false);
					// The object is still active only if nobody tapped the bug, because the tap
					// handler hides it.
					if ( lightningBug.gameObject.activeSelf ) {
						AudioManager.Instance.PlaySoundEffect(Audio.LIGHTNING_BUG_OUT, false, 1);
					}
				})
				.Append(lightningBug.GetTransform().DOLocalMove(outCorner, outDuration).SetEase(Ease.InSine))
				.OnComplete(() => {
					lightningBug.OnTap -= LightningBugTapHandler;
					lightningBug.gameObject.SetActiveWithCheck(false);
				})
				.WaitForCompletion();
			// Flight time is subtracted, so flight plus cooldown is 3 to 4 s. Adding the 1 s
			// hover, a new bug appears 4 to 5 s after the previous one. Example: a flight of 0.51
			// s gives a cooldown drawn from 2.49 to 3.49 s.
			float maxCD = 4 - inDuration - outDuration;
			float minCD = 3 - inDuration - outDuration;
			t = 0;
			cd = UnityEngine.Random.Range(minCD, maxCD);
		}
	}

	/// <summary>
	/// isTimerFrozen halts both countdowns until the effect finishes.
	/// </summary>
	private void ActivateVoltron() {
		isTimerFrozen = true;
		voltronCrabEffect.PlayEffect(DeactivateVoltron, null);
	}

	private void DeactivateVoltron() {
		isTimerFrozen = false;
		// Shows charges gathered while the attack played, since the count was reset when it fired.
		UpdateVoltronProgressBar(voltronCharges);
	}

	private Tweener cameraShakeTween;
	private int previousCameraShakePriority;
	/// <summary>
	/// A running shake is replaced only by a higher priority, which completes it first. Equal or
	/// lower priority is dropped. Shakes are horizontal only.
	/// </summary>
	public void ShakeCamera(float duration = 0.2f, float strength = 15f, int vibrato = 20, float randomness = 40f, int priority = 0) {
		bool shouldShake = true;
		if ( cameraShakeTween != null ) {
			if ( cameraShakeTween.IsPlaying() ) {
				if ( priority > previousCameraShakePriority ) {
					cameraShakeTween.Complete();
					shouldShake = true;
				} else {
					shouldShake = false;
				}
			} else {
				shouldShake = true;
			}
		} else {
			shouldShake = true;
		}

		if ( shouldShake ) {
			cameraShakeTween = coopModeCameras[0].DOShakePosition(duration, new Vector3(strength, 0, 0), vibrato, randomness);
			previousCameraShakePriority = priority;
		}
	}

	/// <summary>
	/// The bullet flies at 1600 units/s to where its line reaches LIGHTNING_BUG_Y above the camera.
	/// Damage lands on arrival, on whichever monster is active then, and only in Normal state.
	/// </summary>
	public void LaunchDodgeBullet( Vector3 originPosition, Vector3 direction ) {
		// Calculate destination position
		Vector3 destinationPosition = MathUtils.CalculateLinearPositionAtY(originPosition, direction, coopModeCameras[0].transform.position.y + LIGHTNING_BUG_Y);

		GameObject bulletObject = ObjectPoolManager.Instance.GetPool("GarnetSpecialBullet").RequestObject();
		Transform bulletTransform = bulletObject.transform;
		bulletTransform.position = originPosition;
		bulletTransform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
		bulletTransform.DOMove(destinationPosition, 1600)
			.SetSpeedBased(true)
			.OnComplete(() => {
				bulletObject.SetActive(false);
				EffectsManager.Instance.PlayEffect(EffectsManager.Effects.GunnerCrabHit, destinationPosition);

				Monster monster = activeMonster;
				if (monster != null && monster.CurrentState == Monster.State.Alive) {
					// CustomCreatureDodgeDamage is a percent of player creature damage, so 150
					// gives 1.5×.
					BigNumber damage = CustomCreatureManager.Instance.PlayerCustomCreatureDamage * (BigNumber) (GlobalStatSystem.Instance.CustomCreatureDodgeDamage / 100f);
					var isCritical = false;

					BigNumber finalDamage = monster.ReceiveDamage(damage);
					if (finalDamage > BigNumber.ZERO) {
						UIManager.Instance.DisplayDamageNumber(finalDamage, destinationPosition, isCritical);
					}
				}
			});
		bulletObject.SetActive(true);
	}

	public void LaunchDodgeBullet( Vector3 originPosition, Vector3 direction, CreatureSlot OriginCreatureSlot ) {
		// Calculate destination position
		Vector3 destinationPosition = MathUtils.CalculateLinearPositionAtY(originPosition, direction, coopModeCameras[0].transform.position.y + LIGHTNING_BUG_Y);

		GameObject bulletObject = ObjectPoolManager.Instance.GetPool("GarnetSpecialBullet").RequestObject();
		Transform bulletTransform = bulletObject.transform;
		bulletTransform.position = originPosition;
		bulletTransform.rotation = Quaternion.FromToRotation(Vector3.up, direction);
		bulletTransform.DOMove(destinationPosition, 1600)
			.SetSpeedBased(true)
			.OnComplete(() => {
				bulletObject.SetActive(false);
				EffectsManager.Instance.PlayEffect(EffectsManager.Effects.GunnerCrabHit, destinationPosition);

				Monster monster = activeMonster;
				if (monster != null && monster.CurrentState == Monster.State.Alive) {
					BigNumber damage = CustomCreatureManager.Instance.PlayerCustomCreatureDamage * (BigNumber) (GlobalStatSystem.Instance.CustomCreatureDodgeDamage / 100f);
					// Do criticals
					bool isCritical = RandomEx.Chance(OriginCreatureSlot.FinalCriticalChance, 100);
					if (isCritical) {
						float bonusCriticalDamage = 0;
						damage = (damage * (OriginCreatureSlot.FinalCriticalDamageMultiplier + bonusCriticalDamage)) + OriginCreatureSlot.FinalCriticalExtraDamage;
						ShakeCamera();
						StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1);
					}

					BigNumber finalDamage = monster.ReceiveDamage(damage);
					if (finalDamage > BigNumber.ZERO) {
						UIManager.Instance.DisplayDamageNumber(finalDamage, destinationPosition, isCritical);
					}
				}
			});
		bulletObject.SetActive(true);
	}

	public void ShowChainLightning( Vector3 from, Vector3 target, float duration ) {
		lightning.gameObject.SetActive(true);
		lightning.SetIsSpotVisible(true, true);
		lightning.SetIsGlowVisible(false);
		lightning.SetStartPosition( from );
		lightning.SetTarget( target );
		lightning.ShowLightning(duration);
	}

	private void DoMonsterExplosion(Monster monster, TweenCallback onFinishedCallback) {
		// The position is captured now, so the effect plays where the monster died.
		Vector3 monsterPosition = monster.GetBodyPosition();

		// Completes any earlier explosion sequence (its id is the effect object) so the shared
		// effect isn't moved mid-play.
		DOTween.Complete(monsterDeathExplosionEffect, true);
		var sequence = DOTween.Sequence()
			.AppendCallback(() => {
				EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Monster_Death_Explosion, monsterPosition);
				monsterDeathExplosionEffect.transform.position = monsterPosition;
				monsterDeathExplosionEffect.SetActive(true);
			});
		if (onFinishedCallback != null) {
			sequence
				.AppendInterval(0.5f)
				.AppendCallback(() => {
					onFinishedCallback();
				});
		}
		sequence
			.SetId(monsterDeathExplosionEffect)
			.Play();
	}

	private void ClearAllObstacles() {
		List<GameObject> activeObstacles = ObjectPoolManager.Instance.GetPool("FrozenObstacle").GetAllActiveObjects();
		for ( int i = 0; i < activeObstacles.Count; i++ ) {
			FrozenObstacle frozenObstacle = activeObstacles[i].GetComponent<FrozenObstacle>();
			frozenObstacle.Clear();
		}
	}

	#region UI
	/// <summary>
	/// Null shows an empty bar and 0 HP, used before the monster exists.
	/// </summary>
	public void UpdateMonsterHealthUI( Monster monster ) {
		if ( monster != null ) {
			monsterHealthBar.Value = monster.GetHealthRatio();
			monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp", "Game"), monster.CurrentHealth.ToGameDisplayString()));
		} else {
			monsterHealthBar.Value = 0f;
			monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp", "Game"), "0"));
		}
	}

	/// <summary>
	/// Turns attack times into ascending fractions of the draining bar. The bar drops from 1 to 0,
	/// so an attack at time a sits at 1 - a/total, and the order is reversed to stay ascending.
	/// Example: times {5, 15, 24} of 30 give {0.2, 0.5, 0.833, 1}, and the final 1 closes the last
	/// section.
	/// </summary>
	private void SetMonsterTimerBar(float[] attackTimes, float totalTime) {
		var timeSections = new float[attackTimes.Length + 1];
		for ( int i = 0; i < attackTimes.Length; i++ ) {
			timeSections[attackTimes.Length - 1 - i] = 1f - attackTimes[i] / totalTime;
		}
		timeSections[timeSections.Length - 1] = 1;

		monsterCooldownBar.SetSections(timeSections);
	}

	public void UpdateMonsterTimerBar( float ratio ) {
		// ratio is elapsed/total. The bar drains from 1 to 0, clamped for a last frame that
		// overshoots.
		monsterCooldownBar.Value = Mathf.Clamp01(1f - ratio);
	}

	public void UpdateMonsterTimerText( float seconds ) {
		monsterTimerText.SetText(seconds.ToString("0.0"));
	}

	public void UpdateVoltronProgressBar(int charges) {
		voltronProgressBar.SetVoltronCharges(charges);
	}
	#endregion

	private void OnDrawGizmos() {
		if ( playerStartPosition != null ) {
			Gizmos.color = Color.blue;
			Gizmos.DrawLine(playerStartPosition.position + playerStartPosition.up * 50, playerStartPosition.position + -playerStartPosition.up * 50);
			Gizmos.DrawLine(playerStartPosition.position + -playerStartPosition.right * 25, playerStartPosition.position + playerStartPosition.right * 25);
		}

		Gizmos.color = Color.red;
		for ( int i = 0; i < helperStartPositions.Length; i++ ) {
			Gizmos.DrawLine(helperStartPositions[i].position + helperStartPositions[i].up * 50, helperStartPositions[i].position + -helperStartPositions[i].up * 50);
			Gizmos.DrawLine(helperStartPositions[i].position + -helperStartPositions[i].right * 25, helperStartPositions[i].position + helperStartPositions[i].right * 25);
		}

		Gizmos.color = Color.green;
		// Draws an 800 × 1400 unit box centred on the container.
		Gizmos.DrawWireCube(coopContainerTransform.position, new Vector3(LIGHTNING_BUG_CORNER_X, LIGHTNING_BUG_CORNER_Y + 100, 0));
	}
}
