/*
 * One mission: its objective, an obscured target and a list of targets, its rewards, flags for
 * repeating, rolling over progress and clearing progress on repeat, and a cap on completions.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MissionData : ScriptableObject
{
    public string id;
    public MissionManager.Objective objective;
    public ObscuredInt target;
    public ObscuredInt[] targets;
    public RewardItemData[] rewards;
    public bool isRepeatable;
    public bool isRolloverProgress;
    public bool isClearProgressWhenRepeating;
    public ObscuredInt maximumCompletions;
}
