/*
 * A player creature slot's save: the base level and the evolution chosen at each tier.
 */
using System.Collections.Generic;

public class PlayerCreatureSlotSaveData : CreatureSlotSaveData
{
    public List<int> Evols;
}
