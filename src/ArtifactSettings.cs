/*
 * Holds every artifact set in a single array asset.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArtifactSettings : ScriptableObject
{   
	public ArtifactSetData[] allArtifactSets;
}
