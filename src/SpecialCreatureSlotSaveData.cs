/*
 * A special creature slot's save: level, lock state, the selected skin and the unlocked skins.
 */
using System.Collections.Generic;

public class SpecialCreatureSlotSaveData : CreatureSlotSaveData
{
    public bool Lock;

    public string SelectedSkin;

    public List<string> Skins;
}
