/*
 * ArtifactManager's save: each owned artifact by id, the relics paid for each purchase and the
 * artifact ids in the order they were bought.
 */
using System.Collections.Generic;

public class ArtifactManagerSaveData
{
    public Dictionary<int, ArtifactSaveData> Artifacts;

    public List<int> BuyCost;

    public List<int> OrderedId;
}
