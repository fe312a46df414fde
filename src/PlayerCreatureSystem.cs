/*
 * Builds one player slot and one shadow slot per configured player creature and keeps an object
 * pool for each base slot. Init creates the system, resets the slots and registers it for saving
 * under "PlayerCreature". When a slot's creature changes, for example after evolutions are loaded
 * or undone, its pool is destroyed and rebuilt. Upgrades and prestige resets move every slot
 * together and then recompute the averages. Random creature requests draw from the base or shadow
 * array using the base slots' spawn weights.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton. It owns one player creature slot per entry in
/// CreatureSettings.PlayerCreatures, a shadow copy of each, their creature pools and the averages
/// of their stats. All slots share one level.
/// </summary>
public class PlayerCreatureSystem : CreatureSystem {

    /// <summary>
    /// Each base slot's pool starts with 20 creatures and grows automatically beyond that.
    /// </summary>
    private const int CREATURE_POOL_INITIAL_SIZE = 20;

    public event Action OnCreatureLevelUpgraded;
    public event Action<int> OnPlayerCrabUpgraded;
    public event Action OnAverageStatsRecalculated;

    public BigNumber AverageDamage = default(BigNumber);
    public int AverageCriticalChance;
    public int AverageCriticalDamage;
    public int AverageDodgeChance;
    public int AverageDamageVsBoss;
    public float AverageSpeed;

    private static PlayerCreatureSystem instance;

    private Dictionary<CreatureSlot, ObjectPool> creaturePools = new Dictionary<CreatureSlot, ObjectPool>();

    /// <summary>
    /// Every access goes through Init, so the first use of Instance builds and registers the
    /// system.
    /// </summary>
    public static PlayerCreatureSystem Instance { get { Init (); return instance; } }

    public static void DestroyInstance() { instance = null; }

    public static void Init() {
        if (instance == null) {
            instance = new PlayerCreatureSystem ();
            // The slots are reset before registration, so the instance is never registered without
            // slots.
            instance.ResetCreatureSlots ();
            SaveGameSystem.Instance.RegisterSaveGameData ("PlayerCreature", instance);
        }
    }

    /// <summary>
    /// The cast holds because ResetCreatureSlots stores a PlayerCreatureSlot array in the base
    /// property.
    /// </summary>
    public new PlayerCreatureSlot[] CreatureSlots {
        get { return (PlayerCreatureSlot[])base.CreatureSlots; }
    }

    public ShadowCreatureSlot[] ShadowCreatureSlots { get; private set; }

    public override void LoadSaveGameData(int versionNumber, string dataString) {
        base.LoadSaveGameData (versionNumber, dataString);
        // Saved evolutions change the slot's creature.
        foreach (var slot in CreatureSlots) {
            // UpdateCreature only changes a slot whose resolved creature differs from the current
            // one, and that change rebuilds the slot's pool.
            UpdateCreature (slot);
        }
    }

    public void ResetCreatureSlots() {
        var baseCreatures = CreatureSettings.Instance.PlayerCreatures;
        // The slot count follows the settings: five PlayerCreatures entries give five base slots
        // and five shadow slots.
        maxCreatureSlots = baseCreatures.Length;

        var slots = new PlayerCreatureSlot[maxCreatureSlots];
        base.CreatureSlots = slots;
        ShadowCreatureSlots = new ShadowCreatureSlot[maxCreatureSlots];
        for (int i = 0; i < maxCreatureSlots; i++) {
            slots [i] = new PlayerCreatureSlot ();
            slots [i].CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
            slots [i].BaseSetting = baseCreatures [i];
            // The handler is attached before ResetCreatureSlot, so a creature change during the
            // reset already creates the slot's pool.
            slots [i].OnCreatureChanged += CreatureSlotCreatureChanged;
            ResetCreatureSlot (slots [i]);
        }

        // Shadows are built after their bases have a creature, and follow them from then on.
        for (int i = 0; i < maxCreatureSlots; i++) {
            ShadowCreatureSlots [i] = new ShadowCreatureSlot ();
            ShadowCreatureSlots [i].CreatureType = UpgradeSystem.CreatureUpgradeType.PlayerCreature;
            ShadowCreatureSlots [i].AssignBaseCreatureSlot (slots [i]);
            // The stats handler is hooked only after the shadow exists.
            slots [i].OnStatsChanged += CreatureSlotStatsChanged;
        }

        IsCreatureSlotsRequireRecalculation = true;
    }

    /// <summary>
    /// Every slot starts again at level 1 without evolutions; slots without a progress requirement
    /// are open from the start.
    /// </summary>
    void ResetCreatureSlot(PlayerCreatureSlot slot) {
        slot.Reset ();
        slot.SetLevel (1);
        // A slot with a requirement of zero or less is unlocked immediately; any other slot stays
        // locked.
        if (slot.UnlockProgressRequirement <= 0) {
            slot.Unlock ();
        }
        UpdateCreature (slot);
    }

    /// <summary>
    /// The slot shows the creature of its latest evolution, or its base creature.
    /// </summary>
    void UpdateCreature(PlayerCreatureSlot slot) {
        // When CurrentTier is above zero, the current evolution's creature takes the place of the
        // base setting's creature.
        var creatureData = slot.CurrentTier > 0 ? slot.CurrentEvolutionData.creatureData : slot.BaseSetting.creatureData;
        // Comparing first means repeated calls with the same creature neither fire the event nor
        // rebuild the pool.
        if (slot.CreatureData != creatureData) {
            slot.ChangeCreatureData (creatureData);
            slot.TriggerCreatureChanged ();
        }
    }

    /// <summary>
    /// Any old pool for the slot is destroyed before a new one replaces it in the dictionary. The
    /// new pool's callback stamps each new creature with its origin slot.
    /// </summary>
    void CreatureSlotCreatureChanged(CreatureSlot slot) {
        ObjectPool pool;
        if (creaturePools.TryGetValue (slot, out pool)) {
            ObjectPoolManager.Instance.DestroyPool (pool);
        }
        creaturePools [slot] = ObjectPoolManager.Instance.CreatePool (slot.CreaturePrefabName, slot.Creature, GameManager.Instance.creaturesContainer,
            CREATURE_POOL_INITIAL_SIZE, ObjectPool.GrowMode.AutoGrow, true, newCreatureObject => { newCreatureObject.GetComponent<Creature> ().OriginCreatureSlot = slot; });
    }

    public override void RecalculateCreatureSlotStats(CreatureSlot slot) {
        base.RecalculateCreatureSlotStats (slot);
        // FinalDamage is computed from the slot's current level after the base recalculation has
        // run.
        slot.FinalDamage = FormulaCalculations.CalculateCreatureDamage (slot, slot.Level, true);
        IsCreatureSlotsRequireRecalculation = true;
        slot.TriggerStatsRecalculated ();
    }

    public override void RecalculateAllCreatureSlotExtraStats() {
        base.RecalculateAllCreatureSlotExtraStats ();
        // The shadow slots are outside CreatureSlots, so their extra stats are recalculated here
        // as well.
        foreach (var slot in ShadowCreatureSlots) {
            RecalculateCreatureSlotExtraStats (slot);
        }
    }

    /// <summary>
    /// Averages over the unlocked slots; with none unlocked every average is zero.
    /// </summary>
    public void RecalculateAverageStats() {
        BigNumber damage = BigNumber.ZERO;
        int criticalChance = 0, criticalDamage = 0, dodgeChance = 0, damageVsBoss = 0, count = 0;
        float speed = 0f;
        foreach (var slot in CreatureSlots) {
            if (slot.IsLocked) {
                continue;
            }
            count++;
            damage += slot.FinalDamage;
            criticalChance += slot.FinalCriticalChance;
            criticalDamage += slot.FinalCriticalDamage;
            dodgeChance += slot.FinalDodgeChance;
            damageVsBoss += slot.FinalDamageVsBoss;
            speed += slot.FinalSpeed;
        }
        // The average uses integer division, so it truncates: unlocked critical chances of 10 and
        // 15 give 25 / 2 = 12. With no slot unlocked the divisor is 1, so every sum of 0 stays 0.
        int divisor = Mathf.Max (count, 1);
        AverageDamage = damage / divisor;
        AverageCriticalChance = criticalChance / divisor;
        AverageCriticalDamage = criticalDamage / divisor;
        AverageDodgeChance = dodgeChance / divisor;
        AverageDamageVsBoss = damageVsBoss / divisor;
        AverageSpeed = speed / divisor;

        if (OnAverageStatsRecalculated != null) {
            OnAverageStatsRecalculated ();
        }
    }

    public BigNumber GetAverageDamage() {
        return AverageDamage;
    }

    public int GetCrabUpgradeLevel() {
        // Slot 0's level stands for all slots, because upgrades and resets change every slot
        // together.
        return CreatureSlots [0].Level;
    }

    public void UpgradeAllCreatures(int levels) {
        foreach (var slot in CreatureSlots) {
            slot.Upgrade (levels);
        }
        // The averages are recomputed before either event fires, so listeners read the new values.
        RecalculateAverageStats ();

        if (OnCreatureLevelUpgraded != null) {
            OnCreatureLevelUpgraded ();
        }
        if (OnPlayerCrabUpgraded != null) {
            OnPlayerCrabUpgraded (levels);
        }
    }

    /// <summary>
    /// Gilding an evolution counts only while a slot has it selected.
    /// </summary>
    public void CheckAndAddGildedStats(string evolutionKey, int gildLevel) {
        foreach (var slot in CreatureSlots) {
            // A matching evolution adds the gild stat once per slot that has it selected. Two
            // slots selecting the same evolution add it twice.
            foreach (var evolutionData in slot.GetSelectedEvolutionData ()) {
                if (evolutionData.creatureData.shortKey == evolutionKey) {
                    AddGildedStats (gildLevel);
                }
            }
        }
    }

    public void AddGildedStats(int gildLevel) {
        // A gild level of zero or less adds nothing.
        if (gildLevel > 0) {
            GlobalStatSystem.Instance.AddStat (new Stat (Stat.Type.EvolutionGildLevels, gildLevel));
        }
    }

    public GameObject GetCreature(CreatureSlot slot) {
        var shadowSlot = slot as ShadowCreatureSlot;
        // A shadow slot uses its own pool. A base slot must already have an entry in
        // creaturePools, or the indexer throws.
        return (shadowSlot != null ? shadowSlot.CreaturePool : creaturePools [slot]).RequestObject ();
    }

    public GameObject GetRandomCreature() {
        return GetCreature (GetRandomSlot (CreatureSlots));
    }

    public GameObject GetRandomShadowCreature() {
        return GetCreature (GetRandomSlot (ShadowCreatureSlots));
    }

    /// <summary>
    /// Picks by the spawn weights of the unlocked base slots; slots[i] must mirror CreatureSlots[i].
    /// </summary>
    CreatureSlot GetRandomSlot(CreatureSlot[] slots) {
        var weights = new int[slots.Length];
        for (int i = 0; i < slots.Length; i++) {
            // Weights always come from the base slots, so a shadow is picked with its base slot's
            // weight. For example, weights of 3 and 1 with the second slot locked become 3 and 0.
            weights [i] = CreatureSlots [i].IsLocked ? 0 : ((PlayerCreatureSlotBaseSetting)CreatureSlots [i].BaseSetting).spawnWeight;
        }
        return RandomEx.WeightedChoice (slots, weights);
    }

    /// <summary>
    /// A new run: evolutions are undone and every slot goes back to level 1.
    /// </summary>
    public void PrestigeReset() {
        foreach (var slot in CreatureSlots) {
            foreach (var evolutionData in slot.GetSelectedEvolutionData ()) {
                foreach (var stat in evolutionData.statBonus) {
                    // The evolution stat bonuses are removed while the selections still list them,
                    // before the selections are cleared.
                    slot.RemoveStat (stat);
                }
            }
            slot.EvolutionSelections.Clear ();
            ResetCreatureSlot (slot);
        }
        // The slot stats are recalculated first because the averages read each slot's final
        // values.
        RecalculateAllCreatureSlotStats ();
        RecalculateAverageStats ();
    }
}
