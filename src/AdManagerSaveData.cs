/*
 * AdManager's save: when the cross-promotion was last shown.
 */
using System;

public class AdManagerSaveData
{
    public DateTime CrossPromo;
}
