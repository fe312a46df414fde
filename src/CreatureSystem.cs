using System;
using Newtonsoft.Json;

/// <summary>
/// Base for creature slot systems. It saves every slot as a JSON string inside one wrapper object.
/// </summary>
public abstract class CreatureSystem : ISaveGameDataHandler {
    public Action OnGameDataLoaded;

    protected int maxCreatureSlots;

    public CreatureSystem() {
        this.CreatureSlots = new CreatureSlot[0];
        // Every instance subscribes to global stat changes on construction.
        MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += GlobalStatsChangedHandler;
    }

    public CreatureSlot[] CreatureSlots { get; protected set; }

    /// <summary>
    /// This only marks stats as stale. The actual recalculation is done by whoever reads the flag.
    /// </summary>
    public bool IsCreatureSlotsRequireRecalculation { get; set; }

    public virtual string GetSaveGameData() {
        CreatureSystemSaveData saveData = new CreatureSystemSaveData();
        saveData.Slots = new string[this.CreatureSlots.Length];
        for (int i = 0; i < this.CreatureSlots.Length; i++) {
            saveData.Slots [i] = this.CreatureSlots [i].GetSaveGameData ();
        }

        return JsonConvert.SerializeObject (saveData);
    }

    /// <summary>
    /// Saved slots beyond the current slot count are skipped. Current slots missing from the save
    /// keep their state. A save with a null Slots array throws.
    /// </summary>
    public virtual void LoadSaveGameData(int versionNumber, string dataString) {
        var saveData = JsonConvert.DeserializeObject<CreatureSystemSaveData> (dataString);
        for (int i = 0; i < saveData.Slots.Length; i++) {
            if (this.CreatureSlots.Length > i) {
                this.CreatureSlots [i].LoadSaveGameData (versionNumber, saveData.Slots [i]);
            }
        }
        IsCreatureSlotsRequireRecalculation = true;
        if (OnGameDataLoaded != null) {
            OnGameDataLoaded ();
        }
    }

    public virtual void UnlockCreatureSlot(int slotIndex) {
        // Indexes at or above maxCreatureSlots are ignored.
        if (slotIndex >= maxCreatureSlots) {
            return;
        }
        UnlockCreatureSlot (CreatureSlots[slotIndex]);
    }

    public virtual void UnlockCreatureSlot(CreatureSlot slot) {
        slot.Unlock ();
    }

    public virtual void RecalculateCreatureSlotStats(CreatureSlot slot) {
        slot.FinalCriticalChance = FormulaCalculations.CalculateCriticalChance (slot);
        slot.FinalCriticalDamage = FormulaCalculations.CalculateCriticalDamage(slot);
        slot.FinalDodgeChance = FormulaCalculations.CalculateDodge (slot);
        slot.FinalDamageVsBoss = FormulaCalculations.CalculateDamageVsBoss(slot);
        slot.FinalSpeed = FormulaCalculations.CalculateSpeed (slot);
    }

    public virtual void RecalculateAllCreatureSlotStats() {
        for (int i = 0; i < CreatureSlots.Length; i++) {
            if (CreatureSlots [i] != null) {
                RecalculateCreatureSlotStats (CreatureSlots [i]);
            }
        }
    }

    public virtual void RecalculateCreatureSlotExtraStats(CreatureSlot slot) {
                slot.FinalCriticalExtraDamage = FormulaCalculations.CalculateCriticalExtraDamage(slot);
    }

    public virtual void RecalculateAllCreatureSlotExtraStats() {
        for (int i = 0; i < CreatureSlots.Length; i++) {
            if (CreatureSlots [i] != null) {
                RecalculateCreatureSlotExtraStats (CreatureSlots [i]);
            }
        }
    }

    public virtual void AddStat(CreatureSlot slot, Stat stat) {
        slot.AddStat (stat);
    }

    public virtual void RemoveStat(CreatureSlot slot, Stat stat) {
        slot.RemoveStat (stat);
    }


    protected virtual void CreatureSlotLockedHandler(CreatureSlot slot) {

    }

    protected virtual void CreatureSlotUnlockedHandler(CreatureSlot slot) {

    }

    protected virtual void CreatureSlotStatsChanged(CreatureSlot slot) {
        RecalculateCreatureSlotStats (slot);
    }

    /// <summary>
    /// The types listed below leave the flag unchanged. Any other type, including any added to
    /// Stat.Type later, marks the slots for recalculation.
    /// </summary>
    void GlobalStatsChangedHandler(Stat.Type statType) {
        // Skip checking when a stat that doesn't affect creature slots changed
        switch (statType) {
        case Stat.Type.SkillNukeCooldownReduce:
        case Stat.Type.SkillAutoSpawnCooldownReduce:
        case Stat.Type.SkillCriticalCooldownReduce:
        case Stat.Type.SkillExtraAutoCooldownReduce:
        case Stat.Type.SkillExtraPlayerCooldownReduce:
        case Stat.Type.SkillGoldCooldownReduce:

        case Stat.Type.SkillAutoSpawnDurationIncrease:
        case Stat.Type.SkillCriticalDurationIncrease:
        case Stat.Type.SkillExtraAutoDurationIncrease:
        case Stat.Type.SkillExtraPlayerDurationIncrease:
        case Stat.Type.SkillGoldAmountIncrease:

        case Stat.Type.BossMonsterGoldDroppedIncrease:
        case Stat.Type.NormalMonsterGoldDroppedIncrease:
        case Stat.Type.AllGoldReceivedIncrease:
        case Stat.Type.GoldenMonsterChanceIncrease:
        case Stat.Type.GoldenMonsterGoldDroppedIncrease:
        case Stat.Type.DoubleFairyChanceIncrease:
        case Stat.Type.FairyIntervalReduce:
        case Stat.Type.RelicsDroppedIncrease:
        case Stat.Type.ProgressDistanceReduced:
        case Stat.Type.PrestigeStartProgress:
        case Stat.Type.BossHealthReduce:
        case Stat.Type.BossTimerSpeedReduce:
        case Stat.Type.BossTimeIncrease:
        case Stat.Type.BubbleShieldOn:
        case Stat.Type.AutoBubbleShieldOn:
        case Stat.Type.SkillTreeGoldDropIncrease:
        case Stat.Type.SkillTreeIdleGoldIncrease:
        case Stat.Type.EvolveRelicIncrease:
        case Stat.Type.PrestigeRelicByArtifactCount:
        case Stat.Type.ArtifactSetRelicIncrease:
        case Stat.Type.FairySkillDurationIncrease:
        case Stat.Type.BossDropPearlChance:
        case Stat.Type.SkillNukeEnhance:
        case Stat.Type.SkillAutoSpawnEnhance:
        case Stat.Type.SkillCriticalEnhance:
        case Stat.Type.SkillExtraAutoEnhance:
        case Stat.Type.SkillExtraPlayerEnhance:
        case Stat.Type.SkillGoldEnhance:
        case Stat.Type.GoldenBossMonsterChance:
        case Stat.Type.ExplodingFairy:
        case Stat.Type.TreasureBlueFairy:
        case Stat.Type.PlayerUniqueCreature:
        case Stat.Type.AutoUniqueCreature:
        case Stat.Type.SpikyVines:
        case Stat.Type.AmethystSpecialSkillSpawnOnTap:
        case Stat.Type.EmeraldSpecialSkillGoldOnCritical:
        case Stat.Type.GarnetSpecialSkillDamageOnDodge:
        case Stat.Type.GoldDropped:
        case Stat.Type.MonsterGoldBoost:
        case Stat.Type.ExtraPlayerCreature:
        case Stat.Type.ExtraAutoCreature:
        case Stat.Type.ConstantDamageToMonster:
        case Stat.Type.KingMountCreature:
            break;
        default:
            IsCreatureSlotsRequireRecalculation = true;
            break;
        }
    }


}
