/*
 * PowerUpManager's save: each power-up's save string in order, and the gold boost's.
 */
public class PowerUpManagerSaveData
{
    public string[] BasicDatas;

    public string BoostData;
}
