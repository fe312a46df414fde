/*
 * ShopManager's save: when the VIP subscription started and how many of its days were claimed.
 */
using System;

public class ShopManagerSaveData
{
    public DateTime? VipStartDate;

    public int VipCollectedDays;
}
