/*
 * CrystalManager's save: each crystal by index.
 */
using System.Collections.Generic;

public class CrystalManagerSaveData
{
    public Dictionary<int, CrystalSaveData> Crystals;
}
