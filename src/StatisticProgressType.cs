/// <summary>
/// How a StatisticProgress takes a new value: added up, kept when higher, kept when lower, or set as it is.
/// </summary>
public enum StatisticProgressType
{
    Cumulative,
    Highest,
    Lowest,
    Record
}
