/*
 * The game's balancing maths: creature damage and stats, upgrade costs, monster health, gold and
 * exp per level, relics, artifact and reset prices. Curves take their coefficients from
 * FormulaSettings, bonuses from GlobalStatSystem (percent values). A level is one block of ten
 * metres of distance.
 */
using System;
using UnityEngine;

public static class FormulaCalculations
{
    private static FormulaSettings Settings { get { return FormulaSettings.Instance; } }

    private static GlobalStatSystem Stats { get { return MonoSingleton<GlobalStatSystem>.Instance; } }

    /// <summary>
    /// Distance 1-10 is level 1, 11-20 level 2, and so on.
    /// </summary>
    public static int GetLevelFromProgress(int progress)
    {
        return (progress - 1) / 10 + 1;
    }

    /// <summary>
    /// value^power as a BigNumber, so exponential curves never overflow.
    /// </summary>
    private static BigNumber Pow(double value, double power)
    {
        double log = power * Math.Log10(value);
        int exponent = (int)Math.Floor(log);
        return new BigNumber(Math.Pow(10, log - exponent), exponent);
    }

    private static float Percent(int percent)
    {
        return 1f + percent / 100f;
    }

    private static int ByFamily(CreatureSlot slot, int krill, int crab, int lobster)
    {
        switch (slot.CreatureFamily)
        {
            case Creature.Family.Krill: return krill;
            case Creature.Family.Crab: return crab;
            case Creature.Family.Lobster: return lobster;
        }
        return 0;
    }

    /// <summary>
    /// The player creature curves are set per family: Krill, Crab, Lobster.
    /// </summary>
    private static T ForFamily<T>(T[] vars, CreatureSlot slot)
    {
        return vars[Mathf.Clamp((int)slot.CreatureFamily - 1, 0, vars.Length - 1)];
    }

    private static bool IsBoss(Monster.Type type)
    {
        return type == Monster.Type.Boss || type == Monster.Type.MiniBoss || type == Monster.Type.GoldenBoss || type == Monster.Type.DailyBoss || type == Monster.Type.CoopBoss;
    }

    #region Creatures

    /// <summary>
    /// Damage of one hit at the given level (an auto creature's damage per second), with every
    /// damage bonus applied. Player creatures use the player curve, others the auto curve.
    /// </summary>
    public static BigNumber CalculateCreatureDamage(CreatureSlot slot, int level, bool usePlayerCreatureFormula)
    {
        GlobalStatSystem stats = Stats;
        int percent = slot.DamageIncrease + stats.AllCreatureDamageIncrease + stats.AllCreatureArtifactDamageIncrease
            + stats.AllCreatureSkillTreeDamageIncrease + stats.AllCreatureMonthlySkillDamageIncrease
            + stats.BodyPartsAllCreatureDamageIncrease + stats.LegPartsAllCreatureDamageIncrease
            + stats.LClawPartsAllCreatureDamageIncrease + stats.RClawPartsAllCreatureDamageIncrease
            + ByFamily(slot, stats.AllKrillDamageIncrease, stats.AllCrabDamageIncrease, stats.AllLobsterDamageIncrease)
            + ByFamily(slot, stats.AllKrillArtifactDamageIncrease, stats.AllCrabArtifactDamageIncrease, stats.AllLobsterArtifactDamageIncrease)
            + ByFamily(slot, stats.AllAmethystSkillTreeDamageIncrease, stats.AllEmeraldSkillTreeDamageIncrease, stats.AllGarnetSkillTreeDamageIncrease)
            + ByFamily(slot, stats.AllAmethystMonthlySkillDamageIncrease, stats.AllEmeraldMonthlySkillDamageIncrease, stats.AllGarnetMonthlySkillDamageIncrease)
            + ByFamily(slot, stats.AllKrillEvolutionBonusDamageIncrease, stats.AllCrabEvolutionBonusDamageIncrease, stats.AllLobsterEvolutionBonusDamageIncrease)
            + ByFamily(slot, stats.AllKrillCrystalBonusDamageIncrease, stats.AllCrabCrystalBonusDamageIncrease, stats.AllLobsterCrystalBonusDamageIncrease);
        int setPercent = stats.AllCreatureCrystalFullSetDamageMultiplierIncrease
            + ByFamily(slot, stats.AllKrillCrystalSetDamageMultiplierIncrease, stats.AllCrabCrystalSetDamageMultiplierIncrease, stats.AllLobsterCrystalSetDamageMultiplierIncrease);
        BigNumber damage;
        if (usePlayerCreatureFormula)
        {
            percent += stats.AllPlayerCreatureArtifactDamageIncrease + stats.AllPlayerCreatureSkillDamageIncrease;
            FormulaSettings.PlayerCreatureDamageVariables vars = ForFamily(Settings.playerCreatureDamageVars, slot);
            damage = slot.BaseDamage * vars.multiplier * (vars.a * level + vars.b) * Pow(vars.x, level - 1);
        }
        else
        {
            percent += stats.AllAutoCreatureDamageIncrease + stats.AllAutoCreatureArtifactDamageIncrease;
            damage = CalculateAutoCreatureDamage(slot as AutoCreatureSlot, level, slot.UseAlternateDamageFormula);
        }
        damage = damage * Percent(percent) * Percent(setPercent) * Percent(stats.AllCreatureBadgesBonusDamageIncrease);
        if (usePlayerCreatureFormula)
        {
            // Evolutions can give player creatures a share of the auto creatures' damage per second.
            damage += AutoCreatureSystem.Instance.TotalAutoCreatureDPS * (stats.AllPlayerCreatureBonusFromAutoDamage / 100f);
        }
        return damage;
    }

    /// <summary>
    /// Damage per second of an auto creature before bonuses: the base damage times the level times
    /// the sum of three exponential terms. After evolving, the alternate formula scales it up.
    /// </summary>
    public static BigNumber CalculateAutoCreatureDamage(AutoCreatureSlot slot, int level, bool useAlternateFormula)
    {
        FormulaSettings.AutoCreatureDamageVariables vars = Settings.autoCreatureDamageVars;
        BigNumber damage = slot.BaseDamage * level * (vars.multiplierX * Pow(vars.powerBaseX, level - 1)
            + vars.multiplierY * Pow(vars.powerBaseY, level - 1) + vars.multiplierZ * Pow(vars.powerBaseZ, level - 1));
        if (useAlternateFormula)
        {
            damage = damage * vars.evolveMultiplier * slot.BaseSetting.alternateDamageMultiplier + vars.evolveConstant;
        }
        return damage;
    }

    /// <summary>
    /// Extra damage that a critical hit adds: a share of the auto creatures' damage per second.
    /// </summary>
    public static BigNumber CalculateCriticalExtraDamage(CreatureSlot slot)
    {
        return AutoCreatureSystem.Instance.TotalAutoCreatureDPS * (Stats.AllAutoCreatureCriticalExtraDamage / 100f);
    }

    /// <summary>
    /// The slot's own value plus the bonus for all creatures and the one for its family.
    /// </summary>
    private static int SlotStat(CreatureSlot slot, int own, int all, int krill, int crab, int lobster)
    {
        return own + all + ByFamily(slot, krill, crab, lobster);
    }

    public static int CalculateCriticalChance(CreatureSlot slot)
    {
        GlobalStatSystem s = Stats;
        return SlotStat(slot, slot.BaseCriticalChance + slot.CriticalChanceIncrease, s.AllCreatureCriticalChanceIncrease, s.AllKrillCriticalChanceIncrease, s.AllCrabCriticalChanceIncrease, s.AllLobsterCriticalChanceIncrease);
    }

    public static int CalculateCriticalDamage(CreatureSlot slot)
    {
        GlobalStatSystem s = Stats;
        return SlotStat(slot, slot.BaseCriticalDamage + slot.CriticalDamageIncrease, s.AllCreatureCriticalDamageIncrease, s.AllKrillCriticalDamageIncrease, s.AllCrabCriticalDamageIncrease, s.AllLobsterCriticalDamageIncrease);
    }

    public static int CalculateDodge(CreatureSlot slot)
    {
        GlobalStatSystem s = Stats;
        return SlotStat(slot, slot.BaseDodge + slot.DodgeChanceIncrease, s.AllCreatureDodgeChanceIncrease, s.AllKrillDodgeChanceIncrease, s.AllCrabDodgeChanceIncrease, s.AllLobsterDodgeChanceIncrease);
    }

    /// <summary>
    /// Garnet creatures and auto creatures have bonuses of their own against bosses.
    /// </summary>
    public static int CalculateDamageVsBoss(CreatureSlot slot)
    {
        GlobalStatSystem s = Stats;
        return SlotStat(slot, slot.DamageVsBoss + (slot is AutoCreatureSlot ? s.AllAutoCreatureDamageVsBoss : 0), s.AllCreatureDamageVsBoss, 0, 0, s.AllLobsterSpecialBossDamage);
    }

    public static float CalculateSpeed(CreatureSlot slot)
    {
        GlobalStatSystem s = Stats;
        return slot.BaseSpeed * Percent(SlotStat(slot, slot.SpeedIncrease, s.AllCreatureSpeedIncrease, s.AllKrillSpeedIncrease, s.AllCrabSpeedIncrease, s.AllLobsterSpeedIncrease));
    }

    /// <summary>
    /// Seconds between two spawns of an auto creature; speed bonuses shorten it.
    /// </summary>
    public static float CalculateSpawnInterval(AutoCreatureSlot slot)
    {
        GlobalStatSystem stats = Stats;
        return slot.SpawnInterval / Percent(slot.SkillSpeedIncrease + stats.AllCreatureSkillSpeedIncrease
            + stats.AllAutoCreatureSkillSpeedIncrease + stats.AllAutoCreatureSpawnSpeedIncrease);
    }

    #endregion

    #region Costs

    private static BigNumber ReduceCost(BigNumber cost)
    {
        return cost * Percent(-Stats.UpgradeCostReduce);
    }

    public static BigNumber CalculateCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        return slot is AutoCreatureSlot ? CalculateAutoCreatureUpgradeCost(slot, level) : CalculatePlayerCreatureUpgradeCost(slot, level);
    }

    /// <summary>
    /// Gold to go from the given level to the next one.
    /// </summary>
    public static BigNumber CalculatePlayerCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        FormulaSettings.PlayerCreatureCostVariables vars = ForFamily(Settings.playerCreatureCostVars, slot);
        return ReduceCost(vars.a * Pow(vars.x, level) + vars.y * level);
    }

    /// <summary>
    /// Gold to go from the given level to the next one; level 0 is the unlock price. The upgrade
    /// that evolves the creature and every one after it cost more.
    /// </summary>
    public static BigNumber CalculateAutoCreatureUpgradeCost(CreatureSlot slot, int level)
    {
        FormulaSettings.AutoCreatureCostVariables vars = Settings.autoCreatureCostVars;
        AutoCreatureSlot autoSlot = (AutoCreatureSlot)slot;
        BigNumber cost = BigNumber.Max(slot.BaseSetting.baseCostBigNumber, slot.BaseSetting.baseCost) * Pow(vars.x, level);
        if (autoSlot.UseAlternateCostFormula)
        {
            cost *= vars.evolveUpgradeMultiplier;
        }
        else if (level >= autoSlot.EvolveLevel)
        {
            cost *= vars.evolveCostMultiplier;
        }
        return ReduceCost(cost);
    }

    /// <summary>
    /// Gold to reach the given level of a power-up.
    /// </summary>
    public static BigNumber CalculatePowerUpUpgradeCost(PowerUp powerUp, int level)
    {
        return ReduceCost(powerUp.BaseCost * Pow(powerUp.CostMultiplier, level - 1));
    }

    /// <summary>
    /// Relics for the next artifact when count artifacts are owned: 1, 4, 9, 16...
    /// </summary>
    public static int CalculateBuyArtifactCost(int count)
    {
        return (count + 1) * (count + 1);
    }

    /// <summary>
    /// Relics to raise an artifact from the given level: x × level^y.
    /// </summary>
    public static int CalculateUpgradeArtifactCost(int level, float costFactorX, float costFactorY)
    {
        return Mathf.RoundToInt(costFactorX * Mathf.Pow(level, costFactorY));
    }

    /// <summary>
    /// Gems to end every running cooldown: one per started minute.
    /// </summary>
    public static float CalculateResetCooldownCost(float remainingSeconds)
    {
        return Mathf.Ceil(remainingSeconds / 60f);
    }

    /// <summary>
    /// Gems to reset the skill tree: five per spent skill point.
    /// </summary>
    public static int CalculateResetSkillTreeCost(int skillPointsSpent)
    {
        return skillPointsSpent * 5;
    }

    #endregion

    #region Monsters

    /// <summary>
    /// Health grows by y per level up to curveLvl and by z after it; bosses have bossMultiplier
    /// times more. For the daily boss, level is the dungeon day and its health that day's
    /// dailyDungeonHealth, as the fireflies that fight it hit for one (five when golden).
    /// </summary>
    public static BigNumber CalculateMonsterHealth(int level, Monster.Type type)
    {
        FormulaSettings.MonsterHealthVariables vars = Settings.monsterHealthVars;
        if (type == Monster.Type.DailyBoss)
        {
            return (int)vars.dailyDungeonHealth[Mathf.Clamp(level - 1, 0, vars.dailyDungeonHealth.Length - 1)];
        }
        int curveLevel = Mathf.Min(level, vars.curveLvl);
        BigNumber health = vars.x * Pow(vars.y, curveLevel - 1) * Pow(vars.z, level - curveLevel);
        if (IsBoss(type))
        {
            health *= vars.bossMultiplier * Percent(-Stats.BossHealthReduce);
        }
        return BigNumber.Round(BigNumber.Max(health, BigNumber.ONE));
    }

    public static BigNumber CalculateMonsterGold(int level, Monster.Type type)
    {
        FormulaSettings.MonsterGoldVariables vars = Settings.monsterGoldVars;
        GlobalStatSystem stats = Stats;
        BigNumber gold = vars.x * Pow(vars.y, level - 1);
        int percent = stats.GoldDropped + stats.SkillTreeGoldDropIncrease + stats.MonthlySkillGoldDroppedIncrease + stats.AllGoldReceivedIncrease;
        if (type == Monster.Type.Golden || type == Monster.Type.GoldenBoss)
        {
            gold *= type == Monster.Type.Golden ? vars.goldenMultiplier : vars.goldenBossMultiplier;
            percent += stats.GoldenMonsterGoldDroppedIncrease;
        }
        else if (IsBoss(type))
        {
            gold *= vars.bossMultiplier;
            percent += stats.BossMonsterGoldDroppedIncrease;
        }
        else
        {
            percent += stats.NormalMonsterGoldDroppedIncrease;
        }
        return BigNumber.Round(BigNumber.Max(gold * Percent(percent), BigNumber.ONE));
    }

    /// <summary>
    /// Co-op exp for defeating a monster of the given difficulty; bosses give five times more.
    /// </summary>
    public static int CalculateMonsterExp(int level, Monster.Type type)
    {
        return level * 10 * (IsBoss(type) ? 5 : 1);
    }

    #endregion

    #region Progression

    /// <summary>
    /// Co-op exp needed to go from the given level to the next.
    /// </summary>
    public static int CalculateExpForCoopLevel(int level)
    {
        return 100 * level;
    }

    public static int CalculateExpForThanks(int thanks)
    {
        return thanks * 5;
    }

    /// <summary>
    /// Monthly event exp needed to go from the given level to the next.
    /// </summary>
    public static int CalculateMonthlyExpRequired(int level)
    {
        return 100 + 50 * level;
    }

    /// <summary>
    /// Prestige relics: one per ten metres of distance.
    /// </summary>
    public static int CalculateRelicsForProgress(int progress)
    {
        return progress / 10;
    }

    /// <summary>
    /// Prestige relics: one per twenty auto creature levels.
    /// </summary>
    public static int CalculateRelicsForTotalQueenLevels(int totalLevels)
    {
        return totalLevels / 20;
    }

    /// <summary>
    /// Prestige bonus on the other relics: PrestigeRelicByArtifactCount percent per owned artifact.
    /// </summary>
    public static int CalculateRelicsForMutationBonus(int relics, int artifactCount)
    {
        return relics * artifactCount * Stats.PrestigeRelicByArtifactCount / 100;
    }

    public static int CalculateTotalRelicsAmount(int totalQueenLevels, int progress, int artifactCount)
    {
        int relics = CalculateRelicsForTotalQueenLevels(totalQueenLevels) + CalculateRelicsForProgress(progress);
        return relics + CalculateRelicsForMutationBonus(relics, artifactCount);
    }

    #endregion
}
