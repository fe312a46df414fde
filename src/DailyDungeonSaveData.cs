/*
 * Field-only saved state: boss HP, an uncollected reward, last fight time and day count.
 */
using System;

public class DailyDungeonSaveData
{
    public bool Migrate;

    public BigNumber BossHp;

    public DailyDungeonManager.Reward Uncollected;

    public DateTime LastFight;

    public int Days;
}
