/*
 * EvolutionManager's save: each evolution by its short key.
 */
using System.Collections.Generic;

public class EvolutionManagerSaveData
{
    public Dictionary<string, EvolutionSaveData> Evolutions;
}
