/*
 * A creature system's save: each slot's own save string, in slot order.
 */
public class CreatureSystemSaveData
{
    public string[] Slots;
}
