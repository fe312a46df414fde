/*
 * Event settings: an event code, its rewards, and the progress and prestige levels needed to
 * unlock it.
 */
using UnityEngine;

public class EventData : ScriptableObject
{
	public string eventCode;
	public RewardItemData[] eventRewards;
	
	public int unlockProgressRequirement;
	public int unlockPrestigeRequirement;
}
