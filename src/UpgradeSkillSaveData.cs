/*
 * One gene-lab upgrade's id and level.
 */
public class UpgradeSkillSaveData
{
    public int Id;

    public int Level;
}
