/*
 * Asset holding a list of custom creature sets, which its constructor initializes as empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomCreatureSetObject : ScriptableObject
{
  public List<CreatureSet> creatureSetList;

  public CustomCreatureSetObject ()
  {
    creatureSetList = new List<CreatureSet> ();
  }
}
