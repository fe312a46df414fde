/*
 * One crystal's count and whether it is still marked new.
 */
public class CrystalSaveData
{
    public int Count;

    public bool New;
}
