/*
 * Field-only saved state for the custom creature manager: one creature record, a list of parts
 * with key, level and New flag, three integer weights, an unlock flag and creature sets.
 */
using System.Collections.Generic;

public class CustomCreatureManagerSaveData
{
    public CustomCreatureSaveData Creature;
    public List<CustomCreaturePartSaveData> Parts;
    public bool UnlockKing;
    public int ComWeight;
    public int RareWeight;
    public int LegWeight;
    public List<CreatureSetData> creatureSets;
}

public class CustomCreaturePartSaveData
{
    public string Key;
    public int Lvl;
    public bool New;
}
