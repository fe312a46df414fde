/*
 * FairyManager's save: when the event fairy and the offer fairy last appeared.
 */
using System;

public class FairyManagerSaveData
{
    public DateTime EventFairy;

    public DateTime OfferFairy;
}
