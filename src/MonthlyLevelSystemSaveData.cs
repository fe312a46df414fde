/// <summary>
/// Field-only save record of an event id, level, experience and newLevel.
/// </summary>
public class MonthlyLevelSystemSaveData
{
    public string EventId;
    public int Level;
    public int Exp;
    public int newLevel;
}
