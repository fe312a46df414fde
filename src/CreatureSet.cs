/*
 * A named custom creature. The constructor starts each set with a fresh CustomCreatureData.
 */
using UnityEngine;

[System.Serializable]
public class CreatureSet
{
  public string shortKey;
  public CustomCreatureData creatureData;
  
  public CreatureSet ()
  {
    creatureData = new CustomCreatureData ();
  }
}
