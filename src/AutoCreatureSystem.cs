using UnityEngine;

/// <summary>
/// Lazily created singleton. It owns one automatic creature slot per entry in
/// CreatureSettings.AutoCreatures.
/// </summary>
public class AutoCreatureSystem : CreatureSystem {

    public event System.Action OnTotalAutoCreatureDPSRecalculated;

    public BigNumber TotalAutoCreatureDPSBeforeSkill;
    public BigNumber TotalAutoCreatureDPS;

    private static AutoCreatureSystem instance;

    /// <summary>
    /// Reading Instance always calls Init, so a new system is created and registered after
    /// DestroyInstance.
    /// </summary>
    public static AutoCreatureSystem Instance
    {
        get
        {
            Init ();
            return instance;
        }
    }

    /// <summary>
    /// Only the reference is dropped. The next access builds a new system, resets the slots and
    /// registers "Crab" with the save system again.
    /// </summary>
    public static void DestroyInstance() {
	    instance = null;
	}

    public static void Init() {
        if (instance == null) {
            instance = new AutoCreatureSystem ();
            instance.ResetCreatureSlots ();
            // The save data is stored under the key "Crab". Changing this key means existing saves
            // no longer reach this handler.
            SaveGameSystem.Instance.RegisterSaveGameData ("Crab", instance);
        }
    }
    
    // ISaveGameDataHandler implementation

    public override string GetSaveGameData() {
	    return base.GetSaveGameData ();
	}

    public override void LoadSaveGameData(int versionNumber, string dataString) {
        base.LoadSaveGameData(versionNumber,dataString);
    }
        
    // End of ISaveGameDataHandler implementation

    public void ResetCreatureSlots() {
        // Unsubscribing the old slots stops them from triggering recalculation after they are
        // replaced. On the first call the array is the empty one made by the base constructor.
        for (int i = 0; i < this.CreatureSlots.Length; i++) {
            this.CreatureSlots [i].OnStatsChanged -= CreatureSlotStatsChanged;
        }
        // Destroy the old spawns
        CreatureSpawnManager.Instance.DestroyAllAutoSpawns();

        // Setup creature slots array
        var baseCreatureSettings = CreatureSettings.Instance;
        var baseCreatures = baseCreatureSettings.AutoCreatures;
        // The slot count always follows the settings. Slots saved beyond this count are dropped on
        // load.
        maxCreatureSlots = baseCreatures.Length;

        this.CreatureSlots = new AutoCreatureSlot[maxCreatureSlots];
        for (int i = 0; i < maxCreatureSlots; i++) {
            this.CreatureSlots [i] = new AutoCreatureSlot();
            this.CreatureSlots [i].CreatureType = UpgradeSystem.CreatureUpgradeType.AutoCreature;
            this.CreatureSlots [i].BaseSetting = baseCreatures [i];

            (this.CreatureSlots [i] as AutoCreatureSlot).SetEvolveLevel(baseCreatureSettings.autoCreatureEvolveLevel);
            // Create new instance of automatic creature spawn
            CreatureSpawnManager.Instance.CreateAutoSpawn(this.CreatureSlots [i] as AutoCreatureSlot, false);
        }

        // Handlers are attached only after every slot is built and spawned, so setup does not
        // trigger recalculation.
        for (int i = 0; i < this.CreatureSlots.Length; i++) {
            this.CreatureSlots[i].OnStatsChanged += CreatureSlotStatsChanged;
        }

        IsCreatureSlotsRequireRecalculation = true;
    }

    public override void RecalculateCreatureSlotStats(CreatureSlot slot) {
        base.RecalculateCreatureSlotStats (slot);

        var s = slot as AutoCreatureSlot;
        // A slot at level 0 deals no damage. The skill bonus percentages add up before being
        // applied, for example 20 + 10 + 5 gives ×1.35.
        if (s.Level > 0) {
            int skillDamageBonusPercent = s.SkillDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureSkillDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllAutoCreatureSkillDamageIncrease;
            s.FinalDPSBeforeSkill = FormulaCalculations.CalculateCreatureDamage(s, s.Level, false);
            s.FinalDPS = s.FinalDPSBeforeSkill * (1f + skillDamageBonusPercent/100f);
        } else {
            s.FinalDPSBeforeSkill = BigNumber.ZERO;
            s.FinalDPS = BigNumber.ZERO;
        }
        s.FinalSpawnInterval = FormulaCalculations.CalculateSpawnInterval(s);
        s.FinalDamage = s.FinalDPS * s.SpawnInterval;

        IsCreatureSlotsRequireRecalculation = true;

        s.TriggerStatsRecalculated();
    }

    /// <summary>
    /// Requires CurrentSkillUnlock to be below the number of skills, otherwise the skills index is
    /// out of range.
    /// </summary>
    public void LearnNextSkill(AutoCreatureSlot slot) {
        AddStat(slot, ((AutoCreatureSlotBaseSetting)slot.BaseSetting).skills[slot.CurrentSkillUnlock].statBonus);
        slot.CurrentSkillUnlock++;
    }

    /// <summary>
    /// Both totals are rebuilt from zero and then listeners are notified, even when nothing
    /// changed.
    /// </summary>
    public void RecalculateTotalDPS() {
        TotalAutoCreatureDPSBeforeSkill = 0;
        TotalAutoCreatureDPS = 0;
        for (int i = 0; i < this.CreatureSlots.Length; i++) {
            TotalAutoCreatureDPSBeforeSkill += (this.CreatureSlots [i] as AutoCreatureSlot).FinalDPSBeforeSkill;
            TotalAutoCreatureDPS += (this.CreatureSlots [i] as AutoCreatureSlot).FinalDPS;
        }

        if (OnTotalAutoCreatureDPSRecalculated != null) {
            OnTotalAutoCreatureDPSRecalculated ();
        }
    }

    public int GetTotalSkillsLearned() {
        int totalSkillsLearned = 0;
        foreach (var slot in CreatureSlots) {
            totalSkillsLearned += (slot as AutoCreatureSlot).CurrentSkillUnlock;
        }
        return totalSkillsLearned;
    }

    public int GetTotalLevels() {
        int totalLevels = 0;
        for (int i = 0; i < CreatureSlots.Length; i++) {
            totalLevels += CreatureSlots [i].Level;
        }
        return totalLevels;
    }

    /// <summary>
    /// Prestige rebuilds every slot from settings, so the existing slot objects are replaced and
    /// their progress is not carried over.
    /// </summary>
    public void PrestigeReset() {
        ResetCreatureSlots ();

    }
}
