/// <summary>
/// Pairs a string id with an array of integer bingo skill ids.
/// </summary>
public class MonthlySkillChosenData
{
    public string Id;
    public int[] BingoSkillIdList;
}
