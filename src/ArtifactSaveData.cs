/*
 * One artifact's level and the relics spent on it.
 */
public class ArtifactSaveData
{
    public int Lvl;

    public int Relics;
}
