/*
 * A creature slot's save: its level. The slot kinds extend it with their own fields.
 */
public class CreatureSlotSaveData
{
    public int Lvl;
}
