/*
 * Resolves positions in an evolution tree from a list of choice indices, one per evolution taken.
 * A node holds a run of tiers. Once those are used up, the choice made at the node's last tier
 * picks the branch, and lookups recurse into that branch with startingIndex moved past the tiers
 * already consumed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvolutionSettings : ScriptableObject
{
	public EvolutionTierData[] tiers;
	public EvolutionSettings[] branches;
	
	public EvolutionTierData GetNextTier(List<int> evolutionSelections, int startingIndex = 0)
	{
		// Count minus startingIndex is the number of choices at or below this node. With two tiers
		// and choices [1,0,2] that number is 3, so the lookup moves to branch choices[1]=0 and
		// searches it from index 2, where that branch's tiers[1] comes next.
		if(evolutionSelections.Count - startingIndex < tiers.Length)
		{
			return tiers[evolutionSelections.Count - startingIndex];
		}
		else if(branches.Length > 0)
		{
			int indexToLookAt = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[indexToLookAt].GetNextTier(evolutionSelections, startingIndex + tiers.Length);
		}
		return null;
	}
	
	public EvolutionTierData GetCurrentTier(List<int> evolutionSelections, int startingIndex = 0)
	{
		// This runs one step behind GetNextTier, so it needs at least one choice past
		// startingIndex. A count equal to tiers.Length still lands on this node's last tier.
		if(evolutionSelections.Count - startingIndex - 1 < tiers.Length)
		{
			return tiers[evolutionSelections.Count - startingIndex -1];
		}
		else if(branches.Length > 0)
		{
			int indexToLookAt = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[indexToLookAt].GetCurrentTier(evolutionSelections, startingIndex + tiers.Length);
		}
		return null;
	}
	
	public EvolutionData GetCurrentEvolutionData(List<int> evolutionSelections, int startingIndex = 0)
	{
		if(evolutionSelections.Count - startingIndex - 1 < tiers.Length)
		{
			// The tier is found the same way as in GetCurrentTier, and the latest choice in the
			// whole list picks the option inside that tier.
			return tiers[evolutionSelections.Count - startingIndex -1].evolutionChoices[evolutionSelections[evolutionSelections.Count - 1]];
		}
		else if(branches.Length > 0)
		{
			int indexToLookAt = evolutionSelections[startingIndex + tiers.Length - 1];
			return branches[indexToLookAt].GetCurrentEvolutionData(evolutionSelections, startingIndex + tiers.Length);
		}
		return null;
	}
	
	public EvolutionData[] GetSelectedEvolutionData(List<int> evolutionSelections)
	{
		EvolutionData[] selectedEvolutionData = new EvolutionData[evolutionSelections.Count];
		List<int> fullEvolutionSelections = new List<int>();
		for(int i= 0; i < evolutionSelections.Count; ++i)
		{
			// The prefix grows by one choice on each pass, so slot i receives the evolution chosen
			// at step i.
			fullEvolutionSelections.Add(evolutionSelections[i]);
			selectedEvolutionData[i] = GetCurrentEvolutionData(fullEvolutionSelections);
		}
		return selectedEvolutionData;
	}
}

[System.Serializable]
public class EvolutionTierData
{	
	public int levelRequirement;
	public EvolutionData[] evolutionChoices;
}

[System.Serializable]
public class EvolutionData
{
	public string analyticsName;
	
	public string CreatureName
	{
		get
		{
			string key = string.Format("{0}_{1}", creatureData.shortKey, "name");
			return Language.Get(key, "PlayerCreatures");
		}
	}
	
	public CreatureData creatureData;
	public Stat[] statBonus;
	
	public int dpsToDamageIncrease = 2;
}
