using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GameAnalyticsSDK;

/// <summary>
/// Single owner of all artifacts. Owned and unowned lists, purchase order and buy costs are kept in
/// step with each artifact's Level. Both events fire after any change to them.
/// </summary>
public class ArtifactManager : MonoSingleton<ArtifactManager>, ISaveGameDataHandler
{
    public event System.Action OnArtifactOwnedQuantityChanged;
    public event System.Action OnArtifactsUpdated;

    public ArtifactSettings settings;

    private List<ArtifactSet> allArtifactSets;
    public List<ArtifactSet> AllArtifactSets
    {
        get { return allArtifactSets; }
    }
    private Dictionary<int, Artifact> allArtifacts;
    private List<Artifact> ownedArtifactsList = new List<Artifact>();
    private List<Artifact> unownedArtifactsList = new List<Artifact>();

    /// <summary>
    /// Artifact ids in purchase order. Saved as-is and replayed on load to rebuild the per-set
    /// display order.
    /// </summary>
    private List<int> orderedArtifactIdList = new List<int>();
    private List<ArtifactSet> orderedOwnedArtifactSetsList = new List<ArtifactSet>();
    public List<ArtifactSet> OrderedOwnedArtifactSetsList
    {
        get { return orderedOwnedArtifactSetsList; }
    }

    /// <summary>
    /// One entry per purchase, in buy order, so the count always matches ArtifactsCount. Selling
    /// drops the newest entry whichever artifact is sold.
    /// </summary>
    private List<int> artifactBuyCost = new List<int>();

    #region Artifacts Info
    public int ArtifactsCount
    {
        get { return ownedArtifactsList.Count; }
    }
    public int TotalArtifactsCount
    {
        get { return allArtifacts.Count; }
    }

    public int ArtifactSetsCompletedCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < orderedOwnedArtifactSetsList.Count; ++i)
            {
                if (orderedOwnedArtifactSetsList[i].IsSetComplete)
                {
                    count++;
                }
            }
            return count;
        }
    }
    public int TotalArtifactSetsCount
    {
        get { return allArtifactSets.Count; }
    }
    #endregion

    /// <summary>
    /// Builds the artifacts before registering for save data, because LoadSaveGameData indexes
    /// allArtifacts by id.
    /// </summary>
    public void Load()
    {
        InitAllArtifactsList();
        SaveGameSystem.Instance.RegisterSaveGameData("Artifact", this);

        GlobalStatSystem.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
    }

    /// <summary>
    /// Rechecking every set makes a complete set remove and re-add its bonus, picking up the new
    /// ArtifactSetRelicIncrease value.
    /// </summary>
    private void GlobalStatSystemStatsChangedHandler(Stat.Type statType)
    {
        if (statType == Stat.Type.ArtifactSetRelicIncrease)
        {
            for (int i = 0; i < allArtifactSets.Count; ++i)
            {
                allArtifactSets[i].CheckIsSetComplete();
            }
        }
    }

    /// <summary>
    /// Returns null when every artifact is owned. The cost is recorded in artifactBuyCost, not in
    /// the artifact's RelicsUsed.
    /// </summary>
    public Artifact BuyArtifact(int cost)
    {
        if (unownedArtifactsList.Count <= 0)
        {
            return null;
        }
        Artifact artifactToUpgrade;
        // Rerolls to avoid handing back the artifact just sold, unless it is the only one left to
        // pick.
        do
        {
            artifactToUpgrade = unownedArtifactsList.Choice();
        } while(artifactToUpgrade.Id == lastSoldArtifactId && unownedArtifactsList.Count > 1);
        lastSoldArtifactId = 0;
        // Raises Level from 0 to 1 with no relics added, so RelicsUsed holds only upgrade
        // spending.
        artifactToUpgrade.UpgradeLevel(0);
        artifactToUpgrade.ReapplyStats();
        // Checked after the level change, so this artifact counts toward completion.
        artifactToUpgrade.parentSet.CheckIsSetComplete();

        unownedArtifactsList.Remove(artifactToUpgrade);
        ownedArtifactsList.Add(artifactToUpgrade);
        orderedArtifactIdList.Add(artifactToUpgrade.Id);
        artifactBuyCost.Add(cost);
        artifactToUpgrade.parentSet.AddArtifactToOrder(artifactToUpgrade);
        AddArtifactSetToOrder(artifactToUpgrade.parentSet);
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentArtifactsOwned, ArtifactsCount);
        UIManager.Instance.UpdateBuyArtifactButton();
        if (OnArtifactOwnedQuantityChanged != null)
        {
            OnArtifactOwnedQuantityChanged();
        }
        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }
        return artifactToUpgrade;
    }

    /// <summary>
    /// Needs at least one owned artifact: the refund reads the last buy cost, which throws on an
    /// empty list.
    /// </summary>
    public int SellArtifact(Artifact artifact)
    {
        // Computed before Sell() clears RelicsUsed.
        int refundRelicAmount = CalculateSellArtifactRelicRegained(artifact);

        artifact.Sell();

        unownedArtifactsList.Add(artifact);
        ownedArtifactsList.Remove(artifact);
        
        orderedArtifactIdList.Remove(artifact.Id);
        artifactBuyCost.RemoveAt(artifactBuyCost.Count - 1);
        artifact.parentSet.RemoveArtifactFromOrder(artifact);
        // Must follow RemoveArtifactFromOrder: the set leaves the display order only once it has
        // no ordered artifacts left.
        RemoveArtifactSetFromOrder(artifact.parentSet);
        StatisticsManager.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.CurrentArtifactsOwned, ArtifactsCount);
        // Read by the next BuyArtifact to skip this artifact once.
        lastSoldArtifactId = artifact.Id;

        PlayerSystem.Instance.AddRelics(artifact.Sell());
        artifact.parentSet.CheckIsSetComplete();
        UIManager.Instance.UpdateBuyArtifactButton();
        if (OnArtifactOwnedQuantityChanged != null)
        {
            OnArtifactOwnedQuantityChanged();
        }
        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }

        GameAnalytics.NewDesignEvent("Artifacts:Sell:" + artifact.data.analyticsName);

        return refundRelicAmount;
    }

    public void UpgradeArtifact(Artifact artifact, int cost)
    {
        artifact.UpgradeLevel(cost);
        
        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }

        GameAnalytics.NewDesignEvent("Artifacts:Upgrade:" + artifact.data.analyticsName);
    }

    /// <summary>
    /// Refund is upgrade spending plus the newest buy cost. With 3 owned and costs [a, b, c],
    /// selling any artifact refunds its RelicsUsed + c.
    /// </summary>
    public int CalculateSellArtifactRelicRegained(Artifact artifact)
    {
        return (int)artifact.RelicsUsed + artifactBuyCost[artifactBuyCost.Count - 1];
    }

    /// <summary>
    /// Runs once. Set and artifact objects are reused afterwards, and ids must be unique across all
    /// sets or Add throws.
    /// </summary>
    private void InitAllArtifactsList()
    {
        if (allArtifacts == null)
        {
            allArtifactSets = new List<ArtifactSet>();
            allArtifacts = new Dictionary<int, Artifact>();
            foreach (ArtifactSetData artifactSetData in settings.allArtifactSets)
            {
                ArtifactSet artifactSet = new ArtifactSet();
                artifactSet.data = artifactSetData;
                artifactSet.artifacts = new Artifact[artifactSetData.artifacts.Length];
                for (int index = 0; index < artifactSetData.artifacts.Length; ++index)
                {
                    Artifact artifact = new Artifact();
                    artifact.data = artifactSetData.artifacts[index];
                    artifact.parentSet = artifactSet;
                    allArtifacts.Add(artifact.Id, artifact);
                    artifactSet.artifacts[index] = artifact;
                }
                allArtifactSets.Add(artifactSet);
            }
            ResetOtherArtifactsList();
        }
    }

    /// <summary>
    /// Rebuilds ownership purely from Level, so it must run after levels are restored.
    /// </summary>
    private void ResetOtherArtifactsList()
    {
        ownedArtifactsList.Clear();
        unownedArtifactsList.Clear();
        if (allArtifacts != null)
        {
            foreach (KeyValuePair<int, Artifact> artifactInfo in allArtifacts)
            {
                if (artifactInfo.Value.Level > 0)
                {
                    ownedArtifactsList.Add(artifactInfo.Value);
                }
                else
                {
                    unownedArtifactsList.Add(artifactInfo.Value);
                }
            }
            UIManager.Instance.UpdateBuyArtifactButton();
        }

        if (OnArtifactOwnedQuantityChanged != null)
        {
            OnArtifactOwnedQuantityChanged();
        }

        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }
    }

    /// <summary>
    /// Flags are cleared without calling RemoveStat, so the check and ReapplyStats below add fresh
    /// stats rather than removing earlier ones. Sets go first so the set check sees the reset flag.
    /// </summary>
    public void PrestigeReset()
    {
        foreach (ArtifactSet artifactSet in allArtifactSets)
        {
            artifactSet.PrestigeReset();
            artifactSet.CheckIsSetComplete();
        }

        foreach (Artifact artifact in ownedArtifactsList)
        {
            artifact.PrestigeReset();
            artifact.ReapplyStats();
        }
    }

    /// <summary>
    /// Keeps owned sets grouped by family. A set joins after the last set of its family. Otherwise
    /// FamilyA goes first, FamilyB after the last A, FamilyC after the last B (else the last A),
    /// and General last. A set already listed is left where it is.
    /// </summary>
    public void AddArtifactSetToOrder(ArtifactSet artifactSet)
    {
        if (!orderedOwnedArtifactSetsList.Contains(artifactSet))
        {
            for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; --i)
            {
                if (orderedOwnedArtifactSetsList[i].data.family == artifactSet.data.family)
                {
                    orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                    return;
                }
            }
            if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyA)
            {
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.General)
            {
                orderedOwnedArtifactSetsList.Add(artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyB)
            {
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; --i)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyA)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
            else if (artifactSet.data.family == ArtifactSetData.ArtifactFamily.FamilyC)
            {
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; --i)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyB)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                for (int i = orderedOwnedArtifactSetsList.Count - 1; i >= 0; --i)
                {
                    if (orderedOwnedArtifactSetsList[i].data.family == ArtifactSetData.ArtifactFamily.FamilyA)
                    {
                        orderedOwnedArtifactSetsList.Insert(i + 1, artifactSet);
                        return;
                    }
                }
                orderedOwnedArtifactSetsList.Insert(0, artifactSet);
            }
        }
    }

    /// <summary>
    /// A set stays listed while any of its artifacts is still in its order list.
    /// </summary>
    public void RemoveArtifactSetFromOrder(ArtifactSet artifactSet)
    {
        if (orderedOwnedArtifactSetsList.Contains(artifactSet) && artifactSet.orderedArtifactIndexList.Count == 0)
        {
            orderedOwnedArtifactSetsList.Remove(artifactSet);
        }
    }

    private int lastSoldArtifactId;

    #region SaveGame

    public string GetSaveGameData()
    {
        ArtifactManagerSaveData artifactsManagerData = new ArtifactManagerSaveData();
        artifactsManagerData.Artifacts = new Dictionary<int, ArtifactSaveData>();
        // The live lists are referenced, not copied. This is safe only because they are serialized
        // straight away.
        artifactsManagerData.OrderedId = orderedArtifactIdList;
        artifactsManagerData.BuyCost = artifactBuyCost;
        foreach (KeyValuePair<int, Artifact> artifactInfo in allArtifacts)
        {

            ArtifactSaveData artifactData = new ArtifactSaveData();
            artifactData.Lvl = artifactInfo.Value.Level;
            artifactData.Relics = artifactInfo.Value.RelicsUsed;

            artifactsManagerData.Artifacts.Add(artifactInfo.Key, artifactData);
        }
        return JsonConvert.SerializeObject(artifactsManagerData);
    }

    /// <summary>
    /// Called when loading a save, truing to load the artifact data.
    /// </summary>
    /// <param name="versionNumber">The loaded save's game version number</param>
    /// <param name="dataString">The loaded save artifact data</param>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            ArtifactManagerSaveData artifactData = JsonConvert.DeserializeObject<ArtifactManagerSaveData>(dataString);

            // migration V1 => V2
            if (versionNumber <= 1 && SaveGameSystem.Instance.CurrentGameDataVersion >= 2)
            {
                artifactData.BuyCost = new List<int>();
                for (int i = 0; i < artifactData.OrderedId.Count; i++)
                {
                    int cost = FormulaCalculations.CalculateBuyArtifactCost(i);
                    artifactData.Artifacts[artifactData.OrderedId[i]].Relics -= cost;
                    artifactData.BuyCost.Add(cost);
                }
                Debug.Log("Migration : Artifacts : V1 to V2");
            }

            // migration V7 => V8
            if (versionNumber < 8 && SaveGameSystem.Instance.CurrentGameDataVersion >= 8)
            {
                int artifactId = 34;
                if (artifactData.Artifacts.ContainsKey(artifactId) && artifactData.Artifacts[artifactId].Lvl > allArtifacts[artifactId].MaxLevel)
                {
                    int levelDiff = artifactData.Artifacts[artifactId].Lvl - allArtifacts[artifactId].MaxLevel;
                    int refundAmount = 0;
                    for (int i = 0; i < levelDiff; ++i)
                    {
                        refundAmount += FormulaCalculations.CalculateUpgradeArtifactCost(allArtifacts[artifactId].MaxLevel + i, allArtifacts[artifactId].CostFactorX, allArtifacts[artifactId].CostFactorY);
                    }

                    artifactData.Artifacts[artifactId].Lvl = allArtifacts[artifactId].MaxLevel;
                    PlayerSystem.Instance.AddRelics(refundAmount);
                    PlayerSystem.Instance.SyncDisplayedRelics();
                    // Subtracted so a later sale of this artifact does not refund the same relics
                    // a second time.
                    artifactData.Artifacts[artifactId].Relics -= refundAmount;
                }
            }

            orderedArtifactIdList = artifactData.OrderedId;
            artifactBuyCost = artifactData.BuyCost;
            // Levels and stats are restored before set completion is checked, since the check
            // reads Level.
            foreach (KeyValuePair<int, ArtifactSaveData> artifactSavedData in artifactData.Artifacts)
            {
                allArtifacts[artifactSavedData.Key].Level = artifactSavedData.Value.Lvl;
                allArtifacts[artifactSavedData.Key].RelicsUsed = artifactSavedData.Value.Relics;
                allArtifacts[artifactSavedData.Key].ReapplyStats();
            }
            for (int i = 0; i < allArtifactSets.Count; ++i)
            {
                allArtifactSets[i].CheckIsSetComplete();
            }

            // Replays purchases in their original order so each set's artifact order and the set
            // order match the buy order.
            for (int i = 0; i < orderedArtifactIdList.Count; ++i)
            {
                Artifact artifact = allArtifacts[orderedArtifactIdList[i]];
                artifact.parentSet.AddArtifactToOrder(artifact);
                AddArtifactSetToOrder(artifact.parentSet);
            }
            ResetOtherArtifactsList();
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("ArtifactManager.LoadSaveGameData : Error when loading game data.");
        }
    }
    #endregion
}
