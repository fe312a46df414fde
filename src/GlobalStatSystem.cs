/*
 * Holds one running int total per bonus kind and keeps those totals in step with a private list of
 * applied Stat objects. AddStat and RemoveStat both pass the Stat's type and signed amount to
 * UpdateStat, which adds it into the matching field and reports whether that type is handled. Only
 * on success do they change the list and raise OnStatsChanged with the type, so the list always
 * names exactly the Stats whose amounts are counted. The list also blocks applying the same Stat
 * twice. PrestigeReset drops every held Stat except those whose totals it keeps and zeroes a fixed
 * set of totals by direct assignment, without raising the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bonus values live only in the public int fields below and nothing derived or cached is kept, so
/// any reader gets the current sum directly. AddStat, RemoveStat and UpdateStat are virtual, so a
/// derived class may change how a Stat is applied or which types are handled.
/// </summary>
public class GlobalStatSystem : MonoSingleton<GlobalStatSystem>
{
    /// <summary>
    /// Each total is the sum of amount over the Stats applied through AddStat whose type UpdateStat
    /// maps to this field, less any removed. Example: adding two AllCreatureDamageIncrease stats of
    /// 10 and 5 gives 15, and removing the 10 leaves 5. All start at 0. Because the fields are
    /// public, other code can also write them directly, which bypasses the list and the event.
    /// </summary>
    public int AllCreatureDamageIncrease = 0;
    public int AllCreatureCriticalChanceIncrease = 0;
    public int AllCreatureCriticalDamageIncrease = 0;
    public int AllCreatureDodgeChanceIncrease = 0;
    public int AllCreatureSpeedIncrease = 0;
    public int AllCreatureDamageVsBoss = 0;

    /// <summary>
    /// Badge and full-set crystal totals follow the same add and remove path as the block above and
    /// are also zeroed by PrestigeReset.
    /// </summary>
    public int AllCreatureBadgesBonusDamageIncrease = 0;
    public int AllCreatureCrystalFullSetDamageMultiplierIncrease = 0;

    /// <summary>
    /// The krill, crab and lobster blocks share one shape of ten totals each. Each total is fed by
    /// its Stat.Type case in UpdateStat and zeroed in PrestigeReset.
    /// </summary>
    public int AllKrillDamageIncrease = 0;
    public int AllKrillCriticalChanceIncrease = 0;
    public int AllKrillCriticalDamageIncrease = 0;
    public int AllKrillDodgeChanceIncrease = 0;
    public int AllKrillSpeedIncrease = 0;
    public int AllKrillSpecialDamageBySpeed = 0;
    public int AllKrillSpecialCriticalDamageByQueen = 0;
    public int AllKrillEvolutionBonusDamageIncrease = 0;
    public int AllKrillCrystalBonusDamageIncrease = 0;
    public int AllKrillCrystalSetDamageMultiplierIncrease = 0;

    public int AllCrabDamageIncrease = 0;
    public int AllCrabCriticalChanceIncrease = 0;
    public int AllCrabCriticalDamageIncrease = 0;
    public int AllCrabDodgeChanceIncrease = 0;
    public int AllCrabSpeedIncrease = 0;
    public int AllCrabSpecialSelfDestruct = 0;
    /// <summary>
    /// Fed by Stat.Type.AllCrabSpecialGoldDrop, not by a type of this exact name, so a search for
    /// the field name alone will not find its case.
    /// </summary>
    public int AllCrabSpecialGoldDropOnDeath = 0;
    public int AllCrabEvolutionBonusDamageIncrease = 0;
    public int AllCrabCrystalBonusDamageIncrease = 0;
    public int AllCrabCrystalSetDamageMultiplierIncrease = 0;

    public int AllLobsterDamageIncrease = 0;
    public int AllLobsterCriticalChanceIncrease = 0;
    public int AllLobsterCriticalDamageIncrease = 0;
    public int AllLobsterDodgeChanceIncrease = 0;
    public int AllLobsterSpeedIncrease = 0;
    public int AllLobsterSpecialThornDamage = 0;
    public int AllLobsterSpecialBossDamage = 0;
    public int AllLobsterEvolutionBonusDamageIncrease = 0;
    public int AllLobsterCrystalBonusDamageIncrease = 0;
    public int AllLobsterCrystalSetDamageMultiplierIncrease = 0;

    /// <summary>
    /// GoldDropped is zeroed on prestige, while MonsterGoldBoost on the next line is not.
    /// </summary>
    public int GoldDropped = 0;
    /// <summary>
    /// PrestigeReset keeps this total, and its Stats stay in statList too. After a reset they
    /// still count once, re-adding one is ignored as a duplicate, and RemoveStat can still subtract
    /// it.
    /// </summary>
    public int MonsterGoldBoost = 0;
    public int ExtraPlayerCreature = 0;
    public int ExtraAutoCreature = 0;
    public int ConstantDamageToMonster = 0;
    public int AllAutoCreatureDamageIncrease = 0;
    public int AllAutoCreatureDamageVsBoss = 0;
    public int AllAutoCreatureSpawnSpeedIncrease = 0;

    /// <summary>
    /// These totals cover skill damage, skill speed, per-skill cooldown reduction and per-skill
    /// duration. Each is summed from matching Stats and zeroed by PrestigeReset.
    /// </summary>
    public int AllCreatureSkillDamageIncrease = 0;
    public int AllPlayerCreatureSkillDamageIncrease = 0;
    public int AllAutoCreatureSkillDamageIncrease = 0;
    public int AllCreatureSkillSpeedIncrease = 0;
    public int AllPlayerCreatureBonusFromAutoDamage = 0;
    public int AllAutoCreatureSkillSpeedIncrease = 0;
    public int SkillNukeCooldownReduce = 0;
    public int SkillAutoSpawnCooldownReduce = 0;
    public int SkillCriticalCooldownReduce = 0;
    public int SkillExtraAutoCooldownReduce = 0;
    public int SkillExtraPlayerCooldownReduce = 0;
    public int SkillGoldCooldownReduce = 0;

    public int SkillAutoSpawnDurationIncrease = 0;
    public int SkillCriticalDurationIncrease = 0;
    public int SkillExtraAutoDurationIncrease = 0;
    public int SkillExtraPlayerDurationIncrease = 0;
    public int SkillGoldAmountIncrease = 0;

    /// <summary>
    /// Artifact damage totals are split by creature group, player and auto creatures, and are
    /// zeroed on prestige.
    /// </summary>
    public int AllCreatureArtifactDamageIncrease = 0;
    public int AllKrillArtifactDamageIncrease = 0;
    public int AllCrabArtifactDamageIncrease = 0;
    public int AllLobsterArtifactDamageIncrease = 0;
    public int AllPlayerCreatureArtifactDamageIncrease = 0;
    public int AllAutoCreatureArtifactDamageIncrease = 0;

    public int BossMonsterGoldDroppedIncrease = 0;
    public int NormalMonsterGoldDroppedIncrease = 0;
    public int AllGoldReceivedIncrease = 0;
    public int GoldenMonsterChanceIncrease = 0;
    public int GoldenMonsterGoldDroppedIncrease = 0;
    public int DoubleFairyChanceIncrease = 0;
    public int FairyIntervalReduce = 0;
    public int BugIntervalReduce = 0;
    public int RelicsDroppedIncrease = 0;
    public int ProgressDistanceReduced = 0;
    public int UpgradeCostReduce = 0;

    /// <summary>
    /// Boss, progress and shield totals are all zeroed by PrestigeReset.
    /// </summary>
    public int PrestigeStartProgress = 0;
    public int BossHealthReduce = 0;
    public int BossTimerSpeedReduce = 0;
    public int BossTimeIncrease = 0;
    /// <summary>
    /// BubbleShieldOn and AutoBubbleShieldOn are summed like every other total, not set. Two
    /// applied stats of 1 give 2, and removing one leaves 1, so with positive amounts the value
    /// stays above 0 while any such Stat is held.
    /// </summary>
    public int BubbleShieldOn = 0;
    public int AutoBubbleShieldOn = 0;

    public int AllAutoCreatureCriticalExtraDamage = 0;
    public int SpawnedPlayerCreatureSpeedIncrease = 0;
    public int AllAmethystSkillTreeDamageIncrease = 0;
    public int AllEmeraldSkillTreeDamageIncrease = 0;
    public int AllGarnetSkillTreeDamageIncrease = 0;
    public int AllCreatureSkillTreeDamageIncrease = 0;
    public int SkillTreeGoldDropIncrease = 0;
    public int SkillTreeIdleGoldIncrease = 0;

    /// <summary>
    /// Relic, crystal, artifact, fairy and skill-enhance totals are summed the same way and cleared
    /// on prestige, except KingMountCreature below.
    /// </summary>
    public int EvolveRelicIncrease = 0;
    public int PrestigeRelicByArtifactCount = 0;
    public int ArtifactSetRelicIncrease = 0;
    public int CrystalDamageIncrease = 0;
    public int ArtifactDamageIncrease = 0;
    public int FairySkillDurationIncrease = 0;
    public int BossDropPearlChance = 0;
    public int MonsterDeathSpeedBoost = 0;
    public int SkillNukeEnhance = 0;
    public int SkillAutoSpawnEnhance = 0;
    public int SkillCriticalEnhance = 0;
    public int SkillExtraAutoEnhance = 0;
    public int SkillExtraPlayerEnhance = 0;
    public int SkillGoldEnhance = 0;
    public int GoldenBossMonsterChance = 0;
    public int ExplodingFairy = 0;
    public int TreasureBlueFairy = 0;
    public int PlayerUniqueCreature = 0;
    public int AutoUniqueCreature = 0;
    /// <summary>
    /// Its Stat.Type case sits with the King Mount cases in UpdateStat. It is not among the fields
    /// PrestigeReset zeroes, so its total carries over a reset and its Stats stay in statList.
    /// </summary>
    public int KingMountCreature = 0;
    public int SpikyVines = 0;
    public int AmethystSpecialSkillSpawnOnTap = 0;
    public int EmeraldSpecialSkillGoldOnCritical = 0;
    public int GarnetSpecialSkillDamageOnDodge = 0;
    public int EvolutionGildLevels = 0;
    public int SpecialCreatureSkillTreeDamageIncrease = 0;

    //custom
    public int CustomCreatureDamageIncrease = 0;
    /// <summary>
    /// From CustomCreatureDamageIncrease through the last field, PrestigeReset zeroes no total, and
    /// it keeps the matching Stats in statList. So after a reset these totals keep their values,
    /// and adding the same Stat again is ignored as a duplicate. Example: a
    /// CustomCreatureSpeedIncrease of 5 held before a reset stays 5 after it is re-added.
    /// </summary>
    public int CustomCreatureCriticalChanceIncrease = 0;
    public int CustomCreatureCriticalDamageIncrease = 0;
    public int CustomCreatureDodgeChanceIncrease = 0;
    public int CustomCreatureSpeedIncrease = 0;

    /// <summary>
    /// Both coop multipliers are additive sums of Stat amounts, not products, so two stats of 10
    /// give 20.
    /// </summary>
    public int CoopEXPMultiplier = 0;
    public int CoopAllyEXPMultiplier = 0;

    public int CustomCreatureSkillDamageIncrease = 0;
    public int CustomCreatureSkillSpeedIncrease = 0;

    public int ExtraCustomCreature = 0;
    public int CustomCreatureBubbleShield = 0;
    public int CustomCreatureDodgeDamage = 0;
    public int CustomCreatureBoost = 0;
    public int AllyCustomCreatureDamageIncrease = 0;
    public int CustomCreatureDamageVsBoss = 0;
    public int CustomCreatureAutoSpawn = 0;
    public int ContributionExpRewardIncrease = 0;

    /// <summary>
    /// Part-based damage totals each have their own Stat.Type and are summed separately.
    /// </summary>
    public int BodyPartsAllCreatureDamageIncrease = 0;
    public int LegPartsAllCreatureDamageIncrease = 0;
    public int LClawPartsAllCreatureDamageIncrease = 0;
    public int RClawPartsAllCreatureDamageIncrease = 0;
    public int TapperCrabDurationIncrease = 0;
    public int EvmevanCrabSpawnSpeedIncrease = 0;
    public int CoopTimerAndCostReduction = 0;
    public int IdleAutoAdvanceProgress = 0;
    public int CoopHonorRateIncrease = 0;
    public int MoreDnaWhenSuperEcdysis = 0;
    public int PearlDropsFromFairies = 0;
    public int GoldenRayGoldBoost = 0;
    public int ClawOfMidasBoost = 0;
    public int SkillActiveCreatureDamageBuff = 0;
    /// <summary>
    /// A summed counter: each applied Stat of this type adds its amount, and removing the Stat
    /// takes that amount back off.
    /// </summary>
    public int ActivatedSkillCount = 0;
    
    /// <summary>
    /// In the King Mount block, KingMountLaserIncrease is fed by Stat.Type.KingMountLaserCount
    /// rather than a type of its own name.
    /// </summary>
    public int KingMountSkillCooldownReduce = 0;
    public int KingMountSkillDurationIncrease = 0;
    public int KingMountDamageIncrease = 0;
    public int KingMountLaserIncrease = 0;
    /// <summary>
    /// Monthly skill totals are split by all creatures and by gem line, plus a gold-drop total,
    /// each fed by its own case.
    /// </summary>
    public int AllCreatureMonthlySkillDamageIncrease = 0;
    public int AllAmethystMonthlySkillDamageIncrease = 0;
    public int AllEmeraldMonthlySkillDamageIncrease = 0;
    public int AllGarnetMonthlySkillDamageIncrease = 0;
    public int MonthlySkillGoldDroppedIncrease = 0;

    /// <summary>
    /// Holds the Stats whose amounts are currently counted, in the order they were added. AddStat
    /// and RemoveStat check it with Contains, which uses Stat's equality, so applying or removing
    /// twice has no further effect. It is private, so only AddStat, RemoveStat and PrestigeReset
    /// change it.
    /// </summary>
    private List<Stat> statList = new List<Stat>();
    /// <summary>
    /// Raised after both the total and the list have changed, with the Stat.Type that changed, so a
    /// listener can refresh just that value. It is not raised for a duplicate add, a remove of an
    /// unheld Stat, an unhandled type or PrestigeReset.
    /// </summary>
    public event Action<Stat.Type> OnStatsChanged;

    /// <summary>
    /// Applies a Stat once. If the list already holds it by equality, the method returns with
    /// nothing changed, so adding the same Stat twice counts its amount only once.
    /// </summary>
    public virtual void AddStat(Stat stat)
    {
        if (statList.Contains(stat))
        {
            return;
        }

        bool success = true;
        // The amount goes into the total before the list is touched. For a type with no case,
        // UpdateStat returns false, the Stat is not recorded, and a later RemoveStat of it returns
        // early instead of subtracting.
        success = UpdateStat(stat.type, stat.amount);

        if (success)
        {
            // The Stat is recorded before the event fires, so a listener that reads totals or
            // calls RemoveStat for it sees it as held.
            statList.Add(stat);
            // With no subscribers the event is skipped. Handlers run synchronously in subscription
            // order, and an exception from one stops the rest and reaches the caller after the
            // total and list are already updated.
            if (OnStatsChanged != null)
            {
                OnStatsChanged(stat.type);
            }
        }
    }
    
    /// <summary>
    /// Undoes AddStat for a held Stat by applying the negated amount. A Stat that was never added,
    /// was rejected for an unhandled type, or was dropped by PrestigeReset is not in the list, so
    /// the method returns with no change.
    /// </summary>
    public virtual void RemoveStat(Stat stat)
    {
        if (!statList.Contains(stat))
        {
            return;
        }
        
        bool success = true;
        // The current amount is subtracted, so the total returns to its earlier value only if
        // amount is unchanged since AddStat. Example: added at 10 and removed at 8, the total
        // keeps 2.
        success = UpdateStat(stat.type, -stat.amount);

        if (success)
        {
            // Removes the first list entry equal to this Stat. This runs only after the
            // subtraction succeeded, keeping the list and totals in step.
            statList.Remove(stat);
            if (OnStatsChanged != null)
            {
                OnStatsChanged(stat.type);
            }
        }
    }

    /// <summary>
    /// Maps a Stat.Type to one field and adds amount to it, so a negative amount subtracts. It
    /// returns true for every handled type and false only from default, and AddStat and RemoveStat
    /// use that result alone to decide whether to record and announce. Nothing is clamped, so a
    /// total is whatever the sum works out to, negatives included.
    /// </summary>
    protected virtual bool UpdateStat(Stat.Type type, int amount)
    {
        bool success = true;

        switch (type)
        {
            // Every case follows one pattern: add to the matching field, then break. A new bonus
            // needs a field, a case here and, if it should reset on prestige, a line in
            // PrestigeReset.
            case Stat.Type.AllCreatureDamageIncrease:
                AllCreatureDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureCriticalChanceIncrease:
                AllCreatureCriticalChanceIncrease += amount;
                break;
            case Stat.Type.AllCreatureCriticalDamageIncrease:
                AllCreatureCriticalDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureDodgeChanceIncrease:
                AllCreatureDodgeChanceIncrease += amount;
                break;
            case Stat.Type.AllCreatureSpeedIncrease:
                AllCreatureSpeedIncrease += amount;
                break;
            case Stat.Type.AllCreatureDamageVsBoss:
                AllCreatureDamageVsBoss += amount;
                break;
            case Stat.Type.AllCreatureBadgesBonusDamageIncrease:
                AllCreatureBadgesBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureCrystalFullSetDamageMultiplierIncrease:
                AllCreatureCrystalFullSetDamageMultiplierIncrease += amount;
                break;
            case Stat.Type.AllKrillDamageIncrease:
                AllKrillDamageIncrease += amount;
                break;
            case Stat.Type.AllKrillCriticalChanceIncrease:
                AllKrillCriticalChanceIncrease += amount;
                break;
            case Stat.Type.AllKrillCriticalDamageIncrease:
                AllKrillCriticalDamageIncrease += amount;
                break;
            case Stat.Type.AllKrillDodgeChanceIncrease:
                AllKrillDodgeChanceIncrease += amount;
                break;
            case Stat.Type.AllKrillSpeedIncrease:
                AllKrillSpeedIncrease += amount;
                break;
            case Stat.Type.AllKrillSpecialDamageBySpeed:
                AllKrillSpecialDamageBySpeed += amount;
                break;
            case Stat.Type.AllKrillSpecialCriticalDamageByQueen:
                AllKrillSpecialCriticalDamageByQueen += amount;
                break;
            case Stat.Type.AllKrillEvolutionBonusDamageIncrease:
                AllKrillEvolutionBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllKrillCrystalBonusDamageIncrease:
                AllKrillCrystalBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllKrillCrystalSetDamageMultiplierIncrease:
                AllKrillCrystalSetDamageMultiplierIncrease += amount;
                break;
            case Stat.Type.AllCrabDamageIncrease:
                AllCrabDamageIncrease += amount;
                break;
            case Stat.Type.AllCrabCriticalChanceIncrease:
                AllCrabCriticalChanceIncrease += amount;
                break;
            case Stat.Type.AllCrabCriticalDamageIncrease:
                AllCrabCriticalDamageIncrease += amount;
                break;
            case Stat.Type.AllCrabDodgeChanceIncrease:
                AllCrabDodgeChanceIncrease += amount;
                break;
            case Stat.Type.AllCrabSpeedIncrease:
                AllCrabSpeedIncrease += amount;
                break;
            case Stat.Type.AllCrabSpecialSelfDestruct:
                AllCrabSpecialSelfDestruct += amount;
                break;
            // This type name differs from its field, AllCrabSpecialGoldDropOnDeath.
            case Stat.Type.AllCrabSpecialGoldDrop:
                AllCrabSpecialGoldDropOnDeath += amount;
                break;
            case Stat.Type.AllCrabEvolutionBonusDamageIncrease:
                AllCrabEvolutionBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllCrabCrystalBonusDamageIncrease:
                AllCrabCrystalBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllCrabCrystalSetDamageMultiplierIncrease:
                AllCrabCrystalSetDamageMultiplierIncrease += amount;
                break;
            case Stat.Type.AllLobsterDamageIncrease:
                AllLobsterDamageIncrease += amount;
                break;
            case Stat.Type.AllLobsterCriticalChanceIncrease:
                AllLobsterCriticalChanceIncrease += amount;
                break;
            case Stat.Type.AllLobsterCriticalDamageIncrease:
                AllLobsterCriticalDamageIncrease += amount;
                break;
            case Stat.Type.AllLobsterDodgeChanceIncrease:
                AllLobsterDodgeChanceIncrease += amount;
                break;
            case Stat.Type.AllLobsterSpeedIncrease:
                AllLobsterSpeedIncrease += amount;
                break;
            case Stat.Type.AllLobsterSpecialThornDamage:
                AllLobsterSpecialThornDamage += amount;
                break;
            case Stat.Type.AllLobsterSpecialBossDamage:
                AllLobsterSpecialBossDamage += amount;
                break;
            case Stat.Type.AllLobsterEvolutionBonusDamageIncrease:
                AllLobsterEvolutionBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllLobsterCrystalBonusDamageIncrease:
                AllLobsterCrystalBonusDamageIncrease += amount;
                break;
            case Stat.Type.AllLobsterCrystalSetDamageMultiplierIncrease:
                AllLobsterCrystalSetDamageMultiplierIncrease += amount;
                break;
            // GoldDropped and MonsterGoldBoost are separate totals, and only GoldDropped is zeroed
            // on prestige.
            case Stat.Type.GoldDropped:
                GoldDropped += amount;
                break;
            case Stat.Type.MonsterGoldBoost:
                MonsterGoldBoost += amount;
                break;
            case Stat.Type.ExtraPlayerCreature:
                ExtraPlayerCreature += amount;
                break;
            case Stat.Type.ExtraAutoCreature:
                ExtraAutoCreature += amount;
                break;
            case Stat.Type.AllAutoCreatureDamageIncrease:
                AllAutoCreatureDamageIncrease += amount;
                break;
            case Stat.Type.AllAutoCreatureDamageVsBoss:
                AllAutoCreatureDamageVsBoss += amount;
                break;
            case Stat.Type.ConstantDamageToMonster:
                ConstantDamageToMonster += amount;
                break;
            case Stat.Type.AllAutoCreatureSkillDamageIncrease:
                AllAutoCreatureSkillDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureSkillDamageIncrease:
                AllCreatureSkillDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureSkillSpeedIncrease:
                AllCreatureSkillSpeedIncrease += amount;
                break;
            case Stat.Type.AllAutoCreatureSpawnSpeedIncrease:
                AllAutoCreatureSpawnSpeedIncrease += amount;
                break;
            case Stat.Type.AllPlayerCreatureSkillDamageIncrease:
                AllPlayerCreatureSkillDamageIncrease += amount;
                break;
            case Stat.Type.AllPlayerCreatureBonusFromAutoDamage:
                AllPlayerCreatureBonusFromAutoDamage += amount;
                break;
            case Stat.Type.AllAutoCreatureSkillSpeedIncrease:
                AllAutoCreatureSkillSpeedIncrease += amount;
                break;
            case Stat.Type.SkillNukeCooldownReduce:
                SkillNukeCooldownReduce += amount;
                break;
            case Stat.Type.SkillAutoSpawnCooldownReduce:
                SkillAutoSpawnCooldownReduce += amount;
                break;
            case Stat.Type.SkillCriticalCooldownReduce:
                SkillCriticalCooldownReduce += amount;
                break;
            case Stat.Type.SkillExtraAutoCooldownReduce:
                SkillExtraAutoCooldownReduce += amount;
                break;
            case Stat.Type.SkillExtraPlayerCooldownReduce:
                SkillExtraPlayerCooldownReduce += amount;
                break;
            case Stat.Type.SkillGoldCooldownReduce:
                SkillGoldCooldownReduce += amount;
                break;
            case Stat.Type.SkillAutoSpawnDurationIncrease:
                SkillAutoSpawnDurationIncrease += amount;
                break;
            case Stat.Type.SkillCriticalDurationIncrease:
                SkillCriticalDurationIncrease += amount;
                break;
            case Stat.Type.SkillExtraAutoDurationIncrease:
                SkillExtraAutoDurationIncrease += amount;
                break;
            case Stat.Type.SkillExtraPlayerDurationIncrease:
                SkillExtraPlayerDurationIncrease += amount;
                break;
            case Stat.Type.SkillGoldAmountIncrease:
                SkillGoldAmountIncrease += amount;
                break;
            case Stat.Type.AllCreatureArtifactDamageIncrease:
                AllCreatureArtifactDamageIncrease += amount;
                break;
            case Stat.Type.AllKrillArtifactDamageIncrease:
                AllKrillArtifactDamageIncrease += amount;
                break;
            case Stat.Type.AllCrabArtifactDamageIncrease:
                AllCrabArtifactDamageIncrease += amount;
                break;
            case Stat.Type.AllLobsterArtifactDamageIncrease:
                AllLobsterArtifactDamageIncrease += amount;
                break;
            case Stat.Type.AllPlayerCreatureArtifactDamageIncrease:
                AllPlayerCreatureArtifactDamageIncrease += amount;
                break;
            case Stat.Type.AllAutoCreatureArtifactDamageIncrease:
                AllAutoCreatureArtifactDamageIncrease += amount;
                break;
            case Stat.Type.BossMonsterGoldDroppedIncrease:
                BossMonsterGoldDroppedIncrease += amount;
                break;
            case Stat.Type.NormalMonsterGoldDroppedIncrease:
                NormalMonsterGoldDroppedIncrease += amount;
                break;
            case Stat.Type.AllGoldReceivedIncrease:
                AllGoldReceivedIncrease += amount;
                break;
            case Stat.Type.GoldenMonsterChanceIncrease:
                GoldenMonsterChanceIncrease += amount;
                break;
            case Stat.Type.GoldenMonsterGoldDroppedIncrease:
                GoldenMonsterGoldDroppedIncrease += amount;
                break;
            case Stat.Type.DoubleFairyChanceIncrease:
                DoubleFairyChanceIncrease += amount;
                break;
            case Stat.Type.FairyIntervalReduce:
                FairyIntervalReduce += amount;
                break;
            case Stat.Type.RelicsDroppedIncrease:
                RelicsDroppedIncrease += amount;
                break;
            case Stat.Type.ProgressDistanceReduced:
                ProgressDistanceReduced += amount;
                break;
            case Stat.Type.UpgradeCostReduce:
                UpgradeCostReduce += amount;
                break;
            case Stat.Type.PrestigeStartProgress:
                PrestigeStartProgress += amount;
                break;
            case Stat.Type.BossHealthReduce:
                BossHealthReduce += amount;
                break;
            case Stat.Type.BossTimerSpeedReduce:
                BossTimerSpeedReduce += amount;
                break;
            case Stat.Type.BossTimeIncrease:
                BossTimeIncrease += amount;
                break;
            case Stat.Type.BubbleShieldOn:
                BubbleShieldOn += amount;
                break;
            case Stat.Type.AutoBubbleShieldOn:
                AutoBubbleShieldOn += amount;
                break;
            case Stat.Type.AllAutoCreatureCriticalExtraDamage:
                AllAutoCreatureCriticalExtraDamage += amount;
                break;
            case Stat.Type.SpawnedPlayerCreatureSpeedIncrease:
                SpawnedPlayerCreatureSpeedIncrease += amount;
                break;
            case Stat.Type.AllAmethystSkillTreeDamageIncrease:
                AllAmethystSkillTreeDamageIncrease += amount;
                break;
            case Stat.Type.AllEmeraldSkillTreeDamageIncrease:
                AllEmeraldSkillTreeDamageIncrease += amount;
                break;
            case Stat.Type.AllGarnetSkillTreeDamageIncrease:
                AllGarnetSkillTreeDamageIncrease += amount;
                break;
            case Stat.Type.AllCreatureSkillTreeDamageIncrease:
                AllCreatureSkillTreeDamageIncrease += amount;
                break;
            case Stat.Type.SkillTreeGoldDropIncrease:
                SkillTreeGoldDropIncrease += amount;
                break;
            case Stat.Type.SkillTreeIdleGoldIncrease:
                SkillTreeIdleGoldIncrease += amount;
                break;
            case Stat.Type.EvolveRelicIncrease:
                EvolveRelicIncrease += amount;
                break;
            case Stat.Type.PrestigeRelicByArtifactCount:
                PrestigeRelicByArtifactCount += amount;
                break;
            case Stat.Type.ArtifactSetRelicIncrease:
                ArtifactSetRelicIncrease += amount;
                break;
            case Stat.Type.CrystalDamageIncrease:
                CrystalDamageIncrease += amount;
                break;
            case Stat.Type.ArtifactDamageIncrease:
                ArtifactDamageIncrease += amount;
                break;
            case Stat.Type.FairySkillDurationIncrease:
                FairySkillDurationIncrease += amount;
                break;
            case Stat.Type.BossDropPearlChance:
                BossDropPearlChance += amount;
                break;
            case Stat.Type.MonsterDeathSpeedBoost:
                MonsterDeathSpeedBoost += amount;
                break;
            case Stat.Type.SkillNukeEnhance:
                SkillNukeEnhance += amount;
                break;
            case Stat.Type.SkillAutoSpawnEnhance:
                SkillAutoSpawnEnhance += amount;
                break;
            case Stat.Type.SkillCriticalEnhance:
                SkillCriticalEnhance += amount;
                break;
            case Stat.Type.SkillExtraAutoEnhance:
                SkillExtraAutoEnhance += amount;
                break;
            case Stat.Type.SkillExtraPlayerEnhance:
                SkillExtraPlayerEnhance += amount;
                break;
            case Stat.Type.SkillGoldEnhance:
                SkillGoldEnhance += amount;
                break;
            case Stat.Type.GoldenBossMonsterChance:
                GoldenBossMonsterChance += amount;
                break;
            case Stat.Type.ExplodingFairy:
                ExplodingFairy += amount;
                break;
            case Stat.Type.TreasureBlueFairy:
                TreasureBlueFairy += amount;
                break;
            case Stat.Type.PlayerUniqueCreature:
                PlayerUniqueCreature += amount;
                break;
            case Stat.Type.AutoUniqueCreature:
                AutoUniqueCreature += amount;
                break;
            case Stat.Type.SpikyVines:
                SpikyVines += amount;
                break;
            case Stat.Type.AmethystSpecialSkillSpawnOnTap:
                AmethystSpecialSkillSpawnOnTap += amount;
                break;
            case Stat.Type.EmeraldSpecialSkillGoldOnCritical:
                EmeraldSpecialSkillGoldOnCritical += amount;
                break;
            case Stat.Type.GarnetSpecialSkillDamageOnDodge:
                GarnetSpecialSkillDamageOnDodge += amount;
                break;
            case Stat.Type.EvolutionGildLevels:
                EvolutionGildLevels += amount;
                break;
            case Stat.Type.SpecialCreatureSkillTreeDamageIncrease:
                SpecialCreatureSkillTreeDamageIncrease += amount;
                break;
            case Stat.Type.CustomCreatureDamageIncrease:
                CustomCreatureDamageIncrease += amount;
                break;
            case Stat.Type.CustomCreatureCriticalChanceIncrease:
                CustomCreatureCriticalChanceIncrease += amount;
                break;
            case Stat.Type.CustomCreatureCriticalDamageIncrease:
                CustomCreatureCriticalDamageIncrease += amount;
                break;
            case Stat.Type.CustomCreatureDodgeChanceIncrease:
                CustomCreatureDodgeChanceIncrease += amount;
                break;
            case Stat.Type.CustomCreatureSpeedIncrease:
                CustomCreatureSpeedIncrease += amount;
                break;
            case Stat.Type.CoopEXPMultiplier:
                CoopEXPMultiplier += amount;
                break;
            case Stat.Type.CoopAllyEXPMultiplier:
                CoopAllyEXPMultiplier += amount;
                break;
            case Stat.Type.CustomCreatureSkillDamageIncrease:
                CustomCreatureSkillDamageIncrease += amount;
                break;
            case Stat.Type.CustomCreatureSkillSpeedIncrease:
                CustomCreatureSkillSpeedIncrease += amount;
                break;
            case Stat.Type.ExtraCustomCreature:
                ExtraCustomCreature += amount;
                break;
            case Stat.Type.CustomCreatureBubbleShield:
                CustomCreatureBubbleShield += amount;
                break;
            case Stat.Type.CustomCreatureDodgeDamage:
                CustomCreatureDodgeDamage += amount;
                break;
            case Stat.Type.CustomCreatureBoost:
                CustomCreatureBoost += amount;
                break;
            case Stat.Type.AllyCustomCreatureDamageIncrease:
                AllyCustomCreatureDamageIncrease += amount;
                break;
            case Stat.Type.CustomCreatureDamageVsBoss:
                CustomCreatureDamageVsBoss += amount;
                break;
            case Stat.Type.CustomCreatureAutoSpawn:
                CustomCreatureAutoSpawn += amount;
                break;
            case Stat.Type.ContributionExpRewardIncrease:
                ContributionExpRewardIncrease += amount;
                break;
            case Stat.Type.BodyPartsAllCreatureDamageIncrease:
                BodyPartsAllCreatureDamageIncrease += amount;
                break;
            case Stat.Type.LegPartsAllCreatureDamageIncrease:
                LegPartsAllCreatureDamageIncrease += amount;
                break;
            case Stat.Type.LClawPartsAllCreatureDamageIncrease:
                LClawPartsAllCreatureDamageIncrease += amount;
                break;
            case Stat.Type.RClawPartsAllCreatureDamageIncrease:
                RClawPartsAllCreatureDamageIncrease += amount;
                break;
            case Stat.Type.TapperCrabDurationIncrease:
                TapperCrabDurationIncrease += amount;
                break;
            case Stat.Type.EvmevanCrabSpawnSpeedIncrease:
                EvmevanCrabSpawnSpeedIncrease += amount;
                break;
            case Stat.Type.CoopTimerAndCostReduction:
                CoopTimerAndCostReduction += amount;
                break;
            case Stat.Type.IdleAutoAdvanceProgress:
                IdleAutoAdvanceProgress += amount;
                break;
            case Stat.Type.CoopHonorRateIncrease:
                CoopHonorRateIncrease += amount;
                break;
            case Stat.Type.MoreDnaWhenSuperEcdysis:
                MoreDnaWhenSuperEcdysis += amount;
                break;
            case Stat.Type.PearlDropsFromFairies:
                PearlDropsFromFairies += amount;
                break;
            case Stat.Type.GoldenRayGoldBoost:
                GoldenRayGoldBoost += amount;
                break;
            case Stat.Type.ClawOfMidasBoost:
                ClawOfMidasBoost += amount;
                break;
            case Stat.Type.SkillActiveCreatureDamageBuff:
                SkillActiveCreatureDamageBuff += amount;
                break;
            // Stats of this type add their amount like any other bonus, so the value is a sum of
            // amounts rather than a count of Stats unless each amount is 1.
            case Stat.Type.ActivatedSkillCount:
                ActivatedSkillCount += amount;
                break;
            
            //King Mount
            case Stat.Type.KingMountSkillCooldownReduce:
                // The King Mount cases feed totals that PrestigeReset leaves untouched.
                KingMountSkillCooldownReduce += amount;
                break;
            case Stat.Type.KingMountSkillDurationIncrease:
                KingMountSkillDurationIncrease += amount;
                break;
            case Stat.Type.KingMountDamageIncrease:
                KingMountDamageIncrease += amount;
                break;
            // This type name differs from its field, KingMountLaserIncrease.
            case Stat.Type.KingMountLaserCount:
                KingMountLaserIncrease += amount;
                break;
            // KingMountCreature is declared among the earlier fields but is handled here with the
            // King Mount cases.
            case Stat.Type.KingMountCreature:
                KingMountCreature += amount;
                break;
            
            //monthly skill
            case Stat.Type.AllCreatureMonthlySkillDamageIncrease:
                // Monthly skill totals, like the King Mount ones, are not zeroed on prestige.
                AllCreatureMonthlySkillDamageIncrease += amount;
                break;
            case Stat.Type.AllAmethystMonthlySkillDamageIncrease:
                AllAmethystMonthlySkillDamageIncrease += amount;
                break;
            case Stat.Type.AllEmeraldMonthlySkillDamageIncrease:
                AllEmeraldMonthlySkillDamageIncrease += amount;
                break;
            case Stat.Type.AllGarnetMonthlySkillDamageIncrease:
                AllGarnetMonthlySkillDamageIncrease += amount;
                break;
            case Stat.Type.MonthlySkillGoldDroppedIncrease:
                MonthlySkillGoldDroppedIncrease += amount;
                break;
            // Any type without a case lands here, including an enum value added without a matching
            // case. The false result makes AddStat and RemoveStat leave the list unchanged and
            // skip the event.
            default:
                success = false;
                break;
        }

        return success;
    }

    /// <summary>
    /// Starts a new run. It removes every held Stat whose total it zeroes, then zeroes
    /// totals by assignment rather than through RemoveStat, so neither UpdateStat nor
    /// OnStatsChanged is called. Removed Stats are forgotten, so they count again only when AddStat
    /// is called for them, which succeeds because they are no longer in the list.
    /// </summary>
    public void PrestigeReset()
    {
        // Walking from the end keeps RemoveAt from shifting entries not yet checked. Example: [A
        // Damage, B MonsterGoldBoost, C Speed] removes C at i=2, keeps B at i=1 and removes A at
        // i=0, leaving [B].
        for (int i = statList.Count - 1; i >= 0; i--)
        {
            // Only the type is checked, so every MonsterGoldBoost Stat, and every Stat whose total
            // is not zeroed below, stays regardless of its amount or source.
            if (statList[i].type != Stat.Type.MonsterGoldBoost && !KeepsTotalOnPrestige(statList[i].type))
            {
                statList.RemoveAt(i);
            }
        }

        // Zeroing overwrites rather than subtracts, so any value written straight into one of
        // these fields, outside AddStat, is cleared as well.
        AllCreatureDamageIncrease = 0;
        AllCreatureCriticalChanceIncrease = 0;
        AllCreatureCriticalDamageIncrease = 0;
        AllCreatureDodgeChanceIncrease = 0;
        AllCreatureSpeedIncrease = 0;
        AllCreatureDamageVsBoss = 0;

        AllCreatureBadgesBonusDamageIncrease = 0;
        AllCreatureCrystalFullSetDamageMultiplierIncrease = 0;

        AllKrillDamageIncrease = 0;
        AllKrillCriticalChanceIncrease = 0;
        AllKrillCriticalDamageIncrease = 0;
        AllKrillDodgeChanceIncrease = 0;
        AllKrillSpeedIncrease = 0;
        AllKrillSpecialDamageBySpeed = 0;
        AllKrillSpecialCriticalDamageByQueen = 0;
        AllKrillEvolutionBonusDamageIncrease = 0;
        AllKrillCrystalBonusDamageIncrease = 0;
        AllKrillCrystalSetDamageMultiplierIncrease = 0;

        AllCrabDamageIncrease = 0;
        AllCrabCriticalChanceIncrease = 0;
        AllCrabCriticalDamageIncrease = 0;
        AllCrabDodgeChanceIncrease = 0;
        AllCrabSpeedIncrease = 0;
        AllCrabSpecialSelfDestruct = 0;
        AllCrabSpecialGoldDropOnDeath = 0;
        AllCrabEvolutionBonusDamageIncrease = 0;
        AllCrabCrystalBonusDamageIncrease = 0;
        AllCrabCrystalSetDamageMultiplierIncrease = 0;

        AllLobsterDamageIncrease = 0;
        AllLobsterCriticalChanceIncrease = 0;
        AllLobsterCriticalDamageIncrease = 0;
        AllLobsterDodgeChanceIncrease = 0;
        AllLobsterSpeedIncrease = 0;
        AllLobsterSpecialThornDamage = 0;
        AllLobsterSpecialBossDamage = 0;
        AllLobsterEvolutionBonusDamageIncrease = 0;
        AllLobsterCrystalBonusDamageIncrease = 0;
        AllLobsterCrystalSetDamageMultiplierIncrease = 0;

        // MonsterGoldBoost is left out of this block, so its total still matches the
        // MonsterGoldBoost Stats kept in the list.
        GoldDropped = 0;
        ExtraPlayerCreature = 0;
        ExtraAutoCreature = 0;
        ConstantDamageToMonster = 0;
        AllAutoCreatureDamageIncrease = 0;
        AllAutoCreatureDamageVsBoss = 0;
        AllAutoCreatureSpawnSpeedIncrease = 0;

        AllCreatureSkillDamageIncrease = 0;
        AllPlayerCreatureSkillDamageIncrease = 0;
        AllAutoCreatureSkillDamageIncrease = 0;
        AllCreatureSkillSpeedIncrease = 0;
        AllPlayerCreatureBonusFromAutoDamage = 0;
        AllAutoCreatureSkillSpeedIncrease = 0;
        SkillNukeCooldownReduce = 0;
        SkillAutoSpawnCooldownReduce = 0;
        SkillCriticalCooldownReduce = 0;
        SkillExtraAutoCooldownReduce = 0;
        SkillExtraPlayerCooldownReduce = 0;
        SkillGoldCooldownReduce = 0;

        SkillAutoSpawnDurationIncrease = 0;
        SkillCriticalDurationIncrease = 0;
        SkillExtraAutoDurationIncrease = 0;
        SkillExtraPlayerDurationIncrease = 0;
        SkillGoldAmountIncrease = 0;

        AllCreatureArtifactDamageIncrease = 0;
        AllKrillArtifactDamageIncrease = 0;
        AllCrabArtifactDamageIncrease = 0;
        AllLobsterArtifactDamageIncrease = 0;
        AllPlayerCreatureArtifactDamageIncrease = 0;
        AllAutoCreatureArtifactDamageIncrease = 0;

        BossMonsterGoldDroppedIncrease = 0;
        NormalMonsterGoldDroppedIncrease = 0;
        AllGoldReceivedIncrease = 0;
        GoldenMonsterChanceIncrease = 0;
        GoldenMonsterGoldDroppedIncrease = 0;
        DoubleFairyChanceIncrease = 0;
        FairyIntervalReduce = 0;
        RelicsDroppedIncrease = 0;
        ProgressDistanceReduced = 0;
        UpgradeCostReduce = 0;

        // PrestigeStartProgress is zeroed along with the other totals, so any Stats that should
        // apply in the new run must be added again after this call.
        PrestigeStartProgress = 0;
        BossHealthReduce = 0;
        BossTimerSpeedReduce = 0;
        BossTimeIncrease = 0;
        BubbleShieldOn = 0;
        AutoBubbleShieldOn = 0;

        AllAutoCreatureCriticalExtraDamage = 0;
        SpawnedPlayerCreatureSpeedIncrease = 0;
        AllAmethystSkillTreeDamageIncrease = 0;
        AllEmeraldSkillTreeDamageIncrease = 0;
        AllGarnetSkillTreeDamageIncrease = 0;
        AllCreatureSkillTreeDamageIncrease = 0;
        SkillTreeGoldDropIncrease = 0;
        SkillTreeIdleGoldIncrease = 0;

        EvolveRelicIncrease = 0;
        PrestigeRelicByArtifactCount = 0;
        ArtifactSetRelicIncrease = 0;
        CrystalDamageIncrease = 0;
        ArtifactDamageIncrease = 0;
        FairySkillDurationIncrease = 0;
        BossDropPearlChance = 0;
        MonsterDeathSpeedBoost = 0;
        SkillNukeEnhance = 0;
        SkillAutoSpawnEnhance = 0;
        SkillCriticalEnhance = 0;
        SkillExtraAutoEnhance = 0;
        SkillExtraPlayerEnhance = 0;
        SkillGoldEnhance = 0;
        GoldenBossMonsterChance = 0;
        ExplodingFairy = 0;
        TreasureBlueFairy = 0;
        // Both unique-creature totals are cleared, while KingMountCreature, declared next to them,
        // is not.
        PlayerUniqueCreature = 0;
        AutoUniqueCreature = 0;

        SpikyVines = 0;
        AmethystSpecialSkillSpawnOnTap = 0 ;
        EmeraldSpecialSkillGoldOnCritical = 0;
        GarnetSpecialSkillDamageOnDodge = 0;
        EvolutionGildLevels = 0;
        // This is the last total cleared. Totals declared after this one keep their values through
        // the reset, as noted at their declarations.
        SpecialCreatureSkillTreeDamageIncrease = 0;
    }

    private static bool KeepsTotalOnPrestige(Stat.Type type)
    {
        switch (type)
        {
            case Stat.Type.KingMountCreature:
            case Stat.Type.CustomCreatureDamageIncrease:
            case Stat.Type.CustomCreatureCriticalChanceIncrease:
            case Stat.Type.CustomCreatureCriticalDamageIncrease:
            case Stat.Type.CustomCreatureDodgeChanceIncrease:
            case Stat.Type.CustomCreatureSpeedIncrease:
            case Stat.Type.CoopEXPMultiplier:
            case Stat.Type.CoopAllyEXPMultiplier:
            case Stat.Type.CustomCreatureSkillDamageIncrease:
            case Stat.Type.CustomCreatureSkillSpeedIncrease:
            case Stat.Type.ExtraCustomCreature:
            case Stat.Type.CustomCreatureBubbleShield:
            case Stat.Type.CustomCreatureDodgeDamage:
            case Stat.Type.CustomCreatureBoost:
            case Stat.Type.AllyCustomCreatureDamageIncrease:
            case Stat.Type.CustomCreatureDamageVsBoss:
            case Stat.Type.CustomCreatureAutoSpawn:
            case Stat.Type.ContributionExpRewardIncrease:
            case Stat.Type.BodyPartsAllCreatureDamageIncrease:
            case Stat.Type.LegPartsAllCreatureDamageIncrease:
            case Stat.Type.LClawPartsAllCreatureDamageIncrease:
            case Stat.Type.RClawPartsAllCreatureDamageIncrease:
            case Stat.Type.TapperCrabDurationIncrease:
            case Stat.Type.EvmevanCrabSpawnSpeedIncrease:
            case Stat.Type.CoopTimerAndCostReduction:
            case Stat.Type.IdleAutoAdvanceProgress:
            case Stat.Type.CoopHonorRateIncrease:
            case Stat.Type.MoreDnaWhenSuperEcdysis:
            case Stat.Type.PearlDropsFromFairies:
            case Stat.Type.GoldenRayGoldBoost:
            case Stat.Type.ClawOfMidasBoost:
            case Stat.Type.SkillActiveCreatureDamageBuff:
            case Stat.Type.ActivatedSkillCount:
            case Stat.Type.KingMountSkillCooldownReduce:
            case Stat.Type.KingMountSkillDurationIncrease:
            case Stat.Type.KingMountDamageIncrease:
            case Stat.Type.KingMountLaserCount:
            case Stat.Type.AllCreatureMonthlySkillDamageIncrease:
            case Stat.Type.AllAmethystMonthlySkillDamageIncrease:
            case Stat.Type.AllEmeraldMonthlySkillDamageIncrease:
            case Stat.Type.AllGarnetMonthlySkillDamageIncrease:
            case Stat.Type.MonthlySkillGoldDroppedIncrease:
                return true;
            default:
                return false;
        }
    }
}
