/// <summary>
/// Field-only save record; the nullable Seed and ChestSetIndex can be left unset.
/// </summary>
public class MonthlySkillManagerSaveData
{
    public string EventId;
    public int Points;
    public int? Seed;
    public int Activated;
    public int Chest;
    public int ChestOpened;
    public int? ChestSetIndex;
}
