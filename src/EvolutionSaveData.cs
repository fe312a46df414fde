/*
 * One evolution: how often it was reached, its gild level and whether it is still marked new.
 */
public class EvolutionSaveData
{
    public int Count;

    public int GildLevel;

    public bool New;
}
