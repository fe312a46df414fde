/*
 * PlayerSystem's save up to version 9, when gold was a double.
 */
using System;

public class PlayerSystemSaveData_v09
{
    public string Name;
    public bool Cheat;
    public double Gold;
    public double OfflineGold;
    public int Gem;
    public int Relics;
    public int Progress;
    public int Prestige;
    public int DailyDgnDays;
    public DateTime LastLogin;
    public DateTime LastPrestige;
    public DateTime LastDailyDgn;
    public string CloudId;
}
