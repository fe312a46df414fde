/*
 * A custom creature slot's snapshot: the level and the final stats it fights with.
 */
public class CustomCreatureSlotSaveData : CreatureSlotSaveData
{
    public BigNumber Damage;

    public int CritRate;

    public int CritDamage;

    public int Dodge;

    public float Speed;
}
