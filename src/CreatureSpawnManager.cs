using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

public class CreatureSpawnManager : MonoSingleton<CreatureSpawnManager> {
	/// <summary>
	/// Initial size of each spawner's pool; pools created with AutoGrow grow past this when needed.
	/// </summary>
	const int CREATURE_POOL_INITIAL_SIZE = 4;
	/// <summary>
	/// Number of counted taps between amethyst special spawns.
	/// </summary>
	const int AMETHYST_SPECIAL_SPAWN_COUNT = 7;

	public enum SpawnLocationType {
		TapPosition,
		BasePosition,
	}

	// consts
	const float CREATURE_POSITION_GAP = -0.0001f;
	/// <summary>
	/// Wrap point for creaturePositionCounter. Together with CREATURE_POSITION_GAP it keeps spawn z
	/// within 0 to -0.9999.
	/// </summary>
	const int MAX_CREATURE_POSITION_COUNT = 10000;

	public Area autoSpawnArea;
	public Area queenUnlockArea;

	// settings
	public float playerCreatureSpawnCooldown;

	// objects
	public GunnerCrab playerUniqueCreature;
	public LaserCrab autoUniqueCreature;
	KingMount kingMountCreature;

	UnityEngine.Camera gameCamera;
	Transform gameCameraTransform;

	/// <summary>
	/// 200 is only the initial capacity, not a limit.
	/// </summary>
	public List<Creature> allActiveCreatures = new List<Creature> (200);
	Dictionary<AutoCreatureSlot, AutoSpawnCreature> autoSpawnList = new Dictionary<AutoCreatureSlot, AutoSpawnCreature> ();
	Dictionary<SpecialCreatureSlot, AutoSpawnCreature> specialSpawnList = new Dictionary<SpecialCreatureSlot, AutoSpawnCreature> ();

	// variables
	float previousSpawnTime;
	float previousAutoTapSpawnTime;
	int amethystSpecialSpawnCount;

	bool isPlayerSpawnEnabled = true;
	bool isSpawnCreaturesEnabled = true;

	static Audio[] CRAB_SPAWN_SOUNDS = new Audio[] { Audio.CRAB_SPAWN_A, Audio.CRAB_SPAWN_B, Audio.CRAB_SPAWN_C };

	/// <summary>
	/// Static, so it is shared by every spawn path and outlives this instance; Start resets it to
	/// 0.
	/// </summary>
	static int creaturePositionCounter = 0;

	public event Action<Creature> OnPlayerCreatureSpawn;
	public event Action OnQueenSpawnUnlock;

	#region Initialization & Events

	void Start () {
		creaturePositionCounter = 0;

		InputManager.Instance.OnTap += OnTapHandler;

		gameCamera = GameManager.Instance.gameCamera;
		gameCameraTransform = gameCamera.transform;

		kingMountCreature = KingMountManager.Instance.kingMount;

		PollingHelper.Instance.OnLateUpdate += CheckRecalculateCreatureStats;
		GameManager.Instance.OnGamePaused += GameManagerGamePausedHandler;
		GameManager.Instance.OnGameResumed += GameManagerGameResumedHandler;
	}

	void GameManagerGameResumedHandler () {
		// Iterates over a copy, so the loop is unaffected if ResumeCreature adds or removes
		// entries in allActiveCreatures.
		var tempCreatureList = new List<Creature> (allActiveCreatures);
		for (int i = 0; i < tempCreatureList.Count; i++) {
			tempCreatureList [i].ResumeCreature ();
		}
		EnableAllAutoSpawns ();

		// Toggles the components only. A unique creature that was hidden keeps its GameObject
		// inactive.
		autoUniqueCreature.enabled = true;
		playerUniqueCreature.enabled = true;
		kingMountCreature.enabled = true;
	}

	void GameManagerGamePausedHandler () {
		// Iterates over a copy, so the loop is unaffected if PauseCreature changes
		// allActiveCreatures.
		var tempCreatureList = new List<Creature> (allActiveCreatures);
		for (int i = 0; i < tempCreatureList.Count; i++) {
			tempCreatureList [i].PauseCreature ();
		}
		DisableAllAutoSpawns ();

		autoUniqueCreature.enabled = false;
		playerUniqueCreature.enabled = false;
		kingMountCreature.enabled = false;
	}

	/// <summary>
	/// Spawns with force false, so a unique creature that is already visible is not repositioned.
	/// </summary>
	void GlobalStatSystemStatsChangedHandler (Stat.Type statType) {
		if (statType == Stat.Type.AutoUniqueCreature) {
			if (GlobalStatSystem.Instance.AutoUniqueCreature > 0) {
				SpawnAutoUniqueCreature (false);
			} else {
				HideAutoUniqueCreature ();
			}
		} else if (statType == Stat.Type.PlayerUniqueCreature) {
			if (GlobalStatSystem.Instance.PlayerUniqueCreature > 0) {
				SpawnPlayerUniqueCreature (false);
			} else {
				HidePlayerUniqueCreature ();
			}
		}
	}

	/// <summary>
	/// Runs every LateUpdate and cascades dirty flags downward: a dirty auto tier marks the player
	/// tier dirty, and a dirty player tier marks the special tier dirty. The auto and player flags
	/// are cleared only in the last block, so the extra-stats pass below still sees them. Clearing
	/// either flag earlier would skip that pass.
	/// </summary>
	void CheckRecalculateCreatureStats () {
		// creatures from the top need to be recalculated first, since the bottom ones depends on the lower creatures

		// recalculate auto creatures
		if (AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
			// base stats
			AutoCreatureSystem.Instance.RecalculateAllCreatureSlotStats ();
			AutoCreatureSystem.Instance.RecalculateTotalDPS ();

			// mark player creature slots to be recalculate
			PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = true;
		}

		// recalculate player creatures
		if (PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
			// base stats
			PlayerCreatureSystem.Instance.RecalculateAllCreatureSlotStats ();
			PlayerCreatureSystem.Instance.RecalculateAverageStats ();

			// mark special creature slots to be recalculate
			SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = true;
		}

		if (SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
			// base stats
			SpecialCreatureSystem.Instance.RecalculateAllCreatureSlotStats ();
			SpecialCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
		}

		// stats that calculated from higher level creatures are calculated last
		if (AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation || PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation) {
			AutoCreatureSystem.Instance.RecalculateAllCreatureSlotExtraStats ();
			PlayerCreatureSystem.Instance.RecalculateAllCreatureSlotExtraStats ();

			AutoCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
			PlayerCreatureSystem.Instance.IsCreatureSlotsRequireRecalculation = false;
		}
	}

	#endregion

	public void StartGame () {
		EnableAllAutoSpawns ();

		if (GlobalStatSystem.Instance.PlayerUniqueCreature > 0) {
			SpawnPlayerUniqueCreature (true);
		} else {
			HidePlayerUniqueCreature ();
		}

		if (GlobalStatSystem.Instance.AutoUniqueCreature > 0) {
			SpawnAutoUniqueCreature (true);
		} else {
			HideAutoUniqueCreature ();
		}

		// The popup shows when a king mount is owned but its stat is 0 or less, or when its stat
		// is positive but no king mount is owned.
		if (KingMountManager.Instance.HasKingMount && GlobalStatSystem.Instance.KingMountCreature <= 0) {
			HideKingMountCreature ();
			PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP, false);
		} else if (KingMountManager.Instance.HasKingMount) {
			SpawnKingMountCreature (true);
		} else {
			HideKingMountCreature ();
			if (GlobalStatSystem.Instance.KingMountCreature > 0) {
				PopUpManager.Instance.ShowPopUp (PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP, false);
			}
		}

		// Subscribed only here, so stat changes before StartGame are not handled by this manager.
		// Each extra StartGame call adds another subscription.
		GlobalStatSystem.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
	}

	#region Auto Spawning

	public void CreateAutoSpawn (AutoCreatureSlot slot, bool isRandomizeStartTime = false) {
		// A duplicate slot is ignored. A new spawner starts disabled and runs only after
		// EnableAllAutoSpawns.
		if (autoSpawnList.ContainsKey (slot)) {
			return;
		}

		var newAutoSpawn = gameObject.AddComponent<AutoSpawnCreature> ();
		newAutoSpawn.slot = slot;
		newAutoSpawn.autoSpawnArea = autoSpawnArea;
		// The pool's init callback stamps OriginCreatureSlot on each pooled object;
		// SpawnAutoCreature branches on it.
		newAutoSpawn.objectPool = ObjectPoolManager.Instance.CreatePool (slot.CreaturePrefabName, slot.Creature, GameManager.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, (newCreatureObject => {
			
			newCreatureObject.GetComponent<Creature> ().OriginCreatureSlot = slot;
			
		}));
		newAutoSpawn.spawnCreatureFunction = SpawnCreatureFromAuto;

		if (isRandomizeStartTime) {
			newAutoSpawn.RandomizeStartTime ();
		}

		newAutoSpawn.enabled = false;
		autoSpawnList.Add (slot, newAutoSpawn);
	}

	/// <summary>
	/// Same as the AutoCreatureSlot overload, but stored in specialSpawnList.
	/// </summary>
	public void CreateAutoSpawn (SpecialCreatureSlot slot, bool isRandomizeStartTime = false) {
		if (specialSpawnList.ContainsKey (slot)) {
			return;
		}

		var newAutoSpawn = gameObject.AddComponent<AutoSpawnCreature> ();
		newAutoSpawn.slot = slot;
		newAutoSpawn.autoSpawnArea = autoSpawnArea;
		newAutoSpawn.objectPool = ObjectPoolManager.Instance.CreatePool (slot.CreaturePrefabName, slot.Creature, GameManager.Instance.creaturesContainer, CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, (newCreatureObject => {
			
			newCreatureObject.GetComponent<Creature> ().OriginCreatureSlot = slot;
			
		}));
		newAutoSpawn.spawnCreatureFunction = SpawnCreatureFromAuto;

		if (isRandomizeStartTime) {
			newAutoSpawn.RandomizeStartTime ();
		}

		newAutoSpawn.enabled = false;
		specialSpawnList.Add (slot, newAutoSpawn);
	}

	/// <summary>
	/// Covers autoSpawnList only; specialSpawnList entries and their pools stay.
	/// </summary>
	public void DestroyAllAutoSpawns () {

		foreach (var autoSpawnKey in autoSpawnList) {
			ObjectPoolManager.Instance.DestroyPoolImmediate (autoSpawnKey.Value.objectPool);
			Destroy (autoSpawnKey.Value);
		}
		autoSpawnList.Clear ();
	}

	#endregion

	public void CreateAutoSpawnStaggered (CreatureSlot[] slots) {
		StartCoroutine(CreateAutoSpawnStaggeredCoroutine(slots));
	}

	/// <summary>
	/// Skips locked slots and waits a random 0 to 1 s between creations, so the spawners don't tick
	/// in step. Every unlocked entry must be an AutoCreatureSlot, or the cast throws
	/// InvalidCastException.
	/// </summary>
	private System.Collections.IEnumerator CreateAutoSpawnStaggeredCoroutine (CreatureSlot[] slots)
	{
		for (int i = 0; i < slots.Length; i++) {
			if (slots [i].IsLocked) {
				continue;
			}

			CreateAutoSpawn ((AutoCreatureSlot)slots [i], true);
			yield return new WaitForSeconds (UnityEngine.Random.value);
		}
	}

	#region Spawning

	/// <summary>
	/// A null slot picks a random player creature. The object is activated last, after position,
	/// shield and aura are set.
	/// </summary>
	public Creature SpawnPlayerCreature (Vector3 spawnPosition, CreatureSlot slot = null, bool isClone = false) {
		
		GameObject creatureObject;
		if (slot == null) {
			creatureObject = PlayerCreatureSystem.Instance.GetRandomCreature ();
		} else {
			creatureObject = PlayerCreatureSystem.Instance.GetCreature (slot);
		}
		var creature = creatureObject.GetComponent<Creature> ();
		creature.Transform.position = new Vector3 (spawnPosition.x, spawnPosition.y, GetNextSpawnedCreaturePositionZ ());
		creature.isClone = isClone;
		// In Special_Charge mode the rotation is reset instead of targeting the monster.
		if (GameManager.Instance.CurrentGameMode == GameManager.GameMode.Special_Charge) {
			creature.Transform.eulerAngles = Vector3.zero;
		} else {
			creature.RetargetMonster (MonsterSystem.Instance.ActiveMonster, true);
		}

		// Clones never get a bubble shield, and their speed multiplier is not set here.
		if (!isClone) {
			var bubbleShieldOn = GlobalStatSystem.Instance.BubbleShieldOn;
			if (bubbleShieldOn > 0) {
				creature.hasBubbleShield = true;

				var newBubbleShield = ObjectPoolManager.Instance.GetPool ("GeneticSplit_BubbleShield").RequestObject ();
				creature.AttachEffect ("GeneticSplit_BubbleShield", newBubbleShield.GetComponent<AttachedEffect> (), false); // temporarily set bombardWhileInvisible to false
				newBubbleShield.SetActive (true);
			} else {
				creature.hasBubbleShield = false;
			}

			// A 25 % increase gives a multiplier of 1.25.
			creature.variableSpeedMultiplier = 1f + GlobalStatSystem.Instance.SpawnedPlayerCreatureSpeedIncrease / 100f;
		} else {
			creature.hasBubbleShield = false;
		}

		// power up: nuke trigger
		if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)
			&& ((NukePowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke)).selectedTalent == NukePowerUp.Talent.Commander)
		{
			var auraObj = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
			creature.AttachEffect("ColossalCrab_CommanderAura", auraObj.GetComponent<AttachedEffect>(), true);
			auraObj.SetActive(true);
		}

		creatureObject.SetActive (true);

		return creature;
	}

	public Creature SpawnAutoCreature (Vector3 spawnPosition, ObjectPool objectPool) {
		var creatureObject = objectPool.RequestObject ();
		var creature = creatureObject.GetComponent<Creature> ();
		creature.Transform.position = new Vector3 (spawnPosition.x, spawnPosition.y, GetNextSpawnedCreaturePositionZ ());
		if (GameManager.Instance.CurrentGameMode == GameManager.GameMode.Special_Charge) {
			creature.Transform.eulerAngles = Vector3.zero;
		} else {
			creature.RetargetMonster (MonsterSystem.Instance.ActiveMonster, true);
		}

		// Auto creatures get a family-specific spawn effect and can get QueenFrenzy. Special
		// creatures always use AutoCreature_Spawn_A and never get frenzy.
		if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature) {
			var autoBubbleShieldOn = GlobalStatSystem.Instance.AutoBubbleShieldOn;
			if (autoBubbleShieldOn > 0) {
				creature.hasBubbleShield = true;

				var newBubbleShield = ObjectPoolManager.Instance.GetPool ("GeneticSplit_BubbleShield_Queen").RequestObject ();
				creature.AttachEffect ("GeneticSplit_BubbleShield", newBubbleShield.GetComponent<AttachedEffect> (), false); // temporarily set bombardWhileInvisible to false
				newBubbleShield.SetActive (true);
			} else {
				creature.hasBubbleShield = false;
			}

			// power up: nuke trigger
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)
				&& ((NukePowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke)).selectedTalent == NukePowerUp.Talent.Commander)
			{
				var auraObj = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
				creature.AttachEffect("ColossalCrab_CommanderAura", auraObj.GetComponent<AttachedEffect>(), true);
				auraObj.SetActive(true);
			}

			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.ExtraAutoCreature)) {
				var frenzyObj = ObjectPoolManager.Instance.GetPool("QueenFrenzy").RequestObject();
				creature.AttachEffect("QueenFrenzy", frenzyObj.GetComponent<AttachedEffect>(), true);

				var frenzyEffect = frenzyObj.GetComponent<QueenFrenzyEffect>();
				frenzyEffect.SetIsEnhanced(GlobalStatSystem.Instance.SkillExtraAutoEnhance > 0);

				frenzyObj.SetActive(true);
			}

			switch (creature.OriginCreatureSlot.CreatureFamily) {
			case Creature.Family.Krill:
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_A, spawnPosition);
				break;
			case Creature.Family.Crab:
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_B, spawnPosition);
				break;
			case Creature.Family.Lobster:
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_C, spawnPosition);
				break;
			}
		} else { // special creatures
			var autoBubbleShieldOn = GlobalStatSystem.Instance.AutoBubbleShieldOn;
			if (autoBubbleShieldOn > 0) {
				creature.hasBubbleShield = true;

				var newBubbleShield = ObjectPoolManager.Instance.GetPool ("GeneticSplit_BubbleShield_Queen").RequestObject ();
				creature.AttachEffect ("GeneticSplit_BubbleShield", newBubbleShield.GetComponent<AttachedEffect> (), false); // temporarily set bombardWhileInvisible to false
				newBubbleShield.SetActive (true);
			} else {
				creature.hasBubbleShield = false;
			}

			// power up: nuke trigger
			if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)
				&& ((NukePowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke)).selectedTalent == NukePowerUp.Talent.Commander)
			{
				var auraObj = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
				creature.AttachEffect("ColossalCrab_CommanderAura", auraObj.GetComponent<AttachedEffect>(), true);
				auraObj.SetActive(true);
			}

			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_Spawn_A, spawnPosition);
		}
		
		creatureObject.SetActive (true);

		return creature;
	}

	/// <summary>
	/// Shadow creatures are always marked as clones. A swarm effect is attached only when the
	/// active talent matches the creature's family.
	/// </summary>
	public Creature SpawnShadowCreature (Vector3 spawnPosition) {
		var creatureObject = PlayerCreatureSystem.Instance.GetRandomShadowCreature ();

		var creature = creatureObject.GetComponent<Creature> ();
		creature.Transform.position = new Vector3 (spawnPosition.x, spawnPosition.y, GetNextSpawnedCreaturePositionZ ());
		creature.isClone = true;
		if (GameManager.Instance.CurrentGameMode == GameManager.GameMode.Special_Charge) {
			creature.Transform.eulerAngles = Vector3.zero;
		} else {
			creature.RetargetMonster (MonsterSystem.Instance.ActiveMonster, true);
		}
		creatureObject.SetActive (true);

		// power up: nuke trigger
		if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.Nuke)
			&& ((NukePowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.Nuke)).selectedTalent == NukePowerUp.Talent.Commander)
		{
			var auraObj = ObjectPoolManager.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
			creature.AttachEffect("ColossalCrab_CommanderAura", auraObj.GetComponent<AttachedEffect>(), true);
			auraObj.SetActive(true);
		}

		// power up: auto spawn
		if (MonoSingleton<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUpType.AutoSpawn)) {
			switch (((AutoSpawnPowerUp)MonoSingleton<PowerUpManager>.Instance.GetPowerUp(PowerUpManager.PowerUpType.AutoSpawn)).selectedTalent) {
			case AutoSpawnPowerUp.Talent.SpeedAndCritical:
				if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Krill) {
					var swarmObj = ObjectPoolManager.Instance.GetPool("ShadowSwarm_AmethystSwarm").RequestObject();
					creature.AttachEffect("ShadowSwarm_AmethystSwarm", swarmObj.GetComponent<AttachedEffect>(), false);
					swarmObj.SetActive(true);
				}
				break;
			case AutoSpawnPowerUp.Talent.SelfDestruct:
				if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Crab) {
					var swarmObj = ObjectPoolManager.Instance.GetPool("ShadowSwarm_EmeraldSwarm").RequestObject();
					creature.AttachEffect("ShadowSwarm_EmeraldSwarm", swarmObj.GetComponent<AttachedEffect>(), false);
					swarmObj.SetActive(true);
				}
				break;
			case AutoSpawnPowerUp.Talent.DodgeAndThorn:
				if (creature.OriginCreatureSlot.CreatureFamily == Creature.Family.Lobster) {
					var swarmObj = ObjectPoolManager.Instance.GetPool("ShadowSwarm_GarnetSwarm").RequestObject();
					creature.AttachEffect("ShadowSwarm_GarnetSwarm", swarmObj.GetComponent<AttachedEffect>(), false);
					swarmObj.SetActive(true);
				}
				break;
			}
		}

		return creature;
	}

	void OnTapHandler (Vector3 tapPosition) {
		if (isPlayerSpawnEnabled) {
			if (!InputManager.Instance.IsAutoTapEnabled) {
				// Manual taps are throttled by playerCreatureSpawnCooldown on a timer separate
				// from auto-tap.
				if (previousSpawnTime + playerCreatureSpawnCooldown <= Time.time) {
					SpawnCreatureFromTap (tapPosition);
					previousSpawnTime = Time.time;
				}
			} else {
				// Auto-tap uses its own timer with an interval of 1 / autoTapsPerSecond; 4 taps
				// per second gives 0.25 s. The division is float, so a rate of 0 gives an infinite
				// interval and auto-taps never spawn.
				if (previousAutoTapSpawnTime + 1f / MonoSingleton<PowerUpManager>.Instance.autoTapSpecialPowerUp.autoTapsPerSecond <= Time.time) {
					SpawnCreatureFromTap (tapPosition);
					previousAutoTapSpawnTime = Time.time;
				}
			}
		}
	}

#endregion

	void SpawnCreatureFromTap (Vector3 tapPosition) {
		// A tap above the camera's y is moved to a random point between the camera's y and 660
		// units below it. Other taps spawn where they land, with z flattened to 0.
		var spawnLocationType = (tapPosition.y > gameCameraTransform.position.y) ? SpawnLocationType.BasePosition : SpawnLocationType.TapPosition;
		Vector3 spawnPosition;
		switch (spawnLocationType) {
		case SpawnLocationType.TapPosition:
			spawnPosition = new Vector3 (tapPosition.x, tapPosition.y, 0f);
			break;
		case SpawnLocationType.BasePosition:
			spawnPosition = new Vector3 (tapPosition.x, gameCameraTransform.position.y + UnityEngine.Random.Range (0f, -660f), 0f);
			break;
		default:
			spawnPosition = new Vector3 (tapPosition.x, tapPosition.y, 0f);
			break;
		}

		var creature = SpawnPlayerCreature (spawnPosition);
		// Extra creatures need ExtraPlayerCreature > 0; SkillExtraPlayerEnhance alone adds none.
		// With 2 and 1, three extras spawn at x +20, +40 and +60, all using the first creature's
		// slot.
		if (GlobalStatSystem.Instance.ExtraPlayerCreature > 0) {
			// +1 extra creature for each count
			for (int i = 0; i < GlobalStatSystem.Instance.ExtraPlayerCreature + GlobalStatSystem.Instance.SkillExtraPlayerEnhance; i++) {
				var extraOffset = Vector3.right * 20f * (i + 1);
				SpawnPlayerCreature (spawnPosition + extraOffset, creature.OriginCreatureSlot);
			}
		}

		// Fires for the first creature only, never for the extras.
		if (OnPlayerCreatureSpawn != null) {
			OnPlayerCreatureSpawn(creature);
		}

		switch (creature.OriginCreatureSlot.CreatureFamily) {
		case Creature.Family.Krill:
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_A, spawnPosition);
			break;
		case Creature.Family.Crab:
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_B, spawnPosition);
			break;
		case Creature.Family.Lobster:
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Spawn_C, spawnPosition);
			break;
		}

		if (!InputManager.Instance.IsAutoTapEnabled) {
			// The sound plays on manual taps only, which keeps auto-tap silent.
			AudioManager.Instance.PlaySoundEffect (RandomEx.Choice (CRAB_SPAWN_SOUNDS));
		}

		// special special skill | update amethyst swarm
		if (GlobalStatSystem.Instance.AmethystSpecialSkillSpawnOnTap > 0) {
			// Counts taps only while the stat is above 0, and keeps its value if the stat drops.
			// Every 7th counted tap spawns AmethystSpecialSkillSpawnOnTap creatures from slot 0 at
			// x -20, -40 and so on, then resets the counter.
			amethystSpecialSpawnCount++;
			if (amethystSpecialSpawnCount >= AMETHYST_SPECIAL_SPAWN_COUNT) {
				// +1 extra creature for each count
				for (int i = 0; i < GlobalStatSystem.Instance.AmethystSpecialSkillSpawnOnTap; i++) {
					var extraOffset = Vector3.left * 20f * (i + 1);
					SpawnPlayerCreature (spawnPosition + extraOffset, PlayerCreatureSystem.Instance.CreatureSlots[0]);
				}
				amethystSpecialSpawnCount = 0;
			}
		}
	}

	void SpawnCreatureFromAuto (Vector3 spawnPosition, ObjectPool objectPool) {
		// +1 extra creature for each count
		for (int i = 0; i < GlobalStatSystem.Instance.ExtraAutoCreature + 1; i++) {
			var extraOffset = Vector3.right * 50f * i;
			SpawnAutoCreature (spawnPosition + extraOffset, objectPool);
		}
	}

	public void PlayerCreatureUnlockedBurstSpawn (CreatureSlot slot) {
		StartCoroutine(PlayerCreatureUnlockedBurstSpawnCoroutine(slot));
	}

	private System.Collections.IEnumerator PlayerCreatureUnlockedBurstSpawnCoroutine (CreatureSlot slot)
	{
		// Spawns 10 creatures, one per 0.1 s of accumulated deltaTime, with the first one
		// immediate. At most one spawns per frame, so at low frame rates the burst lasts longer
		// than 1 s.
		int amount = 0;
		int totalAmount = 10;
		float time = 0f;
		float interval = 0.1f;
		float nextSpawnTime = 0;

		while (amount < totalAmount) {
			if (time >= nextSpawnTime) {
			
				Vector3 autoPos = autoSpawnArea.GetRandomPosition ();
				SpawnPlayerCreature (autoPos, slot);
				switch (slot.CreatureFamily) {
				case Creature.Family.Krill:
					MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Creature_Spawn_A, autoPos);
					break;
				case Creature.Family.Crab:
					MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Creature_Spawn_B, autoPos);
					break;
				case Creature.Family.Lobster:
					MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.Creature_Spawn_C, autoPos);
					break;
				}

				nextSpawnTime = time + interval;

				amount++;
			}

			time += Time.deltaTime;

			yield return new WaitForEndOfFrame ();
		}
	}

	public void RetargetAllToActiveMonster (bool forceRetarget = false) {
		var monster = MonsterSystem.Instance.ActiveMonster;
		for (int i = 0; i < allActiveCreatures.Count; i++) {
			allActiveCreatures [i].RetargetMonster (monster, forceRetarget);
		}
	}

	public void KillAllActive () {
		// Iterates over an array copy so that Die can change the list, which is then cleared.
		var tempArray = allActiveCreatures.ToArray ();
		foreach (var creature in tempArray) {
			creature.Die ();
		}
		allActiveCreatures.Clear ();
	}

	#region Special Auto Creatures

	public void UnlockAutoCreatureSpawn (AutoCreatureSlot slot) {
		var autoPos = MonoSingleton<CreatureSpawnManager>.Instance.queenUnlockArea.GetRandomPosition ();
		EffectsManager.Effects queenUnlockEffect = EffectsManager.Effects.QueenUnlock_A;
		switch (slot.CreatureFamily) {
		case Creature.Family.Krill: queenUnlockEffect = EffectsManager.Effects.QueenUnlock_A; break;
		case Creature.Family.Crab: queenUnlockEffect = EffectsManager.Effects.QueenUnlock_B;  break;
		case Creature.Family.Lobster: queenUnlockEffect = EffectsManager.Effects.QueenUnlock_C;  break;
		}

		if (OnQueenSpawnUnlock != null) {
			OnQueenSpawnUnlock();
		}
		// The creature appears only after the unlock effect completes. It is invincible and held
		// still for 1 s before movement is re-enabled. The slot must already be in autoSpawnList,
		// or the indexer throws KeyNotFoundException.
		MonoSingleton<EffectsManager>.Instance.PlayEffect (queenUnlockEffect, autoPos, onComplete: ()=> {
			var newAutoCreature = SpawnAutoCreature (autoPos, autoSpawnList [slot].objectPool);
			newAutoCreature.DisableMovement ();
			newAutoCreature.isInvincible = true;
			DOTween.Sequence ().AppendInterval (1f).AppendCallback (() => {
				newAutoCreature.EnableMovement ();
			});
		});
		AudioManager.Instance.PlaySoundEffect (Audio.QUEEN_UNLOCK);

		// This runs immediately, not after the effect completes.
		autoSpawnList [slot].ResetPreviousSpawnTime ();
	}

	/// <summary>
	/// Always uses QueenUnlock_A and does not raise OnQueenSpawnUnlock. The slot must already be in
	/// specialSpawnList.
	/// </summary>
	public void UnlockSpecialCreatureSpawn (SpecialCreatureSlot slot) {
		var autoPos = MonoSingleton<CreatureSpawnManager>.Instance.queenUnlockArea.GetRandomPosition ();
		EffectsManager.Effects queenUnlockEffect = EffectsManager.Effects.QueenUnlock_A;

		MonoSingleton<EffectsManager>.Instance.PlayEffect (queenUnlockEffect, autoPos, onComplete: ()=> {
			var newAutoCreature = SpawnAutoCreature (autoPos, specialSpawnList [slot].objectPool);
			newAutoCreature.DisableMovement ();
			newAutoCreature.isInvincible = true;
			DOTween.Sequence ().AppendInterval (1f).AppendCallback (() => {
				newAutoCreature.EnableMovement ();
			});
		});
		AudioManager.Instance.PlaySoundEffect (Audio.QUEEN_UNLOCK);

		specialSpawnList [slot].ResetPreviousSpawnTime ();
	}

	public void EnableAllAutoSpawns () {
		foreach (var autoSpawn in autoSpawnList) {
			autoSpawn.Value.enabled = true;
		}
		foreach (var autoSpawn in specialSpawnList) {
			autoSpawn.Value.enabled = true;
		}
	}

	public void DisableAllAutoSpawns () {
		foreach (var autoSpawn in autoSpawnList) {
			autoSpawn.Value.enabled = false;
		}
		foreach (var autoSpawn in specialSpawnList) {
			autoSpawn.Value.enabled = false;
		}
	}

	/// <summary>
	/// A slot without a spawner is ignored.
	/// </summary>
	public void SetAutoSpawnActive (SpecialCreatureSlot slot, bool active) {
		if (specialSpawnList.ContainsKey(slot)) {
			specialSpawnList[slot].enabled = active;
		}
	}

	/// <summary>
	/// force repositions a creature that is already active. Otherwise an active creature is left
	/// alone.
	/// </summary>
	public void SpawnAutoUniqueCreature (bool force) {
		if (autoUniqueCreature.gameObject.activeSelf && !force) {
			return;
		}

		// Placed at x = 170, 1100 units below the camera. The player unique creature mirrors this
		// at x = -170.
		autoUniqueCreature.transform.position = new Vector3 (170f, gameCameraTransform.position.y - 1100f, 0f);
		autoUniqueCreature.gameObject.SetActive (true);

		autoUniqueCreature.CheckMoveForward ();
		autoUniqueCreature.MoveToCenter ();
	}

	public void SpawnPlayerUniqueCreature (bool force) {
		if (playerUniqueCreature.gameObject.activeSelf && !force) {
			return;
		}

		playerUniqueCreature.transform.position = new Vector3 (-170f, gameCameraTransform.position.y - 1100f, 0f);
		playerUniqueCreature.gameObject.SetActive (true);

		playerUniqueCreature.CheckMoveForward ();
		playerUniqueCreature.MoveToCenter ();
	}

	public void SpawnKingMountCreature (bool force) {
		// Tracks activity through KingMountManager rather than GameObject activeSelf.
		if (KingMountManager.Instance.IsKingMountActive && !force) {
			return;
		}

		kingMountCreature.transform.position = new Vector3 (0f, gameCameraTransform.position.y - 1100f, 0f);
		KingMountManager.Instance.IsKingMountActive = true;

		kingMountCreature.CheckMoveForward (false);
		kingMountCreature.MoveToCenter (false, 1.5f);
	}

	public void HideKingMountCreature () {
		KingMountManager.Instance.IsKingMountActive = false;
	}

	public void HideAutoUniqueCreature () {
		autoUniqueCreature.gameObject.SetActive (false);
	}

	public void HidePlayerUniqueCreature () {
		playerUniqueCreature.gameObject.SetActive (false);
	}

	public void LaunchGarnetSpecialBullet (Vector3 originPosition, Vector3 direction, CreatureSlot slot) {
		// The destination is where the line from the origin along the direction reaches the
		// camera's y + 700.
		var destinationPosition = MathUtils.CalculateLinearPositionAtY (originPosition, direction, gameCameraTransform.position.y + 700f);

		var garnetSpecialBullet = ObjectPoolManager.Instance.GetPool ("GarnetSpecialBullet").RequestObject ();
		var garnetSpecialBulletTransform = garnetSpecialBullet.transform;
		garnetSpecialBulletTransform.position = originPosition;
		garnetSpecialBulletTransform.rotation = Quaternion.FromToRotation (Vector3.up, direction);
		// Speed-based, so 1600 is units per second, not a duration.
		garnetSpecialBulletTransform.DOMove (destinationPosition, 1600f).SetSpeedBased ().OnComplete (() => {

			// The bullet is deactivated before the hit effect and damage are applied.
			garnetSpecialBullet.SetActive (false);
			MonoSingleton<EffectsManager>.Instance.PlayEffect (EffectsManager.Effects.GunnerCrabHit, destinationPosition);

			var monster = MonsterSystem.Instance.ActiveMonster;
			if (monster != null && monster.CurrentState != Monster.State.Invulnerable) {
				bool isCriticalDamage = false;
				isCriticalDamage = RandomEx.Chance (slot.FinalCriticalChance, 100);
				BigNumber criticalDamage = slot.FinalDamage;
				if (isCriticalDamage) {
					float additionalCriticalDamageMultiplier = GlobalStatSystem.Instance.GarnetSpecialSkillDamageOnDodge;
					// A critical hit deals damage × (crit multiplier +
					// GarnetSpecialSkillDamageOnDodge) + crit extra. For example, 100 × (2 + 0.5)
					// + 10 = 260.
					criticalDamage = criticalDamage * (BigNumber)(slot.FinalCriticalDamageMultiplier + additionalCriticalDamageMultiplier) + slot.FinalCriticalExtraDamage;
					MonoSingleton<GameManager>.Instance.ShakeCamera (0.2f, 15, 20, 40f);

					MonoSingleton<StatisticsManager>.Instance.UpdateStatistic (StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1);
				}
				if (monster.type == Monster.Type.Boss || monster.type == Monster.Type.DailyBoss || monster.type == Monster.Type.GoldenBoss || monster.type == Monster.Type.MiniBoss || monster.type == Monster.Type.CoopBoss) {
					// The boss multiplier is applied after the critical step and only when it
					// exceeds 1; for example, 260 × 1.5 = 390.
					if (slot.FinalDamageVsBossMultiplier > 1) {
						criticalDamage *= (BigNumber)slot.FinalDamageVsBossMultiplier;
					}
				}

				BigNumber receivedDamage = monster.ReceiveDamage (criticalDamage);
				// A damage number shows only when the monster actually took damage.
				if (receivedDamage > BigNumber.ZERO) {
					MonoSingleton<UIManager>.Instance.DisplayDamageNumber (receivedDamage, destinationPosition, isCriticalDamage);
				}
			}
		});
		// Activated after the tween is set up.
		garnetSpecialBullet.SetActive (true);
	}

	public void PlayUniqueCreaturesMoveAnimation () {
		playerUniqueCreature.PlayBodyAnimation ();
		autoUniqueCreature.PlayBodyAnimation ();
	}

	public void PlayUniqueCreaturesStopAnimation () {
		playerUniqueCreature.StopBodyAnimation ();
		autoUniqueCreature.StopBodyAnimation ();
	}

	public void PlayUniqueCreaturesMoveSide () {
		playerUniqueCreature.MoveToSide ();
		autoUniqueCreature.MoveToSide ();
		kingMountCreature.MoveToBack (false);
	}

	/// <summary>
	/// Also restricts movement until PlayKingMountMoveCenter lifts the restriction.
	/// </summary>
	public void PlayKingMountMoveBehind () {
		kingMountCreature.MoveToBack (false);
		kingMountCreature.IsMovementRestricted = true;
	}

	public void PlayKingMountMoveCenter () {
		kingMountCreature.IsMovementRestricted = false;
		kingMountCreature.CheckMoveForward (true);
		kingMountCreature.MoveToCenter (true, 1.5f);
	}

	public void PlayUniqueCreaturesMoveCenter () {
		playerUniqueCreature.MoveToCenter ();
		autoUniqueCreature.MoveToCenter ();

		PlayKingMountMoveCenter ();
	}

	#endregion

	#region Misc

	public void EnablePlayerSpawn () {
		isPlayerSpawnEnabled = true;
	}

	public void DisablePlayerSpawn () {
		isPlayerSpawnEnabled = false;
	}

	public void EnableKingMountSkill () {
		kingMountCreature.SkillButtonEnabled = true;
	}

	public void DisableKingMountSkill () {
		kingMountCreature.SkillButtonEnabled = false;
	}

	/// <summary>
	/// Gives each new creature a slightly smaller z so that creatures spawned later sort apart from
	/// earlier ones. The counter steps 0, 1, 2 and so on, giving z = 0, -0.0001, -0.0002, down to
	/// -0.9999. At 10000 it wraps to 0, so a new creature can share a depth with a much older one.
	/// </summary>
	float GetNextSpawnedCreaturePositionZ () {
		float positionZ = creaturePositionCounter * CREATURE_POSITION_GAP;
		creaturePositionCounter++;
		if (creaturePositionCounter >= MAX_CREATURE_POSITION_COUNT) {
			creaturePositionCounter = 0;
		}
		return positionZ;
	}

	#endregion
}
