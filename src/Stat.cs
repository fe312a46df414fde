using System;
using UnityEngine;

/// <summary>
/// A bonus of one Type with an integer amount. Every text comes from the "Stats" localization
/// sheet, keyed by the enum's number rather than its name.
/// </summary>
[Serializable]
public class Stat
{
    /// <summary>
    /// Keys are built as "stat_&lt;number&gt;_&lt;suffix&gt;", e.g. PrestigeStartProgress (97)
    /// gives "stat_97_desc", "stat_97_shortdesc" and "stat_97_name".
    /// </summary>
    private const string LOCALIZATION_SHEET_NAME = "Stats";

    public Type type;
    /// <summary>
    /// Stored as an integer. Some types hold tenths or hundredths and are scaled only when shown in
    /// GetDescription.
    /// </summary>
    public int amount;

    public Stat() { }
    public Stat(Type type, int amount)
    {
        this.type = type;
        this.amount = amount;
    }
    public Stat(Stat otherStat)
    {
        this.type = otherStat.type;
        this.amount = otherStat.amount;
    }

    /// <summary>
    /// The localized format receives {0} the value, {1} the highlight color code and {2} a white
    /// reset code. Formats must use those indices, and the type's desc key must be present.
    /// </summary>
    public string GetDescription(bool isColored = true, bool isAlternateColor = true)
    {
        object[] objs = new object[3];

        float v;
        switch (this.type)
        {
            case Type.AllPlayerCreatureBonusFromAutoDamage:
            case Type.PrestigeStartProgress:
                // The amount is in tenths, always with one decimal: 25 shows "2.5", 30 shows
                // "3.0".
                v = (float)this.amount / 10;
                objs[0] = v.ToString("0.0");
                break;
            case Type.CustomCreatureCriticalChanceIncrease:
            case Type.CustomCreatureDodgeChanceIncrease:
            case Type.CustomCreatureSpeedIncrease:
                // The amount is in hundredths, always with one decimal: 150 shows "1.5", 1234
                // shows "12.3".
                v = this.amount / 100f;
                objs[0] = v.ToString("0.0");
                break;
            case Type.CustomCreatureCriticalDamageIncrease:
            case Type.CoopEXPMultiplier:
            case Type.CoopAllyEXPMultiplier:
                v = this.amount / 100f;
                // The amount is in hundredths, but "0.#" drops a trailing zero: 200 shows "2", 150
                // shows "1.5".
                objs[0] = v.ToString("0.#");
                break;
            default:
                objs[0] = this.amount.ToString();
                break;
        }

        // Both color slots start as white, so uncolored text still fills {1} and {2}.
        objs[1] = Color.white.ToTk2dTextColorCode();
        objs[2] = Color.white.ToTk2dTextColorCode();

        if (isColored)
        {
            // With the default arguments the alternate color, uiStatHighlightColor2, is the one
            // used.
            if (isAlternateColor)
                objs[1] = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode();
            else
                objs[1] = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode();
        }

        return string.Format(GetDescriptionFormat(type), objs);
    }
    public string GetName(bool isColored = true)
    {
        if (isColored)
            return MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode() + GetName(this.type) + Color.white.ToTk2dTextColorCode();
        return GetName(this.type);
    }
    /// <summary>
    /// Only the name key is checked. The desc and shortdesc keys may still be absent.
    /// </summary>
    public bool HasName()
    {
        var stat = string.Format("stat_{0}_{1}", ((int)this.type).ToString(), "name");
        return Language.Has(stat, LOCALIZATION_SHEET_NAME);
    }

    /// <summary>
    /// Unlike GetDescription, the amount is never scaled here, and only uiStatHighlightColor is
    /// offered.
    /// </summary>
    public string GetShortDescription(bool isColored = true)
    {
        object[] objs = new object[3];

        objs[0] = this.amount.ToString();
        objs[1] = Color.white.ToTk2dTextColorCode();
        objs[2] = Color.white.ToTk2dTextColorCode();

        if (isColored)
        {
            objs[1] = MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode();
        }

        return string.Format(GetShortDescriptionFormat(type), objs);
    }

    public static string GetDescriptionFormat(Type type)
    {
        var stat = string.Format("stat_{0}_{1}", ((int)type).ToString(), "desc");
        return Language.Get(stat, LOCALIZATION_SHEET_NAME);
    }
    public static string GetShortDescriptionFormat(Type type)
    {
        var stat = string.Format("stat_{0}_{1}", ((int)type).ToString(), "shortdesc");
        return Language.Get(stat, LOCALIZATION_SHEET_NAME);
    }
    public static string GetName(Type type)
    {
        var stat = string.Format("stat_{0}_{1}", ((int)type).ToString(), "name");
        return Language.Get(stat, LOCALIZATION_SHEET_NAME);
    }

    /// <summary>
    /// The numbers, not the order, are what matter. They form the localization keys, and Unity
    /// serializes the field by number, so existing values must not be renumbered or reused.
    /// </summary>
    public enum Type
    {
        None = 0,

        CreatureDamageIncrease = 1,
        CreatureCriticalChanceIncrease = 2,
        CreatureCriticalDamageIncrease = 3,
        CreatureDodgeChanceIncrease = 4,
        CreatureSpeedIncrease = 5,
        CreatureDamageVsBoss = 6,
        CreatureSkillDamageIncrease = 7,
        CreatureSkillSpeedIncrease = 8,
        CreatureSelfDestruct = 9,
        CreatureThorn = 10,

        AllCreatureDamageIncrease = 11,
        AllCreatureCriticalChanceIncrease = 12,
        AllCreatureCriticalDamageIncrease = 13,
        AllCreatureDodgeChanceIncrease = 14,
        AllCreatureSpeedIncrease = 15,
        AllCreatureDamageVsBoss = 16,
        AllCreatureBadgesBonusDamageIncrease = 17,
        AllCreatureCrystalFullSetDamageMultiplierIncrease = 18,

        AllKrillDamageIncrease = 21,
        AllKrillCriticalChanceIncrease = 22,
        AllKrillCriticalDamageIncrease = 23,
        AllKrillDodgeChanceIncrease = 24,
        AllKrillSpeedIncrease = 25,
        AllKrillSpecialDamageBySpeed = 26,
        AllKrillSpecialCriticalDamageByQueen = 27,
        AllKrillEvolutionBonusDamageIncrease = 28,
        AllKrillCrystalBonusDamageIncrease = 29,
        AllKrillCrystalSetDamageMultiplierIncrease = 30,

        AllCrabDamageIncrease = 31,
        AllCrabCriticalChanceIncrease = 32,
        AllCrabCriticalDamageIncrease = 33,
        AllCrabDodgeChanceIncrease = 34,
        AllCrabSpeedIncrease = 35,
        AllCrabSpecialSelfDestruct = 36,
        AllCrabSpecialGoldDrop = 37,
        AllCrabEvolutionBonusDamageIncrease = 38,
        AllCrabCrystalBonusDamageIncrease = 39,
        AllCrabCrystalSetDamageMultiplierIncrease = 40,

        AllLobsterDamageIncrease = 41,
        AllLobsterCriticalChanceIncrease = 42,
        AllLobsterCriticalDamageIncrease = 43,
        AllLobsterDodgeChanceIncrease = 44,
        AllLobsterSpeedIncrease = 45,
        AllLobsterSpecialThornDamage = 46,
        AllLobsterSpecialBossDamage = 47,
        AllLobsterEvolutionBonusDamageIncrease = 48,
        AllLobsterCrystalBonusDamageIncrease = 49,
        AllLobsterCrystalSetDamageMultiplierIncrease = 50,

        GoldDropped = 51,

        MonsterGoldBoost = 52,
        ExtraPlayerCreature = 53,
        ExtraAutoCreature = 54,
        ConstantDamageToMonster = 55,

        AllAutoCreatureDamageIncrease = 56,
        AllAutoCreatureDamageVsBoss = 57,
        AllAutoCreatureSpawnSpeedIncrease = 58,
        AllCreatureSkillDamageIncrease = 61,
        AllPlayerCreatureSkillDamageIncrease = 62,
        AllAutoCreatureSkillDamageIncrease = 63,
        AllCreatureSkillSpeedIncrease = 64,
        AllPlayerCreatureBonusFromAutoDamage = 65,
        AllAutoCreatureSkillSpeedIncrease = 66,
        SkillNukeCooldownReduce = 70,
        SkillAutoSpawnCooldownReduce = 71,
        SkillCriticalCooldownReduce = 72,
        SkillExtraAutoCooldownReduce = 73,
        SkillExtraPlayerCooldownReduce = 74,
        SkillGoldCooldownReduce = 75,
        SkillAutoSpawnDurationIncrease = 76,
        SkillCriticalDurationIncrease = 77,
        SkillExtraAutoDurationIncrease = 78,
        SkillExtraPlayerDurationIncrease = 79,
        SkillGoldAmountIncrease = 80,
        AllCreatureArtifactDamageIncrease = 81,
        AllKrillArtifactDamageIncrease = 82,
        AllCrabArtifactDamageIncrease = 83,
        AllLobsterArtifactDamageIncrease = 84,
        AllPlayerCreatureArtifactDamageIncrease = 85,
        AllAutoCreatureArtifactDamageIncrease = 86,
        BossMonsterGoldDroppedIncrease = 87,
        NormalMonsterGoldDroppedIncrease = 88,
        AllGoldReceivedIncrease = 89,
        GoldenMonsterChanceIncrease = 90,
        GoldenMonsterGoldDroppedIncrease = 91,
        DoubleFairyChanceIncrease = 92,
        FairyIntervalReduce = 93,
        RelicsDroppedIncrease = 94,
        ProgressDistanceReduced = 95,
        UpgradeCostReduce = 96,
        PrestigeStartProgress = 97,
        BossHealthReduce = 98,
        BossTimerSpeedReduce = 99,
        BossTimeIncrease = 100,
        BubbleShieldOn = 101,
        AutoBubbleShieldOn = 102,
        AllAutoCreatureCriticalExtraDamage = 103,
        SpawnedPlayerCreatureSpeedIncrease = 104,

        AllAmethystSkillTreeDamageIncrease = 111,
        AllEmeraldSkillTreeDamageIncrease = 112,
        AllGarnetSkillTreeDamageIncrease = 113,
        AllCreatureSkillTreeDamageIncrease = 114,
        SkillTreeGoldDropIncrease = 115,
        SkillTreeIdleGoldIncrease = 116,
        EvolveRelicIncrease = 117,
        PrestigeRelicByArtifactCount = 118,
        ArtifactSetRelicIncrease = 119,
        CrystalDamageIncrease = 120,
        ArtifactDamageIncrease = 121,
        FairySkillDurationIncrease = 122,
        BossDropPearlChance = 123,
        MonsterDeathSpeedBoost = 124,

        SkillNukeEnhance = 125,
        SkillAutoSpawnEnhance = 126,
        SkillCriticalEnhance = 127,
        SkillExtraAutoEnhance = 128,
        SkillExtraPlayerEnhance= 129,
        SkillGoldEnhance= 130,

        GoldenBossMonsterChance = 131,
        ExplodingFairy = 132,
        TreasureBlueFairy = 133,

        PlayerUniqueCreature = 134,
        AutoUniqueCreature = 135,
        SpikyVines = 136,

        AmethystSpecialSkillSpawnOnTap = 137,
        EmeraldSpecialSkillGoldOnCritical = 138,
        GarnetSpecialSkillDamageOnDodge = 139,

        EvolutionGildLevels = 140,

        SpecialCreatureSkillTreeDamageIncrease = 141,

        CustomCreatureDamageIncrease = 151,
        CustomCreatureCriticalChanceIncrease = 152,
        CustomCreatureCriticalDamageIncrease = 153,
        CustomCreatureDodgeChanceIncrease = 154,
        CustomCreatureSpeedIncrease = 155,
        CoopEXPMultiplier = 156,
        CoopAllyEXPMultiplier = 157,
        CustomCreatureSkillDamageIncrease = 158,
        CustomCreatureSkillSpeedIncrease = 159,
        ExtraCustomCreature = 161,
        CustomCreatureBubbleShield = 162,
        CustomCreatureDodgeDamage = 163,
        CustomCreatureBoost = 164,
        AllyCustomCreatureDamageIncrease = 165,
        CustomCreatureDamageVsBoss = 166,
        CustomCreatureAutoSpawn = 167,
        ContributionExpRewardIncrease = 168,

        BodyPartsAllCreatureDamageIncrease = 169,
        LegPartsAllCreatureDamageIncrease = 170,
        LClawPartsAllCreatureDamageIncrease = 171,
        RClawPartsAllCreatureDamageIncrease = 172,

        TapperCrabDurationIncrease = 173,
        EvmevanCrabSpawnSpeedIncrease = 174,

        CoopTimerAndCostReduction = 175,
        IdleAutoAdvanceProgress = 176,
        CoopHonorRateIncrease = 177,

        MoreDnaWhenSuperEcdysis = 178,

        PearlDropsFromFairies = 179,
        SkillActiveCreatureDamageBuff = 180,

        /// <summary>
        /// This entry is numbered 200 although it is declared among the 18x values, so 200 is
        /// already taken.
        /// </summary>
        KingMountCreature = 200,

        GoldenRayGoldBoost = 181,
        ClawOfMidasBoost = 182,
        KingMountSkillCooldownReduce = 183,
        KingMountSkillDurationIncrease = 184,
        KingMountDamageIncrease = 185,
        KingMountLaserCount = 186,
        AllSkillDamageIncrease = 187,
        ActivatedSkillCount = 188,
        AllCreatureMonthlySkillDamageIncrease = 189,

        AllAmethystMonthlySkillDamageIncrease = 190,
        AllEmeraldMonthlySkillDamageIncrease = 191,
        AllGarnetMonthlySkillDamageIncrease = 192,
        MonthlySkillGoldDroppedIncrease = 193,

        Skill1 = 301,
        Skill2 = 302,
        Skill3 = 303,
        Skill4 = 304,
        Skill5 = 305,
        Skill6 = 306,
        Skill7 = 307,
        Skill8 = 308,
        Skill9 = 309,
        Skill10 = 310,
    }
}
