/*
 * Saved list of strings kept under Unique; holds no logic.
 */
using System.Collections.Generic;

public class AnalyticsManagerSaveData
{
    public List<string> Unique;
}
