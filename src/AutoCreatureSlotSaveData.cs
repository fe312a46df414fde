/*
 * An auto creature slot's save: the base level, whether it evolved and how many skills it unlocked.
 */
public class AutoCreatureSlotSaveData : CreatureSlotSaveData
{
    public bool Evol;

    public int Skill;
}
