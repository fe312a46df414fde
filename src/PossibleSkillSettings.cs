/*
 * Asset holding a single list of SkillSettings entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PossibleSkillSettings : ScriptableObject
{
    public List<SkillSettings> possibleSkillList;
}
