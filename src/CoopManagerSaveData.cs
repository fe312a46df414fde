/*
 * Field-only co-op progress record; LastContribution is nullable, so it can be left unset, while
 * Entry always holds a DateTime.
 */
using System;

public class CoopManagerSaveData
{
    public int Lvl;

    public int Exp;

    public int AllyExp;

    public DateTime Entry;

    public int Diff;

    public int Kill;

    public int Chest;

    public DateTime? LastContribution;

    public long Thanks;

    public int AdjustedChests;

    public int EventChest;
}
