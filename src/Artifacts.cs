using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Artifact set full info
/// </summary>
public class ArtifactSet
{
    public ArtifactSetData data;
    public Artifact[] artifacts;

    private bool isBonusStatsApplied = false;
    private Stat appliedStat;
    private Stat displayedStat;
    public bool IsSetComplete { get; private set; }

    public List<int> orderedArtifactIndexList = new List<int>();

    public event System.Action OnUpdated;
    public event System.Action OnOrderUpdated;

    #region Get
    public string Name
    {
        get { return data.Name; }
    }

    /// <summary>
    /// Display copy, recomputed on every read, so it reflects the current ArtifactSetRelicIncrease
    /// without touching the applied stat.
    /// </summary>
    public Stat SetStatBonus
    {
        get
        {
            if (displayedStat == null)
            {
                displayedStat = new Stat(data.setStatBonus);
            }
            if (displayedStat.type == Stat.Type.RelicsDroppedIncrease)
            {
                displayedStat.amount = data.setStatBonus.amount + GlobalStatSystem.Instance.ArtifactSetRelicIncrease;
            }

            return displayedStat;
        }
    }
    #endregion

    #region ArtifactSetmethods
    /// <summary>
    /// Always removes first, so calling it again replaces the applied bonus instead of stacking a
    /// second one.
    /// </summary>
    private void ApplyStats()
    {
        RemoveStats();
        if (!isBonusStatsApplied)
        {
            appliedStat = new Stat(data.setStatBonus);
            if (appliedStat.type == Stat.Type.RelicsDroppedIncrease)
            {
                appliedStat.amount += GlobalStatSystem.Instance.ArtifactSetRelicIncrease;
            }
            GlobalStatSystem.Instance.AddStat(appliedStat);
            isBonusStatsApplied = true;
        }
    }
    private void RemoveStats()
    {
        if (isBonusStatsApplied)
        {
            GlobalStatSystem.Instance.RemoveStat(appliedStat);
            isBonusStatsApplied = false;
        }
    }
    
    /// <summary>
    /// Raises OnUpdated on every call, even when completion did not change. A set with no artifacts
    /// counts as complete.
    /// </summary>
    public bool CheckIsSetComplete()
    {
        bool completeSet = true;
        for (int i = 0; i < artifacts.Length; ++i)
        {
            if (artifacts[i].Level <= 0)
            {
                completeSet = false;
            }
        }
        IsSetComplete = completeSet;

        if (completeSet)
        {
            ApplyStats();
        }
        else
        {
            RemoveStats();
        }
        
        // Trigger event
        if (OnUpdated != null)
        {
            OnUpdated();
        }

        return completeSet;
    }
    public void TriggerUpdated()
    {
        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }

    /// <summary>
    /// Only the flag is cleared. The old applied stat is not removed from GlobalStatSystem here.
    /// </summary>
    public void PrestigeReset()
    {
        isBonusStatsApplied = false;
    }

    /// <summary>
    /// Stores the artifact's index within this set. Artifacts from other sets are ignored.
    /// </summary>
    public void AddArtifactToOrder(Artifact artifact)
    {
        int artifactIndex = artifacts.IndexOf(artifact);
        if (artifactIndex >= 0)
        {
            orderedArtifactIndexList.Add(artifactIndex);

            if (OnOrderUpdated != null)
            {
                OnOrderUpdated();
            }
        }
    }

    public void RemoveArtifactFromOrder(Artifact artifact)
    {
        int artifactIndex = artifacts.IndexOf(artifact);
        if (artifactIndex >= 0)
        {
            orderedArtifactIndexList.Remove(artifactIndex);

            if (OnOrderUpdated != null)
            {
                OnOrderUpdated();
            }
        }
    }

    #endregion
}

/// <summary>
/// Single artifact full info
/// </summary>
public class Artifact
{
    public ArtifactData data;
    public ArtifactSet parentSet;

    public bool IsBonusStatsApplied { get; set; }
    private List<Stat> appliedStats = new List<Stat>();

    public event System.Action OnUpdated;

    public ObscuredInt Level { get; set; }
    public ObscuredInt RelicsUsed { get; set; }

    #region Get
    public int Id
    {
        get { return data.id; }
    }
    public string Name
    {
        get { return data.Name; }
    }
    public string Description
    {
        get { return data.Description; }
    }
    public int MaxLevel
    {
        get { return data.maxLevel; }
    }
    public float CostFactorX
    {
        get { return data.costFactorX; }
    }
    public float CostFactorY
    {
        get { return data.costFactorY; }
    }
    public tk2dSpriteData Icon
    {
        get { return data.icon; }
    }

    /// <summary>
    /// A MaxLevel of 0 means no cap.
    /// </summary>
    public bool IsLevelMaxed
    {
        get { return MaxLevel != 0 && Level >= MaxLevel; }
    }

    /// <summary>
    /// Level 1 gives the base amount, and each further level adds the per-level amount. With base
    /// 5, per level 2 and level 3: 5 + 2*2 = 9. With includeBonus and ArtifactDamageIncrease 50,
    /// damage types become floor(9 * 1.5) = 13. Unowned artifacts return an empty array.
    /// </summary>
    public Stat[] GetStats(bool includeBonus = false)
    {
        int level = Level;
        Stat[] stats = new Stat[0];
        if (level > 0)
        {
            stats = new Stat[data.bonusStatType.Length];
            for (int i = 0; i < data.bonusStatType.Length; ++i)
            {
                stats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountBase[i] + (data.bonusStatAmountPerLevel[i] * Mathf.Max(0, level - 1)));

                if (includeBonus)
                {
                    switch (stats[i].type)
                    {
                        case Stat.Type.AllCreatureArtifactDamageIncrease:
                        case Stat.Type.AllKrillArtifactDamageIncrease:
                        case Stat.Type.AllCrabArtifactDamageIncrease:
                        case Stat.Type.AllLobsterArtifactDamageIncrease:
                        case Stat.Type.AllPlayerCreatureArtifactDamageIncrease:
                        case Stat.Type.AllAutoCreatureArtifactDamageIncrease:
                            stats[i].amount = Mathf.FloorToInt((float)stats[i].amount * (1 + (GlobalStatSystem.Instance.ArtifactDamageIncrease / 100f)));
                            break;
                    }
                }
            }
        }
        return stats;
    }
    public Stat[] GetPerLevelStats()
    {
        Stat[] stats = new Stat[data.bonusStatType.Length];
        for (int i = 0; i < data.bonusStatType.Length; ++i)
        {
            stats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountPerLevel[i]);
        }
        return stats;
    }
    /// <summary>
    /// Amounts for level + 1, e.g. base 5, per level 2, level 3 gives 11. At level 0 the array has
    /// its full length but every entry is null.
    /// </summary>
    public Stat[] GetNextLevelStats(bool includeBonus = false)
    {
        int level = Level;
        Stat[] stats = new Stat[data.bonusStatType.Length];
        if (level > 0)
        {
            for (int i = 0; i < data.bonusStatType.Length; ++i)
            {
                stats[i] = new Stat(data.bonusStatType[i], data.bonusStatAmountBase[i] + (data.bonusStatAmountPerLevel[i] * Mathf.Max(0, level)));

                if (includeBonus)
                {
                    switch (stats[i].type)
                    {
                        case Stat.Type.AllCreatureArtifactDamageIncrease:
                        case Stat.Type.AllKrillArtifactDamageIncrease:
                        case Stat.Type.AllCrabArtifactDamageIncrease:
                        case Stat.Type.AllLobsterArtifactDamageIncrease:
                        case Stat.Type.AllPlayerCreatureArtifactDamageIncrease:
                        case Stat.Type.AllAutoCreatureArtifactDamageIncrease:
                            stats[i].amount = Mathf.FloorToInt((float)stats[i].amount * (1 + (GlobalStatSystem.Instance.ArtifactDamageIncrease / 100f)));
                            break;
                    }
                }
            }
        }
        return stats;
    }
    #endregion

    /// <summary>
    /// Removes earlier stats first so repeated calls never stack the same bonus twice.
    /// </summary>
    public void ReapplyStats()
    {
        RemoveStats();
        if (!IsBonusStatsApplied)
        {
            Stat[] stats = GetStats();
            foreach (Stat stat in stats)
            {
                GlobalStatSystem.Instance.AddStat(stat);
                appliedStats.Add(stat);
            }
            IsBonusStatsApplied = true;
        }
    }

    public void RemoveStats()
    {
        if (IsBonusStatsApplied)
        {
            foreach (Stat stat in appliedStats)
            {
                GlobalStatSystem.Instance.RemoveStat(stat);
            }
            appliedStats.Clear();
            IsBonusStatsApplied = false;
        }
    }

    public void UpgradeLevel(int cost)
    {
        Level++;
        RelicsUsed += cost;
        ReapplyStats();
       
        if (OnUpdated != null)
        {
            OnUpdated();
        }
        // The parent is notified only on the first level, when the artifact becomes owned and can
        // change set completion.
        if (Level == 1 && parentSet != null)
        {
            parentSet.TriggerUpdated();
        }
    }
    /// <summary>
    /// Returns the relics spent on upgrades and clears them, along with the level and applied
    /// stats.
    /// </summary>
    public int Sell()
    {
        Level = 0;
        int refundValue = RelicsUsed;
        RelicsUsed = 0;
        RemoveStats();

        if (OnUpdated != null)
        {
            OnUpdated();
        }
        if (parentSet != null)
        {
            parentSet.TriggerUpdated();
        }

        return refundValue;
    }

    /// <summary>
    /// Drops tracking of applied stats without removing them, so the next ReapplyStats adds a fresh
    /// set.
    /// </summary>
    public void PrestigeReset()
    {
        IsBonusStatsApplied = false;
        appliedStats.Clear();
    }
}
