/*
 * One power-up: level, talent id and the server time it was last activated.
 */
using System;

public class PowerUpSaveData
{
    public int Lvl;

    public int Talent;

    public DateTime LastActivate;
}
